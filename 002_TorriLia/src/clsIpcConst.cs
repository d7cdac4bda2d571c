/*
 * Defines the message types and byte layouts of the IPC protocol between the search client and its
 * service processes. A common header layout carries type, length, sequence number and sender
 * channel name. Each message body has a pair of enums: _BYTES gives field widths and _POS gives
 * offsets, where each offset is the previous offset plus the previous width. The *_BUF_BYTES and
 * *_MESSAGE_BYTES constants are the totals of those layouts, so resizing or adding a field means
 * updating the width, every later offset and the total together. Channel names and the message URI
 * segment identify the endpoints that clsIpcSend connects to.
 */
namespace TorriLia
{
    public class clsIpcConst
    {
        /// <summary>
        /// Byte-backed so a type fits the one-byte MESSAGE_TYPE header field. Each GET_ or CHECK_
        /// code is followed by its response code, one higher (0x11 → 0x12, 0x31 → 0x32, 0x61 →
        /// 0x62).
        /// </summary>
        public enum MESSAGE_TYPE:byte
        {
            GET_DRIVE_MFT_DATA = 0x61,
            RESPONSE_DRIVE_MFT_DATA = 0x62,
            //----------------------
            GET_NTFS_DRIVE_INFO = 0x01,         // NTFSドライブ情報取得
            RESPONSE_NTFS_DRIVE_INFO = 0x02,    // NTFSドライブ情報返却
            GET_MFT_RECORD = 0x11,              // MFTレコード取得
            RESPONSE_MFT_RECORD = 0x12,         // MFTレコード返却
            GET_MFT_UPDATE = 0x21,              // ドライブ監視情報取得
            RESPONSE_MFT_UPDATE = 0x22,         // ドライブ監視情報返却
            //----------------------
            CHECK_HEART_BEAT = 0x31,            // サーバ稼働確認
            RESPONSE_HEART_BEAT = 0x32,         // サーバ稼働確認返却
            //----------------------
            GET_SERVER_VERSION = 0x35,          // サーババージョン取得
            RESPONSE_SERVER_VERSION = 0x36,     // サーババージョン取得返却
            //----------------------
            ERROR_RESPONSE = 0x51,              // エラー返却
            //----------------------
            SERVICE_CANCEL = 0x91,              // サービス停止指示
            //----------------------
            UNKNOWN = 0xFF
        };

        public enum ERROR_RESPONSE_BYTES
        {
            ERROR_MESSAGE_BYTES = 4        // エラーメッセージバイト数
        }

        // エラーレスポンス情報（ERROR_RESPONSE）
        public enum ERROR_RESPONSE_POS
        {
            /// <summary>
            /// The error text starts at offset 4, with its byte count in the first four bytes, so
            /// the whole error body is 4 plus that count.
            /// </summary>
            ERROR_MESSAGE_BYTES = 0,       // エラーメッセージバイト数
            ERROR_MESSAGE = 4              // エラーメッセージ
        };

        public enum GET_DRIVE_MFT_DATA_BYTES
        {
            SERVICE_MODULE_VERSION = 12,           // 使用済みバージョン値
            SHARD_MEMORY_COUNT = 1,
            GET_DRIVE_ID = 1,
        }

        // ドライブMFTデータ取得（GET_DRIVE_MFT_DATA）
        public enum GET_DRIVE_MFT_DATA_POS
        {
            SERVICE_MODULE_VERSION = 0,           // 使用済みバージョン値
            SHARD_MEMORY_COUNT = 12,
            GET_DRIVE_ID = 13,
        }

        /// <summary>
        /// 14 = 12 (version) + 1 + 1, matching GET_DRIVE_MFT_DATA_POS: GET_DRIVE_ID at offset 13 is
        /// the last byte of a buffer this size.
        /// </summary>
        public const int GET_DRIVE_MFT_DATA_BUF_BYTES = 14;

