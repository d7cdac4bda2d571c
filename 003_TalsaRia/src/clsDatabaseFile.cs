/*
 * Builds and queries three per-drive database files kept in one data folder. The first is an
 * N-gram index that maps each 8-byte code to a compressed list of MFT record numbers. The second
 * maps hex-encoded extensions to such lists. The third is an MFT record file holding a fixed
 * header, one 8-byte position slot per record number, and the appended record bodies. The N-gram
 * and extension files are assembled in memory through Init, Add and Flush, in that order, while
 * record bodies are appended straight to disk after InitMftRecordDataFile has written the header
 * and zeroed the slots. Queries read entries in ascending file offset through one reusable read
 * window, expand run-length lists and merge them into SortedSet results that stay cached per drive
 * until the matching Clear method runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using common;

namespace TalsaRia
{
    /// <summary>
    /// One instance serves every drive through the per-drive path dictionaries, but there is only
    /// one in-memory N-gram build and one extension build at a time. Their buffers and counters are
    /// single fields shared by all drives, so an Init for one drive replaces any unflushed build
    /// for another drive.
    /// </summary>
    public class clsDatabaseFile
    {
        /// <summary>
        /// Cache of decoded N-gram lists: drive ID, then N-gram code, then record numbers. Only
        /// ReadFileNameNgramIndexFunction fills it, and ClearCacheNgramMftRecordNoListFunction
        /// drops all of it at once. The stored sets are never handed out or modified, because
        /// results are always built in a separate set and merged from these.
        /// </summary>
        private Dictionary<byte, Dictionary<UInt64, SortedSet<Int32>>> dicCacheNgramMftRecordNoList = null;

        /// <summary>
        /// Jagged build buffer for the N-gram file. Chunks of REGIST_BUF_BYTES are allocated on
        /// demand in a slot array that starts with 100 slots and grows by 100 when all are in use.
        /// Chunk 0 begins with the 42-byte header, so the filled parts of the chunks, written in
        /// order, are exactly the file image.
        /// </summary>
        private Byte[][] byteFileNameNgramIndexBuf = null;
        /// <summary>
        /// Filled byte count per chunk index. The keys always run from 0 to n-1 without gaps, so
        /// Count - 1 names the chunk currently being appended to, and the flush writes exactly
        /// these counts.
        /// </summary>
        private Dictionary<Int32, Int32> dicFileNameNgramIndexBufBytes = null;
        /// <summary>
        /// Logical length of the file image so far, header included. Its value just before an
        /// append is the file offset returned for that entry.
        /// </summary>
        private Int64 nFileNameNgramIndexTotalBytes = 0;
        /// <summary>
        /// Number of entries appended since Init, written into the header count field when the
        /// build is flushed.
        /// </summary>
        private Int32 nFileNameNgramIndexTotalCount = 0;

        /// <summary>
        /// Extension build buffer, with its fill counts, length and entry count. They behave
        /// exactly like the N-gram build fields, including the 42-byte header at the start of chunk
        /// 0 and the reset after every flush.
        /// </summary>
        private Byte[][] byteExtensionDataBuf = null;
        private Dictionary<Int32, Int32> dicExtensionDataBufBytes = null;
        private Int64 nExtensionDataTotalBytes = 0;
        private Int32 nExtensionDataTotalCount = 0;

        /// <summary>
        /// Cache of decoded extension lists: drive ID, then hex extension string, then record
        /// numbers, filled by MatchExtensionMftRecordNoListFunction. The stored sets are only
        /// unioned into results and never modified.
        /// </summary>
        private Dictionary<byte, Dictionary<String, SortedSet<Int32>>> dicCacheExtensionMftRecordNoList = null;

        /// <summary>
        /// Header offsets of the N-gram file: a 26-byte UTF-16 ID, a 10-byte UTF-16 version, a
        /// 2-byte drive letter and a 4-byte little-endian entry count. Entries start at 42, each
        /// made of an 8-byte code, a 4-byte list length and the compressed list.
        /// </summary>
        private enum FILE_NGRAM_INDEX_POS
        {
            ID = 0,                                 // データベースファイルID
            VERSION = 26,                           // バージョン
            DRIVE_LETTER = 36,                      // ドライブレター
            COUNT = 38,                             // 件数
            NGRAM_INDEX_LIST = 42,                  // N-gramリスト
        }

        /// <summary>
        /// The extension file uses the same header layout as the N-gram file, with entries starting
        /// at 42.
        /// </summary>
        private enum FILE_EXTENSION_POS
        {
            ID = 0,                                 // データベースファイルID
            VERSION = 26,                           // バージョン
            DRIVE_LETTER = 36,                      // ドライブレター
            COUNT = 38,                             // 件数
            EXTENSION_LIST = 42,                    // 拡張子リスト
        }

        /// <summary>
        /// Offsets inside one extension entry, relative to its start: the total entry byte count,
        /// the byte count of the extension bytes, then those bytes. A 4-byte compressed list length
        /// and the compressed runs follow directly after the extension bytes.
        /// </summary>
        private enum FILE_EXTENSION_DETAIL_POS
        {
            DETAIL_BYTES = 0,                       // 詳細バイト数
            EXTENSION_STRING_BYTES = 4,             // 拡張子HEX値バイト数
            EXTENSION_STRING = 8                    // 拡張子HEX値
        }

        /// <summary>
        /// File path for each drive ID, one dictionary per file kind. The matching Init method adds
        /// an entry the first time a drive is seen and reuses it afterwards. Methods that need the
        /// file log and stop when the drive has no entry.
        /// </summary>
        Dictionary<byte, String> dicFileNameNgramIndexFilePath = new Dictionary<byte, string>();
        Dictionary<byte, String> dicExtensionDataFilePath = new Dictionary<byte, string>();
        Dictionary<byte, String> dicMftRecordDataFilePath = new Dictionary<byte, string>();
        /// <summary>
        /// Bytes of record bodies appended for each drive since InitMftRecordDataFileFunction last
        /// reset the count to 0.
        /// </summary>
        Dictionary<byte, Int32> dicMftRecordDataBytes = new Dictionary<byte, Int32>();
        /// <summary>
        /// Offset of each cached fuzzy name entry inside byteCacheFuzzyFileName, keyed by (drive ID
        /// &lt;&lt; 32) + record number. For drive 3 and record 100 the key is 12884901888 + 100 =
        /// 12884901988.
        /// </summary>
        Dictionary<ulong, int> dicCacheFuzzyFileNamePosList = new Dictionary<ulong, int>();

        /// <summary>
        /// Flat cache of fuzzy name entries laid out as FUZZY_FILE_NAME_CACHE_POS describes,
        /// appended by LoadCacheFuzzyFileNameFunction. nCacheFuzzyFileNameBytes is the used length
        /// and therefore also the offset of the next entry.
        /// </summary>
        private Byte[] byteCacheFuzzyFileName;
        private Int32 nCacheFuzzyFileNameBytes = 0;


        /// <summary>
        /// Header offsets of the MFT record file, including the 8-byte last USN and USN journal
        /// values. The position list starting at 66 holds one 8-byte file offset per record number,
        /// so record n's slot is at 66 + n × 8. A slot of 0 means no stored body, and -1 is a
        /// separate marker that readers handle on its own.
        /// </summary>
        private enum FILE_MFT_RECORD_POS
        {
            ID = 0,                                 // データベースファイルID
            VERSION = 26,                           // バージョン
            DRIVE_LETTER = 36,                      // ドライブレター
            LAST_USN = 38,                          // 最終更新USN
            USN_JOURNAL = 46,                       // USNジャーナル
            MFT_RECORD_COUNT = 54,                  // MFTレコード数
            MFT_RECORD_OFFSET = 58,                 // データ開始位置
            MFT_RECORD_POS_LIST_BYTES = 62,         // MFTレコード位置リストバイト数
            MFT_RECORD_POS = 66,                    // MFTレコード位置リスト
        }

        /// <summary>
        /// Field offsets inside one stored record body: 4-byte record number, 4-byte parent, 2-byte
        /// attribute, two 4-byte times, 8-byte size, 4-byte extension byte count, 4-byte fuzzy name
        /// length, then the fuzzy name. A 4-byte file name length and the UTF-16 file name follow
        /// the fuzzy name.
        /// </summary>
        private enum FILE_MFT_RECORD_DETAIL_POS
        {
            MFT_RECORD_NO = 0,                      // レコード番号
            PARENT_MFT_RECORD_NO = 4,               // 親レコード番号
            FILE_ATTRIBUTE = 8,                     // ファイル属性
            CREATE_TIME = 10,                       // 作成日時
            UPDATE_TIME = 14,                       // 更新日時
            FILE_SIZE = 18,                         // ファイルサイズ
            FUZZY_EXTENSION_BYTES = 26,             // あいまい検索拡張子バイト数
            FUZZY_FILENAME_BYTES = 30,              // あいまい検索ファイル名バイト数
            FUZZY_FILENAME = 34,                    // あいまい検索ファイル名
        }

        /// <summary>
        /// Layout of one entry in byteCacheFuzzyFileName: a 1-byte drive ID, then the parent record
        /// number, record number and fuzzy name length as 4 bytes each, then the fuzzy name. Each
        /// entry therefore takes 13 + name bytes.
        /// </summary>
        private enum FUZZY_FILE_NAME_CACHE_POS
        {
            DRIVE_ID = 0,
            PARENT_MFT_RECORD_NO = 1,
            MFT_RECORD_NO = 5,
            FUZZY_FILE_NAME_BYTES = 9,
            FUZZY_FILE_NAME = 13,
        }

        /// <summary>
        /// Per-worker state for MatchFuzzyFileNameThread. Each Parallel.For iteration reads and
        /// writes only the instance at its own index, so the loop variables live here instead of
        /// being shared. The result set starts empty and is replaced by null when the worker had no
        /// records to check.
        /// </summary>
        private class clsMatchFuzzyFileNameThreadValue
        {
            public Int32[] nCheckMftRecordNoList;
            public UInt64 nFileNamePos;
            public Int32 nWorkCheckPos;
            public Int32 nMftRecordNo;
            public Int32 nFuzzyFileNameBytes;
            public Int32 nCharPos;
            public SortedSet<Int32> sortedSetContainMftRecordNoList = new SortedSet<Int32>();
            public StringBuilder sbWorkHexString = new StringBuilder();
        }

        /// <summary>
        /// Size of each build chunk, and the initial size of the read windows and of the record
        /// load buffer: 1,000,000 bytes.
        /// </summary>
        private const int REGIST_BUF_BYTES = 1000000;

        /// <summary>
        /// Written as UTF-16, so its 13 characters fill exactly the 26 bytes at offsets 0 to 25 of
        /// every file header.
        /// </summary>
        private const String DATABASE_FILE_ID = "kodama_search";        // データベースファイルID

        /// <summary>
        /// {0} becomes the drive's registration order for that file kind as two digits, so the
        /// first drive registered gets 00. Each kind counts separately, so one drive can carry
        /// different numbers in different file kinds.
        /// </summary>
        private const String FILENAME_MFT_RECORD = "MftRecord_{0}.dat";             // MFTレコードデータファイル名
        private const String FILENAME_EXTENSION = "Extension_{0}.dat";              // 拡張子ファイル名
        private const String FILENAME_NGRAM_INDEX = "FileNameIndex_{0}.dat";        // N-gramインデックスファイル名

        /// <summary>
        /// File names are appended to this folder by plain string concatenation, so it must end
        /// with a directory separator; the default path built in the constructor does.
        /// </summary>
        private string sDataFolderPath = "";

        /// <summary>
        /// UTF-16 bytes of the version formatted as 00.00. For example, 20.05 gives 5 characters
        /// and 10 bytes, filling header offsets 26 to 35.
        /// </summary>
        Byte[] byteVersionString;

        /// <summary>
        /// Uses sDataFolderPath only when it names an existing folder, and otherwise falls back to
        /// a default folder, creating it when needed. Exceptions are logged and swallowed, so a
        /// failed constructor can leave byteVersionString null, and later Init calls then fail
        /// inside their own catch blocks.
        /// </summary>
        public clsDatabaseFile(String sDataFolderPath, Double nVersion)
        {
            try
            {
                this.sDataFolderPath = sDataFolderPath;
                // A given folder that does not exist is discarded rather than created; only the
                // fallback folder is ever created below.
                if (!String.IsNullOrEmpty(this.sDataFolderPath))
                {
                    if (!Directory.Exists(this.sDataFolderPath))
                    {
                        this.sDataFolderPath = "";
                    }
                }
                if (String.IsNullOrEmpty(this.sDataFolderPath))
                {
                    // The default location is a fixed chain of subfolders under
                    // Environment.SpecialFolder.ApplicationData. It is built with a trailing
                    // separator so file names can be appended directly.
                    this.sDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar +
                            "Sample Works" + Path.DirectorySeparatorChar +
                            "kodama Search" + Path.DirectorySeparatorChar +
                            "Data" + Path.DirectorySeparatorChar;
                }
                if (!Directory.Exists(this.sDataFolderPath))
                {
                    Directory.CreateDirectory(this.sDataFolderPath);
                }

                clsLogger.WriteLog(LogLevel.LOG, "MFTデータベースファイル 格納フォルダパス : " + this.sDataFolderPath);

                byteVersionString = Encoding.Unicode.GetBytes(nVersion.ToString("00.00"));
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
            }
        }

        ~clsDatabaseFile()
        {
        }

        /// <summary>
        /// Decodes one run at nOffset. The header byte's high nibble gives how many little-endian
        /// bytes hold the base record number (1 to 4), and the low nibble how many hold the repeat
        /// count (0 to 4). For bytes 0x21 0x34 0x12 0x05 this gives base 0x1234 = 4660, count 5 and
        /// nReadBytes 1 + 2 + 1 = 4, and callers then add records 4660 to 4664. It returns false
        /// for a nibble outside those ranges or a read past the buffer.
        /// </summary>
        private Boolean UncompressMftRecordNoCount(Byte[] byteCompressBuf, int nOffset, ref int nBaseMftRecordNo, ref int nCount, ref int nReadBytes)
        {
            try
            {
                // A high nibble of 0 or above 4 has no case and ends in the default branch, which
                // fails the whole decode.
                switch ((byteCompressBuf[nOffset] & 0xF0) >> 4)
                {
                    case 1:
                        nBaseMftRecordNo = byteCompressBuf[nOffset + 1];
                        break;

                    case 2:
                        nBaseMftRecordNo = byteCompressBuf[nOffset + 1];
                        nBaseMftRecordNo |= byteCompressBuf[nOffset + 2] << 8;
                        break;

                    case 3:
                        nBaseMftRecordNo = byteCompressBuf[nOffset + 1];
                        nBaseMftRecordNo |= byteCompressBuf[nOffset + 2] << 8;
                        nBaseMftRecordNo |= byteCompressBuf[nOffset + 3] << 16;
                        break;

                    case 4:
                        nBaseMftRecordNo = byteCompressBuf[nOffset + 1];
                        nBaseMftRecordNo |= byteCompressBuf[nOffset + 2] << 8;
                        nBaseMftRecordNo |= byteCompressBuf[nOffset + 3] << 16;
                        nBaseMftRecordNo |= byteCompressBuf[nOffset + 4] << 24;
                        break;

                    default:
                        clsLogger.WriteLog(LogLevel.ERROR, "基準MFTレコード番号桁数取得エラー : " + ((byteCompressBuf[nOffset] & 0xF0) >> 4) + "桁");
                        return false;
                }

                // The count bytes start right after the base bytes. A count width of 0, as with
                // header 0x10, yields 0 here, and callers widen that to a single record.
                nCount = UncompressMftRecordCount(byteCompressBuf, nOffset + 1 + ((byteCompressBuf[nOffset] & 0xF0) >> 4), byteCompressBuf[nOffset] & 0x0F);
                if (nCount < 0)
                {
                    return false;
                }
                // Total run size is the header byte plus both field widths; callers advance by
                // this value to reach the next run. For header 0x10 it is 2.
                nReadBytes = 1 + ((byteCompressBuf[nOffset] & 0xF0) >> 4) + (byteCompressBuf[nOffset] & 0x0F);
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        /// <summary>
        /// Reads the repeat count stored in nCountBytes bytes at nOffset; for widths 1 to 3 the
        /// least significant byte comes first, and width 0 means a count of 0. It returns -1 for a
        /// width above 4 or for a read outside the buffer, which UncompressMftRecordNoCount turns
        /// into failure.
        /// </summary>
        private Int32 UncompressMftRecordCount(Byte[] byteCompressBuf, int nOffset, int nCountBytes)
        {
            try
            {
                switch (nCountBytes)
                {
                    case 0x00:
                        return 0;

                    case 0x01:
                        return byteCompressBuf[nOffset];

                    case 0x02:
                        return byteCompressBuf[nOffset] + (byteCompressBuf[nOffset + 1] << 8);

                    case 0x03:
                        return byteCompressBuf[nOffset] + (byteCompressBuf[nOffset + 1] << 8) + (byteCompressBuf[nOffset + 2] << 16);

                    case 0x04:
                        return byteCompressBuf[nOffset] + (byteCompressBuf[nOffset + 1] << 8) + (byteCompressBuf[nOffset + 2] << 16) + (byteCompressBuf[nOffset + 3] << 28);

                    default:
                        clsLogger.WriteLog(LogLevel.ERROR, "繰り返し数桁数取得エラー : " + nCountBytes + "桁");
                        return -1;
                }
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return -1;
            }
        }


        /// <summary>
        /// Little-endian 4-byte read. A top byte of 0x80 or more yields a negative value, which
        /// callers reject wherever they require lengths or counts above zero.
        /// </summary>
        private Int32 ByteToInt(Byte[] byteSrc, Int32 nOffset)
        {
            return byteSrc[nOffset] +
                (byteSrc[nOffset + 1] << 8) +
                (byteSrc[nOffset + 2] << 16) +
                (byteSrc[nOffset + 3] << 24);
        }


        /// <summary>
        /// Writes nSrc little-endian into 4 bytes at nOffset. The ref lets callers pass an array
        /// element such as a chunk slot; the array object itself is not replaced.
        /// </summary>
        private void IntToByte(ref Byte[] byteDest, Int32 nOffset, Int32 nSrc)
        {
            byteDest[nOffset] = (Byte)((nSrc & 0x000000FF));
            byteDest[nOffset + 1] = (Byte)((nSrc & 0x0000FF00) >> 8);
            byteDest[nOffset + 2] = (Byte)((nSrc & 0x00FF0000) >> 16);
            byteDest[nOffset + 3] = (Byte)((nSrc & 0xFF000000) >> 24);
        }


        /// <summary>
        /// Writes nSrc as 8 little-endian bytes at nOffset.
        /// </summary>
        private void UlongToByte(ref Byte[] byteDest, Int32 nOffset, UInt64 nSrc)
        {
            byteDest[nOffset] = (Byte)((nSrc & 0x00000000000000FF));
            byteDest[nOffset + 1] = (Byte)((nSrc & 0x000000000000FF00) >> 8);
            byteDest[nOffset + 2] = (Byte)((nSrc & 0x0000000000FF0000) >> 16);
            byteDest[nOffset + 3] = (Byte)((nSrc & 0x00000000FF000000) >> 24);
            byteDest[nOffset + 4] = (Byte)((nSrc & 0x000000FF00000000) >> 32);
            byteDest[nOffset + 5] = (Byte)((nSrc & 0x0000FF0000000000) >> 40);
            byteDest[nOffset + 6] = (Byte)((nSrc & 0x00FF000000000000) >> 48);
            byteDest[nOffset + 7] = (Byte)((nSrc & 0xFF00000000000000) >> 56);
        }


        /// <summary>
        /// Starts a new in-memory N-gram build for the drive and truncates its file to a
        /// header-only first chunk. It must precede AddFileNameNgramIndex and FlushNgramIndexFile,
        /// and it replaces any build in progress, whichever drive that build was for.
        /// </summary>
        public Boolean InitFileNameNgramIndexFile(Byte byteDriveID)
        {
            return InitFileNameNgramIndexFileFunction(byteDriveID);
        }


        /// <summary>
        /// Appends one already encoded entry and returns its file offset, or -1 when nothing was
        /// added or an error occurred. That offset is what readers later expect to find in
        /// dicFileNameNgramFilePosList.
        /// </summary>
        public Int64 AddFileNameNgramIndex(Byte byteDriveID, UInt64 nNgramIndexCode, Int32 nAddDataBufBytes, ref Byte[] byteAddDataBuf)
        {
            return AddFileNameNgramIndexFunction(byteDriveID, nNgramIndexCode, nAddDataBufBytes, ref byteAddDataBuf);
        }


        /// <summary>
        /// Writes the whole build to the drive's file and then frees the build buffers, whether or
        /// not the write succeeded.
        /// </summary>
        public Boolean FlushNgramIndexFile(Byte byteDriveID)
        {
            return FlushNgramIndexFileFunction(byteDriveID);
        }


        /// <summary>
        /// Resolves N-gram codes to record numbers. sortedSetMftRecordNoList comes back null when
        /// nothing matches, and a false return signals only an error, never an empty result.
        /// </summary>
        public Boolean ReadFileNameNgramIndex(Byte byteDriveID, HashSet<ulong> nFileNameNgramIndexList, bool bUnionAll, Dictionary<ulong, Int64> dicFileNameNgramFilePosList, ref SortedSet<Int32> sortedSetMftRecordNoList)
        {
            return ReadFileNameNgramIndexFunction(byteDriveID, nFileNameNgramIndexList, bUnionAll, dicFileNameNgramFilePosList, ref sortedSetMftRecordNoList);
        }


        /// <summary>
        /// Drops every cached N-gram list so the next read goes back to the files.
        /// </summary>
        public Boolean ClearCacheNgramMftRecordNoList()
        {
            return ClearCacheNgramMftRecordNoListFunction();
        }


        /// <summary>
        /// Starts the in-memory extension build for the drive, replacing any unflushed extension
        /// build.
        /// </summary>
        public Boolean InitExtensionDataFile(Byte byteDriveID)
        {
            return InitExtensionDataFileFunction(byteDriveID);
        }


        /// <summary>
        /// Appends one encoded extension entry and returns its file offset, or -1.
        /// </summary>
        public Int64 AddExtensionData(Byte byteDriveID, Int32 nAddDataBufBytes, ref Byte[] byteAddDataBuf)
        {
            return AddExtensionDataFunction(byteDriveID, nAddDataBufBytes, ref byteAddDataBuf);
        }


        /// <summary>
        /// Writes the extension build to the drive's file and frees the build buffers.
        /// </summary>
        public Boolean FlushExtensionFile(Byte byteDriveID)
        {
            return FlushExtensionFileFunction(byteDriveID);
        }


        /// <summary>
        /// Fills sortedSetExtension with records whose hex extension matches the regex pattern
        /// sSearchExtensionHexString. It returns false on error or cancellation, with whatever was
        /// merged up to that point left in the set.
        /// </summary>
        public Boolean MatchExtensionMftRecordNoList(Byte byteDriveID, String sSearchExtensionHexString, Dictionary<String, Int64> dicExtensionFilePosList, ref SortedSet<Int32> sortedSetExtension, ref CancellationTokenSource ctsSearchCancel)
        {
            return MatchExtensionMftRecordNoListFunction(byteDriveID, sSearchExtensionHexString, dicExtensionFilePosList, ref sortedSetExtension, ref ctsSearchCancel);
        }


        public Boolean ClearCacheExtensionMftRecordNoList()
        {
            return ClearCacheExtensionMftRecordNoListFunction();
        }


        /// <summary>
        /// Recreates the drive's MFT record file with its header and zeroed position slots for
        /// nMftRecordCount records, and resets the drive's appended byte count.
        /// </summary>
        public Boolean InitMftRecordDataFile(Byte byteDriveID, Int32 nMftRecordCount, Int64 nLastUsn, UInt64 nUsnJournal)
        {
            return InitMftRecordDataFileFunction(byteDriveID, nMftRecordCount, nLastUsn, nUsnJournal);
        }


        /// <summary>
        /// Bytes of record bodies appended since the last InitMftRecordDataFile for the drive, or 0
        /// when the drive was never initialized.
        /// </summary>
        public Int32 GetMftRecordDataBytes(Byte byteDriveID)
        {
            return GetMftRecordDataBytesFunction(byteDriveID);
        }


        /// <summary>
        /// Overwrites the position slots with a position list the caller has already built.
        /// </summary>
        public Boolean WriteFileMftRecordPos(Byte byteDriveID, Int32 nMftRecordPosBytes, ref Byte[] byteMftRecordPos)
        {
            return WriteFileMftRecordPosFunction(byteDriveID, nMftRecordPosBytes, ref byteMftRecordPos);
        }


        /// <summary>
        /// Appends encoded record bodies at the file end and returns the offset where they start.
        /// That offset is the value that belongs in the record's position slot.
        /// </summary>
        public Int64 WriteAddMftRecordData(Byte byteDriveID, Int32 nMftRecordBufBytes, ref Byte[] byteMftRecordBuf)
        {
            return WriteAddMftRecordDataFunction(byteDriveID, nMftRecordBufBytes, ref byteMftRecordBuf);
        }


        /// <summary>
        /// Overwrites the attribute and both times of a stored record in place, leaving the rest of
        /// the record as it is.
        /// </summary>
        public Boolean UpdateMftRecordData(Byte byteDriveID, Int32 nMftRecordNo, UInt16 nFileAttribute, UInt32 nCreateTime, UInt32 nUpdateTime)
        {
            return UpdateMftRecordDataFunction(byteDriveID, nMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime);
        }


        /// <summary>
        /// Encodes one record into byteMftRecordBuf at nMftRecordBufOffset, enlarging the buffer
        /// when needed, and reports the encoded size through nWriteMftRecordBytes. Nothing is
        /// written to disk here.
        /// </summary>
        public Boolean WriteMftRecordBuf(
            Int32 nMftRecordNo, Int32 nParentMftRecordNo, UInt16 nFileAttribute,
            Int32 nFileNameBytes, Int32 nFileNameOffset, ref Byte[] byteFileName,
            UInt32 nCreateTime, UInt32 nUpdateTime, Int64 nFileSize, Int32 nFuzzyFileNameBytes,
            Int32 nFuzzyFileNameOffset, Byte[] byteFuzzyFileName, Int32 nExtensionBytes,
            Int32 nMftRecordBufOffset, ref Byte[] byteMftRecordBuf, ref Int32 nWriteMftRecordBytes)
        {
            return WriteMftRecordBufFunction(
                nMftRecordNo, nParentMftRecordNo, nFileAttribute,
                nFileNameBytes, nFileNameOffset, ref byteFileName,
                nCreateTime, nUpdateTime, nFileSize, nFuzzyFileNameBytes,
                nFuzzyFileNameOffset, byteFuzzyFileName, nExtensionBytes,
                nMftRecordBufOffset, ref byteMftRecordBuf, ref nWriteMftRecordBytes);
        }


        /// <summary>
        /// Returns a record's fuzzy name through the name cache, loading that single record from
        /// the file on a miss.
        /// </summary>
        public Boolean GetFuzzyFileName(Byte byteDriveID, Int32 nMftRecordNo, ref Byte[] byteFuzzyFileName, ref Int32 nFuzzyFileNameBytes)
        {
            return GetFuzzyFileNameFunction(byteDriveID, nMftRecordNo, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
        }


        /// <summary>
        /// Narrows sortedSetFileMftRecordNo to the records whose fuzzy name, as hex, matches
        /// sSearchHexString, and returns how many remain, or -1 on error.
        /// </summary>
        public Int32 MatchFuzzyFileNameList(Byte byteDriveID, String sSearchHexString, ref SortedSet<Int32> sortedSetFileMftRecordNo)
        {
            return MatchFuzzyFileNameListFunction(byteDriveID, sSearchHexString, ref sortedSetFileMftRecordNo);
        }


        /// <summary>
        /// Loads the fuzzy names of the given records into the shared cache, skipping records
        /// already cached.
        /// </summary>
        public Boolean LoadCacheFuzzyFileName(Byte byteDriveID, SortedSet<Int32> listMftRecordNo)
        {
            return LoadCacheFuzzyFileNameFunction(byteDriveID, listMftRecordNo);
        }


        /// <summary>
        /// Copies cached fuzzy names into a caller-owned buffer and records where each one was
        /// placed.
        /// </summary>
        public Boolean GetFuzzyFileNameCache(Byte byteDriveID, SortedSet<Int32> listMftRecordNo, ref Byte[] byteFuzzyFileNameCacheBuf, ref Int32 nFuzzyFileNameCacheBufBytes, ref Dictionary<Byte, Dictionary<Int32, Int32>> dicFuzzyFileNameCachePos)
        {
            return GetFuzzyFileNameCacheFunction(byteDriveID, listMftRecordNo, ref byteFuzzyFileNameCacheBuf, ref nFuzzyFileNameCacheBufBytes, ref dicFuzzyFileNameCachePos);
        }


        /// <summary>
        /// Reads one full record from the MFT record file. A record whose slot holds -1 comes back
        /// as success with empty name outputs.
        /// </summary>
        public Boolean ReadMftRecordDataFile(
            Byte byteDriveID, Int32 nMftRecordNo,
            ref Int32 nParentMftRecordNo, ref UInt16 nFileAttribute, ref UInt32 nCreateTime, ref UInt32 nUpdateTime,
            ref Int64 nFileSize, ref Int32 nExtensionBytes, ref String sFileName, ref Byte[] byteFuzzyFileName, ref Int32 nFuzzyFileNameBytes)
        {
            return ReadMftRecordDataFileFunction(byteDriveID, nMftRecordNo,
                ref nParentMftRecordNo, ref nFileAttribute, ref nCreateTime, ref nUpdateTime,
                ref nFileSize, ref nExtensionBytes, ref sFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
        }


        /// <summary>
        /// Empties the fuzzy name cache and its offset table.
        /// </summary>
        public Boolean ClearCacheFuzzyFileName()
        {
            return ClearCacheFuzzyFileNameFunction();
        }







        //*-----------------------------------------------------------------------*
        //|  2023.08.08 N-gramインデックスデータベースファイル  詳細               |
        //*-------------------------------*----------------------------------------*
        //|  項目名                       |  読み込み開始位置～バイト数  説明      |
        //*-------------------------------*----------------------------------------*
        //| データベースファイルID        |   0～25 (26)  kodama_search(固定長)    |
        //*-------------------------------*----------------------------------------*
        //| バージョン                    |  26～35 (10)  Ver.20.05(xx.xx)         |
        //*-------------------------------*----------------------------------------*
        //| ドライブレター                |  36～37  (2)  C～Z                     |
        //*-------------------------------*----------------------------------------*
        //| インデックス件数              |  38～41  (4)  格納件数                 |
        // -------------------------------*---- 42 ----------------------------------------- ～ 41 ----------------------
        //| N-gramインデックスコード(HEX) |  42～49  (8)  N-gramコード              |
        //*-------------------------------*---------------------------------------*
        //| MFTレコード番号リストバイト数 |  50～53  (4)  圧縮リストバイト数      |
        //*-------------------------------*---------------------------------------*
        //| 該当MFTレコード番号リスト     |  54～         圧縮したMFTレコード番号 |
        //*-------------------------------*   . . . . . .  ※データベースファイル末尾まで ※
        private Boolean InitFileNameNgramIndexFileFunction(Byte byteDriveID)
        {
            // Builds the 42-byte header in a fresh first chunk, registers or reuses the drive's
            // file path, and writes that chunk so the file exists before any entry is added.
            try
            {
                // A fresh 100-slot chunk array is allocated on every Init, so entries added since
                // an earlier Init that were never flushed are discarded.
                byteFileNameNgramIndexBuf = new Byte[100][];
                byteFileNameNgramIndexBuf[0] = new Byte[REGIST_BUF_BYTES];

                Byte[] byteWork = Encoding.Unicode.GetBytes(DATABASE_FILE_ID);
                Array.Copy(byteWork, 0, byteFileNameNgramIndexBuf[0], (Int32)FILE_NGRAM_INDEX_POS.ID, byteWork.Length);
                byteWork = null;

                Array.Copy(byteVersionString, 0, byteFileNameNgramIndexBuf[0], (Int32)FILE_NGRAM_INDEX_POS.VERSION, byteVersionString.Length);

                // Only the first character of the drive letter string is kept, upper-cased, as one
                // UTF-16 character in bytes 36 and 37.
                byteWork = Encoding.Unicode.GetBytes(clsDriveID.GetDriveLetter(byteDriveID).ToUpper().Substring(0, 1));
                Array.Copy(byteWork, 0, byteFileNameNgramIndexBuf[0], (Int32)FILE_NGRAM_INDEX_POS.DRIVE_LETTER, byteWork.Length);
                byteWork = null;
                // The entry count stays 0 here until FlushNgramIndexFileFunction writes the real
                // value.
                Array.Clear(byteFileNameNgramIndexBuf[0], (Int32)FILE_NGRAM_INDEX_POS.COUNT, 4);

                dicFileNameNgramIndexBufBytes = new Dictionary<Int32, Int32>();
                // Chunk 0 already counts as filled up to offset 42, so the first added entry
                // starts right after the header and receives offset 42.
                dicFileNameNgramIndexBufBytes.Add(0, (int)FILE_NGRAM_INDEX_POS.NGRAM_INDEX_LIST);
                nFileNameNgramIndexTotalBytes = (int)FILE_NGRAM_INDEX_POS.NGRAM_INDEX_LIST;

                String sFilePath;

                // A drive keeps its path across rebuilds, while a new drive takes the next
                // two-digit number; for example, the second drive registered gets
                // FileNameIndex_01.dat.
                if (dicFileNameNgramIndexFilePath.ContainsKey(byteDriveID))
                {
                    sFilePath = dicFileNameNgramIndexFilePath[byteDriveID];
                }
                else
                {
                    sFilePath = sDataFolderPath + String.Format(FILENAME_NGRAM_INDEX, String.Format("{0:00}", dicFileNameNgramIndexFilePath.Count));
                    dicFileNameNgramIndexFilePath.Add(byteDriveID, sFilePath);
                }
                // File.Create truncates any previous file, and the whole first chunk of
                // REGIST_BUF_BYTES is written, not just the 42 header bytes. The flush recreates
                // the file with only the filled length.
                using (BinaryWriter binWrite = new BinaryWriter(File.Create(sFilePath)))
                {
                    binWrite.Seek(0, SeekOrigin.Begin);
                    binWrite.Write(byteFileNameNgramIndexBuf[0]);
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Int64 AddFileNameNgramIndexFunction(Byte byteDriveID, UInt64 nNgramIndexCode, Int32 nAddDataBufBytes, ref Byte[] byteAddDataBuf)
        {
            try
            {
                // The offset returned is the image length before this entry, for example 42 for
                // the first entry after Init.
                Int64 nPosition = nFileNameNgramIndexTotalBytes;
                if (nAddDataBufBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス情報追加なし : " + byteDriveID);
                    return -1;
                }
                // The append resumes in the last chunk, whose fill count is its next free byte.
                Int32 x = dicFileNameNgramIndexBufBytes.Count - 1;
                if (!dicFileNameNgramIndexBufBytes.ContainsKey(x))
                {
                    dicFileNameNgramIndexBufBytes.Add(x, 0);
                }
                Int32 nBufPos = dicFileNameNgramIndexBufBytes[x];
                Int32 nPos = 0;
                // Copies across chunk boundaries. With a chunk fill of 999,990 and 30 bytes to
                // add, 999,990 + 30 is not below 1,000,000, so 10 bytes finish the chunk. The next
                // pass moves to a new chunk, and the remaining 20 bytes land at its offsets 0 to
                // 19.
                while (nPos < nAddDataBufBytes)
                {
                    // A full chunk moves the write position to offset 0 of the next chunk index.
                    if (byteFileNameNgramIndexBuf[x].Length <= nBufPos)
                    {
                        x++;
                        nBufPos = 0;
                    }
                    // The slot array grows by 100 entries when the next chunk index lies beyond
                    // it; the existing chunks are kept.
                    if (byteFileNameNgramIndexBuf.Length <= x)
                    {
                        Int32 nCount = byteFileNameNgramIndexBuf.Length + 100;
                        Array.Resize(ref byteFileNameNgramIndexBuf, nCount);
                    }

                    // A new chunk is registered with fill 0, so the fill dictionary keeps its keys
                    // without gaps.
                    if (byteFileNameNgramIndexBuf[x] == null)
                    {
                        byteFileNameNgramIndexBuf[x] = new Byte[REGIST_BUF_BYTES];
                        dicFileNameNgramIndexBufBytes.Add(x, 0);
                    }
                    // The strict comparison sends a copy that would fill the chunk exactly through
                    // the split branch, which leaves that chunk full for the next call.
                    if (nBufPos + (nAddDataBufBytes - nPos) < byteFileNameNgramIndexBuf[x].Length)
                    {
                        Array.Copy(byteAddDataBuf, nPos, byteFileNameNgramIndexBuf[x], nBufPos, nAddDataBufBytes - nPos);
                        nBufPos += nAddDataBufBytes - nPos;
                        nPos = nAddDataBufBytes;
                        dicFileNameNgramIndexBufBytes[x] = nBufPos;
                        break;
                    }
                    else
                    {
                        Int32 nCopyBytes = nAddDataBufBytes - nPos;
                        if (nBufPos + nCopyBytes > byteFileNameNgramIndexBuf[x].Length)
                        {
                            nCopyBytes = byteFileNameNgramIndexBuf[x].Length - nBufPos;
                        }
                        Array.Copy(byteAddDataBuf, nPos, byteFileNameNgramIndexBuf[x], nBufPos, nCopyBytes);
                        nBufPos += nCopyBytes;
                        nPos += nCopyBytes;
                        dicFileNameNgramIndexBufBytes[x] = nBufPos;
                        continue;
                    }
                }

                // The totals change only after a complete copy. An exception mid-copy returns -1
                // but leaves the copied bytes and the updated chunk fill counts in place.
                nFileNameNgramIndexTotalBytes += nPos;
                nFileNameNgramIndexTotalCount++;

                return nPosition;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return -1;
            }
        }


        private Boolean FlushNgramIndexFileFunction(Byte byteDriveID)
        {
            try
            {
                // The total is 0 when no Init ran since the last flush, because the finally block
                // below resets it; nothing is written in that case.
                if (nFileNameNgramIndexTotalBytes <= 0)
                {
                    return true;
                }
                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスファイル書き込み開始 : " + byteDriveID);
                if (!dicFileNameNgramIndexFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                String sFilePath = dicFileNameNgramIndexFilePath[byteDriveID];

                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス件数更新 : " + nFileNameNgramIndexTotalCount);
                // The count goes into chunk 0 before writing, so the header on disk carries the
                // number of entries added since Init.
                IntToByte(ref byteFileNameNgramIndexBuf[0], (Int32)FILE_NGRAM_INDEX_POS.COUNT, nFileNameNgramIndexTotalCount);

                // The file is recreated and the chunks are written back to back, stopping at the
                // first unallocated slot, so the file length equals nFileNameNgramIndexTotalBytes.
                using (BinaryWriter binWrite = new BinaryWriter(File.Create(sFilePath)))
                {
                    binWrite.Seek(0, SeekOrigin.Begin);
                    Int64 nWriteBytes = 0;
                    for (Int32 x = 0; x < byteFileNameNgramIndexBuf.Length; x++)
                    {
                        if (byteFileNameNgramIndexBuf[x] == null)
                        {
                            break;
                        }
                        // Each chunk contributes only its filled bytes, so the unused tail of the
                        // last chunk never reaches the file.
                        binWrite.Write(byteFileNameNgramIndexBuf[x], 0, dicFileNameNgramIndexBufBytes[x]);
                        nWriteBytes += dicFileNameNgramIndexBufBytes[x];
                    }
                }

                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスファイル書き込み完了 : " + byteDriveID);

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
            finally
            {
                // This runs on every exit, failures included, so after any flush attempt the build
                // is gone and a new Init is required before adding entries.
                try
                {
                    nFileNameNgramIndexTotalBytes = 0;
                    nFileNameNgramIndexTotalCount = 0;
                    if (dicFileNameNgramIndexBufBytes != null)
                    {
                        dicFileNameNgramIndexBufBytes.Clear();
                        dicFileNameNgramIndexBufBytes = null;
                    }
                    for (Int32 x = 0; x < byteFileNameNgramIndexBuf.Length; x++)
                    {
                        byteFileNameNgramIndexBuf[x] = null;
                    }
                    byteFileNameNgramIndexBuf = null;
                }
                catch (Exception ex)
                {
                    StackTrace objST = new StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "格納バッファクリア 例外エラー : " + ex.ToString() + Environment.NewLine + objST.ToString());
                }
            }
        }


        private Boolean ReadFileNameNgramIndexFunction(Byte byteDriveID, HashSet<ulong> nFileNameNgramIndexList, bool bUnionAll, Dictionary<ulong, Int64> dicFileNameNgramFilePosList, ref SortedSet<Int32> sortedSetMftRecordNoList)
        {
            // Resolves each code to a set of record numbers and merges the sets: a union when
            // bUnionAll is true, an intersection otherwise. Cached sets are used first, and the
            // remaining codes are read from the file in ascending offset order. In intersection
            // mode, an unknown code or an empty intermediate result ends the search with a null
            // set and true.
            Byte[] byteReadBuf = null;
            try
            {
                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスファイル読み込み開始 : " + clsDriveID.GetDriveLetter(byteDriveID));

                // Null is the no-match result, so every early return below leaves it null unless
                // records were actually found.
                sortedSetMftRecordNoList = null;

                //*-----------------------------------------------------------------------*
                //|  2023.08.08 N-gramインデックスデータベースファイル  詳細               |
                //*-------------------------------*----------------------------------------*
                //|  項目名                       |  読み込み開始位置～バイト数  説明      |
                //*-------------------------------*----------------------------------------*
                //| データベースファイルID        |   0～25 (26)  kodama_search(固定長)    |
                //*-------------------------------*----------------------------------------*
                //| バージョン                    |  26～35 (10)  Ver.20.05(xx.xx)         |
                //*-------------------------------*----------------------------------------*
                //| ドライブレター                |  36～37  (2)  C～Z                     |
                //*-------------------------------*----------------------------------------*
                //| インデックス件数              |  38～41  (4)  格納件数                 |
                // -------------------------------*---- 42 --------------------------------
                //| N-gramインデックスコード(HEX) |  42～49（8）N-gramインデックスコード   |
                //*-------------------------------*----------------------------------------*
                //| MFTレコード番号リストバイト数 |  50～53  (4)  圧縮リストバイト数       |
                //*-------------------------------*----------------------------------------*
                //| 該当MFTレコード番号リスト     |  54～         圧縮したMFTレコード番号  |
                //*-------------------------------*   . . . . . .  ※データベースファイル末尾まで ※
                //*-------------------------------*----------------------------------------*
                //|   N-gramインデックス繰り返し  |         ※N-gramインデックス毎に繰り返し      |
                //*-------------------------------*----------------------------------------*

                if (nFileNameNgramIndexList.Count <= 0)
                {
                    return true;
                }

                // Keyed by file offset so the file is read strictly forward and neighbouring
                // entries can share one read window.
                SortedDictionary<Int64, ulong> sortFileNameNgramFilePosList = new SortedDictionary<Int64, ulong>();
                foreach (ulong nFileNameNgramIndex in nFileNameNgramIndexList)
                {
                    if (!dicFileNameNgramFilePosList.ContainsKey(nFileNameNgramIndex))
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス位置リスト未登録 : 0x" + nFileNameNgramIndex.ToString("X"));
                        // In union mode, a code missing from the position list simply contributes
                        // nothing.
                        if (bUnionAll)
                        {
                            continue;
                        }
                        // In intersection mode, one unknown code makes the whole result empty, so
                        // the search ends here.
                        if (sortedSetMftRecordNoList != null) { sortedSetMftRecordNoList.Clear(); }
                        sortedSetMftRecordNoList = null;
                        return true;
                    }

                    // ファイル名N-gramキャッシュ取得ここから
                    Boolean bCacheRead = false;
                    // A cache hit needs both the drive and the code to be present; the cached sets
                    // come from earlier reads of this drive's file.
                    if (dicCacheNgramMftRecordNoList != null && dicCacheNgramMftRecordNoList.ContainsKey(byteDriveID) && dicCacheNgramMftRecordNoList[byteDriveID].ContainsKey(nFileNameNgramIndex))
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュ取得 : 0x" + nFileNameNgramIndex.ToString("X") + "  MFTレコード=" + dicCacheNgramMftRecordNoList[byteDriveID][nFileNameNgramIndex].Count + "件");
                        // The first set to arrive is copied into a new SortedSet, and later
                        // intersections change only that copy, never the cached set. A result with
                        // a count of 0 is handled the same way as null.
                        if (sortedSetMftRecordNoList == null || sortedSetMftRecordNoList.Count <= 0)
                        {
                            sortedSetMftRecordNoList = new SortedSet<int>();
                            sortedSetMftRecordNoList.UnionWith(dicCacheNgramMftRecordNoList[byteDriveID][nFileNameNgramIndex]);
                            clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュ MFTレコード番号リスト登録(初回) : 0x" + nFileNameNgramIndex.ToString("X") + "  登録結果=" + sortedSetMftRecordNoList.Count + "件");
                        }
                        else if (bUnionAll)
                        {
                            sortedSetMftRecordNoList.UnionWith(dicCacheNgramMftRecordNoList[byteDriveID][nFileNameNgramIndex]);
                            clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュ MFTレコード番号リスト和集合(2回目以降) : 0x" + nFileNameNgramIndex.ToString("X") + "  和集合結果=" + sortedSetMftRecordNoList.Count + "件");
                        }
                        else
                        {
                            sortedSetMftRecordNoList.IntersectWith(dicCacheNgramMftRecordNoList[byteDriveID][nFileNameNgramIndex]);
                            clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュ MFTレコード番号リスト積集合(2回目以降) : 0x" + nFileNameNgramIndex.ToString("X") + "  積集合結果=" + sortedSetMftRecordNoList.Count + "件");
                            // An empty intersection cannot grow again, so the remaining codes are
                            // not examined.
                            if (sortedSetMftRecordNoList.Count <= 0)
                            {
                                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス格納MFTレコード番号リストキャッシュ取得により、該当MFTレコードなし");
                                sortedSetMftRecordNoList = null;
                                return true;
                            }
                        }
                        bCacheRead = true;
                    }
                    if (!bCacheRead)
                    {
                        // Offset of the entry's 8-byte code, as AddFileNameNgramIndexFunction
                        // returned it when the file was built.
                        Int64 nPosition = dicFileNameNgramFilePosList[nFileNameNgramIndex];
                        clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックス DBファイル読込対象追加 : 0x" + nFileNameNgramIndex.ToString("X") + "  位置=" + nPosition);
                        // Two codes at the same offset cannot both be read. The second one is
                        // logged and skipped, so its records are neither merged nor cached.
                        if (sortFileNameNgramFilePosList.ContainsKey(nPosition))
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "DBファイル読み込み対象ファイル名N-gramインデックスの位置重複発生 : 0x" + nFileNameNgramIndex.ToString("X") + "  位置=" + nPosition);
                        }
                        else
                        {
                            sortFileNameNgramFilePosList.Add(nPosition, nFileNameNgramIndex);
                        }
                    }
                    // ファイル名N-gramキャッシュ取得ここまで
                }
                // Every code was answered from the cache, so the file is not opened.
                if (sortFileNameNgramFilePosList.Count <= 0)
                {
                    if (sortedSetMftRecordNoList == null)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスを全てキャッシュから取得 : MFTレコードリストなし");
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスを全てキャッシュから取得 : MFTレコードリスト=" + sortedSetMftRecordNoList.Count + "件");
                    }
                    return true;
                }

                if (!dicFileNameNgramIndexFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                String sFilePath = dicFileNameNgramIndexFilePath[byteDriveID];
                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスファイルパス : " + sFilePath);

                // Read window. nTmpStartPos and nTmpBytes record which file range it currently
                // holds, with -1 meaning nothing has been loaded yet.
                byteReadBuf = new Byte[REGIST_BUF_BYTES];

                {
                    Int64 nTmpStartPos = -1;
                    Int32 nTmpBytes = 0;

                    using (BinaryReader binDB = new BinaryReader(File.OpenRead(sFilePath)))
                    {
                        foreach (Int64 nPosition in sortFileNameNgramFilePosList.Keys)
                        {
                            ulong nFileNameNgramIndex = sortFileNameNgramFilePosList[nPosition];

                            // Offsets come from the caller's position list; one beyond the file
                            // length means the list and the file disagree.
                            if (nPosition > binDB.BaseStream.Length)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイル 読み込み位置チェックエラー : N-gramインデックス=0x" + nFileNameNgramIndex.ToString("X") + "  読み込み位置=" + nPosition + "  ファイルサイズ=" + binDB.BaseStream.Length);
                                return false;
                            }

                            // nPos is the entry's offset inside the window. A value of 0 doubles
                            // as the reload flag, which works because offsets are unique and the
                            // entry at the window start has already been handled.
                            Int32 nPos = 0;
                            // The window is reused only when it holds the 12-byte entry head and,
                            // as checked next, the whole list. For a window starting at 42 and
                            // holding 1,000,000 bytes, an entry at 500,042 with a 300-byte list
                            // gets nPos 500,000, ends at 500,312 inside the window, and needs no
                            // read.
                            if (nTmpStartPos > -1 &&
                                (nTmpStartPos + nTmpBytes) > nPosition + 8 + 4)
                            {
                                nPos = (Int32)(nPosition - nTmpStartPos);
                                if ((nPos + 8 + 4	// 格納済バッファのサイズ + オフセット
                                        + ByteToInt(byteReadBuf, nPos + 8)) > nTmpBytes)
                                {
                                    // 未読み込みファイル名情報が既存の読み込み済みのファイル名を超える場合は、再度読込み
                                    nPos = 0;
                                }
                            }

                            if (nPos == 0)
                            {
                                // Reads a full window starting at the entry, shortened at the end
                                // of the file.
                                Int32 nReadBytes = byteReadBuf.Length;
                                if (nPosition + nReadBytes > binDB.BaseStream.Length)
                                {
                                    nReadBytes = (Int32)(binDB.BaseStream.Length - nPosition);
                                }
                                clsLogger.WriteLog(LogLevel.LOG, "DBファイル読み込み : 位置=" + nPosition + "  読み込み=" + nReadBytes + "バイト");

                                binDB.BaseStream.Seek(nPosition, SeekOrigin.Begin);
                                // The window now starts at the entry, so nPos stays 0 and
                                // addresses its code.
                                binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);

                                // A list longer than what was read forces a larger buffer. With a
                                // 1,000,000-byte buffer and a 1,500,000-byte list, the new size is
                                // 2,000,000 + 12 + 1,500,000 = 3,500,012 bytes, and the read is
                                // repeated from the entry start. The larger buffer stays in use
                                // for later windows.
                                if (12 + ByteToInt(byteReadBuf, 8) > nReadBytes)
                                {
                                    // 読み込みエリア整備
                                    Int32 nReadSize = byteReadBuf.Length * 2 + 12 + ByteToInt(byteReadBuf, 8);
                                    Array.Resize(ref byteReadBuf, nReadSize);

                                    nReadBytes = byteReadBuf.Length;
                                    if (nPosition + nReadBytes > binDB.BaseStream.Length)
                                    {
                                        nReadBytes = (Int32)(binDB.BaseStream.Length - nPosition);
                                    }
                                    binDB.BaseStream.Seek(nPosition, SeekOrigin.Begin);
                                    binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);

                                    nPos = 0;
                                }

                                nTmpStartPos = nPosition;
                                nTmpBytes = nReadBytes;
                            }

                            // The 8-byte code at the entry start must match the requested code; a
                            // mismatch means the position list does not belong to this file.
                            if (clsByteControl.ByteToULong(byteReadBuf, nPos) != nFileNameNgramIndex)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイル N-gramインデックス不一致エラー : 0x" + clsByteControl.ByteToULong(byteReadBuf, nPos).ToString("X"));
                                return false;
                            }

                            // The list length follows the code, and a value of 0 or less is
                            // treated as an error.
                            Int32 nMftRecordBufBytes = ByteToInt(byteReadBuf, nPos + 8);
                            if (nMftRecordBufBytes <= 0)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイル 圧縮MFTレコード番号リストバイト数不正 : 0x" + nFileNameNgramIndex.ToString("X") + "  圧縮MFTレコード番号リストバイト数(不正)=" + nMftRecordBufBytes);
                                return false;
                            }
                            clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスファイル N-gramインデックス : 0x" + nFileNameNgramIndex.ToString("X") + "  MFTレコード=" + nMftRecordBufBytes + "バイト");

                            SortedSet<int> sortedSetFileNameNgramMftRecordNo = new SortedSet<int>();
                            Int64 nReadPos = 0;
                            // Expands runs until the declared list length is consumed. Each run
                            // adds base to base + count - 1, with a count of 0 read as a single
                            // record.
                            while (nReadPos < nMftRecordBufBytes)
                            {
                                Int32 nRangeBaseMftRecordNo = 0;
                                Int32 nRangeCount = 0;
                                Int32 nReadBytes = 0;
                                if (!UncompressMftRecordNoCount(byteReadBuf, (Int32)(nReadPos + nPos + 8 + 4), ref nRangeBaseMftRecordNo, ref nRangeCount, ref nReadBytes))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "圧縮MFTレコード番号／繰り返し数取得エラー : 0x" + nFileNameNgramIndex.ToString("X"));
                                    return false;
                                }
                                if (nReadBytes <= 0)
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "圧縮MFTレコード番号／繰り返し数取得 読み込みバイト数エラー : 0x" + nFileNameNgramIndex.ToString("X") + "  バイト数=" + nReadBytes);
                                    return false;
                                }
                                if (nRangeCount <= 0)
                                {
                                    nRangeCount = 1;
                                }
                                for (int x = 0; x < nRangeCount; x++)
                                {
                                    // A run with count 5 from base 4660 adds 4660 to 4664; records
                                    // that several runs produce are absorbed by the set.
                                    sortedSetFileNameNgramMftRecordNo.Add(nRangeBaseMftRecordNo + x);
                                }
                                nReadPos += nReadBytes;
                            }

                            // The decoded set is cached as is, and only the first decoding of a
                            // code is kept.
                            if (dicCacheNgramMftRecordNoList == null)
                            {
                                dicCacheNgramMftRecordNoList = new Dictionary<byte, Dictionary<ulong, SortedSet<int>>>();
                            }
                            if (!dicCacheNgramMftRecordNoList.ContainsKey(byteDriveID))
                            {
                                dicCacheNgramMftRecordNoList.Add(byteDriveID, new Dictionary<ulong, SortedSet<int>>());
                            }
                            if (!dicCacheNgramMftRecordNoList[byteDriveID].ContainsKey(nFileNameNgramIndex))
                            {
                                dicCacheNgramMftRecordNoList[byteDriveID].Add(nFileNameNgramIndex, sortedSetFileNameNgramMftRecordNo);
                            }
                            else
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "ファイル名N-gramインデックス格納レコード番号リストキャッシュ登録済 : 0x" + nFileNameNgramIndex.ToString("X"));
                            }

                            clsLogger.WriteLog(LogLevel.LOG, "MFTレコード番号結合開始");
                            // The result is built from a copy, so a later intersection never
                            // alters the set that was just cached.
                            if (sortedSetMftRecordNoList == null || sortedSetMftRecordNoList.Count <= 0)
                            {
                                sortedSetMftRecordNoList = new SortedSet<int>();
                                sortedSetMftRecordNoList.UnionWith(sortedSetFileNameNgramMftRecordNo);
                            }
                            else if (bUnionAll)
                            {
                                sortedSetMftRecordNoList.UnionWith(sortedSetFileNameNgramMftRecordNo);
                            }
                            else
                            {
                                sortedSetMftRecordNoList.IntersectWith(sortedSetFileNameNgramMftRecordNo);
                            }
                            clsLogger.WriteLog(LogLevel.LOG, "MFTレコード番号結合完了 : " + sortedSetMftRecordNoList.Count + "件");

                            // Union results can only grow, so only intersection mode can stop
                            // early.
                            if (!bUnionAll && sortedSetMftRecordNoList.Count <= 0)
                            {
                                // 論理積で該当なしの場合は、検索処理を中断
                                sortedSetMftRecordNoList = null;
                                return true;
                            }
                        }
                    }
                }

                clsLogger.WriteLog(LogLevel.LOG, "ファイル名N-gramインデックスファイル読み込み完了 : " + clsDriveID.GetDriveLetter(byteDriveID));
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                sortedSetMftRecordNoList = null;
                return false;
            }
            finally
            {
                byteReadBuf = null;
            }
        }


        private Boolean ClearCacheNgramMftRecordNoListFunction()
        {
            try
            {
                // Empties each drive's inner dictionary before dropping the outer one. Result sets
                // already returned to callers were built separately and stay valid.
                if (dicCacheNgramMftRecordNoList != null)
                {
                    foreach (byte nDriveID in dicCacheNgramMftRecordNoList.Keys)
                    {
                        if (dicCacheNgramMftRecordNoList[nDriveID] != null)
                        {
                            dicCacheNgramMftRecordNoList[nDriveID].Clear();
                        }
                    }
                    dicCacheNgramMftRecordNoList.Clear();
                    dicCacheNgramMftRecordNoList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Boolean TestUncompressFileNameNgramIndexFunction(Byte byteDriveID, Dictionary<ulong, Int64> dicFileNameNgramFilePosList)
        {
            // Diagnostic pass over every code in dicFileNameNgramFilePosList. It loads the whole
            // N-gram file into memory, checks each entry's code, expands its list and logs the
            // record count and elapsed time. Offsets are cast to int, so positions must fit in an
            // int. Nothing is cached, and only true or false is returned.
            Byte[] byteReadBuf = null;
            try
            {
                if (!dicFileNameNgramIndexFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                String sFilePath = dicFileNameNgramIndexFilePath[byteDriveID];

                using (BinaryReader binDB = new BinaryReader(File.OpenRead(sFilePath)))
                {
                    byteReadBuf = new Byte[binDB.BaseStream.Length];
                    binDB.BaseStream.Seek(0, SeekOrigin.Begin);
                    binDB.Read(byteReadBuf, 0, byteReadBuf.Length);
                }


                Int32 nMaxTestCount = 0;

                foreach (ulong nFileNameNgramIndex in dicFileNameNgramFilePosList.Keys)
                {
                    int nCurrentIndexPos = (int)dicFileNameNgramFilePosList[nFileNameNgramIndex];
                    ulong nCheckFileNameNgramIndex = clsByteControl.ByteToULong(byteReadBuf, nCurrentIndexPos);
                    if (nFileNameNgramIndex != nCheckFileNameNgramIndex)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイル N-gramインデックス不一致エラー : 0x" + nFileNameNgramIndex.ToString("X"));
                        return false;
                    }
                    int nMftRecordBufBytes = ByteToInt(byteReadBuf, nCurrentIndexPos + 8);
                    clsLogger.WriteLog(LogLevel.LOG, "圧縮MFTレコード番号リスト展開開始 : 0x" + nFileNameNgramIndex.ToString("X") + "  MFTレコード=" + nMftRecordBufBytes + "バイト");

                    DateTime dtStart = DateTime.Now;
                    Int64 nReadPos = 0;
                    Int32 nRangeBaseMftRecordNo = 0;
                    Int32 nRangeCount = 0;
                    Int32 nReadBytes = 0;

                    SortedSet<int> sortedSetMftRecordNo = new SortedSet<int>();

                    while (nReadPos < nMftRecordBufBytes)
                    {
                        if (!UncompressMftRecordNoCount(byteReadBuf, (Int32)(nCurrentIndexPos + 8 + 4 + nReadPos), ref nRangeBaseMftRecordNo, ref nRangeCount, ref nReadBytes))
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "圧縮MFTレコード番号／繰り返し数取得エラー : 0x" + nFileNameNgramIndex.ToString("X"));
                            return false;
                        }
                        if (nReadBytes <= 0)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "圧縮MFTレコード番号／繰り返し数取得 読み込みバイト数エラー : " + nReadBytes);
                            return false;
                        }
                        if (nRangeCount <= 0)
                        {
                            nRangeCount = 1;
                        }

                        for (int x = 0; x < nRangeCount; x++)
                        {
                            sortedSetMftRecordNo.Add(nRangeBaseMftRecordNo + x);
                        }
                        nReadPos += (Int64)nReadBytes;
                    }
                    // TimeSpan.Seconds is the seconds component of the elapsed time, and the
                    // largest component seen is logged at the end.
                    TimeSpan ts = DateTime.Now.Subtract(dtStart);
                    if (ts.Seconds > nMaxTestCount)
                    {
                        nMaxTestCount = ts.Seconds;
                    }

                    clsLogger.WriteLog(LogLevel.LOG, "圧縮MFTレコード番号リスト展開完了 : " + sortedSetMftRecordNo.Count + "件" + "  処理時間=" + ts.Seconds + "秒");
                }
                clsLogger.WriteLog(LogLevel.LOG, "圧縮MFTレコード番号リスト展開 最大処理時間 : " + nMaxTestCount + "秒");
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
            finally
            {
                byteReadBuf = null;
            }
        }


        //*-----------------------------------------------------------------------*
        //|  2023.05.04 拡張子データベースファイル  詳細                           |
        //*-------------------------------*----------------------------------------*
        //|  項目名                       |  読み込み開始位置～バイト数  説明      |
        //*-------------------------------*----------------------------------------*
        //| データベースファイルID        |   0～25 (26)  kodama_search(固定長)    |
        //*-------------------------------*----------------------------------------*
        //| バージョン                    |  26～35 (10)  Ver.20.05(xx.xx)         |
        //*-------------------------------*----------------------------------------*
        //| ドライブレター                |  36～37  (2)  C～Z                     |
        //*-------------------------------*----------------------------------------*
        //| 拡張子件数                    |  38～41  (4)  格納件数                 |
        // -------------------------------*---- 42 ----------------------------------------- ～ 41 ----------------------
        //| 拡張子HEX値バイト数           |  42～45  (4)  全バイト数（41以下の場合）|
        //*-------------------------------*-------------------------------------------------*
        //| 拡張子(HEX)                   |  46～    拡張子をHEX値に変換したもの            |
        //*-------------------------------*-------------------------------------------------*
        //| 該当MFT件数                   |                圧縮したMFTレコード番号          |
        //*-------------------------------*   . . . . . .  ※データベースファイル末尾まで ※
        private Boolean InitExtensionDataFileFunction(Byte byteDriveID)
        {
            // Builds the extension header in a fresh chunk array exactly as the N-gram init does.
            // The extension file gets its own path number per drive.
            try
            {
                byteExtensionDataBuf = new Byte[100][];
                byteExtensionDataBuf[0] = new Byte[REGIST_BUF_BYTES];

                Byte[] byteWork = Encoding.Unicode.GetBytes(DATABASE_FILE_ID);
                Array.Copy(byteWork, 0, byteExtensionDataBuf[0], (Int32)FILE_EXTENSION_POS.ID, byteWork.Length);
                byteWork = null;

                Array.Copy(byteVersionString, 0, byteExtensionDataBuf[0], (Int32)FILE_EXTENSION_POS.VERSION, byteVersionString.Length);

                byteWork = Encoding.Unicode.GetBytes(clsDriveID.GetDriveLetter(byteDriveID).ToUpper().Substring(0, 1));
                Array.Copy(byteWork, 0, byteExtensionDataBuf[0], (Int32)FILE_EXTENSION_POS.DRIVE_LETTER, byteWork.Length);
                byteWork = null;
                Array.Clear(byteExtensionDataBuf[0], (Int32)FILE_EXTENSION_POS.COUNT, 4);

                dicExtensionDataBufBytes = new Dictionary<Int32, Int32>();
                // Entries start after the 42-byte header, so the first added entry gets offset 42.
                dicExtensionDataBufBytes.Add(0, (Int32)FILE_EXTENSION_POS.EXTENSION_LIST);
                nExtensionDataTotalBytes = (Int32)FILE_EXTENSION_POS.EXTENSION_LIST;

                String sFilePath;

                if (dicExtensionDataFilePath.ContainsKey(byteDriveID))
                {
                    sFilePath = dicExtensionDataFilePath[byteDriveID];
                }
                else
                {
                    sFilePath = sDataFolderPath + String.Format(FILENAME_EXTENSION, String.Format("{0:00}", dicExtensionDataFilePath.Count));
                    dicExtensionDataFilePath.Add(byteDriveID, sFilePath);
                }
                // Truncates the file and writes the full first chunk; FlushExtensionFileFunction
                // later rewrites it with only the filled bytes.
                using (BinaryWriter binWrite = new BinaryWriter(File.Create(sFilePath)))
                {
                    binWrite.Seek(0, SeekOrigin.Begin);
                    binWrite.Write(byteExtensionDataBuf[0]);
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Int64 AddExtensionDataFunction(Byte byteDriveID, Int32 nAddDataBufBytes, ref Byte[] byteAddDataBuf)
        {
            try
            {
                // Same chunked append as AddFileNameNgramIndexFunction: it returns the entry's
                // offset, advances the totals only after the full copy, and returns -1 for an
                // empty add.
                Int64 nPosition = nExtensionDataTotalBytes;
                if (nAddDataBufBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "拡張子情報追加なし : " + byteDriveID);
                    return -1;
                }
                // Continues in the last chunk. The fill counts are keyed 0 to n-1 without gaps, so
                // Count - 1 is that chunk.
                Int32 x = dicExtensionDataBufBytes.Count - 1;
                if (!dicExtensionDataBufBytes.ContainsKey(x))
                {
                    dicExtensionDataBufBytes.Add(x, 0);
                }
                Int32 nBufPos = dicExtensionDataBufBytes[x];
                Int32 nPos = 0;
                while (nPos < nAddDataBufBytes)
                {
                    if (byteExtensionDataBuf[x].Length <= nBufPos)
                    {
                        x++;
                        nBufPos = 0;
                    }
                    if (byteExtensionDataBuf.Length <= x)
                    {
                        Int32 nCount = byteExtensionDataBuf.Length + 100;
                        Array.Resize(ref byteExtensionDataBuf, nCount);
                    }

                    if (byteExtensionDataBuf[x] == null)
                    {
                        byteExtensionDataBuf[x] = new Byte[REGIST_BUF_BYTES];
                        dicExtensionDataBufBytes.Add(x, 0);
                    }
                    if (nBufPos + (nAddDataBufBytes - nPos) < byteExtensionDataBuf[x].Length)
                    {
                        Array.Copy(byteAddDataBuf, nPos, byteExtensionDataBuf[x], nBufPos, nAddDataBufBytes - nPos);
                        nBufPos += nAddDataBufBytes - nPos;
                        nPos = nAddDataBufBytes;
                        dicExtensionDataBufBytes[x] = nBufPos;
                        break;
                    }
                    else
                    {
                        Int32 nCopyBytes = nAddDataBufBytes - nPos;
                        if (nBufPos + nCopyBytes > byteExtensionDataBuf[x].Length)
                        {
                            nCopyBytes = byteExtensionDataBuf[x].Length - nBufPos;
                        }
                        Array.Copy(byteAddDataBuf, nPos, byteExtensionDataBuf[x], nBufPos, nCopyBytes);
                        nBufPos += nCopyBytes;
                        nPos += nCopyBytes;
                        dicExtensionDataBufBytes[x] = nBufPos;
                        continue;
                    }
                }

                nExtensionDataTotalBytes += nPos;
                nExtensionDataTotalCount++;

                return nPosition;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return -1;
            }
        }


        private Boolean FlushExtensionFileFunction(Byte byteDriveID)
        {
            try
            {
                // Nothing is written when no Init ran since the last flush, since the finally
                // block resets the totals on every exit.
                if (nExtensionDataTotalBytes <= 0)
                {
                    return true;
                }
                clsLogger.WriteLog(LogLevel.LOG, "拡張子ファイル書き込み開始 : " + byteDriveID);
                if (!dicExtensionDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子ファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                String sFilePath = dicExtensionDataFilePath[byteDriveID];

                clsLogger.WriteLog(LogLevel.LOG, "拡張子件数更新 : " + nExtensionDataTotalCount + "件");
                // The header count is written into chunk 0 before the chunks are concatenated into
                // the recreated file.
                IntToByte(ref byteExtensionDataBuf[0], (Int32)FILE_EXTENSION_POS.COUNT, nExtensionDataTotalCount);

                using (BinaryWriter binWrite = new BinaryWriter(File.Create(sFilePath)))
                {
                    binWrite.Seek(0, SeekOrigin.Begin);
                    Int64 nWriteBytes = 0;
                    for (Int32 x = 0; x < byteExtensionDataBuf.Length; x++)
                    {
                        if (byteExtensionDataBuf[x] == null)
                        {
                            break;
                        }
                        // Only the filled bytes of each chunk are written, in chunk order.
                        binWrite.Write(byteExtensionDataBuf[x], 0, dicExtensionDataBufBytes[x]);
                        nWriteBytes += dicExtensionDataBufBytes[x];
                    }
                }

                clsLogger.WriteLog(LogLevel.LOG, "拡張子ファイル書き込み完了 : " + byteDriveID);

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
            finally
            {
                // The build buffers are released whatever the outcome, so a failed flush loses the
                // entries added since Init.
                try
                {
                    nExtensionDataTotalBytes = 0;
                    nExtensionDataTotalCount = 0;
                    if (dicExtensionDataBufBytes != null)
                    {
                        dicExtensionDataBufBytes.Clear();
                        dicExtensionDataBufBytes = null;
                    }
                    for (Int32 x = 0; x < byteExtensionDataBuf.Length; x++)
                    {
                        byteExtensionDataBuf[x] = null;
                    }
                    byteExtensionDataBuf = null;
                }
                catch (Exception ex)
                {
                    StackTrace objST = new StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "格納バッファクリア 例外エラー : " + ex.ToString() + Environment.NewLine + objST.ToString());
                }
            }
        }


        private Boolean MatchExtensionMftRecordNoListFunction(Byte byteDriveID, String sSearchExtensionHexString, Dictionary<String, Int64> dicExtensionFilePosList, ref SortedSet<Int32> sortedSetExtension, ref CancellationTokenSource ctsSearchCancel)
        {
            Byte[] byteReadBuf = null;
            try
            {
                // The caller's set is reused when given and always starts empty, so after an error
                // or cancellation it holds only what was merged up to that point.
                if (sortedSetExtension == null)
                {
                    sortedSetExtension = new SortedSet<Int32>();
                }
                sortedSetExtension.Clear();

                //*-----------------------------------------------------------------------*
                //|  2023.05.04 拡張子データベースファイル  詳細                           |
                //*-------------------------------*----------------------------------------*
                //|  項目名                       |  読み込み開始位置～バイト数  説明      |
                //*-------------------------------*----------------------------------------*
                //| データベースファイルID        |   0～25 (26)  kodama_search(固定長)    |
                //*-------------------------------*----------------------------------------*
                //| バージョン                    |  26～35 (10)  Ver.20.05(xx.xx)         |
                //*-------------------------------*----------------------------------------*
                //| ドライブレター                |  36～37  (2)  C～Z                     |
                //*-------------------------------*----------------------------------------*
                //| 拡張子件数                    |  38～41  (4)  格納件数                 |
                // -------------------------------*---- 42 ----------------------------------------- ～ 41 ----------------------
                //| 拡張子HEX値バイト数           |  42～45  (4)  全バイト数（41以下の場合）|
                //*-------------------------------*-------------------------------------------------*
                //| 拡張子(HEX)                   |  46～    拡張子をHEX値に変換したもの            |
                //*-------------------------------*-------------------------------------------------*
                //| 該当MFT件数                   |                圧縮したMFTレコード番号          |
                //*-------------------------------*   . . . . . .  ※データベースファイル末尾まで ※

                if (!dicExtensionDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子ファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                String sFilePath = dicExtensionDataFilePath[byteDriveID];

                // The pattern is matched against hex strings, so it must be written against the
                // hex text produced by clsByteControl.BytesToHexString for the extension bytes.
                Regex regexSearchExtesion = new Regex(sSearchExtensionHexString, RegexOptions.Compiled);

                // 対象の拡張子キャッシュからの検索
                if (dicCacheExtensionMftRecordNoList != null &&
                    dicCacheExtensionMftRecordNoList.ContainsKey(byteDriveID))
                {
                    HashSet<String> hsExtension = new HashSet<string>();
                    foreach (String sTmpExtension in dicCacheExtensionMftRecordNoList[byteDriveID].Keys)
                    {
                        if (regexSearchExtesion.IsMatch(sTmpExtension))
                        {
                            hsExtension.Add(sTmpExtension);
                        }
                    }
                    foreach (String sTmpExtension in hsExtension)
                    {
                        sortedSetExtension.UnionWith(dicCacheExtensionMftRecordNoList[byteDriveID][sTmpExtension]);
                    }
                    hsExtension.Clear();
                }

                // Matching uncached extensions, keyed by file offset. Two extensions registered at
                // the same offset make Add throw, which the catch reports as false.
                SortedDictionary<Int64, String> sortExtensionFilePosList = new SortedDictionary<Int64, String>();

                // 対象の拡張子キャッシュ未登録の拡張子を取得
                Boolean bCache = false;
                foreach (String sTmpExtension in dicExtensionFilePosList.Keys)
                {
                    bCache = false;
                    if (dicCacheExtensionMftRecordNoList != null &&
                        dicCacheExtensionMftRecordNoList.ContainsKey(byteDriveID))
                    {
                        if (dicCacheExtensionMftRecordNoList[byteDriveID].ContainsKey(sTmpExtension))
                        {
                            bCache = true;
                        }
                    }
                    if (!bCache)
                    {
                        if (regexSearchExtesion.IsMatch(sTmpExtension))
                        {
                            sortExtensionFilePosList.Add(dicExtensionFilePosList[sTmpExtension], sTmpExtension);
                        }
                    }
                }
                // All matches were served from the cache, so the file is not opened.
                if (sortExtensionFilePosList.Count <= 0)
                {
                    return true;
                }

                byteReadBuf = new Byte[REGIST_BUF_BYTES];

                {
                    Int64 nTmpStartPos = -1;
                    Int32 nTmpBytes = 0;

                    using (BinaryReader binDB = new BinaryReader(File.OpenRead(sFilePath)))
                    {

                        foreach (Int64 nExtensionFilePos in sortExtensionFilePosList.Keys)
                        {
                            // Cancellation returns false between entries and between runs. Partial
                            // results stay in sortedSetExtension, and nothing is cached for the
                            // interrupted entry.
                            if (ctsSearchCancel.Token.IsCancellationRequested)
                            {
                                return false;
                            }

                            if (nExtensionFilePos > binDB.BaseStream.Length)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "拡張子情報ファイル 位置チェックエラー : 拡張子=" + sortExtensionFilePosList[nExtensionFilePos] + "  読み込み位置=" + nExtensionFilePos + "  ファイルサイズ=" + binDB.BaseStream.Length);
                                return false;
                            }

                            Int32 nPos = 0;
                            // Reuse requires the window to hold the entry's 4-byte total size. The
                            // entry is then taken from the window only when that size ends inside
                            // it; otherwise nPos stays 0 and the window is reloaded from this
                            // entry.
                            if (nTmpStartPos > -1 &&
                                (nTmpStartPos + nTmpBytes) > nExtensionFilePos + (Int32)FILE_EXTENSION_DETAIL_POS.EXTENSION_STRING_BYTES)
                            {
                                Int32 nTmpChkExtensionBytes = (int)ByteToInt(byteReadBuf, (Int32)(nExtensionFilePos - nTmpStartPos));
                                if (nTmpBytes > (Int32)(nExtensionFilePos - nTmpStartPos) + nTmpChkExtensionBytes)
                                {
                                    nPos = (Int32)(nExtensionFilePos - nTmpStartPos);
                                }
                            }

                            if (nPos == 0)
                            {
                                Int32 nReadBytes = byteReadBuf.Length;
                                if (nExtensionFilePos + nReadBytes > binDB.BaseStream.Length)
                                {
                                    nReadBytes = (Int32)(binDB.BaseStream.Length - nExtensionFilePos);
                                }

                                // The reload reads a full window from the entry start, trimmed at
                                // the end of the file.
                                binDB.BaseStream.Seek(nExtensionFilePos, SeekOrigin.Begin);
                                binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);

                                // DETAIL_BYTES gives the whole entry size. When it exceeds what
                                // was read, the buffer is resized to that size and the read is
                                // repeated from the entry start.
                                Int32 nCheckExtensionBytes = ByteToInt(byteReadBuf, (int)FILE_EXTENSION_DETAIL_POS.DETAIL_BYTES);
                                if (nCheckExtensionBytes > nReadBytes)
                                {
                                    // 読み込みエリア整備
                                    Int32 nReadSize = nCheckExtensionBytes;
                                    clsLogger.WriteLog(LogLevel.LOG, "拡張子情報ファイル バッファサイズ拡張 : " + byteReadBuf.Length + "バイト→" + nReadSize + "バイト");
                                    Array.Resize(ref byteReadBuf, nReadSize);

                                    nReadBytes = byteReadBuf.Length;
                                    if (nExtensionFilePos + nReadBytes > binDB.BaseStream.Length)
                                    {
                                        nReadBytes = (Int32)(binDB.BaseStream.Length - nExtensionFilePos);
                                    }
                                    binDB.BaseStream.Seek(nExtensionFilePos, SeekOrigin.Begin);
                                    binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);
                                }
                                nTmpStartPos = nExtensionFilePos;
                                nTmpBytes = (int)nReadBytes;
                            }
                            // Every field is addressed from nPos, the entry start inside the
                            // window.
                            Int32 nStrExtensionBytes = ByteToInt(byteReadBuf, (int)FILE_EXTENSION_DETAIL_POS.EXTENSION_STRING_BYTES + nPos);

                            // The stored extension bytes are converted to the same hex form used
                            // as keys, and the result must equal the key this offset was
                            // registered under.
                            String sReadBufExtensionHexString = clsByteControl.BytesToHexString(byteReadBuf, (Int32)FILE_EXTENSION_DETAIL_POS.EXTENSION_STRING + nPos, nStrExtensionBytes);
                            if (!sortExtensionFilePosList[nExtensionFilePos].Equals(sReadBufExtensionHexString))
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "拡張子情報ファイル あいまい検索拡張子文字列チェックエラー : 拡張子=" + sortExtensionFilePosList[nExtensionFilePos] + "  読み込み位置=" + nExtensionFilePos);
                                return false;
                            }

                            // The 4-byte list length follows the extension bytes, and the runs
                            // start 4 bytes later. For 6 extension bytes in an entry at window
                            // offset 0, the length sits at 14 and the first run at 18.
                            Int32 nMftRecordBufBytes = (Int32)ByteToInt(byteReadBuf, (Int32)FILE_EXTENSION_DETAIL_POS.EXTENSION_STRING + nStrExtensionBytes + nPos);

                            // 該当MFTレコード番号リスト取得ここから
                            SortedSet<int> sortedSetTmpExtension = new SortedSet<int>();
                            Int64 nReadPos = 0;
                            // Runs are expanded until the declared list length is consumed, with a
                            // count of 0 meaning a single record.
                            while (nReadPos < nMftRecordBufBytes)
                            {
                                if (ctsSearchCancel.Token.IsCancellationRequested)
                                {
                                    return false;
                                }

                                Int32 nRangeBaseMftRecordNo = 0;
                                Int32 nRangeCount = 0;
                                Int32 nReadBytes = 0;
                                if (!UncompressMftRecordNoCount(byteReadBuf, (Int32)FILE_EXTENSION_DETAIL_POS.EXTENSION_STRING + nStrExtensionBytes + (Int32)nReadPos + 4 + nPos,
                                    ref nRangeBaseMftRecordNo, ref nRangeCount, ref nReadBytes))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "圧縮MFTレコード番号／繰り返し数取得エラー : " + sortExtensionFilePosList[nExtensionFilePos]);
                                    return false;
                                }
                                if (nReadBytes <= 0)
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "圧縮MFTレコード番号／繰り返し数取得 読み込みバイト数エラー : " + sortExtensionFilePosList[nExtensionFilePos] + "  バイト数=" + nReadBytes);
                                    return false;
                                }
                                if (nRangeCount <= 0)
                                {
                                    nRangeCount = 1;
                                }

                                for (int x = 0; x < nRangeCount; x++)
                                {
                                    sortedSetTmpExtension.Add(nRangeBaseMftRecordNo + x);
                                }
                                nReadPos += nReadBytes;
                            }
                            // 該当MFTレコード番号リスト取得ここまで

                            sortedSetExtension.UnionWith(sortedSetTmpExtension);

                            // The decoded set is cached under the hex string read from the file,
                            // which equals its key in the position list.
                            if (dicCacheExtensionMftRecordNoList == null)
                            {
                                dicCacheExtensionMftRecordNoList = new Dictionary<byte, Dictionary<string, SortedSet<int>>>();
                            }
                            if (!dicCacheExtensionMftRecordNoList.ContainsKey(byteDriveID))
                            {
                                dicCacheExtensionMftRecordNoList.Add(byteDriveID, new Dictionary<string, SortedSet<int>>());
                            }
                            if (!dicCacheExtensionMftRecordNoList[byteDriveID].ContainsKey(sReadBufExtensionHexString))
                            {
                                dicCacheExtensionMftRecordNoList[byteDriveID].Add(sReadBufExtensionHexString, sortedSetTmpExtension);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
            finally
            {
                byteReadBuf = null;
            }
        }


        private Boolean ClearCacheExtensionMftRecordNoListFunction()
        {
            // Same teardown as the N-gram cache clear, applied to the extension cache; later
            // matches read the file again.
            try
            {
                if (dicCacheExtensionMftRecordNoList != null)
                {
                    foreach (byte nDriveID in dicCacheExtensionMftRecordNoList.Keys)
                    {
                        if (dicCacheExtensionMftRecordNoList[nDriveID] != null)
                        {
                            dicCacheExtensionMftRecordNoList[nDriveID].Clear();
                        }
                    }
                    dicCacheExtensionMftRecordNoList.Clear();
                    dicCacheExtensionMftRecordNoList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        //*-----------------------------------------------------------------------*
        //|  2022.09.06 MFTレコードデータベースファイル  詳細                      |
        //*-------------------------------*----------------------------------------*
        //|  項目名                       |  読み込み開始位置～バイト数  説明      |
        //*-------------------------------*----------------------------------------*
        //| データベースファイルID        |   0～25 (26)  kodama_search(固定長)    |
        //*-------------------------------*----------------------------------------*
        //| バージョン                    |  26～35 (10)  Ver.20.00(xx.xx)         |
        //*-------------------------------*----------------------------------------*
        //| ドライブレター                |  36～37  (2)  C～Z                     |
        //*-------------------------------*----------------------------------------*
        //| 最終更新USN                   |  38～45  (8)  最終更新USN              |
        //*-------------------------------*----------------------------------------*
        //| USNジャーナル                 |  46～53  (8)  USNジャーナル            |
        //*-------------------------------*----------------------------------------*
        //| MFTレコード数                 |  54～57  (4)  レコード数               |
        //*-------------------------------*----------------------------------------*
        //| MFTレコードデータ開始位置     |  58～61  (4)  MFTレコードデータ開始位置|
        //*-------------------------------*----------------------------------------*
        //| MFTレコード位置リストバイト数 |  62～65  (4)  8バイト                  |
        //                                                    × レコード数         |
        //*-------------------------------*----------------------------------------*
        //| MFTレコード位置リスト         |  66～    (8)  MFTレコード格納位置      |
        //                                                    × レコード数         |
        //*-------------------------------*   . . . . . .  ※MFTレコードデータ開始位置まで ※
        private Boolean InitMftRecordDataFileFunction(Byte byteDriveID, Int32 nMftRecordCount, Int64 nLastUsn, UInt64 nUsnJournal)
        {
            // Recreates the MFT record file. Fixed header fields are written by seeking to their
            // offsets, then one zeroed 8-byte slot per record number, then the data offset, which
            // equals the file end at that point.
            try
            {
                String sFilePath;

                if (dicMftRecordDataFilePath.ContainsKey(byteDriveID))
                {
                    sFilePath = dicMftRecordDataFilePath[byteDriveID];
                }
                else
                {
                    // Path numbering works as for the other kinds; for example, MftRecord_00.dat
                    // goes to the first drive registered.
                    sFilePath = sDataFolderPath + String.Format(FILENAME_MFT_RECORD, String.Format("{0:00}", dicMftRecordDataFilePath.Count));
                    dicMftRecordDataFilePath.Add(byteDriveID, sFilePath);
                }
                using (BinaryWriter binWrite = new BinaryWriter(File.Create(sFilePath)))
                {

                    Byte[] byteWork = Encoding.Unicode.GetBytes(DATABASE_FILE_ID);
                    binWrite.Seek(0, SeekOrigin.Begin);
                    binWrite.Write(byteWork);
                    byteWork = null;

                    // Each header field is placed by seeking to its fixed offset; the ID's 26
                    // bytes end exactly where the version begins.
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.VERSION, SeekOrigin.Begin);
                    binWrite.Write(byteVersionString);

                    byteWork = Encoding.Unicode.GetBytes(clsDriveID.GetDriveLetter(byteDriveID).ToUpper().Substring(0, 1));
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.DRIVE_LETTER, SeekOrigin.Begin);
                    binWrite.Write(byteWork);
                    byteWork = null;

                    // The last USN and the USN journal are stored as 8 bytes each through
                    // clsByteControl, at offsets 38 and 46.
                    Byte[] byteLastUsn = new Byte[8];
                    clsByteControl.LongToByte(ref byteLastUsn, 0, nLastUsn);
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.LAST_USN, SeekOrigin.Begin);
                    binWrite.Write(byteLastUsn);
                    byteLastUsn = null;

                    Byte[] byteUsnJournal = new Byte[8];
                    clsByteControl.ULongToByte(ref byteUsnJournal, 0, nUsnJournal);
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.USN_JOURNAL, SeekOrigin.Begin);
                    binWrite.Write(byteUsnJournal);
                    byteUsnJournal = null;

                    // The record count at 54 tells how many slots follow the header.
                    Byte[] byteRecordCount = new Byte[4];
                    clsByteControl.IntToByte(ref byteRecordCount, 0, nMftRecordCount);
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.MFT_RECORD_COUNT, SeekOrigin.Begin);
                    binWrite.Write(byteRecordCount);
                    byteRecordCount = null;

                    // Each slot is 8 bytes, written as 4 × 2. For example, 1,000 records need
                    // 8,000 bytes of slots at offsets 66 to 8,065.
                    Int32 nMftRecordPosListBytes = nMftRecordCount * 4 * 2;
                    Byte[] byteMftRecordPosListBytes = new Byte[4];
                    clsByteControl.IntToByte(ref byteMftRecordPosListBytes, 0, nMftRecordPosListBytes);
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.MFT_RECORD_POS_LIST_BYTES, SeekOrigin.Begin);
                    binWrite.Write(byteMftRecordPosListBytes);
                    byteMftRecordPosListBytes = null;


                    // A zero-filled 1,024-byte block is written repeatedly, with the last write
                    // trimmed to what remains. Every slot therefore starts as 0, which readers
                    // treat as no stored record.
                    Byte[] byteWriteBuf = new Byte[1024];
                    {
                        Int32 nFillBytes = 0;
                        Int32 nWriteBytes = 0;
                        while (nFillBytes < nMftRecordPosListBytes)
                        {
                            if (nFillBytes + byteWriteBuf.Length > nMftRecordPosListBytes)
                            {
                                nWriteBytes = nMftRecordPosListBytes - nFillBytes;
                            }
                            else
                            {
                                nWriteBytes = byteWriteBuf.Length;
                            }
                            // Each block goes to 66 plus the number of bytes already filled.
                            binWrite.Seek((int)FILE_MFT_RECORD_POS.MFT_RECORD_POS + nFillBytes, SeekOrigin.Begin);
                            binWrite.Write(byteWriteBuf, 0, nWriteBytes);
                            nFillBytes += nWriteBytes;
                        }
                        byteWriteBuf = null;
                    }


                    // With 1,000 records the file now ends at 66 + 8,000 = 8,066. That value goes
                    // into the 4-byte data offset field at 58, and record bodies appended later
                    // start there.
                    Int32 nFilePos = (Int32)binWrite.Seek(0, SeekOrigin.End);
                    Byte[] byteFilePos = new Byte[4];
                    clsByteControl.IntToByte(ref byteFilePos, 0, nFilePos);
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.MFT_RECORD_OFFSET, SeekOrigin.Begin);
                    binWrite.Write(byteFilePos);
                    byteFilePos = null;
                }

                // The appended byte counter restarts at 0 with each new file.
                if (!dicMftRecordDataBytes.ContainsKey(byteDriveID))
                {
                    dicMftRecordDataBytes.Add(byteDriveID, 0);
                }
                else
                {
                    dicMftRecordDataBytes[byteDriveID] = 0;
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Int32 GetMftRecordDataBytesFunction(Byte byteDriveID)
        {
            try
            {
                // A drive that was never initialized makes this lookup throw, which is logged and
                // answered with 0.
                return dicMftRecordDataBytes[byteDriveID];
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return 0;
            }
        }


        private Boolean WriteFileMftRecordPosFunction(Byte byteDriveID, Int32 nMftRecordPosBytes, ref Byte[] byteMftRecordPos)
        {
            try
            {
                // An empty list is a no-op that still reports success.
                if (nMftRecordPosBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "MFTレコード位置なし : " + byteDriveID);
                    return true;
                }
                else if (!dicMftRecordDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                // File.OpenWrite does not truncate, so only the slot bytes are overwritten. The
                // caller's array must hold 8-byte offsets in record number order, because readers
                // fetch slot n at 66 + n × 8.
                using (BinaryWriter binWrite = new BinaryWriter(File.OpenWrite(dicMftRecordDataFilePath[byteDriveID])))
                {
                    binWrite.Seek((Int32)FILE_MFT_RECORD_POS.MFT_RECORD_POS, SeekOrigin.Begin);
                    binWrite.Write(byteMftRecordPos, 0, nMftRecordPosBytes);
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Int64 WriteAddMftRecordDataFunction(Byte byteDriveID, Int32 nMftRecordBufBytes, ref Byte[] byteMftRecordBuf)
        {
            try
            {
                // Returns 0 for an empty append. Appends always start at or after the data offset,
                // so 0 is never a real record offset, and readers treat slot values of 0 or less
                // as no record.
                if (nMftRecordBufBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "MFTレコード格納情報追加なし : " + byteDriveID);
                    return 0;
                }
                if (!dicMftRecordDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイルパス未登録エラー : " + byteDriveID);
                    return -1;
                }

                String sFilePath = dicMftRecordDataFilePath[byteDriveID];

                Int64 nPos = 0;
                using (BinaryWriter binWrite = new BinaryWriter(File.OpenWrite(sFilePath)))
                {
                    // Seeking to the end gives the offset where the bodies start, which is
                    // returned for the caller to store in the position slots.
                    nPos = binWrite.Seek(0, SeekOrigin.End);

                    binWrite.Write(byteMftRecordBuf, 0, nMftRecordBufBytes);
                    // The counter entry exists only after InitMftRecordDataFileFunction for this
                    // drive. Without it this line throws after the bytes were appended, and the
                    // method returns -1.
                    dicMftRecordDataBytes[byteDriveID] += nMftRecordBufBytes;
                }

                return nPos;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return -1;
            }
        }


        private Boolean UpdateMftRecordDataFunction(Byte byteDriveID, Int32 nMftRecordNo, UInt16 nFileAttribute, UInt32 nCreateTime, UInt32 nUpdateTime)
        {
            try
            {
                if (!dicMftRecordDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード情報更新 MFTレコード格納情報ファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                String sFilePath = dicMftRecordDataFilePath[byteDriveID];

                // Looks up the record's offset in its slot, then overwrites the attribute,
                // creation time and update time in place. These fields sit back to back at record
                // offsets 8, 10 and 14, so three sequential writes cover them. The reader is
                // closed before the writer opens, because File.OpenRead shares only reading and
                // File.OpenWrite would be refused while it is open.
                Int64 nPosition = 0;
                using (BinaryReader binRead = new BinaryReader(File.OpenRead(sFilePath)))
                {
                    Byte[] byteWork = new Byte[8];
                    // The record's slot is at 66 + n × 8.
                    binRead.BaseStream.Seek(((Int32)FILE_MFT_RECORD_POS.MFT_RECORD_POS + (nMftRecordNo * 8)), SeekOrigin.Begin);
                    if (binRead.Read(byteWork, 0, 8) != 8)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "レコード情報更新 MFTレコード格納位置読み込みエラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + nMftRecordNo);
                        return false;
                    }

                    // The slot holds the file offset of the record body.
                    nPosition = clsByteControl.ByteToLong(byteWork, 0);
                    byteWork = null;

                    // A value of 0 means no record, and -1 is the separate marker; both are
                    // refused, so such records cannot be updated this way.
                    if (nPosition <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "レコード情報更新 レコード格納位置不正エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo + "  レコード格納位置=" + nPosition);
                        return false;
                    }
                }

                Byte[] byteUpdate = new Byte[4];
                using (BinaryWriter binWrite = new BinaryWriter(File.OpenWrite(sFilePath)))
                {
                    // For a record at offset 8,066 the three writes cover bytes 8,074 to 8,083.
                    binWrite.Seek((Int32)(nPosition + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_ATTRIBUTE), SeekOrigin.Begin);

                    byteUpdate[0] = (byte)(nFileAttribute & 0x000000FF);
                    byteUpdate[1] = (byte)((nFileAttribute & 0x0000FF00) >> 8);
                    binWrite.Write(byteUpdate, 0, 2);

                    byteUpdate[0] = (byte)(nCreateTime & 0x000000FF);
                    byteUpdate[1] = (byte)((nCreateTime & 0x0000FF00) >> 8);
                    byteUpdate[2] = (byte)((nCreateTime & 0x00FF0000) >> 16);
                    byteUpdate[3] = (byte)((nCreateTime & 0xFF000000) >> 24);
                    binWrite.Write(byteUpdate, 0, 4);

                    byteUpdate[0] = (byte)(nUpdateTime & 0x000000FF);
                    byteUpdate[1] = (byte)((nUpdateTime & 0x0000FF00) >> 8);
                    byteUpdate[2] = (byte)((nUpdateTime & 0x00FF0000) >> 16);
                    byteUpdate[3] = (byte)((nUpdateTime & 0xFF000000) >> 24);
                    binWrite.Write(byteUpdate, 0, 4);
                }
                byteUpdate = null;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Boolean WriteMftRecordBufFunction(
            Int32 nMftRecordNo, Int32 nParentMftRecordNo, UInt16 nFileAttribute,
            Int32 nFileNameBytes, Int32 nFileNameOffset, ref Byte[] byteFileName,
            UInt32 nCreateTime, UInt32 nUpdateTime, Int64 nFileSize, Int32 nFuzzyFileNameBytes,
            Int32 nFuzzyFileNameOffset, Byte[] byteFuzzyFileName, Int32 nExtensionBytes,
            Int32 nMftRecordBufOffset, ref Byte[] byteMftRecordBuf, ref Int32 nWriteMftRecordBytes)
        {
            try
            {
                // 2020.08.22  Ver.14.02 対応 ここから
                nWriteMftRecordBytes = 0;
                // A record needs 34 bytes of fixed fields and fuzzy length, the fuzzy name, 4
                // name-length bytes and the name. When the buffer is too small it grows to twice
                // the required end offset: at offset 1,000 with a 20-byte fuzzy name and a 16-byte
                // name the end is 1,074, so the buffer becomes 2,148 bytes. The ref lets the
                // caller keep the enlarged array.
                if (byteMftRecordBuf.Length < (nMftRecordBufOffset + 34 + nFuzzyFileNameBytes + 4 + nFileNameBytes))
                {
                    nWriteMftRecordBytes = (nMftRecordBufOffset + 34 + nFuzzyFileNameBytes + 4 + nFileNameBytes) * 2;     // FileAttribute 2バイト  CreateTime 4バイト  UpdateTime 4バイト  FileSize 8バイト
                    clsLogger.WriteLog(LogLevel.LOG, "MFTレコード情報バッファ拡張 : " + byteMftRecordBuf.Length + "バイト→" + nWriteMftRecordBytes + "バイト");
                    Array.Resize(ref byteMftRecordBuf, nWriteMftRecordBytes);
                    nWriteMftRecordBytes = 0;
                }
                // 2020.08.22  Ver.14.02 対応 ここまで

                byteMftRecordBuf[nMftRecordBufOffset] = (byte)(nMftRecordNo & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + 1] = (byte)((nMftRecordNo & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + 2] = (byte)((nMftRecordNo & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + 3] = (byte)((nMftRecordNo & 0xFF000000) >> 24);

                // Each integer field is written least significant byte first, matching ByteToInt,
                // which ReadMftRecordDataFileFunction uses for the record number and the lengths.
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.PARENT_MFT_RECORD_NO] = (byte)(nParentMftRecordNo & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.PARENT_MFT_RECORD_NO + 1] = (byte)((nParentMftRecordNo & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.PARENT_MFT_RECORD_NO + 2] = (byte)((nParentMftRecordNo & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.PARENT_MFT_RECORD_NO + 3] = (byte)((nParentMftRecordNo & 0xFF000000) >> 24);

                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_ATTRIBUTE] = (byte)(nFileAttribute & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_ATTRIBUTE + 1] = (byte)((nFileAttribute & 0x0000FF00) >> 8);

                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.CREATE_TIME] = (byte)(nCreateTime & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.CREATE_TIME + 1] = (byte)((nCreateTime & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.CREATE_TIME + 2] = (byte)((nCreateTime & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.CREATE_TIME + 3] = (byte)((nCreateTime & 0xFF000000) >> 24);

                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.UPDATE_TIME] = (byte)(nUpdateTime & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.UPDATE_TIME + 1] = (byte)((nUpdateTime & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.UPDATE_TIME + 2] = (byte)((nUpdateTime & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.UPDATE_TIME + 3] = (byte)((nUpdateTime & 0xFF000000) >> 24);


                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE] = (byte)(nFileSize & 0x00000000000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 1] = (byte)((nFileSize & 0x000000000000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 2] = (byte)((nFileSize & 0x0000000000FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 3] = (byte)((nFileSize & 0x00000000FF000000) >> 24);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 4] = (byte)((nFileSize & 0x000000FF00000000) >> 32);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 5] = (byte)((nFileSize & 0x0000FF0000000000) >> 40);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 6] = (byte)((nFileSize & 0x00FF000000000000) >> 48);
                // The top byte takes only bits 56 to 62 through the 0x7F mask, because a
                // 0xFF00000000000000 literal is a ulong that C# cannot combine with a long in this
                // way. Bit 63 is set back below for negative sizes, so -1 is stored as eight 0xFF
                // bytes.
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 7] = (byte)((nFileSize & 0x7F00000000000000) >> 56);
                if (nFileSize < 0)
                {
                    byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 7] = (byte)(byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE + 7] | 0x80);
                }

                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_EXTENSION_BYTES] = (byte)(nExtensionBytes & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_EXTENSION_BYTES + 1] = (byte)((nExtensionBytes & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_EXTENSION_BYTES + 2] = (byte)((nExtensionBytes & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_EXTENSION_BYTES + 3] = (byte)((nExtensionBytes & 0xFF000000) >> 24);

                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES] = (byte)(nFuzzyFileNameBytes & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + 1] = (byte)((nFuzzyFileNameBytes & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + 2] = (byte)((nFuzzyFileNameBytes & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + 3] = (byte)((nFuzzyFileNameBytes & 0xFF000000) >> 24);

                Array.Copy(byteFuzzyFileName, nFuzzyFileNameOffset, byteMftRecordBuf, nMftRecordBufOffset + (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME, nFuzzyFileNameBytes);
                // From here on nWriteMftRecordBytes is the size of the record so far, relative to
                // nMftRecordBufOffset. With a 20-byte fuzzy name it is 54, so the name length goes
                // to bytes 54 to 57 and the name starts at 58.
                nWriteMftRecordBytes = (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME + nFuzzyFileNameBytes;

                byteMftRecordBuf[nMftRecordBufOffset + nWriteMftRecordBytes] = (byte)(nFileNameBytes & 0x000000FF);
                byteMftRecordBuf[nMftRecordBufOffset + nWriteMftRecordBytes + 1] = (byte)((nFileNameBytes & 0x0000FF00) >> 8);
                byteMftRecordBuf[nMftRecordBufOffset + nWriteMftRecordBytes + 2] = (byte)((nFileNameBytes & 0x00FF0000) >> 16);
                byteMftRecordBuf[nMftRecordBufOffset + nWriteMftRecordBytes + 3] = (byte)((nFileNameBytes & 0xFF000000) >> 24);

                nWriteMftRecordBytes = nWriteMftRecordBytes + 4;

                Array.Copy(byteFileName, nFileNameOffset, byteMftRecordBuf, nMftRecordBufOffset + nWriteMftRecordBytes, nFileNameBytes);
                // Final record size, for example 54 + 4 + 16 = 74 bytes, which the caller uses to
                // advance its offset for the next record.
                nWriteMftRecordBytes = nWriteMftRecordBytes + nFileNameBytes;

                return true;
            }
            catch (ThreadAbortException)
            {
                clsLogger.WriteLog(LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Boolean ReadMftRecordDataFileFunction(
            Byte byteDriveID, Int32 nMftRecordNo,
            ref Int32 nParentMftRecordNo, ref UInt16 nFileAttribute, ref UInt32 nCreateTime, ref UInt32 nUpdateTime,
            ref Int64 nFileSize, ref Int32 nExtensionBytes, ref String sFileName, ref Byte[] byteFuzzyFileName, ref Int32 nFuzzyFileNameBytes)
        {
            Byte[] byteReadBuf = null;
            try
            {
                // Outputs are reset first so failures return cleared values; nFileSize and
                // nExtensionBytes are not reset and keep what the caller passed in until a
                // successful read.
                nParentMftRecordNo = -1;
                nFileAttribute = 0;
                nCreateTime = 0;
                nUpdateTime = 0;
                sFileName = "";
                byteFuzzyFileName = null;
                nFuzzyFileNameBytes = 0;

                if (!dicMftRecordDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイルパス未登録エラー : " + byteDriveID);
                    return false;
                }

                using (BinaryReader binDB = new BinaryReader(File.OpenRead(dicMftRecordDataFilePath[byteDriveID])))
                {
                    // The slot for record n is at 66 + n × 8, for example 866 for record 100.
                    binDB.BaseStream.Seek(((Int32)FILE_MFT_RECORD_POS.MFT_RECORD_POS + (nMftRecordNo * 8)), SeekOrigin.Begin);

                    byteReadBuf = new Byte[10000];
                    // Only the 8-byte slot is read at first; the same buffer later receives the
                    // record body.
                    if (binDB.Read(byteReadBuf, 0, 8) != 8)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納位置読み込みエラー : " + nMftRecordNo);
                        return false;
                    }
                    Int64 nPosition = clsByteControl.ByteToLong(byteReadBuf, 0);
                    // -1 is checked before the range test below, which would otherwise reject it
                    // as a position of 0 or less.
                    if (nPosition == -1)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "複数ファイル名情報 : " + nMftRecordNo);
                        nParentMftRecordNo = -1;
                        nFileAttribute = 0;
                        nCreateTime = 0;
                        nUpdateTime = 0;
                        sFileName = "";
                        byteFuzzyFileName = null;
                        nFuzzyFileNameBytes = 0;
                        return true;
                    }

                    if (nPosition <= 0 || nPosition > binDB.BaseStream.Length)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "MFTレコード格納情報ファイル読み込み MFTレコード格納位置未登録 : " + nMftRecordNo + "  MFTレコード格納位置=" + nPosition);
                        return false;
                    }

                    // Reads up to 10,000 bytes from the record start, or fewer near the end of the
                    // file, where fewer than 34 bytes cannot hold the fixed fields and the read
                    // fails.
                    Int32 nReadBytes = byteReadBuf.Length;
                    if (nPosition + nReadBytes > binDB.BaseStream.Length)
                    {
                        nReadBytes = (Int32)(binDB.BaseStream.Length - nPosition);
                        if (nReadBytes < 34)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "読み込みバイト数エラー（MFTレコード位置またはMFTレコード格納情報ファイルが不正） : " + nMftRecordNo + "  読み込みバイト数=" + nReadBytes + "  MFTレコード位置=" + nPosition + "  MFTレコード格納情報ファイルバイト数=" + binDB.BaseStream.Length + "バイト");
                            return false;
                        }
                    }

                    binDB.BaseStream.Seek(nPosition, SeekOrigin.Begin);
                    binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);

                    // The stored record number must equal the requested one, which confirms that
                    // the slot points at this record.
                    if (ByteToInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.MFT_RECORD_NO) != nMftRecordNo)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "レコード格納情報ファイル読み込み レコード番号不一致エラー : ドライブID=" + byteDriveID + "  レコード番号=" + nMftRecordNo + "  読み込み位置=" + nPosition);
                        return false;
                    }

                    // The fuzzy name length sits at offset 30, and a value of 0 or less fails the
                    // read.
                    nFuzzyFileNameBytes = ByteToInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES);
                    if (nFuzzyFileNameBytes <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイル あいまい検索ファイル名バイト数不正 : " +
                            "ドライブID=" + byteDriveID + "  レコード番号=" + nMftRecordNo + "  読み込み位置=" + nPosition + "  あいまい検索ファイル名バイト数=" + nFuzzyFileNameBytes);
                        return false;
                    }

                    if ((Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + nFuzzyFileNameBytes > byteReadBuf.Length)
                    {
                        // 読み込みエリア整備
                        Int32 nReadSize = (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + nFuzzyFileNameBytes + 4 + nFuzzyFileNameBytes;
                        clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名読み込みサイズ拡張 : " + nReadBytes + "バイト→" + nReadSize + "バイト");
                        Array.Resize(ref byteReadBuf, nReadSize);

                        binDB.BaseStream.Seek(nPosition, SeekOrigin.Begin);
                        binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);
                    }

                    // The fuzzy name is returned as a new array of exactly its length.
                    if (nFuzzyFileNameBytes > 0)
                    {
                        byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                        Array.Copy(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME, byteFuzzyFileName, 0, nFuzzyFileNameBytes);
                    }

                    // The file name length follows the fuzzy name, and a value of 0 or less fails
                    // the read.
                    Int32 nFileNameBytes = ByteToInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME + nFuzzyFileNameBytes);
                    if (nFileNameBytes <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイル ファイル名バイト数不正 : " +
                            "ドライブID=" + byteDriveID + "  レコード番号=" + nMftRecordNo + "  読み込み位置=" + nPosition + "  ファイル名バイト数=" + nFileNameBytes);
                        return false;
                    }

                    if ((Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + nFuzzyFileNameBytes + 4 + nFileNameBytes > byteReadBuf.Length)
                    {
                        // 読み込みエリア整備
                        Int32 nReadSize = (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + nFuzzyFileNameBytes + 4 + nFileNameBytes;
                        clsLogger.WriteLog(LogLevel.LOG, "ファイル名読み込みサイズ拡張 : " + nReadBytes + "バイト→" + nReadSize + "バイト");

                        Array.Resize(ref byteReadBuf, nReadSize);

                        binDB.BaseStream.Seek(nPosition, SeekOrigin.Begin);
                        binDB.Read(byteReadBuf, 0, (Int32)nReadBytes);
                    }

                    // The file name is UTF-16 and starts 4 bytes after the fuzzy name: with a
                    // 20-byte fuzzy name its length is read at 54 and its text starts at 58.
                    sFileName = Encoding.Unicode.GetString(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME + nFuzzyFileNameBytes + 4, nFileNameBytes);

                    nParentMftRecordNo = ByteToInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.PARENT_MFT_RECORD_NO);
                    nFileAttribute = clsByteControl.ByteToUShort(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_ATTRIBUTE);
                    nCreateTime = clsByteControl.ByteToUInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.CREATE_TIME);
                    nUpdateTime = clsByteControl.ByteToUInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.UPDATE_TIME);
                    // The size is read back as 8 bytes, including the sign bit that
                    // WriteMftRecordBufFunction restores.
                    nFileSize = clsByteControl.ByteToLong(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FILE_SIZE);
                    nExtensionBytes = ByteToInt(byteReadBuf, (Int32)FILE_MFT_RECORD_DETAIL_POS.FUZZY_EXTENSION_BYTES);
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
            finally
            {
                byteReadBuf = null;
            }
        }


        private Boolean GetFuzzyFileNameFunction(Byte byteDriveID, Int32 nMftRecordNo, ref Byte[] byteFuzzyFileName, ref Int32 nFuzzyFileNameBytes)
        {
            try
            {
                nFuzzyFileNameBytes = 0;

                // The cache key puts the drive ID in the upper 32 bits and the record number in
                // the lower ones. On a miss only this one record is loaded; if it is still absent
                // afterwards, for example because its slot is 0 or -1, the call fails with a
                // length of 0.
                UInt64 nCachePos = (UInt64)nMftRecordNo + ((UInt64)byteDriveID << 32);
                if (!dicCacheFuzzyFileNamePosList.ContainsKey(nCachePos))
                {

                    SortedSet<int> sortedSetMftRecordNoList = new SortedSet<int>();
                    sortedSetMftRecordNoList.Add(nMftRecordNo);
                    // Loading through a one-element set reuses the batch loader.
                    if (!LoadCacheFuzzyFileNameFunction(byteDriveID, sortedSetMftRecordNoList))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名キャッシュ読み込みエラー : " + byteDriveID);
                        return false;
                    }
                    sortedSetMftRecordNoList.Clear();
                    // Checked again because the loader skips records it cannot resolve without
                    // reporting failure.
                    if (!dicCacheFuzzyFileNamePosList.ContainsKey(nCachePos))
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名キャッシュ読み込み対象なし : ドライブID=" + byteDriveID + "  レコード番号=" + nMftRecordNo);
                        nFuzzyFileNameBytes = 0;
                        return false;
                    }
                }

                // The length sits 9 bytes into the cache entry and the name 13 bytes in.
                nFuzzyFileNameBytes = ByteToInt(byteCacheFuzzyFileName, dicCacheFuzzyFileNamePosList[nCachePos] + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME_BYTES);
                if (nFuzzyFileNameBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名 : " + nFuzzyFileNameBytes + "バイト");
                    return true;
                }

                // The caller's array is kept when it is large enough, so it can be longer than the
                // name, and nFuzzyFileNameBytes gives the valid length.
                if (byteFuzzyFileName == null || byteFuzzyFileName.Length < nFuzzyFileNameBytes)
                {
                    byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                }
                Array.Copy(byteCacheFuzzyFileName, dicCacheFuzzyFileNamePosList[nCachePos] + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME, byteFuzzyFileName, 0, nFuzzyFileNameBytes);

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                nFuzzyFileNameBytes = 0;
                return false;
            }
        }


        private Int32 MatchFuzzyFileNameListFunction(Byte byteDriveID, String sSearchHexString, ref SortedSet<Int32> sortedSetFileMftRecordNo)
        {
            try
            {
                // Loads every candidate's fuzzy name into the cache first, so the workers below
                // only read shared state.
                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名キャッシュ読み込み開始 : " + clsDriveID.GetDriveLetter(byteDriveID));
                if (!LoadCacheFuzzyFileNameFunction(byteDriveID, sortedSetFileMftRecordNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名キャッシュ読み込みエラー : " + byteDriveID);
                    return -1;
                }
                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名キャッシュ読み込み完了 : " + clsDriveID.GetDriveLetter(byteDriveID));

                // The pattern is compiled once and shared by every worker.
                Regex regexSearchWord = new Regex(sSearchHexString, RegexOptions.Compiled);

                int nThreadCount = Environment.ProcessorCount;
                if (nThreadCount < 1)
                {
                    nThreadCount = 1;
                }
                // Splits the candidates into nThreadCount chunks. With 8 processors and 100
                // records each chunk holds 100 / 8 + 1 = 13, giving seven full chunks in slots 0
                // to 6 and the last 9 records in slot 7. With 8 processors and 3 records the size
                // starts at 8 and is clipped to 3, so slot 0 takes all three.
                int nCheckCountPerThread = 0;
                if (nThreadCount > sortedSetFileMftRecordNo.Count)
                {
                    nCheckCountPerThread = nThreadCount;
                }
                else
                {
                    nCheckCountPerThread = sortedSetFileMftRecordNo.Count / nThreadCount + 1;
                }
                if (nCheckCountPerThread > sortedSetFileMftRecordNo.Count)
                {
                    nCheckCountPerThread = sortedSetFileMftRecordNo.Count;
                }

                int nThreadNo = 0;
                SortedSet<int> sortedSetCheckMftRecordNoList = new SortedSet<int>();
                // One state object per slot, created only for slots that receive records.
                clsMatchFuzzyFileNameThreadValue[] clsMatchFuzzyFileNameThreadValueList = new clsMatchFuzzyFileNameThreadValue[nThreadCount];

                foreach (int nFileMftRecordNo in sortedSetFileMftRecordNo)
                {
                    sortedSetCheckMftRecordNoList.Add(nFileMftRecordNo);
                    // Because a chunk holds count / threads + 1 records, there are fewer full
                    // chunks than slots, so the leftover always finds its own slot.
                    if (sortedSetCheckMftRecordNoList.Count >= nCheckCountPerThread)
                    {
                        if (clsMatchFuzzyFileNameThreadValueList[nThreadNo] == null)
                        {
                            clsMatchFuzzyFileNameThreadValueList[nThreadNo] = new clsMatchFuzzyFileNameThreadValue();
                        }
                        // ToArray yields the chunk in ascending order, and the collecting set is
                        // then reused for the next chunk.
                        clsMatchFuzzyFileNameThreadValueList[nThreadNo].nCheckMftRecordNoList = sortedSetCheckMftRecordNoList.ToArray();
                        sortedSetCheckMftRecordNoList.Clear();
                        nThreadNo++;
                        if (nThreadNo >= clsMatchFuzzyFileNameThreadValueList.Length)
                        {
                            nThreadNo = clsMatchFuzzyFileNameThreadValueList.Length - 1;
                        }
                    }
                }
                if (sortedSetCheckMftRecordNoList.Count > 0)
                {
                    if (clsMatchFuzzyFileNameThreadValueList[nThreadNo] == null)
                    {
                        clsMatchFuzzyFileNameThreadValueList[nThreadNo] = new clsMatchFuzzyFileNameThreadValue();
                    }
                    clsMatchFuzzyFileNameThreadValueList[nThreadNo].nCheckMftRecordNoList = sortedSetCheckMftRecordNoList.ToArray();
                }

                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名判定スレッド実行開始 : " + clsDriveID.GetDriveLetter(byteDriveID));
                // Parallel.For returns only after every slot has been processed; slots left null
                // return at once.
                Parallel.For(0, nThreadCount, nThreadNo1 =>
                {
                    MatchFuzzyFileNameThread(nThreadNo1, regexSearchWord, byteDriveID, ref clsMatchFuzzyFileNameThreadValueList);
                });
                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名判定スレッド実行完了 : " + clsDriveID.GetDriveLetter(byteDriveID));

                // Per-slot results are merged after the parallel loop, so the workers never share
                // a result set.
                SortedSet<int> sortedSetResultMftRecordNoList = new SortedSet<int>();
                for (int nThread = 0; nThread < nThreadCount; nThread++)
                {
                    // Slots that were never filled are null, and empty slots carry a null result
                    // set; both are skipped.
                    if (clsMatchFuzzyFileNameThreadValueList[nThread] != null && clsMatchFuzzyFileNameThreadValueList[nThread].sortedSetContainMftRecordNoList != null)
                    {
                        sortedSetResultMftRecordNoList.UnionWith(clsMatchFuzzyFileNameThreadValueList[nThread].sortedSetContainMftRecordNoList);
                    }
                }
                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名判定スレッド結果結合 : " + sortedSetResultMftRecordNoList.Count + "件");
                // The caller's set is emptied, and when something matched, the ref parameter is
                // pointed at a new set, so the caller's variable and the object it passed in can
                // differ afterwards. Returns 0 when nothing matched.
                sortedSetFileMftRecordNo.Clear();
                if (sortedSetResultMftRecordNoList.Count > 0)
                {
                    sortedSetFileMftRecordNo = new SortedSet<int>(sortedSetResultMftRecordNoList);
                }

                return sortedSetFileMftRecordNo.Count;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return -1;
            }
        }

        private bool MatchFuzzyFileNameThread(int nThreadNo, Regex regexSearchWord, byte byteDriveID, ref clsMatchFuzzyFileNameThreadValue[] threadValue)
        {
            try
            {
                // Slots without records end immediately. An empty record array also nulls the
                // result set, which the merge step skips.
                if (threadValue[nThreadNo] == null)
                {
                    return true;
                }
                if (threadValue[nThreadNo].nCheckMftRecordNoList == null || threadValue[nThreadNo].nCheckMftRecordNoList.Length == 0)
                {
                    threadValue[nThreadNo].sortedSetContainMftRecordNoList = null;
                    return true;
                }

                threadValue[nThreadNo].nWorkCheckPos = 0;
                // The loop position is kept in the slot's own state object.
                while(threadValue[nThreadNo].nWorkCheckPos < threadValue[nThreadNo].nCheckMftRecordNoList.Length)
                {
                    threadValue[nThreadNo].nMftRecordNo = threadValue[nThreadNo].nCheckMftRecordNoList[threadValue[nThreadNo].nWorkCheckPos];
                    // Same key as the cache uses: the drive ID shifted left 32 bits plus the
                    // record number.
                    threadValue[nThreadNo].nFileNamePos = (UInt64)threadValue[nThreadNo].nMftRecordNo + ((UInt64)byteDriveID << 32);
                    // Records missing from the cache, for example those whose slot was 0 or -1,
                    // are logged and skipped.
                    if (!dicCacheFuzzyFileNamePosList.ContainsKey(threadValue[nThreadNo].nFileNamePos))
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名キャッシュ未登録エラー : キー = 0x" + threadValue[nThreadNo].nFileNamePos.ToString("X") + "  ドライブID=" + byteDriveID + "    レコード番号=" + threadValue[nThreadNo].nMftRecordNo);
                    }
                    else
                    {
                        // The length field sits 9 bytes into the cache entry.
                        threadValue[nThreadNo].nFuzzyFileNameBytes = ByteToInt(byteCacheFuzzyFileName, dicCacheFuzzyFileNamePosList[threadValue[nThreadNo].nFileNamePos] + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME_BYTES);
                        if (threadValue[nThreadNo].nFuzzyFileNameBytes <= 0)
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索ファイル名キャッシュ あいまい検索ファイル名 0バイト : ドライブID=" + byteDriveID + "  レコード番号=" + threadValue[nThreadNo].nMftRecordNo);
                        }
                        else
                        {
                            // Each fuzzy name byte is appended as text through
                            // clsByteControl.HEX_STRING_TABLE, and the regex runs on that hex
                            // text, so sSearchHexString must be written against it.
                            threadValue[nThreadNo].sbWorkHexString = new StringBuilder();
                            threadValue[nThreadNo].nCharPos = 0;
                            while (threadValue[nThreadNo].nCharPos < threadValue[nThreadNo].nFuzzyFileNameBytes)
                            {
                                threadValue[nThreadNo].sbWorkHexString.Append(clsByteControl.HEX_STRING_TABLE[byteCacheFuzzyFileName[dicCacheFuzzyFileNamePosList[threadValue[nThreadNo].nFileNamePos] + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME + threadValue[nThreadNo].nCharPos]]);
                                threadValue[nThreadNo].nCharPos++;
                            }

                            if (regexSearchWord.IsMatch(threadValue[nThreadNo].sbWorkHexString.ToString()))
                            {
                                // Only this slot's set is written, so the workers need no locking.
                                threadValue[nThreadNo].sortedSetContainMftRecordNoList.Add(threadValue[nThreadNo].nMftRecordNo);
                            }
                        }
                    }
                    threadValue[nThreadNo].nWorkCheckPos++;
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Boolean LoadCacheFuzzyFileNameFunction(Byte byteDriveID, SortedSet<Int32> listMftRecordNo)
        {
            Byte[] byteReadBuf = null;
            try
            {
                // A null or empty list needs no loading.
                if (listMftRecordNo == null || listMftRecordNo.Count <= 0)
                {
                    return true;
                }

                // When every requested record is already cached, the file is not opened.
                Boolean bTarget = true;
                foreach (int nMftRecordNo in listMftRecordNo)
                {
                    // Same cache key as all lookups.
                    UInt64 nCacheFuzzyFileNamePos = (UInt64)nMftRecordNo + ((UInt64)byteDriveID << 32);
                    if (!dicCacheFuzzyFileNamePosList.ContainsKey(nCacheFuzzyFileNamePos))
                    {
                        bTarget = false;
                        break;
                    }
                }
                if (bTarget)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名キャッシュ読み込み : 取得対象のレコードがキャッシュに全てキャッシュに登録済み");
                    return true;
                }


                // A drive without an MFT record file is logged and treated as success; lookups for
                // its records then miss the cache.
                if (!dicMftRecordDataFilePath.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "レコード格納情報ファイルパス未登録 : " + byteDriveID);
                    return true;
                }

                String sSourceFilePath = dicMftRecordDataFilePath[byteDriveID];
                // Read window shared by all records of this call; unlike the N-gram reader, it is
                // never enlarged.
                byteReadBuf = new Byte[REGIST_BUF_BYTES];

                using (BinaryReader binSRead = new BinaryReader(File.OpenRead(sSourceFilePath)))
                {
                    // Pass one collects the slot offsets of uncached records into a map sorted by
                    // offset, so pass two reads the file forward. Negative record numbers, slots
                    // of 0 or less, and a second record pointing at an already collected offset
                    // are skipped.
                    SortedDictionary<Int64, int> sortDBLocation = new SortedDictionary<Int64, int>();

                    foreach(int nMftRecordNo in listMftRecordNo)
                    {
                        if (nMftRecordNo < 0)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名キャッシュ読み込み 不正レコード番号=" + nMftRecordNo);
                            continue;
                        }
                        // Records already cached are not read again.
                        UInt64 nCacheFuzzyFileNamePos = (UInt64)nMftRecordNo + ((UInt64)byteDriveID << 32);
                        if (dicCacheFuzzyFileNamePosList.ContainsKey(nCacheFuzzyFileNamePos))
                        {
                            continue;
                        }

                        // 66 is the start of the position list, the same offset as
                        // FILE_MFT_RECORD_POS.MFT_RECORD_POS.
                        binSRead.BaseStream.Seek(66 + (nMftRecordNo * 8), SeekOrigin.Begin);

                        if (binSRead.Read(byteReadBuf, 0, 8) != 8)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "検索ファイル名キャッシュ読み込み レコード格納位置読み込みエラー : " + nMftRecordNo);
                            return false;
                        }

                        Int64 nPosition = clsByteControl.ByteToLong(byteReadBuf, 0);
                        // Slots of 0 or less, -1 included, are skipped without error.
                        if (nPosition <= 0)
                        {
                            clsLogger.WriteLog(LogLevel.LOG, "検索ファイル名キャッシュ読み込み MFTレコード未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  MFTレコード番号=" + nMftRecordNo + "  MFTレコード格納位置=" + nPosition);
                            continue;
                        }
                        else if (nPosition == -1)
                        {
                            clsLogger.WriteLog(LogLevel.LOG, "検索ファイル名キャッシュ読み込み 複数ファイル名情報リストに格納 : " + nMftRecordNo);
                            continue;
                        }
                        if (sortDBLocation.ContainsKey(nPosition))
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "検索ファイル名キャッシュ読み込み レコード位置リスト登録済み : レコード番号=" + nMftRecordNo + "  MFTレコード格納位置=" + nPosition);
                        }
                        else
                        {
                            sortDBLocation.Add(nPosition, nMftRecordNo);
                        }
                    }

                    Int64 nTempStartPos = -1;
                    Int32 nTemBytes = 0;

                    foreach(Int64 nLocation in sortDBLocation.Keys)
                    {
                        int nMftRecordNo = sortDBLocation[nLocation];

                        // An offset beyond the file end fails the whole load.
                        if (nLocation > binSRead.BaseStream.Length)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "検索ファイル名キャッシュ読み込み あいまい検索ファイル名位置チェックエラー : MFTレコード番号=" + nMftRecordNo + "  読み込み位置=" + nLocation + "  ファイルサイズ=" + binSRead.BaseStream.Length);
                            return false;
                        }

                        Int32 nPos = 0;
                        // The window is reused when it holds the record's fuzzy length field and,
                        // as checked next, the whole fuzzy name; the checks below confirm the same
                        // against the array size. Otherwise nPos stays 0 and the window is
                        // reloaded from this record.
                        if (nTempStartPos > -1 &&
                            (nTempStartPos + nTemBytes) > nLocation + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + 4)
                        {
                            nPos = (Int32)(nLocation - nTempStartPos);
                            if ((nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES + 4
                                    + ByteToInt(byteReadBuf, nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES)) > nTemBytes)
                            {
                                nPos = 0;
                            }
                        }

                        if (nPos > 0)
                        {
                            if (byteReadBuf.Length < nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME)
                            {
                                clsLogger.WriteLog(LogLevel.LOG, "読み込み済みバッファにあいまい検索ファイル名バイト数まで格納されていない場合、再読込 : バッファ位置=" + nPos);
                                nPos = 0;
                            }
                            else
                            {
                                Int32 nBufFuzzyFileNameBytes = ByteToInt(byteReadBuf, nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES);
                                if (byteReadBuf.Length < nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME + nBufFuzzyFileNameBytes)
                                {
                                    clsLogger.WriteLog(LogLevel.LOG, "読み込み済みバッファにあいまい検索ファイル名の末尾まで格納されていない場合、再読込 : バッファ位置=" + nPos);
                                    nPos = 0;
                                }
                            }
                        }

                        // The reload reads up to the buffer size from the record start, fewer at
                        // the end of the file.
                        if (nPos == 0)
                        {
                            Int32 nReadBytes = byteReadBuf.Length;
                            if (nLocation + nReadBytes > binSRead.BaseStream.Length)
                            {
                                nReadBytes = (Int32)(binSRead.BaseStream.Length - nLocation);
                            }

                            binSRead.BaseStream.Seek(nLocation, SeekOrigin.Begin);
                            binSRead.Read(byteReadBuf, 0, (Int32)nReadBytes);

                            nPos = 0;
                            nTempStartPos = nLocation;
                            nTemBytes = nReadBytes;
                        }

                        // The record number at the start of the body must match the record being
                        // loaded.
                        if (ByteToInt(byteReadBuf, nPos) != nMftRecordNo)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "検索ファイル名キャッシュ読み込み MFTレコード番号不一致エラー : MFTレコード番号=" + nMftRecordNo + "  読み込み位置=" + nLocation);
                            return false;
                        }

                        // The fuzzy name length at record offset 30 must be positive.
                        int nFuzzyFileNameBytes = ByteToInt(byteReadBuf, nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME_BYTES);
                        if (nFuzzyFileNameBytes <= 0)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "検索ファイル名キャッシュ読み込み あいまい検索ファイル名バイト数不正 : MFTレコード番号=" + nMftRecordNo + "  読み込み位置=" + nLocation + "  あいまい検索ファイル名バイト数=" + nFuzzyFileNameBytes);
                            return false;
                        }

                        // A fuzzy name that does not fit in the read buffer fails the whole load,
                        // since this buffer is never enlarged.
                        if (nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME + nFuzzyFileNameBytes > byteReadBuf.Length)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "検索ファイル名キャッシュ読み込み あいまい検索ファイル名バイト数不正 : MFTレコード番号=" + nMftRecordNo + "  読み込み位置=" + nLocation + "  あいまい検索ファイル名バイト数=" + nFuzzyFileNameBytes);
                            return false;
                        }

                        // The cache starts at the first name's length plus 10,000 bytes.
                        if (byteCacheFuzzyFileName == null)
                        {
                            byteCacheFuzzyFileName = new byte[nFuzzyFileNameBytes + 10000];
                        }

                        // Growth adds the used length plus the new entry to the current size. With
                        // 10,020 bytes allocated, 10,000 used and a 40-byte name needing 13 + 40 =
                        // 53 more, the required 10,053 bytes exceed the size, so the buffer
                        // becomes 10,020 + 10,000 + 53 = 20,073 bytes.
                        if(byteCacheFuzzyFileName.Length < (nCacheFuzzyFileNameBytes + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME + nFuzzyFileNameBytes))
                        {
                            int nCacheResizeBytes = byteCacheFuzzyFileName.Length + nCacheFuzzyFileNameBytes + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME + nFuzzyFileNameBytes;
                            clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名キャッシュバッファ領域サイズ拡張 : " + byteCacheFuzzyFileName.Length + "バイト→" + nCacheResizeBytes + "バイト");
                            Array.Resize(ref byteCacheFuzzyFileName, nCacheResizeBytes);
                        }

                        // The entry offset is registered before the bytes are written, using the
                        // same drive and record arithmetic as every cache lookup.
                        UInt64 nCacheFuzzyFileNamePos = (UInt64)nMftRecordNo + ((UInt64)byteDriveID << 32);
                        if (dicCacheFuzzyFileNamePosList.ContainsKey(nCacheFuzzyFileNamePos))
                        {
                            dicCacheFuzzyFileNamePosList[nCacheFuzzyFileNamePos] = nCacheFuzzyFileNameBytes;
                        }
                        else
                        {
                            dicCacheFuzzyFileNamePosList.Add(nCacheFuzzyFileNamePos, nCacheFuzzyFileNameBytes);
                        }

                        // The entry holds the drive ID, the parent copied from record offset 4,
                        // the record number, the fuzzy length and then the name.
                        byteCacheFuzzyFileName[nCacheFuzzyFileNameBytes] = byteDriveID;
                        Array.Copy(byteReadBuf, nPos + 4, byteCacheFuzzyFileName, nCacheFuzzyFileNameBytes + (int)FUZZY_FILE_NAME_CACHE_POS.PARENT_MFT_RECORD_NO, 4);
                        clsByteControl.IntToByte(ref byteCacheFuzzyFileName, nCacheFuzzyFileNameBytes + (int)FUZZY_FILE_NAME_CACHE_POS.MFT_RECORD_NO, nMftRecordNo);
                        clsByteControl.IntToByte(ref byteCacheFuzzyFileName, nCacheFuzzyFileNameBytes + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME_BYTES, nFuzzyFileNameBytes);
                        Array.Copy(byteReadBuf, nPos + (int)FILE_MFT_RECORD_DETAIL_POS.FUZZY_FILENAME, byteCacheFuzzyFileName, nCacheFuzzyFileNameBytes + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME, nFuzzyFileNameBytes);

                        // The used length advances by 13 + name bytes and becomes the offset of
                        // the next entry.
                        nCacheFuzzyFileNameBytes += (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME + nFuzzyFileNameBytes;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
            finally
            {
                byteReadBuf = null;
            }
        }


        private Boolean GetFuzzyFileNameCacheFunction(Byte byteDriveID, SortedSet<Int32> listMftRecordNo, ref Byte[] byteFuzzyFileNameCacheBuf, ref Int32 nFuzzyFileNameCacheBufBytes, ref Dictionary<Byte, Dictionary<Int32, Int32>> dicFuzzyFileNameCachePos)
        {
            try
            {
                // Copies the fuzzy names of the given records from the shared cache into the
                // caller's buffer as a 4-byte length followed by the bytes. Each record's offset
                // there is recorded under its drive in dicFuzzyFileNameCachePos, which must not be
                // null.
                if (listMftRecordNo == null || listMftRecordNo.Count <= 0)
                {
                    return true;
                }

                if (!LoadCacheFuzzyFileNameFunction(byteDriveID, listMftRecordNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名キャッシュ読み込みエラー");
                    return false;
                }

                foreach (int nMftRecordNo in listMftRecordNo)
                {
                    UInt64 nCacheFuzzyFileNamePos = (UInt64)nMftRecordNo + ((UInt64)byteDriveID << 32);
                    // Records the loader could not resolve are skipped with a warning.
                    if (!dicCacheFuzzyFileNamePosList.ContainsKey(nCacheFuzzyFileNamePos))
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "検索ファイル名キャッシュ位置未登録エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo);
                        continue;
                    }

                    // The length field sits 9 bytes into the shared cache entry.
                    Int32 nFuzzyFileNameBytes = ByteToInt(byteCacheFuzzyFileName, dicCacheFuzzyFileNamePosList[nCacheFuzzyFileNamePos] + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME_BYTES);
                    if (nFuzzyFileNameBytes <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "検索ファイル名キャッシュ あいまい検索ファイル名 0バイト : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo);
                        continue;
                    }

                    // Records already present for the drive are skipped, so repeated calls add
                    // only new records.
                    if (!dicFuzzyFileNameCachePos.ContainsKey(byteDriveID))
                    {
                        dicFuzzyFileNameCachePos.Add(byteDriveID, new Dictionary<int, int>());
                    }

                    if (dicFuzzyFileNameCachePos[byteDriveID].ContainsKey(nMftRecordNo))
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "検索ファイル名キャッシュ位置登録済 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nMftRecordNo);
                        continue;
                    }

                    // The offset is taken before writing. With nFuzzyFileNameCacheBufBytes at 0
                    // and a 20-byte name, the record maps to 0, its length goes to bytes 0 to 3,
                    // the name to bytes 4 to 23, and the used size becomes 24.
                    dicFuzzyFileNameCachePos[byteDriveID].Add(nMftRecordNo, nFuzzyFileNameCacheBufBytes);

                    // A null buffer is created with room for the first entry plus 10,000 spare
                    // bytes.
                    if (byteFuzzyFileNameCacheBuf == null)
                    {
                        byteFuzzyFileNameCacheBuf = new byte[nFuzzyFileNameCacheBufBytes + (nFuzzyFileNameBytes + 4) + 10000];
                    }

                    // The buffer grows to the needed end plus 10,000 bytes, and earlier entries
                    // are kept.
                    if (byteFuzzyFileNameCacheBuf.Length < (nFuzzyFileNameCacheBufBytes + (nFuzzyFileNameBytes + 4)))
                    {
                        Int32 nResizeBytes = nFuzzyFileNameCacheBufBytes + (nFuzzyFileNameBytes + 4) + 10000;
                        Array.Resize(ref byteFuzzyFileNameCacheBuf, nResizeBytes);
                    }

                    clsByteControl.IntToByte(ref byteFuzzyFileNameCacheBuf, nFuzzyFileNameCacheBufBytes, nFuzzyFileNameBytes);
                    Array.Copy(byteCacheFuzzyFileName, dicCacheFuzzyFileNamePosList[nCacheFuzzyFileNamePos] + (int)FUZZY_FILE_NAME_CACHE_POS.FUZZY_FILE_NAME, byteFuzzyFileNameCacheBuf, nFuzzyFileNameCacheBufBytes + 4, nFuzzyFileNameBytes);

                    // The used size is also the offset of the next entry.
                    nFuzzyFileNameCacheBufBytes = nFuzzyFileNameCacheBufBytes + (nFuzzyFileNameBytes + 4);
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }


        private Boolean ClearCacheFuzzyFileNameFunction()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.LOG, "あいまい検索ファイル名キャッシュクリア");
                // Drops every cached fuzzy name, so later loads start writing at offset 0 in a new
                // buffer. Offsets already handed out by GetFuzzyFileNameCacheFunction point into
                // the caller's own buffer and stay valid.
                if (dicCacheFuzzyFileNamePosList != null)
                {
                    dicCacheFuzzyFileNamePosList.Clear();
                }
                nCacheFuzzyFileNameBytes = 0;
                byteCacheFuzzyFileName = null;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace objST = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + objST.ToString());
                return false;
            }
        }
    }
}
