/*
 * Keeps per-drive pending-update tables for fuzzy file-name search in step with name changes, and
 * supplies the byte codecs they use. SetUpdateNgramIndex compares a record's stored fuzzy name
 * with the new one as sets of n-gram keys from GetNgramIndexList. It removes the record from keys
 * that vanished, adds it to keys that appeared, registers each new key's characters through
 * RegistUpdateFileCharIndexList, and moves the record between extension sets.
 * CompressMftRecordNoListFunction and WriteCompressMftRecordNoBuffer pack record numbers into
 * run-length entries that UnCompressMftRecordNoList expands again. InsertFuzzyHeadCodeList keeps a
 * comparer-ordered array, and WriteSortPathFolderListFunction logs the path-sorted folder list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TorriLia;
using common;

namespace TalsaRia
{
    /// <summary>
    /// MFTレコードDB
    /// </summary>
    public partial class clsMftDatabase
    {
        /// <summary>
        /// あいまい検索Ngramインデックス管理テーブルファイル更新用情報 セット
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nParentMftRecordNo">親フォルダのMFTレコード番号</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="nExtensionBytes">ファイル拡張子バイト数</param>
        /// <param name="byteFuzzyFileName">あいまい検索用ファイル名バイトリスト</param>
        /// <param name="nFuzzyFileNameBytes">あいまい検索用ファイル名バイト数</param>
        /// <param name="bDeleteFlag">削除要求フラグ</param>
        /// <param name="bMultiFileNameFlag">同一レコード番号＆名前違いファイル存在フラグ</param>
        /// <returns>true:正常、false:異常</returns>
        private bool SetUpdateNgramIndex(byte byteDriveID    , int nParentMftRecordNo  , int nMftRecordNo        , int nExtensionBytes       ,
                                         byte[] byteFuzzyFileName, int nFuzzyFileNameBytes, bool bDeleteFlag        , bool bMultiFileNameFlag   )
        {
            //-----------------
            // ローカル変数定義
            //-----------------
            HashSet<ulong> nBeforeNgramIndexList = null;
            HashSet<ulong> nAfterNgramIndexList = null;

            // Both n-gram sets are declared before the try so the finally block can clear them on
            // every exit, including the early return for a multi-name delete and the exception
            // path. Any exception in the body is logged and reported as false. Table edits made
            // before the failure stay in place and are not rolled back.
            try
            {
                //-----------------
                // ローカル変数宣言
                //-----------------
                int i = 0;

                //---------------
                // 初期パラメータ
                //---------------
                if (updateFileInfo == null) { updateFileInfo = new SortedDictionary<byte, clsUpdateFileInfo>(); }
                // Tables are created lazily per drive ID. The first call for a drive creates its
                // clsUpdateFileInfo. The n-gram map must exist before the remove and add branches
                // below index into it.
                if (updateFileInfo.ContainsKey(byteDriveID) == false) { updateFileInfo.Add(byteDriveID, new clsUpdateFileInfo()); }
                if (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex == null) { updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex = new Dictionary<ulong, SortedSet<int>>(); }

                //------------------
                // 引数パラメータ整合
                //------------------

                // 削除要求時   ※同一レコード番号＆名前違いファイル存在フラグ＝true（同一レコード番号で他のファイル名が存在）時は、更新しない（更新処理側の当該ファイル名の更新終了待ちが必要な為）
                if (bDeleteFlag == true)
                {
                    // A delete for a record that still has another file name under the same record
                    // number changes nothing and still returns true. Its n-grams and extension
                    // entry stay registered for the other name.
                    if (bMultiFileNameFlag == true) { return true; }
                }

                //---------------------------
                // 今回あいまい検索ファイル名
                //---------------------------

                // 今回あいまい検索ファイル名タイトルバイト数
                int nThisFuzzyFileNameTitleBytes = 0;
                // Title bytes are the name without its extension. Example: a 14-byte name with a
                // 6-byte extension gives 14 - 6 - 2 = 6 title bytes. A zero or negative name
                // length leaves 0.
                if (nFuzzyFileNameBytes > 0) { nThisFuzzyFileNameTitleBytes = nFuzzyFileNameBytes; }
                if (nExtensionBytes > 0)
                {
                    // 今回あいまい検索ファイル名に拡張子が存在する場合：バイト数から拡張子バイト数＋区切り2バイトを削除
                    nThisFuzzyFileNameTitleBytes = nThisFuzzyFileNameTitleBytes - nExtensionBytes - 2;
                    // Clamping keeps an extension length larger than the name from producing a
                    // negative count, which would later be used as a byte count and as an offset.
                    if (nThisFuzzyFileNameTitleBytes < 0) { nThisFuzzyFileNameTitleBytes = 0; }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名タイトルバイト数 : " + nThisFuzzyFileNameTitleBytes.ToString());

                //-----------------------------
                // 前回あいまい検索ファイル名
                //-----------------------------

                // 前回あいまい検索ファイル名バイト数
                int nBeforeFuzzyFileNameBytes = 0;
                // The stored entry for this record number stands for the previous name. This
                // method only reads it and never writes it. What counts as the previous name on
                // the next call therefore depends on whatever else updates this entry.
                if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList == null) { updateFileInfo[byteDriveID].dicUpdateFileInfoValueList = new Dictionary<int, clsUpdateFileInfoValue>(); }
                if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo) == true)
                {
                    // A missing record or a stored length of 0 leaves the previous length at 0.
                    // That later makes the same-name check fail for any non-empty new name.
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes > 0)
                    {
                        nBeforeFuzzyFileNameBytes = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes;
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "前回あいまい検索ファイル名バイト数 : " + nBeforeFuzzyFileNameBytes.ToString());

                // 前回あいまい検索ファイル名タイトルバイト数
                int nBeforeFuzzyFileNameTitleBytes = 0;
                // Same title derivation as for the new name, applied to the stored name and stored
                // extension length, and again clamped at 0. Example: stored 10 bytes with 4
                // extension bytes gives 10 - 4 - 2 = 4.
                if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo) == true)
                {
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes > 0)
                    {
                        nBeforeFuzzyFileNameTitleBytes = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nFuzzyFileNameBytes;
                    }
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nExtensionBytes > 0)
                    {
                        // 前回あいまい検索ファイル名に拡張子が存在する場合：バイト数から拡張子バイト数＋区切り2バイトを削除
                        nBeforeFuzzyFileNameTitleBytes = nBeforeFuzzyFileNameTitleBytes - updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nExtensionBytes - 2;
                        if (nBeforeFuzzyFileNameTitleBytes < 0) { nBeforeFuzzyFileNameTitleBytes = 0; }
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "前回あいまい検索ファイル名タイトルバイト数 : " + nBeforeFuzzyFileNameTitleBytes.ToString());

                // 前回あいまい検索拡張子バイト数
                int nBeforeExtensionBytes = 0;
                // The previous extension length is kept separately from the title. It alone
                // decides whether the record is later removed from an extension set, even when the
                // previous title was empty.
                if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList.ContainsKey(nMftRecordNo) == true)
                {
                    if (updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nExtensionBytes > 0)
                    {
                        nBeforeExtensionBytes = updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].nExtensionBytes;
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "前回あいまい検索拡張子バイト数 : " + nBeforeExtensionBytes.ToString());

                // 前回あいまい検索拡張子(16進数文字列)
                string strBeforeExtension16 = "";
                if (nBeforeExtensionBytes > 0)
                {
                    // The extension starts right after the title plus the 2 separator bytes. For a
                    // 6-byte title and a 6-byte extension this reads bytes 8 to 13. The hex string
                    // is the key of the extension list.
                    strBeforeExtension16 = clsByteControl.BytesToHexString(updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName, nBeforeFuzzyFileNameTitleBytes + 2, nBeforeExtensionBytes);
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "前回あいまい検索拡張子(16進数文字列) : " + strBeforeExtension16);

                //--------------------------------
                // Ngramインデックス対象バイト作成
                //--------------------------------

                // 前回のあいまい検索ファイル名からNgramインデックスリストを取得
                nBeforeNgramIndexList = new HashSet<ulong>();
                // Previous n-grams are gathered only when no other name shares the record number.
                // With the multi-name flag set this set stays empty, so nothing is removed for the
                // record below, and the add step registers every new n-gram rather than only the
                // changed ones.
                if ((nBeforeFuzzyFileNameTitleBytes > 0) && (bMultiFileNameFlag == false))
                {
                    // Only the title part is turned into n-grams; the extension bytes are indexed
                    // separately through the extension tables below.
                    if (GetNgramIndexList(updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName, 0, nBeforeFuzzyFileNameTitleBytes, ref nBeforeNgramIndexList) == false)
                    {
                        //エラー時、リスト取得は無し扱い
                        clsLogger.WriteLog(LogLevel.ERROR, "前回あいまい検索フォルダ名Ngramインデックスリスト取得エラー : " + nMftRecordNo.ToString());
                        // A failed extraction leaves the ref set null, so it is replaced with an
                        // empty set. The update then acts as if the previous name had no n-grams,
                        // and nothing is removed for it.
                        nBeforeNgramIndexList = new HashSet<ulong>();
                    }
                }
                // The count logged is the number of distinct keys, since the set merges repeated
                // character pairs.
                clsLogger.WriteLog(LogLevel.DEBUG, "登録済あいまい検索ファイル名のN-gramインデックス : " + nBeforeNgramIndexList.Count.ToString() + "件");

                // 今回のあいまい検索ファイル名からNgramインデックスリストを取得
                string strThisExtension16 = "";
                nAfterNgramIndexList = new HashSet<ulong>();
                // On delete the new set stays empty, so the diff below removes every previous
                // n-gram and adds none.
                if (bDeleteFlag == false)
                {
                    // 削除要求時でない時
                    if (GetNgramIndexList(byteFuzzyFileName, 0, nThisFuzzyFileNameTitleBytes, ref nAfterNgramIndexList) == false)
                    {
                        //エラー時、リスト取得は無し扱い
                        clsLogger.WriteLog(LogLevel.ERROR, "新規／更新あいまい検索フォルダ名Ngramインデックスリスト取得エラー : " + nMftRecordNo.ToString());
                        // Same null replacement as for the previous name. With an empty new set,
                        // every previous n-gram counts as removed.
                        nAfterNgramIndexList = new HashSet<ulong>();
                    }
                    if (nExtensionBytes > 0)
                    {
                        // Uses the same offset rule as the previous extension. It stays empty when
                        // there is no extension or on delete, and then no extension entry is
                        // added.
                        strThisExtension16 = clsByteControl.BytesToHexString(byteFuzzyFileName, nThisFuzzyFileNameTitleBytes + 2, nExtensionBytes);
                    }
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "新規／更新対象のあいまい検索ファイル名のN-gramインデックス : " + nAfterNgramIndexList.Count.ToString() + "件");
                clsLogger.WriteLog(LogLevel.DEBUG, "新規／更新対象のあいまい検索拡張子(16進数文字列) : " + strThisExtension16);

                // 今回／前回あいまい検索ファイル名のバイトデータ比較
                bool bSameFuzzyFileName = false;
                // Equality is checked byte by byte over the whole fuzzy name, extension included,
                // so a change in the extension alone also counts as a change. Deletes and empty
                // new names never count as equal, so a delete always goes through the update.
                if ((nFuzzyFileNameBytes > 0) && (bDeleteFlag == false))
                {
                    // Different lengths are already a mismatch, so only equal lengths are scanned.
                    // Equal positive lengths imply the stored entry exists, which makes the
                    // value-list index in the loop valid.
                    if (nFuzzyFileNameBytes == nBeforeFuzzyFileNameBytes)
                    {
                        bSameFuzzyFileName = true;
                        for (int nChkNo = 0; nChkNo < nBeforeFuzzyFileNameBytes; nChkNo++)
                        {
                            // Stops at the first differing byte; later bytes are not compared.
                            if (byteFuzzyFileName[nChkNo] != updateFileInfo[byteDriveID].dicUpdateFileInfoValueList[nMftRecordNo].byteFuzzyFileName[nChkNo])
                            {
                                bSameFuzzyFileName = false;
                                break;
                            }
                        }
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "前回／今回あいまい検索ファイル名の同一チェック : " + bSameFuzzyFileName.ToString());

                // If the name is unchanged, every table is left as it is and the method returns
                // true without any edit.
                if (bSameFuzzyFileName == false)
                {
                    //--------------------------------
                    // Ngramインデックス管理テーブル更新
                    //--------------------------------

                    // 同一レコード番号＆名前違いファイルが存在しない時
                    if (bMultiFileNameFlag == false)
                    {
                        // 前回Ngramインデックスリストが存在する時
                        if (nBeforeNgramIndexList.Count > 0)
                        {
                            // A copy is taken so the previous set stays intact for the add step,
                            // which subtracts it from the new set. Example: previous {A,B,C} and
                            // new {B,C,D} give removals {A}.
                            HashSet<ulong> nDeleteNgramIndexList = new HashSet<ulong>(nBeforeNgramIndexList);
                            nDeleteNgramIndexList.ExceptWith(nAfterNgramIndexList); // 前回Ngramインデックスリスト - 今回Ngramインデックスリスト: 前回あいまい検索ファイル名のみ存在（＝Ngramインデックス管理テーブルから削除）

                            foreach (ulong nNgramIndex in nDeleteNgramIndexList)
                            {
                                // An n-gram missing from the pending map, or present without this
                                // record, is skipped. Removing the same record a second time
                                // therefore changes nothing more.
                                if (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex.ContainsKey(nNgramIndex) == false)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名Ngramインデックス未登録 : 0x" + nNgramIndex.ToString("X"));
                                    //----------------------
                                    // 未登録なので処理なし
                                    //----------------------
                                }
                                else if (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nNgramIndex].Contains(nMftRecordNo) == true)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "削除Ngramインデックス : 0x" + nNgramIndex.ToString("X") + "  MFTレコード番号=" + nMftRecordNo.ToString());
                                    // The key itself stays in the map even when its record set
                                    // becomes empty. Its character-index entries also stay.
                                    updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nNgramIndex].Remove(nMftRecordNo); // Ngramインデックスからレコード番号要素を削除
                                }
                            }
                        }

                        // 前回の拡張子が存在する場合、前回の拡張子から当該レコード番号を削除する
                        if (nBeforeExtensionBytes > 0)
                        {
                            // The record leaves the previous extension's set only when both the
                            // key and the membership exist. The extension key and its
                            // character-index entries remain even if the set becomes empty.
                            if ((updateFileInfo[byteDriveID].dicUpdateExtensionList.ContainsKey(strBeforeExtension16) == true) && (updateFileInfo[byteDriveID].dicUpdateExtensionList[strBeforeExtension16].Contains(nMftRecordNo) == true))
                            {
                                updateFileInfo[byteDriveID].dicUpdateExtensionList[strBeforeExtension16].Remove(nMftRecordNo);
                                clsLogger.WriteLog(LogLevel.DEBUG, "削除更新拡張子 : " + strBeforeExtension16);
                            }
                        }
                    }

                    // 削除要求時でない時
                    if (bDeleteFlag == false)
                    {
                        // 今回Ngramインデックスリストが存在する時
                        if (nAfterNgramIndexList.Count > 0)
                        {
                            // Subtracting in place leaves only the additions. Continuing the
                            // example, {B,C,D} minus {A,B,C} leaves {D}, so B and C, which already
                            // hold this record, are not touched.
                            if (nBeforeNgramIndexList.Count > 0)
                            {
                                nAfterNgramIndexList.ExceptWith(nBeforeNgramIndexList); // 今回Ngramインデックスリスト - 前回Ngramインデックスリスト: 今回あいまい検索ファイル名のみ存在（＝Ngramインデックス管理テーブルに登録）
                            }
                            foreach (ulong nNgramIndex in nAfterNgramIndexList)
                            {
                                // Only an n-gram seen for the first time on this drive gets
                                // character-index entries. An existing key already had them
                                // registered when it was created.
                                if (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex.ContainsKey(nNgramIndex) == false)
                                {
                                    // 未登録
                                    updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex.Add(nNgramIndex, new SortedSet<int>());
                                    // The 64-bit key is split into four 16-bit character codes,
                                    // highest first. Keys from GetNgramIndexList fill only the low
                                    // 32 bits, so the first two codes are 0 and
                                    // RegistUpdateFileCharIndexList skips them. For key 0x00420041
                                    // only 0x0042 and 0x0041 are registered.
                                    RegistUpdateFileCharIndexList(byteDriveID, (ushort)((nNgramIndex & 0xFFFF000000000000) >> 48), nNgramIndex);
                                    RegistUpdateFileCharIndexList(byteDriveID, (ushort)((nNgramIndex & 0x0000FFFF00000000) >> 32), nNgramIndex);
                                    RegistUpdateFileCharIndexList(byteDriveID, (ushort)((nNgramIndex & 0x00000000FFFF0000) >> 16), nNgramIndex);
                                    RegistUpdateFileCharIndexList(byteDriveID, (ushort)((nNgramIndex & 0x000000000000FFFF)), nNgramIndex);
                                }
                                // SortedSet.Add ignores a record that is already present, so
                                // registering the same record and n-gram again leaves one entry.
                                updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nNgramIndex].Add(nMftRecordNo);
                                // Logged for every added n-gram, whether the key was new or
                                // already present.
                                clsLogger.WriteLog(LogLevel.DEBUG, "登録Ngramインデックス : 0x" + nNgramIndex.ToString("X"));
                            }
                        }

                        // 拡張子文字列が存在する時
                        if (nExtensionBytes > 0)
                        {
                            //----------------------
                            // 更新拡張子リスト登録
                            //----------------------
                            if (updateFileInfo[byteDriveID].dicUpdateExtensionList == null) { updateFileInfo[byteDriveID].dicUpdateExtensionList = new Dictionary<string, SortedSet<int>>(); }
                            // The new extension's hex string is the key. It is created on first
                            // use for this drive, so the set indexed on the last line of this
                            // block always exists.
                            if (updateFileInfo[byteDriveID].dicUpdateExtensionList.ContainsKey(strThisExtension16) == false) { updateFileInfo[byteDriveID].dicUpdateExtensionList.Add(strThisExtension16, new SortedSet<int>()); }

                            // Walks the extension bytes two at a time. For a 14-byte name with a
                            // 6-byte title, i takes 8, 10 and 12, giving one 16-bit code per
                            // extension character.
                            for (i = nThisFuzzyFileNameTitleBytes + 2; i < nFuzzyFileNameBytes; i = i + 2)  // 区切りの2バイト分をスキップする
                            {
                                ushort nCharCode = clsByteControl.ByteToUShort(byteFuzzyFileName, i);

                                if (updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList == null) { updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList = new Dictionary<ushort, HashSet<string>>(); }
                                // Each character code maps to the set of extension strings that
                                // contain it. A repeated character adds the same string only once,
                                // since the set merges duplicates.
                                if (updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList.ContainsKey(nCharCode) == false) { updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList.Add(nCharCode, new HashSet<string>()); }
                                updateFileInfo[byteDriveID].dicUpdateExtensionCharIndexList[nCharCode].Add(strThisExtension16);
                            }

                            // The record joins the new extension's set after the character index
                            // is filled. A duplicate add has no effect.
                            updateFileInfo[byteDriveID].dicUpdateExtensionList[strThisExtension16].Add(nMftRecordNo);
                            clsLogger.WriteLog(LogLevel.DEBUG, "更新拡張子リスト登録 : " + strThisExtension16);
                        }
                    }
                }

                // Reached both after a table update and when the name was unchanged, so true does
                // not tell the caller which of the two happened.
                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();

                // The exception is logged together with the current stack trace, and the caller
                // sees only false.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
            finally
            {
                //------------------
                // ローカル変数解放
                //------------------
                if (nBeforeNgramIndexList != null) { nBeforeNgramIndexList.Clear(); nBeforeNgramIndexList = null; }
                // The tables store the key values, not these sets, so clearing them here on every
                // exit path affects no table.
                if (nAfterNgramIndexList != null) { nAfterNgramIndexList.Clear(); nAfterNgramIndexList = null; }
            }
        }

        /// <summary>
        /// 更新対象ファイル文字別リスト作成
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nCharCode">更新対象ファイル文字コード</param>
        /// <param name="nNgramIndex">Ngramインデックス</param>
        /// <returns>true:正常、false:異常</returns>
        private bool RegistUpdateFileCharIndexList(byte byteDriveID, ushort nCharCode, ulong nNgramIndex)
        {
            // Records that a 16-bit character code occurs in an n-gram key, building the per-drive
            // map from character code to keys. It indexes the drive entry directly, so that entry
            // must exist; SetUpdateNgramIndex creates it before calling.
            try
            {
                //------------------------------
                // nCharCode→nNgramIndexリスト作成
                //------------------------------
                if (updateFileInfo[byteDriveID].dicUpdateFileCharIndexList == null) { updateFileInfo[byteDriveID].dicUpdateFileCharIndexList = new Dictionary<ushort, HashSet<ulong>>(); }
                // Code 0 is skipped, which drops the unused upper parts of short keys.
                if (nCharCode != 0)
                {
                    if (updateFileInfo[byteDriveID].dicUpdateFileCharIndexList.ContainsKey(nCharCode) == false)
                    {
                        updateFileInfo[byteDriveID].dicUpdateFileCharIndexList.Add(nCharCode, new HashSet<ulong>());
                    }
                    // A HashSet stores a key once per character, even when the character appears
                    // twice in the key, as with 0x00410041.
                    updateFileInfo[byteDriveID].dicUpdateFileCharIndexList[nCharCode].Add(nNgramIndex);
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();

                // Only unexpected exceptions reach here, such as a drive ID with no entry. They
                // are logged and reported as false.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// MFTレコード番号リスト圧縮
        /// </summary>
        /// <param name="nMftRecordNoList">MFTレコード番号リスト</param>
        /// <param name="byteFileNameNgramMftRecordNoList">w登録するクラスメンバ(圧縮済レコード番号リストバッファ)</param>
        /// <param name="nFileNameNgramMftRecordNoListBytes">w登録するクラスメンバ(圧縮済レコード番号リストバッファサイズ)</param>
        /// <param name="nWorkIndex">ワーク変数indexクラスメンバ</param>
        /// <param name="nWorkBaseMftRecordNo">ワーク変数BaseMftRecordNoクラスメンバ(基準レコード番号)</param>
        /// <param name="nWorkNumberCount">ワーク変数NumberCountクラスメンバ(繰り返し数)</param>
        /// <param name="nWorkMftRecordByte">ワーク変数MftRecordByteクラスメンバ(基準レコード番号バイト数)</param>
        /// <param name="nWorkNewByte">ワーク変数NewByteクラスメンバ(拡張後バッファサイズ)</param>
        /// <returns>処理結果 true:成功、false:失敗</returns>
        private bool CompressMftRecordNoListFunction(int[] nMftRecordNoList, ref byte[] byteFileNameNgramMftRecordNoList, ref int nFileNameNgramMftRecordNoListBytes, ref int nWorkIndex, ref int nWorkBaseMftRecordNo, ref UInt32 nWorkNumberCount, ref int nWorkMftRecordByte, ref int nWorkNewByte)
        {
            // Converts a record-number list into run-length entries written from offset 0 of the
            // buffer. A run grows only while each value equals base + count in list order.
            // Example: [5,6,7,10] gives runs (5,3) and (10,1). An unsorted list still encodes
            // every value, just in more entries. The byte count is reset to 0, so earlier buffer
            // contents are overwritten.
            try
            {
                //-----------------------
                // 登録クラスメンバ初期化
                //-----------------------
                nFileNameNgramMftRecordNoListBytes = 0;

                //-----------------------
                // ワーククラスメンバ初期化
                //-----------------------
                nWorkIndex = 0;

                // With base 0 and count 0, the first value always mismatches unless it is 0. A
                // first value of 0 just starts a run with base 0 and count 1.
                nWorkBaseMftRecordNo = 0;
                nWorkNumberCount = 0;
                nWorkMftRecordByte = 0;

                nWorkNewByte = 0;

                //-----------------------
                // MFTレコード番号別リスト
                //-----------------------
                nWorkIndex = 0;
                // An empty list skips the loop and the final flush, leaving the byte count at 0.
                while (nWorkIndex < nMftRecordNoList.Length)
                {
                    //------------------------------
                    // MFTレコード番号別リスト反復処理
                    //------------------------------
                    if (nMftRecordNoList[nWorkIndex] != nWorkBaseMftRecordNo + nWorkNumberCount)
                    {
                        // 連続しない場合、前回までの連続分を書き込み
                        if (nWorkNumberCount > 0)
                        {
                            // A run is written only when it holds at least one value, so the first
                            // mismatch against the initial empty run writes nothing.
                            WriteCompressMftRecordNoBuffer((uint)nWorkBaseMftRecordNo, nWorkNumberCount, ref byteFileNameNgramMftRecordNoList, ref nFileNameNgramMftRecordNoListBytes, ref nWorkMftRecordByte, ref nWorkNewByte);
                            // After the count is reset, the next value extends the run only if it
                            // equals the new base + 1.
                            nWorkNumberCount = 0;
                        }

                        //------------------------------
                        // 基準レコード番号
                        //------------------------------
                        nWorkBaseMftRecordNo = nMftRecordNoList[nWorkIndex];
                    }

                    //------------------------------
                    // 繰り返し数
                    //------------------------------
                    nWorkNumberCount += 1;

                    // 次のリストへ(反復処理繰り返し)
                    nWorkIndex += 1;
                }

                //--------------------------
                // MFTレコード番号別リスト終了時
                //--------------------------
                if (nWorkNumberCount > 0)
                {
                    // The last run has no following mismatch to flush it, so it is written here.
                    WriteCompressMftRecordNoBuffer((uint)nWorkBaseMftRecordNo, nWorkNumberCount, ref byteFileNameNgramMftRecordNoList, ref nFileNameNgramMftRecordNoListBytes, ref nWorkMftRecordByte, ref nWorkNewByte);
                }

                //-------------------
                // 処理成功
                //-------------------

                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // スレッド中断エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "スレッド中断");

                // A thread abort is logged at information level. The caller gets false, and the
                // buffer keeps whatever entries were already written.
                return false;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());

                return false;
            }
        }

        /// <summary>
        /// 圧縮済レコード番号リストバッファ書き込み
        /// </summary>
        /// <param name="nBaseMftRecordNo">基準レコード番号</param>
        /// <param name="nNumberCount">繰り返し数</param>
        /// <param name="byteFileNameNgramMftRecordNoList">圧縮済レコード番号リストバッファ</param>
        /// <param name="nFileNameNgramMftRecordNoListBytes">圧縮済レコード番号リストバッファサイズ</param>
        /// <param name="nWorkMftRecordByte">基準レコード番号バイト数</param>
        /// <param name="nWorkNewByte">拡張後バッファサイズ</param>
        /// <returns>処理結果 true:成功、false:失敗</returns>
        private bool WriteCompressMftRecordNoBuffer(UInt32 nBaseMftRecordNo, UInt32 nNumberCount, ref byte[] byteFileNameNgramMftRecordNoList, ref int nFileNameNgramMftRecordNoListBytes, ref int nWorkMftRecordByte, ref int nWorkNewByte)
        {
            // Appends one entry: a header byte, then the base, then the count, each little-endian.
            // The header's high nibble is the base byte length (1 to 4) and its low nibble is the
            // count byte length (0 to 4). A count of 1 is written with no count bytes.
            try
            {
                // The longest entry is 9 bytes (1 header + 4 base + 4 count), so this single check
                // leaves room for any entry. The array is replaced through the ref parameter, so
                // the caller's buffer becomes the larger one.
                if ((byteFileNameNgramMftRecordNoList.Length - nFileNameNgramMftRecordNoListBytes) < 0x9)
                {
                    // バッファの残りが9バイト未満の時は、1024バイト増やす
                    nWorkNewByte = byteFileNameNgramMftRecordNoList.Length + 0x400;
                    // Array.Resize copies the existing bytes into the new, 0x400-byte larger
                    // array.
                    Array.Resize(ref byteFileNameNgramMftRecordNoList, nWorkNewByte);
                }

                // 基準レコード番号バッファ初期化
                nWorkMftRecordByte = 0;

                //------------------
                // 基準レコード番号
                //------------------
                if (nBaseMftRecordNo <= 0x000000FF)
                {
                    // 基準レコード番号 ＜＝ ０×ＦＦ時
                    nWorkMftRecordByte = 1;
                    // The value bytes go after the header, and the header is set last. Example:
                    // base 5 writes 0x05 at +1 and header 0x10.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 1] = (byte)((nBaseMftRecordNo & 0x000000FF));
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] = 0x10;
                }
                else if (nBaseMftRecordNo <= 0x0000FFFF)
                {
                    // 基準レコード番号 ＜＝０×ＦＦＦＦ時
                    nWorkMftRecordByte = 2;
                    // Example: base 0x1234 writes 0x34 then 0x12 after the header, and header
                    // 0x20.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 1] = (byte)((nBaseMftRecordNo & 0x000000FF));
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 2] = (byte)((nBaseMftRecordNo & 0x0000FF00) >> 8);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] = 0x20;
                }
                else if (nBaseMftRecordNo <= 0x00FFFFFF)
                {
                    // 基準レコード番号 ＜＝０×ＦＦＦＦＦＦ時
                    nWorkMftRecordByte = 3;
                    // Bases up to 0xFFFFFF take three bytes, low byte first, and header 0x30.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 1] = (byte)((nBaseMftRecordNo & 0x000000FF));
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 2] = (byte)((nBaseMftRecordNo & 0x0000FF00) >> 8);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 3] = (byte)((nBaseMftRecordNo & 0x00FF0000) >> 16);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] = 0x30;
                }
                else if (nBaseMftRecordNo <= 0xFFFFFFFF)
                {
                    // 基準レコード番号 ＜＝０×ＦＦＦＦＦＦＦＦ時
                    nWorkMftRecordByte = 4;
                    // Larger bases take four bytes and header 0x40.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 1] = (byte)((nBaseMftRecordNo & 0x000000FF));
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 2] = (byte)((nBaseMftRecordNo & 0x0000FF00) >> 8);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 3] = (byte)((nBaseMftRecordNo & 0x00FF0000) >> 16);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + 4] = (byte)((nBaseMftRecordNo & 0xFF000000) >> 24);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] = 0x40;
                }
                else
                {
                    //--------------------------
                    // nBaseMftRecordNo値指定エラー
                    //--------------------------
                    return false;
                }

                //------------
                // n回繰り返し
                //------------
                if (nNumberCount - 1 == 0)
                {
                    // 繰り返し数なし
                    nFileNameNgramMftRecordNoListBytes += (1 + nWorkMftRecordByte);
                }
                else if (nNumberCount <= 0x000000FF)
                {
                    // 繰り返し数 ＜＝ ０×ＦＦ時
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 1] = (byte)((nNumberCount & 0x000000FF));
                    // Count bytes follow the base at header + base length + 1. OR-ing sets the low
                    // nibble without touching the base nibble. A count of 0 fails the first test,
                    // because the uint subtraction wraps, and lands here as a single 0 byte.
                    // UnCompressMftRecordNoList reads that back as one record.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] |= 0x01;
                    // The position moves past header, base and count. Example: base 5 with count 3
                    // writes 0x11 0x05 0x03 and advances by 3.
                    nFileNameNgramMftRecordNoListBytes += (1 + nWorkMftRecordByte + 1);
                }
                else if (nNumberCount <= 0x0000FFFF)
                {
                    // 繰り返し数 ＜＝ ０×ＦＦＦＦ時
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 1] = (byte)((nNumberCount & 0x000000FF));
                    // Counts up to 0xFFFF take two bytes. Example: count 300 writes 0x2C then 0x01
                    // and sets low nibble 2.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 2] = (byte)((nNumberCount & 0x0000FF00) >> 8);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] |= 0x02;
                    nFileNameNgramMftRecordNoListBytes += (1 + nWorkMftRecordByte + 2);
                }
                else if (nNumberCount <= 0x00FFFFFF)
                {
                    // 繰り返し数 ＜＝ ０×ＦＦＦＦＦＦ時
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 1] = (byte)((nNumberCount & 0x000000FF));
                    // Counts up to 0xFFFFFF take three bytes, low byte first.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 2] = (byte)((nNumberCount & 0x0000FF00) >> 8);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 3] = (byte)((nNumberCount & 0x00FF0000) >> 16);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] |= 0x03;
                    nFileNameNgramMftRecordNoListBytes += (1 + nWorkMftRecordByte + 3);
                }
                else if (nNumberCount <= 0xFFFFFFFF)
                {
                    // 繰り返し数 ＜＝ ０×ＦＦＦＦＦＦＦＦ時
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 1] = (byte)((nNumberCount & 0x000000FF));
                    // Larger counts take four bytes, low byte first.
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 2] = (byte)((nNumberCount & 0x0000FF00) >> 8);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 3] = (byte)((nNumberCount & 0x00FF0000) >> 16);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes + nWorkMftRecordByte + 4] = (byte)((nNumberCount & 0xFF000000) >> 24);
                    byteFileNameNgramMftRecordNoList[nFileNameNgramMftRecordNoListBytes] |= 0x04;
                    nFileNameNgramMftRecordNoListBytes += (1 + nWorkMftRecordByte + 4);
                }
                else
                {
                    //---------------------------------
                    // nNumberCount値指定エラー
                    //---------------------------------
                    return false;
                }

                //-------------------
                // 処理成功
                //-------------------

                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // スレッド中断エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "スレッド中断");

                // Same abort handling as in the compressor: logged, and false is returned with any
                // earlier bytes left in place.
                return false;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());

                return false;
            }
        }

        /// <summary>
        /// 手動展開リスト管理テーブル作成
        /// </summary>
        /// <param name="byteCompressMftRecordNoList">S圧縮済レコード番号リストバッファ</param>
        /// <param name="nCompressMftRecordNoListBytes">S圧縮済レコード番号リストバッファサイズ</param>
        /// <param name="nCode">w登録するクラスメンバ(パスIDペアハッシュ又はあいまい文字コード)</param>
        /// <param name="dicUncompressList">w登録するクラスメンバ(手動展開リスト管理テーブル)</param>
        /// <returns>処理結果 true:成功、false:失敗</returns>
        private bool UnCompressMftRecordNoList(byte[] byteCompressMftRecordNoList, int nCompressMftRecordNoListBytes, ulong nCode, ref Dictionary<ulong, HashSet<int>> dicUncompressList)
        {
            // Expands entries written by WriteCompressMftRecordNoBuffer and merges the record
            // numbers into the set stored under nCode. Numbers already in that set stay, so
            // several buffers can be merged under one code. Example: 0x11 0x05 0x03 0x10 0x0A adds
            // 5, 6, 7 and 10.
            try
            {
                //-------------------
                // 引数パラメータ整合確認
                //-------------------
                if (byteCompressMftRecordNoList == null)
                {
                    //----------
                    // 未初期化
                    //----------
                    clsLogger.WriteLog(LogLevel.INFORMATION, "圧縮済レコード番号リストバッファ未登録");
                    return false;
                }
                // The byte count may be smaller than the array, because the compressor's buffer
                // grows in 0x400-byte steps. Only the first nCompressMftRecordNoListBytes bytes
                // are decoded.
                if (byteCompressMftRecordNoList.Length < nCompressMftRecordNoListBytes)
                {
                    //----------
                    // バイト数以下
                    //----------
                    clsLogger.WriteLog(LogLevel.INFORMATION, "圧縮済レコード番号リストバッファサイズ不足 : " + nCompressMftRecordNoListBytes.ToString());
                    return false;
                }

                //-------------
                // 手動展開処理
                //-------------
                if (dicUncompressList == null) { dicUncompressList = new Dictionary<ulong, HashSet<int>>(); }
                // The set for nCode is created before decoding, so a byte count of 0 still leaves
                // an empty set under the code and returns true.
                if (dicUncompressList.ContainsKey(nCode) == false) { dicUncompressList.Add(nCode, new HashSet<int>()); }

                int nByteIndex = 0;
                int nMftRecordNo = 0;

                int nMftRecordNoBytes = 0;
                int nNumberCount = 0;
                int nNumberCountBytes = 0;

                // Each pass consumes one whole entry. The position must land exactly on the next
                // header for the nibble checks below to be meaningful.
                while (nByteIndex < nCompressMftRecordNoListBytes)
                {
                    //------------------
                    // 基準レコード番号
                    //------------------
                    nMftRecordNoBytes = (byteCompressMftRecordNoList[nByteIndex] & 0xF0) >> 4;
                    // A base length outside 1 to 4 means the position is not at a valid header.
                    // Decoding stops with false, and values merged from earlier entries stay in
                    // the set.
                    if ((nMftRecordNoBytes <= 0) || (nMftRecordNoBytes >= 5))
                    {
                        // エラー
                        clsLogger.WriteLog(LogLevel.INFORMATION, "基準レコード番号バイト数範囲エラー : " + nMftRecordNoBytes.ToString());
                        return false;
                    }

                    //------------
                    // 繰り返し数
                    //------------
                    nNumberCountBytes = byteCompressMftRecordNoList[nByteIndex] & 0x0F;
                    // A count length of 0 is allowed and means a single record; lengths of 5 or
                    // more stop decoding.
                    if ((nNumberCountBytes < 0) || (nNumberCountBytes >= 5))
                    {
                        // エラー
                        clsLogger.WriteLog(LogLevel.INFORMATION, "繰り返し数バイト数範囲エラー : " + nNumberCountBytes.ToString());
                        return false;
                    }

                    //-----------------
                    // 基準レコード番号
                    //-----------------
                    if (nMftRecordNoBytes >= 1) { nMftRecordNo = byteCompressMftRecordNoList[nByteIndex + 1]; }
                    // The base is rebuilt little-endian from the bytes right after the header. The
                    // first byte always reassigns it, so nothing carries over from the previous
                    // entry.
                    if (nMftRecordNoBytes >= 2) { nMftRecordNo = nMftRecordNo | (byteCompressMftRecordNoList[nByteIndex + 1 + 1] << 8); }
                    if (nMftRecordNoBytes >= 3) { nMftRecordNo = nMftRecordNo | (byteCompressMftRecordNoList[nByteIndex + 1 + 2] << 16); }
                    if (nMftRecordNoBytes >= 4) { nMftRecordNo = nMftRecordNo | (byteCompressMftRecordNoList[nByteIndex + 1 + 3] << 24); }

                    //-----------
                    // 繰り返し数
                    //-----------
                    nNumberCount = 0;
                    // Count bytes start right after the base bytes. The count is reset first, so
                    // an entry without count bytes reads as 0.
                    if (nNumberCountBytes >= 1) { nNumberCount = byteCompressMftRecordNoList[nByteIndex + 1 + nMftRecordNoBytes]; }
                    if (nNumberCountBytes >= 2) { nNumberCount = nNumberCount | (byteCompressMftRecordNoList[nByteIndex + 1 + nMftRecordNoBytes + 1] << 8); }
                    if (nNumberCountBytes >= 3) { nNumberCount = nNumberCount | (byteCompressMftRecordNoList[nByteIndex + 1 + nMftRecordNoBytes + 2] << 16); }
                    if (nNumberCountBytes >= 4) { nNumberCount = nNumberCount | (byteCompressMftRecordNoList[nByteIndex + 1 + nMftRecordNoBytes + 3] << 24); }

                    // A count of 0 means one record, matching the encoder's count of 1 written
                    // with no count bytes. Otherwise Enumerable.Range adds base through base +
                    // count - 1. Example: base 5 with count 3 adds 5, 6 and 7, and the set merges
                    // any overlap.
                    if (nNumberCount == 0)
                    {
                        //-------------------
                        // リスト単一の場合
                        //-------------------
                        dicUncompressList[nCode].Add(nMftRecordNo);
                    }
                    else
                    {
                        //-------------------
                        // リスト複数の場合
                        //-------------------
                        dicUncompressList[nCode].UnionWith(Enumerable.Range(nMftRecordNo, nNumberCount));
                    }

                    //--------------------------------------
                    // 次のブロックへ(反復処理繰り返し)
                    //--------------------------------------
                    nByteIndex += (1 + nMftRecordNoBytes + nNumberCountBytes);
                }

                //-------------
                // 処理成功
                //-------------
                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // スレッド中断エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "スレッド中断");

                return false;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());

                return false;
            }
        }

        /// <summary>
        /// 指定ファイル名のあいまい検索用Ngramインデックスリスト取得
        /// </summary>
        /// <param name="byteFuzzyFileName">あいまい検索用ファイル名バイトリスト</param>
        /// <param name="nFuzzyFileNameOffset">あいまい検索用ファイル名オフセットバイト数</param>
        /// <param name="nFuzzyFileNameBytes">あいまい検索用ファイル名バイト数</param>
        /// <param name="nNgramIndexList">Ngramインデックスリスト</param>
        /// <returns>true:リスト取得成功、false:リスト取得失敗</returns>
        private bool GetNgramIndexList(byte[] byteFuzzyFileName, int nFuzzyFileNameOffset, int nFuzzyFileNameBytes, ref HashSet<ulong> nNgramIndexList)
        {
            // Builds the set of 32-bit n-gram keys for a byte range of a name. A name of 4 bytes
            // or less gives one key made of all its bytes. A longer name gives one key per 4-byte
            // window, moving 2 bytes at a time, that is, per pair of neighbouring 2-byte
            // characters. The ref set is always replaced, so its earlier contents are discarded.
            try
            {
                // 処理前処理
                nNgramIndexList = new HashSet<ulong>();
                // A zero or negative length yields an empty set and true, which callers treat as a
                // name with nothing to index.
                if (nFuzzyFileNameBytes <= 0)
                {
                    //ファイル名のあいまい検索単語バイト数＝0の場合は、インデックス作成不要扱い
                    return true;
                }

                ulong nNgramIndex = 0;
                // Bytes are packed little-endian into the key. Example: the 2 bytes 0x41 0x00 give
                // key 0x41, and 0x41 0x00 0x42 0x00 give 0x00420041.
                if (nFuzzyFileNameBytes <= 4)
                {
                    //----------------------------------
                    // あいまい検索名が4バイト以下
                    //----------------------------------

                    // Ngramインデックス生成
                    if (nFuzzyFileNameBytes >= 1) { nNgramIndex = byteFuzzyFileName[nFuzzyFileNameOffset]; }
                    if (nFuzzyFileNameBytes >= 2) { nNgramIndex += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 1] << 8; }
                    if (nFuzzyFileNameBytes >= 3) { nNgramIndex += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 2] << 16; }
                    if (nFuzzyFileNameBytes >= 4) { nNgramIndex += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + 3] << 24; }

                    nNgramIndexList.Add(nNgramIndex);
                }
                else
                {
                    //----------------------------------
                    // あいまい検索名が5バイト以上
                    //----------------------------------

                    for (int i = 0; i < nFuzzyFileNameBytes - 2; i = i + 2)
                    {
                        // Ngramインデックス生成
                        nNgramIndex = byteFuzzyFileName[nFuzzyFileNameOffset + i];
                        // The bound i < length - 2 keeps i + 3 inside an even-length range.
                        // Example: 10 bytes give i = 0, 2, 4 and 6, so four windows from bytes 0-3
                        // up to 6-9.
                        nNgramIndex += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + i + 1] << 8;
                        nNgramIndex += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + i + 2] << 16;
                        nNgramIndex += (ulong)byteFuzzyFileName[nFuzzyFileNameOffset + i + 3] << 24;

                        // The set merges repeated windows, so a character pair that occurs twice
                        // in the name yields one key.
                        nNgramIndexList.Add(nNgramIndex);
                    }
                }

                //-------------
                // 処理終了処理
                //-------------
                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());

                // On failure the ref set becomes null. Callers in this file replace it with an
                // empty set.
                nNgramIndexList = null;

                return false;
            }
        }

        /// <summary>
        /// あいまい見出しコードリスト文字列挿入
        /// </summary>
        /// <param name="nFuzzyHeadCode">挿入対象のあいまい見出しコード</param>
        /// <param name="bCompareFile">ファイル／フォルダ指定フラグ( true : ファイル指定、false : フォルダ指定 )</param>
        /// <param name="nFuzzyHeadCodeList">あいまい見出しコードリスト</param>
        /// <returns>true:リスト追加成功、false:リスト追加失敗</returns>
        private bool InsertFuzzyHeadCodeList(ulong nFuzzyHeadCode, bool bCompareFile, ref ulong[] nFuzzyHeadCodeList)
        {
            // Inserts a code into an array kept in the order given by
            // fuzzyDictionary.CompareFileNameHead and returns the result through the ref
            // parameter. The new code is placed before the first existing element for which the
            // comparer, called with that element first, returns a positive value. A new array is
            // built on every insert, and the array passed in is left unchanged.
            try
            {
                //------------------
                // ローカル変数定義
                //------------------
                List<ulong> stackFuzzyHeadCodeList;

                // リストが未登録の場合
                if ((nFuzzyHeadCodeList == null) || (nFuzzyHeadCodeList.Length == 0))
                {
                    // A null or empty array becomes a one-element array without any call to the
                    // comparer.
                    nFuzzyHeadCodeList = new ulong[] { nFuzzyHeadCode };
                    clsLogger.WriteLog(LogLevel.DEBUG, "あいまい見出しコードリストが未登録の場合、挿入対象あいまい見出しコードをリストに変換 : 0x" + nFuzzyHeadCode.ToString("X"));
                    return true;
                }

                // リストが先頭の場合
                int nIndex = 0;
                // Checking the first element and then the last lets inserts at either end skip the
                // linear scan.
                if (fuzzyDictionary.CompareFileNameHead(nFuzzyHeadCodeList[0], nFuzzyHeadCode, bCompareFile, true) > 0)
                {
                    nIndex = 0;
                }
                // リストが末尾の場合
                else if (fuzzyDictionary.CompareFileNameHead(nFuzzyHeadCodeList[nFuzzyHeadCodeList.Length - 1], nFuzzyHeadCode, bCompareFile, true) < 0)
                {
                    // The last element does not come after the new code, so the code is appended
                    // at the end.
                    nIndex = nFuzzyHeadCodeList.Length;
                    clsLogger.WriteLog(LogLevel.DEBUG, "あいまい見出しコードリスト挿入 : 末尾追加  0x" + nFuzzyHeadCode.ToString("X"));
                }
                else
                {
                    // リストが間の場合
                    nIndex = nFuzzyHeadCodeList.Length;
                    // Elements that compare equal (result 0) are passed over, so a new code lands
                    // after any existing equal codes. If no element compares positive, the index
                    // stays at the end.
                    for (int i = 0; i < nFuzzyHeadCodeList.Length; i++)
                    {
                        if (fuzzyDictionary.CompareFileNameHead(nFuzzyHeadCodeList[i], nFuzzyHeadCode, bCompareFile, true) > 0)
                        {
                            nIndex = i;
                            break;
                        }
                    }
                }

                // The logged position is the index the new code will have in the returned array.
                clsLogger.WriteLog(LogLevel.DEBUG, "あいまい見出しコードリスト挿入 : 位置=" + nIndex.ToString());

                // List.Insert shifts later elements up by one, and ToArray then yields an array
                // one element longer.
                stackFuzzyHeadCodeList = new List<ulong>(nFuzzyHeadCodeList);
                stackFuzzyHeadCodeList.Insert(nIndex, nFuzzyHeadCode);
                nFuzzyHeadCodeList = stackFuzzyHeadCodeList.ToArray();

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// パス順ソートフォルダリスト出力
        /// </summary>
        /// <returns>true:リスト出力成功、false:リスト出力失敗</returns>
        private bool WriteSortPathFolderListFunction()
        {
            // Writes each entry of the path-sorted folder list to the debug log with its drive ID,
            // record number and folder path. Only the first nSortPathFolderListBytes bytes are
            // read. The path lookup goes through Program.mftDatabase rather than this instance.
            try
            {
                //---------------------
                // ローカル変数定義
                //---------------------
                byte nDriveID = 0;
                int nMftRecordNo = 0;

                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト出力開始");
                // Example: 15 bytes give entries at offsets 0, 5 and 10, each with its record
                // number read from offset + 1.
                for (int i = 0; i < nSortPathFolderListBytes; i = i + 5)  // 5バイト毎（DriveID1バイト＋レコード番号4バイト）
                {
                    //-------------------------
                    // MFTレコード情報変数セット
                    //-------------------------
                    nDriveID = byteSortPathFolderList[i];
                    // clsByteControl.ByteToInt reads the 4 bytes that follow the drive ID byte.
                    nMftRecordNo = clsByteControl.ByteToInt(byteSortPathFolderList, i + 1);

                    //-------------------------------
                    // パス順ソートフォルダリスト出力
                    //-------------------------------
                    clsLogger.WriteLog(LogLevel.DEBUG, "  " + nDriveID.ToString() + " : " + nMftRecordNo.ToString() + " : " + Program.mftDatabase.GetFolderPath(nDriveID, nMftRecordNo));
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "パス順ソートフォルダリスト出力完了");

                // Returns true once every entry has been logged; an exception during a path lookup
                // is logged and returns false.
                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }
    }
}
