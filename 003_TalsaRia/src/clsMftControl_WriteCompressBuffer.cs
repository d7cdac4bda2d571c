/*
 * Appends compact variable-width entries to per-thread byte buffers held in clsAnalyzeThreadValue
 * elements, one method for file-name n-gram index entries and one for extension entries. Both read
 * their inputs from the slot's workThreadValue and pick the smallest byte width, from 1 to 4, for
 * each number. They pack the two widths into one header byte as high and low nibbles, write the
 * numbers least significant byte first, advance the slot's write offset, and add the entry size to
 * a per-key byte tally dictionary. Each call touches only the array element at nThreadNo, so
 * different threads fill separate buffers and dictionaries. The caller must fill the matching
 * workThreadValue fields before each call, and both methods return false on out-of-range values or
 * any exception.
 */
using common;
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace TalsaRia
{
    public partial class clsMftControl
    {
        /// <summary>
        /// Writes one n-gram index entry for slot nThreadNo: 8 bytes of nSetFileNameNgramIndex, a
        /// header byte, the base record number and, when the count is above 1, the count. The base
        /// number is derived from nBeforeMftRecordNo and nFileNameIndexCount, so both must describe
        /// the current entry before the call. On success nFileNameNgramIndexBufBytes points just
        /// past the new entry, ready for the next call to append.
        /// </summary>
        private bool WriteCompressMftRecordNoBuffer(int nThreadNo, ref clsMftControl.clsAnalyzeThreadValue[] analyzeThreadValue)
        {
            try
            {
                // A previous record number of zero or less leaves no base to derive, so the entry
                // is refused with a logged error that includes the value, and nothing is written.
                if (analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo <= 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "前回レコード番号不正 : " + analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo.ToString());
                    return false;
                }
                // With a count of 0 or 1 the base is the previous number itself; otherwise the
                // base steps back count minus one, so base plus count minus one gives back the
                // previous number. Example: previous 1005 and count 6 give base 1000.
                if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount <= 1)
                {
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo;
                }
                else
                {
                    // In this branch the count is at least 2, so the count minus one passed to
                    // Convert.ToUInt32 is never negative and cannot raise an OverflowException.
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo = (int)(analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo - Convert.ToUInt32(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount - 1));
                }
                // Chooses the fewest bytes that hold the base number: up to 255 takes 1 byte, up
                // to 65535 takes 2, up to 16777215 takes 3, and up to 2147483647 takes 4. Base
                // 1000 from the example needs 2 bytes.
                if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo <= 255u)
                {
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes = 1;
                }
                else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo <= 65535u)
                {
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes = 2;
                }
                else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo <= 16777215u)
                {
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes = 3;
                }
                else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo <= 2147483647u)
                {
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes = 4;
                }
                else
                {
                    // A base number above the 4-byte signed maximum has no width in this layout,
                    // so the method returns false at once, without logging and before any byte is
                    // written.
                    return false;
                }
                // Reset to 0 because workThreadValue keeps the width from the previous call; a
                // width of 0 means a count of 0 or 1, for which no count bytes are written.
                analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes = 0;
                if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount > 1)
                {
                    // Same width ladder as the base number, applied to the count. Count 6 from the
                    // example needs 1 byte.
                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount <= 255)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes = 1;
                    }
                    else if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount <= 65535)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes = 2;
                    }
                    else if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount <= 16777215)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes = 3;
                    }
                    else if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount <= 2147483647)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes = 4;
                    }
                    else
                    {
                        return false;
                    }
                }
                // This entry needs at most 17 bytes: 8 key bytes, 1 header byte and two widths of
                // up to 4 each. When it does not fit, the buffer is replaced by a copy whose
                // length is the current offset plus 1,000,000, which leaves room for this entry
                // and many more. Array.Resize allocates a new array, so any other reference to the
                // old buffer stops seeing later writes.
                if (analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 8 + 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes + analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes > analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf.Length)
                {
                    Array.Resize<byte>(ref analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf, analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1000000);
                }
                // The 64-bit n-gram index goes out least significant byte first, one masked and
                // shifted byte per position. It always takes all 8 bytes, whatever its value.
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 255uL);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 65280uL) >> 8);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 16711680uL) >> 16);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 3] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 4278190080uL) >> 24);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 4] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 1095216660480uL) >> 32);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 5] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 280375465082880uL) >> 40);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 6] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 71776119061217280uL) >> 48);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 7] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex & 18374686479671623680uL) >> 56);
                // The offset moves past the key only now, because the eight writes above are all
                // indexed from the offset at the start of the key.
                analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes += 8;
                // The header byte packs the base width in the high nibble and the count width in
                // the low nibble. With widths 2 and 1 the byte is 0x21. Both widths are at most 4
                // here, so masking with 15 keeps each inside its nibble.
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes & 15) << 4);
                analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] |= (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes & 15);
                analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes++;

                // Writes the base number least significant byte first in exactly the chosen width.
                // The earlier ladder has already limited the width to 1 through 4, so one of the
                // four cases always matches. Base 1000 with width 2 writes 0xE8 then 0x03.
                switch (analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes)
                {
                    case 1:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 255U);
                            break;
                        }
                    case 2:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 255U);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 65280U) >> 8);
                            break;
                        }
                    case 3:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 255U);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 65280U) >> 8);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 16711680U) >> 16);
                            break;
                        }
                    case 4:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 255U);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 65280U) >> 8);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 16711680U) >> 16);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 3] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordNo & 4278190080L) >> 24);
                            break;
                        }
                }

                // Each case writes relative to the unchanged offset, so the offset is advanced by
                // the width only after the switch.
                analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes;

                // When the count width is 0, no case matches and nothing is written, and the step
                // below then adds 0 to the offset. Count 6 with width 1 writes the single byte
                // 0x06.
                switch (analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes)
                {
                    case 1:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 255);
                            break;
                        }
                    case 2:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 255);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 65280) >> 8);
                            break;
                        }
                    case 3:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 255);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 65280) >> 8);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 16711680) >> 16);
                            break;
                        }
                    case 4:
                        {
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 255);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 65280) >> 8);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 16711680) >> 16);
                            analyzeThreadValue[nThreadNo].byteFileNameNgramIndexBuf[analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes + 3] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount & 4278190080L) >> 24);
                            break;
                        }
                }

                analyzeThreadValue[nThreadNo].nFileNameNgramIndexBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes;
                // dicNgramIndexBytes tallies, per n-gram index, the bytes its entries use apart
                // from the 8-byte key: the header byte plus both widths. The example entry adds 1
                // + 2 + 1 = 4, and each later entry for the same index adds its own size to that
                // total.
                if (!analyzeThreadValue[nThreadNo].dicNgramIndexBytes.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex))
                {
                    analyzeThreadValue[nThreadNo].dicNgramIndexBytes.Add(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex, 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes + analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes);
                }
                else
                {
                    analyzeThreadValue[nThreadNo].dicNgramIndexBytes[analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex] += 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseMftRecordBytes + analyzeThreadValue[nThreadNo].workThreadValue.nCountBytes;
                }
                // Reaching this point means the key, header, base and count are written, the
                // offset has moved past them, and the tally is updated.
                return true;
            }
            catch (ThreadAbortException)
            {
                // A thread abort is caught ahead of the general handler, so it is logged as an
                // interruption rather than as an exception with a stack trace, and the method
                // reports failure.
                clsLogger.WriteLog(LogLevel.ERROR, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                // A new StackTrace records the call stack at this handler. It is logged together
                // with the method that threw (TargetSite) and the exception text, and the method
                // then reports failure.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes one extension entry for slot nThreadNo: a length byte, the raw extension bytes, a
        /// header byte, the base record number and, when the count is above 1, the sequence count.
        /// Inputs are nBaseExtensionStringBytes, byteBaseExtensionString, nBaseExtensionMftRecordNo
        /// and nBaseExtensionSeqCount from workThreadValue. The outcome goes through result to the
        /// single return at the end, except for the two range failures, which return at once.
        /// </summary>
        private bool WriteCompressExtensionMftRecordNoBuffer(int nThreadNo, ref clsMftControl.clsAnalyzeThreadValue[] analyzeThreadValue)
        {
            bool result;
            try
            {
                // An empty extension, with a byte count of zero or less, is not an error. The
                // method reports success without writing, and neither the offset nor the tally
                // dictionary changes.
                if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes <= 0)
                {
                    result = true;
                }
                else
                {
                    // Same width ladder as the n-gram entry: 1 byte up to 255, 2 up to 65535, 3 up
                    // to 16777215 and 4 up to 2147483647.
                    if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo <= 255u)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes = 1;
                    }
                    else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo <= 65535u)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes = 2;
                    }
                    else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo <= 16777215u)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes = 3;
                    }
                    else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo <= 2147483647u)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes = 4;
                    }
                    else
                    {
                        // A record number above the 4-byte signed maximum is logged with its value
                        // and rejected before any byte of the entry is written.
                        if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo > 2147483647u)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "拡張子 基準レコード番号範囲オーバー : " + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo.ToString());
                            result = false;
                            return result;
                        }
                    }
                    // Reset to 0 so that a sequence count of 0 or 1 writes no count bytes and does
                    // not inherit the width left by the previous call.
                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes = 0;
                    if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount > 1)
                    {
                        // Picks the count width with the same thresholds. For example, a count of
                        // 300 needs 2 bytes.
                        if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount <= 255)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes = 1;
                        }
                        else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount <= 65535)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes = 2;
                        }
                        else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount <= 16777215u)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes = 3;
                        }
                        else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount <= 2147483647u)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes = 4;
                        }
                        else
                        {
                            // A count above the 4-byte signed maximum is logged with its value and
                            // rejected, again before the buffer is touched.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount > 2147483647u)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "拡張子 件数範囲オーバー : " + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount.ToString());
                                result = false;
                                return result;
                            }
                        }
                    }
                    // The space needed is the offset plus 1 length byte, the extension bytes, 1
                    // header byte and both widths, compared as long. Example: offset 500, 6
                    // extension bytes and widths 2 and 1 need 511 bytes. When the buffer is short,
                    // the method logs the current length and grows the buffer to exactly that size
                    // plus 1,000,000, so the margin is counted past the end of this entry.
                    if ((long)analyzeThreadValue[nThreadNo].byteExtensionCompressBuf.Length < analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1L + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes + 1L + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "拡張子格納領域バッファ不足時にバッファ拡張 : " + analyzeThreadValue[nThreadNo].byteExtensionCompressBuf.Length.ToString() + "バイト");
                        Array.Resize<byte>(ref analyzeThreadValue[nThreadNo].byteExtensionCompressBuf, analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes + 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes + 1000000);
                    }
                    // The leading byte stores half of the extension byte count, so a 6-byte
                    // extension writes 3. The full byte count, not this stored value, drives the
                    // copy and the offset step that follow.
                    analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes / 2);
                    analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes++;
                    // The extension bytes are copied verbatim, starting right after the length
                    // byte.
                    Array.Copy(analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString, 0, analyzeThreadValue[nThreadNo].byteExtensionCompressBuf, analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes, analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes);
                    analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes;
                    // Same nibble packing as the n-gram header: record-number width high, count
                    // width low. Widths 2 and 0 give 0x20.
                    analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes & 15) << 4);
                    analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] |= (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes & 15);
                    analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes++;
                    // Writes the record number least significant byte first in its chosen width,
                    // indexed from the offset just past the header byte.
                    switch (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes)
                    {
                        case 1:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 255u);
                                break;
                            }
                        case 2:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 255u);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 65280u) >> 8);
                                break;
                            }
                        case 3:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 255u);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 65280u) >> 8);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 16711680u) >> 16);
                                break;
                            }
                        case 4:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 255u);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 65280u) >> 8);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 16711680u) >> 16);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 3] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo & 4278190080L) >> 24);
                                break;
                            }
                    }

                    // The offset moves past the record number only after the switch, because each
                    // case indexes from the unchanged offset.
                    analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes;
                    // With a count width of 0 no case matches, so nothing is written and the
                    // following offset step adds 0.
                    switch (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes)
                    {
                        case 1:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 255);
                                break;
                            }
                        case 2:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 255);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 65280) >> 8);
                                break;
                            }
                        case 3:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 255);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 65280) >> 8);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 16711680u) >> 16);
                                break;
                            }
                        case 4:
                            {
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes] = (byte)(analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 255);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 1] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 65280) >> 8);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 2] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 16711680u) >> 16);
                                analyzeThreadValue[nThreadNo].byteExtensionCompressBuf[analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes + 3] = (byte)((analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount & 4278190080L) >> 24);
                                break;
                            }
                    }

                    analyzeThreadValue[nThreadNo].nExtensionCompressBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes;
                    // The tally key is built from the extension bytes through
                    // clsByteControl.HEX_STRING_TABLE, one table entry per byte in order. A new
                    // StringBuilder on each call keeps the previous key out of it. The loop
                    // counter is the field nExtensionConvertPos in workThreadValue, so each call
                    // overwrites that field.
                    analyzeThreadValue[nThreadNo].workThreadValue.sbBaseExtensionKey = new StringBuilder();
                    for (analyzeThreadValue[nThreadNo].workThreadValue.nExtensionConvertPos = 0; analyzeThreadValue[nThreadNo].workThreadValue.nExtensionConvertPos < analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes; analyzeThreadValue[nThreadNo].workThreadValue.nExtensionConvertPos++)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.sbBaseExtensionKey.Append(clsByteControl.HEX_STRING_TABLE[(int)analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString[analyzeThreadValue[nThreadNo].workThreadValue.nExtensionConvertPos]]);
                    }
                    // dicExtensionRegistBytes tallies, per extension key, the bytes used apart
                    // from the length byte and the string itself: the header byte plus both
                    // widths. Widths 2 and 0 add 3 per entry. ToString builds the key string again
                    // for each lookup and update.
                    if (!analyzeThreadValue[nThreadNo].dicExtensionRegistBytes.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.sbBaseExtensionKey.ToString()))
                    {
                        analyzeThreadValue[nThreadNo].dicExtensionRegistBytes.Add(analyzeThreadValue[nThreadNo].workThreadValue.sbBaseExtensionKey.ToString(), 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes);
                    }
                    else
                    {
                        analyzeThreadValue[nThreadNo].dicExtensionRegistBytes[analyzeThreadValue[nThreadNo].workThreadValue.sbBaseExtensionKey.ToString()] += 1 + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNoBytes + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCountBytes;
                    }
                    // Success is reported only after the full entry is written, the offset has
                    // moved past it and the key's tally is updated.
                    result = true;
                }
            }
            catch (ThreadAbortException)
            {
                // A thread abort is logged as an interruption and reported as failure, without the
                // stack-trace logging of the general handler.
                clsLogger.WriteLog(LogLevel.ERROR, "スレッド中断");
                result = false;
            }
            catch (Exception ex)
            {
                // A new StackTrace records the stack at this handler. It is logged with TargetSite
                // and the exception text, and the method then reports failure.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                result = false;
            }
            // The single exit returns the success, skip or failure recorded in result by the
            // branches and handlers above.
            return result;
        }
    }
}