        public enum RESPONSE_DRIVE_MFT_DATA_BYTES
        {
            SERVICE_MODULE_VERSION_RESULT = 1,               // サービスバージョン確認結果
            GET_MFT_DATA_RESULT = 1,               // MFTデータ作成結果
            GET_DRIVE_ID = 1,                      // ドライブレター
            MFT_RECORD_COUNT = 4,                  // MFTレコード数
            MFT_SECTOR_BYTES = 4,                  // MFTレコード１件のサイズ
            LAST_USN = 8,                          // 最終USN番号
            USN_JOURNAL_ID = 8,                    // USNジャーナルID
        }

        // ドライブMFTデータ返却（RESPONSE_DRIVE_MFT_DATA）
        public enum RESPONSE_DRIVE_MFT_DATA_POS
        {
            SERVICE_MODULE_VERSION_RESULT = 0,               // サービスバージョン確認結果
            GET_MFT_DATA_RESULT = 1,               // MFTデータ作成結果
            GET_DRIVE_ID = 2,                      // ドライブレター
            MFT_RECORD_COUNT = 3,                  // MFTレコード数
            MFT_SECTOR_BYTES = 7,                  // MFTレコード１件のサイズ
            LAST_USN = 11,                         // 最終USN番号
            USN_JOURNAL_ID = 19,                   // USNジャーナルID
        }

        // データ取得状態
        public enum RESPONSE_DRIVE_MFT_DATA_RESULT_TYPE : byte
        {
            /// <summary>
            /// OK and NG fit the one-byte result fields at offsets 0 and 1 of
            /// RESPONSE_DRIVE_MFT_DATA.
            /// </summary>
            OK = 0x00,
            NG = 0x01
        }

        /// <summary>
        /// 27 = 19 (USN_JOURNAL_ID offset) + 8. Three one-byte fields at 0 to 2 are followed by
        /// fields of 4, 4, 8 and 8 bytes.
        /// </summary>
        public const int RESPONSE_DRIVE_MFT_DATA_BUF_BYTES = 27;

        public enum IPC_COMMON_HEADER_BYTES
        {
            MESSAGE_TYPE = 1,                // メッセージ種類
            MESSAGE_BYTES = 4,               // メッセージ長
            MESSAGE_SEQ_NO = 8,              // メッセージシーケンス番号
            SENDER_IPC_CHANNEL_BYTES = 1     // 送信元IPCチャネル文字数
        }

        // IPC通信ヘッダー情報
        public enum IPC_COMMON_HEADER_POS
        {
            MESSAGE_TYPE = 0,                // メッセージ種類
            MESSAGE_BYTES = 1,               // メッセージ長
            MESSAGE_SEQ_NO = 5,              // メッセージシーケンス番号
            SENDER_IPC_CHANNEL_BYTES = 13,   // 送信元IPCチャネル文字数
            /// <summary>
            /// Header fields total 1+4+8+1 = 14 bytes, so the sender channel name starts at 14. Its
            /// one-byte count limits it to 255.
            /// </summary>
            SENDER_IPC_CHANNEL = 14          // 送信元IPCチャネル
        };

        /// <summary>
        /// The header buffer is a fixed 256 bytes; with the name starting at 14, at most 242 bytes
        /// of channel name fit inside it.
        /// </summary>
        public const int IPC_COMMON_HEADER_BUF_BYTES = 256;

        public enum GET_MFT_RECORD_BYTES
        {
            DRIVE_LETTER = 2,              // ドライブレター（A-Z）
            MFT_RECORD_STORE_POS = 8,      // MFTレコード格納位置
            MFT_RECORD_STORE_COUNT = 4,    // MFTレコード格納数
            SHARD_MEMORY_NO = 1            // 共有メモリ識別番号
        }

        // MFTレコード取得要求情報（GET_MFT_RECORD）
        public enum GET_MFT_RECORD_POS
        {
            DRIVE_LETTER = 0,              // ドライブレター（A-Z）
            MFT_RECORD_STORE_POS = 2,      // MFTレコード格納位置
            MFT_RECORD_STORE_COUNT = 10,   // MFTレコード格納数
            SHARD_MEMORY_NO = 14           // 共有メモリ識別番号
        }

