/*
 * Builds and parses search-result messages in a fixed binary layout. A 32-byte header area holds
 * the type at offset 0, the total length at 1, an 8-byte sequence number at 5 and a completion
 * flag at 13. Four sections follow in a fixed order: drive IDs, folder paths, folder information,
 * file information. Each section opens with a 9-byte header of type, length and count; the length
 * covers that header plus its records, so a reader can step over a section by its length.
 * WriteSearchResultBuf fills a caller-owned, growable buffer and writes the message header last,
 * once lengths are known. AnalyzeSearchResultBuf reads the sections back in that order, skipping
 * drives.
 */
using System;
using System.Collections.Generic;
using System.Text;
using common;

namespace TalsaRia
{
    // データ形式クラス
    public class clsDataFormat
    {
        // フライグ種類
        private enum DETAIL_FLAG : byte
        {
            /// <summary>
            /// Value of the detail flag byte in folder and file records. NONE marks a short record
            /// carrying only the drive ID and MFT record numbers (plus the multi-name index for
            /// files). Both writer and reader then skip the attribute, times, size and name.
            /// </summary>
            NONE = 0,                   // フラグなし
            DETAIL = 1,                 // 詳細検索
        }

        // メッセージ種類
        private enum MESSAGE_TYPE : byte
        {
            /// <summary>
            /// Value of the byte at header offset 0. The writer stores SEARCH_RESULT there; the
            /// reader loads this byte without comparing it to anything.
            /// </summary>
            SEARCH_QUERY = 1,           // 検索要求
            SEARCH_RESULT = 2,                  // 検索結果
        }

        // 検索状態フラグ
        private enum SEARCH_COMPLATE_FLAG : byte
        {
            /// <summary>
            /// Value of the completion byte at header offset 13. The reader treats only 1 as
            /// complete, so any other byte value reads back as still searching.
            /// </summary>
            CONTINUE = 0,               // 検索実行中
            COMPLATE = 1,               // 検索完了
        }

        // ▼▼▼ 検索要求（メッセージバイナリ構造）▼▼▼

        // 検索要求データポジション
        private enum SEARCH_QUERY_DATA_POS : int
        {
            /// <summary>
            /// Query data begins at absolute offset 32, the same start that result messages use for
            /// their first section.
            /// </summary>
            DATA = 32,                  // 検索クエリ
        }

        // 検索要求ヘッダバイト数
        private enum SEARCH_QUERY_HEADER_BYTES : int
        {
            /// <summary>
            /// Widths of the query header fields. Each position in SEARCH_QUERY_HEADER_POS is the
            /// running sum of the widths before it: 0, 0+1=1, 1+4=5, ending at 5+8=13.
            /// </summary>
            MESSAGE_TYPE = 1,           // メッセージ種類
            MESSAGE_BYTES = 4,          // メッセージバイト数
            MESSAGE_SEQ_NO = 8,         // メッセージ通番
        }

        // 検索要求ヘッダポジション
        private enum SEARCH_QUERY_HEADER_POS : int
        {
            MESSAGE_TYPE = 0,           // メッセージ種類
            MESSAGE_BYTES = 1,          // メッセージバイト数
            MESSAGE_SEQ_NO = 5,         // メッセージ通番
        }

        // 検索要求クエリポジション
        private enum SEARCH_QUERY_QUERY_POS : int
        {
            QUERY_STRING = 0,           // 検索文字列
        }

        // ▼▼▼ 検索結果（メッセージバイナリ構造）▼▼▼

        // 検索結果データポジション
        private enum SEARCH_RESULT_DATA_POS : int
        {
            /// <summary>
            /// First byte of the drive ID section. The header fields end at offset 13 and the
            /// writer starts every message body here, so a valid message is never shorter than 32
            /// bytes.
            /// </summary>
            DATA = 32,                  // データ
        }

        // 検索要求データ種類
        private enum SEARCH_RESULT_DATA_TYPE : byte
        {
            /// <summary>
            /// Type byte stored at offset 0 of each section. The reader compares it for the path,
            /// folder and file sections, but steps over the drive section by its length alone.
            /// </summary>
            DRIVE_ID = 1,                       // ドライブIDリスト
            PATH = 2,                           // フォルダパス
            FOLDER = 3,                         // フォルダ情報
            FILE = 4,                           // ファイル情報
        }

        // ▼ データ-ドライブIDバイトバイト数
        private enum SEARCH_RESULT_DRIVE_ID_BYTES : int
        {
            /// <summary>
            /// Field widths for the drive ID section. The section header has a 1-byte type, a
            /// 4-byte length and a 4-byte count. Each record then has a 1-byte drive ID and a
            /// 4-byte byte count of the drive name.
            /// </summary>
            DATA_TYPE = 1,                  // データ種類
            LENGTH = 4,                     // 長さ
            COUNT = 4,                      // 件数
            DRIVE_ID = 1,                   // ドライブID
            DRIVE_LETTER_BYTES = 4,         // ドライブ名称バイト数
        }

        // ▼ データ-ドライブIDポジション
        private enum SEARCH_RESULT_DRIVE_ID_POS : int
        {
            /// <summary>
            /// Section-header offsets, counted from the section start and equal in value for all
            /// four sections. Type is at 0, length at 1, count at 5, and the first record at 9,
            /// which is the sum 1+4+4 of the header widths.
            /// </summary>
            DATA_TYPE = 0,                  // データ種類
            LENGTH = 1,                     // 長さ
            COUNT = 5,                      // 件数
            DRIVE_ID_RECORD = 9,            // ドライブIDレコード

            /// <summary>
            /// Record offsets restart at 0 from each record's start. A drive record is 5 bytes plus
            /// the UTF-16 bytes of its name, so a name encoding to 4 bytes gives a 9-byte record.
            /// </summary>
            DRIVE_ID = 0,                   // ドライブID
            DRIVE_LETTER_BYTES = 1,         // ドライブ名称バイト数
            DRIVE_LETTER = 5,               // ドライブ名称
        }

