/*
 * Holds the criteria that drive a file search, and the fixed names, sizes and byte offsets that
 * describe the shared memory areas used to pass MFT records and MFT update information between
 * processes. The offset enums are laid out so that each field's position equals the previous
 * position plus the previous field's byte count. Code that reads or writes shared memory must
 * therefore use the matching _POS and _BYTES pair. Record-area names are reached through
 * GetMftRecordSharedMemoryName, which turns a one-byte identifier into one of two names.
 */
using System;
using static System.Console;
using common;
using System.Diagnostics;
using TorriLia;

namespace TorriLia
{
    /// <summary>
    /// Search criteria carried as one object. Each date or size value matters only when its paired
    /// flag is set, because the value fields have no initializer and stay at DateTime.MinValue or 0
    /// until assigned.
    /// </summary>
    public class clsSearchQueryValue
    {
        public string sSearchFolder = "";           // 検索フォルダ
        public Boolean bSearchTypeFolder = true;    // 検索対象種類
        public Boolean bSearchTypeFile = true;      // 検索対象種類

        public Boolean bSearchQuery = false;

        public Boolean bUpdateYmdFromFlag = false;
        public Boolean bUpdateTimeFromFlag = false;
        public DateTime dtUpdateTimeFrom;
        public Boolean bUpdateYmdToFlag = false;
        public Boolean bUpdateTimeToFlag = false;
        public DateTime dtUpdateTimeTo;
        public Boolean bCreateYmdFromFlag = false;
        public Boolean bCreateTimeFromFlag = false;
        public DateTime dtCreateTimeFrom;
        public Boolean bCreateYmdToFlag = false;
        public Boolean bCreateTimeToFlag = false;
        public DateTime dtCreateTimeTo;
        /// <summary>
        /// Size limits are Int64, so bounds above int's 2,147,483,647 bytes can be expressed.
        /// </summary>
        public Boolean bFileSizeMinFlag = false;
        public Int64 nFileSizeMin;
        public Boolean bFileSizeMaxFlag = false;
        public Int64 nFileSizeMax;
        public Boolean bFileAttrReadOnly = false;
        public Boolean bFileAttrHidden = false;
        public Boolean bFileAttrSystem = false;
        public Boolean bCreateTimeOr = true;
    }

    // 共有メモリ定数
    public class clsSharedMemoryConst
    {
        // 共有メモリ名 - MFTレコード返却用（既定の番号）
        public const string GET_MFT_RECORD_MEMORY_NAME_ = @"Global\GET_MFT_RECORD_MEMORY_NAME_";

        // 共有メモリ名
        private const string GET_MFT_RECORD_MEMORY_NAME_1 = @"Global\GET_MFT_RECORD_MEMORY_NAME_1";    // 共有メモリ名１
        private const string GET_MFT_RECORD_MEMORY_NAME_2 = @"Global\GET_MFT_RECORD_MEMORY_NAME_2";    // 共有メモリ名２

        // 共有メモリ識別番号
        public const byte GET_MFT_RECORD_MEMORY_NO_1 = 0;   // 共有メモリ識別番号１
        /// <summary>
        /// Identifiers 0 and 1 fit the one-byte SHARD_MEMORY_NO field of a GET_MFT_RECORD request.
        /// The two names they stand for are private, so callers reach them only through
        /// GetMftRecordSharedMemoryName.
        /// </summary>
        public const byte GET_MFT_RECORD_MEMORY_NO_2 = 1;   // 共有メモリ識別番号２

        /// <summary>
        /// Maximum number of MFT records for the record area; this is a count, not a byte size.
        /// </summary>
        public const int GET_MFT_RECORD_MAX_COUNT = 80000;
        public const int GET_DEVICE_IO_CONTROL_MAX_COUNT = 10000;

        // 共有メモリ名 - MFT更新情報取得用
        public const string GET_MFT_UPDATE_INFO_MEMORY_NAME = @"Global\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME";
        /// <summary>
        /// The Global\ prefix puts the object in the Windows global namespace, so a process in
        /// another session can open it by this name. The size here is in bytes, while the next
        /// constant is a record count.
        /// </summary>
        public const int GET_MFT_UPDATE_INFO_MEMORY_BYTES = 10000000;     // MFT更新情報データメモリサイズ
        public const int GET_MFT_UPDATE_INFO_MAX_COUNT = 100000000;     // MFT更新情報最大件数

        // MFTレコード返却情報共有メモリ構成（SHARED_MEMORY_MFT_RECORD_DATA）
        public enum SHARED_MEMORY_MFT_RECORD_DATA_BYTES
        {
            DATA_BYTES = 4,                 // メッセージ長
            MESSAGE_SEQ_NO = 8,             // メッセージシーケンス番号
            PROGRESS = 1,                   // 処理済み確認ﾌﾗｸﾞ
            ERROR_FLAG = 1,                 // MFTレコード変換ｴﾗｰﾌﾗｸﾞ
            UPDATE_SEQ_CONV_FLAG = 1,       // 更新シーケンス番号を変換するかどうかのﾌﾗｸﾞ
            SHARED_MEMORY_WAIT_COUNT = 1,   // 共有メモリ待機回数
            MFT_RECORD_COUNT = 4            // MFTレコード数
        }

