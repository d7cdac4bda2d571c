/*
 * Merges the per-thread results of an MFT analysis into shared drive-wide structures, and tracks
 * which file-name n-grams recur across consecutive calls for one thread. JoinThreadValue walks the
 * thread slots in index order and moves each slot's folder info, counters, lists and byte buffers
 * into the caller's ref outputs. It appends n-gram index blocks to a work file, sends record data
 * to Program.mftDatabase, and then in a second pass appends fuzzy-name buffers to another work
 * file and records per-record offsets. After a piece is merged, the thread's copy is cleared or
 * its byte count reset, so merging the slot again does not repeat that data. AddBufferList packs
 * byte blocks into a list of large buffers, and SetFileNameNgramIndex compares a thread's current
 * n-gram set with its previous one and passes finished runs to WriteCompressMftRecordNoBuffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;

using common;

namespace TalsaRia
{
    public partial class clsMftControl
    {
        /// <summary>
        /// スレッドの解析結果の結合処理
        /// </summary>
        /// <param name="nThreadCount">スレッド数</param>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="analyzeThreadValue">スレッド値情報(入力専用)</param>
        /// <param name="dicJoinFolderInfo">フォルダ情報(結合後)</param>
        /// <param name="sTemporaryJoinNgramIndexPath">検索用情報ファイル(結合用Nグラムインデックス)作業ファイル格納パス</param>
        /// <param name="nTemporaryJoinNgramIndexUseBytes">検索用情報ファイル(結合用Nグラムインデックス)作業ファイルサイズ</param>
        /// <param name="dicTemporaryJoinNgramIndexPos">検索用情報ファイル(結合用Nグラムインデックス)作業ファイル格納位置</param>
        /// <param name="byteJoinNgramIndexBuf">ファイル名(結合後ファイル名バッファ)</param>
        /// <param name="dicJoinNgramIndexBufBytes">ファイル名(結合後ファイル名バッファ格納サイズ)</param>
        /// <param name="nJoinNgramIndexBufCount">ファイル名(結合後ファイル名バッファ追加数)</param>
        /// <param name="dicJoinNgramIndexBytes">ファイル名(結合後ファイル名データ格納サイズ)</param>
        /// <param name="sTemporaryFuzzyFileNamePath">検索用情報ファイル(結合用あいまい検索ファイル名)作業ファイル格納パス</param>
        /// <param name="nTemporaryFuzzyFileNameBytes">検索用情報ファイル(結合用あいまい検索ファイル名)作業ファイルサイズ</param>
        /// <param name="byteJoinFuzzyFileNamePosList">検索用情報ファイル(あいまい検索ファイル名位置リスト(MFTのレコード番号順))バッファ</param>
        /// <param name="byteJoinExtensionBuf">拡張子リスト(結合後)バッファ</param>
        /// <param name="dicJoinExtensionBufBytes">拡張子リスト(結合後拡張子バッファ格納サイズ)</param>
        /// <param name="nJoinExtensionBufCount">拡張子リスト(結果拡張子バッファ数)</param>
        /// <param name="dicJoinExtensionRegistBytes">拡張子一覧ファイル(拡張子登録情報)</param>
        /// <param name="hashJoinNoStdAttributeFolderList">MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録フォルダーリスト(レコード番号)</param>
        /// <param name="dicJoinNoStdAttributeFileList">MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録ファイルリスト(シーケンス番号+レコード番号,ファイル名)</param>
        /// <param name="dicJoinShortPathFile">ショートパス未登録ファイルリスト(レコード番号,(ファイル名,親ディレクトリのレコード番号))</param>
        /// <param name="byteJoinMftRecordPosList">MFTレコード位置リスト(レコード番号順)</param>
        /// <param name="byteJoinFolderMftRecordNoList">フォルダMFTのレコード番号リスト</param>
        /// <param name="nJoinFolderMftRecordNoListCount">フォルダのMFTレコード番号リスト情報数</param>
        /// <param name="byteJoinFileMftRecordNoList">ファイルMFTのレコード番号リスト</param>
        /// <param name="nJoinFileMftRecordNoListCount">ファイルのMFTレコード番号リスト情報数</param>
        /// <param name="dicJoinFuzzyFolderNameHeadCount">あいまい検索フォルダ名頭文字カウント</param>
        /// <param name="dicJoinFuzzyFileNameHeadCount">あいまい検索ファイル名頭文字カウント</param>
        /// <returns>解析結果（True:正常終了／False:異常終了）</returns>
        /// <remarks>スレッドから最新取得内容を空データにしています。</remarks>
        private bool JoinThreadValue(int nThreadCount, byte byteDriveID, ref clsAnalyzeThreadValue[] analyzeThreadValue, ref Dictionary<int, clsMftDatabase.clsFolderInfoValue> dicJoinFolderInfo, string sTemporaryJoinNgramIndexPath, ref int nTemporaryJoinNgramIndexUseBytes, ref Dictionary<int, int> dicTemporaryJoinNgramIndexPos, ref byte[][] byteJoinNgramIndexBuf, ref Dictionary<int, int> dicJoinNgramIndexBufBytes, ref int nJoinNgramIndexBufCount, ref Dictionary<ulong, int> dicJoinNgramIndexBytes, string sTemporaryFuzzyFileNamePath, ref int nTemporaryFuzzyFileNameBytes, ref byte[] byteJoinFuzzyFileNamePosList, ref byte[][] byteJoinExtensionBuf, ref Dictionary<int, int> dicJoinExtensionBufBytes, ref int nJoinExtensionBufCount, ref Dictionary<string, int> dicJoinExtensionRegistBytes, ref HashSet<int> hashJoinNoStdAttributeFolderList, ref Dictionary<long, string> dicJoinNoStdAttributeFileList, ref Dictionary<int, clsShortPathFileValue> dicJoinShortPathFile, ref byte[] byteJoinMftRecordPosList, ref byte[] byteJoinFolderMftRecordNoList, ref int nJoinFolderMftRecordNoListCount, ref byte[] byteJoinFileMftRecordNoList, ref int nJoinFileMftRecordNoListCount, ref Dictionary<ulong, int> dicJoinFuzzyFolderNameHeadCount, ref Dictionary<ulong, int> dicJoinFuzzyFileNameHeadCount)
        {
            // Any exception is logged and turns into false, but whatever was merged and cleared
            // before the failure stays merged in the ref outputs. The caller cannot assume an
            // all-or-nothing result.
            try
            {
                // Slots are handled in index order, so the n-gram work file, the extension buffers
                // and the folder and file record lists are concatenated thread 0 first, then
                // thread 1, and so on.
                for (int nLoopCount = 0; nLoopCount < nThreadCount; nLoopCount++)
                {
                    // Holds the base position returned by AddMftRecordData for this thread's
                    // record block; the per-record offsets below are added to it.
                    long lMftRecordLocationPos;

                    // A null slot is skipped entirely, with no log entry.
                    if (analyzeThreadValue[nLoopCount] != null)
                    {
                        //フォルダ情報
                        if (analyzeThreadValue[nLoopCount].dicFolderInfo.Count > 0)
                        {
                            // The first thread to supply a record number wins; a later duplicate
                            // is logged and dropped, not overwritten.
                            foreach (int nFolderMftRecordNo in analyzeThreadValue[nLoopCount].dicFolderInfo.Keys)
                            {
                                //存在チェック
                                if (dicJoinFolderInfo.ContainsKey(nFolderMftRecordNo) == true)
                                {
                                    //存在した場合、警告ログ出力
                                    clsLogger.WriteLog(LogLevel.WARNING, "フォルダ情報結合 レコード番号重複発生 : " + clsDriveID.GetDriveLetter(byteDriveID) + " : " + nFolderMftRecordNo.ToString());
                                }
                                else
                                {
                                    //存在しない場合、追加
                                    dicJoinFolderInfo.Add(nFolderMftRecordNo, analyzeThreadValue[nLoopCount].dicFolderInfo[nFolderMftRecordNo]);
                                }
                            }

                            //スレッドの値初期化
                            analyzeThreadValue[nLoopCount].dicFolderInfo.Clear();
                        }

                        //検索用情報ファイル(結合用Nグラムインデックス)ファイル格納
                        if (analyzeThreadValue[nLoopCount].nFileNameNgramIndexBufBytes > 0)
                        {
                            //作業ファイル出力
                            using (FileStream fsWriteNgramIndex = new FileStream(sTemporaryJoinNgramIndexPath, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                //出力ストリーム生成
                                using (BinaryWriter bwWriteNgramIndex = new BinaryWriter(fsWriteNgramIndex))
                                {
                                    // The file is reopened for each thread and OpenOrCreate does
                                    // not truncate, so each block lands right after the bytes
                                    // already used. Example: thread 0 writes 500 bytes at 0 and
                                    // thread 1 writes 300 bytes at 500, giving the position map
                                    // {0:500, 500:300}.
                                    bwWriteNgramIndex.Seek(nTemporaryJoinNgramIndexUseBytes, SeekOrigin.Begin);
                                    // Only the first nFileNameNgramIndexBufBytes bytes are
                                    // written; anything past that in the thread buffer is ignored.
                                    bwWriteNgramIndex.Write(analyzeThreadValue[nLoopCount].byteFileNameNgramIndexBuf, 0, analyzeThreadValue[nLoopCount].nFileNameNgramIndexBufBytes);

                                    // The map is created on first use, so a caller may pass null
                                    // when no block has been written yet.
                                    if (dicTemporaryJoinNgramIndexPos == null)
                                    {
                                        dicTemporaryJoinNgramIndexPos = new Dictionary<int, int>();
                                    }

                                    //位置情報格納
                                    dicTemporaryJoinNgramIndexPos.Add(nTemporaryJoinNgramIndexUseBytes, analyzeThreadValue[nLoopCount].nFileNameNgramIndexBufBytes);
                                }
                            }
                            //使用済みバッファのサイズ格納
                            nTemporaryJoinNgramIndexUseBytes = nTemporaryJoinNgramIndexUseBytes + analyzeThreadValue[nLoopCount].nFileNameNgramIndexBufBytes;

                            //スレッドの値初期化
                            analyzeThreadValue[nLoopCount].nFileNameNgramIndexBufBytes = 0;
                        }

                        //ファイル名に格納しているNgramのインデックス格納サイズ
                        foreach (ulong ulNgramIndex in analyzeThreadValue[nLoopCount].dicNgramIndexBytes.Keys)
                        {
                            // Counts for the same n-gram key are summed across threads, not
                            // replaced. Example: thread 0 reports 12 and thread 1 reports 8 for
                            // one key, so the joined value is 20.
                            if (dicJoinNgramIndexBytes.ContainsKey(ulNgramIndex) == false)
                            {
                                dicJoinNgramIndexBytes.Add(ulNgramIndex, analyzeThreadValue[nLoopCount].dicNgramIndexBytes[ulNgramIndex]);
                            }
                            else
                            {
                                dicJoinNgramIndexBytes[ulNgramIndex] += analyzeThreadValue[nLoopCount].dicNgramIndexBytes[ulNgramIndex];
                            }
                        }

                        //スレッドの値初期化
                        analyzeThreadValue[nLoopCount].dicNgramIndexBytes.Clear();

                        //拡張子情報
                        //バッファ追加
                        if (AddBufferList(analyzeThreadValue[nLoopCount].byteExtensionCompressBuf, analyzeThreadValue[nLoopCount].nExtensionCompressBufBytes, ref byteJoinExtensionBuf, ref dicJoinExtensionBufBytes, ref nJoinExtensionBufCount) == false)
                        {
                            // The log shows the raw drive ID byte, unlike the folder warning,
                            // which shows the drive letter.
                            clsLogger.WriteLog(LogLevel.ERROR, "拡張子リスト結合エラー : " + byteDriveID.ToString());
                            // Leaving here skips the later sections for this thread and every
                            // later thread, but sections merged earlier stay merged.
                            return false;
                        }

                        //解析ファイル内に登録したサイズ格納
                        foreach (string sExtension in analyzeThreadValue[nLoopCount].dicExtensionRegistBytes.Keys)
                        {
                            // As with the n-gram sizes, registered byte counts per extension are
                            // added up across threads.
                            if (dicJoinExtensionRegistBytes.ContainsKey(sExtension) == false)
                            {
                                dicJoinExtensionRegistBytes.Add(sExtension, analyzeThreadValue[nLoopCount].dicExtensionRegistBytes[sExtension]);
                            }
                            else
                            {

                                dicJoinExtensionRegistBytes[sExtension] += analyzeThreadValue[nLoopCount].dicExtensionRegistBytes[sExtension];
                            }
                        }

                        //スレッドの値初期化
                        analyzeThreadValue[nLoopCount].nExtensionCompressBufBytes = 0;
                        // Only the byte count is reset; the extension buffer itself is kept, and
                        // the next AddBufferList call reads just the first
                        // nExtensionCompressBufBytes bytes.
                        analyzeThreadValue[nLoopCount].dicExtensionRegistBytes.Clear();

                        //MFT属性未登録フォルダリスト
                        if (analyzeThreadValue[nLoopCount].hashNoStdAttributeFolderList.Count > 0)
                        {
                            // A set union drops duplicate folder record numbers silently, unlike
                            // the folder info merge, which logs them.
                            hashJoinNoStdAttributeFolderList.UnionWith(analyzeThreadValue[nLoopCount].hashNoStdAttributeFolderList);

                            //スレッドの値初期化
                            analyzeThreadValue[nLoopCount].hashNoStdAttributeFolderList.Clear();
                        }

                        //MFT属性未登録ファイルリスト
                        if (analyzeThreadValue[nLoopCount].dicNoStdAttributeFileList.Count > 0)
                        {
                            // The key is a long, and the warning prints it in hex so that the
                            // combined sequence and record numbers can be read.
                            foreach (long lNoStdAttributeFileKey in analyzeThreadValue[nLoopCount].dicNoStdAttributeFileList.Keys)
                            {
                                //存在チェック
                                if (dicJoinNoStdAttributeFileList.ContainsKey(lNoStdAttributeFileKey) == true)
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, "MFT属性 STANDARDINFORMATION（ファイル属性／作成日時／更新日時）未登録ファイルリスト 結合 キー重複エラー : 0x" + lNoStdAttributeFileKey.ToString("X"));
                                }
                                else
                                {
                                    dicJoinNoStdAttributeFileList.Add(lNoStdAttributeFileKey, analyzeThreadValue[nLoopCount].dicNoStdAttributeFileList[lNoStdAttributeFileKey]);
                                }
                            }

                            //スレッドの値初期化
                            analyzeThreadValue[nLoopCount].dicNoStdAttributeFileList.Clear();
                        }

                        //未解析ショートパス
                        if (analyzeThreadValue[nLoopCount].listShortPathFile.Count > 0)
                        {
                            //キー番号
                            int nShortPathFileKey = dicJoinShortPathFile.Count;

                            // Keys continue from the current count. Example: the joined map holds
                            // 5 entries and this thread has 3, so they get keys 5, 6 and 7. This
                            // relies on the existing keys being 0..Count-1; a clash makes Add
                            // throw, which ends in the catch and a false result.
                            foreach (clsShortPathFileValue clsShortPathFile in analyzeThreadValue[nLoopCount].listShortPathFile)
                            {
                                dicJoinShortPathFile.Add(nShortPathFileKey, clsShortPathFile);
                                nShortPathFileKey++;
                            }

                            analyzeThreadValue[nLoopCount].listShortPathFile.Clear();
                        }

                        //DBファイルへMFTレコード情報追加
                        lMftRecordLocationPos = Program.mftDatabase.AddMftRecordData(byteDriveID, analyzeThreadValue[nLoopCount].nMftRecordInfoBufBytes, ref analyzeThreadValue[nLoopCount].byteMftRecordInfoBuf);
                        // A negative position from AddMftRecordData means the record data could
                        // not be stored.
                        if (lMftRecordLocationPos < 0)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "DBファイル MFTレコード情報追加エラー : " + byteDriveID.ToString());
                            return false;
                        }

                        //スレッドの値初期化
                        analyzeThreadValue[nLoopCount].nMftRecordInfoBufBytes = 0;

                        //MFTレコード位置リスト(レコード番号順)
                        foreach (int nRecordNo in analyzeThreadValue[nLoopCount].dicMftRecordInfoPosList.Keys)
                        {
                            // Each record number owns an 8-byte slot at nRecordNo*8, holding the
                            // absolute position in the database file. Example: base 4096, relative
                            // offset 120, record 10, so bytes 80 to 87 receive 4216.
                            clsByteControl.LongToByte(ref byteJoinMftRecordPosList, nRecordNo * 8, lMftRecordLocationPos + analyzeThreadValue[nLoopCount].dicMftRecordInfoPosList[nRecordNo]);
                        }

                        //スレッドの値初期化
                        analyzeThreadValue[nLoopCount].dicMftRecordInfoPosList.Clear();

                        //フォルダMFTのレコード番号リスト
                        if (analyzeThreadValue[nLoopCount].nFolderMftRecordNoListCount > 0)
                        {
                            //バッファ確認
                            if (byteJoinFolderMftRecordNoList.Length < (nJoinFolderMftRecordNoListCount + analyzeThreadValue[nLoopCount].nFolderMftRecordNoListCount) * 10)
                            {
                                // Each entry takes 10 bytes. When the buffer is too small it grows
                                // by a fixed 10,000,000 bytes plus this thread's need. Example:
                                // length 100, 8 stored, 5 new, so 130 > 100 and the new length is
                                // 100 + 10,000,000 + 50.
                                int nArrayResize = byteJoinFolderMftRecordNoList.Length + 10000000 + analyzeThreadValue[nLoopCount].nFolderMftRecordNoListCount * 10;
                                // Array.Resize keeps the existing bytes, so entries already joined
                                // stay at their offsets.
                                Array.Resize(ref byteJoinFolderMftRecordNoList, nArrayResize);
                            }

                            //結合
                            Array.Copy(analyzeThreadValue[nLoopCount].byteFolderMftRecordNoList, 0, byteJoinFolderMftRecordNoList, nJoinFolderMftRecordNoListCount * 10, analyzeThreadValue[nLoopCount].nFolderMftRecordNoListCount * 10);

                            //格納した数を加算
                            nJoinFolderMftRecordNoListCount = nJoinFolderMftRecordNoListCount + analyzeThreadValue[nLoopCount].nFolderMftRecordNoListCount;
                        }

                        //ファイルMFTのレコード番号リスト
                        if (analyzeThreadValue[nLoopCount].nFileMftRecordNoListCount > 0)
                        {
                            //バッファ確認
                            if (byteJoinFileMftRecordNoList.Length < (nJoinFileMftRecordNoListCount + analyzeThreadValue[nLoopCount].nFileMftRecordNoListCount) * 10)
                            {
                                // This uses the same 10-byte-per-entry growth rule as the folder
                                // list, sized from the file entry count.
                                int nArrayResize = byteJoinFileMftRecordNoList.Length + 10000000 + analyzeThreadValue[nLoopCount].nFileMftRecordNoListCount * 10;
                                Array.Resize(ref byteJoinFileMftRecordNoList, nArrayResize);
                            }

                            //結合
                            Array.Copy(analyzeThreadValue[nLoopCount].byteFileMftRecordNoList, 0, byteJoinFileMftRecordNoList, nJoinFileMftRecordNoListCount * 10, analyzeThreadValue[nLoopCount].nFileMftRecordNoListCount * 10);

                            //格納した数を加算
                            nJoinFileMftRecordNoListCount = nJoinFileMftRecordNoListCount + analyzeThreadValue[nLoopCount].nFileMftRecordNoListCount;
                        }

                        //フォルダ名に格納しているあいまい検索用ファイル名頭文字のインデックス格納数
                        foreach (ulong ulFuzzyHeadName in analyzeThreadValue[nLoopCount].dicFuzzyFolderNameHeadCount.Keys)
                        {
                            // Head-character counts are summed per key across threads, in the same
                            // way as the n-gram size counts.
                            if (dicJoinFuzzyFolderNameHeadCount.ContainsKey(ulFuzzyHeadName) == false)
                            {
                                dicJoinFuzzyFolderNameHeadCount.Add(ulFuzzyHeadName, analyzeThreadValue[nLoopCount].dicFuzzyFolderNameHeadCount[ulFuzzyHeadName]);
                            }
                            else
                            {
                                dicJoinFuzzyFolderNameHeadCount[ulFuzzyHeadName] += analyzeThreadValue[nLoopCount].dicFuzzyFolderNameHeadCount[ulFuzzyHeadName];
                            }
                        }

                        //スレッドの値初期化
                        analyzeThreadValue[nLoopCount].dicFuzzyFolderNameHeadCount.Clear();

                        //ファイル名に格納しているあいまい検索用ファイル名頭文字のインデックス格納数
                        foreach (ulong ulFuzzyHeadName in analyzeThreadValue[nLoopCount].dicFuzzyFileNameHeadCount.Keys)
                        {
                            // The file-name head counts are merged in the same way, into their own
                            // map.
                            if (dicJoinFuzzyFileNameHeadCount.ContainsKey(ulFuzzyHeadName) == false)
                            {
                                dicJoinFuzzyFileNameHeadCount.Add(ulFuzzyHeadName, analyzeThreadValue[nLoopCount].dicFuzzyFileNameHeadCount[ulFuzzyHeadName]);
                            }
                            else
                            {
                                dicJoinFuzzyFileNameHeadCount[ulFuzzyHeadName] += analyzeThreadValue[nLoopCount].dicFuzzyFileNameHeadCount[ulFuzzyHeadName];
                            }
                        }

                        //スレッドの値初期化
                        analyzeThreadValue[nLoopCount].dicFuzzyFileNameHeadCount.Clear();
                    }
                }

                //---------------
                //あいまい検索用情報ファイル作成(バッファ)
                //作業ファイル出力
                using (FileStream fsWriteNgramIndex = new FileStream(sTemporaryFuzzyFileNamePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    //出力ストリーム生成
                    using (BinaryWriter bwWriteNgramIndex = new BinaryWriter(fsWriteNgramIndex))
                    {
                        // This second pass runs only after every thread got through the first
                        // pass, because an early return above skips it. It opens the fuzzy work
                        // file once for all threads.
                        for (int nLoopCount = 0; nLoopCount < nThreadCount; nLoopCount++)
                        {
                            // Nothing is written when a slot's buffer is empty. If it still has
                            // positions, they are reported but left in the slot, not cleared.
                            if (analyzeThreadValue[nLoopCount] != null)
                            {
                                //あいまい検索ファイル名リストバッファサイズ
                                if (analyzeThreadValue[nLoopCount].nFuzzyFileNameBufBytes <= 0)
                                {
                                    //ファイルサイズの情報に値が空バッファがあった場合
                                    if (analyzeThreadValue[nLoopCount].dicFuzzyFileNamePosList.Count > 0)
                                    {
                                        //位置情報は登録されているが、ファイルサイズが空バッファの場合
                                        clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索ファイル名位置リストに未使用データ登録 : " + analyzeThreadValue[nLoopCount].dicFuzzyFileNamePosList.Count.ToString() + "件  スレッド番号=" + nLoopCount.ToString());
                                    }
                                }
                                else
                                {
                                    //位置指定
                                    bwWriteNgramIndex.Seek(nTemporaryFuzzyFileNameBytes, SeekOrigin.Begin);

                                    //あいまい検索用ファイル名リストバッファに格納されたファイル名を格納
                                    bwWriteNgramIndex.Write(analyzeThreadValue[nLoopCount].byteFuzzyFileNameBuf, 0, analyzeThreadValue[nLoopCount].nFuzzyFileNameBufBytes);

                                    //あいまい検索ファイル名位置リスト格納
                                    //  解析ファイルの保存位置分の移動を考慮した値を設定
                                    foreach (int nRecordNo in analyzeThreadValue[nLoopCount].dicFuzzyFileNamePosList.Keys)
                                    {
                                        //位置設定
                                        if (byteJoinFuzzyFileNamePosList.Length < (nRecordNo + 1) * 4)
                                        {
                                            // A record number beyond the position buffer is logged
                                            // and skipped. The remaining records and threads are
                                            // still processed.
                                            clsLogger.WriteLog(LogLevel.ERROR, "あいまい検索ファイル名位置リストバッファ領域不足 : " + byteDriveID.ToString() + "  MFTレコード番号=" + nRecordNo.ToString());
                                        }
                                        else
                                        {
                                            // Each record has a 4-byte slot at 4*nRecordNo holding
                                            // the absolute offset in the fuzzy work file. Example:
                                            // 2000 bytes already written and relative offset 40,
                                            // so the slot gets 2040.
                                            clsByteControl.IntToByte(ref byteJoinFuzzyFileNamePosList, 4 * nRecordNo, (nTemporaryFuzzyFileNameBytes + analyzeThreadValue[nLoopCount].dicFuzzyFileNamePosList[nRecordNo]));
                                        }
                                    }

                                    //使用済みバッファのサイズ格納
                                    nTemporaryFuzzyFileNameBytes = nTemporaryFuzzyFileNameBytes + analyzeThreadValue[nLoopCount].nFuzzyFileNameBufBytes;

                                    //スレッドの値初期化
                                    analyzeThreadValue[nLoopCount].nFuzzyFileNameBufBytes = 0;

                                    // The position list is cleared only after its buffer has been
                                    // written, so the relative offsets are never used without
                                    // their bytes.
                                    analyzeThreadValue[nLoopCount].dicFuzzyFileNamePosList.Clear();
                                }
                            }
                        }
                    }
                }

                // True means every slot was merged. Records skipped for lack of buffer space were
                // only logged.
                return true;
            }
            catch (Exception ex)
            {
                // This captures the stack at the catch point, which is added to the log next to
                // the exception's own trace.
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// 指定のバッファに指定のバッファを格納していく
        /// </summary>
        /// <param name="byteAddBuf">格納するバッファ</param>
        /// <param name="nAddBufBytes">格納するバッファサイズ</param>
        /// <param name="byteBufList">格納を行うバッファ(二次元配列)</param>
        /// <param name="dicBufListBytes">格納を行うバッファ格納サイズ</param>
        /// <param name="nBufListCount">格納を行うバッファ格納数</param>
        /// <returns>解析結果（True:正常終了／False:異常終了）</returns>
        private bool AddBufferList(byte[] byteAddBuf, int nAddBufBytes, ref byte[][] byteBufList, ref Dictionary<int, int> dicBufListBytes, ref int nBufListCount)
        {
            // Preconditions: nBufListCount is at least 1, the slot nBufListCount-1 is allocated
            // and present in dicBufListBytes, and the outer array has room for one more slot. If
            // any of these fails, an exception is thrown and caught, and the method returns false.
            try
            {
                //バッファサイズ確認
                if (byteBufList[nBufListCount - 1].Length < dicBufListBytes[nBufListCount - 1] + nAddBufBytes)
                {
                    //バッファ格納数を増やす
                    nBufListCount++;

                    //バッファの空き容量が不足している場合、新規バッファを作成し、バッファ追加
                    byteBufList[nBufListCount - 1] = new byte[10000000 + nAddBufBytes];    //格納最大値+追加サイズ

                    //格納バッファ数を保持しておくバッファを追加
                    dicBufListBytes.Add(nBufListCount - 1, 0);
                }

                // When a new buffer was opened, it is sized 10,000,000 plus the block, so the copy
                // always fits. Example: buffer 0 has length 10,000,000 with 9,999,900 used and a
                // 200-byte block arrives, so buffer 1 of 10,000,200 bytes is created, the block
                // goes at 0, and the last 100 bytes of buffer 0 stay unused.
                Array.Copy(byteAddBuf, 0, byteBufList[nBufListCount - 1], dicBufListBytes[nBufListCount - 1], nAddBufBytes);
                // The used size is advanced after the copy; a zero-length block fits the current
                // buffer and changes nothing.
                dicBufListBytes[nBufListCount - 1] += nAddBufBytes;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// ファイル名Nグラムインデックスの格納
        /// </summary>
        /// <param name="nThreadNo">スレッド番号</param>
        /// <param name="analyzeThreadValue">スレッド値情報</param>
        /// <returns>解析結果（True:正常終了／False:異常終了）</returns>
        private bool SetFileNameNgramIndex(int nThreadNo, ref clsAnalyzeThreadValue[] analyzeThreadValue)
        {
            // Works on one thread's workThreadValue across repeated calls and expects
            // listFileNameNgramIndex to hold the current n-gram set. The count given to an n-gram
            // in dicSequenceFileNameNgramIndexCount equals the number of consecutive calls it has
            // appeared in: it starts at 3 on the third, then adds 1 per call.
            try
            {
                // Any n-gram in listSequenceFileNameNgramIndex appeared in the previous two sets.
                // This branch extends the runs that continue and writes out the runs that have
                // ended.
                if (analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.Count > 0)
                {
                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkSequenceFileNameNgramIndex.Clear();
                    // A copy of the sequence set is kept before the in-place intersection below,
                    // because the ended runs are computed from this copy.
                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkSequenceFileNameNgramIndex = new HashSet<ulong>(analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex);

                    // After this line, the sequence set holds only runs that continue into the
                    // current set.
                    analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.IntersectWith(analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex);
                    if (analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.Count > 0)
                    {
                        // The set is copied to an array and walked by index through the shared
                        // nFileNameNgramIndexPos field, since nSetFileNameNgramIndex and the
                        // position are per-thread fields.
                        analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex = analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.ToArray();
                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos = 0;
                        while (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos < analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex.Length)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex = analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos];

                            //連続
                            //再格納
                            //同じファイル名が存在しないと検索できないので3で格納
                            if (analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex) == false)
                            {
                                // An n-gram reaching this point for the first time has now
                                // appeared in three consecutive calls, so its count starts at 3.
                                analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount.Add(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex, 3);
                            }
                            else
                            {
                                // The run continues for another call, so the count grows by one.
                                // Example: a fourth consecutive appearance makes it 4.
                                analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount[analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex]++;
                            }

                            //次の処理待ち
                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos++;
                        }
                    }

                    // What is left is the set of runs that were in the sequence set but are
                    // missing from the current set, which means those runs have ended.
                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkSequenceFileNameNgramIndex.ExceptWith(analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex);
                    if (analyzeThreadValue[nThreadNo].workThreadValue.listWorkSequenceFileNameNgramIndex.Count > 0)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex = analyzeThreadValue[nThreadNo].workThreadValue.listWorkSequenceFileNameNgramIndex.ToArray();

                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos = 0;
                        while (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos < analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex.Length)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex = analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos];

                            if (analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex) == true)
                            {
                                // The count of an ended run is passed to
                                // WriteCompressMftRecordNoBuffer through nFileNameIndexCount.
                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount = analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount[analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex];
                            }
                            else
                            {
                                // A run that ends with no entry in the map lasted only two calls,
                                // because it joined the sequence set on its second call and was
                                // gone on the third. Its count is therefore 2.
                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount = 2;
                            }

                            //再格納
                            if (WriteCompressMftRecordNoBuffer(nThreadNo, ref analyzeThreadValue) == false)
                            {
                                // A failed write is logged, and the loop still removes the entry
                                // and moves on.
                                clsLogger.WriteLog(LogLevel.ERROR, "ファイルN-gramインデックス格納バッファ格納エラー(連続)");
                            }

                            //格納完了したので格納バッファから削除
                            analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount.Remove(analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex);

                            //次の処理待ち
                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos++;
                        }

                        analyzeThreadValue[nThreadNo].workThreadValue.listWorkSequenceFileNameNgramIndex.Clear();
                    }
                }

                //最初回起動時以外
                if (analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.Count > 0)
                {
                    // This branch is skipped on the first call, when no previous set exists.
                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkBeforeFileNameNgramIndex.Clear();
                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkBeforeFileNameNgramIndex = new HashSet<ulong>(analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex);

                    //共有要素一致は次回注目項目として、要素追加を目指す
                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkBeforeFileNameNgramIndex.IntersectWith(analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex);
                    // N-grams shared by the previous and current sets start new runs, which are
                    // checked for continuation on the next call.
                    analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.UnionWith(analyzeThreadValue[nThreadNo].workThreadValue.listWorkBeforeFileNameNgramIndex);

                    analyzeThreadValue[nThreadNo].workThreadValue.listWorkBeforeFileNameNgramIndex.Clear();
                    // After this, the previous set holds n-grams missing from the current set.
                    // Each one is passed on with count 0, including one whose run was written out
                    // above in this same call.
                    analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.ExceptWith(analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex);
                    if (analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.Count > 0)
                    {
                        analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex = analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.ToArray();
                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos = 0;
                        while (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos < analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex.Length)
                        {
                            analyzeThreadValue[nThreadNo].workThreadValue.nSetFileNameNgramIndex = analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos];

                            //再格納
                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCount = 0;
                            if (WriteCompressMftRecordNoBuffer(nThreadNo, ref analyzeThreadValue) == false)
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "ファイルN-gramインデックス格納バッファ格納エラー(前回)");
                            }

                            //次の処理待ち
                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameNgramIndexPos++;
                        }

                        // The work array is released after use; the sequence branch above
                        // reassigns it before it is used again.
                        analyzeThreadValue[nThreadNo].workThreadValue.listWorkFileNameNgramIndex = null;
                    }
                }

                //最初回起動時は0件状態
                analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.Clear();
                // The current set becomes the previous set for the next call. It is copied by
                // UnionWith and not shared, because the current set is cleared on the next line.
                analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.UnionWith(analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex);
                analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex.Clear();

                // Example trace: call 1 has {A,B}, call 2 has {B,C} and call 3 has {B}. In call 2,
                // A is passed with 0 and B joins the sequence set. In call 3, B gets count 3 and C
                // is passed with 0.
                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is logged as a warning, not as an exception, and it still returns
                // false.
                clsLogger.WriteLog(LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }
    }
}