        // ▼ データ-ファイル情報バイトバイト数
        private enum SEARCH_RESULT_FILE_DATA_BYTES : int
        {
            /// <summary>
            /// Widths of the file section header and file record fields. The 8-byte file size is
            /// why the name byte count lands at 29 in the position enum.
            /// </summary>
            DATA_TYPE = 1,                  // データ種類
            LENGTH = 4,                     // 長さ
            COUNT = 4,                      // 件数
            DRIVE_ID = 1,                   // ドライブID
            PARENT_MFT_RECORD_NO = 4,       // 親フォルダのMFTレコード番号
            MFT_RECORD_NO = 4,              // MFTレコード番号
            DETAIL_FLAG = 1,                // 詳細検索フラグ
            FILE_ATTRIBUTE = 2,             // ファイル属性
            CREATE_TIME = 4,                // 作成日時
            UPDATE_TIME = 4,                // 更新日時
            FILE_BYTES = 8,                 // ファイルサイズ
            FILE_NAME_BYTES = 4,            // ファイル名バイト数
        }

        // ▼ データ-ファイル情報ポジション
        private enum SEARCH_RESULT_FILE_DATA_POS : int
        {
            DATA_TYPE = 0,                  // データ種類
            LENGTH = 1,                     // 長さ
            COUNT = 5,                      // 件数
            FILE_RECORD = 9,                // ファイルレコード

            /// <summary>
            /// File record offsets from the record start. A full record takes 33 bytes plus the
            /// UTF-16 name bytes. A record with the detail flag NONE stops after the flag and takes
            /// 11 bytes, the value of FILE_ATTRIBUTE.
            /// </summary>
            DRIVE_ID = 0,                   // ドライブID
            PARENT_MFT_RECORD_NO = 1,       // 親フォルダのMFTレコード番号
            MFT_RECORD_NO = 5,              // MFTレコード番号
            /// <summary>
            /// This one extra byte, compared with folder records, shifts the detail flag and every
            /// later field one place to the right.
            /// </summary>
            MULTI_FILENAME_INDEX = 9,       // マルチファイル名インデックス
            DETAIL_FLAG = 10,               // 詳細検索フラグ
            /// <summary>
            /// Besides locating the attribute, this value is reused in two ways. Writer and reader
            /// use it as the length of a short record, and the reader uses it as the minimum record
            /// size when bounding the count.
            /// </summary>
            FILE_ATTRIBUTE = 11,            // ファイル属性
            CREATE_TIME = 13,               // 作成日時
            UPDATE_TIME = 17,               // 更新日時
            /// <summary>
            /// The 8-byte size spans offsets 21 to 28.
            /// </summary>
            FILE_SIZE = 21,                 // ファイルサイズ
            FILE_NAME_BYTES = 29,           // ファイル名バイト数
            FILE_NAME = 33,                 // ファイル名
        }

        // ▼ データ-フォルダ情報バイトバイト数
        private enum SEARCH_RESULT_FOLDER_INFO_BYTES : int
        {
            /// <summary>
            /// Widths of the folder section and folder record fields; unlike files, a folder record
            /// has no size and no multi-name index.
            /// </summary>
            DATA_TYPE = 1,                  // データ種類
            LENGTH = 4,                     // 長さ
            COUNT = 4,                      // 件数
            DRIVE_ID = 1,                   // ドライブID
            PARENT_MFT_RECORD_NO = 4,       // 親フォルダのMFTレコード番号
            MFT_RECORD_NO = 4,              // MFTレコード番号
            DETAIL_FLAG = 1,                // 詳細検索フラグ
            FILE_ATTRIBUTE = 2,             // ファイル属性
            CREATE_TIME = 4,                // 作成日時
            UPDATE_TIME = 4,                // 更新日時
            FOLDER_NAME_BYTES = 4,          // フォルダ名バイト数
        }

        // ▼ データ-フォルダ情報ポジション
        private enum SEARCH_RESULT_FOLDER_INFO_POS : int
        {
            DATA_TYPE = 0,                  // データ種類
            LENGTH = 1,                     // 長さ
            COUNT = 5,                      // 件数
            FOLDER_INFO_RECORD = 9,         // フォルダ情報レコード

            /// <summary>
            /// Folder record offsets from the record start. A full record takes 24 bytes plus the
            /// UTF-16 name bytes. A record flagged NONE ends after the flag at 10 bytes, the value
            /// of FILE_ATTRIBUTE.
            /// </summary>
            DRIVE_ID = 0,                   // ドライブID
            PARENT_MFT_RECORD_NO = 1,       // 親フォルダのMFTレコード番号
            MFT_RECORD_NO = 5,              // MFTレコード番号
            DETAIL_FLAG = 9,                // 詳細検索フラグ
            FILE_ATTRIBUTE = 10,            // ファイル属性
            CREATE_TIME = 12,               // 作成日時
            UPDATE_TIME = 16,               // 更新日時
            FOLDER_NAME_BYTES = 20,         // フォルダ名バイト数
            FOLDER_NAME = 24,               // フォルダ名
        }

        // ▼ データ-フォルダパスバイトバイト数
        private enum SEARCH_RESULT_FOLDER_PATH_BYTES : int
        {
            /// <summary>
            /// Widths for the folder path section and its records; path records carry no detail
            /// flag.
            /// </summary>
            DATA_TYPE = 1,                  // データ種類
            LENGTH = 4,                     // 長さ
            COUNT = 4,                      // 件数
            DRIVE_ID = 1,                   // ドライブID
            MFT_RECORD_NO = 4,              // MFTレコード番号
            PATH_BYTES = 4,                 // フォルダパスバイト数
        }

        // ▼ データ-フォルダパスポジション
        private enum SEARCH_RESULT_FOLDER_PATH_POS : int
        {
            DATA_TYPE = 0,                  // データ種類
            LENGTH = 1,                     // 長さ
            COUNT = 5,                      // 件数
            PATH_RECORD = 9,                // フォルダパスレコード

            /// <summary>
            /// Path record offsets from the record start. Each record is 9 bytes plus the UTF-16
            /// path bytes, e.g. a 10-character path gives 9 + 20 = 29.
            /// </summary>
            DRIVE_ID = 0,                   // ドライブID
            MFT_RECORD_NO = 1,              // MFTレコード番号
            PATH_BYTES = 5,                 // フォルダパスバイト数
            PATH_NAME = 9,                  // フォルダパス
        }

        // 検索結果ヘッダバイト数
        private enum SEARCH_RESULT_HEADER_BYTES : int
        {
            /// <summary>
            /// Widths of the result header fields, which together span offsets 0 to 13.
            /// </summary>
            MESSAGE_TYPE = 1,           // メッセージ種類
            MESSAGE_BYTES = 4,          // メッセージバイト数
            MESSAGE_SEQ_NO = 8,         // メッセージ通番
            SEARCH_COMPLATE_FLAG = 1,   // 検索状態フラグ
        }