        // MFTレコード返却情報共有メモリ構成（SHARED_MEMORY_MFT_RECORD_DATA）
        public enum SHARED_MEMORY_MFT_RECORD_DATA_POS
        {
            DATA_BYTES = 0,                 // メッセージ長
            MESSAGE_SEQ_NO = 4,             // メッセージシーケンス番号
            PROGRESS = 12,                  // 処理済み確認ﾌﾗｸﾞ
            ERROR_FLAG = 13,                // MFTレコード変換ｴﾗｰﾌﾗｸﾞ
            UPDATE_SEQ_CONV_FLAG = 14,      // 更新シーケンス番号を変換するかどうかのﾌﾗｸﾞ
            SHARED_MEMORY_WAIT_COUNT = 15,  // 共有メモリ待機回数
            MFT_RECORD_COUNT = 16,          // MFTレコード数
            /// <summary>
            /// Record data begins right after a 20-byte header: 0+4 = 4, 4+8 = 12, then four
            /// one-byte flags at 12 to 15, then 16+4 = 20.
            /// </summary>
            MFT_RECORD_DATA = 20,           // MFTレコードデータ
        }

        // MFT更新情報共有メモリ構成（STRUCT_MFT_UPDATE_BUF_INFO）
        public enum SHARED_MEMORY_MFT_UPDATE_DATA_BYTES
        {
            DATA_BYTES = 4,                 // メッセージ長
            MESSAGE_SEQ_NO = 8,             // メッセージシーケンス番号
            MFT_UPDATE_COUNT = 4,           // MFT更新件数
        }

        // MFT更新情報共有メモリ構成（STRUCT_MFT_UPDATE_BUF_INFO）
        public enum SHARED_MEMORY_MFT_UPDATE_DATA_POS
        {
            DATA_BYTES = 0,                 // メッセージ長
            MESSAGE_SEQ_NO = 4,             // メッセージシーケンス番号
            MFT_UPDATE_COUNT = 12,          // MFT更新件数
            /// <summary>
            /// The update header is 4+8+4 = 16 bytes, so the first update record starts at offset
            /// 16.
            /// </summary>
            MFT_UPDATE_DATA_RECORD = 16,    // MFT更新データレコード
        }

        // MFT更新情報共有メモリ構成（STRUCT_MFT_UPDATE_BUF_INFO）
        public enum SHARED_MEMORY_MFT_UPDATE_DATA_RECORD_BYTES
        {
            MFT_RECORD_NO = 4,              // MFTファイル番号
            REASON = 4,                     // MFT更新種類
            MFT_JOURNAL_DATA_BYTES = 4,     // MFTジャーナルデータバイト
        }

        // MFT更新情報共有メモリ構成（STRUCT_MFT_UPDATE_BUF_INFO）
        public enum SHARED_MEMORY_MFT_UPDATE_DATA_RECORD_POS
        {
            MFT_RECORD_NO = 0,              // MFTファイル番号
            REASON = 4,                     // MFT更新種類
            MFT_JOURNAL_DATA_BYTES = 8,     // MFTジャーナルデータバイト
            /// <summary>
            /// Each update record has a fixed 12-byte head (record number, reason, journal length).
            /// Journal data starts at offset 12 of the record, with its length held in
            /// MFT_JOURNAL_DATA_BYTES.
            /// </summary>
            MFT_JOURNAL_DATA = 12           // MFTジャーナルデータ
        }

        // MFTレコード返却要求結果種類
        public enum GET_MFT_RECORD_ERROR_FLAG :byte
        {
            /// <summary>
            /// Byte-backed so the value can be stored directly in the one-byte ERROR_FLAG slot at
            /// offset 13. The conversion flag below goes in the same way at offset 14.
            /// </summary>
            SUCCESS = 0x00,
            ERROR = 0x01
        }
        // MFTレコード返却要求更新シーケンス番号変換種類
        public enum GET_MFT_RECORD_UPDATE_SEQ_CONV_FLAG : byte
        {
            NO = 0x00,
            YES = 0x01
        }

        // MFTレコード返却情報共有メモリ名取得
        public static string GetMftRecordSharedMemoryName(byte nSharedMemoryNameNo)
        {
            // Identifiers other than 0 and 1 produce an empty string instead of an exception, so a
            // caller must test the result before opening shared memory. For example, identifier 1
            // yields the second name and identifier 2 yields "".
            try
            {
                if (nSharedMemoryNameNo == GET_MFT_RECORD_MEMORY_NO_1)
                {
                    return GET_MFT_RECORD_MEMORY_NAME_1;
                }
                else if (nSharedMemoryNameNo == GET_MFT_RECORD_MEMORY_NO_2)
                {
                    return GET_MFT_RECORD_MEMORY_NAME_2;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());

                return "";
            }
        }
    }

    /// <summary>
    /// Wildcard characters are kept as strings so they can be concatenated or searched for directly
    /// in pattern text.
    /// </summary>
    public class WILD_CARD_CHAR
    {
        // ワイルドカード文字
        public const string MULTI = "*";       // 複数対応
        public const string SINGLE = "?";      // 単一対応
    }

    public class clsCryptPassword
    {
        // 暗号・復号キー
        public const string CRYPT_PASSWORD = "YOUR_CRYPT_PASSWORD";
    }
}
