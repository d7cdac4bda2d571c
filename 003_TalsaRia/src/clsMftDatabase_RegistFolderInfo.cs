using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using common;
using TorriLia;

using static common.clsLogger;

namespace TalsaRia
{
    /// <summary>
    /// MFTデータベース
    /// </summary>
    public partial class clsMftDatabase
    {
        #region ファイル名順ソートファイルリストバッファ操作

        /// <summary>
        /// ファイル名順ソートファイルリストバッファからMFTレコード番号リスト取得
        /// </summary>
        /// <param name="nFuzzyHeadCode">取得対象あいまい検索ファイル名見出し</param>
        /// <param name="byteMftRecordNoList">MFTレコード番号リスト</param>
        /// <param name="nMftRecordNoCount">MFTレコード番号リスト登録件数</param>
        /// <returns></returns>
        private bool GetSortFileNameMftRecordBuf(ulong nFuzzyHeadCode, ref byte[] byteMftRecordNoList, ref int nMftRecordNoCount)
        {
            #region 初期設定

            try
            {
                nMftRecordNoCount = 0;
                int iPosition = -1;
            #endregion

            #region 指定あいまい検索ファイル名見出しの格納位置取得

                // An unknown heading is not an error: it returns success with a count of zero and
                // leaves the caller's buffer untouched.
                if (dicFuzzyFileNameHeadCodePosList.ContainsKey(nFuzzyHeadCode) == false)
                {
                    nMftRecordNoCount = 0;
                    return true;
                }

                iPosition = dicFuzzyFileNameHeadCodePosList[nFuzzyHeadCode];
            #endregion

            #region MFTレコード番号リスト取得

                // Each heading entry is laid out as an 8-byte heading code at +0, a 4-byte slot
                // capacity at +8, a 4-byte used count at +12, then 10-byte MFT record entries from
                // +16; this reads the used count.
                nMftRecordNoCount = clsByteControl.ByteToInt(byteSortFileNameList, iPosition + 12);
                // A negative count can only come from a corrupt or misaligned position, so it is
                // reported as a failure rather than treated as empty.
                if (nMftRecordNoCount < 0)
                {
                    WriteLog(LogLevel.ERROR, "ファイル名順ソートファイルリストバッファ MFTレコード番号リスト取得 登録件数エラー : " + nMftRecordNoCount.ToString() + "件" + "  参照位置=" + iPosition.ToString());
                    return false;
                }

                // The caller's buffer is reused when large enough and replaced only when too
                // small, so it may be longer than the data; callers must go by nMftRecordNoCount,
                // not by the array length.
                if (byteMftRecordNoList == null || byteMftRecordNoList.Length < (10 * nMftRecordNoCount))
                {
                    byteMftRecordNoList = new byte[10 * nMftRecordNoCount];
                }

                //デバッグログ出力
                WriteLog(LogLevel.DEBUG,
                    "ファイル名順ソートファイルリストバッファ MFTレコード番号リスト取得 : "
                    + "ファイル名順ソートファイルリストバッファ=" + byteSortFileNameList.Length.ToString() + "バイト  "
                    + "あいまい検索ファイル名見出し=0x" + nFuzzyHeadCode.ToString("X") + "  "
                    + "登録件数=" + nMftRecordNoCount.ToString() + "件  "
                    + "参照位置=" + iPosition.ToString()+ "  "
                    + "取得バイト数=" + (10 * nMftRecordNoCount).ToString() + "バイト"
                );

                //MFTレコード番号リスト取得
                if (nMftRecordNoCount > 0)
                {
                    Array.Copy(byteSortFileNameList, iPosition + 16, byteMftRecordNoList, 0, 10 * nMftRecordNoCount);
                }
            #endregion

            #region 終了
                return true;
            #endregion
            }

            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }

        }