        /// <summary>
        /// 15 = 14 (SHARD_MEMORY_NO offset) + 1. The request carries a 2-byte drive letter, an
        /// 8-byte start position and a 4-byte count. It also carries the shared memory identifier
        /// that clsSharedMemoryConst.GetMftRecordSharedMemoryName maps to a name.
        /// </summary>
        public const int GET_MFT_RECORD_MESSAGE_BYTES = 15;

        // MFTレコード返却情報（RESPONSE_MFT_RECORD）
        public enum RESPONSE_MFT_RECORD_BYTES
        {
            MFT_RECORD_DATA_BYTES = 4      // MFTレコードデータサイズ
        }

        // MFTレコード返却情報（RESPONSE_MFT_RECORD）
        public enum RESPONSE_MFT_RECORD_POS
        {
            /// <summary>
            /// The response body holds only the 4-byte data size at offset 0.
            /// </summary>
            MFT_RECORD_DATA_BYTES = 0,      // MFTレコードデータサイズ
        };

        // MFT更新監視情報取得要求（GET_MFT_UPDATE）
        public enum GET_MFT_UPDATE_BYTES
        {
            DRIVE_LETTER = 2,              // ドライブレター（A-Z）
            LAST_USN = 8,                  // 最終USN番号
            USN_JOURNAL_ID = 8,            // USNジャーナルID
        }

        // MFT更新監視情報取得要求（GET_MFT_UPDATE）
        public enum GET_MFT_UPDATE_POS
        {
            /// <summary>
            /// The request body is 2+8+8 = 18 bytes; no total constant is defined for it.
            /// </summary>
            DRIVE_LETTER = 0,              // ドライブレター（A-Z）
            LAST_USN = 2,                  // 最終USN番号
            USN_JOURNAL_ID = 10,           // USNジャーナルID
        };

        public enum RESPONSE_MFT_UPDATE_BYTES
        {
            DRIVE_LETTER = 2,              // ドライブレター（A-Z）
            RESULT_CODE = 1,               // エラーコード
            LAST_USN = 8,                  // 最終USN番号
            USN_JOURNAL_ID = 8,            // USNジャーナルID
            MFT_UPDATE_RECORD_COUNT = 4,   // MFT更新レコード数
            MFT_UPDATE_DATA_BYTES = 4,     // MFT更新データサイズ
            TEMPORARY_PATH_BYTES = 4       // 一時ファイルパスバイト数
        }

        // MFT更新監視情報返却（RESPONSE_MFT_UPDATE
        public enum RESPONSE_MFT_UPDATE_POS
        {
            DRIVE_LETTER = 0,              // ドライブレター（A-Z）
            RESULT_CODE = 2,               // エラーコード
            LAST_USN = 3,                  // 最終USN番号
            USN_JOURNAL_ID = 11,           // USNジャーナルID
            MFT_UPDATE_RECORD_COUNT = 19,  // MFT更新レコード数
            MFT_UPDATE_DATA_BYTES = 23,    // MFT更新データサイズ
            TEMPORARY_PATH_BYTES = 27,     // 一時ファイルパスバイト数
            /// <summary>
            /// Offsets accumulate 2+1+8+8+4+4+4 from zero, giving 31 for the start of the
            /// variable-length path, whose byte count sits at offset 27.
            /// </summary>
            TEMPORARY_PATH = 31            // 一時ファイルパス
        };

        // NTFSドライブ情報取得要求（GET_NTFS_DRIVE_INFO）
        public enum GET_NTFS_DRIVE_INFO_DATA_BYTES
        {
            DRIVE_LETTER = 2,              // ドライブレター（A-Z）
        }

        // NTFSドライブ情報取得要求（GET_NTFS_DRIVE_INFO）
        public enum GET_NTFS_DRIVE_INFO_DATA_POS
        {
            DRIVE_LETTER = 0,              // ドライブレター（A-Z）
        };

        /// <summary>
        /// The request body is only the 2-byte drive letter at offset 0.
        /// </summary>
        public const int GET_NTFS_DRIVE_INFO_BYTES = 2;

