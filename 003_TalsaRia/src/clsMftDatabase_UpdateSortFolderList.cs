/*
 * Applies a batch of folder changes to a flat, path-ordered list of folder entries in which each
 * entry is 5 bytes: a drive ID byte followed by a little-endian 32-bit MFT record number.
 * UpdateSortFolderListFunction loads the list, removes entries through RemoveSortPathFolderList,
 * inserts new entries through AddSortPathFolderList, registers the result and then hands the same
 * buffer and byte count to the name-ordered update. The remove and add steps share the buffer
 * through ref parameters, so both the array and its valid byte count can change between calls.
 * Each parent's new children are placed among that parent's existing direct children by fuzzy file
 * name, after SortAddPathListValue has put them in order with a comb sort. A drive and record pair
 * is packed into one ulong key as the record number plus the drive ID shifted left 32 bits.
 */
using common;
using Microsoft.VisualBasic.Logging;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using Microsoft.Win32;

namespace TalsaRia
{
    /// <summary>
    /// TC_MFT_DATABASEクラス
    /// 
    /// __int64 u64MftId : MFTレコード連番
    /// unsigned char byteDriveID : ドライブID(Base26数を0～25で表した数)
    /// uint32_t	nMftRecordNO : MFTレコード番号
    /// uint16_t	nMftSequenceNo : MFTシーケンス番号
    /// __int64 nParentMftId : 親フォルダのMFTレコード連番(0:未登録、-1:ルート)
    /// unsigned char byteParentDriveID : 959親フォルダのドライブID(255:未使用)
    /// uint32_t nParentRecordNo : 親フォルダのMFTレコード番号(0xFFFFFFFF:未使用)
    /// uint16_t nParentSequenceNO : 親フォルダのMFTシーケンス番号(0xFFFF:未使用)
    /// wchar_t FileName[FILE_NAME_MAX] : ファイル名
    /// unsigned char byteFuzzyFileName[FUZZY_FILENAME_MAX_BYTES + 100] : あいまい検索用ファイル名
    /// uint32_t nFuzzyFileNameBytes : あいまい検索ファイル名バッファのバイト数
    /// uint32_t nFileNameLength : ファイル名長
    /// FILETIME ftCreate : 作成日時
    /// FILETIME ftUpdate : 更新日時
    /// FILETIME ftAccess : アクセス日時
    /// uint32_t nAttribute : 属性
    /// uint64_t u64FileSize : 使用ファイルサイズ(上位4バイトで検索種別を判定する。0x00000000：半角文字、0x10000000：全角文字、0xFF000000：不正Unicodeコード)
    /// uint32_t nExtensionNo : 拡張子番号
    /// 
    /// MFTレコード情報の管理クラス
    /// MFTレコードはMFTレコード番号で一意に定まることに気をつけること。例えば、親フォルダが同じ（MFTレコード番号が同じ）で、ファイル名も同じというデータがあった場合に、
    /// u64MftIDやu32ParentMftIDを使って比較してしまうと、同じフォルダにもかかわらず別のフォルダ扱いになってしまうため注意。
    /// </summary>
    public partial class clsMftDatabase
    {
        /// <summary>
        /// Runs the whole update in a fixed order: analyse, load, remove, add, register, then
        /// update the name lists. Only the analysis failing or an empty list stops the run early.
        /// Failures in the later steps are logged and the run continues, so a partly updated buffer
        /// can still be registered.
        /// </summary>
        private bool UpdateSortFolderListFunction(List<clsUpdateSortListValue> updateSortFolderList)
        {
            byte[] byteNewSortPathFolderList = null;
            try
            {
                // A null or empty batch is not an error; the method reports success without
                // touching the list.
                if (updateSortFolderList == null) return true;
                if (updateSortFolderList.Count <= 0) return true;

                //  ソートフォルダリスト更新情報のパスの親フォルダ別振り分け
                HashSet<ulong> hsAllUpdateSortList = null;
                Dictionary<ulong, SortedDictionary<int, clsUpdateSortListValue>> dicAddPathList = null, dicRemovePathList = null;
                HashSet<ulong> hsFuzzyFileNameHeaderChanged = null;
                Dictionary<ulong, SortedDictionary<int, clsUpdateSortListValue>> dicFuzzyFileNameHeader = null;
                Dictionary<ulong, SortedDictionary<int, clsUpdateSortListValue>> dicDeleteFuzzyFileNameHeaderMftRecord = null;
                // The removal and addition maps are keyed by the packed parent folder key, and
                // each inner map holds the entries for that parent. A failed analysis is logged,
                // but the method still returns true.
                if (!AnalyzeUpdateSortList(updateSortFolderList, ref hsAllUpdateSortList, ref dicAddPathList, ref dicRemovePathList,
                    ref hsFuzzyFileNameHeaderChanged, ref dicFuzzyFileNameHeader, ref dicDeleteFuzzyFileNameHeaderMftRecord))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ソートフォルダリスト更新情報 あいまい検索ファイル名見出し別格納エラー");
                    return true;
                }

                //  パス順ソートフォルダリスト取得
                int nSortPathFolderListBytes = GetSortPathFolderListBuffer(ref byteNewSortPathFolderList);
                // With no stored list there is nothing to remove from or insert into, so the run
                // ends with true.
                if (nSortPathFolderListBytes <= 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト未登録");
                    return true;
                }

                //  パス順ソートフォルダリストから削除
                if (!RemoveSortPathFolderList(dicRemovePathList, ref byteNewSortPathFolderList, ref nSortPathFolderListBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト削除エラー");
                }

                //  パス順ソートフォルダリストから追加
                if (!AddSortPathFolderList(dicAddPathList, ref byteNewSortPathFolderList, ref nSortPathFolderListBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト追加エラー");
                }
                // The list is registered even if removal or addition logged an error, because
                // those steps only log and never stop the run.
                if (!RegistSortPathFolderList(ref byteNewSortPathFolderList, nSortPathFolderListBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "更新後パス順ソートフォルダリスト DB登録エラー");
                }

                //  あいまい検索ファイル名見出し別の更新
                if (!UpdateSortNameFolderList(updateSortFolderList, hsFuzzyFileNameHeaderChanged, dicFuzzyFileNameHeader, dicDeleteFuzzyFileNameHeaderMftRecord, byteNewSortPathFolderList, nSortPathFolderListBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名見出し別反映エラー");
                }

                // Every path that does not throw reports true, including the early exits that were
                // only logged. False means an exception was caught.
                return true;
            }
            catch (Exception ex)
            {
                // The current stack trace is logged together with the exception for diagnosis.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                byteNewSortPathFolderList = null;
            }
        }

        /// <summary>
        /// Deletes every listed drive and record pair from the buffer. It first records the byte
        /// offsets of matching entries and then compacts the remaining entries in one forward pass.
        /// The result is written back into the same array, and nSortPathFolderListBytes is shrunk
        /// to match.
        /// </summary>
        private bool RemoveSortPathFolderList(Dictionary<ulong, SortedDictionary<int, clsUpdateSortListValue>> dicRemovePathList, ref byte[] byteSortPathFolderList, ref int nSortPathFolderListBytes)
        {
            try
            {
                // An empty removal map leaves the buffer and byte count unchanged.
                if (dicRemovePathList.Count <= 0) return true;

                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト 削除開始 : " + dicRemovePathList.Count.ToString() + "件");
                // Only the drive ID and record number of each target are kept, packed as one key.
                // Example: drive 2 and record 100 give (2 << 32) + 100 = 8589934692.
                HashSet<ulong> hsRemoveMftRecordOrderList = new HashSet<ulong>();
                foreach (ulong u64FolderMftId in dicRemovePathList.Keys)
                {
                    foreach (int nUpdateSortListNO in dicRemovePathList[u64FolderMftId].Keys)
                    {
                        hsRemoveMftRecordOrderList.Add((ulong)dicRemovePathList[u64FolderMftId][nUpdateSortListNO].nMftRecordNo
                            + ((ulong)dicRemovePathList[u64FolderMftId][nUpdateSortListNO].byteDriveID << 32));
                    }
                }
                int nRemoveCount = 0, nRemainBytes = 0;
                byte byteNowDriveID = 0;
                int nNowMftRecordNo = 0;

                //  パス順ソートフォルダリストの先頭から5バイトずつ読み、削除対象MFTレコードかどうか判定する
                //  削除対象MFTレコードの場合は削除対象リストに追加し、ループ終了後に
                //  パス順ソートフォルダリストから削除時に削除対象リストの位置からカウントすることで
                //  削除対象を判定可能とする
                SortedSet<int> ssRemoveOrderList = new SortedSet<int>();
                ulong u64NowMftId = 0;
                // Each step decodes one 5-byte entry: byte 0 is the drive ID and bytes 1 to 4 are
                // the record number, least significant byte first. Example: 01 64 00 00 00 decodes
                // to drive 1, record 100.
                for (int nSortFolderListNO = 0; nSortFolderListNO < nSortPathFolderListBytes; nSortFolderListNO += 5)
                {
                    byteNowDriveID = byteSortPathFolderList[nSortFolderListNO];
                    nNowMftRecordNo = (int)byteSortPathFolderList[nSortFolderListNO + 1] + ((int)byteSortPathFolderList[nSortFolderListNO + 1 + 1] << 8)
                        + ((int)byteSortPathFolderList[nSortFolderListNO + 1 + 2] << 16) + ((int)byteSortPathFolderList[nSortFolderListNO + 1 + 3] << 24);
                    u64NowMftId = (ulong)nNowMftRecordNo + ((ulong)byteNowDriveID << 32);
                    if (hsRemoveMftRecordOrderList.Contains(u64NowMftId))
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "削除対象MFTレコード : " + clsDriveID.GetDriveLetter(byteNowDriveID)
                            + "  MFTレコード番号=" + nNowMftRecordNo.ToString() + "  位置=" + nSortFolderListNO.ToString());
                        // The matched key is taken out of the set, so if the same pair occurs
                        // twice in the buffer only its first occurrence is removed.
                        ssRemoveOrderList.Add(nSortFolderListNO);
                        hsRemoveMftRecordOrderList.Remove(u64NowMftId);
                    }
                }
                // Keys still in the set were never found in the buffer. They are logged as errors,
                // but the method still succeeds.
                if (hsRemoveMftRecordOrderList.Count > 0)
                {
                    foreach (ulong u64RemainMftId in hsRemoveMftRecordOrderList)
                    {
                        byte byteRemainDriveID = (byte)((u64RemainMftId & 0xFFFFFFFF00000000) >> 32);
                        int nRemainMftRecordNo = (int)(u64RemainMftId & 0xFFFFFFFF);
                        clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト 未登録MFTレコード(削除対象) : " + clsDriveID.GetDriveLetter(byteRemainDriveID)
                            + "  レコード番号=" + nRemainMftRecordNo.ToString());
                    }
                }
                hsRemoveMftRecordOrderList = null;

                //  削除対象MFTレコード格納リストの位置（パス順ソートフォルダリストに存在する位置）を参照して走査しながらリスト削除
                byte[] byteNewSortPathFolderList = new byte[nSortPathFolderListBytes];
                int nNewSortPathFolderListBytes = 0;
                nRemoveCount = 0;
                nRemainBytes = 0;
                // nRemoveCount is the read position in the old buffer. The bytes before each
                // removed offset are copied, then 5 bytes are skipped. Example: with 20 bytes and
                // offsets 5 and 15, bytes 0 to 4 are copied and the cursor moves to 10; bytes 10
                // to 14 are copied and the cursor moves to 20; the new count is 10.
                foreach (int nRemoveListNO in ssRemoveOrderList)
                {
                    nRemainBytes = nRemoveListNO - nRemoveCount;    //  削除対象MFTレコードまでへのMFTレコード格納リストバイト数
                    if (nRemainBytes > 0)
                    {
                        Array.Copy(byteSortPathFolderList, nRemoveCount, byteNewSortPathFolderList, nNewSortPathFolderListBytes, nRemainBytes);
                        nRemoveCount += nRemainBytes;
                        nNewSortPathFolderListBytes += nRemainBytes;
                    }
                    nRemoveCount += 5;     //  削除対象分後ろに進めて次のコピーへ
                }


                //  残りの部分をコピー
                nRemainBytes = nSortPathFolderListBytes - nRemoveCount;
                if (nRemainBytes > 0)
                {
                    Array.Copy(byteSortPathFolderList, nRemoveCount, byteNewSortPathFolderList, nNewSortPathFolderListBytes, nRemainBytes);
                    nNewSortPathFolderListBytes += nRemainBytes;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "削除結果をパス順ソートフォルダリストに反映 : " + nSortPathFolderListBytes.ToString() + "バイト→" + nNewSortPathFolderListBytes.ToString() + "バイト");
                //  実行キャッシュのパス順ソートフォルダリストを書き換え
                if (nNewSortPathFolderListBytes > 0)
                {
                    // The compacted bytes overwrite the front of the caller's array. The array
                    // keeps its length, so the bytes past the new count are left over and must be
                    // ignored.
                    Array.Copy(byteNewSortPathFolderList, 0, byteSortPathFolderList, 0, nNewSortPathFolderListBytes);
                }

                // The caller's byte count becomes the compacted size through ref, and it is 0 if
                // every entry was removed.
                nSortPathFolderListBytes = nNewSortPathFolderListBytes;
                byteNewSortPathFolderList = null;
                nNewSortPathFolderListBytes = 0;
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト 削除完了");
                return true;

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
        /// <summary>
        /// Inserts new child entries under their parents, one parent per pass. Each pass finds the
        /// parent's entry, walks its subtree to merge the sorted children into a work buffer, and
        /// then copies the work buffer back into the caller's array. A parent that is itself still
        /// waiting to be inserted is deferred until a later pass has placed it.
        /// </summary>
        private bool AddSortPathFolderList(Dictionary<ulong, SortedDictionary<int, clsUpdateSortListValue>> dicAddPathList, ref byte[] byteSortPathFolderList, ref int nSortPathFolderListBytes)
        {
            byte[] byteMergePathFolfderList = null;
            byte[] byteNewMftRecordOrder = null;
            byte[] byteFuzzyAllFileName = null;
            try
            {
                int nListInsert = 0, nInsertAddCount = 0, nRecheckRank = 0;
                byte byteParentDriveID = 0;
                int nParentMftRecordNo = 0;
                // With no parents to process, the buffer is left as it is.
                if (dicAddPathList.Count <= 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト 追加対象0件");
                    return true;
                }
                //  MFTレコード順ソートリスト分を確保するとともに累積key＋path―indexが重複することを防ぐため、
                //  親フォルダ追加対象をそのまま追加（キーが存在する場合は何もしない）。
                Dictionary<ulong, List<ulong>> dicRemainAddParentFolderList = new Dictionary<ulong, List<ulong>>();
                HashSet<ulong> hsRemainAddMftRecordOrderList = new HashSet<ulong>();
                int nParentFolderListRecordCnt = 1, nInsertMftRecordOrderCount = 0;
                ulong u64NowMftId = 0;
                foreach (ulong u64AddPathListParentMftId in dicAddPathList.Keys)  //  親フォルダ分
                {
                    dicRemainAddParentFolderList.Add(u64AddPathListParentMftId, new List<ulong>());
                    // The largest child count of any parent, at least 1, sizes the shared order
                    // array so it fits every parent.
                    if (dicAddPathList[u64AddPathListParentMftId].Count > nParentFolderListRecordCnt)
                    {
                        nParentFolderListRecordCnt = dicAddPathList[u64AddPathListParentMftId].Count;
                    }
                    foreach (int nAddPathListNO in dicAddPathList[u64AddPathListParentMftId].Keys)  //  更新パスリストのMFTレコード格納リスト分
                    {
                        u64NowMftId = (ulong)dicAddPathList[u64AddPathListParentMftId][nAddPathListNO].nMftRecordNo
                            + ((ulong)dicAddPathList[u64AddPathListParentMftId][nAddPathListNO].byteDriveID << 32);
                        // A child repeated under the same parent is logged and not counted again,
                        // so the capacity below counts it once.
                        if (dicRemainAddParentFolderList[u64AddPathListParentMftId].Contains(u64NowMftId))
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト 登録対象親MFTレコード値登録 : 登録済みMFTレコード発生 "
                                + dicAddPathList[u64AddPathListParentMftId][nAddPathListNO].byteDriveID.ToString()
                                + "." + dicAddPathList[u64AddPathListParentMftId][nAddPathListNO].nMftRecordNo.ToString());
                        }
                        else
                        {
                            dicRemainAddParentFolderList[u64AddPathListParentMftId].Add(u64NowMftId);
                            nInsertMftRecordOrderCount++;
                        }
                        hsRemainAddMftRecordOrderList.Add((ulong)dicAddPathList[u64AddPathListParentMftId][nAddPathListNO].nMftRecordNo
                            + ((ulong)dicAddPathList[u64AddPathListParentMftId][nAddPathListNO].byteDriveID << 32));
                    }
                }

                // Each pending key is written at most once, because it leaves the pending set once
                // handled. So the merged list never grows past the old bytes plus 5 for each
                // counted child.
                byteMergePathFolfderList = new byte[nSortPathFolderListBytes + (nInsertMftRecordOrderCount * 5)];      //  作業用領域確保 最大で実件数 × 5 バイト増える
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト : 作業用パス順ソートフォルダリストバッファ領域確保 " + byteMergePathFolfderList.Length.ToString() + "バイト");
                int nMergePathFolderListBytes = 0, nWorkBytes = 0, nCopyBytes = 0;
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト 追加開始 : 親フォルダ="
                    + dicAddPathList.Count.ToString() + "件  全追加件数=" + nInsertMftRecordOrderCount.ToString() + "件");
                // Holds the 5-byte encoded form of the current parent, used to find it in the
                // list.
                byteNewMftRecordOrder = new byte[5];

