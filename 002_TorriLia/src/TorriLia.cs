/*
 * Declares the constants, enums and blittable structs used to read NTFS file records and the USN
 * change journal, to lay out the query, result and progress blocks exchanged through named shared
 * memory, and to address a peer window through a registered message. clsSocketAnalyze is the only
 * part with real parsing logic. Its methods inspect a received socket frame: an eight-byte
 * delimiter at offset 0, a payload length at offset 8, a reply type byte at offset 12, the payload
 * from offset 16, and a closing delimiter directly after the payload. IsRecvDataComplete and
 * GetServerStatus build on IsDelimiter, and GetDataSize reads the length at offset 8. Each of
 * these methods catches every exception, logs it, and returns a failure value rather than
 * throwing.
 */
using common;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace TorriLia
{
    /// <summary>
    /// MFT読み込みクラス
    /// </summary>
    public partial class clsMft
    {
        #region 定数定義

        // フォルダインデックス
        public const int ROOT_FOLDER_INDEX = 5;

        // 親レコード番号無効値
        public const int IGNORE_PARENT_RECORD_NO = 11;         

        // MFTのサイズ
        public const int MFT_RECORD_SIZE = 1024;

        // 複数ファイル名の区切り記号
        public const string MULTI_FILENAME_SEPARATOR = ",";

        #region USN_REASON定義

        /// <summary>
        /// Windows change-journal reason bits. A record's Reason field can carry several of them at
        /// once, so test each one with a bitwise AND rather than equality. For example, a file that
        /// was created and then closed carries 0x00000100 | 0x80000000 = 0x80000100, which equals
        /// neither flag alone.
        /// </summary>
        public const uint USN_REASON_DATA_OVERWRITE = 0x00000001;

        public const uint USN_REASON_DATA_EXTEND = 0x00000002;

        public const uint USN_REASON_DATA_TRUNCATION = 0x00000004;

        public const uint USN_REASON_NAMED_DATA_OVERWRITE = 0x00000010;

        public const uint USN_REASON_NAMED_DATA_EXTEND = 0x00000020;

        public const uint USN_REASON_NAMED_DATA_TRUNCATION = 0x00000040;

        public const uint USN_REASON_FILE_CREATE = 0x00000100;

        public const uint USN_REASON_FILE_DELETE = 0x00000200;

        public const uint USN_REASON_EA_CHANGE = 0x00000400;

        public const uint USN_REASON_SECURITY_CHANGE = 0x00000800;

        public const uint USN_REASON_RENAME_OLD_NAME = 0x00001000;

        public const uint USN_REASON_RENAME_NEW_NAME = 0x00002000;

        public const uint USN_REASON_INDEXABLE_CHANGE = 0x00004000;

        public const uint USN_REASON_BASIC_INFO_CHANGE = 0x00008000;

        public const uint USN_REASON_HARD_LINK_CHANGE = 0x00010000;

        public const uint USN_REASON_COMPRESSION_CHANGE = 0x00020000;
        
        public const uint USN_REASON_ENCRYPTION_CHANGE = 0x00040000;

        public const uint USN_REASON_OBJECT_ID_CHANGE = 0x00080000;

        public const uint USN_REASON_REPARSE_POINT_CHANGE = 0x00100000;

        public const uint USN_REASON_STREAM_CHANGE = 0x00200000;

        public const uint USN_REASON_TRANSACTED_CHANGE = 0x00400000;

        /// <summary>
        /// This is the top bit, which is why the constants are uint: as an int this value would be
        /// negative and would sign-extend when widened to long.
        /// </summary>
        public const uint USN_REASON_CLOSE = 0x80000000;

        #endregion

        #region IOCTL定義

        /// <summary>
        /// File system control codes defined by Windows. The values are fixed by the operating
        /// system and must not be edited.
        /// </summary>
        public const uint FSCTL_GET_NTFS_VOLUME_DATA = 0x00090064;

        public const uint FSCTL_GET_NTFS_FILE_RECORD = 0x00090068;

        public const uint FSCTL_CREATE_USN_JOURNAL = 0x000900E7;

        public const uint FSCTL_READ_USN_JOURNAL = 0x000900BB;

        public const uint FSCTL_QUERY_USN_JOURNAL = 0x000900F4;

        /// <summary>
        /// The file record request takes a single 64-bit record number as input, hence eight bytes.
        /// </summary>
        public const int NTFS_FILE_RECORD_INPUT_LEN = 8;

        /// <summary>
        /// 1036 = 8 (file reference) + 4 (record length) + 1024 (MFT_RECORD_SIZE). The output
        /// therefore holds exactly one record of the size declared above, and the two constants
        /// must change together.
        /// </summary>
        public const int NTFS_FILE_RECORD_OUTPUT_LEN = 1036;

        /// <summary>
        /// This must stay equal to the Size given on strReadUsnJournalDataOutput.b, so that the
        /// marshaled buffer and the length passed with it agree.
        /// </summary>
        public const int READ_USN_JOURNAL_DATA_OUTPUT_LEN = 32833;

        #endregion

        #endregion

        #region enum定義

        /// <summary>
        /// 対象ファイル固有の値
        /// </summary>
        public enum MFT_RECORD_TYPE : byte
        {
            /// <summary>
            /// Flag values that are powers of two, so several can be ORed into the single byte of
            /// the underlying type. The eight names use seven bits. NONE (0) cannot be detected
            /// with a bitwise AND, so compare the whole byte to it instead.
            /// </summary>
            NONE = 0,
            FOLDER = 1,
            FILE = 2,
            HARDLINK = 4,
            COMPRESS = 8,
            NAMEOVER = 16,
            MULTI_CHAR = 32,
            FILENAME_INFO = 64
        }

        /// <summary>
        /// USNレコード位置
        /// </summary>
        public enum USN_RECORD
        {
            /// <summary>
            /// Byte offsets into a version 2 change-journal record, matching the field widths of
            /// strUsnRecord. For example, RecordLength (4) + MajorVersion (2) + MinorVersion (2)
            /// puts FileReferenceNumber at 8. FileNameOffset at 58 is a 2-byte field, so the fixed
            /// part ends at 60.
            /// </summary>
            LENGTH = 0,
            MAJORVERSION = 4,
            MINORVERSION = 6,
            FILEREFERENCE_NUMBER = 8,
            PARENT_FILEREFERENCE_NUMBER = 16,
            USN = 24,
            TIMESTAMP = 32,
            REASON = 40,
            SOURCEINFO = 44,
            SECURITYID = 48,
            FILEATTRIBUTES = 52,
            FILENAMELENGTH = 56,
            FILENAMEOFFSET = 58
        }

        /// <summary>
        /// ファイルに対する属性
        /// </summary>
        public enum MFT_FILE_ATTRIBUTE : uint
        {
            /// <summary>
            /// Flag values, so a stored attribute word can hold several at once and must be tested
            /// with a bitwise AND.
            /// </summary>
            READONLY = 0x00001,
            HIDDEN = 0x00002,
            SYSTEM = 0x00004,
            DIRECTORY = 0x010000000,
            ARCHIVE = 0x00020,
            DEVICE = 0x00040,
            NORMAL = 0x00080,
            TEMPORARY = 0x00100,
            SPARSE_FILE = 0x00200,
            REPARSE_POINT = 0x00400,
            COMPRESSED = 0x00800,
            OFFLINE = 0x01000,
            NOT_CONTENT_INDEXED = 0x02000,
            ENCRYPTED = 0x04000,
            VIRTUAL = 0x10000
        }

        /// <summary>
        /// レコードヘッダ種別
        /// </summary>
        public enum NTFS_RECORD_HEADER_TYPE
        {
            FILE_1 = 0x46,
            FILE_2 = 0x49,
            FILE_3 = 0x4c,
            FILE_4 = 0x45,
            FILE_5 = 0x30
        }

        /// <summary>
        /// MFTレコードポジション
        /// </summary>
        public enum MFT_RECORD_POS
        {
            /// <summary>
            /// Offsets used to pick fields out of an MFT record and its attributes. Several names
            /// share a value: 8 is used by ATTRIBUTE_NONRESIDENT, ATTRIBUTE_SIZE_LOW and
            /// INDEX_ROOT_DATALEN_POS, and 72 by two names. Enum.ToString may therefore return any
            /// one of the matching names, and a switch cannot list two of them as separate cases.
            /// </summary>
            USN = 12,
            USN_LEN = 5,

            HEADER_ATTRIBUTE = 0x22,
            HEADER_BASE_FILE_RECORD = 0x2c,
            DATA_INIT = 0x44,
            ATTRIBUTE_DATA_LENGTH_POS = 4,
            ATTRIBUTE_NONRESIDENT = 8,
            ATTRIBUTE_RESIDENT_LEN = 24,
            ATTRIBUTE_NONRESIDENT_LEN = 72,
            ATTRIBUTE_FILEATTRIBUTE_POS = 0x38,
            ATTRIBUTE_FILENAME_LEN = 72,
            /// <summary>
            /// In the file name attribute, the name length at 64 and the name type at 65 are single
            /// bytes, and the name itself starts at 66. NTFS stores names as UTF-16, so a
            /// 5-character name fills bytes 66 to 75.
            /// </summary>
            ATTRIBUTE_FILENAME_LEN_POS = 64,
            ATTRIBUTE_FILENAME_TYPE_POS = 65,
            ATTRIBUTE_FILENAME_NAME_POS = 66,
            ATTRIBUTE_SIZE_LOW = 8,
            ATTRIBUTE_SIZE_HIGH = 9,
            ATTRIBUTE_SIZE_LOW_INT = 0x10,
            ATTRIBUTE_SIZE_HIGH_LONG = 0x30,
            ATTRIBUTE_CREATETIME_POS = 0x00,
            ATTRIBUTE_UPDATETIME_POS = 0x08,
            ATTRIBUTE_STD_FILEATTRIBUTE_POS = 0x20,
            INDEX_ROOT_DATALEN_POS = 8
        }

        public enum MFT_RECORD_ATTRIBUTE
        {
            /// <summary>
            /// NTFS attribute type codes, spaced 16 apart. LOGGEDUTILITYSTREAM (256) does not fit
            /// in a byte, so the type field must be read with at least 16 bits for it to match.
            /// </summary>
            STANDARDINFORMATION = 16,
            ATTRIBUTELIST = 32,
            FILENAME = 48,
            OBJECTID = 64,
            SECURITYDESCRIPTOR = 80,
            VOLUMENAME = 96,
            VOLUMEINFORMATION = 112,
            DATA = 128,
            INDEXROOT = 144,
            INDEXALLOCATION = 160,
            BITMAP = 176,
            REPARSEPOINT = 192,
            EAINFORMATION = 208,
            EA = 224,
            PROPERTYSET = 240,
            LOGGEDUTILITYSTREAM = 256
        }

        #endregion

        #region 構造体定義

        /// <summary>
        /// NTFS_VOLUME_DATA_BUFFER構造体
        /// </summary>
        public struct strNtfsVolumeDataBuffer
        {
            /// <summary>
            /// The fields follow the order and widths of the Windows NTFS_VOLUME_DATA_BUFFER. A C#
            /// struct defaults to sequential layout, so reordering or resizing a field would shift
            /// every later value when the struct is marshaled.
            /// </summary>
            public Int64 VolumeSerialNumber;
            public Int64 NumberSectors;
            public Int64 TotalClusters;
            public Int64 FreeClusters;
            public Int64 TotalReserved;
            public Int32 BytesPerSector;
            public Int32 BytesPerCluster;
            public Int32 BytesPerFileRecordSegment;
            public Int32 ClustersPerFileRecordSegment;
            public Int64 MftValidDataLength;
            public Int64 MftStartLcn;
            public Int64 Mft2StartLcn;
            public Int64 MftZoneStart;
            public Int64 MftZoneEnd;
        }

        /// <summary>
        /// USN_JOURNAL_DATA構造体
        /// </summary>
        public struct strUsnJournalData
        {
            /// <summary>
            /// Mirrors the Windows USN_JOURNAL_DATA result: seven 8-bit-aligned 64-bit fields, 56
            /// bytes in all. The signed and unsigned choices do not change the size.
            /// </summary>
            public ulong UsnJournalID;
            public Int64 FirstUsn;
            public Int64 NextUsn;
            public Int64 LowestValidUsn;
            public Int64 MaxUsn;
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        /// <summary>
        /// CREATE_USN_JOURNAL_DATA構造体
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct strCreateUsnJournalData
        {
            /// <summary>
            /// Two 64-bit values, 16 bytes with no padding. Pack = 1 keeps it that way.
            /// </summary>
            public ulong nMaximumSize;
            public ulong nAllocationDelta;
        }

        /// <summary>
        /// READ_USN_JOURNAL_DATA構造体
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct READ_USN_JOURNAL_DATA
        {
            /// <summary>
            /// 8 + 4 + 4 + 8 + 8 + 8 = 40 bytes. The two 4-byte fields sit together, so the layout
            /// is the same with or without Pack = 1.
            /// </summary>
            public long StartUsn;
            public uint ReasonMask;
            public int ReturnOnlyOnClose;
            public long Timeout;
            public long BytesToWaitFor;
            public ulong UsnJournalID;
        }

        /// <summary>
        /// READ_USN_JOURNAL_DATA_OUTPUT構造体
        /// </summary>
        public struct strReadUsnJournalDataOutput
        {
            /// <summary>
            /// StructLayout Size reserves 32833 bytes even though only one byte field is declared,
            /// so byteBuf behaves as an inline byte array of the journal output length. Only the
            /// first byte has a name; the rest must be reached through a pointer or through
            /// marshaling.
            /// </summary>
            [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size = 32833)]
            public struct b
            {
                public byte FixedElementField;
            }
            public b byteBuf;
        }

        public struct strUsnRecord
        {
            /// <summary>
            /// Same layout as the USN_RECORD offsets. The file name is not part of the struct: it
            /// lies FileNameOffset bytes from the record start, and FileNameLength is a byte count.
            /// "a.txt", for example, gives a length of 10. RecordLength gives the step to the next
            /// record in a read buffer.
            /// </summary>
            public uint RecordLength;
            public ushort MajorVersion;
            public ushort MinorVersion;
            public ulong FileReferenceNumber;
            public ulong ParentFileReferenceNumber;
            public Int64 Usn;
            public Int64 TimeStamp;
            public uint Reason;
            public uint SourceInfo;
            public uint SecurityId;
            public uint FileAttributes;
            public ushort FileNameLength;
            public ushort FileNameOffset;
        };

        #endregion
    }

    /// <summary>
    /// 検索データベースで使用する定数定義クラス
    /// </summary>
    public class clsSearchDatabaseConst
    {
        #region 定数定義

        // フォルダインデックス
        public const int ROOT_FOLDER_INDEX = 5;
        
        // ファイル名検索最大文字数
        public const int FILENAME_SEARCH_MAX_LEN = 250;

        // クエリ共有メモリ名
        public const string KODAMA_QUERY_SHARED_MEMORY_NAME = "KODAMA_QUERY_SHARED_MEMORY_";

        // 検索結果共有メモリ名
        public const string KODAMA_SEARCH_RESULT_SHARED_MEMORY_NAME = "KODAMA_SEARCH_RESULT_SHARED_MEMORY_";

        // 検索MFT読み込み進捗共有メモリ格納名
        public const string KODAMA_SEARCH_MFT_PROGRESS_SHARED_MEMORY_NAME = "KODAMA_SEARCH_MFT_PROGRESS_SHARED_MEMORY";

        // 検索MFT読み込み進捗共有メモリ格納サイズ
        public const int KODAMA_SEARCH_SHARED_MEMORY_MFT_PROGRESS_SIZE = 94;

        // クエリ用共有メモリの初期サイズ
        public const int KODAMA_QUERY_SHARED_MEMORY_INIT_SIZE = 1000 * 1000;

        // 検索結果用共有メモリの初期サイズ
        public const int KODAMA_SEARCH_RESULT_SHARED_MEMORY_INIT_SIZE = 1000 * 1000;

        // 日付範囲検索の無効値
        public const uint IGNORE_SEARCH_DATE = 0;

        // ファイル属性検索の無効値
        public const ushort IGNORE_SEARCH_FILE_ATTRIBUTE = 0;

        // サイズ検索の無効値
        public const long IGNORE_SEARCH_FILE_SIZE = -1;

        // ListViewのファイル名カラム位置
        public const int LISTVIEW_COLUMN_POS_NAME = 0;

        // ローカルのみ検索の場合に入る値
        public const byte LOCAL_PC_ID = 0;

        // ネットワーク検索のPC ID開始値
        public const byte NETWORK_PC_ID_START = 1;

        #endregion
        
        #region ファジィ検索リスト定義

        // ファジィ検索で使用する文字と類似文字のリスト
        public string[][] initFuzzySearchGroupList = new string[][]
            {
                        // 数値
                        new string[] { "0", "０", "〇" },
                        new string[] { "1", "１", "一", "壱", "Ⅰ", "ⅰ", "①" },
                        new string[] { "2", "２", "二", "弐", "Ⅱ", "ⅱ", "②" },
                        new string[] { "3", "３", "三", "参", "Ⅲ", "ⅲ", "③" },
                        new string[] { "4", "４", "四", "Ⅳ", "ⅳ", "④"},
                        new string[] { "5", "５", "五", "Ⅴ", "ⅴ", "⑤" },
                        new string[] { "6", "６", "六", "Ⅵ", "ⅵ", "⑥" },
                        new string[] { "7", "７", "七", "Ⅶ", "ⅶ", "⑦" },
                        new string[] { "8", "８", "八", "Ⅷ", "ⅷ", "⑧"},
                        new string[] { "9", "９", "九", "Ⅸ", "ⅸ", "⑨" },

                        // 英語（大文字）
                        new string[] { "A", "a", "Ａ", "ａ" },
                        new string[] { "B", "b", "Ｂ", "ｂ" },
                        new string[] { "C", "c", "Ｃ", "ｃ" },
                        new string[] { "D", "d", "Ｄ", "ｄ" },
                        new string[] { "E", "e", "Ｅ", "ｅ" },
                        new string[] { "F", "f", "Ｆ", "ｆ" },
                        new string[] { "G", "g", "Ｇ", "ｇ" },
                        new string[] { "H", "h", "Ｈ", "ｈ" },
                        new string[] { "I", "i", "Ｉ", "ｉ" },
                        new string[] { "J", "j", "Ｊ", "ｊ" },
                        new string[] { "K", "k", "Ｋ", "ｋ" },
                        new string[] { "L", "l", "Ｌ", "ｌ" },
                        new string[] { "M", "m", "Ｍ", "ｍ" },
                        new string[] { "N", "n", "Ｎ", "ｎ" },
                        new string[] { "O", "o", "Ｏ", "ｏ" },
                        new string[] { "P", "p", "Ｐ", "ｐ" },
                        new string[] { "Q", "q", "Ｑ", "ｑ" },
                        new string[] { "R", "r", "Ｒ", "ｒ" },
                        new string[] { "S", "s", "Ｓ", "ｓ" },
                        new string[] { "T", "t", "Ｔ", "ｔ" },
                        new string[] { "U", "u", "Ｕ", "ｕ" },
                        new string[] { "V", "v", "Ｖ", "ｖ" },
                        new string[] { "W", "w", "Ｗ", "ｗ" },
                        new string[] { "X", "x", "Ｘ", "ｘ" },
                        new string[] { "Y", "y", "Ｙ", "ｙ" },
                        new string[] { "Z", "z", "Ｚ", "ｚ" },

                        // 五十音
                        new string[] { "あ", "ア","ｱ","ぁ","ァ" },
                        new string[] { "い", "イ","ｲ","ぃ","ィ" },
                        new string[] { "う", "ウ","ｳ","ぅ","ゥ" },
                        new string[] { "え", "エ","ｴ","ぇ","ェ" },
                        new string[] { "お", "オ" ,"ｵ","ぉ","ォ"},
                        new string[] { "か", "カ" ,"ｶ"},
                        new string[] { "き", "キ" ,"ｷ"},
                        new string[] { "く", "ク" ,"ｸ"},
                        new string[] { "け", "ケ" ,"ｹ"},
                        new string[] { "こ", "コ" ,"ｺ"},
                        new string[] { "さ", "サ" ,"ｻ"},
                        new string[] { "し", "シ" ,"ｼ"},
                        new string[] { "す", "ス" ,"ｽ"},
                        new string[] { "せ", "セ" ,"ｾ"},
                        new string[] { "そ", "ソ" ,"ｿ"},
                        new string[] { "た", "タ" ,"ﾀ"},
                        new string[] { "ち", "チ" ,"ﾁ"},
                        new string[] { "つ", "ツ" ,"ﾂ","っ","ｯ"},
                        new string[] { "て", "テ" ,"ﾃ"},
                        new string[] { "と", "ト" ,"ﾄ"},
                        new string[] { "な", "ナ" ,"ﾅ"},
                        new string[] { "に", "ニ" ,"ﾆ"},
                        new string[] { "ぬ", "ヌ" ,"ﾇ"},
                        new string[] { "ね", "ネ" ,"ﾈ"},
                        new string[] { "の", "ノ" ,"ﾉ"},
                        new string[] { "は", "ハ" ,"ﾊ"},
                        new string[] { "ひ", "ヒ" ,"ﾋ"},
                        new string[] { "ふ", "フ" ,"ﾌ"},
                        new string[] { "へ", "ヘ" ,"ﾍ"},
                        new string[] { "ほ", "ホ" ,"ﾎ"},
                        new string[] { "ま", "マ" ,"ﾏ"},
                        new string[] { "み", "ミ" ,"ﾐ"},
                        new string[] { "む", "ム" ,"ﾑ"},
                        new string[] { "め", "メ" ,"ﾒ"},
                        new string[] { "も", "モ" ,"ﾓ"},
                        new string[] { "や", "ヤ" ,"ﾔ","ゃ","ｬ"},
                        new string[] { "ゆ", "ユ" ,"ﾕ","ゅ","ｭ"},
                        new string[] { "よ", "ヨ" ,"ﾖ","ょ","ｮ"},
                        new string[] { "ら", "ラ" ,"ﾗ"},
                        new string[] { "り", "リ" ,"ﾘ"},
                        new string[] { "る", "ル" ,"ﾙ"},
                        new string[] { "れ", "レ" ,"ﾚ"},
                        new string[] { "ろ", "ロ" ,"ﾛ"},
                        new string[] { "わ", "ワ" ,"ﾜ","ゎ","ヮ"},
                        new string[] { "を", "ヲ" ,"ｦ"},
                        new string[] { "ん", "ン" ,"ﾝ"},
                        new string[] { "が", "ガ","ｶﾞ" },
                        new string[] { "ぎ", "ギ","ｷﾞ" },
                        new string[] { "ぐ", "グ","ｸﾞ" },
                        new string[] { "げ", "ゲ","ｹﾞ" },
                        new string[] { "ご", "ゴ","ｺﾞ" },
                        new string[] { "ざ", "ザ","ｻﾞ" },
                        new string[] { "じ", "ジ","ｼﾞ" },
                        new string[] { "ず", "ズ","ｽﾞ" },
                        new string[] { "ぜ", "ゼ","ｾﾞ" },
                        new string[] { "ぞ", "ゾ","ｿﾞ" },
                        new string[] { "だ", "ダ" ,"ﾀﾞ"},
                        new string[] { "ぢ", "ヂ" ,"ﾁﾞ"},
                        new string[] { "づ", "ヅ" ,"ﾂﾞ"},
                        new string[] { "で", "デ" ,"ﾃﾞ"},
                        new string[] { "ど", "ド" ,"ﾄﾞ"},
                        new string[] { "ば", "ヴァ" , "う゛ぁ","バ","ﾊﾞ","ｳﾞｧ","ワ゛","ﾜﾞ"},
                        new string[] { "び", "ビ" , "ﾋﾞ","う゛ぃ", "ヴィ","ｳﾞｨ"},
                        new string[] { "ぶ", "ブ" ,"ﾌﾞ","う゛","ヴ","ｳﾞ"},
                        new string[] { "べ", "ベ" ,"ﾍﾞ","う゛ぇ","ヴェ","ｳﾞｪ"},
                        new string[] { "ぼ", "ボ" ,"ﾎﾞ","う゛ぉ","ヴォ","ｳﾞｫ"},
                        new string[] { "ぱ", "パ","ﾊﾟ" },
                        new string[] { "ぴ", "ピ" ,"ﾋﾟ"},
                        new string[] { "ぷ", "プ" ,"ﾌﾟ"},
                        new string[] { "ぺ", "ペ" ,"ﾍﾟ"},
                        new string[] { "ぽ", "ポ" ,"ﾎﾟ"},

                        // 記号
                        new string[] {" ", "　"},
                        new string[] {"!", "！"},
                        new string[] {"\"", "”"},
                        new string[] {"#", "＃"},
                        new string[] {"$", "＄"},
                        new string[] {"%", "％"},
                        new string[] {"&", "＆"},
                        new string[] {"'", "’"},
                        new string[] {"(", "（"},
                        new string[] {")", "）"},
                        new string[] {"*", "＊","×"},
                        new string[] {"+", "＋"},
                        new string[] {",", "，","、" },
                        new string[] {"-", "－","～","ー","ｰ","~","―"},
                        new string[] {".", "．","。"},
                        new string[] {"/", "／","÷"},
                        new string[] {":", "："},
                        new string[] {";", "；"},
                        new string[] {"<", "＜"},
                        new string[] {"=", "＝"},
                        new string[] {">", "＞"},
                        new string[] {"?", "？"},
                        new string[] {"@", "＠"},
                        new string[] {"[", "［"},
                        new string[] {"]", "］"},
                        new string[] {"\\", "￥","＼"},
                        new string[] {"^", "＾"},
                        new string[] {"_", "＿"},
                        new string[] {"`", "‘"},
                        new string[] {"{", "｛"},
                        new string[] {"|", "｜"},
                        new string[] {"}", "｝"},
                        new string[] {"｢", "「"},
                        new string[] {"｣", "」"},
                        new string[] {"･", "・"},
                        new string[] {"…", "‥", "･･･","・・・"}, 
                        new string[] { "●", "○", "◎"},
                        new string[] { "▲", "△", "▽","▼","⊿"},
                        new string[] { "□", "■", "◇","◆"}
            };

        #endregion

        #region 検索用共有メモリ部IDX定義

        /// <summary>
        /// クエリ共有メモリ
        /// </summary>
        public class QUERY
        {
            /// <summary>
            /// The field widths follow from the gaps between offsets. Size is 4 bytes, window
            /// handle 8, search date and time 8, abort flag 1, PC ID 1 (matching the byte PC ID
            /// constants) and list view count 2.
            /// </summary>
            public const int MEMORY_SIZE = 0;     // メモリ使用位置
            public const int WINDOW_HANDLE = 4;     // ウィンドウハンドル
            public const int SEARCH_DATETIME = 12;     // 検索日付
            public const int ABORT = 20;     // 検索中断
            public const int PC_ID = 21;     // 検索対象のPC ID
            public const int LISTVIEW_COUNT = 22;     // ListView表示数
            public const int MAX_RESULT_COUNT = 24;     // 最大検索結果数 
            /// <summary>
            /// Each date bound is 4 bytes, matching the uint IGNORE_SEARCH_DATE. A value of 0 turns
            /// that bound off.
            /// </summary>
            public const int SEARCH_UPDATE_FROM = 28;     // 検索対象日付（変更日From）
            public const int SEARCH_UPDATE_TO = 32;     // 検索対象日付（変更日To）
            public const int SEARCH_CREATE_FROM = 36;     // 検索対象日付（作成日From）
            public const int SEARCH_CREATE_TO = 40;     // 検索対象日付（作成日To）
            /// <summary>
            /// The attribute filter is 2 bytes, matching the ushort IGNORE_SEARCH_FILE_ATTRIBUTE.
            /// </summary>
            public const int SEARCH_FILE_ATTRIBUTE = 44;     // 検索対象ファイル属性
            /// <summary>
            /// Each size bound is 8 bytes, matching the long IGNORE_SEARCH_FILE_SIZE. Because -1
            /// marks an unused bound, 0 remains a real size limit here, unlike for the dates and
            /// attributes.
            /// </summary>
            public const int SEARCH_SIZE_MIN = 46;     // 検索対象ファイルサイズ（最小）
            public const int SEARCH_SIZE_MAX = 54;     // 検索対象ファイルサイズ（最大）
            /// <summary>
            /// The unit and the file-only flag take one byte each, which brings the offset to 64.
            /// </summary>
            public const int SEARCH_SIZE_UNIT = 62;     // 検索対象ファイルサイズ（単位）
            public const int SEARCH_FILE_ONLY = 63;     // 検索対象ファイルサイズ（個人・承認フォルダのみ）
            /// <summary>
            /// The next six 4-byte fields are counts and byte lengths. They describe the
            /// variable-length data that begins at SEARCH_WORD (88), so a reader must use them to
            /// find where each part ends.
            /// </summary>
            public const int SEARCH_STRING_BYTES = 64;     // 検索文字列のバイト数
            public const int RESPONSE_ADDRESS_BYTES = 68;     // 返答先IPアドレスのバイト数
            public const int RESPONSE_PORT_NO = 72;     // 返答先ポート番号
            public const int NETWORK_COMPUTER_NAME_BYTES = 76;     // ネットワーク応答コンピュータ名のバイト数
            public const int SEARCH_FOLDER_LIST_COUNT = 80;     // 検索対象フォルダ数
            public const int SEARCH_FOLDER_LIST_BYTES = 84;     // 検索対象フォルダパスのバイト数
            public const int SEARCH_WORD = 88;     // 各データ

            // 検索対象フォルダ格納リスト
            public const int SEARCH_FOLDER_SIZE = 0;     // フォルダ格納サイズ
            /// <summary>
            /// Within the folder list, each entry is a 4-byte size followed by the path bytes.
            /// </summary>
            public const int SEARCH_FOLDER_PATH = 4;     // フォルダパス
        }

        /// <summary>
        /// 検索結果共有メモリ
        /// </summary>
        public class SEARCH_RESULT_FILENAME_LIST
        {
            /// <summary>
            /// HEADER_SIZE, TRANSFER_BLOCK_SIZE and RESULT_DETAIL_RECORD_SIZE each equal the end of
            /// the last field in their layout: 26 + 4 = 30, 18 + 4 = 22 and 19 + 4 = 23. Adding a
            /// field means updating both the offset and the size constant.
            /// </summary>
            public const int INIT_BUFFER_SIZE = 1024;
            public const int HEADER_SIZE = 30;
            public const int TRANSFER_BLOCK_SIZE = 22;
            public const int RESULT_DETAIL_RECORD_SIZE = 23;

            /// <summary>
            /// 検索結果ヘッダ
            /// </summary>
            public class HEADER
            {
                /// <summary>
                /// Field widths: size 4, save time 8, search time 8, PC ID 1, result ratio 1.
                /// </summary>
                public const int MEMORY_SIZE = 0;
                public const int REGIST_DATE = 4;      // 保存日時
                public const int SEARCH_DATETIME = 12;     // 検索日時
                public const int PC_ID = 20;     // PC ID
                public const int RESULT_RATIO = 21;     // 検索結果割合
                /// <summary>
                /// Block count and total block bytes are 4 bytes each. The header therefore ends at
                /// 30, and the first transfer block can start there.
                /// </summary>
                public const int TRANSFER_BLOCK_COUNT = 22;     // 転送ブロック数
                public const int ALL_TRANSFER_BLOCK_BYTES = 26;     // 転送データバイト数（合計）
            }

            /// <summary>
            /// 検索結果転送ブロック部
            /// </summary>
            public class TRANSFER_BLOCK
            {
                /// <summary>
                /// The unit number is 2 bytes and the four counts that follow are 4 bytes each, so
                /// the variable data starts at 22.
                /// </summary>
                public const int UNIT_NO = 0;      // 検索ユニットNO
                public const int RESULT_DETAIL_COUNT = 2;      // 検索結果詳細件数
                public const int RESULT_FILENAME_BYTES = 6;      // 検索結果ファイル名のバイト数
                public const int FOLDER_COUNT = 10;     // 格納フォルダ数
                public const int FOLDER_LIST_BYTES = 14;     // 格納フォルダパスのバイト数
                /// <summary>
                /// DATA_BYTES gives the length of the data that follows, so a reader can skip to
                /// the next block. The result details, file names and folder list inside it are
                /// described by the counts before it.
                /// </summary>
                public const int DATA_BYTES = 18;     // データ部のバイト数
                public const int DATA = 22;     // 各データ
            }

            /// <summary>
            /// 検索結果データ構造
            /// </summary>
            public class DATA
            {
                /// <summary>
                /// 検索結果詳細部
                /// </summary>
                public class RESULT_DETAIL
                {
                    /// <summary>
                    /// One detail record: drive 1 byte, parent record number 4, record number 4,
                    /// file size 4, attribute 2, update time 4, file name position 4, 23 bytes in
                    /// all. The file size here is 4 bytes, while the query's size bounds are 8.
                    /// </summary>
                    public const int DETAIL_DRIVE_ID = 0;      // ドライブID
                    public const int DETAIL_PARENT_MFT_RECORD_NO = 1;      // 親レコード番号
                    public const int DETAIL_MFT_RECORD_NO = 5;      // レコード番号
                    public const int DETAIL_FILE_SIZE = 9;      // ファイルサイズ
                    public const int DETAIL_FILE_ATTRIBUTE = 13;     // ファイル属性
                    public const int DETAIL_UPDATE_DATE = 15;     // 更新時間
                    public const int DETAIL_FILENAME_POS = 19;     // 格納ファイル名位置
                }

                /// <summary>
                /// 検索結果ファイル名部
                /// </summary>
                public class RESULT_FILENAME
                {
                    /// <summary>
                    /// Each file name entry is a 4-byte byte count followed by the name bytes.
                    /// </summary>
                    public const int BYTES = 0;      // 格納バイト数
                    public const int FILENAME = 4;      // ファイル名
                }

                /// <summary>
                /// 検索対象フォルダ格納リスト部
                /// </summary>
                public class RESULT_FOLDER_LIST
                {
                    /// <summary>
                    /// Each folder entry is drive 1 byte, record number 4, path byte count 4, then
                    /// the path starting at 9.
                    /// </summary>
                    public const int FOLDER_DRIVE_ID = 0;      // ドライブID
                    public const int FOLDER_RECORD_NO = 1;      // レコード番号
                    public const int FOLDER_PATH_BYTES = 5;      // 格納バイト数
                    public const int FOLDER_PATH = 9;      // フォルダパス
                }
            }

        }

        /// <summary>
        /// 検索用MFT読み込み進捗共有メモリ
        /// </summary>
        public class MFT_READ_PROGRESS
        {
            /// <summary>
            /// Size 4 bytes and save time 8, then one status byte at 12. The per-drive list starts
            /// at 13.
            /// </summary>
            public const int MEMORY_SIZE = 0;      // 格納データサイズ
            public const int REGIST_DATE = 4;      // 保存日時
            public const int MFT_STATUS = 12;      // 検索用クエリ送信可能なMFT読込状況
            public const int DETAIL_DRIVE_LIST = 13;      // 各ドライブ詳細（配列数はドライブ数）
        }

        /// <summary>
        /// 検索用MFT読み込み進捗リスト部
        /// </summary>
        public class MFT_READ_PROGRESS_LIST
        {
            /// <summary>
            /// Each drive entry is three single bytes: drive ID, progress and status.
            /// </summary>
            public const int DETAIL_DRIVE_ID = 0;      // ドライブID
            public const int DETAIL_PROGRESS = 1;      // 進捗率
            public const int DETAIL_STATUS = 2;      // 状態
            /// <summary>
            /// VALUE_LEN is the step between drive entries. With
            /// KODAMA_SEARCH_SHARED_MEMORY_MFT_PROGRESS_SIZE of 94, the 13-byte header leaves 81
            /// bytes, room for 27 such entries.
            /// </summary>
            public const int VALUE_LEN = 3;
        }

        #endregion
    }

    /// <summary>
    /// 検索データベースで使用するメッセージ定義クラス
    /// </summary>
    public class clsSearchDatabaseMessage
    {
        // コンストラクタ
        public clsSearchDatabaseMessage() { }

        //cppのKodamaCommandMessageにて定義されている文字列を左記のように呼び出し
        public static uint KODAMA_COMMAND_MESSAGE = clsWinAPI.RegisterWindowMessage("Kodama_Search_Command");

        /// <summary>
        /// cppに送信するコマンド格納用
        /// ※ 独自ウィンドウメッセージに定義
        /// </summary>
        public enum IDM_KODAMA_COMMAND : int
        {
            /// <summary>
            /// ウィンドウ表示要求
            /// </summary>
            OPEN_SEARCH_WINDOW = 1,

            /// <summary>
            /// 検索サーバ強制終了要求
            /// </summary>
            SHUTDOWN_TALSARIA = 99
        }
    }

    /// <summary>
    /// ソケット通信の受信データ解析クラス
    /// </summary>
    public class clsSocketAnalyze
    {
        /// <summary>
        /// 受信データの受信完了判定処理
        /// </summary>
        /// <param name="byteRecvData">受信したデータ</param>
        /// <param name="nRecvDataSize">受信したデータサイズ</param>
        /// <returns>受信データ完了可能な場合True、否の場合False</returns>
        public static bool IsRecvDataComplete(byte[] byteRecvData, int nRecvDataSize)
        {
            // Checks whether a full frame has arrived. First the buffer must hold the claimed
            // size, then a delimiter must sit at 0, then a second delimiter must sit right after
            // the payload whose length is stored at offset 8. Every failure path returns false, so
            // callers can keep receiving and call this again.
            try
            {
                // 引数の受信データサイズよりも実際の受信データバッファサイズが小さいので受信未完了
                if (byteRecvData.Length < nRecvDataSize)
                {
                    // A buffer shorter than the claimed size would make the later index checks
                    // read past its end.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信完了判定 : 受信未完了(受信データバッファサイズ不足)");
                    return false;
                }

                // ヘッダ切り出し
                if (nRecvDataSize < 24)
                {
                    // 24 is the smallest complete frame: a 16-byte header plus an 8-byte closing
                    // delimiter around an empty payload.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信完了判定 : 受信未完了(受信データ固定値サイズ不足)");
                    return false;
                }

                // 受信データの先頭がデリミタか比較
                if (IsDelimiter(byteRecvData, nRecvDataSize, 0) == false)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信完了判定 : 受信未完了(ヘッダデリミタ不正)");
                    return false;
                }

                // 受信データサイズが完了するかどうか比較
                int nSendDataSize = clsByteControl.ByteToInt(byteRecvData, 8);
                // The payload starts at 16, so the closing delimiter follows it. For example, a
                // stored length of 100 gives nPos 116, which requires nRecvDataSize of at least
                // 124. Bytes received after that closing delimiter are not checked.
                int nPos = 16 + nSendDataSize;
                // A negative or very large stored length makes nPos negative, either directly or
                // through int wraparound. The index checks inside IsDelimiter then fail or throw
                // and are caught, so the frame reads as incomplete either way.
                if (IsDelimiter(byteRecvData, nRecvDataSize, nPos) == false)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信完了判定 : 受信未完了(末端デリミタ不正)");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception lands here and is treated as incomplete data. A null buffer, for
                // example, throws at the first Length access.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex + Environment.NewLine + stackTrace);
                return false;
            }
        }

        /// <summary>
        /// 受信データからサーバの状態をチェック
        /// </summary>
        /// <param name="byteRecvData">受信したデータ</param>
        /// <param name="nRecvDataSize">受信したデータサイズ</param>
        /// <returns>サーバの状態</returns>
        public static byte GetServerStatus(byte[] byteRecvData, int nRecvDataSize)
        {
            // Reads the one-byte server status from a status reply. 255 is the failure value for a
            // bad header, a wrong reply type or an exception, so a reply whose status byte really
            // is 255 looks the same as a failure.
            try
            {
                // 受信データの先頭がデリミタか比較
                if (IsDelimiter(byteRecvData, nRecvDataSize, 0) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "応答電文不正");
                    return 255;
                }

                // 0x11 is the reply type the log message names. Only the leading delimiter was
                // checked, so a buffer too short for offset 12 or 16 throws here and is caught,
                // which gives 255.
                if (byteRecvData[12] != 0x11)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "応答電文種類不正(0x11：サーバ状態問い合わせ応答以外) : 0x" + byteRecvData[12].ToString("X"));
                    return 255;
                }
                // The status is the first payload byte, right after the 16-byte header.
                return byteRecvData[16];
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex + Environment.NewLine + stackTrace);
                return 255;                
            }
        }


        /// <summary>
        /// 受信データからデータサイズを取得
        /// </summary>
        /// <param name="byteRecvData">受信したデータ</param>
        /// <param name="nRecvDataSize">受信したデータサイズ</param>
        /// <returns>データサイズ</returns>
        public static int GetDataSize(byte[] byteRecvData, int nRecvDataSize)
        {
            try
            {
                // 12 = offset 8 plus a 4-byte int, the least needed to read the length. Shorter
                // input gives -1 without touching the buffer.
                if (nRecvDataSize < 12)
                {
                    return -1;
                }

                // Returns the payload length only. The full frame is 16 + this value + the
                // delimiter length. No delimiter is checked here, so the value is trusted as it
                // stands.
                return clsByteControl.ByteToInt(byteRecvData, 8);
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex + Environment.NewLine + stackTrace);
                return -1;
            }
        }

        /// <summary>
        /// デリミタ判定処理
        /// </summary>
        /// <param name="byteData">受信したデータ</param>
        /// <param name="nDataSize">受信したデータサイズ</param>
        /// <param name="nDelimiterPos">デリミタ位置</param>
        /// <returns>デリミタの場合True、否の場合False</returns>
        public static bool IsDelimiter(byte[] byteData, int nDataSize, int nDelimiterPos)
        {
            // Reports whether the delimiter bytes sit at nDelimiterPos. nDataSize, not the buffer
            // length, decides how far the bytes count as received.
            try
            {
                // 受信バッファサイズよりも受信データサイズが小さい場合は受信未完了
                if (byteData.Length < nDataSize)
                {
                    return false;
                }

                // The whole delimiter must fit inside the received bytes. For example, position 0
                // with an 8-byte delimiter needs nDataSize of at least 8.
                if (nDataSize < nDelimiterPos + clsSocketValueConst.DELIMITER_VALUE.Length)
                {
                    return false;
                }

                // Exactly eight bytes are compared, one by one, and the first mismatch returns
                // false.
                if (byteData[nDelimiterPos] != clsSocketValueConst.DELIMITER_VALUE[0])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 1] != clsSocketValueConst.DELIMITER_VALUE[1])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 2] != clsSocketValueConst.DELIMITER_VALUE[2])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 3] != clsSocketValueConst.DELIMITER_VALUE[3])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 4] != clsSocketValueConst.DELIMITER_VALUE[4])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 5] != clsSocketValueConst.DELIMITER_VALUE[5])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 6] != clsSocketValueConst.DELIMITER_VALUE[6])
                {
                    return false;
                }
                if (byteData[nDelimiterPos + 7] != clsSocketValueConst.DELIMITER_VALUE[7])
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // An out-of-range index, such as a negative position, or a null array ends here
                // and reads as no delimiter.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex + Environment.NewLine + stackTrace);
                return false;
            }
        }
    }
}