        // 検索結果ヘッダポジション
        private enum SEARCH_RESULT_HEADER_POS : int
        {
            /// <summary>
            /// Absolute offsets of the result header fields, each the sum of the widths before it:
            /// 0, 1, 1+4=5, 5+8=13.
            /// </summary>
            MESSAGE_TYPE = 0,           // メッセージ種類
            MESSAGE_BYTES = 1,          // メッセージバイト数
            MESSAGE_SEQ_NO = 5,         // メッセージ通番
            SEARCH_COMPLATE_FLAG = 13,  // 検索状態フラグ
        }


        // フォルダパス格納用テーブル
        public class clsSearchResultDataFolderPathValue
        {
            // ドライブID
            public byte byteDriveID = 255;
            // MFTレコード番号
            public int nMftRecordNo;
            // フォルダパス
            public string sFolderPath = "";
        }

        // フォルダ情報格納用テーブル
        public class clsSearchResultDataFolderInfoValue
        {
            // ドライブID
            public byte byteDriveID = 255;
            // 親フォルダのMFTレコード番号
            public int nParentMftRecordNo;
            // MFTレコード番号
            public int nMftRecordNo;
            // ファイル属性
            public UInt16 nFileAttribute;
            // 作成日時
            public UInt32 nCreateTime;
            // 更新日時
            public UInt32 nUpdateTime;
            // フォルダ名
            public string sFolderName = "";
        }

        // ファイル情報格納用テーブル
        public class clsSearchResultDataFileInfoValue
        {
            // ドライブID
            public byte byteDriveID = 255;
            // 親フォルダのMFTレコード番号
            public int nParentMftRecordNo;
            // MFTレコード番号
            public int nMftRecordNo;
            // マルチファイル名インデックス
            public byte byteMultiFileNameIndex;
            // ファイル属性
            public UInt16 nFileAttribute;
            // 作成日時
            public UInt32 nCreateTime;
            // 更新日時
            public UInt32 nUpdateTime;
            // ファイルサイズ
            public Int64 nFileSize;
            // あいまい検索用ファイル名[UTF8]
            public byte[] byteFuzzyFileName;
            // あいまい検索用ファイル名バイト数
            public int nFuzzyFileNameBytes;
            // ファイル名
            public string sFileName = "";
        }

        // 検索結果ヘッダ設定
        public static int WriteSearchResultBuf(
                                long nMessageSeqNo,
                                bool bComplate, 
                                List<clsSearchResultDataFolderPathValue> listResultPath,
                                clsSearchResultDataFolderInfoValue[] listResultFolder,
                                int nFolderInfoCount,
                                clsSearchResultDataFileInfoValue[] listResultFile,
                                int[] nResultFileOrder,
                                int nFileInfoCount,
                                ref byte[] byteSearchResultBuf)
        {
            // Forwards every argument unchanged, including the ref buffer, so a buffer allocated
            // or resized inside reaches the caller.
            return WriteSearchResultBufFunction(
                                nMessageSeqNo,
                                bComplate,
                                listResultPath,
                                listResultFolder,
                                nFolderInfoCount,
                                listResultFile,
                                nResultFileOrder,
                                nFileInfoCount,
                                ref byteSearchResultBuf);
        }
        /// <summary>
        /// Serializes one result message into byteSearchResultBuf and returns its length in bytes.
        /// Sections go in the fixed order drive IDs, folder paths, folder info, file info. Each
        /// section starts where the previous one ended, and the message header is written only
        /// after all four.
        /// </summary>
        static int WriteSearchResultBufFunction(
                                long nMessageSeqNo,
                                bool bComplate,
                                List<clsSearchResultDataFolderPathValue> listResultPath,
                                clsSearchResultDataFolderInfoValue[] listResultFolder,
                                int nFolderInfoCount,
                                clsSearchResultDataFileInfoValue[] listResultFile,
                                int[] nResultFileOrder,
                                int nFileInfoCount,
                                ref byte[] byteSearchResultBuf)
        {
            // Stays 0 unless every section and the header were written. A successful message is at
            // least 32 + 4 × 9 = 68 bytes, so 0 is distinguishable as failure.
            int nRet = 0;

            // Any exception inside ends in the catch below, such as a null array element or an
            // index from nResultFileOrder outside listResultFile. The buffer may by then already
            // be partly written or resized.
            try
            {
                // Absolute position of the current section start; after the last section it equals
                // the whole message length. A null buffer is replaced below by a 1,000,000-byte
                // array. A non-null one is reused without clearing, so only the first returned
                // bytes belong to this message.
                int nMessageBytes = 0;

                // 送信バッファ確保・初期設定
                if (byteSearchResultBuf == null)
                {
                    // バッファ領域確保
                    byteSearchResultBuf = new byte[1000000];
                }

                byte[] byteDriveLetter;

                // ドライブIDリスト書き込み
                {
                    // 書き込み位置
                    nMessageBytes = (int)SEARCH_RESULT_DATA_POS.DATA;
                    // Write offset inside the drive section. It starts past the 9-byte section
                    // header, whose fields are filled only after the loop, once length and count
                    // are known.
                    int nWriteBytes = (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_ID_RECORD;

                    int nCount = 0;
                    // Drive IDs come from the shared Program.mftDatabase, not from the arguments,
                    // so every message lists whatever drives that database iterates at the time of
                    // the call.
                    foreach (byte nDriveID in Program.mftDatabase.IteratorDriveID())
                    {
                        // ドライブID
                        byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_ID] = nDriveID;
                        // The name from clsDriveID is encoded with Encoding.Unicode (UTF-16, 2
                        // bytes per char). Its exact byte count is what gets checked and stored.
                        byteDriveLetter = Encoding.Unicode.GetBytes(clsDriveID.GetDriveLetter(nDriveID));

                        // バッファサイズ確認
                        if (byteSearchResultBuf.Length < nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_LETTER + byteDriveLetter.Length)
                        {
                            // Growth adds 1,000,000 bytes of headroom to the exact end of this
                            // record. For example, if the record would end at 1,000,010, the
                            // buffer becomes 2,000,010 bytes. Array.Resize keeps existing content,
                            // and the ref parameter hands the new array back to the caller.
                            var nNewSearchResultBufSize = 1000000 + nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_LETTER + byteDriveLetter.Length;
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブIDリストの書き込み 検索結果バッファサイズ拡張 : " + byteSearchResultBuf.Length + "バイト→" + nNewSearchResultBufSize + "バイト");
                            Array.Resize<byte>(ref byteSearchResultBuf, nNewSearchResultBufSize);
                        }
                        // ドライブ名称バイト数
                        clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_LETTER_BYTES, byteDriveLetter.Length);
                        // ドライブ名称
                        Array.Copy(byteDriveLetter, 0, byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_LETTER, byteDriveLetter.Length);

                        // Advance by the record size, 5 fixed bytes plus the name bytes; a name
                        // encoding to 4 bytes moves the offset from 9 to 18.
                        nWriteBytes += (int)SEARCH_RESULT_DRIVE_ID_POS.DRIVE_LETTER + byteDriveLetter.Length;
                        ++nCount;
                        byteDriveLetter = null;
                    }

                    // データ種類
                    byteSearchResultBuf[nMessageBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.DATA_TYPE] = (byte)SEARCH_RESULT_DATA_TYPE.DRIVE_ID;
                    // 長さ
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.LENGTH, nWriteBytes);
                    // 件数
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.COUNT, nCount);

