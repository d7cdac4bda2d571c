/*
 * Turns search input into sets of MFT record numbers for one drive, and answers folder queries
 * from per-drive data held in mftDataValue, with pending changes held in updateFileInfo. For a
 * file-name search, the search bytes are cut into 2-byte or 4-byte N-gram keys and the matching
 * record numbers are read through databaseFile. Records listed as updated are then removed, and
 * matches from the update indexes are merged back in. Extension search follows the same read,
 * exclude and merge steps, keyed by a hex string. The folder methods look up dicFolderInfo by
 * record number, with record 5 as the root, to test existence, build a path from the stored
 * ancestor list, return stored fields, compute depth, or remove a folder together with its entries
 * in the folder-name N-gram index. Each method catches exceptions, logs them with a stack trace
 * and returns its failure value instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using System.Security;
using System.Diagnostics;

using common;
using TorriLia;

namespace TalsaRia
{
    /// <summary>MFTデータベース関連クラス</summary>
    public partial class clsMftDatabase
    {
        /// <summary>
        /// ファイルMFTレコード番号抽出処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="byteSearchWord">検索語句バイト配列</param>
        /// <param name="nSearchWordBytes">検索語句バイト数</param>
        /// <param name="sortedSetFileMftRecordNo">抽出したMFTレコード番号ソート済順リスト</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool ExtractFileMftRecordNoListFunction(byte byteDriveID, byte[] byteSearchWord, int nSearchWordBytes, ref SortedSet<int> sortedSetFileMftRecordNo)
        {
            // Callers read the matches from the ref set. Several steps below replace an empty
            // result with null, so callers have to treat null as no match.
            try
            {
                // The branches read byteSearchWord by index in 2-byte steps, so the byte count
                // must be positive and no larger than the array.
                if ((byteSearchWord == null) || (nSearchWordBytes <= 0) || (byteSearchWord.Length < nSearchWordBytes))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイルMFTレコード番号抽出 引数チェックエラー（検索語句） : " + byteDriveID.ToString());
                    return false;
                }

                // Each drive's index data lives in mftDataValue, keyed by drive ID. Without an
                // entry there is nothing to search.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイルMFTレコード番号抽出 引数チェックエラー（ドライブレター） : " + byteDriveID.ToString());
                    return false;
                }

                // Every branch needs this list: the 4-byte branches test their keys against it,
                // and each file read takes it as its last argument.
                if (mftDataValue[byteDriveID].dicFileNameNgramFilePosList == null)
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ファイルMFTレコード番号抽出 引数チェックエラー（ファイルN-gramインデックスファイル格納位置リスト 無効） : " + byteDriveID.ToString());
                    return false;
                }

                // A single character is two bytes, combined low byte first into a ushort. For
                // example, the bytes 0x41 and 0x30 give the key 0x3041.
                if (nSearchWordBytes == 2)
                {
                    // 検索語句が 1文字 の場合（ファイル名N-gramデータ 2byteキー）
                    ushort nKeyPos = (ushort)(byteSearchWord[0] | (byteSearchWord[1] << 8));

                    // デバッグログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "検索語句 1文字 : 0x" + nKeyPos.ToString("X"));

                    // dicFileCharIndexList maps the character key to a collection of stored N-gram
                    // keys, and that collection, not the 2-byte key, is what the file read is
                    // given. A missing key leaves the result null, but the update index below can
                    // still add matches.
                    if (!mftDataValue[byteDriveID].dicFileCharIndexList.ContainsKey(nKeyPos))
                    {
                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "N-gramインデックスキー未登録（該当MFTレコードなし）");

                        // 抽出したMFTレコード番号ソート済順リストをnullに設定
                        sortedSetFileMftRecordNo = null;
                    }
                    else
                    {
                        // 抽出したMFTレコード番号ソート済順リスト初期化
                        sortedSetFileMftRecordNo = new SortedSet<int>();

                        // ファイル名N-gramインデックスファイル読み込み
                        if (!databaseFile.ReadFileNameNgramIndex(byteDriveID, mftDataValue[byteDriveID].dicFileCharIndexList[nKeyPos], true,
                            mftDataValue[byteDriveID].dicFileNameNgramFilePosList, ref sortedSetFileMftRecordNo))
                        {
                            // エラーログ出力
                            clsLogger.WriteLog(LogLevel.ERROR, "ファイルMFTレコード番号抽出 引数チェックエラー（ファイルN-gramインデックスファイル格納位置リスト 無効） : " + byteDriveID.ToString());
                            return false;
                        }

                        // デバッグログ出力
                        if (sortedSetFileMftRecordNo != null)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号件数 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");
                        }
                        else
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号件数 : 0件(null)");
                        }

                        /* 抽出したMFTレコード番号から、更新ファイルのMFTレコード番号を排除（一致要素を排除） */
                        clsLogger.WriteLog(LogLevel.DEBUG, "抽出したMFTレコード番号から、更新情報に格納済みのレコードを除外開始 : " + clsDriveID.GetDriveLetter(byteDriveID));

                        // Records in listUpdateMftRecordNo are taken out of the file-index result
                        // first. The update index merged afterwards supplies their matches, so
                        // swapping the two steps would delete those merged matches again.
                        if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID)))
                        {
                            if ((updateFileInfo[byteDriveID].listUpdateMftRecordNo != null) && (sortedSetFileMftRecordNo != null))
                            {
                                sortedSetFileMftRecordNo.ExceptWith(updateFileInfo[byteDriveID].listUpdateMftRecordNo);

                                // デバッグログ出力
                                clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号から更新情報除外結果 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");

                                // An empty set becomes null, so this path follows the same
                                // null-means-none rule as the missing-key case.
                                if (sortedSetFileMftRecordNo.Count <= 0)
                                {
                                    sortedSetFileMftRecordNo = null;
                                }

                            }
                        }
                        clsLogger.WriteLog(LogLevel.DEBUG, "抽出したMFTレコード番号から、更新情報に格納済みのレコードを除外完了 : " + clsDriveID.GetDriveLetter(byteDriveID));
                    }

                    /* 更新ファイル名N-gramインデックスを検索し追加 */
                    if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID))
                        && (updateFileInfo[byteDriveID].dicUpdateFileCharIndexList != null) && (updateFileInfo[byteDriveID].dicUpdateFileCharIndexList.ContainsKey(nKeyPos))
                        && (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex != null))
                    {
                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル名N-gramインデックス文字別リストから、MFTレコード番号を全て取得（和集合）");

                        // Each N-gram key in the update character list for this character is
                        // looked up in the update N-gram index, and all hits are merged by union.
                        foreach (ulong nKey2byte in updateFileInfo[byteDriveID].dicUpdateFileCharIndexList[nKeyPos])
                        {
                            // Keys in the character list that have no entry in the update N-gram
                            // index are skipped rather than treated as a failure.
                            if (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex.ContainsKey(nKey2byte))
                            {
                                // The set can be null here, after the missing-key case or after
                                // exclusion emptied it, so it is created on first use.
                                if (sortedSetFileMftRecordNo == null)
                                {
                                    sortedSetFileMftRecordNo = new SortedSet<int>();
                                }
                                sortedSetFileMftRecordNo.UnionWith(updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nKey2byte]);
                            }
                        }

                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル名N-gramインデックス文字別リスト 追加抽出結果 : " + ((sortedSetFileMftRecordNo == null) ? "0" : sortedSetFileMftRecordNo.Count.ToString()) + "件");
                    }
                }
                else if (nSearchWordBytes == 4)
                {
                    // 検索語句が 2文字 の場合（ファイル名N-gramデータ 4byteキー）
                    ulong nKey4byte = (ulong)byteSearchWord[0];
                    // The four bytes are packed low byte first into a 32-bit value held in a
                    // ulong. For example, the bytes 0x41 0x00 0x42 0x00 give 0x00420041.
                    nKey4byte += (ulong)byteSearchWord[1] << 8;
                    nKey4byte += (ulong)byteSearchWord[2] << 16;
                    nKey4byte += (ulong)byteSearchWord[3] << 24;

                    // デバッグログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "検索語句 2文字 : 0x" + nKey4byte.ToString("X"));

                    // A two-character search needs only this one key. Membership in
                    // dicFileNameNgramFilePosList is the test for whether the key was indexed at
                    // all.
                    if (!mftDataValue[byteDriveID].dicFileNameNgramFilePosList.ContainsKey(nKey4byte))
                    {
                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "N-gramインデックスキー未登録（該当MFTレコードなし）");

                        // 抽出したMFTレコード番号ソート済順リストをnullに設定
                        sortedSetFileMftRecordNo = null;
                    }
                    else
                    {
                        // 検索対象の4byteキーを挿入
                        HashSet<ulong> setNgram4byteKey = new HashSet<ulong>();
                        // The file reader takes a set of keys, so the single key is wrapped in
                        // one.
                        setNgram4byteKey.Add(nKey4byte);

                        // 抽出したMFTレコード番号ソート済順リスト初期化
                        sortedSetFileMftRecordNo = new SortedSet<int>();

                        // ファイル名N-gramインデックスファイル読み込み
                        if (!databaseFile.ReadFileNameNgramIndex(byteDriveID, setNgram4byteKey, true,
                            mftDataValue[byteDriveID].dicFileNameNgramFilePosList, ref sortedSetFileMftRecordNo))
                        {
                            // エラーログ出力
                            clsLogger.WriteLog(LogLevel.ERROR, "ファイルMFTレコード番号抽出 引数チェックエラー（ファイルN-gramインデックスファイル格納位置リスト 無効） : " + byteDriveID.ToString());
                            return false;
                        }

                        // デバッグログ出力
                        if (sortedSetFileMftRecordNo != null)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号件数 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");
                        }
                        else
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号件数 : 0件(null)");
                        }

                        /* 抽出したMFTレコード番号から、更新ファイルのMFTレコード番号を排除（一致要素を排除） */
                        if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID)))
                        {
                            // This is the same exclusion as in the one-character branch: updated
                            // records are dropped before the update index is merged.
                            if ((updateFileInfo[byteDriveID].listUpdateMftRecordNo != null) && (sortedSetFileMftRecordNo != null))
                            {
                                sortedSetFileMftRecordNo.ExceptWith(updateFileInfo[byteDriveID].listUpdateMftRecordNo);

                                // デバッグログ出力
                                clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号から更新情報除外結果 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");

                                if (sortedSetFileMftRecordNo.Count <= 0)
                                {
                                    sortedSetFileMftRecordNo = null;
                                }

                            }
                        }
                    }

                    /* 更新ファイル名N-gramインデックスを検索し追加 */
                    if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID))
                        && (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex != null) && (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex.ContainsKey(nKey4byte)))
                    {
                        // Here the update index is keyed directly by the 4-byte N-gram, so one
                        // lookup replaces the per-character key list used for single characters.
                        if (sortedSetFileMftRecordNo == null)
                        {
                            sortedSetFileMftRecordNo = new SortedSet<int>();
                        }
                        sortedSetFileMftRecordNo.UnionWith(updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nKey4byte]);

                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル名N-gramインデックス文字別リスト 追加抽出結果 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");
                    }
                }
                else if (nSearchWordBytes >= 6)
                {
                    // 検索語句が 3文字以上 の場合（ファイル名N-gramデータ 4byteキー）
                    HashSet<ulong> setNgram4byteKey = new HashSet<ulong>();
                    // Overlapping two-character windows advance one character (2 bytes) at a time.
                    // For 6 bytes, i takes 0 and 2, giving keys for characters 1-2 and 2-3; 8
                    // bytes give three keys.
                    for (int i = 0; i < (nSearchWordBytes - 2); i += 2)
                    {
                        ulong nKey4byte = (ulong)byteSearchWord[i];
                        nKey4byte += (ulong)byteSearchWord[i + 1] << 8;
                        nKey4byte += (ulong)byteSearchWord[i + 2] << 16;
                        nKey4byte += (ulong)byteSearchWord[i + 3] << 24;

                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "検索語句 3文字以上 : 0x" + nKey4byte.ToString("X"));

                        // One unknown key is enough to empty the key set and stop the loop, so no
                        // file read is made for this word.
                        if (!mftDataValue[byteDriveID].dicFileNameNgramFilePosList.ContainsKey(nKey4byte))
                        {
                            // デバッグログ出力
                            clsLogger.WriteLog(LogLevel.DEBUG, "N-gramインデックスキー未登録（該当MFTレコードなし） : " + clsDriveID.GetDriveLetter(byteDriveID));

                            // 検索対象の4byteキー初期化
                            setNgram4byteKey.Clear();
                            break;
                        }
                        else
                        {
                            // 検索対象の4byteキーを挿入
                            setNgram4byteKey.Add(nKey4byte);
                        }
                    }
                    // A non-empty set means every window key is known. The read passes false, and
                    // the surrounding logs describe it as an intersection of the keys' record
                    // lists. Unlike the shorter branches, a failed read here is only logged as a
                    // warning, and the method carries on to the update index.
                    if (setNgram4byteKey.Count > 0)
                    {
                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名N-gramインデックスファイル読み込み（積集合）開始 : " + clsDriveID.GetDriveLetter(byteDriveID));

                        // 抽出したMFTレコード番号ソート済順リスト初期化
                        sortedSetFileMftRecordNo = new SortedSet<int>();

                        // ファイル名N-gramインデックスファイル読み込み
                        if (!databaseFile.ReadFileNameNgramIndex(byteDriveID, setNgram4byteKey, false,
                            mftDataValue[byteDriveID].dicFileNameNgramFilePosList, ref sortedSetFileMftRecordNo))
                        {
                            // エラーログ出力
                            clsLogger.WriteLog(LogLevel.WARNING, "ファイル名N-gramインデックスファイル読み込み（積集合）エラー : " + clsDriveID.GetDriveLetter(byteDriveID));
                        }
                        else if (sortedSetFileMftRecordNo == null)
                        {
                            // デバッグログ出力
                            clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号件数 : 0件(null)");
                        }
                        else
                        {
                            // デバッグログ出力
                            clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号件数 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");

                            /* 抽出したMFTレコード番号から、更新ファイルのMFTレコード番号を排除（一致要素を排除） */
                            if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID)))
                            {
                                // The set is known to be non-null in this branch, so only the
                                // update list needs a null check.
                                if (updateFileInfo[byteDriveID].listUpdateMftRecordNo != null)
                                {
                                    sortedSetFileMftRecordNo.ExceptWith(updateFileInfo[byteDriveID].listUpdateMftRecordNo);

                                    // デバッグログ出力
                                    clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号から更新情報除外結果 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");

                                    if (sortedSetFileMftRecordNo.Count <= 0)
                                    {
                                        sortedSetFileMftRecordNo = null;
                                    }
                                }
                            }
                        }
                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名N-gramインデックスファイル読み込み（積集合）完了 : " + clsDriveID.GetDriveLetter(byteDriveID));
                    }
                    // The temporary key set is cleared and dropped before the update index is
                    // searched.
                    if (setNgram4byteKey != null)
                    {
                        setNgram4byteKey.Clear();
                        setNgram4byteKey = null;
                    }

                    /* 更新ファイル名N-gramインデックスを検索し追加 */
                    if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID))
                        && (updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex != null))
                    {
                        // The update index is searched with the same windows but intersected in
                        // memory, whether or not the file-index search found anything.
                        SortedSet<int> sortedSetUpdateFileNameNgramIndex = null;

                        for (int i = 0; i < (nSearchWordBytes - 2); i += 2)
                        {
                            ulong nKey4byte = (ulong)byteSearchWord[i];
                            nKey4byte += (ulong)byteSearchWord[i + 1] << 8;
                            nKey4byte += (ulong)byteSearchWord[i + 2] << 16;
                            nKey4byte += (ulong)byteSearchWord[i + 3] << 24;

                            // If any window key is absent from the update index, the partial
                            // intersection is discarded and nothing is added from it.
                            if (!updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex.ContainsKey(nKey4byte))
                            {
                                sortedSetUpdateFileNameNgramIndex = null;
                                break;
                            }
                            else
                            {
                                // The first window seeds the set by union into an empty set, so
                                // later windows can only narrow it. For example, keys with records
                                // {10, 20} and {20, 30} leave {20}.
                                if (i == 0)
                                {
                                    sortedSetUpdateFileNameNgramIndex = new SortedSet<int>();
                                    sortedSetUpdateFileNameNgramIndex.UnionWith(updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nKey4byte]);
                                }
                                else
                                {
                                    sortedSetUpdateFileNameNgramIndex.IntersectWith(updateFileInfo[byteDriveID].dicUpdateFileNameNgramIndex[nKey4byte]);
                                }
                            }
                        }
                        // Matches from the update index are added to whatever the file index
                        // produced, giving the union of both sources.
                        if (sortedSetUpdateFileNameNgramIndex != null)
                        {
                            if (sortedSetFileMftRecordNo == null)
                            {
                                sortedSetFileMftRecordNo = new SortedSet<int>();
                            }
                            sortedSetFileMftRecordNo.UnionWith(sortedSetUpdateFileNameNgramIndex);

                            // デバッグログ出力
                            clsLogger.WriteLog(LogLevel.DEBUG, "更新ファイル名N-gramインデックス文字別リスト 追加抽出結果 : " + sortedSetFileMftRecordNo.Count.ToString() + "件");
                        }
                    }
                }

                // Search words of 1, 3 or 5 bytes match none of the branches above and reach this
                // point with the result left as it was passed in.
                if (sortedSetFileMftRecordNo == null)
                {
                    // デバッグログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名N-gramインデックスファイル抽出結果 : " + clsDriveID.GetDriveLetter(byteDriveID) + " : 0件(null)");
                }
                else
                {
                    // デバッグログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名N-gramインデックスファイル抽出結果 : " + clsDriveID.GetDriveLetter(byteDriveID) + " : " + sortedSetFileMftRecordNo.Count.ToString() + "件");
                }

                return true;
            }
            catch (Exception e)
            {
                // Each catch block in this class logs the exception together with a fresh stack
                // trace of the current call path, then returns the method's failure value.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                // On an exception the result is reset to null, so a caller that ignores the return
                // value sees no matches rather than a partial set.
                sortedSetFileMftRecordNo = null;
                return false;
            }
        }

        /// <summary>
        /// 拡張子MFTレコード番号抽出処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="sSearchExtensionHexString">対象拡張子16進数文字列</param>
        /// <param name="sortedSetExtension">抽出したMFTレコード番号ソート済順リスト</param>
        /// <param name="ctsSearchCancel">検索キャンセルトークンソース</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool ExtractExtensionMftRecordNoListFunction(byte byteDriveID, string sSearchExtensionHexString, ref SortedSet<int> sortedSetExtension, ref CancellationTokenSource ctsSearchCancel)
        {
            try
            {
                // The extension is passed as a hex string and used unchanged as the key for both
                // the file lookup and dicUpdateExtensionList.
                if (string.IsNullOrEmpty(sSearchExtensionHexString))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子MFTレコード番号抽出 引数チェックエラー（検索語句） : " + byteDriveID.ToString());
                    return false;
                }

                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子MFTレコード番号抽出 引数チェックエラー（ドライブレター） : " + byteDriveID.ToString());
                    return false;
                }

                // The extension position list is handed to the reader together with the
                // cancellation source, so a search can be cancelled while the file is read.
                if (mftDataValue[byteDriveID].dicExtensionFilePosList == null)
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子MFTレコード番号抽出 引数チェックエラー（拡張子ファイル格納位置リスト 無効） : " + byteDriveID.ToString());
                    return false;
                }

                // 拡張子ファイル格納位置リストから、対象拡張子のMFTレコード番号リストを抽出
                if (!databaseFile.MatchExtensionMftRecordNoList(byteDriveID, sSearchExtensionHexString, mftDataValue[byteDriveID].dicExtensionFilePosList, ref sortedSetExtension, ref ctsSearchCancel))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子ファイル読み込みエラー : " + byteDriveID.ToString());
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "拡張子ファイル抽出結果 : " + sortedSetExtension.Count.ToString() + "件");

                /* 抽出したMFTレコード番号から、更新ファイルのMFTレコード番号を排除（一致要素を排除） */
                if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID)))
                {
                    if (updateFileInfo[byteDriveID].listUpdateMftRecordNo != null)
                    {
                        // Updated records are removed before the update extension list is merged,
                        // the same order used for file names, so records merged below are not
                        // removed again.
                        sortedSetExtension.ExceptWith(updateFileInfo[byteDriveID].listUpdateMftRecordNo);

                        // デバッグログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "抽出MFTレコード番号から更新情報除外結果 : " + sortedSetExtension.Count.ToString() + "件");

                        // An empty set becomes null, and the merge below recreates it if the
                        // update list has matches.
                        if (sortedSetExtension.Count <= 0)
                        {
                            sortedSetExtension = null;
                        }

                    }
                }

                /* 更新拡張子リストから対象拡張子のMFTレコード番号を取得 */
                if ((updateFileInfo != null) && (updateFileInfo.ContainsKey(byteDriveID))
                        && (updateFileInfo[byteDriveID].dicUpdateExtensionList != null) && (updateFileInfo[byteDriveID].dicUpdateExtensionList.ContainsKey(sSearchExtensionHexString)))
                {
                    // sortedSetExtension may be null after the exclusion step, so it is recreated
                    // before the update records are merged in.
                    if (sortedSetExtension == null)
                    {
                        sortedSetExtension = new SortedSet<int>();
                    }
                    sortedSetExtension.UnionWith(updateFileInfo[byteDriveID].dicUpdateExtensionList[sSearchExtensionHexString]);                    

                    // デバッグログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "更新拡張子リスト抽出結果 : " + sortedSetExtension.Count.ToString() + "件");
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                sortedSetExtension = null;
                return false;
            }
        }


        #region フォルダ情報関連

        /// <summary>
        /// 指定したMFTレコード番号のフォルダかどうか判定
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダMFTレコード番号</param>
        /// <returns>true=フォルダ、false=フォルダでない</returns>
        private bool IsFolderFunction(byte byteDriveID, int nFolderMftRecordNo)
        {
            try
            {
                // Missing drive data counts as "not a folder" rather than as an error, so no log
                // is written.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)) || (mftDataValue[byteDriveID].dicFolderInfo == null))
                {
                    return false;   // ドライブ情報が取得できなかった場合には、フォルダ判定False
                }

                // A record number counts as a folder exactly when it has an entry in
                // dicFolderInfo.
                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    return false;   // フォルダ情報に未登録の場合には、フォルダ判定False
                }
                else
                {
                    return true;   // フォルダ情報に登録されている場合には、フォルダ判定True
                }
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;   // 例外発生の場合には、フォルダ判定False
            }
        }

        /// <summary>
        /// 指定したMFTレコード番号のフォルダパスを取得
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダMFTレコード番号</param>
        /// <returns>フォルダパス</returns>
        private string GetFolderPathFunction(byte byteDriveID, int nFolderMftRecordNo)
        {
            try
            {
                // An empty string is the failure value for every check in this method, so the
                // return value alone cannot tell a missing drive from a missing folder.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)) || (mftDataValue[byteDriveID].dicFolderInfo == null))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "フォルダ名取得 ドライブデータ未登録 : ドライブID=" + byteDriveID.ToString());
                    return "";
                }

                // A missing folder is logged only at debug level, unlike a missing drive.
                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // デバッグログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "フォルダ名取得 フォルダ情報未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  フォルダMFTレコード番号=" + nFolderMftRecordNo.ToString());
                    return "";
                }

                // The path starts with the string clsDriveID.GetDriveLetter returns. Record 5 is
                // the NTFS root directory, so for it that string is the whole result, provided
                // record 5 is registered in dicFolderInfo.
                string sFolderPath = clsDriveID.GetDriveLetter(byteDriveID);

                // 各フォルダの親フォルダ情報が、必ず1件以上記録されていることが前提。
                if (nFolderMftRecordNo != 5)
                {
                    // Each record number in listParentFolderPathMftRecordNo adds its folder name
                    // plus a separator, in list order, and then the folder's own name is appended.
                    // For example, ancestors named Users and Public with the folder named Docs
                    // give the drive string followed by Users\Public\Docs. A null list yields the
                    // drive string plus the folder's own name.
                    if (mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo != null)
                    {
                        for (int i = 0; i < mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo.Length; i++)
                        {
                            int nFolderMftRecordNo_Parent = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo[i];
                            // Every ancestor must still be present in dicFolderInfo. One missing
                            // entry makes the whole result empty instead of returning a partial
                            // path.
                            if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo_Parent))
                            {
                                // エラーログ出力
                                clsLogger.WriteLog(LogLevel.ERROR, "フォルダ情報未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親フォルダレコード番号=" + nFolderMftRecordNo_Parent.ToString());
                                return "";
                            }

                            sFolderPath += mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo_Parent].sFolderName + Path.DirectorySeparatorChar;
                        }
                    }

                    // レコード番号5=ルートフォルダを除いて、対象のフォルダ名を付与して戻り値とする。
                    sFolderPath += mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].sFolderName;
                }

                // ドライブレターを付与したフォルダパスを戻り値とする。
                return sFolderPath;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return "";
            }
        }

        /// <summary>
        /// フォルダ情報取得処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダMFTレコード番号</param>
        /// <param name="nParentMftRecordNo">親フォルダのMFTレコード番号</param>
        /// <param name="nFileAttribute">Windowsファイル属性情報</param>
        /// <param name="nCreateTime">ファイル作成時刻（UNIX時間）</param>
        /// <param name="nUpdateTime">ファイル更新時刻（UNIX時間）</param>
        /// <param name="sFolderName">フォルダ名</param>
        /// <param name="byteFuzzyFileName">あいまい検索用のN-gram判定フォルダ名バイト配列</param>
        /// <param name="nFuzzyFileNameBytes">あいまい検索用のN-gram判定フォルダ名バイト数</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool GetFolderInfoFunction(byte byteDriveID, int nFolderMftRecordNo,
                                            ref int nParentMftRecordNo, ref ushort nFileAttribute, ref uint nCreateTime, ref uint nUpdateTime,
                                            ref string sFolderName, ref byte[] byteFuzzyFileName, ref int nFuzzyFileNameBytes)
        {
            try
            {
                // Each missing level is logged as a warning with its own message, so the log shows
                // which level was absent.
                if (mftDataValue == null)
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.WARNING, "データベース未登録");
                    return false;
                }

                if (!mftDataValue.ContainsKey(byteDriveID))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.WARNING, "ドライブデータ未登録 : " + clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }

                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダ情報データベース未登録 : " + clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }

                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダ情報未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  フォルダMFTレコード番号=" + nFolderMftRecordNo.ToString());
                    return false;
                }

                // The ref outputs are assigned only after every check has passed, so on a false
                // return they keep the values the caller passed in.
                nParentMftRecordNo = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nParentMftRecordNo;
                nFileAttribute = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nFileAttribute;
                nCreateTime = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nCreateTime;
                nUpdateTime = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nUpdateTime;
                sFolderName = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].sFolderName;
                // The stored byte array is handed out by reference, not copied, so changes the
                // caller makes to it reach the stored folder data.
                byteFuzzyFileName = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].byteFuzzyFileName;
                // The byte count is derived from the array length, and is 0 when no fuzzy name is
                // stored.
                nFuzzyFileNameBytes = (byteFuzzyFileName == null) ? 0 : byteFuzzyFileName.Length;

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
        /// フォルダ名取得処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダのMFTレコード番号</param>
        /// <param name="byteFuzzyFolderName">あいまい検索用のN-gram判定フォルダ名バイト配列</param>
        /// <param name="nFuzzyFolderNameBytes">あいまい検索用のN-gram判定フォルダ名バイト数</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool GetFuzzyFolderNameFunction(byte byteDriveID, int nFolderMftRecordNo,
                                                ref byte[] byteFuzzyFolderName, ref int nFuzzyFolderNameBytes)
        {
            try
            {
                // This returns only the fuzzy-name bytes and their count from the same
                // dicFolderInfo entry, and logs failures as errors rather than warnings.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)) || (mftDataValue[byteDriveID].dicFolderInfo == null))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得 : " + byteDriveID.ToString());
                    return false;
                }

                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "フォルダ情報未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  フォルダMFTレコード番号=" + nFolderMftRecordNo.ToString());
                    return false;
                }

                byteFuzzyFolderName = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].byteFuzzyFileName;
                if (byteFuzzyFolderName == null)
                {
                    nFuzzyFolderNameBytes = 0;
                }
                else
                {
                    nFuzzyFolderNameBytes = byteFuzzyFolderName.Length;
                }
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
        /// 指定したフォルダMFTレコード番号のフォルダ階層段数を取得する。
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダのMFTレコード番号</param>
        /// <return> MFTレコード番号5の場合には、0を戻す
        ///          フォルダ階層取得失敗の場合、負の値を戻す
        ///          上記以外は、フォルダ階層段数を戻す </return>
        private int GetFolderRank(byte byteDriveID, int nFolderMftRecordNo)
        {
            try
            {
                // The root is answered before any lookup, so record 5 gets 0 even when no data is
                // loaded for the drive.
                if (nFolderMftRecordNo == 5)
                {
                    // ルートフォルダは、フォルダ階層段数0段
                    return 0;
                }

                // The failure value is -1. Any other folder that passes the checks gets at least
                // 1.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)) || (mftDataValue[byteDriveID].dicFolderInfo == null))
                {
                    // フォルダ階層取得に失敗した場合には、異常値を返す
                    return -1;
                }

                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダ階層取得 親フォルダ未登録 : レコード番号=" + nFolderMftRecordNo.ToString());

                    // フォルダ階層取得に失敗した場合には、異常値を返す
                    return -1;
                }

                // A folder without an ancestor list counts as a failure here, whereas
                // GetFolderPathFunction still builds a path for it from the drive string and its
                // own name.
                if (mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo == null)
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダ階層取得 親フォルダパス レコード番号リスト未登録 : " + mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].sFolderName);

                    // フォルダ階層取得に失敗した場合には、異常値を返す
                    return -1;
                }

                // Depth is the number of stored ancestors plus one for the folder itself. A folder
                // whose list holds two record numbers is at depth 3.
                return mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].listParentFolderPathMftRecordNo.Count() + 1;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());

                // フォルダ階層取得に失敗した場合には、異常値を返す
                return -1;
            }
        }


        /// <summary>
        /// フォルダ情報削除処理
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nFolderMftRecordNo">フォルダのMFTレコード番号</param>
        /// <returns>true=正常終了、false=エラー終了</returns>
        private bool DeleteFolderInfoFunction(byte byteDriveID, int nFolderMftRecordNo)
        {
            try
            {
                // Deletion is refused when the drive or the folder is unknown, leaving both the
                // folder data and the N-gram index unchanged.
                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)) || (mftDataValue[byteDriveID].dicFolderInfo == null))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブデータ取得 : " + byteDriveID.ToString());
                    return false;
                }

                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    // エラーログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "フォルダ情報未登録 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  フォルダMFTレコード番号=" + nFolderMftRecordNo.ToString());
                    return false;
                }

                /* 対象のMFTレコード番号を、N-gramインデックスから除外 */
                byte []byteFuzzyFileName = mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].byteFuzzyFileName;
                // The N-gram keys are rebuilt from the stored fuzzy name with the same key forms
                // the search side uses. This has to happen before the dicFolderInfo entry is
                // removed, because that entry is where the fuzzy name comes from.
                if (byteFuzzyFileName != null)
                {
                    // A one-character name yields a single key from its two bytes, low byte first.
                    // Names of 1 or 3 bytes match neither branch and leave the N-gram index
                    // untouched.
                    if (byteFuzzyFileName.Length == 2)
                    {
                        // 2byte（日本語文字）の場合には、2byteの文字コードに変換
                        ulong nKey2byte = (ulong)byteFuzzyFileName[0];
                        nKey2byte += (ulong)byteFuzzyFileName[1] << 8;
                        if (mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nKey2byte)
                            && mftDataValue[byteDriveID].dicFolderNameNgramIndex[nKey2byte].Contains(nFolderMftRecordNo))
                        {
                            mftDataValue[byteDriveID].dicFolderNameNgramIndex[nKey2byte].Remove(nFolderMftRecordNo);
                        }
                    }
                    else if (byteFuzzyFileName.Length >= 4)
                    {
                        ulong nKey4byte = 0;
                        // Two-character windows advance one character at a time, as in the
                        // file-name search; a 6-byte name gives two keys.
                        for (int i = 0; i < (byteFuzzyFileName.Length - 2); i += 2)
                        {
                            nKey4byte = (ulong)byteFuzzyFileName[i];
                            nKey4byte += (ulong)byteFuzzyFileName[i + 1] << 8;
                            nKey4byte += (ulong)byteFuzzyFileName[i + 2] << 16;
                            nKey4byte += (ulong)byteFuzzyFileName[i + 3] << 24;
                            // The record number is removed only under keys that exist and contain
                            // it. A key whose set becomes empty stays in the dictionary.
                            if (mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nKey4byte)
                                && mftDataValue[byteDriveID].dicFolderNameNgramIndex[nKey4byte].Contains(nFolderMftRecordNo))
                            {
                                mftDataValue[byteDriveID].dicFolderNameNgramIndex[nKey4byte].Remove(nFolderMftRecordNo);
                            }
                        }
                    }
                }

                /* 対象のMFTレコード番号を、フォルダ情報に登録されているリストから除外 */
                mftDataValue[byteDriveID].dicFolderInfo.Remove(nFolderMftRecordNo);

                // Success is reported once the record is gone from dicFolderInfo, whether or not
                // any N-gram entries were found to remove.
                return true;
            }
            catch (Exception e)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }
        #endregion
    }
}
