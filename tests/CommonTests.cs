/*
 * Exercises the helpers in the common library through xUnit facts: little-endian byte packing at
 * offsets, hex string conversion, drive letter IDs, a growable bit-flag array, numbered sequence
 * files, a most-recent-first string list and an encrypted string store that is reopened from disk.
 * Each fact builds its own input, and the file and store facts write into a fresh GUID-named temp
 * folder so runs never see each other's files. Test parallelization is switched off for the whole
 * assembly, so facts that set process-wide environment variables or shared static state never run
 * at the same time.
 */
using System;
using System.IO;
using System.Linq;
using common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class CommonTests
    {
        [Fact]
        public void ByteControl_RoundTripsLittleEndianAtOffset()
        {
            // The offsets 1, 5, 13, 15 and 19 pack an int (4 bytes), a long (8), a ushort (2), a
            // uint (4) and a ulong (8) back to back, ending at byte 26, so byte 0 staying zero
            // shows each write starts at its offset and not before it.
            byte[] b = new byte[32];
            clsByteControl.IntToByte(ref b, 1, -2);
            clsByteControl.LongToByte(ref b, 5, 0x0102030405060708L);
            clsByteControl.UShortToByte(ref b, 13, 0xBEEF);
            clsByteControl.UIntToByte(ref b, 15, 0xFFFFFFFEu);
            clsByteControl.ULongToByte(ref b, 19, ulong.MaxValue - 1);
            Assert.Equal(0, b[0]);
            // -2 as a 32-bit two's-complement value is 0xFFFFFFFE, and little-endian order puts
            // its low byte 0xFE first.
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF }, new[] { b[1], b[2], b[3], b[4] });
            // The long's least significant byte 0x08 lands at its own offset 5, which shows 8-byte
            // values are little-endian too.
            Assert.Equal(0x08, b[5]);
            Assert.Equal(-2, clsByteControl.ByteToInt(b, 1));
            Assert.Equal(0x0102030405060708L, clsByteControl.ByteToLong(b, 5));
            Assert.Equal(0xBEEF, clsByteControl.ByteToUShort(b, 13));
            Assert.Equal(0xFFFFFFFEu, clsByteControl.ByteToUInt(b, 15));
            Assert.Equal(ulong.MaxValue - 1, clsByteControl.ByteToULong(b, 19));
        }

        [Fact]
        public void ByteControl_HexStringBothWays()
        {
            byte[] b = { 0x00, 0x0A, 0xFF, 0x7F };
            // Output is upper case with two digits per byte, so 0x0A gives "0A" and a zero byte
            // keeps its leading zero; the (b, 1, 2) overload takes a start index and a byte count.
            Assert.Equal("000AFF7F", clsByteControl.BytesToHexString(b));
            Assert.Equal("0AFF", clsByteControl.BytesToHexString(b, 1, 2));
            // HEX_STRING_TABLE is indexed by byte value and holds that byte's two-character text.
            Assert.Equal("7F", clsByteControl.HEX_STRING_TABLE[0x7F]);
            Assert.Equal(b, clsByteControl.HexStringToBytes("000AFF7F"));
            byte[] small = new byte[1];
            // The call is given a one-byte buffer by ref and still returns 4, the decoded byte
            // count, while small ends up holding all four bytes, so a buffer that is too short is
            // swapped for one large enough.
            Assert.Equal(4, clsByteControl.HexStringToBytes("000AFF7F", ref small));
            Assert.Equal(b, small);
        }

        [Fact]
        public void DriveID_BothWaysAndInvalid()
        {
            // A path maps to the ID of its drive case-insensitively, and converting that ID back
            // gives the upper-case root "C:\"; index 25 comes back as Z.
            Assert.Equal("C:\\", clsDriveID.GetDriveLetter(clsDriveID.GetDriveID("c:\\Windows")));
            Assert.Equal(clsDriveID.GetDriveID("Z:"), clsDriveID.GetDriveID(clsDriveID.GetDriveLetter(25)));
            // 0xFF is the invalid ID: an empty string, a path with no drive letter and a
            // non-letter before the colon all give it, and GetDriveLetter returns an empty string
            // for 0xFF and for other out-of-range IDs such as 0xFE.
            Assert.Equal(0xFF, clsDriveID.GetDriveID(""));
            Assert.Equal(0xFF, clsDriveID.GetDriveID("/tmp"));
            Assert.Equal(0xFF, clsDriveID.GetDriveID("1:\\"));
            Assert.Equal("", clsDriveID.GetDriveLetter(0xFF));
            Assert.Equal("", clsDriveID.GetDriveLetter(0xFE));
        }

        [Fact]
        public void BitFlag_SetGetAndGrow()
        {
            // Starting from an empty array, setting bit 9 grows it to two bytes; bit n lives in
            // byte n / 8 at bit n % 8, so 9 sets 0x02 in byte 1 and 0 sets 0x01 in byte 0.
            byte[] flags = new byte[0];
            clsBitFlag.SetIndexFlag(9, true, ref flags);
            clsBitFlag.SetIndexFlag(0, true, ref flags);
            Assert.Equal(new byte[] { 0x01, 0x02 }, flags);
            Assert.True(clsBitFlag.GetIndexFlag(9, flags));
            Assert.False(clsBitFlag.GetIndexFlag(8, flags));
            // Asking for an index past the array (bit 100 would be in byte 12) returns false
            // instead of throwing.
            Assert.False(clsBitFlag.GetIndexFlag(100, flags));
            clsBitFlag.SetIndexFlag(9, false, ref flags);
            Assert.False(clsBitFlag.GetIndexFlag(9, flags));
        }

        [Fact]
        public void SequenceFile_TakesNextFreeNumber()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "seq_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            string sPath1, sPath2;
            int n1, n2;
            // Both opens use the same prefix, extension and 4-digit width, and they get numbers 0
            // and then 1 because the first file now exists on disk and so counts as taken; the
            // number is zero-padded to four digits, as in data0001.dat, and each using block
            // closes its stream at once.
            using (clsSequenceFile.OpenFile(sFolder, "data", ".dat", 4, 0, out sPath1, out n1)) { }
            using (clsSequenceFile.OpenFile(sFolder, "data", ".dat", 4, 0, out sPath2, out n2)) { }
            Assert.Equal(0, n1);
            Assert.Equal(1, n2);
            Assert.Equal(Path.Combine(sFolder, "data0001.dat"), sPath2);
            Assert.True(File.Exists(sPath2));
        }

        [Fact]
        public void StringQueList_PutsValueFirstInTheCallersList()
        {
            string[] list = { "a", "b" };
            // RegistValue puts the new value at the front of the caller's array, replacing the
            // array through ref, and returns true.
            Assert.True(clsStringQueList.RegistValue("c", ref list));
            Assert.Equal(new[] { "c", "a", "b" }, list);
            // at the limit the last one falls off
            Assert.True(clsStringQueList.RegistValue("d", ref list, 3));
            Assert.Equal(new[] { "d", "c", "a" }, list);
        }

        [Fact]
        public void StringStore_StoresEncryptedAndReadsBackAfterReopen()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "store_" + Guid.NewGuid().ToString("N"));
            clsStringStore store = new clsStringStore();
            // The reopened instance below is given the same number, folder, name and key, and it
            // reads back what this one wrote.
            Assert.True(store.InitStore(42, sFolder, "store", "secret-key"));
            // 3300 bytes encrypt to 3312: 13 sectors of 255 bytes less the start sector's 4-byte length hold only 3311
            string sLong = string.Concat(Enumerable.Repeat("0123456789", 330));
            // AddValue returns one key per input string, and the repeated folder string gets back
            // the key of its first copy.
            long[] keys = store.AddValue(new[] { "C:\\フォルダ\\", "abc.txt", "C:\\フォルダ\\", sLong });
            Assert.Equal(keys[0], keys[2]);
            // After the flush, no file in the folder may contain "abc.txt" as plain text.
            Assert.True(store.FlushDataFile());
            foreach (string sFile in Directory.GetFiles(sFolder))
            {
                Assert.DoesNotContain("abc.txt", File.ReadAllText(sFile));
            }

            clsStringStore reopened = new clsStringStore();
            Assert.True(reopened.InitStore(42, sFolder, "store", "secret-key"));
            // GetString joins the strings of the given keys in order, turning the folder and file
            // name into one path; SearchString gives the key of a stored string, and the
            // 3300-character value comes back whole across the sector boundary.
            Assert.Equal("C:\\フォルダ\\abc.txt", reopened.GetString(new[] { keys[0], keys[1] }));
            Assert.Equal(keys[1], reopened.SearchString("abc.txt"));
            Assert.Equal(sLong, reopened.GetString(new[] { keys[3] }));
        }
    }
}
