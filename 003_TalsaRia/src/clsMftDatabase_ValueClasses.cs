/*
 * Holds the in-memory side of an MFT-based file index. The constructor builds the fuzzy-name
 * dictionary from the user start conversion code, then creates drive-keyed maps for MFT data and
 * pending updates, plus a database file object set up from the configured data directory and
 * setting version. Apart from four size getters, every public method passes its arguments
 * unchanged to a Function-suffixed counterpart or to databaseFile, so the wrappers add no checks
 * of their own. Nested classes carry per-drive data, per-record values and worker state, and the
 * enums fix byte offsets inside packed sort lists: 10-byte name records and 5-byte path-file
 * records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using common;
using TorriLia;

namespace TalsaRia
{
    public partial class clsMftDatabase
    {
        /// <summary>
        /// パスフォルダソートリストサイズ（バイト数）
        /// </summary>

        /// <summary>
        /// パスファイルソートリストサイズ（バイト数）
        /// </summary>

        /// <summary>
        /// フォルダ名ソートリストサイズ（バイト数）
        /// </summary>

        /// <summary>
        /// ファイル名ソートリストサイズ（バイト数）
        /// </summary>

        /// <summary>
        /// MFTデータ
        /// DriveID, mftDataValue
        /// </summary>

        /// <summary>
        /// 開始変換コードからあいまいファイル名へ変換するためのディクショナリ
        /// </summary>

        /// <summary>
        /// データベースファイルクラス
        /// </summary>

        /// <summary>
        /// 更新ファイル情報
        /// DriveID, updateFileInfo
        /// </summary>

        /// <summary>
        /// スレッド同期用ロックオブジェクト
        /// </summary>
        private object thisLock = new object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public clsMftDatabase()
        {
            // Construction runs four steps in a fixed order inside one try block: the fuzzy
            // dictionary, the MFT data map, the database file object, then the update info map. If
            // a step throws, the assignments after it never happen, the exception is only logged,
            // and the caller still receives the object. Fields set by later steps therefore keep
            // whatever value they had before the constructor body ran. A new step that other
            // members depend on must be placed with this in mind.
            try
            {
                // あいまいファイル名作成クラスを作成する
                InitFuzzyDictionary(Program.mainData.GetUserStartConvCode());

                // MFTデータリスト変数を初期化する
                mftDataValue = new SortedDictionary<byte, clsMftDataValue>();

                // データベースファイルクラスを初期化する
                databaseFile = new clsDatabaseFile(Program.mainData.GetMftDataFileDirectory(), Program.mainData.GetSettingVersionNumber());

                // 更新ファイル情報変数を初期化する
                updateFileInfo = new SortedDictionary<byte, clsUpdateFileInfo>();

                // Reached only when none of the four steps threw. A false result from
                // InitFuzzyDictionary does not stop execution before this line, because that
                // return value is not inspected.
                clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベースクラス初期化");
            }
            catch (Exception e)
            {
                // スタックトレースから例外発生元のメソッド名を取得する
                StackTrace stackTrace = new StackTrace();

                // new StackTrace() captures the call stack at this catch site, and it is appended
                // after the exception text. e.ToString() already carries the stack from the throw
                // point, so the log line shows both where the error arose and how the constructor
                // was reached.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
            }

            return;
        }

        /// <summary>
        /// ディストラクタ
        /// </summary>
        ~clsMftDatabase()
        {
            // Runs on the garbage collector's finalizer thread at an unpredictable time after the
            // instance becomes unreachable, with no set order relative to other finalizers. The
            // try/catch matters here because in .NET an exception that escapes a finalizer
            // terminates the process.
            try
            {
                // Called before the three references below are set to null. Anything it reads from
                // those fields still finds the objects assigned by the constructor or by later
                // code.
                AllClearDatabase();

                // After clearing, the references to the MFT data map, the fuzzy dictionary and the
                // update info map are dropped. databaseFile is left as it is.
                mftDataValue = null;
                fuzzyDictionary = null;
                updateFileInfo = null;
            }
            catch (Exception e)
            {
                // スタックトレースから例外発生元のメソッド名を取得する
                StackTrace stackTrace = new StackTrace();

                // Same pattern as the constructor: the exception is logged with its own stack and
                // with the finalizer's current stack, then swallowed so it never leaves the
                // finalizer.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
            }

            return;
        }

        /// <summary>
        /// ユーザ定義開始変換文字コードを初期化する
        /// fuzzyDictionaryにユーザ定義あいまいファイル名文字列の変換情報が設定される
        /// </summary>
        /// <param name="nUserStartConvCode"></param>
        /// <returns></returns>
        public bool InitFuzzyDictionary(UInt16 nUserStartConvCode)
        {
            // The constructor calls this with Program.mainData.GetUserStartConvCode(). Because the
            // method is public, a caller can run it again with another code, which per the summary
            // resets the conversion data held in fuzzyDictionary. The bool comes straight from
            // InitFuzzyDictionaryFunction.
            return InitFuzzyDictionaryFunction(nUserStartConvCode);
        }

        /// <summary>
        /// 更新削除情報リストを更新する（クライアントが存在しないファイル一覧を通知、削除のみ）
        /// </summary>
        /// <param name="dicUpdateMultiFileList">更新マルチファイルリスト</param>
        /// <param name="updateSortFileList">更新ソートリスト</param>
        /// <returns></returns>
        public bool UpdateMultiFileList(Dictionary<ulong, List<clsUpdateMultiFileValue>> dicUpdateMultiFileList, ref List<clsUpdateSortListValue> updateSortFileList)
        {
            // The input maps a ulong key to a list of clsUpdateMultiFileValue entries, each tagged
            // ADD, UPDATE or DELETE. updateSortFileList goes by ref, so the Function can add
            // entries to the caller's list or assign a new list to the caller's variable. Either
            // change is visible after return.
            return UpdateMultiFileListFunction(dicUpdateMultiFileList, ref updateSortFileList);
        }

        /// <summary>
        /// 削除されたマルチファイル名を削除ソートリストから取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="dicUpdateSortList">更新ソートリスト</param>
        /// <returns></returns>
        public bool GetDeletedMultiFileName(byte byteDriveID, int nMftRecordNo, ref Dictionary<int, clsUpdateSortListValue> dicUpdateSortList)
        {
            // The drive ID and MFT record number select the record. dicUpdateSortList is keyed by
            // int and passed by ref, so entries the Function adds, or a replacement dictionary it
            // assigns, reach the caller.
            return GetDeletedMultiFileNameFunction(byteDriveID, nMftRecordNo, ref dicUpdateSortList);
        }

        /// <summary>
        /// 更新ファイル情報を登録する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nParentMftRecordNo">親フォルダMFTレコード番号</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="nFileAttribute">ファイル属性</param>
        /// <param name="nCreateTime">作成日時</param>
        /// <param name="nUpdateTime">更新日時</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="nExtensionBytes">拡張子の長さ（文字数）</param>
        /// <param name="sFileName">ファイル名</param>
        /// <param name="byteFuzzyFileName">あいまいファイル名</param>
        /// <param name="nFuzzyFileNameBytes">あいまいファイル名バイト数</param>
        /// <param name="bDeleteFlag">削除フラグ</param>
        /// <param name="bMultiFileNameFlag">マルチファイル名フラグ</param>
        /// <returns></returns>
        public bool RegistUpdateFileInfo(byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo, UInt16 nFileAttribute, UInt32 nCreateTime, UInt32 nUpdateTime, Int64 nFileSize, int nExtensionBytes, string sFileName, byte[] byteFuzzyFileName, int nFuzzyFileNameBytes, bool bDeleteFlag, bool bMultiFileNameFlag)
        {
            // All thirteen values pass through in the declared order. Several neighbours share a
            // type (int record numbers, two UInt32 times, two bools), so a call site with swapped
            // arguments still compiles and the order must match the parameter list exactly.
            // nFuzzyFileNameBytes travels separately from byteFuzzyFileName, so the array may hold
            // more bytes than are in use, as also allowed by clsUpdateFileInfoValue.
            return RegistUpdateFileInfoFunction(byteDriveID, nParentMftRecordNo, nMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime, nFileSize, nExtensionBytes, sFileName, byteFuzzyFileName, nFuzzyFileNameBytes, bDeleteFlag, bMultiFileNameFlag);
        }

        /// <summary>
        /// MFTレコード番号リストの圧縮
        /// </summary>
        /// <param name="nMftRecordNoList">格納対象MFTレコード番号リスト</param>
        /// <param name="byteFileNameNgramMftRecordNoList">ファイル名Ngram用MFTレコード番号リスト</param>
        /// <param name="nFileNameNgramMftRecordNoListBytes">ファイル名Ngram用MFTレコード番号リストのバイト数</param>
        /// <param name="nWorkIndex">処理中Index</param>
        /// <param name="nWorkBaseMftRecordNo">処理中ベースMFTレコード番号</param>
        /// <param name="nWorkNumberCount">処理中番号のカウント数</param>
        /// <param name="nWorkMftRecordByte">処理中MFTレコード番号の格納バイト数</param>
        /// <param name="nWorkNewByte">処理中の新しいMFTレコード番号の格納バイト数</param>
        /// <returns></returns>
        public bool CompressMftRecordNoList(int[] nMftRecordNoList, ref byte[] byteFileNameNgramMftRecordNoList, ref int nFileNameNgramMftRecordNoListBytes, ref int nWorkIndex, ref int nWorkBaseMftRecordNo, ref UInt32 nWorkNumberCount, ref int nWorkMftRecordByte, ref int nWorkNewByte)
        {
            // Every argument after the input array is ref. That covers the output buffer, its byte
            // count and five working values: index, base record number, number count, per-number
            // byte width and new byte width. The Function reads and writes them in the caller's
            // own variables, so after return they hold whatever the Function left and can be
            // passed back in on a later call. The buffer array itself can be replaced, not just
            // written into.
            return CompressMftRecordNoListFunction(nMftRecordNoList, ref byteFileNameNgramMftRecordNoList, ref nFileNameNgramMftRecordNoListBytes, ref nWorkIndex, ref nWorkBaseMftRecordNo, ref nWorkNumberCount, ref nWorkMftRecordByte, ref nWorkNewByte);
        }

        /// <summary>
        /// 更新された圧縮済みのMFTレコード番号リストを登録する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nNgramIndexCode">Ngramインデックスコード</param>
        /// <param name="nCompressMftRecordBytes">圧縮済みMFTレコードのバイト数</param>
        /// <param name="byteCompressMftRecord">圧縮済みMFTレコードリスト</param>
        /// <returns></returns>
        public bool RegistNgramIndexMftRecordNoList(byte byteDriveID, ulong nNgramIndexCode, int nCompressMftRecordBytes, ref byte[] byteCompressMftRecord)
        {
            // The compressed list is stored per drive under a ulong Ngram index code.
            // nCompressMftRecordBytes says how many bytes of byteCompressMftRecord are in use. The
            // array goes by ref, so the Function may also assign a different array to the caller's
            // variable.
            return RegistNgramIndexMftRecordNoListFunction(byteDriveID, nNgramIndexCode, nCompressMftRecordBytes, ref byteCompressMftRecord);
        }

        /// <summary>
        /// Ngramインデックスファイルをフラッシュする
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <returns></returns>
        public bool FlushNgramIndexFile(byte byteDriveID)
        {
            // Unlike the Regist methods, which go through a Function method of this class,
            // flushing is handed straight to databaseFile for the given drive. Its bool is
            // returned unchanged.
            return databaseFile.FlushNgramIndexFile(byteDriveID);
        }

        /// <summary>
        /// 更新された圧縮済みの拡張子に対するMFTレコード番号リストを登録する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="sHexExtensionString">拡張子の16進数文字列</param>
        /// <param name="nCompressMftRecordBytes">圧縮済みMFTレコードのバイト数</param>
        /// <param name="byteCompressMftRecord">圧縮済みMFTレコードリスト</param>
        /// <returns></returns>
        public bool RegistExtensionMftRecordNoList(byte byteDriveID, string sHexExtensionString, int nCompressMftRecordBytes, ref byte[] byteCompressMftRecord)
        {
            // Same shape as RegistNgramIndexMftRecordNoList, but keyed by the extension's hex
            // string instead of a ulong code. dicExtensionFilePosList and dicUpdateExtensionList
            // use the same string key type, so one hex string identifies an extension across all
            // three.
            return RegistExtensionMftRecordNoListFunction(byteDriveID, sHexExtensionString, nCompressMftRecordBytes, ref byteCompressMftRecord);
        }

        /// <summary>
        /// 拡張子ファイルをフラッシュする
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <returns></returns>
        public bool FlushExtensionFile(byte byteDriveID)
        {
            // Extension counterpart of FlushNgramIndexFile: delegated directly to databaseFile for
            // one drive, with its result returned as is.
            return databaseFile.FlushExtensionFile(byteDriveID);
        }

        /// <summary>
        /// キャッシュしているあいまいファイル名をクリアする
        /// </summary>
        /// <returns></returns>
        public bool ClearCacheFuzzyFileName()
        {
            // Takes no drive ID and passes no arguments, so the scope of the clearing is decided
            // entirely inside databaseFile. The bool is returned unchanged, as in the two
            // cache-clearing methods that follow.
            return databaseFile.ClearCacheFuzzyFileName();
        }

        /// <summary>
        /// キャッシュしているNgramインデックスのMFTレコード番号リストをクリアする
        /// </summary>
        /// <returns></returns>
        public bool ClearCacheNgramMftRecordNoList()
        {
            // Clears the cached Ngram record number lists through databaseFile, with no drive
            // argument.
            return databaseFile.ClearCacheNgramMftRecordNoList();
        }

        /// <summary>
        /// キャッシュしている拡張子のMFTレコード番号リストをクリアする
        /// </summary>
        /// <returns></returns>
        public bool ClearCacheExtensionMftRecordNoList()
        {
            // Clears the cached extension record number lists through databaseFile, with no drive
            // argument.
            return databaseFile.ClearCacheExtensionMftRecordNoList();
        }

        /// <summary>
        /// パスフォルダソートリストサイズ（バイト数）を取得する
        /// </summary>
        /// <returns></returns>
        public int GetSortPathFolderListBytes()
        {
            // Returns the stored byte count of the path folder sort list without computing
            // anything. The value is whatever the field held at the time of the call.
            return nSortPathFolderListBytes;
        }

        /// <summary>
        /// パスファイルソートリストサイズ（バイト数）を取得する
        /// </summary>
        /// <returns></returns>
        public int GetSortPathFileListBytes()
        {
            // Byte count of the path file sort list. Per the layout enums, each block starts with
            // a 13-byte header (parent drive ID 1, parent record number 4, capacity 4, count 4),
            // and the records at offset 13 are 5 bytes each (drive ID 1, record number 4). A block
            // with 4 records therefore takes 13 + 4 × 5 = 33 bytes.
            return nSortPathFileListBytes;
        }

        /// <summary>
        /// フォルダ名ソートリストサイズ（バイト数）を取得する
        /// </summary>
        /// <returns></returns>
        public int GetSortFolderNameListBytes()
        {
            // Byte count of the folder name sort list, returned from the field unchanged.
            return nSortFolderNameListBytes;
        }

        /// <summary>
        /// ファイル名ソートリストサイズ（バイト数）を取得する
        /// </summary>
        /// <returns></returns>
        public int GetSortFileNameListBytes()
        {
            // Byte count of the file name sort list. Per SORT_NAME_LIST_POS, a block has a 16-byte
            // header (8-byte fuzzy head, 4-byte capacity at 8, 4-byte count at 12). Its records
            // start at 16 and take 10 bytes each (1 + 4 + 4 + 1 per SORT_NAME_LIST_RECORD_BYTES).
            // A header plus 3 records occupies 16 + 3 × 10 = 46 bytes.
            return nSortFileNameListBytes;
        }

        /// <summary>
        /// ファイル名ソートリストデータを取得する
        /// </summary>
        /// <param name="byteSortFileNameListBuf">ファイル名ソートリストバッファ</param>
        /// <returns></returns>
        public int GetSortFileNameListBuf(ref byte[] byteSortFileNameListBuf)
        {
            // Unlike most wrappers here, returns an int from the Function rather than a bool. The
            // buffer is passed by ref, so the Function may allocate or replace the caller's array
            // instead of only filling it.
            return GetSortFileNameListBufFunction(ref byteSortFileNameListBuf);
        }

        /// <summary>
        /// 全ドライブのソートリストを作成する
        /// </summary>
        /// <param name="dicGetMftData">取得MFTデータ</param>
        /// <returns></returns>
        public bool CreateAllDriveSortList(ref SortedDictionary<byte, clsGetMftDataValue> dicGetMftData)
        {
            // Takes the collected data per drive, keyed by the drive ID byte, which is the same
            // key type as mftDataValue and updateFileInfo. The dictionary goes by ref, so the
            // Function can also replace it.
            return CreateAllDriveSortListFunction(ref dicGetMftData);
        }

        /// <summary>
        /// 更新情報からパスフォルダソートリストを直接更新する
        /// </summary>
        /// <param name="updateSortFolderList">更新ソートフォルダリスト</param>
        /// <returns></returns>
        public bool UpdateSortFolderList(List<clsUpdateSortListValue> updateSortFolderList)
        {
            // Applies update entries to the path folder sort list. Each clsUpdateSortListValue
            // carries the current parent record number, multi-file name index and fuzzy name. It
            // also carries the before values of those three and an ADD, UPDATE or DELETE type, so
            // one entry can describe a move or rename.
            return UpdateSortFolderListFunction(updateSortFolderList);
        }

        /// <summary>
        /// 更新情報からファイル名ソートリストを直接更新する
        /// </summary>
        /// <param name="updateSortFileList">更新ソートファイルリスト</param>
        /// <returns></returns>
        public bool UpdateSortFileList(List<clsUpdateSortListValue> updateSortFileList)
        {
            // Same input type as UpdateSortFolderList, applied to the file name sort list instead.
            return UpdateSortFileListFunction(updateSortFileList);
        }

        /// <summary>
        /// ソートフォルダリストを検索条件で絞り込む
        /// </summary>
        /// <param name="dicFolderMftRecordNoList">フォルダMFTレコード番号リスト</param>
        /// <param name="searchSortColumnType">リストのソートカラムタイプ</param>
        /// <param name="bSortOrderAsc">昇順フラグ</param>
        /// <param name="listFolderInfo">フォルダ情報リスト</param>
        /// <returns></returns>
        public int MatchSortFolderList(Dictionary<byte, SortedSet<int>> dicFolderMftRecordNoList, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, ref clsDataFormat.clsSearchResultDataFolderInfoValue[] listFolderInfo)
        {
            // Returns an int from the Function. Folder record numbers are grouped per drive ID in
            // sorted sets, the sort column and direction are passed through, and the result array
            // goes by ref so the Function can assign a new one.
            return MatchSortFolderListFunction(dicFolderMftRecordNoList, searchSortColumnType, bSortOrderAsc, ref listFolderInfo);
        }

        /// <summary>
        /// ソートファイルリストを検索条件で絞り込む
        /// </summary>
        /// <param name="byteFileNameSortList">ファイル名ソートリスト</param>
        /// <param name="nFileNameSortListByte">ファイル名ソートリストのバイト数</param>
        /// <param name="nThreadCount">マルチスレッド数</param>
        /// <param name="sSearchHexString">検索文字列の16進数文字列</param>
        /// <param name="bWildCard">ワイルドカードフラグ</param>
        /// <param name="searchSortColumnType">リストのソートカラムタイプ</param>
        /// <param name="bSortOrderAsc">昇順フラグ</param>
        /// <param name="nQueryFileAttributeFilter">ファイル属性絞込</param>
        /// <param name="bQueryFileSizeMinFlag">最小ファイルサイズ条件フラグ</param>
        /// <param name="nQueryFileSizeMin">最小ファイルサイズ</param>
        /// <param name="bQueryFileSizeMaxFlag">最大ファイルサイズ条件フラグ</param>
        /// <param name="nQueryFileSizeMax">最大ファイルサイズ</param>
        /// <param name="bQueryUpdateTimeFromFlag">最小更新日時条件フラグ</param>
        /// <param name="nQueryUpdateTimeFrom">最小更新日時</param>
        /// <param name="bQueryUpdateTimeToFlag">最大更新日時条件フラグ</param>
        /// <param name="nQueryUpdateTimeTo">最大更新日時 UNIX時刻（秒）</param>         
        /// <param name="bQueryCreateTimeFromFlag">最小作成日時条件フラグ</param>
        /// <param name="nQueryCreateTimeFrom">最小作成日時 UNIX時刻（秒）</param>       
        /// <param name="bQueryCreateTimeToFlag">最大作成日時条件フラグ</param>
        /// <param name="nQueryCreateTimeTo">最大作成日時 UNIX時刻（秒）</param>         
        /// <param name="bQueryCreateTimeOrFlag">作成日時OR演算フラグ</param>
        /// <param name="nSendDetailCount">ファイル詳細送信件数</param>                 
        /// <param name="dicQuerySearchFolder">検索条件フォルダリスト</param>
        /// <param name="listIgnoreFolderMftRecordNo">除外フォルダMFTレコード番号リスト</param>
        /// <param name="listResultIgnoreFolder">結果除外フォルダリスト</param>
        /// <param name="listFileInfo">ファイル情報リスト</param>
        /// <param name="nFileInfoListSortOrder">ファイル情報リストのソート組み合わせ番号</param>
        /// <param name="ctsSearchCancel">検索キャンセルToken</param>
        /// <returns></returns>
        public int CreateResultFileList(
            byte[] byteFileNameSortList,
            int nFileNameSortListByte,
            int nThreadCount,
            string sSearchHexString,
            bool bWildCard,
            SEARCH_SORT_COLUMN_TYPE searchSortColumnType,
            bool bSortOrderAsc,
            ushort nQueryFileAttributeFilter,
            bool bQueryFileSizeMinFlag,
            Int64 nQueryFileSizeMin,
            bool bQueryFileSizeMaxFlag,
            Int64 nQueryFileSizeMax,
            bool bQueryUpdateTimeFromFlag,
            UInt32 nQueryUpdateTimeFrom,
            bool bQueryUpdateTimeToFlag,
            UInt32 nQueryUpdateTimeTo,
            bool bQueryCreateTimeFromFlag,
            UInt32 nQueryCreateTimeFrom,
            bool bQueryCreateTimeToFlag,
            UInt32 nQueryCreateTimeTo,
            bool bQueryCreateTimeOrFlag,
            int nSendDetailCount,
            Dictionary<byte, SortedSet<int>> dicQuerySearchFolder,
            Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo,
            Dictionary<byte, SortedSet<int>> listResultIgnoreFolder,
            ref clsDataFormat.clsSearchResultDataFileInfoValue[] listFileInfo,
            ref int[] nFileInfoListSortOrder, ref System.Threading.CancellationTokenSource ctsSearchCancel)
        {
            // Forwards all 28 arguments in the declared order. Each size and time bound comes with
            // its own bool flag, and the time bounds are UInt32, several documented as UNIX
            // seconds. Folder filters are per-drive sorted sets of record numbers. The result
            // array, the sort order array and the cancellation token source go by ref, and the int
            // result comes straight from the Function.
            return CreateResultFileListFunction(byteFileNameSortList, nFileNameSortListByte, nThreadCount, sSearchHexString, bWildCard, searchSortColumnType, bSortOrderAsc, nQueryFileAttributeFilter, bQueryFileSizeMinFlag, nQueryFileSizeMin, bQueryFileSizeMaxFlag, nQueryFileSizeMax, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, bQueryCreateTimeOrFlag, nSendDetailCount, dicQuerySearchFolder, listIgnoreFolderMftRecordNo, listResultIgnoreFolder, ref listFileInfo, ref nFileInfoListSortOrder, ref ctsSearchCancel);
        }

        /// <summary>
        /// ファイル名ソートリストのどのポジションまで読んだかテーブルを作成する
        /// </summary>
        /// <param name="nAssignCount">割当件数</param>
        /// <param name="dicAssignSortFileListPos">ドライブ、親フォルダ毎の割当済みリスト位置</param>
        /// <returns></returns>
        public bool AssignSortFileListReadPos(int nAssignCount, ref SortedDictionary<int, Dictionary<int, int>> dicAssignSortFileListPos)
        {
            // nAssignCount is forwarded with a nested map passed by ref. Its outer
            // SortedDictionary and inner Dictionary are both keyed by int, and the summary
            // describes the values as list positions assigned per drive and parent folder.
            return AssignSortFileListReadPosFunction(nAssignCount, ref dicAssignSortFileListPos);
        }

        /// <summary>
        /// 検索条件フォルダから除外条件フォルダを除いたフォルダのMFTレコード番号リストを取得する
        /// フォルダ名で検索条件と除外条件の両方に一致するものが登録された場合に有効
        /// </summary>
        /// <param name="listIgnoreFolderMftRecordNo">除外フォルダMFTレコード番号リスト</param>
        /// <param name="dicJoinResultParentMftRecordNoList">親フォルダ結果数</param>
        /// <param name="dicIgnoreFolderMftRecordNoList">除外フォルダMFTレコード番号リスト（出力用）</param>
        /// <returns></returns>
        public bool GetIgnoreFolderMftRecordNoList(Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo, Dictionary<byte, SortedSet<int>> dicJoinResultParentMftRecordNoList, ref Dictionary<byte, SortedSet<int>> dicIgnoreFolderMftRecordNoList)
        {
            // Per the summary, the output is the search folders minus the excluded ones, which
            // matters only when a folder name meets both the search and the exclude conditions.
            // All three maps group record numbers per drive ID, and the output map goes by ref.
            return GetIgnoreFolderMftRecordNoListFunction(listIgnoreFolderMftRecordNo, dicJoinResultParentMftRecordNoList, ref dicIgnoreFolderMftRecordNoList);
        }

        /// <summary>
        /// パスフォルダソートリストをファイルに出力する
        /// </summary>
        /// <returns></returns>
        public bool WriteSortPathFolderList()
        {
            // Writing out the sort lists is one call per list. This one handles the path folder
            // list and returns its Function's bool.
            return WriteSortPathFolderListFunction();
        }

        /// <summary>
        /// フォルダ名ソートリストをファイルに出力する
        /// </summary>
        /// <returns></returns>
        public bool WriteSortFolderNameList()
        {
            // Writes the folder name sort list through its Function.
            return WriteSortFolderNameListFunction();
        }

        /// <summary>
        /// ファイル名ソートリストをファイルに出力する
        /// </summary>
        /// <returns></returns>
        public bool WriteSortFileNameList()
        {
            // Writes the file name sort list through its Function.
            return WriteSortFileNameListFunction();
        }

        /// <summary>
        /// 指定ドライブのファイルを全てDBに登録したかチェックする
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <returns></returns>
        public bool CheckAllFileRegistDatabase(byte byteDriveID)
        {
            // Returns the Function's bool for one drive ID. The wrapper itself reads and changes
            // no state.
            return CheckAllFileRegistDatabaseFunction(byteDriveID);
        }

        /// <summary>
        /// MFTデータベース作成スレッド用データ
        /// </summary>
        private class clsSortFileListThreadValue
        {
            /// <summary>
            /// An offset and a count marking a range within the sort list, both Int32.
            /// </summary>
            public Int32 nSortListOffset;
            public Int32 nSortListCount;
            /// <summary>
            /// A byte buffer kept on the instance, separate from the byteWorkMftRecord buffer
            /// further down.
            /// </summary>
            public byte[] byteWorkSortList;
            /// <summary>
            /// nChkPos, nGapPos and nMaxGapPos are Int32 positions, while nLoopCount and
            /// nMaxLoopCount below are Int64. The loop counters can therefore grow past the int
            /// range that the positions are held in.
            /// </summary>
            public Int32 nChkPos;
            public Int32 nGapPos;
            public Int32 nMaxGapPos;
            public Int64 nLoopCount;
            public Int64 nMaxLoopCount;
            /// <summary>
            /// A swap counter and a comparison result, both plain ints kept as fields. Their values
            /// persist on the object between any calls that receive it.
            /// </summary>
            public Int32 nSwapCount;
            public Int32 nCompare;
            public byte[] byteWorkMftRecord;
            /// <summary>
            /// The Src/Dest fields come in pairs that mirror one file name sort record: drive ID
            /// byte at offset 0, parent record number Int32 at 1, MFT record number Int32 at 5 and
            /// multi-file name index byte at 9, 10 bytes in all. This lets two records be held side
            /// by side.
            /// </summary>
            public byte byteSrcDriveID;
            public byte byteDestDriveID;
            public Int32 nSrcMftRecordNo;
            public Int32 nDestMftRecordNo;
            /// <summary>
            /// Multi-file name index values follow MULTI_FILENAME_LIST_INDEX: 0x00 for none, 0x01
            /// for the first name and 0xFF as the end marker. clsUpdateMultiFileValue starts its
            /// own index at 1.
            /// </summary>
            public byte byteSrcMultiFileNameIndex;
            public byte byteDestMultiFileNameIndex;
            /// <summary>
            /// ulong keys, the same 8-byte width as the FUZZY_FILENAME_HEAD field that opens a file
            /// name sort list block.
            /// </summary>
            public ulong nSrcKey;
            public ulong nDestKey;
            /// <summary>
            /// Position, buffer byte count and buffer offset of the fuzzy file name are kept
            /// separately for source and destination, so each side's place in its fuzzy name data
            /// is tracked on its own.
            /// </summary>
            public Int32 nSrcFuzzyFileNamePos;
            public Int32 nDestFuzzyFileNamePos;
            public Int32 nSrcParentMftRecordNo;
            public Int32 nDestParentMftRecordNo;
            public Int32 nSrcFuzzyFileNameBufBytes;
            public Int32 nDestFuzzyFileNameBufBytes;
            public Int32 nSrcFuzzyFileNameBufOffset;
            public Int32 nDestFuzzyFileNameBufOffset;
            /// <summary>
            /// Scratch values for comparing names one code at a time: a check count, a check
            /// position and a UInt16 code for each side. UInt16 is also the key type of
            /// dicFolderCharIndexList and dicFileCharIndexList.
            /// </summary>
            public Int32 nWorkCompareCheckCount;
            public Int32 nWorkCompareCheckPos;
            public ushort nWorkCompareSrcCode;
            public ushort nWorkCompareDestCode;
        }

        /// <summary>
        /// パスフォルダ検索スレッド用データ
        /// </summary>
        private class clsMatchFolderPathThreadValue
        {
            /// <summary>
            /// A result buffer and the number of bytes written into it so far. nNewResultBufBytes
            /// is a separate Int32 for a new size, so the written count and the array length need
            /// not agree.
            /// </summary>
            public byte[] byteResultBuf;
            public Int32 nResultBufWriteBytes;
            /// <summary>
            /// The start position and record count of the range this instance covers.
            /// </summary>
            public Int32 nStartRecordPos;
            public Int32 nMftRecordCount;
            /// <summary>
            /// A drive ID byte plus an Int32 record number matches the 5-byte path file record
            /// (drive ID at 0, record number at 1). The parent record number is held alongside it.
            /// </summary>
            public byte byteCheckDriveID;
            public Int32 nCheckMftRecordNo;
            public Int32 nCheckParentMftRecordNo;
            public Int32 nNewResultBufBytes;
            /// <summary>
            /// A read counter kept on the instance.
            /// </summary>
            public Int32 nWorkReadCount;
        }

        /// <summary>
        /// フォルダ名検索スレッド用データ
        /// </summary>
        private class clsMatchFolderNameThreadValue
        {
            /// <summary>
            /// The same result buffer and written-byte pair as in the path folder thread data.
            /// </summary>
            public byte[] byteResultBuf;
            public Int32 nResultBufWriteBytes;
            /// <summary>
            /// A start position and a count within the fuzzy head list.
            /// </summary>
            public Int32 nFuzzyHeadListStartPos;
            public Int32 nFuzzyHeadListCount;
            /// <summary>
            /// The current read position in the name sort list. The ulong fuzzy code below has the
            /// width of the 8-byte FUZZY_FILENAME_HEAD at offset 0 of a block. nSortListDataCount
            /// is an Int32 like the block's COUNT at offset 12.
            /// </summary>
            public Int32 nSortListReadPos;
            public ulong nSortListFuzzyCode;
            /// <summary>
            /// A position for the block's record list. Per SORT_NAME_LIST_POS, records begin 16
            /// bytes into a block, right after the count.
            /// </summary>
            public Int32 nSortListMftRecordPos;
            public Int32 nSortListDataCount;
            /// <summary>
            /// The drive ID and MFT record number of the entry being checked, followed by a new
            /// buffer size and a read counter.
            /// </summary>
            public byte byteCheckDriveID;
            public Int32 nCheckMftRecordNo;
            public Int32 nNewResultBufBytes;
            public Int32 nWorkReadCount;
        }

        /// <summary>
        /// あいまいファイル名検索スレッド用データ
        /// </summary>
        private class clsMatchFuzzyFileNameThreadValue
        {
            /// <summary>
            /// A read offset and a read count within the sort list.
            /// </summary>
            public Int32 nReadRecordOffset;
            public Int32 nReadCount;
            /// <summary>
            /// Matched output held as a sort-list-format byte buffer together with its used byte
            /// count.
            /// </summary>
            public byte[] byteMatchFileNameSortList;
            public Int32 nMatchFileNameSortListBytes;
            /// <summary>
            /// nWorkReadPos and the four fields after it hold one decoded 10-byte name record:
            /// drive ID at 0, parent record number at 1, MFT record number at 5 and multi-file name
            /// index at 9. For example, a record starting at byte 16 of a block has its MFT record
            /// number at byte 21 and its index at byte 25.
            /// </summary>
            public Int32 nWorkReadPos;
            public byte byteWorkDriveID;
            public Int32 nWorkParentMftRecordNo;
            public Int32 nWorkMftRecordNo;
            public byte byteWorkMultiFileNameIndex;
            /// <summary>
            /// A fuzzy file name buffer with its byte count and a read position, plus a separate
            /// conversion position.
            /// </summary>
            public byte[] byteWorkFuzzyFileNameBuf;
            public Int32 nWorkFuzzyFileNameBufBytes;
            public Int32 nWorkFuzzyFileNamePos;
            public Int32 nWorkConvPos;
            /// <summary>
            /// Each instance creates its own StringBuilder. StringBuilder is not synchronized, so a
            /// per-instance builder means separate workers never write into one shared builder.
            /// </summary>
            public StringBuilder sbWorkHexString = new StringBuilder();
        }

        /// <summary>
        /// 更新ファイル情報前方一致検索スレッド用データ
        /// </summary>
        private class clsMatchUpdateFileNameThreadValue
        {
            /// <summary>
            /// An array of record numbers to check and a position within it.
            /// </summary>
            public Int32[] nCheckMftRecordNoList;
            public Int32 nWorkCheckPos;
            /// <summary>
            /// The record number and the character position currently being examined.
            /// </summary>
            public Int32 nMftRecordNo;
            public Int32 nCharPos;
            /// <summary>
            /// Both sorted sets are created with the instance, so they start empty rather than
            /// null. One holds record numbers counted as containing a match and the other those
            /// counted as not matching.
            /// </summary>
            public SortedSet<Int32> sortedSetContainMftRecordNoList = new SortedSet<Int32>();
            public SortedSet<Int32> sortedSetUnmatchMftRecordNoList = new SortedSet<Int32>();
            /// <summary>
            /// A per-instance StringBuilder, as in the fuzzy file name thread data.
            /// </summary>
            public StringBuilder sbWorkHexString = new StringBuilder();
        }

        /// <summary>
        /// MFTデータベース用値
        /// </summary>
        public class clsMftDataValue
        {
            /// <summary>
            /// フォルダ情報
            /// key:MFTレコード番号, value:フォルダ情報
            /// </summary>
            public Dictionary<Int32, clsFolderInfoValue> dicFolderInfo = new Dictionary<Int32, clsFolderInfoValue>();

            /// <summary>
            /// フォルダ名のNgramインデックス
            /// key:フォルダ名のNgramインデックスコード, value:MFTレコード番号（親フォルダは除く）
            /// </summary>
            public Dictionary<UInt64, SortedSet<int>> dicFolderNameNgramIndex = new Dictionary<UInt64, SortedSet<int>>();

            /// <summary>
            /// ファイル名のNgramインデックスファイルの読み込み位置
            /// key:ファイル名のNgramインデックスコード, value:ファイル位置
            /// </summary>
            public Dictionary<UInt64, long> dicFileNameNgramFilePosList = new Dictionary<ulong, long>();

            /// <summary>
            /// 拡張子のセパレータファイルの読み込み位置
            /// key:拡張子の16進数文字列, value:ファイル位置
            /// </summary>
            public Dictionary<string, long> dicExtensionFilePosList = new Dictionary<string, long>();

            /// <summary>
            /// あいまいファイル名リスト
            /// 先頭
            /// </summary>
            public byte[] byteFuzzyFileNameHeadBuf = new byte[0];

            /// <summary>
            /// あいまいファイル名リスト
            /// 長さ
            /// </summary>
            public byte[] byteFuzzyFileNameLengthBuf = new byte[0];

            /// <summary>
            /// マルチファイル情報のリスト
            /// key:MFTレコード番号、マルチファイル名リストのインデックス, value:ファイル情報
            /// </summary>
            public Dictionary<Int32, Dictionary<byte, clsMultiFileInfoValue>> dicMultiFileInfoList = new Dictionary<int, Dictionary<byte, clsMultiFileInfoValue>>();

            /// <summary>
            /// フォルダ名文字コード別Ngramインデックス
            /// key:文字コード, value:フォルダファイル名Index（MFT_RECORD_LIST_VALUE_POS）
            /// </summary>
            public Dictionary<UInt16, HashSet<UInt64>> dicFolderCharIndexList = new Dictionary<UInt16, HashSet<UInt64>>();

            /// <summary>
            /// ファイル名文字コード別Ngramインデックス
            /// key:文字コード, value:フォルダファイル名Index（MFT_RECORD_LIST_VALUE_POS）
            /// </summary>
            public Dictionary<UInt16, HashSet<UInt64>> dicFileCharIndexList = new Dictionary<UInt16, HashSet<UInt64>>();

            /// 標準属性無しフォルダリスト
            public HashSet<int> hashNoStdAttributeFolderList = new HashSet<int>();

            /// 標準属性無しファイルリスト
            public HashSet<long> hashNoStdAttributeFileList = new HashSet<long>();
        }

        /// <summary>
        /// フォルダ情報値
        /// </summary>
        public class clsFolderInfoValue
        {
            /// <summary>
            /// フォルダ名
            /// </summary>
            public string sFolderName = "";

            /// <summary>
            /// 親フォルダのMFTレコード番号
            /// </summary>
            public Int32 nParentMftRecordNo;

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// ファイル属性
            /// </summary>
            public ushort nFileAttribute;

            /// <summary>
            /// 作成日時
            /// </summary>
            public UInt32 nCreateTime;

            /// <summary>
            /// 更新日時
            /// </summary>
            public UInt32 nUpdateTime;

            /// <summary>
            /// 親フォルダパスのMFTレコード番号リスト
            /// </summary>
            public Int32[] listParentFolderPathMftRecordNo;

            /// <summary>
            /// フォルダのフォルダ位置（ファイル位置）（パスフォルダソートリスト）
            /// </summary>
            public Int32 nSubSortPathFileListPos = -1;
        }

        /// <summary>
        /// マルチファイル情報値
        /// </summary>
        public class clsMultiFileInfoValue
        {
            /// <summary>
            /// ファイル名
            /// </summary>
            public string sFileName = "";

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// あいまいファイル名バイト数
            /// </summary>
            public Int32 nFuzzyFileNameBytes;

            /// <summary>
            /// 親フォルダのMFTレコード番号
            /// </summary>
            public Int32 nParentMftRecordNo;

            /// <summary>
            /// ファイル属性
            /// </summary>
            public UInt16 nFileAttribute;

            /// <summary>
            /// 作成日時
            /// </summary>
            public UInt32 nCreateTime;

            /// <summary>
            /// 更新日時
            /// </summary>
            public UInt32 nUpdateTime;

            /// <summary>
            /// ファイルサイズ
            /// </summary>
            public Int64 nFileSize;

            /// <summary>
            /// 拡張子のバイト数（拡張子の文字数）
            /// </summary>
            public Int32 nExtensionBytes;

            /// <summary>
            /// 短いパスファイル名
            /// </summary>
            public string sShortPathFileName = "";
        }

        /// <summary>
        /// MFTレコード番号範囲のレコードベース位置情報
        /// </summary>
        public class clsBasePosMftRecordRangeValue
        {
            /// <summary>
            /// 終了MFTレコード番号
            /// </summary>
            public int nEndMftRecordNo;

            /// <summary>
            /// 基準MFTレコード位置
            /// </summary>
            public long nBaseMftRecordPos;
        }

        /// <summary>
        /// 更新ファイル情報
        /// </summary>
        public class clsUpdateFileInfo
        {
            /// <summary>
            /// 更新ファイルMFTレコード番号リスト
            /// </summary>
            public SortedSet<int> listUpdateMftRecordNo;

            /// <summary>
            /// 更新ファイル名のNgramインデックス
            /// key:ファイル名のNgramインデックスコード, value:MFTレコード番号
            /// </summary>
            public Dictionary<UInt64, SortedSet<int>> dicUpdateFileNameNgramIndex;

            /// <summary>
            /// 更新ファイル名文字コード別Ngramインデックス
            /// key:文字コード, value:ファイルファイル名Index（UPDATE_SORT_FILELIST_VALUE_POS）
            /// </summary>
            public Dictionary<UInt16, HashSet<UInt64>> dicUpdateFileCharIndexList;

            /// <summary>
            /// 更新された拡張子のMFTレコード番号リスト
            /// key:拡張子の16進数文字列, value:MFTレコード番号
            /// </summary>
            public Dictionary<string, SortedSet<int>> dicUpdateExtensionList;

            /// <summary>
            /// 更新拡張子文字コード別ファイルリスト
            /// key:文字コード, value:拡張子の16進数文字列
            /// </summary>
            public Dictionary<UInt16, HashSet<string>> dicUpdateExtensionCharIndexList;

            /// <summary>
            /// 更新ファイル情報のリスト
            /// key:MFTレコード番号, value:更新ファイル情報
            /// </summary>
            public Dictionary<int, clsUpdateFileInfoValue> dicUpdateFileInfoValueList;
        }

        /// <summary>
        /// 更新ファイル情報値
        /// </summary>
        public class clsUpdateFileInfoValue
        {
            /// <summary>
            /// ドライブID
            /// </summary>
            public byte byteDriveID = 0xFF;

            /// <summary>
            /// ファイル名
            /// </summary>
            public string sFileName = "";

            /// <summary>
            /// 親フォルダのMFTレコード番号
            /// </summary>
            public int nParentMftRecordNo;

            /// <summary>
            /// MFTレコード番号
            /// </summary>
            public int nMftRecordNo;

            /// <summary>
            /// ファイル属性
            /// </summary>
            public UInt16 nFileAttribute;

            /// <summary>
            /// 作成日時
            /// </summary>
            public UInt32 nCreateTime;

            /// <summary>
            /// 更新日時
            /// </summary>
            public UInt32 nUpdateTime;

            /// <summary>
            /// ファイルサイズ
            /// </summary>
            public Int64 nFileSize;

            /// <summary>
            /// 拡張子のバイト数（拡張子の文字数）
            /// </summary>
            public int nExtensionBytes;

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// あいまいファイル名バイト数
            /// </summary>
            public int nFuzzyFileNameBytes;

            /// <summary>
            /// 削除フラグ
            /// </summary>
            public bool bDeleteFlag;
        }

        /// <summary>
        /// 更新ソートリスト値
        /// </summary>
        public class clsUpdateSortListValue
        {
            /// <summary>
            /// ドライブID
            /// </summary>
            public byte byteDriveID = 0xFF;

            /// <summary>
            /// ファイル名
            /// </summary>
            public string sFileName = "";

            /// <summary>
            /// 親フォルダのMFTレコード番号
            /// </summary>
            public int nParentMftRecordNo;

            /// <summary>
            /// MFTレコード番号
            /// </summary>
            public int nMftRecordNo;

            /// <summary>
            /// マルチファイル名リストのインデックス
            /// </summary>
            public byte byteMultiFileNameIndex;

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// あいまいファイル名バイト数
            /// </summary>
            public int nFuzzyFileNameBytes;

            /// <summary>
            /// リストのタイプ
            /// </summary>
            public UPDATE_SORT_LIST_TYPE updateSortListType;
                
            /// <summary>
            /// 変更前親フォルダのMFTレコード番号
            /// </summary>
            public int nBeforeParentMftRecordNo;

            /// <summary>
            /// 変更前マルチファイル名リストのインデックス
            /// </summary>
            public byte byteBeforeMultiFileNameIndex;

            /// <summary>
            /// 変更前あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteBeforeFuzzyFileName;

            /// <summary>
            /// 変更前あいまいファイル名バイト数
            /// </summary>
            public int nBeforeFuzzyFileNameBytes;
        }

        /// <summary>
        /// 更新マルチファイル情報値
        /// </summary>
        public class clsUpdateMultiFileValue
        {
            /// <summary>
            /// リストのタイプ
            /// </summary>
            public UPDATE_SORT_LIST_TYPE updateType;

            /// <summary>
            /// 親フォルダのMFTレコード番号
            /// </summary>
            public int nParentMftRecordNo;

            /// <summary>
            /// マルチファイル名リストのインデックス
            /// </summary>
            public byte byteMultiFileNameIndex = 1;

            /// <summary>
            /// ファイル名
            /// </summary>
            public string sFileName = "";

            /// <summary>
            /// ファイル属性
            /// </summary>
            public ushort nFileAttribute;

            /// <summary>
            /// 作成日時
            /// </summary>
            public UInt32 nCreateTime;

            /// <summary>
            /// 更新日時
            /// </summary>
            public UInt32 nUpdateTime;

            /// <summary>
            /// ファイルサイズ
            /// </summary>
            public Int64 nFileSize;

            /// <summary>
            /// 拡張子のバイト数（拡張子の文字数）
            /// </summary>
            public int nExtensionBytes;

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileName;

            /// <summary>
            /// あいまいファイル名バイト数
            /// </summary>
            public int nFuzzyFileNameBytes;
        }

        /// <summary>
        /// 取得MFTデータ値
        /// </summary>
        public class clsGetMftDataValue
        {
            /// <summary>
            /// ドライブID
            /// </summary>
            public byte byteDriveID = 0xFF;

            /// <summary>
            /// 一時あいまいファイル名ファイルパス
            /// </summary>
            public string sTemporaryFuzzyFileNamePath = "";

            /// <summary>
            /// MFTレコード数
            /// </summary>
            public int nDriveMftRecordCount;

            /// <summary>
            /// フォルダのMFTレコード番号リスト
            /// </summary>
            public byte[] byteFolderMftRecordNoList;

            /// <summary>
            /// フォルダのMFTレコード番号リスト件数
            /// </summary>
            public int nFolderMftRecordNoListCount;

            /// <summary>
            /// ファイルのMFTレコード番号リスト
            /// </summary>
            public byte[] byteFileMftRecordNoList;

            /// <summary>
            /// ファイルのMFTレコード番号リスト件数
            /// </summary>
            public int nFileMftRecordNoListCount;

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileNameBuf;

            /// <summary>
            /// 一時あいまいファイル名バイトリストバイト数
            /// </summary>
            public int nTemporaryFuzzyFileNameBytes;

            /// <summary>
            /// あいまいファイル名バイトリスト
            /// </summary>
            public byte[] byteFuzzyFileNamePosList;

            /// <summary>
            /// フォルダの先頭ヘッダ件数リスト
            /// </summary>
            public Dictionary<UInt64, Int32> dicFuzzyFolderNameHeadCount;

            /// <summary>
            /// ファイルの先頭ヘッダ件数リスト
            /// </summary>
            public Dictionary<UInt64, Int32> dicFuzzyFileNameHeadCount;
        }

        /// <summary>
        /// MFTレコードリスト値位置
        /// </summary>
        public enum MFT_RECORD_LIST_VALUE_POS
        {
            /// <summary>ドライブID（byte）</summary>
            DRIVE_ID = 0,
            /// <summary>親フォルダのMFTレコード番号（Int32）</summary>
            PARENT_MFT_RECORD_NO = 1,
            /// <summary>MFTレコード番号（Int32）</summary>
            MFT_RECORD_NO = 5,
            /// <summary>マルチファイル名リストのインデックス（byte）</summary>
            MULTI_FILENAME_LIST_INDEX = 9,
        }

        /// <summary>
        /// パスフォルダソートリストの値位置
        /// </summary>
        private enum SORT_PATH_FOLDER_LIST_VALUE_POS
        {
            /// <summary>ドライブID（Int32）</summary>
            DRIVE_ID = 0,
            /// <summary>フォルダのMFTレコード番号（Int32）</summary>
            FOLDER_MFT_RECORD_NO = 1,
        }

        /// <summary>
        /// ファイル名ソートリストの値位置
        /// </summary>
        public enum SORT_NAME_LIST_POS
        {
            /// <summary>あいまいファイル名 ファイル名のIndex（ulong）</summary>
            FUZZY_FILENAME_HEAD = 0,
            /// <summary>確保数（int）</summary>
            CAPACITY = 8,
            /// <summary>数（int）</summary>
            COUNT = 12,
            /// <summary>レコードリスト（SORT_NAME_LIST_RECORD_POS）</summary>
            RECORD_LIST = 16,
        }

        /// <summary>
        /// ファイル名ソートリストの値位置
        /// </summary>
        public enum SORT_NAME_LIST_RECORD_POS
        {
            /// <summary>ドライブID（byte）</summary>
            DRIVE_ID = 0,
            /// <summary>親フォルダのMFTレコード番号（Int32）</summary>
            PARENT_MFT_RECORD_NO = 1,
            /// <summary>MFTレコード番号（Int32）</summary>
            MFT_RECORD_NO = 5,
            /// <summary>マルチファイル名リストのインデックス（byte）</summary>
            MULTI_FILENAME_LIST_INDEX = 9,
        }

        /// <summary>
        /// パスファイルソートリストの値位置
        /// </summary>
        private enum SORT_PATH_FILE_LIST_POS
        {
            /// <summary>親フォルダのドライブID（byte）</summary>
            PARENT_DRIVE_ID = 0,
            /// <summary>親フォルダのMFTレコード番号（Int32）</summary>
            PARENT_MFT_RECORD_NO = 1,
            /// <summary>確保数（Int32）</summary>
            CAPACITY = 5,
            /// <summary>数（Int32）</summary>
            COUNT = 9,
            /// <summary>レコードリスト（SORT_PATH_FILE_LIST_RECORD_POS）</summary>
            RECORD_LIST = 13,
        }
        
        /// <summary>
        /// パスファイルソートリストの値位置
        /// </summary>
        private enum SORT_PATH_FILE_LIST_RECORD_POS
        {
            /// <summary>ドライブID（byte）</summary>
            DRIVE_ID = 0,
            /// <summary>MFTレコード番号（Int32）</summary>
            MFT_RECORD_NO = 1,
        }

        /// <summary>
        /// ソートリストのタイプ
        /// </summary>
        private enum SORT_LIST_TYPE
        {
            /// <summary>
            /// パスリスト
            /// </summary>
            PATH,

            /// <summary>
            /// ファイル名リスト
            /// </summary>
            FILENAME
        }

        /// <summary>
        /// ファイル名ソートリストの値バイト数
        /// </summary>
        public enum SORT_NAME_LIST_BYTES
        {
            /// <summary>あいまいファイル名（ulong）</summary>
            FUZZY_FILENAME_HEAD = 8,
            /// <summary>確保数（int）</summary>
            CAPACITY = 4,
            /// <summary>数（int）</summary>
            COUNT = 4,
        }

        /// <summary>
        /// ファイル名ソートリストのレコードバイト数
        /// </summary>
        public enum SORT_NAME_LIST_RECORD_BYTES
        {
            /// <summary>ドライブID（byte）</summary>
            DRIVE_ID = 1,
            /// <summary>親フォルダのMFTレコード番号（Int32）</summary>
            PARENT_MFT_RECORD_NO = 4,
            /// <summary>MFTレコード番号（Int32）</summary>
            MFT_RECORD_NO = 4,
            /// <summary>マルチファイル名リストのインデックス（byte）</summary>
            MULTI_FILENAME_LIST_INDEX = 1,
        }

        /// <summary>
        /// パスファイルソートリストの値バイト数
        /// </summary>
        private enum SORT_PATH_FILE_LIST_BYTES
        {
            /// <summary>親フォルダのドライブID（byte）</summary>
            PARENT_DRIVE_ID = 1,
            /// <summary>親フォルダのMFTレコード番号（Int32）</summary>
            PARENT_MFT_RECORD_NO = 4,
            /// <summary>確保数（Int32）</summary>
            CAPACITY = 4,
            /// <summary>数（Int32）</summary>
            COUNT = 4,
        }

        /// <summary>
        /// パスファイルソートリストのチャンクを分けて読み込んだレコードバイト数
        /// </summary>
        private enum SORT_PATH_FILE_LIST_RECORD_BYTES
        {
            /// <summary>親フォルダのドライブID（byte）</summary>
            DRIVE_ID = 1,
            /// <summary>親フォルダのMFTレコード番号（Int32）</summary>
            MFT_RECORD_NO = 4,
        }

        /// <summary>
        /// マルチファイル名リストのインデックス
        /// </summary>
        public enum MULTI_FILENAME_LIST_INDEX : byte
        {
            /// <summary>
            /// 無し
            /// </summary>
            NONE = 0x00,

            /// <summary>
            /// 先頭
            /// </summary>
            START = 0x01,

            /// <summary>
            /// 終端
            /// </summary>
            END = 0xFF,
        }

        /// <summary>
        /// 更新ソートリストのタイプ
        /// </summary>
        public enum UPDATE_SORT_LIST_TYPE
        {
            /// <summary>
            /// 追加
            /// </summary>
            ADD,

            /// <summary>
            /// 更新
            /// </summary>
            UPDATE,

            /// <summary>
            /// 削除
            /// </summary>
            DELETE,
        }

        /// <summary>
        /// 作成INDEX進捗率値
        /// </summary>
        private enum CREATE_INDEX_PROGRESS
        {
            /// <summary>初期化</summary>
            INIT = 5,
            /// <summary>パスフォルダ</summary>
            PATH_FOLDER = 10,
            /// <summary>フォルダ名</summary>
            NAME_FOLDER = 20,
            /// <summary>ファイル名</summary>
            NAME_FILE = 30,
            /// <summary>パスファイル</summary>
            PATH_FILE = 80,
            /// <summary>完了</summary>
            COMPLATE = 100,
        }
    }
}