                    // The section header above was written after the loop because length and count
                    // are known only then. The length includes the 9 header bytes, e.g. two 9-byte
                    // drive records give 27, so the path section starts at 32 + 27 = 59.
                    nMessageBytes += nWriteBytes;
                }

                // フォルダパス書き込み
                {
                    // 書き込み位置
                    int nWriteBytes = (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_RECORD;

                    // Counts only the paths actually written, so skipped records leave no mismatch
                    // between length, count and the record bytes.
                    int nCount = 0;
                    // With a null or empty list, the section is just its 9-byte header with count
                    // 0. The reader still needs that header to find the next section.
                    if (listResultPath != null && listResultPath.Count > 0)
                    {
                        foreach (clsSearchResultDataFolderPathValue resultPathInfoRecord in listResultPath)
                        {
                            Int32 nPathBytes;

                            // A path whose trimmed text PreparePath turns into an empty string is
                            // left out, with a warning naming its MFT record number. The same
                            // PreparePath result is what gets encoded below.
                            if (clsPrepareFolderPath.PreparePath(resultPathInfoRecord.sFolderPath.Trim()).Length <= 0)
                            {
                                // フォルダパスなしの場合は登録しない
                                clsLogger.WriteLog(LogLevel.WARNING, "フォルダパスなしのため登録対象外 : " + resultPathInfoRecord.nMftRecordNo.ToString());
                                continue;
                            }

                            // バッファサイズ確認
                            if (byteSearchResultBuf.Length < nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_NAME + resultPathInfoRecord.sFolderPath.Length * 4)
                            {
                                // Headroom is sized from the untrimmed path's character count
                                // times 4, plus 1,000,000 bytes.
                                var nNewSearchResultBufSize = 1000000 + nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_NAME + resultPathInfoRecord.sFolderPath.Length * 4;
                                clsLogger.WriteLog(LogLevel.INFORMATION, "フォルダパス検索結果書き込み 検索結果バッファサイズ拡張 : " + byteSearchResultBuf.Length + "バイト→" + nNewSearchResultBufSize + "バイト");
                                Array.Resize<byte>(ref byteSearchResultBuf, nNewSearchResultBufSize);
                            }

                            // ドライブID
                            byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.DRIVE_ID] = resultPathInfoRecord.byteDriveID;
                            // MFTレコード番号
                            clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.MFT_RECORD_NO, resultPathInfoRecord.nMftRecordNo);
                            // フォルダパス変換
                            nPathBytes = Encoding.Unicode.GetBytes(clsPrepareFolderPath.PreparePath(resultPathInfoRecord.sFolderPath.Trim()), 0, clsPrepareFolderPath.PreparePath(resultPathInfoRecord.sFolderPath.Trim()).Length, byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_NAME );
                            // フォルダパスバイト数
                            clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_BYTES, nPathBytes);

                            // Advance by 9 fixed bytes plus the encoded path. GetBytes returns the
                            // number of bytes it wrote, e.g. a 10-character path gives 20 and a
                            // 29-byte record.
                            nWriteBytes += (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_NAME + nPathBytes;
                            ++nCount;
                        }
                    }