                int[] nMftRecordOrderList = new int[nParentFolderListRecordCnt];     //  挿入対象MFTレコード内ソート用
                // Starting at int.MaxValue lets the first pass through. After that, each pass must
                // lower the number of remaining parents.
                int nPreCount = int.MaxValue;
                ulong u64NowInsertMftID = 0;
                while (dicRemainAddParentFolderList.Count > 0) //  追加親フォルダのリスト総数0件になるまで繰り返し
                {
                    // If the previous pass removed no parent, another pass would repeat it, so the
                    // loop stops.
                    if (nPreCount <= dicRemainAddParentFolderList.Count)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト追加 : 未処理ループ発生のため追加中断 前回件数=" + nPreCount.ToString() + "件");
                        break;
                    }
                    nPreCount = dicRemainAddParentFolderList.Count;
                    u64NowInsertMftID = 0;
                    // The first parent that is not itself a pending child is chosen. A new
                    // folder's own children therefore wait until the folder has been inserted and
                    // removed from the pending set, which builds new trees from the top down.
                    foreach (ulong u64InsertMftID in dicRemainAddParentFolderList.Keys)       //  追加対象親フォルダの最上層を取得
                    {
                        //  パス変更対象パスだった場合は、親フォルダが新たに追加されるパス変更対象パスとなり得る
                        //  パス変更対象被親の場合は追加しないため、その場合は次の親フォルダを探しに行く
                        if (!hsRemainAddMftRecordOrderList.Contains(u64InsertMftID))
                        {
                            u64NowInsertMftID = u64InsertMftID;
                            break;
                        }
                    }
                    // No eligible parent means every remaining parent is still pending as a child,
                    // so none can be found in the list yet.
                    if (u64NowInsertMftID <= 0)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト追加 : 追加対象選択エラーのため追加中断 前回件数=" + nPreCount.ToString() + "件");
                        break;   //  追加対象取得エラー
                    }
                    // Splits the packed key back into the drive ID in bits 32 to 39 and the record
                    // number in the low 32 bits.
                    byteParentDriveID = (byte)((u64NowInsertMftID & 0xFFFFFFFF00000000) >> 32);
                    nParentMftRecordNo = (int)(u64NowInsertMftID & 0xFFFFFFFF);

                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト追加 : 追加対象親フォルダ "
                        + clsDriveID.GetDriveLetter(byteParentDriveID) + "  親MFTレコード番号=" + nParentMftRecordNo.ToString()
                        + "  挿入件数=" + dicAddPathList[u64NowInsertMftID].Count.ToString() + "件");

                    // A single child needs no sorting: its order is position 0.
                    nMftRecordOrderList[0] = 0;     //  文字列比較ソート用に挿入MFTレコードリスト内を初期化
                    // The order array holds positions that are then used as keys into the inner
                    // map, so these lookups expect the keys to run from 0 to Count-1.
                    if (dicAddPathList[u64NowInsertMftID].Count >= 2)     //  挿入件数が2以上の場合はsortが必要
                    {
                        if (!SortAddPathListValue(dicAddPathList[u64NowInsertMftID], ref nMftRecordOrderList))
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト追加 : 追加対象MFTレコード格納リスト内部ソートエラー  "
                                + dicAddPathList[u64NowInsertMftID].Count.ToString() + "件");
                            break;   //  挿入位置特定ソートエラー
                        }
                    }

                    // The parent's entry is found by a linear scan comparing all 5 bytes, and its
                    // offset is kept in nListInsert.
                    nListInsert = -1;   //  親フォルダの存在しているパス順ソートフォルダリストの位置特定
                    byteNewMftRecordOrder[0] = byteParentDriveID;
                    byteNewMftRecordOrder[1] = (byte)(nParentMftRecordNo & 0xFF);
                    byteNewMftRecordOrder[2] = (byte)(nParentMftRecordNo >> 8);
                    byteNewMftRecordOrder[3] = (byte)(nParentMftRecordNo >> 16);
                    byteNewMftRecordOrder[4] = (byte)(nParentMftRecordNo >> 24);
                    for (int nSortFolderListNO = 0; nSortFolderListNO < nSortPathFolderListBytes; nSortFolderListNO+=5)
                    {
                        if (byteNewMftRecordOrder[0] == byteSortPathFolderList[nSortFolderListNO]
                            && byteNewMftRecordOrder[1] == byteSortPathFolderList[nSortFolderListNO + 1]
                            && byteNewMftRecordOrder[2] == byteSortPathFolderList[nSortFolderListNO + 1 + 1]
                            && byteNewMftRecordOrder[3] == byteSortPathFolderList[nSortFolderListNO + 1 + 2]
                            && byteNewMftRecordOrder[4] == byteSortPathFolderList[nSortFolderListNO + 1 + 3])
                        {
                            nListInsert = nSortFolderListNO;
                            clsLogger.WriteLog(LogLevel.DEBUG, "親MFTレコード : " + clsDriveID.GetDriveLetter(byteParentDriveID)
                                + "  親MFTレコード番号=" + nParentMftRecordNo.ToString() + "  位置=" + nListInsert.ToString());
                            break;
                        }
                    }
                    // A parent missing from the list stops the whole loop, and not just this
                    // parent. The parents left over are logged after the loop.
                    if (nListInsert < 0)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "親MFTレコード パス順ソートフォルダリスト未登録エラー : "
                            + clsDriveID.GetDriveLetter(byteParentDriveID) + "  親レコード番号=" + nParentMftRecordNo.ToString());
                        break;
                    }

                    //  パス順ソートフォルダリストの当該フォルダ配下フォルダ(1階層分)を参照し、挿入対象のMFTレコードを挿入する位置を特定する
                    nWorkBytes = nListInsert + 5;   //  親フォルダに続く配下フォルダからスキャンする。
                    Array.Copy(byteSortPathFolderList, 0, byteMergePathFolfderList, 0, nWorkBytes);
                    nMergePathFolderListBytes = nWorkBytes;     //  挿入対象発見時に挿入位置の直前までコピーした
                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストを作業用バッファにコピー : 0～" + nWorkBytes.ToString() + "バイト");
                    // The entries after the parent belong to its subtree as long as their rank is
                    // greater than the parent's rank. An entry with rank equal to the parent's
                    // rank plus one is a direct child.
                    nRecheckRank = GetFolderRank(byteParentDriveID, nParentMftRecordNo);     //  親フォルダのランキングを特定しておくことで、スキャン途中でランキングが逆転したら（親フォルダのランキング＋1未満のフォルダを超えたら）挿入ポイントの特定とする

                    // Once the end of the subtree is reached, the remaining children sort after
                    // it, so they go straight to that point without another scan.
                    bool bListEnd = false;
                    for (int nMftRecordOrderListNO = 0; nMftRecordOrderListNO < dicAddPathList[u64NowInsertMftID].Count; nMftRecordOrderListNO++)    //  挿入対象MFTレコードの格納リスト格納件数分繰り返し
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト挿入開始 : MFTレコード番号="
                            + dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo);
                        // Counts the existing entries that must be copied ahead of this child.
                        nInsertAddCount = 0;        //  挿入ポイント前に挿入するMFTレコード数。挿入ポイントまでの到達時にnInsertAddCountをコピーしてnWorkBytesを進めるのに使用。
                        // False when this key was already handled earlier, for example a repeat of
                        // the same child under this parent.
                        bool bAddValueCheck = hsRemainAddMftRecordOrderList.Contains((ulong)dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo
                            + ((ulong)dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteDriveID << 32));     //  リスト内にMFTレコードが既に存在する場合の二重登録防止

                        if (!bAddValueCheck)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト挿入 : 同一ドライブID／レコード番号挿入済のため、挿入対象外");
                        }
                        else if (bListEnd)   //  ループ途中で親フォルダの配下末尾の場合はスキャン不要
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト挿入 : リスト末尾に値を追加のため、判定不要");
                        }
                        else
                        {
                            byte byteNowCheckDriveID = 0;
                            int nNowCheckMftRecordNo = 0;
                            int nNowCheckRank = 0;
                            int nAllFileNameBytes = 0;
                            //  パス順ソートフォルダリストの走査ループ
                            //  挿入する（ファイル名ソート結果をもとにパス順ソートフォルダリストに挿入する）位置を特定する
                            for (int nAddPathListNO = nWorkBytes; nAddPathListNO < nSortPathFolderListBytes; nAddPathListNO += 5)     //  挿入位置特定ループ
                            {
                                byteNowCheckDriveID = byteSortPathFolderList[nAddPathListNO];
                                nNowCheckMftRecordNo = (int)byteSortPathFolderList[nAddPathListNO + 1] + ((int)byteSortPathFolderList[nAddPathListNO + 1 + 1] << 8)
                                    + ((int)byteSortPathFolderList[nAddPathListNO + 1 + 2] << 16) + ((int)byteSortPathFolderList[nAddPathListNO + 1 + 3] << 24);
                                // The child is already inside the parent's subtree, so it is not
                                // inserted again. Its key is still taken out of the pending set
                                // below.
                                if (byteNowCheckDriveID == dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteDriveID 
                                    && nNowCheckMftRecordNo == dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo)
                                {
                                    //  リスト上に同じドライブ／MFTレコードがあった場合、他に参照等している？場合にありうる。追加しないように対応
                                    clsLogger.WriteLog(LogLevel.ERROR, "パス順ソートフォルダリスト挿入 : 同一ドライブID／レコード番号登録済のため、挿入対象外  位置=" + nAddPathListNO.ToString() + "バイト目");
                                    bAddValueCheck = false;    //  二重登録防止
                                    break;      //  挿入ポイント特定スキャンのループ終了
                                }

                                nNowCheckRank = GetFolderRank(byteNowCheckDriveID, nNowCheckMftRecordNo);     //  現在チェック中のフォルダのランキング(階層の深さ)を取得
                                // An entry at or above the parent's rank means the subtree has
                                // ended, so the child goes here, after all of the parent's
                                // descendants.
                                if (nNowCheckRank <= nRecheckRank)  //  ランキング系統が逆転したのは(nSortFolderListNO！=123456789)の挿入したいフォルダの親フォルダの配下フォルダではなくなる。挿入ポイントのはずであれば挿入ポイント発見で挿入位置記録
                                {   //  親フォルダの全ての配下フォルダを超えて次の親フォルダになった場合のスキャンループ終了注意！
                                    //  親の先にスキャンがいかないようにする
                                    bListEnd = true;     //  親フォルダの配下末尾発見で内部ループ終了フラグON
                                    clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト挿入（親フォルダの配下末尾）  位置=" + nAddPathListNO.ToString() + "バイト目");
                                    break;  // 親フォルダ配下末尾まで挿入対象値生成完了
                                }
                                else if (nNowCheckRank == (nRecheckRank + 1))  //  親フォルダのフォルダの1つ下のランク（1階層分のフォルダ群）の現在階層フォルダをチェック
                                {    //  階層の深さが一つ下がる隣のフォルダだった場合（nSortFolderListNO＝123456789の挿入したいフォルダの配下・配下の配下のフォルダならここに来る）
                                    //  挿入対象Aと既存Bの文字列をあいまい検索用ファイル名で比較、A＜Bで挿入AをBの直前に挿入してループ終了（挿入値累積終了）
                                    if (!GetFuzzyFolderNameFunction(byteNowCheckDriveID, nNowCheckMftRecordNo, ref byteFuzzyAllFileName, ref nAllFileNameBytes))
                                    {
                                        clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名取得エラー : " + byteNowCheckDriveID.ToString() + "  " + nNowCheckMftRecordNo.ToString());
                                    }
                                    else
                                    {   //  挿入対象MFTレコードの値と、挿入できそうな位置にあるMFTレコードのファイル名を比較し、
                                        //  小さいor大きい特定ができないか、ファイル名が無いのでどうしようもない場合は現在挿入中MFTレコード以降は親フォルダ配下末尾のため、上と同じ対応とする
                                        int nFirstSameBytes = 0;
                                        int nSecondSameBytes = 0;
                                        ushort u16FirstCharMoji = 0;
                                        ushort u16SecondCharMoji = 0;
                                        int nFirstFileNameLength = dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nFuzzyFileNameBytes;
                                        // A negative result means the new child's fuzzy name sorts
                                        // before the existing sibling, so it is inserted right
                                        // before that sibling.
                                        if (fuzzyDictionary.CompareFileName(dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteFuzzyFileName, 0, nFirstFileNameLength, byteFuzzyAllFileName, 0, nAllFileNameBytes,
                                            false, true, ref nFirstSameBytes, ref nSecondSameBytes, ref u16FirstCharMoji, ref u16SecondCharMoji) < 0)
                                        {
                                            clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト挿入(同一階層フォルダの直前)  位置="
                                                + nAddPathListNO.ToString() + "バイト目");
                                            break;  //  挿入対象値生成完了
                                        }
                                        clsLogger.WriteLog(LogLevel.DEBUG, "同一階層フォルダ あいまい検索ファイル名判定結果=比較元≧比較先  位置=" + nAddPathListNO.ToString()
                                            + "バイト目  判定MFTレコード番号=" + nNowCheckMftRecordNo.ToString());
                                    }
                                }
                                // Reached both by passed-over entries and when the scan runs off
                                // the end of the list. In the second case the child is appended
                                // after everything counted.
                                nInsertAddCount++;    //  挿入ポイントに来た時に、挿入ポイント以前の値数にコピーして進める
                            }
                        }   //  挿入位置のパス順ソートフォルダリストを生成した作業用バッファにコピー
                        // Example: the list is P (offset 0), A (5), A1 (10, one level below A), C
                        // (15), Q (20, same rank as P), and child B sorts between A and C. A is
                        // counted, A1 is counted, and B is smaller than C, so the scan stops. Two
                        // entries are copied, nWorkBytes becomes 15 and B is written. The tail
                        // copy then gives P A A1 B C Q.
                        if (bAddValueCheck)     //  二重登録防止
                        {   //  挿入ポイント判定の結果下からターゲットフォルダに挿入しないと
                            //  同階層に水平挿入位置発見リストにたどり着けないことがある
                            if (nInsertAddCount > 0)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリストを挿入前コピー件数分コピー : " + nInsertAddCount.ToString() + "件");
                                // Only the source position and the merge position move. The
                                // inserted child has no place in the source, so nWorkBytes still
                                // points at the entry that stopped the scan.
                                Array.Copy(byteSortPathFolderList, nWorkBytes, byteMergePathFolfderList, nMergePathFolderListBytes, nInsertAddCount * 5);
                                nWorkBytes += nInsertAddCount * 5;   //  作業用パス順ソートフォルダリスト格納済み分を今コピーした値とチェック前に挿入済みの値分だけ進める。
                                nMergePathFolderListBytes += nInsertAddCount * 5;   //  挿入対象をBに追加しながら今の挿入位置までコピーを進める
                                //  大量件数の追加時にnWorkBytesを進める記述を忘れて作業用領域が足りずbyteMergePathFolderListがオーバーし
                                //  ランタイムエラーになった可能性もあるため注意すること
                            }
                            clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード登録 : "
                                + clsDriveID.GetDriveLetter(dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteDriveID)
                                + "  MFTレコード番号=" + dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo
                                + "  位置=" + nMergePathFolderListBytes.ToString() + "バイト目");
                            // The new entry is written in the list's own layout: the drive ID,
                            // then the record number from the low byte to the high byte.
                            byteMergePathFolfderList[nMergePathFolderListBytes]
                                = dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteDriveID;
                            byteMergePathFolfderList[nMergePathFolderListBytes + 1]
                                = (byte)(dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo & 0x000000FF);        //  FF FF FF AA
                            byteMergePathFolfderList[nMergePathFolderListBytes + 1 + 1]
                                = (byte)((dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo & 0x0000FF00) >> 8);
                            byteMergePathFolfderList[nMergePathFolderListBytes + 1 + 2]
                                = (byte)((dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo & 0x00FF0000) >> 16);
                            byteMergePathFolfderList[nMergePathFolderListBytes + 1 + 3]
                                = (byte)((dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo & 0xFF000000) >> 24);
                            nMergePathFolderListBytes += 5;     //  作業用バッファに最後にパス順を書き込んでいるので、それに合わせて配列位置を移動
                        }
                        // Removing the child from the pending set lets a later pass choose it as a
                        // parent, since its entry now exists in the list.
                        ulong u64AddMftRecordId = (ulong)dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo
                                            + ((ulong)dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteDriveID << 32);
                        // Absent means this key was handled earlier and was skipped at the start
                        // as already placed.
                        if (!hsRemainAddMftRecordOrderList.Contains(u64AddMftRecordId))
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "登録対象MFTレコード 2重登録エラー : "
                                + dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].byteDriveID.ToString()
                                + "," + dicAddPathList[u64NowInsertMftID][nMftRecordOrderList[nMftRecordOrderListNO]].nMftRecordNo.ToString());
                        }
                        else
                        {
                            hsRemainAddMftRecordOrderList.Remove(u64AddMftRecordId);
                        }
                    }
                    // Copies the rest of the old list after the last inserted child, including the
                    // entries that follow the parent's subtree.
                    if (nWorkBytes < nSortPathFolderListBytes)   //  挿入位置までコピーを完了していても、リストがそれ以上の場合は終端をコピー
                    {
                        nCopyBytes = nSortPathFolderListBytes - nWorkBytes;
                        clsLogger.WriteLog(LogLevel.DEBUG, "残パス順ソートフォルダリストをコピー : " + nCopyBytes.ToString() + "バイト");
                        Array.Copy(byteSortPathFolderList, nWorkBytes, byteMergePathFolfderList, nMergePathFolderListBytes, nCopyBytes);
                        nMergePathFolderListBytes += nCopyBytes;    //  挿入した値の終端（おそらく次の値）を作業用バッファ上に特定した値で進める
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, "作業用パス順ソートフォルダリスト書き戻し : " + nSortPathFolderListBytes.ToString()
                        + "バイト→" + nMergePathFolderListBytes.ToString() + "バイト");
                    //  挿入位置までの値をコピーし挿入対象の値を挿入済みのため、作業用バッファから値を書き戻す
                    if (byteSortPathFolderList.Length < byteMergePathFolfderList.Length)
                    {
                        byteSortPathFolderList = new byte[byteMergePathFolfderList.Length];
                    }
                    // The next pass searches this updated list, so a child inserted here can be
                    // found there as a parent.
                    Array.Copy(byteMergePathFolfderList, byteSortPathFolderList, nMergePathFolderListBytes);    //  値コピー 変参途中で挿入値が発生なのでこのサブルーチン外のでキャッシュに上書き
                    nSortPathFolderListBytes = nMergePathFolderListBytes;    //  変参途中で挿入値が発生なのでこのサブルーチン外のでキャッシュに上書き
                    //  パス順ソートフォルダリスト1件追加完了
                    dicRemainAddParentFolderList.Remove(u64NowInsertMftID);     //  処理完了
                }
                // Parents left over after a break are listed at debug level. The method still
                // reports success.
                if (dicRemainAddParentFolderList.Count > 0)    //  追加処理できなかったものをログに警告で吐いておく
                {
                    foreach(ulong u64MyMftID in dicRemainAddParentFolderList.Keys)
                    {
                        byte byteMyDriveID = (byte)((u64MyMftID & 0xFFFFFFFF00000000) >> 32);
                        int nMyMftRecordNo = (int)(u64MyMftID & 0xFFFFFFFF);
                        clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト追加 未処理追加値発生エラー : ドライブID=" 
                            + byteMyDriveID.ToString() + "  レコード番号=" + nMyMftRecordNo.ToString());
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト 追加完了");
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Drops the local buffers whether the method returned normally or through the
                // catch.
                byteMergePathFolfderList = null;
                byteNewMftRecordOrder = null;
                byteFuzzyAllFileName = null;
            }
        }
        /// <summary>
        /// Orders the positions 0 to Count-1 in nMftRecordOrderList by each entry's fuzzy file name
        /// using a comb sort. Only the index array is permuted and the map is not changed. The
        /// array must be at least Count long.
        /// </summary>
        private bool SortAddPathListValue(SortedDictionary<int, clsUpdateSortListValue> dicAddPathListValue, ref int[] nMftRecordOrderList)     //  コムソートの対象値：ファイル名
        {

            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード格納リスト内部ソート開始 : " + dicAddPathListValue.Count.ToString() + "件");
                // 各要素間の距離
                //  文字列比較ソート用に挿入MFTレコードリスト内を初期化
                for (int nNowPos = 0; nNowPos < dicAddPathListValue.Count; nNowPos++)
                {
                    nMftRecordOrderList[nNowPos] = nNowPos;
                }

                int n = 0;
                // The gap starts at Count × 10 / 13, rounded down. Example: Count 5 gives 3, then
                // 2, then 1.
                int nSpan = (int)Math.Floor((double)dicAddPathListValue.Count * 10 / (double)13);
                // Caps the number of passes at Count squared. If the cap is hit, the error is
                // logged, the loop stops and the order is left partly sorted, but true is still
                // returned.
                ulong u64LoopCountCheck = 0, u64CheckLoopCount = (ulong)dicAddPathListValue.Count * (ulong)dicAddPathListValue.Count;
                int nListCheckCounter = 0, nSwap = 0;
                int nSameBytes1 = 0, nSameBytes2 = 0;
                ushort u16CharMoji1 = 0, u16CharMoji2 = 0;
                while (true)
                {
                    u64LoopCountCheck++;
                    if (u64LoopCountCheck > u64CheckLoopCount)
                    {
                        clsLogger.WriteLog(LogLevel.CRITICAL, "コムソート 最大ループエラー : " + u64LoopCountCheck.ToString());
                        break;
                    }
                    // Gaps of 9 or 10 are changed to 11.
                    if (nSpan == 9 || nSpan == 10)
                    {
                        nSpan = 11;
                    }

                    nListCheckCounter = 0;
                    // 要素の走査
                    for (n = 0; n + nSpan < dicAddPathListValue.Count; n++)
                    {
                        if (fuzzyDictionary.CompareFileName(dicAddPathListValue[nMftRecordOrderList[n]].byteFuzzyFileName, 0,
                            dicAddPathListValue[nMftRecordOrderList[n]].nFuzzyFileNameBytes, dicAddPathListValue[nMftRecordOrderList[n + nSpan]].byteFuzzyFileName, 0,
                            dicAddPathListValue[nMftRecordOrderList[n + nSpan]].nFuzzyFileNameBytes, false, true,
                            ref nSameBytes1, ref nSameBytes2, ref u16CharMoji1, ref u16CharMoji2) > 0)
                        {
                            // 交換
                            nSwap = nMftRecordOrderList[n];
                            nMftRecordOrderList[n] = nMftRecordOrderList[n + nSpan];
                            nMftRecordOrderList[n + nSpan] = nSwap;

                            nListCheckCounter++;
                        }
                    }

                    // The sort ends only after a full pass with gap 1 makes no swaps.
                    if (nSpan == 1)
                    {
                        if (nListCheckCounter == 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // 要素間の距離を更新
                        nSpan = (int)Math.Floor((double)nSpan * 10 / (double)13);
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "追加対象MFTレコード格納リスト内部ソート完了 : " + dicAddPathListValue.Count.ToString() + "件");

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
    }
}