        // NTFSドライブ情報返却（RESPONSE_NTFS_DRIVE_INFO）
        public enum RESPONSE_NTFS_DRIVE_INFO_DATA_BYTES
        {
            DRIVE_LETTER = 2,              // ドライブレター（A-Z）
            MFT_RECORD_COUNT = 4,          // MFTレコード数
            MFT_SECTOR_BYTES = 4,          // MFTレコードサイズ
            LAST_USN = 8,                  // 最新USN番号
            USN_JOURNAL_ID = 8,            // USNジャーナルID
            MFT_RECORD_POS_LIST_COUNT = 4  // MFTレコード位置情報リストサイズ
        }

        // NTFSドライブ情報返却（RESPONSE_NTFS_DRIVE_INFO）
        public enum RESPONSE_NTFS_DRIVE_INFO_DATA_POS
        {
            DRIVE_LETTER = 0,              // ドライブレター（A-Z）
            MFT_RECORD_COUNT = 2,          // MFTレコード数
            MFT_SECTOR_BYTES = 6,          // MFTレコードサイズ
            LAST_USN = 10,                 // 最新USN番号
            USN_JOURNAL_ID = 18,           // USNジャーナルID
            MFT_RECORD_POS_LIST_COUNT = 26,// MFTレコード位置情報リストサイズ
            /// <summary>
            /// The fixed part is 30 bytes; the position list starts at offset 30, with its size
            /// given by the 4-byte field at offset 26.
            /// </summary>
            MFT_RECORD_POS_LIST = 30       // MFTレコード位置情報リスト
        };

        public enum RESPONSE_NTFS_DRIVE_INFO_DATA_LIST_BYTES
        {
            MFT_RECORD_POS = 8,            // MFTレコード位置
            MFT_RECORD_POS_COUNT = 4       // MFTレコード位置情報リスト
        };

        /// <summary>
        /// Each list entry is 8+4 = 12 bytes, so entry i starts at 30 + 12 × i. For example, the
        /// third entry (i = 2) starts at 54 and its count field at 62.
        /// </summary>
        public const int RESPONSE_NTFS_DRIVE_INFO_DATA_LIST_VALUE_BYTES = 12;

        // NTFSドライブ情報返却（RESPONSE_NTFS_DRIVE_INFO）
        public enum RESPONSE_NTFS_DRIVE_INFO_DATA_LIST_POS
        {
            MFT_RECORD_POS = 0,            // MFTレコード位置
            MFT_RECORD_POS_COUNT = 8,      // MFTレコード位置情報リスト
        };

        // サーバ稼働確認返却（RESPONSE_HEART_BEAT）
        public enum RESPONSE_HEART_BEAT_POS
        {
            SERVICE_MODULE_VERSION = 0     // 使用済みバージョン値
        };

        // サーババージョン取得返却（RESPONSE_SERVER_VERSION_POS）
        public enum RESPONSE_SERVER_VERSION_POS
        {
            SERVER_VERSION = 0             // 使用済みバージョン値
        };

        // MFT更新監視情報取得結果コード
        public enum MFT_UPDATE_RESULT_CODE : byte
        {
            /// <summary>
            /// Byte-backed to fit the one-byte RESULT_CODE at offset 2 of RESPONSE_MFT_UPDATE.
            /// </summary>
            SUCCESS = 0x00,
            ERROR = 0x01
        }

        public const string TALSARIA_IPC_CHANNEL = "TalsaRiaIpcChannel";
        public const string DORVIRA_IPC_CHANNEL = "DorviRaIpcChannel";
        public const string GALVIRO_SEARCH_CLIENT_IPC_CHANNEL = "GalviroSearchClientIpcChannel";

        /// <summary>
        /// Equals the /message segment written literally in clsIpcSend's URI; the two must match
        /// for the remote object to be found.
        /// </summary>
        public const string GALVIRO_SEARCH_IPC_MESSAGE = "message";

        /// <summary>
        /// Size of one MFT record in bytes; 80,000 records at this size come to 81,920,000 bytes.
        /// </summary>
        public const int MFT_RECORD_SIZE = 1024;

        /// <summary>
        /// Same value as clsSharedMemoryConst.GET_MFT_RECORD_MAX_COUNT, but the two are separate
        /// constants and stay equal only if changed together.
        /// </summary>
        public const int GET_MFT_RECORD_MAX_COUNT = 80000;

    }
}