                    // データ種類
                    byteSearchResultBuf[nMessageBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.DATA_TYPE] = (byte)SEARCH_RESULT_DATA_TYPE.PATH;
                    // 長さ
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.LENGTH, nWriteBytes);
                    // 件数
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.COUNT, nCount);

                    // The folder information section starts directly after the path section's last
                    // record.
                    nMessageBytes += nWriteBytes;
                }

                // フォルダ情報書き込み
                {
                    // 書き込み位置
                    int nWriteBytes = (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_INFO_RECORD;

                    int nCount = 0;
                    // A null array or a zero nFolderInfoCount yields a header-only section.
                    // Otherwise nFolderInfoCount only gates the loop, which walks the array's full
                    // Length, so every element must be non-null.
                    if (listResultFolder != null && nFolderInfoCount > 0)
                    {
                        for (int nLoop = 0; nLoop < listResultFolder.Length; nLoop++)
                        {
                            // バッファサイズ確認
                            if (byteSearchResultBuf.Length < nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME + listResultFolder[nLoop].sFolderName.Length * 4) 
                            {
                                // Times 4 is twice the 2 bytes per char that UTF-16 needs. The
                                // check also uses the untrimmed name, so the trimmed text written
                                // below always fits.
                                var nNewSearchResultBufSize = 1000000 + nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME + listResultFolder[nLoop].sFolderName.Length * 4;
                                clsLogger.WriteLog(LogLevel.INFORMATION, "フォルダ情報検索結果書き込み 検索結果バッファサイズ拡張 : " + byteSearchResultBuf.Length + "バイト→" + nNewSearchResultBufSize + "バイト");
                                Array.Resize<byte>(ref byteSearchResultBuf, nNewSearchResultBufSize);
                            }

                            // ドライブID
                            byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DRIVE_ID] = listResultFolder[nLoop].byteDriveID;
                            // 親フォルダのMFTレコード番号
                            clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.PARENT_MFT_RECORD_NO, listResultFolder[nLoop].nParentMftRecordNo);
                            // MFTレコード番号
                            clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.MFT_RECORD_NO, listResultFolder[nLoop].nMftRecordNo);
                            // A name that is blank after trimming produces a short record: detail
                            // flag NONE, and no attribute, times or name.
                            if (listResultFolder[nLoop].sFolderName.Trim().Length <= 0)
                            {
                                // 詳細検索フラグ
                                byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DETAIL_FLAG] = (byte)DETAIL_FLAG.NONE;

                                // A short folder record is 10 bytes, the offset where the
                                // attribute would have started.
                                nWriteBytes += (int)SEARCH_RESULT_FOLDER_INFO_POS.FILE_ATTRIBUTE;
                            }
                            else
                            {
                                // 詳細検索フラグ
                                byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DETAIL_FLAG] = (byte)DETAIL_FLAG.DETAIL;
                                // ファイル属性
                                clsByteControl.UShortToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FILE_ATTRIBUTE, listResultFolder[nLoop].nFileAttribute);
                                // 作成日時
                                clsByteControl.UIntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.CREATE_TIME, listResultFolder[nLoop].nCreateTime);
                                // 更新日時
                                clsByteControl.UIntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.UPDATE_TIME, listResultFolder[nLoop].nUpdateTime);
                                // フォルダ名変換
                                Int32 nFolderNameBytes = Encoding.Unicode.GetBytes(listResultFolder[nLoop].sFolderName.Trim(), 0, listResultFolder[nLoop].sFolderName.Trim().Length, byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME);
                                // フォルダ名バイト数
                                clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME_BYTES, nFolderNameBytes);

                                // A full record is 24 fixed bytes plus the trimmed name's UTF-16
                                // bytes, e.g. "Docs" gives 8 and a 32-byte record.
                                nWriteBytes += (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME + nFolderNameBytes;
                            }
                            // Both short and full records count; the reader uses this count to
                            // size its array.
                            ++nCount;
                        }
                    }

                    // データ種類
                    byteSearchResultBuf[nMessageBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DATA_TYPE] = (byte)SEARCH_RESULT_DATA_TYPE.FOLDER;
                    // 長さ
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.LENGTH, nWriteBytes);
                    // 件数
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.COUNT, nCount);

                    nMessageBytes += nWriteBytes;
                }

                // ファイル情報書き込み
                {
                    // 書き込み位置
                    int nWriteBytes = (int)SEARCH_RESULT_FILE_DATA_POS.FILE_RECORD;

                    int nCount = 0;
                    // A null array or a zero nFileInfoCount yields a header-only file section.
                    if (listResultFile != null && nFileInfoCount > 0) 
                    {
                        // Records are written in the order given by nResultFileOrder: entry nLoop
                        // is listResultFile[nResultFileOrder[nLoop]]. The first nFileInfoCount
                        // entries of the order array must therefore be valid indices into
                        // listResultFile. E.g. order {2, 0} with count 2 writes element 2, then
                        // element 0.
                        for (int nLoop = 0; nLoop < nFileInfoCount; nLoop++)
                        {
                            // バッファサイズ確認
                            if (byteSearchResultBuf.Length < nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME + listResultFile[nResultFileOrder[nLoop]].sFileName.Length * 4)
                            {
                                // Same sizing rule as for folder records, using the untrimmed file
                                // name.
                                var nNewSearchResultBufSize = 1000000 + nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME + listResultFile[nResultFileOrder[nLoop]].sFileName.Length * 4;
                                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル情報検索結果書き込み 検索結果バッファサイズ拡張 : " + byteSearchResultBuf.Length + "バイト→" + nNewSearchResultBufSize + "バイト");
                                Array.Resize<byte>(ref byteSearchResultBuf, nNewSearchResultBufSize);
                            }

                            // ドライブID
                            byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DRIVE_ID] = listResultFile[nResultFileOrder[nLoop]].byteDriveID;
                            // 親フォルダのMFTレコード番号
                            clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.PARENT_MFT_RECORD_NO, listResultFile[nResultFileOrder[nLoop]].nParentMftRecordNo);
                            // MFTレコード番号
                            clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.MFT_RECORD_NO, listResultFile[nResultFileOrder[nLoop]].nMftRecordNo);
                            // マルチファイル名インデックス
                            byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.MULTI_FILENAME_INDEX] = listResultFile[nResultFileOrder[nLoop]].byteMultiFileNameIndex;
                            // A blank trimmed name again produces a short record, here 11 bytes
                            // because of the extra multi-name index byte.
                            if (listResultFile[nResultFileOrder[nLoop]].sFileName.Trim().Length <= 0)
                            {
                                // 詳細検索フラグ
                                byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DETAIL_FLAG] = (byte)DETAIL_FLAG.NONE;

                                nWriteBytes += (int)SEARCH_RESULT_FILE_DATA_POS.FILE_ATTRIBUTE;
                            }
                            else
                            {
                                // 詳細検索フラグ
                                byteSearchResultBuf[nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DETAIL_FLAG] = (byte)DETAIL_FLAG.DETAIL;
                                // ファイル属性
                                clsByteControl.UShortToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_ATTRIBUTE, listResultFile[nResultFileOrder[nLoop]].nFileAttribute);
                                // 作成日時
                                clsByteControl.UIntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.CREATE_TIME, listResultFile[nResultFileOrder[nLoop]].nCreateTime);
                                // 更新日時
                                clsByteControl.UIntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.UPDATE_TIME, listResultFile[nResultFileOrder[nLoop]].nUpdateTime);
                                // ファイルサイズ
                                clsByteControl.LongToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_SIZE, listResultFile[nResultFileOrder[nLoop]].nFileSize);
                                        
                                // ファイル名変換
                                Int32 nFileNameBytes = Encoding.Unicode.GetBytes(listResultFile[nResultFileOrder[nLoop]].sFileName.Trim(), 0, listResultFile[nResultFileOrder[nLoop]].sFileName.Trim().Length, byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME);

                                // ファイル名バイト数
                                clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + nWriteBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME_BYTES, nFileNameBytes);

                                // A full file record is 33 fixed bytes plus the name bytes, e.g.
                                // "a.txt" encodes to 10 bytes, giving 43.
                                nWriteBytes += (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME + nFileNameBytes;
                            }
                            ++nCount;
                        }
                    }

                    // データ種類
                    byteSearchResultBuf[nMessageBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DATA_TYPE] = (byte)SEARCH_RESULT_DATA_TYPE.FILE;
                    // 長さ
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_FILE_DATA_POS.LENGTH, nWriteBytes);
                    // 件数
                    clsByteControl.IntToByte(ref byteSearchResultBuf, nMessageBytes + (int)SEARCH_RESULT_FILE_DATA_POS.COUNT, nCount);

                    // After this, the position equals the total message length, which goes into
                    // the header next.
                    nMessageBytes += nWriteBytes;
                }

                // 設定指定バイト数
                byteSearchResultBuf[(int)SEARCH_RESULT_HEADER_POS.MESSAGE_TYPE] = (byte)MESSAGE_TYPE.SEARCH_RESULT;
                // The header is filled last because the total length exists only now. The length
                // counts from offset 0, so it includes the 32-byte header area.
                clsByteControl.IntToByte(ref byteSearchResultBuf, (int)SEARCH_RESULT_HEADER_POS.MESSAGE_BYTES, nMessageBytes);
                clsByteControl.LongToByte(ref byteSearchResultBuf, (int)SEARCH_RESULT_HEADER_POS.MESSAGE_SEQ_NO, nMessageSeqNo);

                // 検索完了フラグ設定
                if( bComplate )
                {
                    // bComplate selects the byte at offset 13: 1 for a finished search, 0 while
                    // results are still coming.
                    byteSearchResultBuf[(int)SEARCH_RESULT_HEADER_POS.SEARCH_COMPLATE_FLAG] = (byte)SEARCH_COMPLATE_FLAG.COMPLATE;
                } 
                else 
                {
                    byteSearchResultBuf[(int)SEARCH_RESULT_HEADER_POS.SEARCH_COMPLATE_FLAG] = (byte)SEARCH_COMPLATE_FLAG.CONTINUE;
                }

                nRet = nMessageBytes;
            }
            catch (Exception e)
            {
                // Failures are logged with the exception and the current stack trace, and reported
                // as length 0.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                nRet = 0;
            }

            // 戻り値
            return nRet;
        }

        /// <summary>
        /// Forwards to the worker; the ref arguments receive the cleared or new dictionary, the
        /// newly allocated arrays, their counts and the completion flag.
        /// </summary>
        public static bool AnalyzeSearchResultBuf(byte[] byteSearchResultBuf, int nSearchResultBufBytes, long nMessageSeqNo,
                                                    ref Dictionary<byte, Dictionary<int, string>> dicParentFolderPath,
                                                    ref clsSearchResultDataFolderInfoValue[] listResultFolder, ref int nFolderInfoCount,
                                                    ref clsSearchResultDataFileInfoValue[] listResultFile, ref int nFileInfoCount, ref bool bComplate)
        {
            return AnalyzeSearchResultBufFunction(byteSearchResultBuf, nSearchResultBufBytes, nMessageSeqNo, ref dicParentFolderPath,  ref listResultFolder, ref nFolderInfoCount, ref listResultFile, ref nFileInfoCount,  ref bComplate);
        }

        // 検索結果解析
        static bool AnalyzeSearchResultBufFunction(byte[] byteSearchResultBuf, int nSearchResultBufBytes, long nMessageSeqNo,
                                                    ref Dictionary<byte, Dictionary<int, string>> dicParentFolderPath, 
                                                    ref clsSearchResultDataFolderInfoValue[] listResultFolder, ref int nFolderInfoCount, 
                                                    ref clsSearchResultDataFileInfoValue[] listResultFile, ref int nFileInfoCount,
                                                    ref bool bComplate)
        {
            // Parses a message laid out by WriteSearchResultBufFunction into the ref outputs. It
            // returns true only when the path, folder and file sections carry the expected types
            // and fit inside the declared length. Any read past the buffer end throws and is
            // caught below, returning false, and outputs may already be partly filled then.
            try
            {
                // 保存場所初期化
                {
                    // The caller's dictionary is reused and cleared, so paths from an earlier
                    // message never mix into this one.
                    if (dicParentFolderPath == null)
                    {
                        dicParentFolderPath = new Dictionary<byte, Dictionary<int, string>>();
                    }
                    else
                    {
                        dicParentFolderPath.Clear();
                    }
                }

                // フォルダ情報格納用配列
                nFolderInfoCount = 0;
                // ファイル情報格納用配列
                nFileInfoCount = 0;

                // ▼▼▼ バイナリメッセージ構造 ▼▼▼

                // メッセージ種類（1バイト：データ・・・必要であれば読み込む）
                byte byteMessageType = byteSearchResultBuf[(int)SEARCH_RESULT_HEADER_POS.MESSAGE_TYPE];

                // メッセージバイト数（4バイト：データ）
                int nMessageBytes = clsByteControl.ByteToInt(byteSearchResultBuf, (int)SEARCH_RESULT_HEADER_POS.MESSAGE_BYTES);
                // The declared length must leave room for the 32-byte header area and cannot
                // exceed the buffer array's Length.
                if (nMessageBytes < (int)SEARCH_RESULT_DATA_POS.DATA || nMessageBytes > byteSearchResultBuf.Length)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "メッセージバイト数不整合エラー : メッセージバイト数=" + nMessageBytes.ToString() + "バイト  バッファバイト数=" + byteSearchResultBuf.Length.ToString());
                    return false;
                }

                // メッセージ通番（8バイト：データ・・・必要であれば読み込む）
                Int64 nSeqNo = clsByteControl.ByteToLong(byteSearchResultBuf, (int)SEARCH_RESULT_HEADER_POS.MESSAGE_SEQ_NO);

                // 検索終了フラグ（1バイト：データ）
                if (byteSearchResultBuf[(int)SEARCH_RESULT_HEADER_POS.SEARCH_COMPLATE_FLAG] == (byte)SEARCH_COMPLATE_FLAG.COMPLATE)
                {
                    // Only the value 1 means finished; any other byte reads as false.
                    bComplate = true;
                } 
                else
                {
                    bComplate = false;
                }

                // Absolute read position, starting at the drive section.
                int nReadBytes = (int)SEARCH_RESULT_DATA_POS.DATA;

                int nDataTypeLength;
                int nDataTypeCount;

                byte byteDataType;


                // ドライブ情報読み飛ばし
                nReadBytes += clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_DRIVE_ID_POS.LENGTH);
                
                // ▲▲▲ ドライブ情報 ▲▲▲

                // ▼ フォルダパス情報分解
                byteDataType = byteSearchResultBuf[nReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.DATA_TYPE];
                // The drive section was stepped over just above by adding its length field, which
                // covers its header and records. nReadBytes now points at the path section, and
                // the drive records are never decoded.
                if (byteDataType != (byte)SEARCH_RESULT_DATA_TYPE.PATH)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "フォルダパス データ種類エラー : 0x" + byteDataType.ToString("X"));
                    return false;
                }
                // The path loop is bounded by this count, and also by the length check after each
                // record.
                nDataTypeLength = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.LENGTH);
                nDataTypeCount = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.COUNT);

                // Offset within the path section, past its 9-byte header.
                int nPathInfoReadBytes = (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_RECORD;
                for (int nLoop = 0; nLoop < nDataTypeCount; nLoop++)
                {
                    byte byteDriveID = byteSearchResultBuf[nReadBytes + nPathInfoReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.DRIVE_ID];
                    int nMftRecordNo = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nPathInfoReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.MFT_RECORD_NO);
                    int nPathLetterBytes = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nPathInfoReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_BYTES);
                    // Path text is decoded as UTF-16 from exactly the stored byte count.
                    String sPathLetter = Encoding.Unicode.GetString(byteSearchResultBuf, nReadBytes + nPathInfoReadBytes + (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_NAME, nPathLetterBytes);

                    // One inner dictionary per drive ID, created on first use, maps MFT record
                    // number to folder path.
                    if (!dicParentFolderPath.ContainsKey(byteDriveID))
                    {
                        dicParentFolderPath.Add(byteDriveID, new Dictionary<int, string>());
                    }

                    // When a drive and record number repeat, the first path is kept and the later
                    // one is only logged.
                    if (dicParentFolderPath[byteDriveID].ContainsKey(nMftRecordNo))
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "フォルダパス レコード番号重複エラー : " + byteDriveID.ToString() + " " + nMftRecordNo.ToString() + " " + sPathLetter);
                    }
                    else
                    {
                        dicParentFolderPath[byteDriveID].Add(nMftRecordNo, sPathLetter);
                    }

                    nPathInfoReadBytes += (int)SEARCH_RESULT_FOLDER_PATH_POS.PATH_NAME + nPathLetterBytes;

                    // Checked after each record is decoded: once the offset passes the section
                    // length, the remaining records are not read.
                    if (nPathInfoReadBytes > nDataTypeLength)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "フォルダパスバイト数不整合エラー : フォルダパスバイト数=" + nDataTypeLength.ToString() + "バイト  レコード読み込み位置=" + nPathInfoReadBytes.ToString());
                        break;
                    }
                }
                // The next section is located from the declared length, not from how far the
                // records were read, so both must agree for the following type check to pass.
                nReadBytes += nDataTypeLength;
                if (nReadBytes > nMessageBytes)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "メッセージバイト数不整合エラー（フォルダパス） : メッセージバイト数=" + nMessageBytes.ToString() + "バイト  レコード読み込み位置=" + nReadBytes.ToString());
                    return false;
                }

                // ▲ フォルダパス情報

                // ▼▼▼ フォルダ情報 ▼▼▼
                byteDataType = byteSearchResultBuf[nReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DATA_TYPE];
                // nFolderInfoCount takes the count before validation; a bad length or count resets
                // it to 0.
                nDataTypeLength = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.LENGTH);
                nDataTypeCount = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.COUNT);
                nFolderInfoCount = nDataTypeCount;
                if (byteDataType != (byte)SEARCH_RESULT_DATA_TYPE.FOLDER)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "フォルダ情報 データ種類エラー : 0x" + byteDataType.ToString("X"));
                    return false;
                }
                // The length must cover the 9-byte header and fit in what remains of the message.
                // The count cannot exceed how many 10-byte short records fit, e.g. a 39-byte
                // section allows at most (39 - 9) / 10 = 3.
                if (nDataTypeLength < (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_INFO_RECORD || nDataTypeLength > nMessageBytes - nReadBytes
                    || nDataTypeCount < 0
                    || nDataTypeCount > (nDataTypeLength - (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_INFO_RECORD) / (int)SEARCH_RESULT_FOLDER_INFO_POS.FILE_ATTRIBUTE)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "フォルダ情報件数不整合エラー : フォルダ情報バイト数=" + nDataTypeLength.ToString() + "バイト  件数=" + nDataTypeCount.ToString());
                    nFolderInfoCount = 0;
                    return false;
                }

                // フォルダ情報格納用配列
                listResultFolder = new clsSearchResultDataFolderInfoValue[nFolderInfoCount];

                // The array above replaces whatever the caller passed and has exactly
                // nFolderInfoCount elements; a count of 0 gives an empty array. Reading starts
                // past the section's 9-byte header.
                int nFolderInfoReadBytes = (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_INFO_RECORD;
                for (int nLoop = 0; nLoop < nFolderInfoCount; nLoop++)
                {
                    // フォルダ情報格納用
                    listResultFolder[nLoop] = new clsSearchResultDataFolderInfoValue();

                    // ドライブID
                    listResultFolder[nLoop].byteDriveID = byteSearchResultBuf[nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DRIVE_ID];
                    // 親フォルダのMFTレコード番号
                    listResultFolder[nLoop].nParentMftRecordNo = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.PARENT_MFT_RECORD_NO);
                    // MFTレコード番号
                    listResultFolder[nLoop].nMftRecordNo = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.MFT_RECORD_NO);

                    // A NONE flag means a 10-byte record whose attribute and times stay 0 and
                    // whose name stays "".
                    if (byteSearchResultBuf[nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.DETAIL_FLAG] == (byte)DETAIL_FLAG.NONE)
                    {
                        nFolderInfoReadBytes += (int)SEARCH_RESULT_FOLDER_INFO_POS.FILE_ATTRIBUTE;
                    }
                    else
                    {
                        // ファイル属性
                        listResultFolder[nLoop].nFileAttribute = clsByteControl.ByteToUShort(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FILE_ATTRIBUTE);
                        // 作成日時
                        listResultFolder[nLoop].nCreateTime = clsByteControl.ByteToUInt(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.CREATE_TIME);
                        // 更新日時
                        listResultFolder[nLoop].nUpdateTime = clsByteControl.ByteToUInt(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.UPDATE_TIME);
                        // フォルダ名
                        int nFolderNameBytes = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME_BYTES);
                        listResultFolder[nLoop].sFolderName = Encoding.Unicode.GetString(byteSearchResultBuf, nReadBytes + nFolderInfoReadBytes + (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME, nFolderNameBytes);

                        // A full record is 24 fixed bytes plus the name bytes, mirroring the
                        // writer.
                        nFolderInfoReadBytes += (int)SEARCH_RESULT_FOLDER_INFO_POS.FOLDER_NAME + nFolderNameBytes;
                    }

                    // Same overrun guard as in the path loop.
                    if (nFolderInfoReadBytes > nDataTypeLength)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "フォルダ情報バイト数不整合エラー : フォルダ情報バイト数=" + nDataTypeLength.ToString() + "バイト  レコード読み込み位置=" + nFolderInfoReadBytes.ToString());
                        break;
                    }
                }
                // Step to the file section by the declared folder section length; that section
                // must still end within the message.
                nReadBytes += nDataTypeLength;
                if (nReadBytes > nMessageBytes)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "メッセージバイト数不整合エラー（フォルダ情報） : メッセージバイト数=" + nMessageBytes.ToString() + "バイト  レコード読み込み位置=" + nReadBytes.ToString());
                    return false;
                }

                // ▲▲▲ フォルダ情報 ▲▲▲

                // ▼▼▼ ファイル情報 ▼▼▼
                byteDataType = byteSearchResultBuf[nReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DATA_TYPE];
                // The file section must directly follow the folder section.
                if (byteDataType != (byte)SEARCH_RESULT_DATA_TYPE.FILE)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル情報 データ種類エラー : 0x" + byteDataType.ToString("X"));
                    return (false);
                }
                nDataTypeLength = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.LENGTH);
                nDataTypeCount = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.COUNT);
                nFileInfoCount = nDataTypeCount;
                // Same bounds as for folders, with 11 bytes as the shortest file record, e.g. a
                // 53-byte section allows at most (53 - 9) / 11 = 4 records.
                if (nDataTypeLength < (int)SEARCH_RESULT_FILE_DATA_POS.FILE_RECORD || nDataTypeLength > nMessageBytes - nReadBytes
                    || nDataTypeCount < 0
                    || nDataTypeCount > (nDataTypeLength - (int)SEARCH_RESULT_FILE_DATA_POS.FILE_RECORD) / (int)SEARCH_RESULT_FILE_DATA_POS.FILE_ATTRIBUTE)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル情報件数不整合エラー : ファイル情報バイト数=" + nDataTypeLength.ToString() + "バイト  件数=" + nDataTypeCount.ToString());
                    nFileInfoCount = 0;
                    return false;
                }

                // ファイル情報格納用配列
                listResultFile = new clsSearchResultDataFileInfoValue[nFileInfoCount];

                // The file array was reallocated to nFileInfoCount elements. Records are read in
                // stored order, which is the order the writer took from nResultFileOrder.
                int nFileInfoReadBytes = (int)SEARCH_RESULT_FILE_DATA_POS.FILE_RECORD;
                for (int nLoop = 0; nLoop < nFileInfoCount; nLoop++)
                {
                    // ファイル情報格納用
                    listResultFile[nLoop] = new clsSearchResultDataFileInfoValue();

                    // ドライブID
                    listResultFile[nLoop].byteDriveID = byteSearchResultBuf[nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DRIVE_ID];
                    // 親フォルダのMFTレコード番号
                    listResultFile[nLoop].nParentMftRecordNo = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.PARENT_MFT_RECORD_NO);
                    // MFTレコード番号
                    listResultFile[nLoop].nMftRecordNo = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.MFT_RECORD_NO);
                    // マルチファイル名インデックス
                    listResultFile[nLoop].byteMultiFileNameIndex = byteSearchResultBuf[nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.MULTI_FILENAME_INDEX];

                    // NONE means an 11-byte record whose attribute, times and size stay 0 and
                    // whose name stays "".
                    if (byteSearchResultBuf[nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.DETAIL_FLAG] == (byte)DETAIL_FLAG.NONE)
                    {
                        nFileInfoReadBytes += (int)SEARCH_RESULT_FILE_DATA_POS.FILE_ATTRIBUTE;
                    }
                    else
                    {
                        // ファイル属性
                        listResultFile[nLoop].nFileAttribute = clsByteControl.ByteToUShort(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_ATTRIBUTE);
                        // 作成日時
                        listResultFile[nLoop].nCreateTime = clsByteControl.ByteToUInt(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.CREATE_TIME);
                        // 更新日時
                        listResultFile[nLoop].nUpdateTime = clsByteControl.ByteToUInt(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.UPDATE_TIME);
                        // ファイルサイズ
                        listResultFile[nLoop].nFileSize = clsByteControl.ByteToLong(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_SIZE);
                        // ファイル名
                        int nFileNameBytes = clsByteControl.ByteToInt(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME_BYTES);
                        listResultFile[nLoop].sFileName = Encoding.Unicode.GetString(byteSearchResultBuf, nReadBytes + nFileInfoReadBytes + (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME, nFileNameBytes);

                        // A full record is 33 fixed bytes plus the name bytes.
                        nFileInfoReadBytes += (int)SEARCH_RESULT_FILE_DATA_POS.FILE_NAME + nFileNameBytes;
                    }

                    // Same overrun guard as for folders.
                    if (nFileInfoReadBytes > nDataTypeLength)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "ファイル情報バイト数不整合エラー : ファイル情報バイト数=" + nDataTypeLength.ToString() + "バイト  レコード読み込み位置=" + nFileInfoReadBytes.ToString());
                        break;
                    }
                }
                // The file section is last, and its end must still lie within the declared message
                // length.
                nReadBytes += nDataTypeLength;
                if (nReadBytes > nMessageBytes)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "メッセージバイト数不整合エラー（ファイル情報） : メッセージバイト数=" + nMessageBytes.ToString() + "バイト  レコード読み込み位置=" + nReadBytes.ToString());
                    return false;
                }
                // ▲▲▲ ファイル情報 ▲▲▲

                return (true);
            }
            catch (Exception e)
            {
                // Any exception, including an index past the buffer's end on truncated data, is
                // logged with the stack trace and reported as false.
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());

                return (false);
            }
        }
    }

}