        /// <summary>
        /// ファイル名順ソートファイルリスト バッファ反映
        /// </summary>
        /// <param name="nFuzzyHeadCode"></param>
        /// <param name="byteMftRecordNoList"></param>
        /// <param name="nMftRecordNoCount"></param>
        /// <returns></returns>
        private bool UpdateSortFileNameMftRecordBuf(ulong nFuzzyHeadCode, byte[] byteMftRecordNoList, int nMftRecordNoCount)
        {
            #region 初期設定

            try
            {
                WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリスト MFTレコードバッファ反映 : あいまい検索ファイル名見出し=0x" + nFuzzyHeadCode.ToString("X"));
                int iPosition = -1;
                int iBeforePosition = -1;
            #endregion

            #region 格納位置特定

                if (dicFuzzyFileNameHeadCodePosList.ContainsKey(nFuzzyHeadCode))
                {
                    iPosition = dicFuzzyFileNameHeadCodePosList[nFuzzyHeadCode];
                    iBeforePosition = iPosition;

                    // The stored heading code at the recorded position must match the key; on a
                    // mismatch the entry is treated as unusable and a fresh slot is written at the
                    // buffer end instead of overwriting foreign data.
                    if (nFuzzyHeadCode != clsByteControl.ByteToULong(byteSortFileNameList, iPosition))
                    {
                        WriteLog(LogLevel.WARNING, "あいまい検索ファイル名見出し不一致 : 登録あいまい検索ファイル名見出し=0x" + nFuzzyHeadCode.ToString("X") + "  ファイル名順ソートリスト格納値=0x" + clsByteControl.ByteToULong(byteSortFileNameList, iPosition).ToString("X"));
                        iPosition = -1;
                        iBeforePosition = -1;   // 他の見出しの格納領域なので件数初期化しない
                    }

                    //反映可能件数不足（格納領域より登録件数が多い→ファイル名順ソートファイルリストバッファ末尾に移動）
                    else
                    {
                        int nSpaceCount = clsByteControl.ByteToInt(byteSortFileNameList, iPosition + 8);
                        // The existing slot can only be reused if its capacity covers the new
                        // count; otherwise the list is moved to a new, larger slot at the end.
                        if (nSpaceCount < nMftRecordNoCount)
                        {
                            WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリストバッファ末尾移動 : 元の格納領域件数=" + nSpaceCount.ToString() + "  必要な格納件数=" + nMftRecordNoCount.ToString());
                            iPosition = -1;
                        }
                    }
                }

            #region ファイル名順ソートファイルリストバッファ末尾格納

                if (iPosition == -1)
                {
                    //※あいまい検索ファイル名見出し＋格納領域件数＋登録件数＋MFTレコード番号リスト
                    iPosition = nSortFileNameListBytes;
                    // New slots reserve twice the needed count so later growth can stay in place.
                    // For example, 5 records give a capacity of 10 and 16 + 10 * 10 = 116 bytes.
                    int nStorageCount = nMftRecordNoCount * 2;
                    int nAddStorageBytes = 16 + (10 * nStorageCount);

                    //ファイル名順ソートファイルリストバッファ領域サイズ拡張
                    if (byteSortFileNameList == null || byteSortFileNameList.Length < iPosition + nAddStorageBytes)
                    {
                        // The array grows to twice the new slot size past its current end, so
                        // several appends can follow before the next resize. With the 116-byte
                        // slot at offset 1000, the array becomes 1232 bytes.
                        int nLength = iPosition + (nAddStorageBytes  * 2);
                        WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリストバッファ領域サイズ拡張 : " + byteSortFileNameList?.Length.ToString() + "バイト→" + nLength.ToString() + "バイト");
                        Array.Resize<byte>(ref byteSortFileNameList, nLength);
                    }

                    //ファイル名順ソートファイルリスト末尾へあいまい検索ファイル名見出し登録
                    WriteLog(LogLevel.DEBUG,
                        "ファイル名順ソートファイルリスト あいまい検索ファイル名見出し新規追加 : "
                        + "見出しコード=0x" + nFuzzyHeadCode.ToString("X") + "  " 
                        + "ファイル名順ソートファイルリストバッファ=" + byteSortFileNameList.Length.ToString() + "バイト  "
                        + "書き込み位置=" + iPosition.ToString() + "  "
                        + "書き込み=" + nAddStorageBytes.ToString() + "バイト"
                    );
                    clsByteControl.ULongToByte(ref byteSortFileNameList, iPosition, nFuzzyHeadCode);
                    clsByteControl.IntToByte(ref byteSortFileNameList, iPosition + 8, nStorageCount);

                    //格納位置辞書更新
                    if (dicFuzzyFileNameHeadCodePosList.ContainsKey(nFuzzyHeadCode) == false)
                    {
                        WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名見出し別格納位置 新規登録 : 0x" + nFuzzyHeadCode.ToString("X") + "  位置=" + iPosition.ToString());
                        dicFuzzyFileNameHeadCodePosList.Add(nFuzzyHeadCode, iPosition);

                        //あいまい検索ファイル名見出し一覧へ追加
                        if (InsertFuzzyHeadCodeList(nFuzzyHeadCode,  true, ref nFuzzyFileNameHeadCodeList) == false)
                        {
                            WriteLog(LogLevel.WARNING, "あいまい検索ファイル名見出しコードリスト挿入エラー : 0x" + nFuzzyHeadCode.ToString("X"));
                        }
                    }
                    else
                    {
                        WriteLog(LogLevel.DEBUG, "あいまい検索ファイル名見出し別格納位置 更新 : 0x" + nFuzzyHeadCode.ToString("X") + "  位置=" + dicFuzzyFileNameHeadCodePosList[nFuzzyHeadCode].ToString() + "→" + iPosition.ToString());
                        dicFuzzyFileNameHeadCodePosList[nFuzzyHeadCode] = iPosition;
                    }

                    //ファイル名順ソートファイルリストバッファ格納バイト数更新
                    WriteLog(LogLevel.DEBUG, "ファイル名順ソートファイルリストバッファバイト数更新 : " + nSortFileNameListBytes.ToString() + "バイト→" + (iPosition + nAddStorageBytes).ToString() + "バイト");
                    // nSortFileNameListBytes marks the logical end of used data, which can be less
                    // than the array length; new slots are always appended here.
                    nSortFileNameListBytes = iPosition + nAddStorageBytes;

                    //ファイル名順ソートファイルリストバッファ移動元登録件数初期化
                    if (iBeforePosition >= 0)
                    {
                        WriteLog(LogLevel.DEBUG, "移動前MFTレコード件数初期化 : 0x" + nFuzzyHeadCode.ToString("X") + "  位置=" + (iBeforePosition + 12).ToString());
                        // The old slot is not reclaimed; its used count is set to zero so any read
                        // through a stale position sees an empty list. This runs only after the
                        // dictionary points to the new slot.
                        clsByteControl.IntToByte(ref byteSortFileNameList, iBeforePosition + 12, 0);
                    }
                }
            #endregion
            #endregion

            #region 格納

                //MFTレコード番号リスト格納
                clsByteControl.IntToByte(ref byteSortFileNameList, iPosition + 12, nMftRecordNoCount);
                // With a count of zero only the count field is written, so an emptied heading
                // keeps its slot and capacity.
                if (nMftRecordNoCount > 0)
                {
                    Array.Copy(byteMftRecordNoList, 0, byteSortFileNameList, iPosition + 16, 10 * nMftRecordNoCount);
                }
            #endregion

            #region 処理終了
                return true;
            #endregion
            }

            #region エラー処理

            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// MFTデータベースファンクション
        /// </summary>
        #region MFTデータベースファンクション

     #region 定数
        #endregion

     #region 列挙型
        #endregion

     #region クラス・構造体

        #endregion

        #region 変数
        #endregion

        #region メイン処理
        #endregion

        #region 初期設定
        private bool InitMftDatabaseFunction( byte byteDriveID, int nMftRecordCount, long nLastUsn, ulong nUsnJournal )
        {
            #region 初期設定
            #endregion

            #region 本処理
            try
            {
                #region MFTデータベースクラス情報（MFTレコード・MFTレコード以外のファイル情報）

                //メモリ設定
                if (mftDataValue == null)
                {
                    // The drive table is created on first use; a drive seen again keeps its object
                    // but has its in-memory indexes cleared so they can be rebuilt.
                    mftDataValue = new SortedDictionary<byte, clsMftDataValue>();
                }

                if (mftDataValue.ContainsKey(byteDriveID) == false)
                {
                    mftDataValue.Add(byteDriveID, new clsMftDataValue());
                }
                //ドライブ指定MFTデータベース情報クリア
                else
                {
                    //フォルダ情報（更新再構築）
                    if (mftDataValue[byteDriveID].dicFolderInfo != null)
                    {
                        mftDataValue[byteDriveID].dicFolderInfo.Clear();
                    }

                    //フォルダ名Ngramインデックス（更新再構築）
                    if (mftDataValue[byteDriveID].dicFolderNameNgramIndex != null)
                    {
                        mftDataValue[byteDriveID].dicFolderNameNgramIndex.Clear();
                    }

                    //ファイル名Ngramインデックス（更新再構築）
                    if (mftDataValue[byteDriveID].dicFileNameNgramFilePosList != null)
                    {
                        mftDataValue[byteDriveID].dicFileNameNgramFilePosList.Clear();
                    }

                    //拡張子別ファイル情報
                    if (mftDataValue[byteDriveID].dicExtensionFilePosList != null)
                    {
                        mftDataValue[byteDriveID].dicExtensionFilePosList.Clear();
                    }

                    //あいまい検索ファイル名見出し（小文字英数字最大２文字＋記号）（更新再構築）
                    mftDataValue[byteDriveID].byteFuzzyFileNameHeadBuf = null;

                    //あいまい検索ファイル名見出し文字数
                    mftDataValue[byteDriveID].byteFuzzyFileNameLengthBuf = null;

                    //複数ファイル名リスト（MFTレコード番号毎に見出しあり）
                    if (mftDataValue[byteDriveID].dicMultiFileInfoList != null)
                    {
                        mftDataValue[byteDriveID].dicMultiFileInfoList.Clear();
                    }

                    //文字別フォルダ名Ngramインデックスリスト（更新再構築）
                    if (mftDataValue[byteDriveID].dicFolderCharIndexList != null)
                    {
                        mftDataValue[byteDriveID].dicFolderCharIndexList.Clear();
                    }

                    //文字別ファイル名Ngramインデックスリスト（更新再構築）
                    if (mftDataValue[byteDriveID].dicFileCharIndexList != null)
                    {
                        mftDataValue[byteDriveID].dicFileCharIndexList.Clear();
                    }
                }
                #endregion

                #region データベースファイル初期化

                //MFTレコード格納情報ファイル
                if (databaseFile.InitMftRecordDataFile(byteDriveID, nMftRecordCount, nLastUsn, nUsnJournal) == false)
                {
                    WriteLog(LogLevel.ERROR, "MFTレコード格納情報ファイル初期設定エラー : " + byteDriveID.ToString());
                    return false;
                }

                //拡張子別ファイル情報ファイル
                if (databaseFile.InitExtensionDataFile(byteDriveID) == false)
                {
                    WriteLog(LogLevel.ERROR, "拡張子ファイル初期設定エラー : " + byteDriveID.ToString());
                    return false;
                }

                //ファイル名Ngramインデックスファイル
                if (databaseFile.InitFileNameNgramIndexFile(byteDriveID) == false)
                {
                    WriteLog(LogLevel.ERROR, "ファイル名N-gramインデックスファイル初期設定エラー : " + clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }

                #endregion

                #region 終了
                return true;
                #endregion
            }
            #endregion

            #region エラー処理
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion
        }
        #endregion

        #region フォルダ情報
        /// <summary>
        /// Registers a folder record once per drive; a record number that is already present is
        /// rejected with false and the existing entry is kept.
        /// </summary>
        private bool RegistFolderInfoFunction(byte byteDriveID, int nMftRecordNo, clsFolderInfoValue folderInfoValue)
        {
            #region フォルダ情報登録
            try
            {
                if (mftDataValue[byteDriveID].dicFolderInfo == null)
                {
                    mftDataValue[byteDriveID].dicFolderInfo = new Dictionary<int, clsFolderInfoValue>();
                }

                if (mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nMftRecordNo) == true)
                {
                    WriteLog(LogLevel.WARNING, "フォルダ情報登録済み : " + nMftRecordNo.ToString());
                    return false;
                }

                mftDataValue[byteDriveID].dicFolderInfo.Add(nMftRecordNo, folderInfoValue);
                return true;

            }
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion
        }
        #endregion

        #region 属性・日付設定
        /// <summary>
        /// フォルダ属性・フォルダ日付設定ファンクション
        /// </summary>
        /// <param name="byteDriveID"></param>
        /// <param name="nMftRecordNo"></param>
        /// <param name="nFileAttribute"></param>
        /// <param name="nCreateTime"></param>
        /// <param name="nUpdateTime"></param>
        /// <returns></returns>
        private bool SetFolderAttributeDateFunction(byte byteDriveID, int nMftRecordNo, ushort nFileAttribute, uint nCreateTime, uint nUpdateTime)
        {

            #region 初期設定
            #endregion

            #region フォルダ属性・フォルダ日付設定
            try
            {
                // The folder must already be registered; this only updates attribute and times in
                // place and never creates an entry.
                if (mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nMftRecordNo) == false)
                {
                    WriteLog(LogLevel.WARNING, "フォルダ情報 ファイル属性／作成日時／更新日時 更新時に未登録 : " + nMftRecordNo.ToString());
                    return false;
                }

                mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].nFileAttribute = nFileAttribute;
                mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].nCreateTime = nCreateTime;
                mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].nUpdateTime = nUpdateTime;
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion
        }
        #endregion

        #region フォルダN-gramインデックス
        private bool RegistFolderNameNgramIndexFunction(byte byteDriveID, ref Dictionary<ulong, SortedSet<int>> dicFolderNameNgramIndex)
        {
            #region フォルダN-gramインデックスリストマージ
            try
            {
                //フォルダN-gramインデックス辞書インスタンス生成
                if (mftDataValue[byteDriveID].dicFolderNameNgramIndex == null)
                {
                    mftDataValue[byteDriveID].dicFolderNameNgramIndex = new Dictionary<ulong, SortedSet<int>>();
                }

                //新規格納フォルダ名Ngramインデックスリスト登録

                foreach (ulong nUniGramIndex in dicFolderNameNgramIndex.Keys)
                {

                    if (mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nUniGramIndex) == false)
                    {
                        mftDataValue[byteDriveID].dicFolderNameNgramIndex.Add(nUniGramIndex, new SortedSet<int>());
                        // Each 64-bit N-gram key packs four 16-bit characters, highest first; each
                        // character is registered so the key can be found from any of its
                        // characters. For example, key 0x0061006200630064 registers 0x0061,
                        // 0x0062, 0x0063 and 0x0064.
                        RegistFolderCharIndexListFunction(byteDriveID, (UInt16)((nUniGramIndex & unchecked((ulong)0xFFFF000000000000)) >> 48), nUniGramIndex);
                        RegistFolderCharIndexListFunction(byteDriveID, (UInt16)((nUniGramIndex & unchecked((ulong)0x0000FFFF00000000)) >> 32), nUniGramIndex);
                        RegistFolderCharIndexListFunction(byteDriveID, (UInt16)((nUniGramIndex & unchecked((ulong)0x00000000FFFF0000)) >> 16), nUniGramIndex);
                        RegistFolderCharIndexListFunction(byteDriveID, (UInt16)(nUniGramIndex & unchecked((ulong)0x000000000000FFFF)),          nUniGramIndex);
                    }

                    // Record numbers are merged into the existing set, so registering the same
                    // folder twice has no effect on the index.
                    mftDataValue[byteDriveID].dicFolderNameNgramIndex[nUniGramIndex].UnionWith(dicFolderNameNgramIndex[nUniGramIndex]);
                }
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion
        }

        private bool UpdateFolderNameNgramIndexFunction(byte byteDriveID, int nMftRecordNo, byte[] byteFuzzyFileName, int nFuzzyFileNameOffset, int nFuzzyFileNameBytes, byte[] byteBeforeFuzzyFolderName, int nBeforeFuzzyFileNameOffset, int nBeforeFuzzyFileNameBytes)
        {
            HashSet<ulong> nCurrentList = null;
            HashSet<ulong> nBeforeList = null;

            #region フォルダN-gramインデックスリスト更新
            try
            {
                //フォルダN-gramインデックス辞書インスタンス生成
                if (mftDataValue[byteDriveID].dicFolderNameNgramIndex == null)
                {
                    mftDataValue[byteDriveID].dicFolderNameNgramIndex = new Dictionary<ulong, SortedSet<int>>();
                }

                //前回／今回のあいまい検索名が同一の場合は、更新不要
                if (nFuzzyFileNameBytes == nBeforeFuzzyFileNameBytes)
                {
                    bool bSame = true;
                    for (int i = 0; i < nFuzzyFileNameBytes; i++)
                    {
                        if (byteFuzzyFileName[nFuzzyFileNameOffset + i] != byteBeforeFuzzyFolderName[nBeforeFuzzyFileNameOffset + i])
                        {
                            bSame = false;
                            break;
                        }
                    }

                    if (bSame == true)
                    {
                        WriteLog(LogLevel.DEBUG, "フォルダN-gramインデックス更新 前回／今回あいまい検索フォルダ名が同一のため、変更なし : " + nMftRecordNo.ToString());
                        return true;
                    }
                }

                //格納あいまい検索名Ngramインデックスリストを初期化
                nCurrentList = new HashSet<ulong>();

                //格納あいまい検索名Ngramインデックスリストを取得
                if (nFuzzyFileNameBytes > 0 &&
                    GetNgramIndexList(byteFuzzyFileName, nFuzzyFileNameOffset, nFuzzyFileNameBytes, ref nCurrentList) == false)
                {
                    WriteLog(LogLevel.ERROR, "あいまい検索フォルダ名Ngramインデックスリスト取得エラー : " + nMftRecordNo.ToString());
                    return false;
                }

                //更新前あいまい検索名Ngramインデックスリストを初期化
                nBeforeList = new HashSet<ulong>();

                if (nBeforeFuzzyFileNameBytes > 0)
                {

                    //更新前あいまい検索名Ngramインデックスリストを取得
                    if (GetNgramIndexList(byteBeforeFuzzyFolderName, nBeforeFuzzyFileNameOffset, nBeforeFuzzyFileNameBytes, ref nBeforeList) == false)
                    {
                        WriteLog(LogLevel.ERROR, "前回あいまい検索フォルダ名Ngramインデックスリスト取得エラー : " + nMftRecordNo.ToString());
                        return false;
                    }

                    //更新前あいまい検索名Ngramインデックスのみ格納されているものについてフォルダN-gramインデックスの該当MFTレコード番号を削除
                    HashSet<ulong> nAccBeforeList = new HashSet<ulong>(nBeforeList);
                    // Only N-grams that were in the old name and are absent from the new one lose
                    // this record; shared N-grams are kept as they are.
                    nAccBeforeList.ExceptWith(nCurrentList);
                    foreach (ulong nNgramIndex in nAccBeforeList)
                    {
                        if (mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nNgramIndex) &&
                            mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndex].Contains(nMftRecordNo))
                        {

                            //更新前フォルダN-gramインデックスに登録されている場合、削除
                            mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndex].Remove(nMftRecordNo);
                        }
                    }
                }

                //予め登録されているNgramインデックスは、登録済みなので除外
                if (nCurrentList.Count > 0)
                {
                    if (nBeforeList.Count > 0)
                    {
                        // N-grams shared with the old name are already registered for this record,
                        // so only the newly appearing ones are added.
                        nCurrentList.ExceptWith(nBeforeList);
                    }
                    //今回分登録
                    foreach (ulong nNgramIndex in nCurrentList)
                    {
                        if (mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nNgramIndex) == false)
                        {
                            mftDataValue[byteDriveID].dicFolderNameNgramIndex.Add(nNgramIndex, new SortedSet<int>());
                            // A new N-gram key also gets its four characters registered, the same
                            // as when whole lists are merged.
                            RegistFolderCharIndexListFunction(byteDriveID, (UInt16)((nNgramIndex & unchecked((ulong)0xFFFF000000000000)) >> 48), nNgramIndex);
                            RegistFolderCharIndexListFunction(byteDriveID, (UInt16)((nNgramIndex & unchecked((ulong)0x0000FFFF00000000)) >> 32), nNgramIndex);
                            RegistFolderCharIndexListFunction(byteDriveID, (UInt16)((nNgramIndex & unchecked((ulong)0x00000000FFFF0000)) >> 16), nNgramIndex);
                            RegistFolderCharIndexListFunction(byteDriveID, (UInt16)(nNgramIndex & unchecked((ulong)0x000000000000FFFF)),          nNgramIndex);
                        }
                        mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndex].Add(nMftRecordNo);
                    }
                }
                return true;

            }
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // The working sets are cleared on every exit path, including early returns and
                // exceptions.
                if (nCurrentList != null)
                {
                    nCurrentList.Clear();
                    nCurrentList = null;
                }

                if (nBeforeList != null)
                {
                    nBeforeList.Clear();
                    nBeforeList = null;
                }
            }

            #endregion
        }
        #endregion

        #region 複数ファイル情報リスト
        private bool RegistMultiFileInfoListFunction(byte byteDriveID, ref Dictionary<int, Dictionary<byte, clsMultiFileInfoValue>> dicMultiFileInfoList)
        {
            #region 複数ファイル情報リスト登録
            try
            {
                //複数ファイル名情報リスト辞書生成
                if (mftDataValue[byteDriveID].dicMultiFileInfoList == null)
                {
                    mftDataValue[byteDriveID].dicMultiFileInfoList = new Dictionary<int, Dictionary<byte, clsMultiFileInfoValue>>();
                }

                foreach (int nTempMftRecordNo in dicMultiFileInfoList.Keys)
                {
                    // Record numbers that already have a multi-name list are skipped whole, so
                    // existing sub-keys are never mixed with incoming ones.
                    if (mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nTempMftRecordNo) == true)
                    {
                        WriteLog(LogLevel.WARNING, "複数ファイル名情報リスト登録済み : " + nTempMftRecordNo.ToString());
                        continue;
                    }
                    else
                    {

                        // Sub-keys start at 1 and are reassigned in incoming order, so the
                        // caller's own keys are not kept.
                        byte nStartKey = 1;

                        //新規登録
                        if (mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nTempMftRecordNo) == false)
                        {
                            mftDataValue[byteDriveID].dicMultiFileInfoList.Add(nTempMftRecordNo, new Dictionary<byte, clsMultiFileInfoValue>());
                        }
                        //重複格納
                        else
                        {
                            //登録済み添字を取得
                            foreach (byte nValue in mftDataValue[byteDriveID].dicMultiFileInfoList[nTempMftRecordNo].Keys)
                            {
                                if (nValue >= byte.MaxValue)
                                {
                                    WriteLog(LogLevel.WARNING, "複数ファイル名情報リスト登録済件数オーバー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nTempMftRecordNo.ToString() + "  " + mftDataValue[byteDriveID].dicMultiFileInfoList[nTempMftRecordNo].Count.ToString() + "件");
                                    nStartKey = byte.MaxValue;
                                    break;
                                }

                                if (nValue > nStartKey)
                                {
                                    nStartKey = (byte)(nValue + 1);
                                }
                            }
                        }

                        //開始位置より下位の添字を格納
                        foreach (byte nValue in dicMultiFileInfoList[nTempMftRecordNo].Keys)
                        {
                            // Sub-keys are bytes, so at most 254 names are stored per record; the
                            // rest are dropped with a warning.
                            if (nStartKey >= byte.MaxValue)
                            {
                                WriteLog(LogLevel.WARNING, "複数ファイル名情報リスト登録件数オーバー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード番号=" + nTempMftRecordNo.ToString() + "  " + mftDataValue[byteDriveID].dicMultiFileInfoList[nTempMftRecordNo].Count.ToString() + "件");
                                break;
                            }

                            mftDataValue[byteDriveID].dicMultiFileInfoList[nTempMftRecordNo].Add(nStartKey, dicMultiFileInfoList[nTempMftRecordNo][nValue]);
                            nStartKey++;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion

            #region エラー処理
            #endregion
        }

        private bool RegistMultiFileInfoValueFunction(byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo, ushort nFileAttribute, uint nCreateTime, uint nUpdateTime, long nFileSize, int nExtensionBytes, string sFileName, byte[] byteFuzzyFileName, int nFuzzyFileNameBytes)
        {
            #region 複数ファイル情報リスト格納
            try
            {
                //複数ファイル名情報リスト辞書生成
                if (mftDataValue[byteDriveID].dicMultiFileInfoList == null)
                {
                    mftDataValue[byteDriveID].dicMultiFileInfoList = new Dictionary<int, Dictionary<byte, clsMultiFileInfoValue>>();
                }

                //MFTレコード番号別リスト生成
                if (mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nMftRecordNo) == false)
                {
                    mftDataValue[byteDriveID].dicMultiFileInfoList.Add(nMftRecordNo, new Dictionary<byte, clsMultiFileInfoValue>());
                }

                //登録済み添字を取得
                byte iStartKey = 1;
                // A name in the same parent folder replaces the existing entry in place, so one
                // record keeps at most one name per parent.
                foreach (byte iKey in mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Keys)
                {
                    //同一フォルダは、更新
                    if (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey] != null &&
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nParentMftRecordNo == nParentMftRecordNo)
                    {
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].sFileName = sFileName;
                        if (nFuzzyFileNameBytes <= 0)
                        {
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].byteFuzzyFileName = null;
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nFuzzyFileNameBytes = 0;
                        }
                        else
                        {
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                            Array.Copy(byteFuzzyFileName, mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].byteFuzzyFileName, nFuzzyFileNameBytes);
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nFuzzyFileNameBytes = nFuzzyFileNameBytes;
                        }
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nFileAttribute = nFileAttribute;
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nCreateTime = nCreateTime;
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nUpdateTime = nUpdateTime;
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nFileSize = nFileSize;
                        mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][iKey].nExtensionBytes = nExtensionBytes;
                        return true;
                    }

                    if (iKey > iStartKey)
                    {
                        iStartKey = iKey;
                    }
                }

                //登録件数上限判定
                if (iStartKey >= byte.MaxValue)
                {
                    WriteLog(LogLevel.ERROR, "複数ファイル名情報登録 : 登録上限オーバーのため、登録キャンセル : " + clsDriveID.GetDriveLetter(byteDriveID) + " MFTレコード番号=" + nMftRecordNo.ToString() + "  " + mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Count.ToString() + "件");
                    return true;
                }

                //複数ファイル名登録件数/見出し登録
                iStartKey++;
                clsMultiFileInfoValue multiFileInfoValue = new clsMultiFileInfoValue();
                multiFileInfoValue.nParentMftRecordNo = nParentMftRecordNo;
                multiFileInfoValue.sFileName = sFileName;
                if (nFuzzyFileNameBytes <= 0)
                {
                    multiFileInfoValue.byteFuzzyFileName = null;
                    multiFileInfoValue.nFuzzyFileNameBytes = 0;
                }
                else
                {
                    multiFileInfoValue.byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                    Array.Copy(byteFuzzyFileName, multiFileInfoValue.byteFuzzyFileName, nFuzzyFileNameBytes);
                    multiFileInfoValue.nFuzzyFileNameBytes = nFuzzyFileNameBytes;
                }
                multiFileInfoValue.nFileAttribute = nFileAttribute;
                multiFileInfoValue.nCreateTime = nCreateTime;
                multiFileInfoValue.nUpdateTime = nUpdateTime;
                multiFileInfoValue.nFileSize = nFileSize;
                multiFileInfoValue.nExtensionBytes = nExtensionBytes;

                mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Add(iStartKey, multiFileInfoValue);
                return true;

            }
            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Flattens every multi-name entry of the drive into 10-byte records: drive ID, parent
        /// record number as 4 little-endian bytes, record number as 4 little-endian bytes, then the
        /// sub-key.
        /// </summary>
        private bool GetMultiFileInfoRecordNoListFunction(byte byteDriveID, ref byte[] byteMultiFileRecordNoBuf, ref int nMultiFileRecordNoBufBytes, ref int nMultiFileRecordNoCount)
        {

            #region MFTレコード番号リスト取得
            try
            {
                // The byte and record counts are reset each call, so the buffer may hold leftover
                // bytes past nMultiFileRecordNoBufBytes.
                nMultiFileRecordNoBufBytes = 0;
                nMultiFileRecordNoCount = 0;

                if (byteMultiFileRecordNoBuf == null)
                {
                    byteMultiFileRecordNoBuf = new byte[0];
                }

                foreach (int nMftRecordNo in mftDataValue[byteDriveID].dicMultiFileInfoList.Keys)
                {
                    //10*複数ファイル名登録件数オーバー時にバッファ拡張
                    if (byteMultiFileRecordNoBuf.Length < nMultiFileRecordNoBufBytes + (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Count * 10))
                    {
                        // On growth the buffer gets ten times the bytes needed for the current
                        // record, to cut down on resizes. A record with 3 names needs 30 bytes and
                        // adds room for 300.
                        Array.Resize<byte>(ref byteMultiFileRecordNoBuf, nMultiFileRecordNoBufBytes + (mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Count * 10 * 10));
                    }

                    foreach (byte nKey in mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo].Keys)
                    {
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes] = byteDriveID;
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 1] = (byte)(mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][nKey].nParentMftRecordNo & 0xFF);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 1 + 1] = (byte)((mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][nKey].nParentMftRecordNo & 0xFF00) >> 8);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 1 + 2] = (byte)((mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][nKey].nParentMftRecordNo & 0xFF0000) >> 16);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 1 + 3] = (byte)((mftDataValue[byteDriveID].dicMultiFileInfoList[nMftRecordNo][nKey].nParentMftRecordNo & 0xFF000000) >> 24);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 5] = (byte)(nMftRecordNo & 0xFF);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 5 + 1] = (byte)((nMftRecordNo & 0xFF00) >> 8);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 5 + 2] = (byte)((nMftRecordNo & 0xFF0000) >> 16);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 5 + 3] = (byte)((nMftRecordNo & 0xFF000000) >> 24);
                        byteMultiFileRecordNoBuf[nMultiFileRecordNoBufBytes + 9] = nKey;
                        nMultiFileRecordNoBufBytes += 10;
                        nMultiFileRecordNoCount++;
                    }
                }

                return true;

            }

            catch (Exception e)
            {
                StackTrace st = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }

            #endregion
        }
        #endregion
        #endregion
    }
}
