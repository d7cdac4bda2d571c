/*
 * Builds the folder part of a search result: the wanted folder MFT record numbers, grouped by
 * drive ID, are matched against a presorted folder list so that the result follows a stored order
 * rather than a fresh sort. A parent-folder sort scans the path-order folder list, and name, size,
 * time and attribute sorts slice the sorted folder head-code array instead. In both cases the list
 * is cut into consecutive slices with one work slot per processor, the slices run in parallel, and
 * their buffers are joined in slot order. Both return packed records of
 * MFT_RECORD_LIST_VALUE_BYTES, which MatchSortFolderListFunction decodes and completes from the
 * per-drive folder dictionary in mftDataValue. It then reverses the placement for descending order
 * and, for time and attribute, runs a comb sort whose ties fall back to that placement. Exceptions
 * are logged and reported as -1.
 */
using common;
using TorriLia;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace TalsaRia
{
    /// <summary>
    /// MFT情報データベースクラス
    /// </summary>
    public partial class clsMftDatabase
    {
        #region 定数

        /// <summary>
        /// パス順ソートフォルダリストレコードBYTE数
        /// </summary>
        private const int SORT_PATH_FOLDER_LIST_VALUE_BYTES = 1 + 4; //1バイト:4バイト

        /// <summary>
        /// パス順ソートファイルリストレコードBYTE数
        /// </summary>
        private const int SORT_PATH_FILE_LIST_VALUE_BYTES = 1 + 4; //1バイト:4バイト

        /// <summary>
        /// ファイル名順ソートリストレコードBYTE数
        /// </summary>
        public const int SORT_NAME_LIST_VALUE_BYTES = 4*2 + 2; //4バイト:4バイト:2バイト

        /// <summary>
        /// ソートリスト格納領域予約サイズ引き上げ単位
        /// </summary>
        private const double SORT_LIST_CAPACITY_MARGIN = 1.0f;

        #endregion

        #region 変数

        /// <summary>
        /// ファイル名順ソートリスト読み込みBYTE数
        /// </summary>
        private int nSortNameListReadBytes;

        /// <summary>
        /// パス順ソートフォルダリスト
        /// </summary>
        private byte[] byteSortPathFolderList;

        /// <summary>
        /// パス順ソートフォルダリストBYTE数
        /// </summary>
        private int nSortPathFolderListBytes;

        /// <summary>
        /// パス順ソートファイルリスト
        /// </summary>
        private byte[] byteSortPathFileList;

        /// <summary>
        /// パス順ソートファイルリストBYTE数
        /// </summary>
        private int nSortPathFileListBytes;

        /// <summary>
        /// ファイル名順ソートフォルダ名リスト
        /// </summary>
        private byte[] byteSortFolderNameList;

        /// <summary>
        /// ファイル名順ソートフォルダ名リストBYTE数
        /// </summary>
        private int nSortFolderNameListBytes;

        /// <summary>
        /// ファイル名（先頭8バイトコード付き）ソート順リスト ソート済みフォルダ名先頭8バイトコード上記リスト登録位置記憶辞書
        /// </summary>
        private Dictionary<ulong, int> dicFuzzyFolderNameHeadCodePosList;

        /// <summary>
        /// ファイル名（先頭8バイトコード付き）ソート順リスト ソート済みフォルダ名先頭8バイトコードソート済み配列
        /// </summary>
        private ulong[] nFuzzyFolderNameHeadCodeList;

        /// <summary>
        /// ファイル名順ソートファイル名リスト
        /// </summary>
        private byte[] byteSortFileNameList;

        /// <summary>
        /// ファイル名順ソートファイル名リストBYTE数
        /// </summary>
        private int nSortFileNameListBytes;

        /// <summary>
        /// ファイル名（先頭8バイトコード付き）ソート順リスト ソート済みファイル名先頭8バイトコード上記リスト登録位置記憶辞書
        /// </summary>
        private Dictionary<ulong, int> dicFuzzyFileNameHeadCodePosList;

        /// <summary>
        /// ファイル名（先頭8バイトコード付き）ソート順リスト ソート済みファイル名先頭8バイトコードソート済み配列
        /// </summary>
        private ulong[] nFuzzyFileNameHeadCodeList;

        /// <summary>
        /// ドライブID別MFTデータ情報 SortedDictionary{byte, clsMftDataValue}
        /// </summary>
        private SortedDictionary<byte, clsMftDataValue> mftDataValue;

        /// <summary>
        /// ファジー辞書 clsFuzzyDictionary
        /// </summary>
        private clsFuzzyDictionary fuzzyDictionary;

        /// <summary>
        /// データベースファイル clsDatabaseFile
        /// </summary>
        private clsDatabaseFile databaseFile;

        /// <summary>
        /// 最新化ファイル情報 ドライブID別集計情報 SortedDictionary{byte, clsUpdateFileInfo}
        /// </summary>
        private SortedDictionary<byte, clsUpdateFileInfo> updateFileInfo;

        #endregion

        #region 定数(クラス外保持)

        /// <summary>
        /// MFT登録情報 BtoD {1バイト ドライブID :4バイト レコード番号 :4バイト フォルダレコード番号 :1バイト 属性情報}2.0.0
        /// </summary>
        public const int MFT_RECORD_LIST_VALUE_BYTES = 1 + 4 + 4 + 1; //1バイト ドライブID :4バイト レコード番号 :4バイト フォルダレコード番号 :1バイト 属性情報

        /// <summary>
        /// ファイル名先頭8バイトシフトBYTE数
        /// </summary>
        public const int FUZZY_FILENAME_POS_BYTES = 4;

        /// <summary>
        /// ファイル名（先頭8バイトコード付き）ソート順リスト1レコードBYTE数
        /// </summary>
        public const int FUZZY_FILENAME_HEAD_BYTES = 8;

        /// <summary>
        /// ファイル名長さ情報BYTE数
        /// </summary>
        public const int FUZZY_FILENAME_LENGTH_BYTES = 1;

        /// <summary>
        /// ファイル名最大文字数
        /// </summary>
        public const byte FUZZY_FILENAME_MAX_LENGTH = 255;

        #endregion

        #region 定数

        /// <summary>
        /// フォルダファイル一覧ソート順位 10ずつ離して設定
        /// </summary>
        public const int SORT_ORDER_INTERVAL = 10;

        /// <summary>
        /// 複数候補検出ファイル名値
        /// </summary>
        public const int MULTI_FILENAME_VALUE = -1;

        #endregion

        #region パス順ソートフォルダリスト マッチング


        /// <summary>
        /// パス順ソート フォルダリストマッチング clsMftDatabase_MatchSortFolderListFunction_1_2_0
        /// </summary>
        /// <param name="dicFolderMftRecordNoList">dicFolderMftRecordNoList</param>
        /// <param name="searchSortColumnType">検索条件ソートカラム指定</param>
        /// <param name="bSortOrderAsc">ソート方式昇順フラグ</param>
        /// <param name="listFolderInfo">フォルダ情報一覧</param>
        /// <returns></returns>
        private int MatchSortFolderListFunction(
                                                Dictionary<byte, SortedSet<int>> dicFolderMftRecordNoList,
                                                SEARCH_SORT_COLUMN_TYPE searchSortColumnType,
                                                bool bSortOrderAsc,
                                                ref clsDataFormat.clsSearchResultDataFolderInfoValue[] listFolderInfo
                                                )
        {
            // Returns the number of folder entries placed in listFolderInfo, or -1 on any failure.
            // listFolderInfo is replaced only when at least one folder matched, so on a count of
            // zero it keeps whatever the caller passed in. byteCheckList receives the chosen
            // matcher's packed records and is dropped in the finally block.
            byte[] byteCheckList = null;

            try
            {
                //パス順ソートフォルダリストマッチング ソートリストに記録されているレコードを全件比較し、フォルダ情報を生成 clsMftDatabase_MatchPathSortFolderList_2_2_0_4
                var listFolderCount = 0;
                // The sort column decides which presorted list gives the base order. PARENT_FOLDER
                // uses the path-order list and the four name, size, time and attribute columns use
                // the name-order list. Any other column value is rejected with -1 before anything
                // is allocated.
                if (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.PARENT_FOLDER)
                {
                    listFolderCount = this.MatchPathSortFolderList(
                                                                   dicFolderMftRecordNoList,
                                                                   ref byteCheckList
                                                                   );
                    // A negative count means the matcher caught and logged an exception; this
                    // method then returns -1 without touching listFolderInfo.
                    if (listFolderCount < 0)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリストマッチングエラー");
                        return -1;
                    }
                }
                else
                {
                    // SIZE, TIME and ATTRIBUTE share the name-order base here. Only TIME and
                    // ATTRIBUTE get the re-sort further down, so SIZE results leave this method in
                    // the order the name-order matcher produced.
                    if (
                        (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.FILENAME)
                        || (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.SIZE)
                        || (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.TIME)
                        || (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.ATTRIBUTE)
                    )
                    {
                        listFolderCount = this.MatchNameSortFolderList(
                                                                       dicFolderMftRecordNoList,
                                                                       ref byteCheckList
                                                                       );
                        if (listFolderCount < 0)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "ファイル名ソートフォルダリストマッチングエラー");
                            return -1;
                        }
                    }
                    else
                    {
                        // Unsupported columns are logged by name and refused.
                        clsLogger.WriteLog(LogLevel.ERROR, "対象外ソート項目指定 : " + searchSortColumnType.ToString());
                        return -1;
                    }
                }

                //フォルダ情報格納
                if (listFolderCount > 0)
                {
                    //フォルダ情報一覧取得領域生成
                    listFolderInfo = new clsDataFormat.clsSearchResultDataFolderInfoValue[listFolderCount];

                    // Each record in byteCheckList is 10 bytes: offset 0 holds the drive ID,
                    // offsets 1–4 the parent record number and offsets 5–8 the record number, both
                    // little-endian. Byte 9 is not read here; the attribute is taken from the
                    // folder dictionary instead.
                    byte byteDriveIDWork = 0;
                    int nParentMftRecordWork = 0;
                    int nMftRecordWork = 0;
                    int nAddPos = 0;
                    for (var i = 0; i < listFolderCount; i++)
                    {
                        //MFTレコード情報取得
                        byteDriveIDWork = byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 0];
                        // The bytes are widened to int and shifted, so the top byte lands in the
                        // sign bit. A parent field of FF FF FF FF, which MatchPathSortFolderList
                        // writes for folders it appends, decodes as 255 + 65280 + 16711680 −
                        // 16777216 = −1.
                        nParentMftRecordWork =
                            byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 1]
                            + (byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 1 + 1] << 8)
                            + (byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 1 + 2] << 16)
                            + (byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 1 + 3] << 24);
                        nMftRecordWork =
                            byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 5]
                            + (byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 5 + 1] << 8)
                            + (byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 5 + 2] << 16)
                            + (byteCheckList[i * MFT_RECORD_LIST_VALUE_BYTES + 5 + 3] << 24);

                        //格納位置決定
                        if (bSortOrderAsc == true)
                        {
                            // Ascending keeps the matcher's order: record i goes to slot i.
                            nAddPos = i;
                        }
                        else
                        {
                            // Descending mirrors the order: with 5 folders, record 0 goes to slot
                            // 4 and record 4 to slot 0, so the base order is reversed without a
                            // separate sort.
                            nAddPos = listFolderCount - i - 1;
                        }

                        // The remaining fields are looked up in mftDataValue by drive ID and
                        // record number. A drive or record it does not contain throws
                        // KeyNotFoundException, and the catch below turns that into -1 for the
                        // whole call.
                        listFolderInfo[nAddPos] = new clsDataFormat.clsSearchResultDataFolderInfoValue();
                        listFolderInfo[nAddPos].byteDriveID = byteDriveIDWork;
                        listFolderInfo[nAddPos].nParentMftRecordNo = nParentMftRecordWork;
                        listFolderInfo[nAddPos].nMftRecordNo = nMftRecordWork;
                        listFolderInfo[nAddPos].nFileAttribute = this.mftDataValue[byteDriveIDWork].dicFolderInfo[nMftRecordWork].nFileAttribute;
                        listFolderInfo[nAddPos].nCreateTime = this.mftDataValue[byteDriveIDWork].dicFolderInfo[nMftRecordWork].nCreateTime;
                        listFolderInfo[nAddPos].nUpdateTime = this.mftDataValue[byteDriveIDWork].dicFolderInfo[nMftRecordWork].nUpdateTime;
                        listFolderInfo[nAddPos].sFolderName = this.mftDataValue[byteDriveIDWork].dicFolderInfo[nMftRecordWork].sFolderName;
                    }

                    //更新日時・属性ともにコムソートの不安定動作発生のため対処
                    if (
                        (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.TIME)
                        || (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.ATTRIBUTE)
                    )
                    {
                        // Filling slots in reverse sets the tie order for descending requests.
                        // This sort then orders on time or attribute in the requested
                        // direction.
                        if (listFolderCount >= 2)
                        {
                            //テーブル作成 clsMftDatabase_MatchSortFolderListFunction_2_2_0
                            var sortHash = new Dictionary<ulong, int>();
                            // sortHash maps a combined key to the slot the folder held before
                            // sorting; the drive ID is shifted into bits 32–39 and the record
                            // number sits below. Example: drive 3, record 1200 gives (3 << 32) +
                            // 1200 = 12884903088. If the same drive and record appear twice, Add
                            // throws and the catch ends the call with -1.
                            ulong nDriveIdRecordCode = 0;
                            for (var i = 0; i < listFolderCount; i++)
                            { 
                                nDriveIdRecordCode = (ulong)listFolderInfo[i].nMftRecordNo + (((ulong)listFolderInfo[i].byteDriveID) << 32);
                                sortHash.Add(nDriveIdRecordCode, i);
                            }

                            //スタート位置・ギャップ設定 clsMftDatabase_MatchSortFolderListFunction_3_2_0
                            var nStartPos = 0;
                            // The comb sort starts with a gap of floor(n × 10 / 13), a shrink
                            // factor of 1.3. For n = 100 the gaps run 76, 58, 44, 33, 25, 19, 14,
                            // 10 raised to 11, 8, 6, 4, 3, 2, 1. Any n ≥ 2 starts at a gap of at
                            // least 1, and a gap of 2 or more never shrinks below 1.
                            var nGap = (int)Math.Floor(((double)listFolderCount) * 10.0f / 13.0f);

                            //コムソート処理 clsMftDatabase_MatchSortFolderListFunction_4_2_0_0
                            long nDebugErrorCount = 0;
                            var nExchangeCountInLoop = 0;
                            // Caps the number of outer passes at n × n, computed in long so that a
                            // large n cannot overflow int. Reaching the cap logs an error and
                            // leaves the array as partly sorted as it got, and the method still
                            // returns the full count.
                            var nDebugErrorCount_Max = (long)listFolderCount * (long)listFolderCount;

                            // One scratch object serves every swap. A swap copies field values
                            // between the two slots instead of exchanging object references, so
                            // each slot keeps its object and only the contents move.
                            var workValue = new clsDataFormat.clsSearchResultDataFolderInfoValue();

                            while (true)
                            {
                                nDebugErrorCount++;
                                if (nDebugErrorCount > nDebugErrorCount_Max)
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "コムソート 最大ループエラー : " + nDebugErrorCount.ToString());
                                    break;
                                }

                                //ギャップ設定
                                if ((nGap == 9) || (nGap == 10))
                                {
                                    // Gaps of 9 and 10 are raised to 11 before the pass runs, the
                                    // known comb-sort-11 step. The shrink at the end of a pass can
                                    // produce 10, so this check sits at the top of the next pass.
                                    nGap = 11;
                                }

                                // Counts exchanges for this pass only. Once the gap is 1, a pass
                                // with zero exchanges means the array is ordered.
                                nExchangeCountInLoop = 0;

                                // Compares every pair exactly nGap apart, from slot 0 up to the
                                // last slot that still has a partner; with n = 5 and a gap of 3
                                // the pairs are (0,3) and (1,4).
                                for (nStartPos = 0; (nStartPos + nGap) < listFolderCount; nStartPos++)
                                {
                                    //比較判定
                                    var nCompareResult = 0;

                                    // TIME orders by nUpdateTime alone, and ATTRIBUTE by
                                    // nFileAttribute alone; nCreateTime moves with the record but
                                    // is never compared.
                                    if (searchSortColumnType == SEARCH_SORT_COLUMN_TYPE.TIME)
                                    {
                                        //更新日時
                                        if ((listFolderInfo[nStartPos].nUpdateTime) < (listFolderInfo[nStartPos + nGap].nUpdateTime))
                                        {
                                            nCompareResult = -1;
                                        }
                                        else if ((listFolderInfo[nStartPos].nUpdateTime) > (listFolderInfo[nStartPos + nGap].nUpdateTime))
                                        {
                                            nCompareResult = 1;
                                        }
                                        else
                                        {
                                            //等（コムソートのためキー保持）
                                            nCompareResult = 0;
                                        }
                                    }
                                    else
                                    {
                                        //属性
                                        if ((listFolderInfo[nStartPos].nFileAttribute) < (listFolderInfo[nStartPos + nGap].nFileAttribute))
                                        {
                                            nCompareResult = -1;
                                        }
                                        else if ((listFolderInfo[nStartPos].nFileAttribute) > (listFolderInfo[nStartPos + nGap].nFileAttribute))
                                        {
                                            nCompareResult = 1;
                                        }
                                        else
                                        {
                                            //等（コムソートのためキー保持）
                                            nCompareResult = 0;
                                        }
                                    }


                                    // Descending flips only the primary comparison, so larger
                                    // times or attribute values move to the front. The tie-break
                                    // below is not flipped.
                                    if (bSortOrderAsc == false)
                                    {
                                        nCompareResult = -nCompareResult;
                                    }

                                    // On equal keys the pre-sort slot from sortHash decides. Equal
                                    // folders therefore keep their placement order: matcher order
                                    // when ascending, reversed matcher order when descending.
                                    if (nCompareResult == 0)
                                    {
                                        //更新日時・属性ともにコムソートの不安定動作発生のため対処
                                        //キーとなる値が同じ場合はドライブID、MFTレコード番号で補足のソートキー生成
                                        ulong nDriveIdRecordCodeWork1 = (ulong)listFolderInfo[nStartPos].nMftRecordNo + (((ulong)listFolderInfo[nStartPos].byteDriveID) << 32);
                                        ulong nDriveIdRecordCodeWork2 = (ulong)listFolderInfo[nStartPos + nGap].nMftRecordNo + (((ulong)listFolderInfo[nStartPos + nGap].byteDriveID) << 32);
                                        // The keys are rebuilt from the fields that currently sit
                                        // in each slot, so the index looked up follows the folder
                                        // through earlier swaps. Distinct folders hold distinct
                                        // indices, because duplicates already made Add throw.
                                        // CompareTo is therefore never 0 here, and every pair ends
                                        // up strictly ordered. Example: equal times with pre-sort
                                        // slots 2 and 7 give −1, so the pair stays as it is.
                                        var nCompareResult2 = sortHash[nDriveIdRecordCodeWork1].CompareTo(sortHash[nDriveIdRecordCodeWork2]);
                                        if (nCompareResult2 != 0)
                                        {
                                            nCompareResult = nCompareResult2;
                                        }
                                    }


                                    // A positive result means the lower slot belongs after the
                                    // higher one, so the two are exchanged.
                                    if (nCompareResult > 0)
                                    {
                                        //ソート順位値交換

                                        workValue.byteDriveID = listFolderInfo[nStartPos].byteDriveID;
                                        // Only these seven fields move in a swap. Any other field
                                        // of the result class would stay with its slot and end up
                                        // attached to the wrong folder.
                                        workValue.nParentMftRecordNo = listFolderInfo[nStartPos].nParentMftRecordNo;
                                        workValue.nMftRecordNo = listFolderInfo[nStartPos].nMftRecordNo;
                                        workValue.nFileAttribute = listFolderInfo[nStartPos].nFileAttribute;
                                        workValue.nCreateTime = listFolderInfo[nStartPos].nCreateTime;
                                        workValue.nUpdateTime = listFolderInfo[nStartPos].nUpdateTime;
                                        workValue.sFolderName = listFolderInfo[nStartPos].sFolderName;

                                        listFolderInfo[nStartPos].byteDriveID = listFolderInfo[nStartPos + nGap].byteDriveID;
                                        listFolderInfo[nStartPos].nParentMftRecordNo = listFolderInfo[nStartPos + nGap].nParentMftRecordNo;
                                        listFolderInfo[nStartPos].nMftRecordNo = listFolderInfo[nStartPos + nGap].nMftRecordNo;
                                        listFolderInfo[nStartPos].nFileAttribute = listFolderInfo[nStartPos + nGap].nFileAttribute;
                                        listFolderInfo[nStartPos].nCreateTime = listFolderInfo[nStartPos + nGap].nCreateTime;
                                        listFolderInfo[nStartPos].nUpdateTime = listFolderInfo[nStartPos + nGap].nUpdateTime;
                                        listFolderInfo[nStartPos].sFolderName = listFolderInfo[nStartPos + nGap].sFolderName;

                                        listFolderInfo[nStartPos + nGap].byteDriveID = workValue.byteDriveID;
                                        listFolderInfo[nStartPos + nGap].nParentMftRecordNo = workValue.nParentMftRecordNo;
                                        listFolderInfo[nStartPos + nGap].nMftRecordNo = workValue.nMftRecordNo;
                                        listFolderInfo[nStartPos + nGap].nFileAttribute = workValue.nFileAttribute;
                                        listFolderInfo[nStartPos + nGap].nCreateTime = workValue.nCreateTime;
                                        listFolderInfo[nStartPos + nGap].nUpdateTime = workValue.nUpdateTime;
                                        listFolderInfo[nStartPos + nGap].sFolderName = workValue.sFolderName;

                                        nExchangeCountInLoop++;

                                    }
                                }


                                // The loop ends only when the gap is already 1 and the pass made
                                // no exchange. A pass at a larger gap always shrinks the gap, even
                                // if nothing moved.
                                if (nGap == 1)
                                {
                                    if (nExchangeCountInLoop == 0)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // Shrinks the gap by 1.3, rounding down; a gap of 2 becomes 1,
                                    // so the loop always reaches the final adjacent-pair phase.
                                    nGap = (int)Math.Floor(((double)nGap) * 10.0f / 13.0f);
                                }
                            }

                            workValue = null;

                            if (sortHash != null)
                            {
                                sortHash.Clear();
                                sortHash = null;
                            }

                        }
                    }


                }

                // Returns the matched count, which equals the length of listFolderInfo whenever it
                // is positive.
                return listFolderCount;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing dictionary key or a duplicate sortHash key,
                // is logged with its target site and the current stack and reported as -1. By then
                // listFolderInfo may already have been replaced and partly filled.
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
            finally
            {
                byteCheckList = null;
            }

        }

        /// <summary>
        /// パス順ソート フォルダリスト マッチング看破 clsMftDatabase_MatchPathSortFolderList_3_12_0
        /// 検索条件値のマッチング処理（マルチスレッド処理（パス順ソートフォルダリスト・パス順ソートファイルリスト））
        /// </summary>
        /// <param name="dicFolderMftRecordNoList">dicFolderMftRecordNoList</param>
        /// <param name="byteResultBuf">取得レコード情報（どちらの場合も不均一なためbyte配列のままとする） 0:フォルダ→0:ドライブID,1:4バイト:フォルダMFTレコード番号,5:4バイト:ソートリストMFTレコード番号 1:ファイル→なし</param>
        /// <returns></returns>
        private int
        MatchPathSortFolderList(
                                Dictionary<byte, SortedSet<int>> dicFolderMftRecordNoList,
                                ref byte[] byteResultBuf
                                )
        {

            // Scans the path-order folder sort list in parallel slices and keeps each entry whose
            // drive and record number were requested. The packed 10-byte records come back in
            // sort-list order through byteResultBuf, and the return value is their count, or -1
            // after a logged exception. If the scan yields fewer records than requested, the
            // missing folders are appended at the end.
            try
            {
                //マッチングソート対象フォルダ件数取得
                var listCount = 0;
                var nTotalCount = 0;
                // nTotalCount is the number of requested folders over all drives. It sizes each
                // slot's first buffer and is the figure the merged count is checked against.
                foreach (byte drive in dicFolderMftRecordNoList.Keys)
                {
                    nTotalCount += dicFolderMftRecordNoList[drive].Count;
                }

                //プロセッサ数取得
                var nMaxCpu = Environment.ProcessorCount;
                if (nMaxCpu < 1) { nMaxCpu = 1; }

                //スレッド数決定
                var nSortListCount = nSortPathFolderListBytes / SORT_PATH_FOLDER_LIST_VALUE_BYTES;
                // Sets the slice size. With fewer records than processors it starts at the
                // processor count and is clamped to the record count, so slot 0 takes every
                // record; otherwise it is records / processors + 1. Example: 1000 records on 8
                // processors gives 126 per slot, so slots 0–6 take 882 records and slot 7 the
                // remaining 118.
                var nThreadRecordCount = 0;
                if (nSortListCount < nMaxCpu)
                {
                    nThreadRecordCount = nMaxCpu;
                }
                else
                {
                    nThreadRecordCount = nSortListCount / nMaxCpu + 1;
                }
                if (nThreadRecordCount > nSortListCount) { nThreadRecordCount = nSortListCount; }

                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト レコード件数=" + nSortListCount.ToString() + "件  スレッド別処理件数=" + nThreadRecordCount.ToString() + "件");

                //マッチング処理スレッドテーブル生成
                var matchFolderPathThreadValue = new clsMatchFolderPathThreadValue[nMaxCpu];
                var nStartRecordPos = 0;
                for (var i = 0; i < nMaxCpu; i++)
                {
                    matchFolderPathThreadValue[i] = new clsMatchFolderPathThreadValue();

                    // Slices are laid end to end from record 0. The clamp keeps nStartRecordPos at
                    // or below the record count, so slots past the end get a start equal to that
                    // count and a length of 0. With 5 records on 8 processors, slot 0 covers
                    // records 0–4 and slots 1–7 are empty.
                    if (nStartRecordPos <= nSortListCount)
                    {
                        matchFolderPathThreadValue[i].nStartRecordPos = nStartRecordPos; //開始レコード位置設定

                        if (i == nMaxCpu - 1)
                        {
                            // The last slot takes whatever is left, so together the slices cover
                            // every sort-list record exactly once.
                            matchFolderPathThreadValue[i].nMftRecordCount = nSortListCount - nStartRecordPos; //最終スレッド端数は残り全件
                        }
                        else
                        {
                            matchFolderPathThreadValue[i].nMftRecordCount = nThreadRecordCount; //レコード件数設定
                        }

                        if ((matchFolderPathThreadValue[i].nStartRecordPos + matchFolderPathThreadValue[i].nMftRecordCount) > nSortListCount)
                        {
                            matchFolderPathThreadValue[i].nMftRecordCount = nSortListCount - matchFolderPathThreadValue[i].nStartRecordPos; //レコード件数設定
                        }

                        nStartRecordPos = nStartRecordPos + matchFolderPathThreadValue[i].nMftRecordCount; //開始位置・レコード件数（マルチスレッド処理領域開始位置）更新
                    }
                    else
                    {
                        matchFolderPathThreadValue[i].nStartRecordPos = -1;
                        matchFolderPathThreadValue[i].nMftRecordCount = 0;
                    }
                }

                //処理開始
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストマッチングスレッド実行開始 : " + nTotalCount.ToString() + "件");

                //並行待機して全部のスレッドが終了まで。マルチ処理。
                Parallel.For(0, nMaxCpu, (int nThreadNo) =>
                {
                    // Each worker writes only its own slot of matchFolderPathThreadValue. It reads
                    // the shared sort list, request dictionary and mftDataValue without changing
                    // them, and Parallel.For returns only after every slot has run. The merge
                    // below goes by each slot's written byte count, not by the worker's Boolean
                    // result.
                    this.MatchPathSortFolderListThread(
                                                        nThreadNo,
                                                        dicFolderMftRecordNoList,
                                                        nTotalCount,
                                                        ref matchFolderPathThreadValue
                                                        );
                });

                //スレッド完了 件数確定
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストマッチングスレッド実行完了 : " + nTotalCount.ToString() + "件");
                // Slot buffers are joined in slot order, and the slots hold consecutive ascending
                // ranges of the sort list, so the merged buffer keeps the sort list's order.
                var nAllResultBufBytes = 0;
                for (var i = 0; i < nMaxCpu; i++)
                {
                    nAllResultBufBytes += matchFolderPathThreadValue[i].nResultBufWriteBytes;
                }
                // The merged buffer is sized exactly to the bytes written, with no spare room,
                // which is why appending unmatched folders below has to resize it.
                byteResultBuf = new byte[nAllResultBufBytes];
                var nCopyStartPos = 0;
                for (var i = 0; i < nMaxCpu; i++)
                {
                    if (matchFolderPathThreadValue[i].nResultBufWriteBytes > 0)
                    {
                        Array.Copy((Array)(matchFolderPathThreadValue[i].byteResultBuf), 0, (Array)(byteResultBuf), nCopyStartPos, matchFolderPathThreadValue[i].nResultBufWriteBytes);
                        nCopyStartPos += matchFolderPathThreadValue[i].nResultBufWriteBytes;
                        // Each slot's record count is its byte count divided by the 10-byte record
                        // size.
                        listCount += matchFolderPathThreadValue[i].nResultBufWriteBytes / MFT_RECORD_LIST_VALUE_BYTES;
                    }
                }

                //処理結果チェック
                if (listCount != nTotalCount)
                {
                    // A mismatch is logged at debug level, not treated as an error. A request goes
                    // unmatched when its record is not in the sort list or when the worker found
                    // no parent number for it. A count above nTotalCount is returned unchanged.
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストマッチング件数不整合発生 : 抽出件数=" + nTotalCount.ToString() + "件  マッチング件数=" + listCount.ToString() + "件"); //例外ではない 130
                    if (listCount < nTotalCount)
                    {

                        //未登録レコードマッチング
                        var dicAddFolderMftRecordNoList = new Dictionary<byte, SortedSet<int>>();
                        
                        //マッチング済みフォルダリスト 
                        var dicResultRecordNo = new Dictionary<byte, SortedSet<int>>();
                        // Collects, per drive, the record numbers already in the buffer by reading
                        // the 4-byte field at offset 5 of each 10-byte entry.
                        byte getDriveID = 0;
                        var nGetMftRecordNo = 0;
                        for (var z = 0; z < listCount; z++)
                        {
                            getDriveID = byteResultBuf[z * MFT_RECORD_LIST_VALUE_BYTES];
                            nGetMftRecordNo = byteResultBuf[z * MFT_RECORD_LIST_VALUE_BYTES + 5] + (byteResultBuf[z * MFT_RECORD_LIST_VALUE_BYTES + 5 + 1] << 8) + (byteResultBuf[z * MFT_RECORD_LIST_VALUE_BYTES + 5 + 2] << 16) + (byteResultBuf[z * MFT_RECORD_LIST_VALUE_BYTES + 5 + 3] << 24);
                            if (dicResultRecordNo.ContainsKey(getDriveID) == false)
                            {
                                dicResultRecordNo.Add(getDriveID, new SortedSet<int>());
                            }
                            dicResultRecordNo[getDriveID].Add(nGetMftRecordNo);
                        }

                        //抽出件数とマッチング済みの件数を比較し、未登録レコードをリストに追加
                        var nAddCount = 0;
                        // A requested folder is queued for appending, and counted in nAddCount,
                        // when its drive has no matches at all or its record number is absent from
                        // that drive's matched set.
                        foreach (byte drive in dicFolderMftRecordNoList.Keys)
                        {
                            foreach (var mftRecordNo in dicFolderMftRecordNoList[drive])
                            {
                                var nCompareResult = false;
                                if (dicResultRecordNo.ContainsKey(drive) == false)
                                {
                                    nCompareResult = true;
                                }
                                else
                                {
                                    if (dicResultRecordNo[drive].Contains(mftRecordNo) == false)
                                    {
                                        nCompareResult = true;
                                    }
                                }

                                if (nCompareResult == true)
                                {
                                    if (dicAddFolderMftRecordNoList.ContainsKey(drive) == false)
                                    {
                                        dicAddFolderMftRecordNoList.Add(drive, new SortedSet<int>());
                                    }
                                    dicAddFolderMftRecordNoList[drive].Add(mftRecordNo);

                                    nAddCount++;
                                }
                            }
                        }
                        // Array.Resize keeps the existing bytes and zero-fills the new tail of
                        // nAddCount records.
                        clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストに未登録フォルダ追加 : " + nAddCount.ToString() + "件"); //例外ではない 130

                        //byteResultBuf追加領域確保
                        Array.Resize(ref byteResultBuf, nAllResultBufBytes + (MFT_RECORD_LIST_VALUE_BYTES * nAddCount));

                        //リストに記録されていないフォルダをbyteResultBufに追加
                        foreach (byte drive in dicAddFolderMftRecordNoList.Keys)
                        {
                            foreach (var mftRecordNo in dicAddFolderMftRecordNoList[drive])
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "未登録フォルダ追加 : ドライブID=" + drive.ToString() + "  フォルダMFTレコード番号=" + mftRecordNo.ToString()); //例外ではない 130
                                // Appended entries keep the record layout: the drive ID, a parent
                                // field of FF FF FF FF that decodes as −1, the record number
                                // little-endian at offset 5, and attribute byte 0. They come after
                                // all scanned entries, ordered by the queue dictionary's drives
                                // and then by ascending record number, not by the sort list.
                                byteResultBuf[nCopyStartPos] = drive;
                                byteResultBuf[nCopyStartPos + 0 + 1] = 255;
                                byteResultBuf[nCopyStartPos + 0 + 1 + 1] = 255;
                                byteResultBuf[nCopyStartPos + 0 + 1 + 2] = 255;
                                byteResultBuf[nCopyStartPos + 0 + 1 + 3] = 255; //親フォルダをMFT-MAX値
                                // Example: record 70000 (0x00011170) is stored as 0x70, 0x11,
                                // 0x01, 0x00.
                                byteResultBuf[nCopyStartPos + 0 + 5] = (byte)(mftRecordNo & 0xFF);
                                byteResultBuf[nCopyStartPos + 0 + 5 + 1] = (byte)((mftRecordNo & 0xFF00) >> 8);
                                byteResultBuf[nCopyStartPos + 0 + 5 + 2] = (byte)((mftRecordNo & 0xFF0000) >> 16);
                                byteResultBuf[nCopyStartPos + 0 + 5 + 3] = (byte)((mftRecordNo & 0xFF000000) >> 24);
                                byteResultBuf[nCopyStartPos + 0 + 9] = 0;
                                // nCopyStartPos continues from the end of the merged scan results,
                                // which is where the resized tail begins.
                                nCopyStartPos = nCopyStartPos + MFT_RECORD_LIST_VALUE_BYTES;
                                listCount++;
                            }
                        }

                        dicAddFolderMftRecordNoList.Clear();
                        dicAddFolderMftRecordNoList = null;

                        dicResultRecordNo.Clear();
                        dicResultRecordNo = null;
                    }
                    
                }

                //戻り値設定
                return listCount;
            }
            catch (Exception ex)
            {
                // Exceptions in slicing, merging or appending are logged with the stack and
                // reported as -1.
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
        }

        /// <summary>
        /// パス順ソート フォルダリスト マッチング 処理個別スレッド事項 
        /// </summary>
        /// <param name="nThreadNo">スレッド番号</param>
        /// <param name="dicFolderMftRecordNoList">dicFolderMftRecordNoList</param>
        /// <param name="nTotalCount">抽出件数</param>
        /// <param name="threadValue">スレッド作業領域Array</param>
        /// <returns></returns>
        private Boolean
        MatchPathSortFolderListThread(
                                      int nThreadNo,
                                      Dictionary<byte, SortedSet<int>> dicFolderMftRecordNoList,
                                      int nTotalCount,
                                      ref clsMatchFolderPathThreadValue[] threadValue
                                      )
        {
            // Worker for one slice of the path-order folder sort list. It reads and writes only
            // threadValue[nThreadNo], so slots share no state, and it keeps its loop counter and
            // decoded values in that slot rather than in locals. Returns false after logging an
            // exception and true otherwise, including for an empty slice.
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストマッチング（マルチスレッド） : スレッド番号=" + nThreadNo.ToString()
                                  + "  開始位置=" + threadValue[nThreadNo].nStartRecordPos.ToString()
                                  + "  処理件数=" + threadValue[nThreadNo].nMftRecordCount.ToString() + "件");

                #region マッチング処理

                //なしなら何もせず終了
                if (threadValue[nThreadNo].nMftRecordCount <= 0)
                {
                    // An empty slice returns before a result buffer is allocated or the write
                    // position is reset.
                    return true;
                }

                //ソートリスト取得結果格納領域準備 nMftRecordCountのうち、候補のためすべて一致するとは限らず、適切な場所はわからないので割当最大
                threadValue[nThreadNo].byteResultBuf = new byte[MFT_RECORD_LIST_VALUE_BYTES * nTotalCount];

                //抽出格納位置初期化
                threadValue[nThreadNo].nResultBufWriteBytes = 0;

                //ソートリスト走査
                for (threadValue[nThreadNo].nWorkReadCount = threadValue[nThreadNo].nStartRecordPos;
                     threadValue[nThreadNo].nWorkReadCount < (threadValue[nThreadNo].nStartRecordPos + threadValue[nThreadNo].nMftRecordCount);
                     threadValue[nThreadNo].nWorkReadCount++)
                {
                    // Sort-list entries are 5 bytes: the drive ID, then the folder's record number
                    // little-endian. The drive is checked first, so the 4-byte decode is skipped
                    // for drives outside the request.
                    threadValue[nThreadNo].byteCheckDriveID = byteSortPathFolderList[threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES];
                    if (dicFolderMftRecordNoList.ContainsKey(threadValue[nThreadNo].byteCheckDriveID) == true)
                    {
                        threadValue[nThreadNo].nCheckMftRecordNo =
                            byteSortPathFolderList[threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES + 1]
                            + (byteSortPathFolderList[threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES + 1 + 1] << 8)
                            + (byteSortPathFolderList[threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES + 1 + 2] << 16)
                            + (byteSortPathFolderList[threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES + 1 + 3] << 24);
                        if (dicFolderMftRecordNoList[threadValue[nThreadNo].byteCheckDriveID].Contains(threadValue[nThreadNo].nCheckMftRecordNo) == true)
                        {
                            //行数を超えているなら拡張
                            if (threadValue[nThreadNo].byteResultBuf.Length <= threadValue[nThreadNo].nResultBufWriteBytes)
                            {
                                // The slot buffer starts with room for nTotalCount records. It
                                // grows only once the write position has reached its length, by
                                // 500000 bytes, room for 50000 more 10-byte records. With
                                // nTotalCount = 100 the first growth takes it from 1000 to 501000
                                // bytes.
                                threadValue[nThreadNo].nNewResultBufBytes = threadValue[nThreadNo].nResultBufWriteBytes + 500000;//加算
                                clsLogger.WriteLog(LogLevel.INFORMATION, "パス順ソートフォルダリストマッチング 検索結果格納領域サイズ拡張 : " + threadValue[nThreadNo].byteResultBuf.Length.ToString() + "バイト→" + threadValue[nThreadNo].nNewResultBufBytes.ToString() + "バイト");
                                Array.Resize(ref threadValue[nThreadNo].byteResultBuf, threadValue[nThreadNo].nNewResultBufBytes);
                            }

                            //親レコード番号取得
                            threadValue[nThreadNo].nCheckParentMftRecordNo = 0;
                            // The parent number comes from the drive's folder dictionary. A drive
                            // or record that mftDataValue does not contain leaves it at 0.
                            if (
                                (this.mftDataValue.ContainsKey(threadValue[nThreadNo].byteCheckDriveID) == true)
                                && (this.mftDataValue[threadValue[nThreadNo].byteCheckDriveID].dicFolderInfo.ContainsKey(threadValue[nThreadNo].nCheckMftRecordNo) == true)
                            )
                            {
                                threadValue[nThreadNo].nCheckParentMftRecordNo = this.mftDataValue[threadValue[nThreadNo].byteCheckDriveID].dicFolderInfo[threadValue[nThreadNo].nCheckMftRecordNo].nParentMftRecordNo;
                            }
                            // A parent number of 0 counts as unregistered: the entry is logged and
                            // not written. The folder then counts as unmatched, and
                            // MatchPathSortFolderList may append it with the FF FF FF FF parent
                            // marker if the overall count falls short.
                            if (threadValue[nThreadNo].nCheckParentMftRecordNo == 0)
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "親レコード番号未登録 : " + threadValue[nThreadNo].byteCheckDriveID.ToString() + " " + threadValue[nThreadNo].nCheckMftRecordNo.ToString());
                            }
                            else
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストマッチング : 検索結果格納領域追加 " + threadValue[nThreadNo].byteCheckDriveID.ToString() + " " + threadValue[nThreadNo].nCheckParentMftRecordNo.ToString());
                                //抽出
                                    threadValue[nThreadNo].byteResultBuf[threadValue[nThreadNo].nResultBufWriteBytes + 0] = byteSortPathFolderList[threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES + 0]; //ドライブ番号格納
                                    // The output entry takes the drive ID from the sort list and
                                    // the parent number little-endian at offsets 1–4. The four
                                    // record-number bytes are then copied unchanged from the sort
                                    // list to offsets 5–8. Byte 9 is never written and stays 0
                                    // from allocation or resizing.
                                    threadValue[nThreadNo].byteResultBuf[threadValue[nThreadNo].nResultBufWriteBytes + 1] = (byte)(threadValue[nThreadNo].nCheckParentMftRecordNo & 0xFF);
                                    threadValue[nThreadNo].byteResultBuf[threadValue[nThreadNo].nResultBufWriteBytes + 1 + 1] = (byte)((threadValue[nThreadNo].nCheckParentMftRecordNo & 0xFF00) >> 8);
                                    threadValue[nThreadNo].byteResultBuf[threadValue[nThreadNo].nResultBufWriteBytes + 1 + 2] = (byte)((threadValue[nThreadNo].nCheckParentMftRecordNo & 0xFF0000) >> 16);
                                    threadValue[nThreadNo].byteResultBuf[threadValue[nThreadNo].nResultBufWriteBytes + 1 + 3] = (byte)((threadValue[nThreadNo].nCheckParentMftRecordNo & 0xFF000000) >> 24);
                                    Array.Copy( //ソートファイルリストに記録されているMFTレコード番号情報格納
                                               (Array)(byteSortPathFolderList), //コピー元
                                               threadValue[nThreadNo].nWorkReadCount * SORT_PATH_FOLDER_LIST_VALUE_BYTES + 1, //コピー元格納位置
                                               (Array)(threadValue[nThreadNo].byteResultBuf),
                                               threadValue[nThreadNo].nResultBufWriteBytes + 5, //コピー先格納開始位置
                                               SORT_PATH_FOLDER_LIST_VALUE_BYTES - 1 //コピー件数
                                               );
                                    // Advances by a full 10-byte record rather than the 9 bytes
                                    // written, which keeps every entry aligned to
                                    // MFT_RECORD_LIST_VALUE_BYTES for the merge and the decoder.
                                    threadValue[nThreadNo].nResultBufWriteBytes = threadValue[nThreadNo].nResultBufWriteBytes + MFT_RECORD_LIST_VALUE_BYTES; //格納領域再設定位置更新

                            }
                        }
                    }
                }

                #endregion

                //フォルダマッチング完了--------------------------処理正常完了
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false; whatever the slot had written
                // before the exception stays in place.
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region ファイル名順ソートフォルダリスト マッチング

        /// <summary>
        /// ファイル名順ソート フォルダリスト マッチング clsMftDatabase_MatchNameSortFolderList_3_12_0_4
        /// 検索条件値のマッチング処理（先頭8バイト付ファイル名コードソート順リストソート・ファイル名順ソートリストソート）
        /// </summary>
        /// <param name="dicFolderMftRecordNoList">dicFolderMftRecordNoList</param>
        /// <param name="byteResultBuf">取得レコード情報（どちらの場合も不均一なためbyte配列のままとする） 0:フォルダ→0:ドライブID,1:4バイト:フォルダMFTレコード番号,5:4バイト:ソートリストMFTレコード番号 1:ファイル→なし</param>
        /// <returns></returns>
        private int
        MatchNameSortFolderList(
                                Dictionary<byte, SortedSet<int>> dicFolderMftRecordNoList,
                                ref byte[] byteResultBuf
                                )
        {
            // Name-order counterpart of MatchPathSortFolderList. Slices are cut over
            // nFuzzyFolderNameHeadCodeList with one slot per processor, each slot is handed to
            // MatchNameSortFolderListThread in parallel, and the slot buffers are joined in slot
            // order into byteResultBuf. Returns the number of joined 10-byte records, or -1 after
            // a logged exception. Nothing is checked against nTotalCount and no unmatched folders
            // are appended here.
            try
            {
                //マッチングソート対象フォルダ件数取得
                var listCount = 0;
                // nTotalCount plays no part in slicing here; it is only passed on to the workers.
                var nTotalCount = 0;
                foreach (byte drive in dicFolderMftRecordNoList.Keys)
                {
                    nTotalCount += dicFolderMftRecordNoList[drive].Count;
                }

                //プロセッサ数取得
                var nMaxCpu = Environment.ProcessorCount;
                if (nMaxCpu < 1) { nMaxCpu = 1; }

                //スレッド数決定
                var nThreadRecordCount = 0;
                // Uses the same slicing rule as the path variant, but over the head-code array
                // length. Example: 20 head codes on 4 processors gives 6 per slot, so slots 0–2
                // take 18 codes and slot 3 takes 2.
                if (this.nFuzzyFolderNameHeadCodeList.Length < nMaxCpu)
                {
                    nThreadRecordCount = nMaxCpu;
                }
                else
                {
                    nThreadRecordCount = this.nFuzzyFolderNameHeadCodeList.Length / nMaxCpu + 1;
                }
                if (nThreadRecordCount > this.nFuzzyFolderNameHeadCodeList.Length) { nThreadRecordCount = this.nFuzzyFolderNameHeadCodeList.Length; }

                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリスト レコード件数=" + this.nFuzzyFolderNameHeadCodeList.Length + "件  スレッド別処理件数=" + nThreadRecordCount.ToString() + "件");

                //マッチング処理スレッドテーブル生成
                var matchFolderNameThreadValue = new clsMatchFolderNameThreadValue[nMaxCpu];
                var nStartRecordPos = 0;
                for (var i = 0; i < nMaxCpu; i++)
                {
                    matchFolderNameThreadValue[i] = new clsMatchFolderNameThreadValue();

                    // Slices run end to end; once the array is used up, the remaining slots get a
                    // start equal to its length and a count of 0.
                    if (nStartRecordPos <= this.nFuzzyFolderNameHeadCodeList.Length)
                    {
                        matchFolderNameThreadValue[i].nFuzzyHeadListStartPos = nStartRecordPos; //開始レコード位置設定

                        if (i == nMaxCpu - 1)
                        {
                            matchFolderNameThreadValue[i].nFuzzyHeadListCount = this.nFuzzyFolderNameHeadCodeList.Length - nStartRecordPos; //最終スレッド端数は残り全件
                        }
                        else
                        {
                            matchFolderNameThreadValue[i].nFuzzyHeadListCount = nThreadRecordCount; //レコード件数設定
                        }


                        if ((matchFolderNameThreadValue[i].nFuzzyHeadListStartPos + matchFolderNameThreadValue[i].nFuzzyHeadListCount) > this.nFuzzyFolderNameHeadCodeList.Length)
                        {
                            matchFolderNameThreadValue[i].nFuzzyHeadListCount = this.nFuzzyFolderNameHeadCodeList.Length - matchFolderNameThreadValue[i].nFuzzyHeadListStartPos; //レコード件数設定
                        }

                        nStartRecordPos = nStartRecordPos + matchFolderNameThreadValue[i].nFuzzyHeadListCount; //開始位置・レコード件数（マルチスレッド処理領域開始位置）更新
                    }
                    else
                    {
                        matchFolderNameThreadValue[i].nFuzzyHeadListStartPos = -1;
                        matchFolderNameThreadValue[i].nFuzzyHeadListCount = 0;
                    }
                }

                //処理開始
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリストマッチングスレッド実行開始");

                //並行待機して全部のスレッドが終了まで。
                Parallel.For(0, nMaxCpu, (int nThreadNo) =>
                {
                    // Every worker gets the whole slot array by reference plus its own index, and
                    // all of them finish before Parallel.For returns.
                    this.MatchNameSortFolderListThread(
                                                       nThreadNo,
                                                       dicFolderMftRecordNoList,
                                                       nTotalCount,
                                                       ref matchFolderNameThreadValue
                                                       );

                });

                //スレッド完了 件数確定
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名順ソートフォルダリストマッチングスレッド実行完了");
                // The per-slot count is bytes written divided by MFT_RECORD_LIST_VALUE_BYTES, so
                // it relies on workers writing whole 10-byte records. The memory log after the
                // merge calls GC.GetTotalMemory(true), which forces a full collection on every
                // call even when debug output is off, because the message string is built before
                // WriteLog runs.
                var nAllResultBufBytes = 0;
                for (var i = 0; i < nMaxCpu; i++)
                {
                    nAllResultBufBytes += matchFolderNameThreadValue[i].nResultBufWriteBytes;
                }
                byteResultBuf = new byte[nAllResultBufBytes];
                var nCopyStartPos = 0;
                for (var i = 0; i < nMaxCpu; i++)
                {
                    if (matchFolderNameThreadValue[i].nResultBufWriteBytes > 0)
                    {
                        Array.Copy((Array)matchFolderNameThreadValue[i].byteResultBuf, 0, (Array)byteResultBuf, nCopyStartPos, matchFolderNameThreadValue[i].nResultBufWriteBytes);
                        nCopyStartPos += matchFolderNameThreadValue[i].nResultBufWriteBytes;
                        listCount += matchFolderNameThreadValue[i].nResultBufWriteBytes / MFT_RECORD_LIST_VALUE_BYTES;
                    }
                }

                //ガベージコレクション
                clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行（ファイル名順ソートフォルダリストマッチング完了） メモリ使用量:" + string.Format("{0:#,0}", GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", GC.GetTotalMemory(true)) + " byte");

                //戻り値設定
                return listCount;
            }
            catch (Exception ex)
            {
                // Failures in slicing or merging, such as a null head-code array, are logged with
                // the stack and reported as -1.
                var st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }

        }

        #endregion

    }
}
