/*
 * Tests whether one byte range covers the bits of another: for a given length, every set bit of
 * each byteList2 byte must also be set in the matching byteList1 byte, checked as (a & b) == b.
 * DiffBytes is the public entry point. It sends lengths 1 to 32 to a helper with that many
 * written-out comparisons. Every other length, including zero, negatives and anything above 32,
 * goes to DiffOtherBytes, which reuses the 32-byte helper for the head of long ranges and loops
 * over the rest. Every method compares in rising offset order, stops at the first failing byte,
 * writes to neither array, keeps no state between calls and turns any exception into a false
 * result.
 */
using System;

namespace common
{
    /// <summary>
    /// ¼örÅó»ÖžŽž¯Ì…¡B²Ý»žÌÄÌ…¡B©°líݶ≥§ÓÌ~Ä∫öÌÖ¢^á÷√
    /// </summary>
    public class clsDiffByteList
    {
        /// <summary>
        /// ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        /// <param name="nByteSize">ÏÜïÜéOÌÑû</param>
        /// <param name="byteList1">öÀÉÌ¯ÔÔ</param>
        /// <param name="nStartPos1">öÀÉÔÔÃÆûêèç</param>
        /// <param name="byteList2">ÿ”ûSÍڙÌ…¡</param>
        /// <param name="nStartPos2">…¡É§ñçÃÆûêèç</param>
        /// <returns>True:Œ¬Ä∫ñv False:Œ¬Ä∫ñv½ö</returns>
        public static bool DiffBytes(int nByteSize, byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Everything runs inside a try so that the method only ever answers true or false,
            // whatever the arguments. A null array, a negative start or a range running past the
            // end of an array gives false, never an exception to the caller.
            try
            {
                // The length picks the path: 1 to 32 go to a helper with exactly that many fixed
                // comparisons, and any other value, such as 0, -3 or 40, falls to the default
                // branch. For example nByteSize 7 runs Diff7Bytes, which reads
                // byteList1[nStartPos1] through byteList1[nStartPos1 + 6] and the same seven
                // offsets from nStartPos2 in byteList2.
                switch (nByteSize)
                {
                    // With length 1 only one byte pair is compared, so the result depends solely
                    // on byteList1[nStartPos1] and byteList2[nStartPos2].
                    case 1:
                        // Arguments pass through unchanged. No helper checks array lengths before
                        // reading; an index outside an array throws inside the helper and ends in
                        // that helper's own catch block as false.
                        return Diff1Byte(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 2:
                        return Diff2Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 3:
                        return Diff3Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 4:
                        return Diff4Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 5:
                        return Diff5Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 6:
                        return Diff6Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 7:
                        return Diff7Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    // Length 8 is still compared byte by byte; no helper reads wider words, so the
                    // result for any length is the conjunction of independent per-byte tests.
                    case 8:
                        return Diff8Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 9:
                        return Diff9Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 10:
                        return Diff10Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 11:
                        return Diff11Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 12:
                        return Diff12Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 13:
                        return Diff13Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 14:
                        return Diff14Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 15:
                        return Diff15Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    // Length 16 reads offsets 0 to 15 on both sides. With nStartPos1 4 and
                    // nStartPos2 0 that is byteList1[4..19] against byteList2[0..15], so byteList1
                    // needs at least 20 elements and byteList2 at least 16.
                    case 16:
                        return Diff16Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 17:
                        return Diff17Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 18:
                        return Diff18Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 19:
                        return Diff19Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 20:
                        return Diff20Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 21:
                        return Diff21Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 22:
                        return Diff22Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 23:
                        return Diff23Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 24:
                        return Diff24Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 25:
                        return Diff25Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 26:
                        return Diff26Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 27:
                        return Diff27Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 28:
                        return Diff28Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 29:
                        return Diff29Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 30:
                        return Diff30Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    case 31:
                        return Diff31Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    // 32 is the largest length with its own helper; DiffOtherBytes also calls
                    // Diff32Bytes for the first 32 bytes of any longer range, so both paths share
                    // one implementation of that head.
                    case 32:
                        return Diff32Bytes(byteList1, nStartPos1, byteList2, nStartPos2);
                    // The default branch receives every size not listed, so besides ranges longer
                    // than 32 it also gets 0 and negative sizes. For those DiffOtherBytes reads
                    // neither array and returns true.
                    default:
                        // nByteSize is forwarded only on this path, since each fixed helper takes
                        // its length from the number of comparisons in its own body.
                        return DiffOtherBytes(nByteSize, byteList1, nStartPos1, byteList2, nStartPos2);
                }
            }
            catch (Exception)
            {
                // Each helper reached from the switch catches its own exceptions and returns
                // false, so a bad index shows up as a false return value there. Any exception that
                // does reach this handler also ends in false after a StackTrace of the current
                // stack is built, so the caller cannot tell an error from a mismatch.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ˜GÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff1Byte(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // The single comparison sits in a try so that a start position outside either array,
            // or a null array, gives false instead of an exception.
            try
            {
                // The byteList2 byte acts as a mask of required bits: the test passes when ANDing
                // it with the byteList1 byte leaves it unchanged. For example 0xA7 against 0x25
                // gives 0xA7 & 0x25 = 0x25, a pass; 0x12 against 0x03 gives 0x02, which differs
                // from 0x03, so the method returns false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                // Reached only when the one pair passed, so true here means every bit set in
                // byteList2[nStartPos2] is also set in byteList1[nStartPos1]; extra bits in
                // byteList1 are allowed.
                return true;
            }
            catch (Exception)
            {
                // An index outside an array, for instance nStartPos1 equal to byteList1.Length,
                // ends here and is reported as false, the same answer as a failed bit test.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// X¯ÓÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff2Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Both comparisons share one try, so an out-of-range second byte still yields false
            // even after the first byte passed.
            try
            {
                // Offset 0 is tested first. With byteList1 bytes 0xFF, 0x0C and byteList2 bytes
                // 0x80, 0x04, this step computes 0xFF & 0x80 = 0x80, which equals the mask, so
                // control moves on.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                // In the same example 0x0C & 0x04 = 0x04 also passes and the method returns true.
                // Had the second mask byte been 0x03, 0x0C & 0x03 = 0x00 would not equal 0x03 and
                // the result would be false.
                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                // True requires both pairs to pass. Bits present in byteList1 but absent from
                // byteList2 never cause a failure; only bits of byteList2 that byteList1 lacks do.
                return true;
            }
            catch (Exception)
            {
                // An exception from either of the four reads lands here and is returned as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÛGÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff3Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // The three reads are not bounds-checked up front; the try turns a read past either
            // array's end into false.
            try
            {
                // Suppose byteList1 has length 10 and nStartPos1 is 8. Offset 0 reads index 8,
                // which is in range, so this pair can pass.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                // In that example offset 1 reads index 9, the last valid index of a ten-element
                // array, and can pass as well.
                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                // Offset 2 then reads index 10, which throws. The handler returns false even
                // though the two earlier pairs passed, so a range ending past the array never
                // counts as a match.
                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                // True means all three masks were satisfied and all six reads fell inside their
                // arrays.
                return true;
            }
            catch (Exception)
            {
                // The IndexOutOfRangeException from the length-10 example above is caught here and
                // reported as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÏÌÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff4Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Offsets 0 to 3 are compared on each side, so each array needs at least its start
            // position plus four elements; nStartPos2 = 6 needs byteList2 of length 10 or more.
            try
            {
                // A byteList2 byte of 0x00 requires no bits, since x & 0x00 is 0x00 for any x, so
                // such a pair passes whatever the byteList1 byte holds.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                // Each step stands alone: a pass at offset 0 carries nothing over to offset 1, and
                // the bits of one pair never affect another.
                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                // The last of the four pairs; returning false here means offsets 0 to 2 had
                // already passed.
                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                // Reached only after four passing pairs, with all eight reads in range.
                return true;
            }
            catch (Exception)
            {
                // Null arrays or out-of-range start positions end here and yield false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ˜ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff5Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Five fixed comparisons follow, offsets 0 to 4, all guarded by the same handler.
            try
            {
                // A mask byte of 0xFF demands every bit, so it passes only when the byteList1 byte
                // is also 0xFF. For example 0xFE & 0xFF = 0xFE, which is not 0xFF, so a byteList1
                // byte of 0xFE fails here.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                // The test is not plain equality: 0xF7 against mask 0x37 passes because 0xF7 &
                // 0x37 = 0x37, even though the two bytes differ.
                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                // Offset 4 is the fifth and last pair; with nStartPos1 = 3 it reads byteList1[7],
                // so byteList1 needs at least 8 elements.
                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                // True once all five byteList2 bytes had their set bits present in byteList1.
                return true;
            }
            catch (Exception)
            {
                // Failures from indexing or a null reference during the five comparisons return
                // false here.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÓŸÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff6Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Six pairs are checked in order from offset 0, and the first failing pair ends the
            // method.
            try
            {
                // The comparison runs one way only. byteList1 byte 0xF3 against byteList2 byte
                // 0x31 passes, since 0xF3 & 0x31 = 0x31; with the arrays swapped, 0x31 & 0xF3 =
                // 0x31, which is not 0xF3, so it fails. Swapping the two array arguments can
                // change the result.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                // The same array may be passed as both byteList1 and byteList2 with different
                // starts, since the method only reads from them.
                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                // Offset 5 is the sixth and final pair; for nStartPos2 = 10 it reads
                // byteList2[15].
                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                // True means all six byteList2 bytes are covered bit for bit.
                return true;
            }
            catch (Exception)
            {
                // Any exception raised by the twelve reads is reported as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ˜åÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff7Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // DiffBytes routes nByteSize 7 here; offsets 0 to 6 are compared.
            try
            {
                // Identical bytes always pass, because x & x equals x, so two equal seven-byte
                // ranges return true.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                // Offset 3 is the middle of the seven pairs; a failure here leaves offsets 4 to 6
                // unread.
                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                // Offset 6 reads byteList1[nStartPos1 + 6], so with nStartPos1 = 10 the array must
                // have at least 17 elements.
                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                // True after seven passing pairs with every read in range.
                return true;
            }
            catch (Exception)
            {
                // Out-of-range or null input comes back as false from this handler.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ¢ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff8Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Eight comparisons, one per offset 0 to 7, all inside a single try.
            try
            {
                // First pair worked through: 0x3C against mask 0x0C gives 0x3C & 0x0C = 0x0C, a
                // pass; against mask 0x42 it gives 0x00, a failure that returns false at once.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                // By the time offset 4 is read, offsets 0 to 3 have all passed; the first half of
                // the range is settled.
                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                // Offset 7 closes the range, so byteList2 needs at least nStartPos2 + 8 elements;
                // nStartPos2 = 2 needs length 10.
                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // True after all eight pairs pass.
                return true;
            }
            catch (Exception)
            {
                // Every exception raised by the eight pairs of reads becomes false here.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ±åÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff9Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Nine pairs are compared, offsets 0 to 8.
            try
            {
                // A negative start fails immediately: with nStartPos1 = -1 the first read is
                // byteList1[-1], which throws, and the handler returns false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                // Offset 4 is reached only after four passing pairs; a failure from here on still
                // leaves the later offsets unread.
                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // Offset 8 is the last; for nStartPos2 = 2 it reads byteList2[10], so byteList2
                // needs at least 11 elements.
                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // True once nine byteList2 bytes are all covered by the matching byteList1 bytes.
                return true;
            }
            catch (Exception)
            {
                // Exceptions, including the one from a negative start, are turned into false here.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÀïÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff10Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Ten pairs are compared, with the first failure ending the method.
            try
            {
                // If offset 0 already fails, the other nine pairs are never read, so an array that
                // is too short matters only once the earlier pairs pass; either way the answer is
                // false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                // Example at offset 4: byteList1 byte 0x1E against mask 0x06 gives 0x1E & 0x06 =
                // 0x06, a pass; against mask 0x21 it gives 0x00, a failure.
                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Offset 9 is the tenth and final pair; nStartPos1 = 20 makes it read
                // byteList1[29].
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                // True after ten passes; no bytes beyond offset 9 are looked at, whatever the
                // arrays hold there.
                return true;
            }
            catch (Exception)
            {
                // Reads past the end or on a null array land here and return false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ±ÜÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff11Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Eleven pairs are checked, offsets 0 to 10.
            try
            {
                // Both operands are bytes, so the AND is computed as an int and the byteList2 byte
                // is widened for the comparison; all values stay within 0 to 255, so the test is
                // exact.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                // Example at offset 5: 0x0F & 0x0F = 0x0F passes, while 0x0F against mask 0xF0
                // gives 0x00 and fails.
                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                // Offset 10 is the last read; an eleven-byte range starting at 0 needs arrays of
                // at least 11 elements.
                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                // True means all eleven byteList2 bytes had every set bit present in byteList1.
                return true;
            }
            catch (Exception)
            {
                // Exceptions from the eleven pairs of reads are reported as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÁÛÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff12Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twelve fixed comparisons follow, offsets 0 to 11.
            try
            {
                // Example: 0x5A against mask 0x42 gives 0x5A & 0x42 = 0x42, a pass, since both
                // bits of the mask, 0x40 and 0x02, are set in 0x5A.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                // Example at offset 5: 0x5A against mask 0x24 gives 0x5A & 0x24 = 0x00, not 0x24,
                // so the method would stop here.
                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                // Offset 11 ends the range of twelve; with nStartPos1 = 4 it reads byteList1[15].
                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                // True after twelve passing pairs.
                return true;
            }
            catch (Exception)
            {
                // Any exception in the twelve comparisons results in false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÌGÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff13Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Thirteen pairs are compared, offsets 0 to 12.
            try
            {
                // A mask needing more bits than byteList1 provides fails: 0x80 against mask 0x81
                // gives 0x80 & 0x81 = 0x80, which is not 0x81, so the method returns false at the
                // first pair.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                // Example at offset 7: byteList1 byte 0x1F against mask 0x10 gives 0x1F & 0x10 =
                // 0x10, so checking continues to offset 8.
                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                // Offset 12 is the thirteenth and final pair; nStartPos2 = 7 makes it read
                // byteList2[19].
                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                // True means thirteen passing pairs with all reads in range.
                return true;
            }
            catch (Exception)
            {
                // False is returned for any exception raised by the thirteen pairs of reads.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ÎGÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff14Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Each array must have at least its start plus 14 elements; for nStartPos1 = 6
            // byteList1 needs length 20 or more.
            try
            {
                // Pairs are compared upward from offset 0, and the first pair whose mask bits are
                // not all present ends the method with false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                // Example at offset 7: 0x6E against mask 0x0A gives 0x6E & 0x0A = 0x0A, a pass.
                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                // Offset 13 is the last of fourteen and reads byteList1[nStartPos1 + 13] and
                // byteList2[nStartPos2 + 13].
                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                // True after fourteen passes.
                return true;
            }
            catch (Exception)
            {
                // Out-of-range indices or null arrays in any of the fourteen pairs give false
                // here.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ËúÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff15Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Fifteen pairs are compared, offsets 0 to 14.
            try
            {
                // A start position at or beyond an array's length throws on this first read, and
                // the handler returns false without any pair having been tested.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                // Example at offset 7: 0x99 & 0x11 = 0x11 passes, while 0x99 against mask 0x22
                // gives 0x00 and fails.
                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                // Offset 14 is the last of the fifteen; nStartPos1 = 1 makes it read
                // byteList1[15], so byteList1 needs at least 16 elements.
                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                // True once all fifteen masks are satisfied.
                return true;
            }
            catch (Exception)
            {
                // Exceptions from the fifteen pairs of reads are returned as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ³÷Ïג՜ïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff16Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Sixteen pairs are compared, offsets 0 to 15, for nByteSize 16.
            try
            {
                // Each byteList2 byte lists required bits; a mask of 0x01 asks only for the lowest
                // bit, so any odd byteList1 byte passes it and any even one fails.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // Offset 8 starts the second half of the sixteen; only offsets 0 to 7 have passed
                // when it is read.
                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                // Offset 15 is last; with both starts at 0 each array needs at least 16 elements.
                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                // True after sixteen passes.
                return true;
            }
            catch (Exception)
            {
                // Any exception among the sixteen pairs ends here as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ³÷˜GÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff17Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Seventeen pairs are compared, offsets 0 to 16.
            try
            {
                // The two starts are independent: with nStartPos1 = 3 and nStartPos2 = 0 the
                // method reads byteList1[3] to byteList1[19] against byteList2[0] to
                // byteList2[16].
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // Example at offset 8: 0xC0 against mask 0x40 gives 0x40, a pass; reversed, 0x40
                // against mask 0xC0 gives 0x40, not 0xC0, a failure.
                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                // Offset 16 reads the seventeenth byte; in the example starts above it reads
                // byteList1[19] and byteList2[16].
                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                // True once all seventeen pairs pass.
                return true;
            }
            catch (Exception)
            {
                // An exception from any of the seventeen pairs is turned into false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ³÷X¯ÏðÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff18Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Eighteen pairs are compared, offsets 0 to 17.
            try
            {
                // Bits are compared in place, with no shifting: a required bit 0x01 in a byteList2
                // byte cannot be met by bit 0x02 of the same byteList1 byte or by any bit of a
                // neighbouring byte.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // Example at offset 8: 0x77 against mask 0x70 gives 0x77 & 0x70 = 0x70, a pass.
                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                // Offset 17 is the last read; nStartPos2 = 5 makes it byteList2[22], so byteList2
                // needs at least 23 elements.
                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                // True after eighteen passing pairs.
                return true;
            }
            catch (Exception)
            {
                // False for any exception during the eighteen comparisons.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ³÷˜åÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff19Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Nineteen pairs are compared, offsets 0 to 18.
            try
            {
                // The order of the checks decides how many bytes are read and which read throws
                // first; in every failing case the answer is false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0x0F & 0x08 = 0x08 passes, while 0x0F against mask 0x18
                // gives 0x08, not 0x18, and fails.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                // Offset 18 ends the nineteen; nStartPos1 = 0 needs byteList1 of length 19 or
                // more.
                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                // True means nineteen masks were satisfied.
                return true;
            }
            catch (Exception)
            {
                // Exceptions among the nineteen pairs of reads become false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §1ÏÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff20Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty pairs are compared, offsets 0 to 19.
            try
            {
                // Range example: with nStartPos1 = 12 and a byteList1 of 30 elements, offsets 0 to
                // 17 read indices 12 to 29 and offset 18 reads index 30, which throws, so the
                // method returns false if the earlier pairs passed.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0xB4 against mask 0x34 gives 0xB4 & 0x34 = 0x34, a pass.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                // Offset 19 is last; nStartPos2 = 4 makes it read byteList2[23], so byteList2
                // needs at least 24 elements.
                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                // True after twenty passes.
                return true;
            }
            catch (Exception)
            {
                // The IndexOutOfRangeException from the 30-element example, or any other
                // exception, is reported here as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// Ú¯ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff21Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-one pairs are compared, offsets 0 to 20.
            try
            {
                // A range of 21 bytes starting at index 0 covers indices 0 to 20; arrays longer
                // than that are accepted and their later bytes are ignored.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                // Example at offset 10: 0xE1 against mask 0x21 gives 0xE1 & 0x21 = 0x21, a pass.
                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                // Offset 20 is the final pair; nStartPos1 = 10 makes it read byteList1[30].
                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                // True once all twenty-one byteList2 bytes are covered.
                return true;
            }
            catch (Exception)
            {
                // Any exception in the twenty-one comparisons gives false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §2ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff22Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-two pairs are compared, offsets 0 to 21.
            try
            {
                // Bytes outside the two 22-byte windows are never read, so their contents cannot
                // affect the result.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                // Example at offset 10: 0x8F against mask 0x0E gives 0x8F & 0x0E = 0x0E, a pass.
                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                // Offset 21 is the last; with nStartPos2 = 0 byteList2 needs at least 22 elements.
                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                // True after twenty-two passing pairs.
                return true;
            }
            catch (Exception)
            {
                // Exceptions during the twenty-two pairs end here as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §3ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff23Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-three pairs are compared, offsets 0 to 22.
            try
            {
                // The method only reads, so calling it changes neither array and the same
                // arguments give the same answer while the arrays stay unchanged.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                // Example at offset 11: 0x3B against mask 0x44 gives 0x3B & 0x44 = 0x00, not 0x44,
                // so the method would return false here.
                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                // Offset 22 is last; nStartPos1 = 9 makes it read byteList1[31], so byteList1
                // needs at least 32 elements.
                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                // True means twenty-three passing pairs.
                return true;
            }
            catch (Exception)
            {
                // False for any exception among the twenty-three pairs of reads.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §4ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff24Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-four pairs are compared, offsets 0 to 23.
            try
            {
                // With one 32-element array passed as both arguments and starts 0 and 8, the
                // method checks whether bytes 0 to 23 contain every set bit of bytes 8 to 31.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                // Example at offset 10: 0xAA against mask 0x0A gives 0xAA & 0x0A = 0x0A, a pass.
                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                // Offset 23 is last; in the shared-array example above it reads index 23 for
                // byteList1 and index 31 for byteList2.
                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                // True after twenty-four passes.
                return true;
            }
            catch (Exception)
            {
                // Exceptions among the twenty-four pairs are reported as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// ³÷I¯ÏðÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff25Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // DiffBytes sends nByteSize 25 here; offsets 0 to 24 are compared.
            try
            {
                // Each array needs its start plus 25 elements; nStartPos2 = 7 needs byteList2 of
                // length 32 or more.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // Example at offset 8: 0x55 against mask 0xAA gives 0x55 & 0xAA = 0x00, because
                // the two bytes share no bits, so the method would stop here with false.
                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                // Offset 24 is the last of twenty-five and reads byteList2[nStartPos2 + 24].
                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                // True after twenty-five passes.
                return true;
            }
            catch (Exception)
            {
                // Any exception during the twenty-five comparisons becomes false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §5ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff26Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-six pairs are compared, offsets 0 to 25.
            try
            {
                // A failure at offset 0 costs two element reads; a full pass costs 52, two per
                // offset.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0xFC against mask 0x84 gives 0xFC & 0x84 = 0x84, a pass.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                // Offset 25 is last; nStartPos1 = 6 makes it read byteList1[31].
                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                // True once all twenty-six masks are met.
                return true;
            }
            catch (Exception)
            {
                // Exceptions from the twenty-six pairs of reads return false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §6ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff27Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-seven pairs are compared, offsets 0 to 26.
            try
            {
                // Each array needs its start plus 27 elements; a start of 5 needs length 32.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0x10 against mask 0x11 gives 0x10 & 0x11 = 0x10, not 0x11,
                // so the low bit is missing and the method returns false.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                // Offset 26 is the final pair of the twenty-seven.
                if ((byteList1[nStartPos1 + 26] & byteList2[nStartPos2 + 26]) != byteList2[nStartPos2 + 26]) return false;

                // True after twenty-seven passes.
                return true;
            }
            catch (Exception)
            {
                // Any exception in the twenty-seven comparisons is returned as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §7ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff28Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-eight pairs are compared, offsets 0 to 27.
            try
            {
                // The first pair is read before anything else, so a null byteList1 or byteList2
                // throws here and ends in false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0xE7 against mask 0x81 gives 0xE7 & 0x81 = 0x81, a pass.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                if ((byteList1[nStartPos1 + 26] & byteList2[nStartPos2 + 26]) != byteList2[nStartPos2 + 26]) return false;

                // Offset 27 is last; nStartPos2 = 4 makes it read byteList2[31].
                if ((byteList1[nStartPos1 + 27] & byteList2[nStartPos2 + 27]) != byteList2[nStartPos2 + 27]) return false;

                // True after twenty-eight passing pairs.
                return true;
            }
            catch (Exception)
            {
                // Exceptions among the twenty-eight pairs become false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §8ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff29Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Twenty-nine pairs are compared, offsets 0 to 28.
            try
            {
                // The result is the logical AND of twenty-nine independent per-byte tests,
                // evaluated left to right with an early exit.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                // Example at offset 8: 0x6C against mask 0x48 gives 0x6C & 0x48 = 0x48, a pass.
                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                if ((byteList1[nStartPos1 + 26] & byteList2[nStartPos2 + 26]) != byteList2[nStartPos2 + 26]) return false;

                if ((byteList1[nStartPos1 + 27] & byteList2[nStartPos2 + 27]) != byteList2[nStartPos2 + 27]) return false;

                // Offset 28 is last; nStartPos1 = 3 makes it read byteList1[31].
                if ((byteList1[nStartPos1 + 28] & byteList2[nStartPos2 + 28]) != byteList2[nStartPos2 + 28]) return false;

                // True means all twenty-nine byteList2 bytes were covered.
                return true;
            }
            catch (Exception)
            {
                // Any exception during the twenty-nine pairs yields false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §9ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff30Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Thirty pairs are compared, offsets 0 to 29.
            try
            {
                // A range of thirty starting at nStartPos2 = 2 needs byteList2 of at least 32
                // elements; a 31-element array throws at offset 29 and gives false.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0x2D against mask 0x0D gives 0x2D & 0x0D = 0x0D, a pass.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                if ((byteList1[nStartPos1 + 26] & byteList2[nStartPos2 + 26]) != byteList2[nStartPos2 + 26]) return false;

                if ((byteList1[nStartPos1 + 27] & byteList2[nStartPos2 + 27]) != byteList2[nStartPos2 + 27]) return false;

                if ((byteList1[nStartPos1 + 28] & byteList2[nStartPos2 + 28]) != byteList2[nStartPos2 + 28]) return false;

                // Offset 29 is the last of thirty; in the example above it reads byteList2[31].
                if ((byteList1[nStartPos1 + 29] & byteList2[nStartPos2 + 29]) != byteList2[nStartPos2 + 29]) return false;

                // True after thirty passes.
                return true;
            }
            catch (Exception)
            {
                // Exceptions, such as the one from the 31-element example, are returned as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §10ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff31Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Thirty-one pairs are compared, offsets 0 to 30.
            try
            {
                // Only the bits set in byteList2 are tested, so a byteList2 range of all 0x00
                // bytes passes against any in-range byteList1 range.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                // Example at offset 9: 0x7E against mask 0x81 gives 0x7E & 0x81 = 0x00, so both
                // required bits are missing and the method returns false.
                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                if ((byteList1[nStartPos1 + 26] & byteList2[nStartPos2 + 26]) != byteList2[nStartPos2 + 26]) return false;

                if ((byteList1[nStartPos1 + 27] & byteList2[nStartPos2 + 27]) != byteList2[nStartPos2 + 27]) return false;

                if ((byteList1[nStartPos1 + 28] & byteList2[nStartPos2 + 28]) != byteList2[nStartPos2 + 28]) return false;

                if ((byteList1[nStartPos1 + 29] & byteList2[nStartPos2 + 29]) != byteList2[nStartPos2 + 29]) return false;

                // Offset 30 is last; nStartPos1 = 1 makes it read byteList1[31].
                if ((byteList1[nStartPos1 + 30] & byteList2[nStartPos2 + 30]) != byteList2[nStartPos2 + 30]) return false;

                // True after thirty-one passes.
                return true;
            }
            catch (Exception)
            {
                // Any exception in the thirty-one pairs ends here as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §11ÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool Diff32Bytes(byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Thirty-two pairs, offsets 0 to 31. DiffBytes calls this for nByteSize 32, and
            // DiffOtherBytes calls it for the first 32 bytes of every longer range.
            try
            {
                // With starts 0 and 0 both arrays need at least 32 elements; for a 40-byte range
                // via DiffOtherBytes this covers indices 0 to 31 and the loop there does the rest.
                if ((byteList1[nStartPos1 + 0] & byteList2[nStartPos2 + 0]) != byteList2[nStartPos2 + 0]) return false;

                if ((byteList1[nStartPos1 + 1] & byteList2[nStartPos2 + 1]) != byteList2[nStartPos2 + 1]) return false;

                if ((byteList1[nStartPos1 + 2] & byteList2[nStartPos2 + 2]) != byteList2[nStartPos2 + 2]) return false;

                if ((byteList1[nStartPos1 + 3] & byteList2[nStartPos2 + 3]) != byteList2[nStartPos2 + 3]) return false;

                if ((byteList1[nStartPos1 + 4] & byteList2[nStartPos2 + 4]) != byteList2[nStartPos2 + 4]) return false;

                if ((byteList1[nStartPos1 + 5] & byteList2[nStartPos2 + 5]) != byteList2[nStartPos2 + 5]) return false;

                if ((byteList1[nStartPos1 + 6] & byteList2[nStartPos2 + 6]) != byteList2[nStartPos2 + 6]) return false;

                if ((byteList1[nStartPos1 + 7] & byteList2[nStartPos2 + 7]) != byteList2[nStartPos2 + 7]) return false;

                if ((byteList1[nStartPos1 + 8] & byteList2[nStartPos2 + 8]) != byteList2[nStartPos2 + 8]) return false;

                if ((byteList1[nStartPos1 + 9] & byteList2[nStartPos2 + 9]) != byteList2[nStartPos2 + 9]) return false;

                if ((byteList1[nStartPos1 + 10] & byteList2[nStartPos2 + 10]) != byteList2[nStartPos2 + 10]) return false;

                if ((byteList1[nStartPos1 + 11] & byteList2[nStartPos2 + 11]) != byteList2[nStartPos2 + 11]) return false;

                if ((byteList1[nStartPos1 + 12] & byteList2[nStartPos2 + 12]) != byteList2[nStartPos2 + 12]) return false;

                if ((byteList1[nStartPos1 + 13] & byteList2[nStartPos2 + 13]) != byteList2[nStartPos2 + 13]) return false;

                if ((byteList1[nStartPos1 + 14] & byteList2[nStartPos2 + 14]) != byteList2[nStartPos2 + 14]) return false;

                // Example at offset 15: 0xF0 against mask 0xF0 gives 0xF0, a pass, as any byte
                // ANDed with itself is unchanged.
                if ((byteList1[nStartPos1 + 15] & byteList2[nStartPos2 + 15]) != byteList2[nStartPos2 + 15]) return false;

                if ((byteList1[nStartPos1 + 16] & byteList2[nStartPos2 + 16]) != byteList2[nStartPos2 + 16]) return false;

                if ((byteList1[nStartPos1 + 17] & byteList2[nStartPos2 + 17]) != byteList2[nStartPos2 + 17]) return false;

                if ((byteList1[nStartPos1 + 18] & byteList2[nStartPos2 + 18]) != byteList2[nStartPos2 + 18]) return false;

                if ((byteList1[nStartPos1 + 19] & byteList2[nStartPos2 + 19]) != byteList2[nStartPos2 + 19]) return false;

                if ((byteList1[nStartPos1 + 20] & byteList2[nStartPos2 + 20]) != byteList2[nStartPos2 + 20]) return false;

                if ((byteList1[nStartPos1 + 21] & byteList2[nStartPos2 + 21]) != byteList2[nStartPos2 + 21]) return false;

                if ((byteList1[nStartPos1 + 22] & byteList2[nStartPos2 + 22]) != byteList2[nStartPos2 + 22]) return false;

                if ((byteList1[nStartPos1 + 23] & byteList2[nStartPos2 + 23]) != byteList2[nStartPos2 + 23]) return false;

                if ((byteList1[nStartPos1 + 24] & byteList2[nStartPos2 + 24]) != byteList2[nStartPos2 + 24]) return false;

                if ((byteList1[nStartPos1 + 25] & byteList2[nStartPos2 + 25]) != byteList2[nStartPos2 + 25]) return false;

                if ((byteList1[nStartPos1 + 26] & byteList2[nStartPos2 + 26]) != byteList2[nStartPos2 + 26]) return false;

                if ((byteList1[nStartPos1 + 27] & byteList2[nStartPos2 + 27]) != byteList2[nStartPos2 + 27]) return false;

                if ((byteList1[nStartPos1 + 28] & byteList2[nStartPos2 + 28]) != byteList2[nStartPos2 + 28]) return false;

                if ((byteList1[nStartPos1 + 29] & byteList2[nStartPos2 + 29]) != byteList2[nStartPos2 + 29]) return false;

                if ((byteList1[nStartPos1 + 30] & byteList2[nStartPos2 + 30]) != byteList2[nStartPos2 + 30]) return false;

                // Offset 31 is the last pair checked here; anything further is left to the caller.
                if ((byteList1[nStartPos1 + 31] & byteList2[nStartPos2 + 31]) != byteList2[nStartPos2 + 31]) return false;

                // On the DiffOtherBytes path, true here lets its loop continue from offset 32.
                return true;
            }

            catch (Exception)
            {
                // Because this handler returns false itself, DiffOtherBytes receives an
                // out-of-range or null failure in the first 32 bytes as a plain false rather than
                // an exception.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
        /// <summary>
        /// §sÏÜïÜéO©— Œ¬Ä∫ñvÓŸ
        /// </summary>
        private static bool DiffOtherBytes(int nByteSize, byte[] byteList1, int nStartPos1, byte[] byteList2, int nStartPos2)
        {
            // Handles every length the switch in DiffBytes does not list; the try covers only the
            // loop's reads, since Diff32Bytes catches its own exceptions.
            try
            {
                // i holds the first offset the loop must still check; it stays 0 unless the
                // 32-byte head has already been handled.
                int i = 0;

                // Ranges longer than 32 reuse the unrolled 32-byte helper for their head. For
                // nByteSize 40 that covers offsets 0 to 31, leaving offsets 32 to 39 for the loop.
                if (nByteSize > 32)
                {
                    // A false from Diff32Bytes means a failed mask or an exception in the head;
                    // either way the method stops here without reading the tail.
                    if (Diff32Bytes(byteList1, nStartPos1, byteList2, nStartPos2) == false) return false;
                    // Setting i to 32 makes the loop start right after the bytes Diff32Bytes has
                    // already checked, so no pair is tested twice.
                    i = 32;
                }

                // For nByteSize 0 or any negative value, i is 0 and the condition j < nByteSize is
                // false at once, so neither array is read and the method returns true. For
                // nByteSize 40 the loop runs j = 32 to 39, eight iterations.
                for (int j = i; j < nByteSize; j++)
                {
                    // Same per-byte rule as the fixed helpers: every set bit of
                    // byteList2[nStartPos2 + j] must also be set in byteList1[nStartPos1 + j], or
                    // the method returns false at this offset.
                    if ((byteList1[nStartPos1 + j] & byteList2[nStartPos2 + j]) != byteList2[nStartPos2 + j]) return false;
                }

                // True when the head, if any, and every loop offset passed, and also for sizes of
                // 0 or below, where nothing was compared.
                return true;
            }
            catch (Exception)
            {
                // Catches exceptions from the loop's reads, for example a 40-byte range whose
                // byteList1 holds only 36 elements, which throws at j = 36, and reports them as
                // false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // ¥®ìG
                return false;
            }
        }
    }
}
