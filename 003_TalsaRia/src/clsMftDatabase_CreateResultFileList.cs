/*
 * Filters packed search-hit records by folder, name pattern and file details, then builds an
 * ordered list of file entries from them. Both methods read records in 10-byte units, with a drive
 * ID in byte 0 and a 4-byte little-endian MFT record number in bytes 5..8.
 * MatchNameSortFolderListThread is one worker of a split run: each call walks its own slice of
 * nFuzzyFolderNameHeadCodeList and writes matching folder-list entries only into its own element
 * of the shared threadValue array. CreateResultFileListFunction runs its stages in a fixed order:
 * folder filtering, optional parallel regex matching through CreateResultFileInfoThread, optional
 * path sort, detail expansion with filters, then ordering. It returns the visible entry count and
 * its index array nSortOrder, or -1.
 */
namespace TalsaRia {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using common;
  using System.Threading.Tasks;
  using System.Threading;
  using System.Text.RegularExpressions;
  using System.Windows.Forms;
  using System.Diagnostics;
  using Microsoft.VisualBasic;
  using System.Net.Security;
  using Microsoft.Win32.SafeHandles;
  using System.Security.Cryptography;

  public partial class clsMftDatabase {
    /*
     * 一致ファイル名ソート済リストマッチング（マルチスレッド）
     */
    private bool MatchNameSortFolderListThread(int nThreadNo, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicFolderMftRecordNoList, int nTotalCount, ref clsMatchFolderNameThreadValue[] threadValue)
    {
      // Handles the slice [nFuzzyHeadListStartPos, nFuzzyHeadListStartPos + nFuzzyHeadListCount)
      // of the head-code list and returns false only when an exception is caught. All working
      // values sit in threadValue[nThreadNo], so parallel callers do not share state as long as
      // each passes a distinct nThreadNo.
      try {
        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリストマッチング（マルチスレッド） : スレッド番号=" + nThreadNo.ToString() + "  開始位置=" + threadValue[nThreadNo].nFuzzyHeadListStartPos.ToString() +  "  処理件数=" + threadValue[nThreadNo].nFuzzyHeadListCount.ToString() + "件");

        // スレッド値初期化
        if (threadValue[nThreadNo].nFuzzyHeadListCount <= 0) {
          // An empty slice returns before byteResultBuf and nResultBufWriteBytes are assigned, so
          // this thread's element keeps whatever values it held before.
          return true;
        }

        // Starts at 10 bytes per record of nTotalCount. The growth step below is also a multiple
        // of 10, so the buffer length stays a multiple of 10.
        threadValue[nThreadNo].byteResultBuf = new byte[10 * nTotalCount];  // MFTレコード番号総数バイト数確保
        threadValue[nThreadNo].nResultBufWriteBytes = 0;  // 検索結果格納領域書き込みバイト数初期化

        // The loop counter lives in the thread value rather than a local, so it can be read from
        // outside after the call.
        threadValue[nThreadNo].nWorkReadCount = threadValue[nThreadNo].nFuzzyHeadListStartPos;  // 作業用読み込み件数
        while (threadValue[nThreadNo].nWorkReadCount < (threadValue[nThreadNo].nFuzzyHeadListStartPos + threadValue[nThreadNo].nFuzzyHeadListCount)) {  // スレッド指定件数分繰り返し
          // あいまい検索フォルダ名見出し別格納位置取得
          if (!this.dicFuzzyFolderNameHeadCodePosList.ContainsKey(this.nFuzzyFolderNameHeadCodeList[threadValue[nThreadNo].nWorkReadCount])) {  // ファイル名先頭文字コードが不一致の場合
            // A head code with no stored position is logged and skipped. The slice continues
            // instead of failing.
            clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索フォルダ名見出し別格納位置取得エラー : 0x" + this.nFuzzyFolderNameHeadCodeList[threadValue[nThreadNo].nWorkReadCount].ToString("X"));
            threadValue[nThreadNo].nWorkReadCount++;  // 作業用読み込み件数更新
            continue;
          }

          // The stored position is a byte offset into byteSortFolderNameList where this head
          // code's block begins.
          threadValue[nThreadNo].nSortListReadPos = this.dicFuzzyFolderNameHeadCodePosList[this.nFuzzyFolderNameHeadCodeList[threadValue[nThreadNo].nWorkReadCount]];  // あいまい検索フォルダ名見出し別格納位置リスト 格納位置取得

          // あいまい検索フォルダ名見出し ファイル名見出し別格納位置リスト参照
          threadValue[nThreadNo].nSortListFuzzyCode = (ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos] + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 1] << 8) + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 2] << 16) + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 3] << 24) + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 4] << 32) + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 5] << 40) + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 6] << 48) + ((ulong)this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + 7] << 56);  // 対象ファイル名見出し読み込み
          // The block starts with the head code as 8 little-endian bytes. Reading it back checks
          // that the position table and the sorted list agree. On a mismatch the block is skipped,
          // so no entries are read from the wrong place.
          if (threadValue[nThreadNo].nSortListFuzzyCode != this.nFuzzyFolderNameHeadCodeList[threadValue[nThreadNo].nWorkReadCount]) {  // ファイル名先頭文字コード指定が不一致の場合
            clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索フォルダ名見出し不一致 : 取得コード=0x" + this.nFuzzyFolderNameHeadCodeList[threadValue[nThreadNo].nWorkReadCount].ToString("X") + "  あいまい検索フォルダ名見出し別格納位置=" + threadValue[nThreadNo].nSortListReadPos.ToString() + "  ファイル名順ソートフォルダリスト 登録コード=0x" + threadValue[nThreadNo].nSortListFuzzyCode.ToString("X"));
            threadValue[nThreadNo].nWorkReadCount++;  // 作業用読み込み件数更新
            continue;
          }

          // ファイル名順ソートフォルダリスト ファイル名見出し内容取得
          threadValue[nThreadNo].nSortListDataCount = this.byteSortFolderNameList[((threadValue[nThreadNo].nSortListReadPos + 12))] + (this.byteSortFolderNameList[((threadValue[nThreadNo].nSortListReadPos + 12) + 1)] << 8) + (this.byteSortFolderNameList[((threadValue[nThreadNo].nSortListReadPos + 12) + 2)] << 16) + (this.byteSortFolderNameList[((threadValue[nThreadNo].nSortListReadPos + 12) + 3)] << 24);  // ドライブ別MFTレコード番号リスト数

          // Bytes 12..15 of the block, read just above, give the entry count. Entries of 10 bytes
          // follow from block offset 16. For example, entry 2 starts at block position + 16 + 20 =
          // +36.
          threadValue[nThreadNo].nSortListMftRecordPos = 0;  // 対象ファイル名見出し MFTレコード番号リスト位置
          while (threadValue[nThreadNo].nSortListMftRecordPos < threadValue[nThreadNo].nSortListDataCount) {  // ドライブ別MFTレコード番号リスト数分処理
            // Byte 0 of the entry is the drive ID. Entries on drives absent from
            // dicFolderMftRecordNoList are skipped without reading their record number.
            threadValue[nThreadNo].byteCheckDriveID = this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + (16 + threadValue[nThreadNo].nSortListMftRecordPos * 10)];
            if (dicFolderMftRecordNoList.ContainsKey(threadValue[nThreadNo].byteCheckDriveID)) {
              // Bytes 5..8 of the entry, little-endian, give the MFT record number that is looked
              // up in that drive's set.
              threadValue[nThreadNo].nCheckMftRecordNo = this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + (16 + threadValue[nThreadNo].nSortListMftRecordPos * 10) + 5] + (this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + (16 + threadValue[nThreadNo].nSortListMftRecordPos * 10) + 5 + 1] << 8) + (this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + (16 + threadValue[nThreadNo].nSortListMftRecordPos * 10) + 5 + 2] << 16) + (this.byteSortFolderNameList[threadValue[nThreadNo].nSortListReadPos + (16 + threadValue[nThreadNo].nSortListMftRecordPos * 10) + 5 + 3] << 24);

              if (dicFolderMftRecordNoList[threadValue[nThreadNo].byteCheckDriveID].Contains(threadValue[nThreadNo].nCheckMftRecordNo)) {  // MFTレコード番号リストに含まれている場合
                // Both the length and the write offset are multiples of 10, so growth is needed
                // only when the offset reaches the length exactly. A full 10-byte copy then always
                // fits. For example, with nTotalCount 3 the fourth match grows the buffer from 30
                // to 1000030 bytes.
                if (threadValue[nThreadNo].byteResultBuf.Length <= threadValue[nThreadNo].nResultBufWriteBytes) {  // 検索結果格納領域 拡張確認
                  threadValue[nThreadNo].nNewResultBufBytes = threadValue[nThreadNo].nResultBufWriteBytes + 1000000;
                  clsLogger.WriteLog(LogLevel.ERROR, "ファイル名順ソートフォルダリストマッチング 検索結果格納領域サイズ拡張 : " + threadValue[nThreadNo].byteResultBuf.Length.ToString() + "バイト→" + threadValue[nThreadNo].nNewResultBufBytes.ToString() + "バイト");
                  Array.Resize(ref threadValue[nThreadNo].byteResultBuf, threadValue[nThreadNo].nNewResultBufBytes);  // 検索結果格納領域サイズ拡張
                }
                // The whole 10-byte entry is copied unchanged. Matches therefore keep the order
                // they have inside each block, and blocks follow the order of the slice.
                Array.Copy(this.byteSortFolderNameList, threadValue[nThreadNo].nSortListReadPos + (16 + threadValue[nThreadNo].nSortListMftRecordPos * 10), threadValue[nThreadNo].byteResultBuf, threadValue[nThreadNo].nResultBufWriteBytes, 10);
                threadValue[nThreadNo].nResultBufWriteBytes += 10;
              }
            }
            threadValue[nThreadNo].nSortListMftRecordPos++;
          }
          threadValue[nThreadNo].nWorkReadCount++;  // 作業用読み込み件数更新
        }
        // Success returns true even when head codes were skipped with logged errors.
        return true;
      } catch (Exception ex) {
        StackTrace objStackTrace = new StackTrace();
        // Besides the exception, the current stack is logged, and false is returned so the caller
        // can tell this worker failed.
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        return false;
      }
    }
    /*
     * ファイル一覧作成
     */
    private int CreateResultFileListFunction(System.Byte[] byteJoinFileNameSortList, int nJoinFileNameSortListByte, int nThreadCount, string sSearchHexString, bool bWildCard, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, System.UInt16 nQueryFileAttributeFilter, bool bQueryFileSizeMinFlag, long nQueryFileSizeMin, bool bQueryFileSizeMaxFlag, long nQueryFileSizeMax, bool bQueryUpdateTimeFromFlag, System.UInt32 nQueryUpdateTimeFrom, bool bQueryUpdateTimeToFlag, System.UInt32 nQueryUpdateTimeTo, bool bQueryCreateTimeFromFlag, System.UInt32 nQueryCreateTimeFrom, bool bQueryCreateTimeToFlag, System.UInt32 nQueryCreateTimeTo, bool bQueryCreateTimeOrFlag, int nSendDetailCount, Dictionary<byte, SortedSet<int>> dicQuerySearchFolder, Dictionary<byte, SortedSet<int>> dicIgnoreFolderList, Dictionary<byte, SortedSet<int>> dicIgnoreSubFolderList, ref clsDataFormat.clsSearchResultDataFileInfoValue[] listFileInfo, ref int[] nSortOrder, ref CancellationTokenSource ctsSearchCancel)
    {
      // Parameters from nQueryFileAttributeFilter onward are detail filters, and each is applied
      // only when its flag is set or the filter is non-zero. dicQuerySearchFolder is used without
      // a null check, while both ignore lists may be null. listFileInfo and nSortOrder are
      // replaced only when at least one record survives the name stage.
      byte[] byteMatchMftRecordList;
      int nMatchMftRecordListBytes;
      int nRead;
      byte byteDriveID;
      int nParentMftRecordNo, nMftRecordNo;
      byte byteMultiFileNameIndex;
      System.Text.RegularExpressions.Regex regexSearchWord;
      int nFuzzyFileNameCacheBufBytes;
      clsMatchFuzzyFileNameThreadValue[] matchFuzzyFileNameThreadValueList = null;
      byte[] byteFuzzyFileNameCacheBuf = null;
      Dictionary<byte, Dictionary<int, int>> dicFuzzyFileNameCachePos = new Dictionary<byte, Dictionary<int, int>>();
      HashSet<ulong> hashAddMftRecordNoList = null;

      try {
        // This counts entries that pass the detail filters. It is also the next free slot in
        // listFileInfo and the return value.
        int nListFileInfoCount = 0;  // 一覧表示ファイル件数初期化

        /*
         * あいまい検索ファイル名キャッシュ取得対象ドライブリスト／「あいまい検索ファイル名判定」実施対象MFTレコード番号リスト作成処理
         */
        clsLogger.WriteLog(LogLevel.DEBUG, "ソート済ファイル情報リスト作成 : あいまい検索ファイル名判定対象／読み込み対象MFTレコード番号リスト作成開始");
        // Per drive, this holds the record numbers whose cached fuzzy file names are requested
        // before regex matching.
        System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicFuzzyFileNameCacheDrive = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();  // あいまい検索ファイル名キャッシュ取得対象ドライブリスト
        // Sized to the whole input, because at most every input record survives the folder check.
        byteMatchMftRecordList = new byte[nJoinFileNameSortListByte];  // 「あいまい検索ファイル名判定」対象MFTレコード番号リスト配列作成
        nMatchMftRecordListBytes = 0;  // 「あいまい検索ファイル名判定」対象MFTレコード番号リスト配列使用バイト数初期化
        bool bAddMftRecord = true;  // MFTレコード番号登録フラグ
        bool bAddFuzzyFileNameCacheDrive = true;  // ドライブ登録フラグ
        // The input is walked in 10-byte records. Any trailing bytes short of a full record are
        // still read from the start of a record, so nJoinFileNameSortListByte is expected to be a
        // multiple of 10.
        for (nRead = 0; nRead < nJoinFileNameSortListByte; nRead += 10) {
          byteDriveID = byteJoinFileNameSortList[nRead];
          // Bytes 1..4 hold the parent folder's MFT record number, little-endian.
          nParentMftRecordNo = byteJoinFileNameSortList[nRead + 1] + (byteJoinFileNameSortList[nRead + 1 + 1] << 8) + (byteJoinFileNameSortList[nRead + 1 + 2] << 16) + (byteJoinFileNameSortList[nRead + 1 + 3] << 24);
          nMftRecordNo = byteJoinFileNameSortList[nRead + 5] + (byteJoinFileNameSortList[nRead + 5 + 1] << 8) + (byteJoinFileNameSortList[nRead + 5 + 2] << 16) + (byteJoinFileNameSortList[nRead + 5 + 3] << 24);
          // Byte 9 is the multi file name index. Zero marks the entry that is eligible for the
          // name cache below.
          byteMultiFileNameIndex = byteJoinFileNameSortList[nRead + 9];
          bAddMftRecord = true;

          // 親フォルダは対象フォルダリスト／子フォルダ対象外リストチェック
          if (dicQuerySearchFolder.Count > 0) {
            // 対象フォルダリスト設定有の場合は、対象フォルダリストのみ対象とする
            bAddMftRecord = false;
            // A non-empty target folder list takes priority: only records whose direct parent is
            // listed pass, and both ignore lists are not consulted at all.
            if (dicQuerySearchFolder.ContainsKey(byteDriveID) && dicQuerySearchFolder[byteDriveID].Contains(nParentMftRecordNo)) {
              // 親フォルダが対象フォルダリストに含まれている場合
              bAddMftRecord = true;
            }
          } else {
            bAddMftRecord = true;

            // Without target folders, a record is dropped when its parent is in either ignore list
            // for its drive. Both lists are checked against the direct parent only.
            if ((dicIgnoreFolderList != null) && dicIgnoreFolderList.ContainsKey(byteDriveID) && dicIgnoreFolderList[byteDriveID].Contains(nParentMftRecordNo)) {
              // 親フォルダが除外フォルダリストに含まれている場合
              bAddMftRecord = false;  // 「あいまい検索ファイル名判定」実施対象外
            }
            if (bAddMftRecord && (dicIgnoreSubFolderList != null) && dicIgnoreSubFolderList.ContainsKey(byteDriveID) && dicIgnoreSubFolderList[byteDriveID].Contains(nParentMftRecordNo)) {
              // 親フォルダが除外子フォルダリストに含まれている場合
              bAddMftRecord = false;  // 「あいまい検索ファイル名判定」実施対象外
            }
          }

          if (bAddMftRecord == true) {
            // 対象MFTレコード番号追加
            Array.Copy(byteJoinFileNameSortList, nRead, byteMatchMftRecordList, nMatchMftRecordListBytes, 10);
            nMatchMftRecordListBytes += 10;  // 使用バイト数更新

            // ドライブあいまい検索ファイル名キャッシュ取得対象チェック
            bAddFuzzyFileNameCacheDrive = true;  // 登録区分初期化
            // Records with a non-zero multi file name index, or with an entry in updateFileInfo
            // for that drive, are matched but not added to the cache request.
            if (byteMultiFileNameIndex != 0) {
              bAddFuzzyFileNameCacheDrive = false;  // マルチファイル名は対象外
            } else if ((this.updateFileInfo != null) && this.updateFileInfo.ContainsKey(byteDriveID) && this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList != null && this.updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo)) {
              // 更新ファイルリスト登録有の場合
              bAddFuzzyFileNameCacheDrive = false;  // あいまい検索ファイル名キャッシュ取得対象外
            }

            // Only records that pass the folder check reach here, so the cache request is limited
            // to records that can still appear in the result.
            if (bAddFuzzyFileNameCacheDrive) {
              // ドライブあいまい検索ファイル名キャッシュ取得対象追加
              if (!dicFuzzyFileNameCacheDrive.ContainsKey(byteDriveID)) {  // ドライブ登録無ならば
                dicFuzzyFileNameCacheDrive.Add(byteDriveID, new SortedSet<int>());  // ドライブ別MFTレコード番号リスト作成
              }
              // SortedSet ignores duplicates, so a record number seen twice is requested once.
              dicFuzzyFileNameCacheDrive[byteDriveID].Add(nMftRecordNo);  // MFTレコード番号リスト登録
            }
          }
        }
        clsLogger.WriteLog(LogLevel.DEBUG, "ソート済ファイル情報リスト作成 : あいまい検索ファイル名判定対象／読み込み対象MFTレコード番号リスト作成完了");

        /*
         * あいまい検索ファイル名判定処理
         */
        System.Byte[] byteMatchFileNameSortList = new byte[nMatchMftRecordListBytes];  // あいまい検索ファイル名判定結果格納配列
        // Tracks the bytes used in byteMatchFileNameSortList, which has the same capacity as the
        // folder-filtered list.
        int nMatchFileNameSortListBytes = 0;  // あいまい検索ファイル名判定結果格納配列使用バイト数

        // A search string of at most 8 characters with no wildcard skips the cache and regex stage
        // entirely. Every folder-filtered record is then taken as a name match, and this path has
        // no cancellation check.
        if (((sSearchHexString.Length <= 8) && (!bWildCard))) {
          // 検索条件「長さがあいまい検索コード２文字以下」「ワイルドカード利用無」の場合
          Array.Copy(byteMatchMftRecordList, 0, byteMatchFileNameSortList, 0, nMatchMftRecordListBytes);
          nMatchFileNameSortListBytes = nMatchMftRecordListBytes;  // あいまい検索ファイル名判定結果格納配列使用バイト数更新
        } else {
          /*
           * あいまい検索ファイル名キャッシュ取得処理
           */
          clsLogger.WriteLog(LogLevel.DEBUG, "ソート済ファイル情報リスト作成 : あいまい検索ファイル名キャッシュ取得開始");
          // GetFuzzyFileNameCache appends each drive's data to one shared buffer. It advances this
          // byte count and records positions in dicFuzzyFileNameCachePos.
          nFuzzyFileNameCacheBufBytes = 0;  // あいまい検索ファイル名キャッシュ取得領域使用バイト数初期化
          int nBeforeFuzzyFileNameCacheBufBytes;
          foreach (byte byteDrive in dicFuzzyFileNameCacheDrive.Keys) {
            nBeforeFuzzyFileNameCacheBufBytes = nFuzzyFileNameCacheBufBytes;
            // Drives are fetched one after another because each call extends the same buffer and
            // position map through ref.
            if (!this.databaseFile.GetFuzzyFileNameCache(byteDrive, dicFuzzyFileNameCacheDrive[byteDrive], ref byteFuzzyFileNameCacheBuf, ref nFuzzyFileNameCacheBufBytes, ref dicFuzzyFileNameCachePos)) {
              clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名キャッシュ取得エラー発生 : " + clsDriveID.GetDriveLetter(byteDrive));
              if (dicFuzzyFileNameCachePos.ContainsKey(byteDrive)) {
                dicFuzzyFileNameCachePos.Remove(byteDrive);  // ドライブ登録削除
              }
              // On failure the drive's positions are removed and the byte count is rewound, so the
              // next drive overwrites any partial data. The failed drive's records then have no
              // cached names during matching.
              nFuzzyFileNameCacheBufBytes = nBeforeFuzzyFileNameCacheBufBytes;
            }
          }
          // The request list is only needed to drive the fetch above, so it is released before
          // matching starts.
          dicFuzzyFileNameCacheDrive.Clear();  // あいまい検索ファイル名キャッシュ取得対象削除
          dicFuzzyFileNameCacheDrive = null;
          clsLogger.WriteLog(LogLevel.DEBUG, "ソート済ファイル情報リスト作成 : あいまい検索ファイル名キャッシュ取得完了 : " + nFuzzyFileNameCacheBufBytes.ToString() + "バイト");

          /*
           * あいまい検索ファイル名 正規表現作成
           */
          if (ctsSearchCancel.Token.IsCancellationRequested == true) {  // 処理中断指示確認
            // Cancellation is checked before compiling the regex and again after the workers
            // finish. It is not checked inside the merge or the later stages.
            return -1;
          }
          // sSearchHexString is used directly as the regex pattern, and the compiled regex is
          // shared by all workers.
          regexSearchWord = new System.Text.RegularExpressions.Regex(sSearchHexString, System.Text.RegularExpressions.RegexOptions.Compiled);

          /*
           * 使用スレッド間の作業対象範囲決定
           */
          matchFuzzyFileNameThreadValueList = new clsMatchFuzzyFileNameThreadValue[nThreadCount];  // 一致ファイル名ソート済リストマッチング 使用スレッド値作成
          // Counts whole 10-byte records. Each worker gets a contiguous range given by a byte
          // offset and a record count.
          int nCheckCount = nMatchMftRecordListBytes / 10;  // 確認対象MFTレコード番号数
          // The +1 makes the share large enough for all records, so the last created worker always
          // takes the remainder and the loop ends through the break. For example, 25 records over
          // 4 threads gives a share of 7, and the counts are 7, 7, 7 and 4.
          int nThreadCheckCount = nCheckCount / nThreadCount + 1;  // 1件ずつ読込処理用
          int nReadCount = 0;  // 読込件数初期化
          int nTaskListCount = 0;  // タスクリスト作成数初期化
          // nTaskListCount counts only the workers actually set up. With 0 records it still ends
          // at 1, with a read count of 0.
          for (int nIndex = 0; nIndex < nThreadCount; nIndex++) {
            nTaskListCount++;  // タスクリスト作成数更新
            matchFuzzyFileNameThreadValueList[nIndex] = new clsMatchFuzzyFileNameThreadValue();

            // 読込対象範囲決定
            matchFuzzyFileNameThreadValueList[nIndex].nReadRecordOffset = nReadCount * 10;  // 検索結果ファイル名順ソート済リスト 読込オフセット（MFTレコード番号×10）決定
            // The comparison is strict, so a worker whose share would reach exactly the end takes
            // the else branch. For example, 16 records over 2 threads gives a share of 9, and the
            // counts are 9 and 7.
            if (nCheckCount > nReadCount + nThreadCheckCount) {
              matchFuzzyFileNameThreadValueList[nIndex].nReadCount = nThreadCheckCount;  // 読込件数決定
            } else {
              matchFuzzyFileNameThreadValueList[nIndex].nReadCount = nCheckCount - nReadCount;  // 読込件数決定
              // Later elements of the array stay null and are not run, because Parallel.For runs
              // only nTaskListCount workers.
              break;
            }
            nReadCount += matchFuzzyFileNameThreadValueList[nIndex].nReadCount;  // 読込件数更新
          }

          clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名判定スレッド実行開始 : スレッド数=" + nTaskListCount.ToString() + "件");

          /*
           * スレッド実行
           */
          Parallel.For(0, nTaskListCount, (nThreadNo) =>
          {
            // Every worker gets the same read-only inputs and is told apart only by nThreadNo,
            // which selects its element of the value array.
            this.CreateResultFileInfoThread(nThreadNo, ref matchFuzzyFileNameThreadValueList, regexSearchWord, byteMatchMftRecordList, nMatchMftRecordListBytes, byteFuzzyFileNameCacheBuf, nFuzzyFileNameCacheBufBytes, dicFuzzyFileNameCachePos);
          });

          clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名判定スレッド実行完了");


          if (ctsSearchCancel.Token.IsCancellationRequested == true) {  // 処理中断指示確認
            return -1;
          }

          /*
           * スレッド値結合
           */
          clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名判定スレッド値結合開始 : スレッド数=" + nTaskListCount.ToString() + "件");
          // Results are merged in worker index order, so the ranges are joined back in their
          // original order no matter which worker finished first.
          for (int nIndex = 0; nIndex < nTaskListCount; nIndex++) {
            if ((matchFuzzyFileNameThreadValueList[nIndex] != null) && (matchFuzzyFileNameThreadValueList[nIndex].nMatchFileNameSortListBytes > 0)) {  // スレッド値使用時
              // Each worker's bytes are appended at the running offset, so
              // byteMatchFileNameSortList holds the matches packed together.
              Array.Copy(matchFuzzyFileNameThreadValueList[nIndex].byteMatchFileNameSortList, 0, byteMatchFileNameSortList, nMatchFileNameSortListBytes, matchFuzzyFileNameThreadValueList[nIndex].nMatchFileNameSortListBytes);
              nMatchFileNameSortListBytes += matchFuzzyFileNameThreadValueList[nIndex].nMatchFileNameSortListBytes;
            }
          }
          clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名判定スレッド値結合完了 : 検索結果格納領域バイト数=" + nMatchFileNameSortListBytes.ToString() + "バイト");
        }

        /* 
         * ファイルリスト作成対象件数確定
         */
        int nFileCount = (int)(nMatchFileNameSortListBytes / 10);  // あいまい検索ファイル名判定結果一致MFTレコード番号件数

        /* 
         * ソート順決定
         */
        if (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.PARENT_FOLDER) {
          // フォルダ上下関係→その他項目順で表示
          clsLogger.WriteLog(LogLevel.DEBUG, "ファイルリストパス順ソート開始 : リスト件数=" + nFileCount.ToString() + "件");

          // Path order is produced by sorting the packed list itself in place. It is done before
          // expansion, so the comb sort and the descending reversal work on this order.
          if (SortPathFileList(nFileCount, ref byteMatchFileNameSortList) == false) {
            // A failed path sort is logged but does not stop the run, so the list is used in
            // whatever order it has.
            clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートエラー発生 : リスト件数=" + nFileCount.ToString() + "件");
            // エラー発生時も処理中断しないで、途中までソート済のものを返す
          }
          clsLogger.WriteLog(LogLevel.DEBUG, "ファイルリストパス順ソート完了 : リスト件数=" + nFileCount.ToString() + "件");
        }

        /*
         * ファイル情報リスト展開
         */
        clsLogger.WriteLog(LogLevel.DEBUG, "検索結果格納領域 ファイル情報リスト展開開始");
        // With no matches, listFileInfo and nSortOrder are left as the caller passed them and 0 is
        // returned.
        if (nFileCount > 0) {
          // Sized for every match, but only the first nListFileInfoCount slots make up the result.
          // Later slots may hold partly filled entries from rejected records.
          listFileInfo = new clsDataFormat.clsSearchResultDataFileInfoValue[nFileCount];  // 検索結果格納領域、ファイル名順ソート済リスト作成

          for (int nLoop = 0; nLoop < nFileCount; nLoop++) {
            // 検索結果格納領域、ファイル名順ソート済リスト項目参照
            byteDriveID = byteMatchFileNameSortList[nLoop * 10];
            nParentMftRecordNo = byteMatchFileNameSortList[((nLoop * 10) + 1)] + (byteMatchFileNameSortList[((nLoop * 10) + 1) + 1] << 8) + (byteMatchFileNameSortList[((nLoop * 10) + 1) + 2] << 16) + (byteMatchFileNameSortList[((nLoop * 10) + 1) + 3] << 24);
            nMftRecordNo = byteMatchFileNameSortList[((nLoop * 10) + 5)] + (byteMatchFileNameSortList[((nLoop * 10) + 5) + 1] << 8) + (byteMatchFileNameSortList[((nLoop * 10) + 5) + 2] << 16) + (byteMatchFileNameSortList[((nLoop * 10) + 5) + 3] << 24);
            byteMultiFileNameIndex = byteMatchFileNameSortList[((nLoop * 10) + 9)];

            if (hashAddMftRecordNoList == null) {
              hashAddMftRecordNoList = new HashSet<ulong>();
            }
            // Each record's parent is keyed as drive << 32 plus parent number. For example, drive
            // 2 with parent 5 gives 0x200000005. This happens before filtering, so the set covers
            // every matched record and is only used if the comb sort needs folder order.
            hashAddMftRecordNoList.Add((ulong)nParentMftRecordNo + ((ulong)byteDriveID << 32));

            // 検索結果格納領域 ファイル情報リスト登録
            if (listFileInfo[nListFileInfoCount] == null) {
              listFileInfo[nListFileInfoCount] = new clsDataFormat.clsSearchResultDataFileInfoValue();
            }
            listFileInfo[nListFileInfoCount].byteDriveID = byteDriveID;
            listFileInfo[nListFileInfoCount].nParentMftRecordNo = nParentMftRecordNo;
            listFileInfo[nListFileInfoCount].nMftRecordNo = nMftRecordNo;
            listFileInfo[nListFileInfoCount].byteMultiFileNameIndex = byteMultiFileNameIndex;

            // 詳細情報補足
            if ((nListFileInfoCount < nSendDetailCount) || (bSortOrderAsc == false) || (nQueryFileAttributeFilter != (System.UInt16)0) || (bQueryFileSizeMinFlag == true) || (bQueryFileSizeMaxFlag == true) || (bQueryUpdateTimeFromFlag == true) || (bQueryUpdateTimeToFlag == true) || (bQueryCreateTimeFromFlag == true) || (bQueryCreateTimeToFlag == true) || (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.SIZE || searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.TIME || searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.ATTRIBUTE)) {
              // 表示件数内 or 並び順が「検索一致数昇順」ではない or 詳細条件指定「属性フィルター」「ファイルサイズフィルター」「更新日時フィルター（作成）」の場合、詳細情報を補足
              if (GetFileName(byteDriveID, nMftRecordNo, byteMultiFileNameIndex, ref nParentMftRecordNo, ref listFileInfo[nListFileInfoCount].nFileAttribute, ref listFileInfo[nListFileInfoCount].nCreateTime, ref listFileInfo[nListFileInfoCount].nUpdateTime, ref listFileInfo[nListFileInfoCount].nFileSize, ref nRead, ref listFileInfo[nListFileInfoCount].sFileName, ref listFileInfo[nListFileInfoCount].byteFuzzyFileName, ref listFileInfo[nListFileInfoCount].nFuzzyFileNameBytes) == false) {
                // When details cannot be read, the record is logged and not counted, so it is left
                // out of the list rather than shown without details.
                clsLogger.WriteLog(LogLevel.ERROR, "詳細情報登録エラー : ドライブID=" + byteDriveID.ToString() + "  レコード番号=" + nMftRecordNo.ToString());
              } else {
                // Filters are applied one after another. Once one fails, the later checks are
                // skipped because each one tests bFilter first.
                bool bFilter = true;  // 真:フィルターに適合している

                if (nQueryFileAttributeFilter != 0) {
                  // Every bit in the filter must be set on the file. For example, filter 0x3 with
                  // attribute 0x1 gives 0x1 != 0x3, so the file is hidden.
                  if (bFilter && ((listFileInfo[nListFileInfoCount].nFileAttribute & nQueryFileAttributeFilter) != nQueryFileAttributeFilter)) {
                    bFilter = false;  // ファイルリスト非表示
                  }
                }

                if (bQueryFileSizeMinFlag) {
                  // Both size bounds are inclusive, so a file exactly at the minimum or maximum
                  // stays visible.
                  if (bFilter && (listFileInfo[nListFileInfoCount].nFileSize < nQueryFileSizeMin)) {
                    bFilter = false;  // ファイルリスト非表示
                  }
                }

                if (bQueryFileSizeMaxFlag) {
                  if (bFilter && (listFileInfo[nListFileInfoCount].nFileSize > nQueryFileSizeMax)) {
                    bFilter = false;  // ファイルリスト非表示
                  }
                }

                // The two time ranges are judged separately first, with inclusive bounds, and then
                // combined below.
                if (bFilter) {
                  bool bNgUpdateTime = false;
                  if (bQueryUpdateTimeFromFlag) {
                    if (listFileInfo[nListFileInfoCount].nUpdateTime < nQueryUpdateTimeFrom) {
                      bNgUpdateTime = true;  // ファイルリスト非表示
                    }
                  }
                  if (bQueryUpdateTimeToFlag) {
                    if (listFileInfo[nListFileInfoCount].nUpdateTime > nQueryUpdateTimeTo) {
                      bNgUpdateTime = true;  // ファイルリスト非表示
                    }
                  }

                  bool bNgCreateTime = false;
                  if (bQueryCreateTimeFromFlag) {
                    if (listFileInfo[nListFileInfoCount].nCreateTime < nQueryCreateTimeFrom) {
                      bNgCreateTime = true;  // ファイルリスト非表示
                    }
                  }
                  if (bQueryCreateTimeToFlag) {
                    if (listFileInfo[nListFileInfoCount].nCreateTime > nQueryCreateTimeTo) {
                      bNgCreateTime = true;  // ファイルリスト非表示
                    }
                  }

                  // When ranges are given for both update and create time, bQueryCreateTimeOrFlag
                  // chooses how they combine. With only one kind given, the other's flag stays
                  // false, so only that kind can hide the file.
                  bool bQueryAndFlag = false;  // 真:更新日時・作成日時両方指定
                  if (bQueryUpdateTimeFromFlag || bQueryUpdateTimeToFlag) {
                    if (bQueryCreateTimeFromFlag || bQueryCreateTimeToFlag) {
                      bQueryAndFlag = true;  // 更新日時・作成日時両方指定
                      // In OR mode a file is hidden only when both its update time and its create
                      // time fall outside their ranges.
                      if (bQueryCreateTimeOrFlag) {
                        if (bNgUpdateTime) {  // 更新日時オーバー
                          if (bNgCreateTime) {  // 作成日時オーバー
                            bFilter = false;  // ファイルリスト非表示
                          }
                        }
                      } else {
                        // Without OR mode, either time falling outside its range hides the file.
                        if (bNgUpdateTime || bNgCreateTime) {  // 更新日時オーバー or 作成日時オーバー
                          bFilter = false;  // ファイルリスト非表示
                        }
                      }
                    }
                  }
                  if (!bQueryAndFlag) {
                    if (bNgUpdateTime || bNgCreateTime) {  // 更新日時オーバー or 作成日時オーバー
                      bFilter = false;  // ファイルリスト非表示
                    }
                  }
                }

                // Only a file that passed every filter is counted. Otherwise its slot is reused by
                // the next record.
                if (bFilter) {
                  nListFileInfoCount++;  // 一覧表示ファイル件数更新
                }
              }
            } else {
              // 通常時は、空文字
              listFileInfo[nListFileInfoCount].sFileName = "";
              // This branch is reached only past the first nSendDetailCount entries, in ascending
              // order, with no filter set and no SIZE, TIME or ATTRIBUTE sort. Such entries carry
              // no details and are always counted.
              nListFileInfoCount++;  // 一覧表示ファイル件数更新
            }
          }
          clsLogger.WriteLog(LogLevel.DEBUG, "検索結果格納領域 ファイル情報リスト展開完了");

          /*
           * 並び順配列初期化
           */
          nSortOrder = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Range(0, nListFileInfoCount));  // DataRow Index配列作成

          /*
           * ソート
           */
          if ((searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.SIZE || searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.TIME || searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.ATTRIBUTE)) {  // ユーザー指定のソート列が有効の場合
            // This comb sort reorders only nSortOrder. listFileInfo stays in place and its entries
            // are reached through the indices. The order is ascending, and descending order is
            // applied afterwards by reversal.
            if (nListFileInfoCount >= 2) {  // ソート対象件数が2以上の場合
              clsLogger.WriteLog(LogLevel.DEBUG, "ファイル情報リストソート開始");
              int nFirstCount;  // 比較間隔
              int nOriginalFirstCount;  // 初回比較間隔（ソート進捗計算用）
              long nLoopCount = 0;  // コムソートループ数
              // The cap is n² passes, which stops the loop if the swaps never settle. When it
              // stops here, the order is left as it stands.
              long nMaxLoopCount = (long)nListFileInfoCount * (long)nListFileInfoCount;  // 最大ループ数
              int nDirtyFlag = 0;  // 交換発生フラグ
              int nVal = 0;  // ソート比較値
              int nTemp;  // ソート入換値

              int nFileSizeCompareValue = 0;  // 比較用ファイルサイズ
              int nParentCompareValue = 0;  // 比較用フォルダ名ソート番号
              ushort nOffset = 0;  // 次の文字列（ファイル名）の先頭位置
              ushort nLength = 0;  // 比較対象とする文字列の長さ
              Dictionary<ulong, int> dicFolderOrderNumberListTemp = null;  // フォルダ順序番号リスト作成
              ulong nFolder1MftRecordWork, nFolder2MftRecordWork;  // フォルダリスト作成用 フォルダMFTレコード番号作業用

              // The gap shrinks by a factor of 13/10 each pass. For example, n = 100 gives gaps of
              // 76, 58, 44, 33, 25, 19, 14, then 10, which is raised to 11, then 8, 6, 4, 3, 2 and
              // 1.
              nFirstCount = (int)(Math.Floor(nListFileInfoCount * 10d / 13d));  // 初回間隔（収束率10/13）
              nOriginalFirstCount = nFirstCount;

              while (true) {
                nLoopCount++;  // コムソートループ数更新
                if (nLoopCount > nMaxLoopCount) {  // 想定回数以上ループしていないか確認
                  clsLogger.WriteLog(LogLevel.WARNING, "コムソート 最大ループエラー : " + nLoopCount.ToString());
                  break;
                }

                // 間隔更新
                if ((nFirstCount == 9) || (nFirstCount == 10)) {  // 9または10の場合
                  // Gaps of 9 or 10 are replaced by 11 at the start of the pass.
                  nFirstCount = 11;  // 11固定でよい
                }

                nDirtyFlag = 0;  // 交換発生フラグ初期化
                // Each pass compares every pair that is nFirstCount apart and swaps when the left
                // element is greater.
                for (int nCount = 0; nCount + nFirstCount < nListFileInfoCount; nCount++) {
                  nVal = 0;
                  // Only the chosen column is compared here. Equal values fall through to the
                  // tie-breakers below.
                  if (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.SIZE) {  // ユーザー指定のソート列がファイルサイズ
                    // ファイルサイズ昇順
                    if (listFileInfo[nSortOrder[nCount]].nFileSize < listFileInfo[nSortOrder[nCount + nFirstCount]].nFileSize) {
                      nVal = -1;
                    } else if (listFileInfo[nSortOrder[nCount]].nFileSize > listFileInfo[nSortOrder[nCount + nFirstCount]].nFileSize) {
                      nVal = 1;  // 入換
                    } else {
                      nVal = 0;
                    }
                  } else if (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.TIME) {  // ユーザー指定のソート列が更新日時
                    // 更新日時昇順
                    if (listFileInfo[nSortOrder[nCount]].nUpdateTime < listFileInfo[nSortOrder[nCount + nFirstCount]].nUpdateTime) {
                      nVal = -1;
                    } else if (listFileInfo[nSortOrder[nCount]].nUpdateTime > listFileInfo[nSortOrder[nCount + nFirstCount]].nUpdateTime) {
                      nVal = 1;  // 入換
                    } else {
                      nVal = 0;
                    }
                  } else if (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.ATTRIBUTE) {  // ユーザー指定のソート列が属性
                    // 属性昇順
                    if (listFileInfo[nSortOrder[nCount]].nFileAttribute < listFileInfo[nSortOrder[nCount + nFirstCount]].nFileAttribute) {
                      nVal = -1;
                    } else if (listFileInfo[nSortOrder[nCount]].nFileAttribute > listFileInfo[nSortOrder[nCount + nFirstCount]].nFileAttribute) {
                      nVal = 1;  // 入換
                    } else {
                      nVal = 0;
                    }
                  }
                  
                  if (nVal == 0) {
                    // The first tie-breaker is the fuzzy file name, compared by fuzzyDictionary.
                    // It relies on GetFileName having filled in byteFuzzyFileName, which always
                    // happens on this path because the sort type forces details.
                    nVal = this.fuzzyDictionary.CompareFileName(listFileInfo[nSortOrder[nCount]].byteFuzzyFileName, 0, listFileInfo[nSortOrder[nCount]].nFuzzyFileNameBytes, listFileInfo[nSortOrder[nCount + nFirstCount]].byteFuzzyFileName, 0, listFileInfo[nSortOrder[nCount + nFirstCount]].nFuzzyFileNameBytes, true, true, ref nFileSizeCompareValue, ref nParentCompareValue, ref nOffset, ref nLength);
                    if (nVal == 0) {
                      // The next tie-breaker is the drive ID, and the last is the parent folder's
                      // order number.
                      if (listFileInfo[nSortOrder[nCount]].byteDriveID < listFileInfo[nSortOrder[nCount + nFirstCount]].byteDriveID) {
                        nVal = -1;
                      } else if (listFileInfo[nSortOrder[nCount]].byteDriveID > listFileInfo[nSortOrder[nCount + nFirstCount]].byteDriveID) {
                        nVal = 1;
                      } else {
                        // 親フォルダのフォルダ順序番号昇順
                        if (dicFolderOrderNumberListTemp == null) {
                          // The folder order map is built only once, on the first full tie, from
                          // the parent keys collected during expansion. Sorts that never reach a
                          // full tie do not build it.
                          CreateParentFolderOrderListFunction(hashAddMftRecordNoList, ref dicFolderOrderNumberListTemp);
                        }

                        nFolder1MftRecordWork = (ulong)listFileInfo[nSortOrder[nCount]].nParentMftRecordNo + ((ulong)listFileInfo[nSortOrder[nCount]].byteDriveID << 32);
                        nFolder2MftRecordWork = (ulong)listFileInfo[nSortOrder[nCount + nFirstCount]].nParentMftRecordNo + ((ulong)listFileInfo[nSortOrder[nCount + nFirstCount]].byteDriveID << 32);
                        // If either parent is missing from the map, nVal stays 0 and the pair is
                        // left as it is.
                        if (dicFolderOrderNumberListTemp.ContainsKey(nFolder1MftRecordWork) && dicFolderOrderNumberListTemp.ContainsKey(nFolder2MftRecordWork)) {
                          if (dicFolderOrderNumberListTemp[nFolder1MftRecordWork] < dicFolderOrderNumberListTemp[nFolder2MftRecordWork]) {
                            nVal = -1;
                          } else if (dicFolderOrderNumberListTemp[nFolder1MftRecordWork] > dicFolderOrderNumberListTemp[nFolder2MftRecordWork]) {
                            nVal = 1;
                          }
                        }
                      }
                    }
                  }

                  // Only a strictly greater left element is swapped, so equal elements are never
                  // exchanged at the same gap.
                  if (nVal > 0) {  // 交換された場合
                    nDirtyFlag += 1;  // 交換発生フラグ更新

                    nTemp = nSortOrder[nCount + nFirstCount];
                    nSortOrder[nCount + nFirstCount] = nSortOrder[nCount];
                    nSortOrder[nCount] = nTemp;
                  }
                }

                // A gap of 1 is not shrunk any further. Passes repeat until one makes no swap,
                // which is the end condition.
                if (nFirstCount == 1) {  // 比較間隔が1→1巡完了時
                  if (nDirtyFlag == 0) {  // 交換ゼロなら終了 交換1回以上なら継続
                    break;
                  }
                } else {
                  // Starting from a gap of at least 2, this floor always gives at least 1. For
                  // example, 2 * 10 / 13 = 1.54 floors to 1, so the gap never reaches 0.
                  nFirstCount = (int)(Math.Floor(nFirstCount * 10d / 13d));  // 間隔縮小
                  clsLogger.WriteLog(LogLevel.DEBUG, "間隔更新 : " + nFirstCount.ToString());
                }

                // ソート進捗率算出
                double nProcProgressRate = Math.Round(((double)(nOriginalFirstCount - nFirstCount) / (double)(nOriginalFirstCount)) * 70d);
                // Progress is measured by how far the gap has shrunk, scaled to 70 and rounded.
                // For example, an original gap of 76 with a current gap of 38 gives 35. The value
                // is only logged.
                clsLogger.WriteLog(LogLevel.DEBUG, "ソート進捗率 : " + nProcProgressRate.ToString() + "%");

                clsLogger.WriteLog(LogLevel.DEBUG, "コムソート : ループ数=" + (nLoopCount).ToString() + "  ギャップ=" + nFirstCount.ToString() + "  交換回数=" + nDirtyFlag.ToString());
              }

              // The folder order map is local to this sort and is released once the sort ends.
              if (dicFolderOrderNumberListTemp != null) {
                dicFolderOrderNumberListTemp.Clear();
                dicFolderOrderNumberListTemp = null;
              }

              clsLogger.WriteLog(LogLevel.DEBUG, "ファイル情報リストソート完了");
            }
          }

          /* 
           * 昇順 or 降順設定
           */
          if (!bSortOrderAsc) {  // 並び順が降順の場合
            // Descending order reverses whatever order nSortOrder has, which is the comb-sort
            // result, the path order or the matched list order.
            if (nListFileInfoCount >= 2) {
              clsLogger.WriteLog(LogLevel.DEBUG, "並び順変換（降順）開始 : " + nListFileInfoCount.ToString() + "件");
              // Swaps from both ends up to the middle. For 5 entries, the pairs (0,4) and (1,3)
              // are swapped and index 2 stays in place.
              for (int nCount = 0; nCount < (int)(nListFileInfoCount / 2); nCount++) {
                int nTemp = nSortOrder[nListFileInfoCount - nCount - 1];
                nSortOrder[nListFileInfoCount - nCount - 1] = nSortOrder[nCount];
                nSortOrder[nCount] = nTemp;
              }
              clsLogger.WriteLog(LogLevel.DEBUG, "並び順変換（降順）完了");
            }
          }
        }

        // Callers should read only the first nListFileInfoCount entries through nSortOrder, which
        // has exactly that many indices.
        return nListFileInfoCount;
      } catch (System.Exception ex) {
        StackTrace objStackTrace = new StackTrace();
        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
        // An exception returns -1, the same value as cancellation, so callers cannot tell the two
        // apart from the return value.
        return -1;
      } finally {
        // Releases the per-call buffers on every exit path. That includes the early cancellation
        // returns and exceptions.
        if (matchFuzzyFileNameThreadValueList != null) {
          matchFuzzyFileNameThreadValueList = null;
        }
        byteFuzzyFileNameCacheBuf = null;
        // The position map is cleared, not set to null, because it is created when the method
        // starts and is never null here.
        dicFuzzyFileNameCachePos.Clear();
        if (hashAddMftRecordNoList != null) {
          hashAddMftRecordNoList.Clear();
          hashAddMftRecordNoList = null;
        }
      }
    }
  }
}
