/*
 * Builds and queries the per-drive in-memory tables held in mftDataValue, keyed by a drive ID
 * byte, for an MFT-based file and folder search database. The registration methods append N-gram
 * and extension record lists through databaseFile, store the returned file positions in lookup
 * dictionaries, and fill reverse tables from single 16-bit character codes to the N-gram codes
 * that contain them. The folder methods update attributes, times, names and parent links, then
 * resolve each folder's parent chain into a root-first array of MFT record numbers that ancestors
 * can share as a prefix. The search method turns a search word of 2-byte character codes into
 * N-gram keys and combines the folder record sets found for them. Every method catches exceptions,
 * logs them and reports failure as false.
 */
namespace TalsaRia
{
    public partial class clsMftDatabase
    {
        #region データベース登録系

        //-------------------------------------------------------------------------------------------------
        // ファイル名N-gramインデックスからMFTレコード番号リストを登録する
        private bool RegistNgramIndexMftRecordNoListFunction(byte byteDriveID, ulong nNgramIndexCode, int nAddDataBufBytes, ref byte[] byteAddDataBuf)
        {
            // Each file-name N-gram code is written once per drive: a code already in
            // dicFileNameNgramFilePosList is refused, so each code maps to exactly one stored
            // position. Any failure in this first block returns false before the character tables
            // are touched.
            try
            {
                //----------------
                // ファイル名N-gramインデックスファイル格納位置リスト作成
                if (mftDataValue[byteDriveID].dicFileNameNgramFilePosList == null)
                {
                    // The position dictionary is created on the first registration for the drive,
                    // so it stays null on a drive where nothing has been registered.
                    mftDataValue[byteDriveID].dicFileNameNgramFilePosList = new System.Collections.Generic.Dictionary<ulong, long>();
                }

                //----------------
                // ファイル名N-gramインデックスファイル格納位置リストに登録済みかチェックする
                if (mftDataValue[byteDriveID].dicFileNameNgramFilePosList.ContainsKey(nNgramIndexCode))
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "ファイル名N-gramインデックスファイル格納位置リスト登録済みエラー : 0x" + nNgramIndexCode.ToString("X"));
                    return false;
                }

                //----------------
                // ファイル名N-gramインデックスファイルに追加登録する
                long lFileNameNgramFileAddPos = databaseFile.AddFileNameNgramIndex(byteDriveID, nNgramIndexCode, nAddDataBufBytes, ref byteAddDataBuf);
                // AddFileNameNgramIndex reports the append offset; zero or a negative value counts
                // as failure, so a position of 0 is never stored.
                if (lFileNameNgramFileAddPos <= 0)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "ファイル名N-gramインデックスファイル追加登録エラー : 0x" + nNgramIndexCode.ToString("X"));
                    return false;
                }

                //----------------
                // ファイル名N-gramインデックスファイル格納位置リストに登録する
                mftDataValue[byteDriveID].dicFileNameNgramFilePosList.Add(nNgramIndexCode, lFileNameNgramFileAddPos);

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            //----------------
            // N-gramインデックスを構成する各文字によるインデックスを登録する

            try
            {
                // The 64-bit code holds four 16-bit character codes, with the first in the top
                // bits. For 0x0041_0042_0043_0000 this yields 0x0041, 0x0042, 0x0043 and 0x0000,
                // and RegistFileCharIndexListFunction ignores the zero field. The four bool
                // results are not inspected, so only an exception in this block makes the method
                // return false.
                ushort CharCode1 = (ushort)((nNgramIndexCode & 0xffff_0000_0000_0000) >> 48);
                RegistFileCharIndexListFunction(byteDriveID, CharCode1, nNgramIndexCode);

                ushort CharCode2 = (ushort)((nNgramIndexCode & 0x0000_ffff_0000_0000) >> 32);
                RegistFileCharIndexListFunction(byteDriveID, CharCode2, nNgramIndexCode);

                ushort CharCode3 = (ushort)((nNgramIndexCode & 0x0000_0000_ffff_0000) >> 16);
                RegistFileCharIndexListFunction(byteDriveID, CharCode3, nNgramIndexCode);

                ushort CharCode4 = (ushort)((nNgramIndexCode & 0x0000_0000_0000_ffff));
                RegistFileCharIndexListFunction(byteDriveID, CharCode4, nNgramIndexCode);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // 拡張子からMFTレコード番号リストを登録する
        private bool RegistExtensionMftRecordNoListFunction(byte byteDriveID, string sHexExtensionString, int nAddDataBufBytes, ref byte[] byteAddDataBuf)
        {
            // Follows the same pattern as the N-gram registration but is keyed by the hex
            // extension string. The key is not passed to AddExtensionData, so only
            // dicExtensionFilePosList ties the stored block to its extension. A key that is
            // already present is refused before anything is written.
            try
            {
                //----------------
                // 拡張子ファイル格納位置リスト作成
                if (mftDataValue[byteDriveID].dicExtensionFilePosList == null)
                {
                    mftDataValue[byteDriveID].dicExtensionFilePosList = new System.Collections.Generic.Dictionary<string, long>();
                }

                //----------------
                // 拡張子ファイル格納位置リストに登録済みかチェックする
                if (mftDataValue[byteDriveID].dicExtensionFilePosList.ContainsKey(sHexExtensionString))
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "拡張子ファイル格納位置リスト登録済みエラー : " + sHexExtensionString);
                    return false;
                }

                //----------------
                // 拡張子ファイルに追加登録する
                long lExtensionFilePos = databaseFile.AddExtensionData(byteDriveID, nAddDataBufBytes, ref byteAddDataBuf);
                // An offset of zero or below counts as a failed append, and nothing is recorded
                // for the extension.
                if (lExtensionFilePos <= 0)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "拡張子ファイル追加登録エラー : " + sHexExtensionString);
                    return false;
                }

                //----------------
                // 拡張子ファイル格納位置リストに登録する
                mftDataValue[byteDriveID].dicExtensionFilePosList.Add(sHexExtensionString, lExtensionFilePos);

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // フォルダN-gramインデックスの特定の文字コードに対するインデックスのリストを登録する
        private bool RegistFolderCharIndexListFunction(byte byteDriveID, ushort nCharCode, ulong nNgramIndex)
        {
            // Maintains a reverse table from one character code to the set of folder N-gram codes
            // that contain it; the two-byte folder search takes the union over these sets. Because
            // the inner collection is a HashSet, registering the same pair twice leaves it
            // unchanged.
            try
            {
                //----------------
                // フォルダ情報の特定文字による検索テーブルを登録する
                if (mftDataValue[byteDriveID].dicFolderCharIndexList == null)
                {
                    mftDataValue[byteDriveID].dicFolderCharIndexList = new System.Collections.Generic.Dictionary<ushort, System.Collections.Generic.HashSet<ulong>>();
                }

                // Character code 0 is skipped, although the outer dictionary is still created
                // above, so a zero field never becomes a search key.
                if (nCharCode != 0)
                {
                    if (!mftDataValue[byteDriveID].dicFolderCharIndexList.ContainsKey(nCharCode))
                    {
                        mftDataValue[byteDriveID].dicFolderCharIndexList.Add(nCharCode, new System.Collections.Generic.HashSet<ulong>());
                    }
                    mftDataValue[byteDriveID].dicFolderCharIndexList[nCharCode].Add(nNgramIndex);
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // ファイル名N-gramインデックスの特定の文字コードに対するインデックスのリストを登録する
        private bool RegistFileCharIndexListFunction(byte byteDriveID, ushort nCharCode, ulong nNgramIndex)
        {
            // File-side counterpart of RegistFolderCharIndexListFunction.
            // RegistNgramIndexMftRecordNoListFunction fills it with each 16-bit field of a
            // file-name N-gram code, and the same zero-skip and set rules apply.
            try
            {
                //----------------
                // ファイル情報の特定文字による検索テーブルを登録する
                if (mftDataValue[byteDriveID].dicFileCharIndexList == null)
                {
                    mftDataValue[byteDriveID].dicFileCharIndexList = new System.Collections.Generic.Dictionary<ushort, System.Collections.Generic.HashSet<ulong>>();
                }

                if (nCharCode != 0)
                {
                    if (!mftDataValue[byteDriveID].dicFileCharIndexList.ContainsKey(nCharCode))
                    {
                        mftDataValue[byteDriveID].dicFileCharIndexList.Add(nCharCode, new System.Collections.Generic.HashSet<ulong>());
                    }
                    mftDataValue[byteDriveID].dicFileCharIndexList[nCharCode].Add(nNgramIndex);
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // フォルダ情報リストに取得した親フォルダパスのMFTレコード番号リストを更新する
        private bool InitFolderInfoPathListFunction(byte byteDriveID)
        {
            // Resolves the parent path of every registered folder. SetParentFolderPathFunction
            // only assigns fields of the stored folder objects and never adds or removes keys, so
            // enumerating Keys while it runs is allowed. The pass stops at the first failing
            // folder, and later folders keep whatever path they already had.
            try
            {
                //----------------
                // データベース取得可能かチェックする
                if ((mftDataValue == null) ||
                    (!mftDataValue.ContainsKey(byteDriveID)) ||
                    (mftDataValue[byteDriveID].dicFolderInfo == null)
                    )
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "フォルダ情報リスト 親フォルダパス全更新 ドライブデータ未登録 : " + byteDriveID.ToString());
                    return false;
                }

                //----------------
                // キーを全て取得し、親フォルダパスを更新する
                foreach (int nMftRecordNo in mftDataValue[byteDriveID].dicFolderInfo.Keys)
                {
                    if (!SetParentFolderPathFunction(byteDriveID, nMftRecordNo))
                    {
                        common.clsLogger.WriteLog(common.LogLevel.ERROR, "フォルダ情報リスト 親フォルダパス全更新エラー : " + nMftRecordNo.ToString());
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // フォルダ情報リストから指定したフォルダの親フォルダパスのMFTレコード番号リストを更新する
        private bool SetParentFolderPathFunction(byte byteDriveID, int nMftRecordNo)
        {
            try
            {
                //----------------
                // データベース取得可能かチェックする
                if ((mftDataValue == null) ||
                    (!mftDataValue.ContainsKey(byteDriveID)) ||
                    (mftDataValue[byteDriveID].dicFolderInfo == null)
                    )
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "フォルダ情報リスト 親フォルダパス更新 ドライブデータ取得 : " + byteDriveID.ToString());
                    return false;
                }

                //----------------
                // ディクショナリに登録されていない場合は親フォルダなしと判定
                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nMftRecordNo))
                {
                    // 親取得対象フォルダは特殊なファイル（MFTレコード番号0～）も登録されてない場合があるので、Warnだけにしておく
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダ情報リスト 親フォルダパスMFTレコード番号リスト更新 フォルダ未登録 : " + nMftRecordNo.ToString());
                    // A folder that is absent from dicFolderInfo is treated as having no parent
                    // and counts as success; nothing is changed.
                    return true;
                }

                //----------------
                // 親フォルダをたどってMFTレコード番号を集める
                int nParentRecordNo = mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].nParentMftRecordNo;
                // The walk starts at the folder's direct parent and climbs one level per pass. It
                // stores ancestors nearest-first in listTemp, while the List provides the
                // membership test that catches cycles. At most 255 ancestors are collected; a
                // chain that long that never reaches the root ends the loop with nTempCount at 255
                // and is kept as a normal path.
                System.Collections.Generic.List<int> listParentFolderPathMftRecordNo = new System.Collections.Generic.List<int>();
                int[] listTemp = new int[255];
                int nTempCount = 0;
                for (int i = 0; i < listTemp.Length; i++)
                {
                    // Record 5 ends the walk as the root. The root itself is never stored in the
                    // path, so a folder directly under it gets an empty array.
                    if (nParentRecordNo == 5)
                    {
                        // 親情報が5（ルートフォルダ）ならそこで終了
                        break;
                    }

                    // A parent already seen in this walk means the chain loops, so nTempCount
                    // becomes -1 and the folder's path is cleared below. Example: a folder whose
                    // parent is 7, with 7 as its own parent, stores 7 once and then finds 7 again
                    // on the next pass.
                    if (listParentFolderPathMftRecordNo.Contains(nParentRecordNo))
                    {
                        // 途中で登録済みの親フォルダを検出したらループエラー
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "親フォルダの重複(ループ)発生 : " + nMftRecordNo.ToString() + "  ループした親フォルダ=" + nParentRecordNo.ToString());
                        nTempCount = -1;
                        break;
                    }

                    // 親フォルダのレコード番号をリストに登録する
                    listTemp[i] = nParentRecordNo;
                    // The ancestor is recorded before its entry is checked, but a missing entry
                    // sets nTempCount to -1. Any path that survives therefore holds only record
                    // numbers present in dicFolderInfo, which the second loop below relies on when
                    // it indexes them.
                    listParentFolderPathMftRecordNo.Add(nParentRecordNo);

                    // ディクショナリ上に指定のフォルダがなければエラー終了
                    if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(listTemp[i]))
                    {
                        common.clsLogger.WriteLog(common.LogLevel.WARNING, "次の上位フォルダ未登録 : " + nMftRecordNo.ToString() + "  上位フォルダ=" + listTemp[i].ToString());
                        nTempCount = -1;
                        break;
                    }

                    // 親フォルダの上位レコード番号に更新する
                    nParentRecordNo = mftDataValue[byteDriveID].dicFolderInfo[listTemp[i]].nParentMftRecordNo;
                    // nTempCount grows only after the ancestor's own entry is found, so it equals
                    // the number of usable listTemp slots.
                    nTempCount++;
                }
                listParentFolderPathMftRecordNo = null;

                // On success, listTemp is reversed into a root-first array; on -1, the path is set
                // to null, marking a folder with no chain to the root. Example: folder 100 with
                // parents 50 → 20 → 5 collects listTemp = [50, 20] with nTempCount = 2 and stores
                // [20, 50].
                if (nTempCount >= 0)
                {
                    // ルート側から順に並べた親フォルダパスのリストを登録する
                    mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].listParentFolderPathMftRecordNo = new int[nTempCount];
                    for (int i = 0; i < nTempCount; i++)
                    {
                        mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].listParentFolderPathMftRecordNo[nTempCount - i - 1] = listTemp[i];
                    }

                    // 親フォルダパスが登録されてない親フォルダがあれば同じパスを登録する
                    for (int i = nTempCount - 1; i > 0; i--)
                    {
                        // Each ancestor at index i that has no path yet receives the first i
                        // entries as its own path. In the example, i = 1 gives folder 50 the path
                        // [20]. Index 0 is never visited, so the topmost ancestor is left for its
                        // own call, and existing paths are never overwritten here.
                        nParentRecordNo = mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].listParentFolderPathMftRecordNo[i];
                        if (mftDataValue[byteDriveID].dicFolderInfo[nParentRecordNo].listParentFolderPathMftRecordNo == null)
                        {
                            mftDataValue[byteDriveID].dicFolderInfo[nParentRecordNo].listParentFolderPathMftRecordNo = new int[i];
                            System.Array.Copy(mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].listParentFolderPathMftRecordNo, mftDataValue[byteDriveID].dicFolderInfo[nParentRecordNo].listParentFolderPathMftRecordNo, i);
                        }
                    }
                }
                else
                {
                    // 調査した結果接続する親フォルダがない場合はnullにして終了する
                    mftDataValue[byteDriveID].dicFolderInfo[nMftRecordNo].listParentFolderPathMftRecordNo = null;
                }
                listTemp = null;

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // フォルダ情報リストのMFTレコードのファイル属性・作成日時・更新日時を保存する
        private bool UpdateFolderInfoFunction(byte byteDriveID, int nFolderMftRecordNo, ushort nFileAttribute, uint nCreateTime, uint nUpdateTime, int nParentMftRecordNo = -1, string sFolderName = "", byte[] byteFuzzyFileName = null, int nFuzzyFileNameOffset = 0, int nFuzzyFileNameBytes = 0)
        {
            // The attribute and both times are always overwritten. The optional arguments use
            // sentinels: -1 keeps the parent link, a null or empty name keeps the name, and a null
            // fuzzy-name buffer keeps that buffer. Changing the parent here does not recompute
            // listParentFolderPathMftRecordNo; only SetParentFolderPathFunction does that.
            try
            {
                //----------------
                // データベース取得可能かチェックする
                if ((mftDataValue == null) ||
                    (!mftDataValue.ContainsKey(byteDriveID)) ||
                    (mftDataValue[byteDriveID].dicFolderInfo == null)
                    )
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "フォルダ情報属性更新 ドライブデータ取得 : " + common.clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }

                // An unknown folder record is reported as failure rather than being created.
                if (!mftDataValue[byteDriveID].dicFolderInfo.ContainsKey(nFolderMftRecordNo))
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "フォルダ情報属性更新 フォルダ情報未登録 : " + common.clsDriveID.GetDriveLetter(byteDriveID) + "  フォルダレコード番号=" + nFolderMftRecordNo.ToString());
                    return false;
                }

                mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nFileAttribute = nFileAttribute;
                mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nCreateTime = nCreateTime;
                mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nUpdateTime = nUpdateTime;
                if (nParentMftRecordNo != -1)
                {
                    mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].nParentMftRecordNo = nParentMftRecordNo;
                }

                if (!string.IsNullOrEmpty(sFolderName))
                {
                    mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].sFolderName = sFolderName;
                }
                if (byteFuzzyFileName != null)
                {
                    // A new array of nFuzzyFileNameBytes is always allocated, so a count of zero
                    // stores an empty buffer instead of keeping the old one; the bytes are copied
                    // from byteFuzzyFileName starting at nFuzzyFileNameOffset. A negative count
                    // throws, which is caught and returns false after the attribute, time, parent
                    // and name fields have already been written.
                    mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].byteFuzzyFileName = new byte[nFuzzyFileNameBytes];
                    if (nFuzzyFileNameBytes > 0)
                    {
                        System.Array.Copy(byteFuzzyFileName, nFuzzyFileNameOffset, mftDataValue[byteDriveID].dicFolderInfo[nFolderMftRecordNo].byteFuzzyFileName, 0, nFuzzyFileNameBytes);
                    }
                }

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // ファイル情報リストのMFTレコードのファイル属性・作成日時・更新日時を保存する
        private bool UpdateFileRecordDataFunction(byte byteDriveID, int nParentMftRecordNo, int nFileMftRecordNo, ushort nFileAttribute, uint nCreateTime, uint nUpdateTime)
        {
            // Records with several names live in dicMultiFileInfoList, keyed first by record
            // number and then by a namespace byte. All other records are stored in the database
            // file and updated through databaseFile.UpdateMftRecordData, whose result is returned
            // unchanged.
            try
            {
                //----------------
                // データベース取得可能かチェックする
                if ((mftDataValue == null) ||
                    (!mftDataValue.ContainsKey(byteDriveID))
                    )
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ファイル情報更新 ドライブデータ取得 : " + byteDriveID.ToString());
                    return false;
                }

                if (mftDataValue[byteDriveID].dicMultiFileInfoList != null && mftDataValue[byteDriveID].dicMultiFileInfoList.ContainsKey(nFileMftRecordNo))
                {
                    // Only the first name entry whose parent equals nParentMftRecordNo is updated,
                    // in the dictionary's enumeration order. If no entry matches, the record is
                    // not passed on to the database file and the method returns false.
                    foreach (byte nNameSpace in mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo].Keys)
                    {
                        if (mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][nNameSpace] != null && mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][nNameSpace].nParentMftRecordNo == nParentMftRecordNo)
                        {
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][nNameSpace].nFileAttribute = nFileAttribute;
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][nNameSpace].nCreateTime = nCreateTime;
                            mftDataValue[byteDriveID].dicMultiFileInfoList[nFileMftRecordNo][nNameSpace].nUpdateTime = nUpdateTime;
                            return true;
                        }
                    }
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ファイル情報更新 複数ファイル名情報リスト未登録エラー : " + common.clsDriveID.GetDriveLetter(byteDriveID) + "  親レコード番号=" + nParentMftRecordNo.ToString() + "  レコード番号=" + nFileMftRecordNo.ToString() + "  ファイル属性=0x" + nFileAttribute.ToString("X") + "  作成日時=" + nCreateTime.ToString() + "  更新日時=" + nUpdateTime.ToString());
                    return false;
                }

                // 複数ファイル名情報リストに登録されていなければNTFSファイルデータベースに登録してあるレコードを更新する
                return databaseFile.UpdateMftRecordData(byteDriveID, nFileMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime);

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

        }

        //-------------------------------------------------------------------------------------------------
        // STANDARDINFORMATIONのないMFTレコードのフォルダ情報を登録する
        private bool RegistNoStdAttributeFolderListFunction(byte byteDriveID, System.Collections.Generic.HashSet<int> hashJoinNoStdAttributeFolderList)
        {
            // Each call replaces the drive's set with a new one, discarding earlier contents, and
            // a null argument leaves an empty set. Copying the elements keeps later changes to the
            // caller's set out of the stored one.
            try
            {
                //----------------
                // データベース取得可能かチェックする
                if ((mftDataValue == null) ||
                    (!mftDataValue.ContainsKey(byteDriveID))
                    )
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "データベース STANDARDINFORMATION登録 ドライブデータ未登録 : " + byteDriveID.ToString());
                    return false;
                }

                mftDataValue[byteDriveID].hashNoStdAttributeFolderList = new System.Collections.Generic.HashSet<int>();
                if (hashJoinNoStdAttributeFolderList != null)
                {
                    foreach (int nFolder in hashJoinNoStdAttributeFolderList)
                    {
                        mftDataValue[byteDriveID].hashNoStdAttributeFolderList.Add(nFolder);
                    }
                }

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        //-------------------------------------------------------------------------------------------------
        // STANDARDINFORMATIONのないMFTレコードのファイル情報を登録する
        private bool RegistNoStdAttributeFileListFunction(byte byteDriveID, System.Collections.Generic.Dictionary<long, string> dicJoinNoStdAttributeFileList)
        {
            // Uses the same replace-and-copy behavior as the folder version, but keeps only the
            // long keys of the dictionary and drops the string values.
            try
            {
                //----------------
                // データベース取得可能かチェックする
                if ((mftDataValue == null) ||
                    (!mftDataValue.ContainsKey(byteDriveID))
                    )
                {
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "データベース STANDARDINFORMATION登録 ドライブデータ未登録 : " + byteDriveID.ToString());
                    return false;
                }

                mftDataValue[byteDriveID].hashNoStdAttributeFileList = new System.Collections.Generic.HashSet<long>();
                if (dicJoinNoStdAttributeFileList != null)
                {
                    foreach (long nFile in dicJoinNoStdAttributeFileList.Keys)
                    {
                        mftDataValue[byteDriveID].hashNoStdAttributeFileList.Add(nFile);
                    }
                }

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }

            return true;

        }

        #endregion

        #region フォルダ検索系

        //-------------------------------------------------------------------------------------------------
        // フォルダMFTレコード番号リストを抽出する
        private bool ExtractFolderMftRecordNoListFunction(byte byteDriveID, byte[] byteSearchWord, int nSearchWordBytes, ref System.Collections.Generic.SortedSet<int> sortedSetFolderMftRecordNo)
        {
            // Fills sortedSetFolderMftRecordNo with the record numbers of folders whose names
            // match a search word given as 2-byte character codes, low byte first. A return of
            // true with a null set means no match, while false means bad arguments or an
            // exception. Lengths 1, 3 and 5 match no branch and return true with the set left as
            // the caller passed it.
            try
            {
                //----------------
                // 引数チェックする
                if ((byteSearchWord == null) || (nSearchWordBytes <= 0) || (byteSearchWord.Length < nSearchWordBytes))
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "フォルダMFTレコード番号抽出 引数チェックエラー（検索語句） : " + byteDriveID.ToString());
                    return false;
                }

                if ((mftDataValue == null) || (!mftDataValue.ContainsKey(byteDriveID)))
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "フォルダMFTレコード番号抽出 引数チェックエラー（ドライブレター） : " + byteDriveID.ToString());
                    return false;
                }

                if (mftDataValue[byteDriveID].dicFolderNameNgramIndex == null)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "フォルダMFTレコード番号抽出 引数チェックエラー（フォルダN-gramインデックス） : " + byteDriveID.ToString());
                    return false;
                }

                //----------------
                // 文字列長=0は全データ返却
                if (nSearchWordBytes == 0)
                {
                    // 取得可能なフォルダ情報を検索対象とする
                    foreach (int nFolderMftRecordNo in mftDataValue[byteDriveID].dicFolderInfo.Keys)
                    {
                        sortedSetFolderMftRecordNo.Add(nFolderMftRecordNo);
                    }
                    return true;
                }

                //----------------
                // 文字列長=2ならフォルダ情報の特定文字による検索テーブルから取得する
                if (nSearchWordBytes == 2)
                {
                    // Example: the bytes 41 00 give character code 0x0041. The result is the union
                    // of the record sets of every N-gram code listed for that character, skipping
                    // codes that are absent from dicFolderNameNgramIndex.
                    ushort nCharCode = (ushort)(byteSearchWord[0] | (byteSearchWord[1] << 8));
                    if (!mftDataValue[byteDriveID].dicFolderCharIndexList.ContainsKey(nCharCode))
                    {
                        common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号抽出 : N-gramインデックスキー未登録");
                        sortedSetFolderMftRecordNo = null;
                        return true;
                    }
                    // This branch and the four-byte branch replace the caller's set with a new
                    // one, unlike the longer-word branch, which may narrow the set that was passed
                    // in.
                    sortedSetFolderMftRecordNo = new System.Collections.Generic.SortedSet<int>();
                    foreach (ulong nNgramIndexCode in mftDataValue[byteDriveID].dicFolderCharIndexList[nCharCode])
                    {
                        if (mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nNgramIndexCode))
                        {
                            common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号結合（和集合） : 0x" + nNgramIndexCode.ToString("X") + "  " + mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndexCode].Count.ToString() + "件");
                            sortedSetFolderMftRecordNo.UnionWith(mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndexCode]);
                        }
                    }
                    return true;
                }

                //----------------
                // 文字列長=4はN-gramインデックスから取得する
                if (nSearchWordBytes == 4)
                {
                    // Two characters are packed into the low 32 bits with the first character
                    // lowest, so the bytes 41 00 42 00 give 0x00420041. The matching set is copied
                    // into a new SortedSet, so later changes to the result cannot alter the index.
                    ulong nNgramIndexCode = byteSearchWord[0];
                    nNgramIndexCode += (ulong)byteSearchWord[1] << 8;
                    nNgramIndexCode += (ulong)byteSearchWord[2] << 16;
                    nNgramIndexCode += (ulong)byteSearchWord[3] << 24;
                    if (!mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nNgramIndexCode))
                    {
                        common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号抽出 : N-gramインデックスキー未登録");
                        sortedSetFolderMftRecordNo = null;
                        return true;
                    }
                    sortedSetFolderMftRecordNo = new System.Collections.Generic.SortedSet<int>(mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndexCode]);
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号取得 : 0x" + nNgramIndexCode.ToString("X") + "  " + sortedSetFolderMftRecordNo.Count.ToString() + "件");
                    return true;
                }

                //----------------
                // 文字列長が6以上ならN-gramインデックスのリストを結合する
                if (nSearchWordBytes >= 6)
                {
                    // A two-character window slides one character (2 bytes) at a time, and the
                    // sets are intersected. Example: the six bytes 41 00 42 00 43 00 give keys
                    // 0x00420041 and then 0x00430042, and only folders present in both sets
                    // remain. A match needs every window's N-gram to be present, not their
                    // adjacency in the name.
                    ulong nNgramIndexCode = 0;
                    for (int i = 0; i < nSearchWordBytes - 2; i += 2)
                    {
                        //----------------
                        // N-gramインデックスのリストを取得する
                        nNgramIndexCode = byteSearchWord[i];
                        nNgramIndexCode += (ulong)byteSearchWord[i + 1] << 8;
                        nNgramIndexCode += (ulong)byteSearchWord[i + 2] << 16;
                        nNgramIndexCode += (ulong)byteSearchWord[i + 3] << 24;
                        if (!mftDataValue[byteDriveID].dicFolderNameNgramIndex.ContainsKey(nNgramIndexCode))
                        {
                            // If any window has no entry, no folder can contain the whole word, so
                            // the result becomes null and the loop stops; the method still returns
                            // true.
                            common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号結合 : フォルダ名N-gramインデックス=0x" + nNgramIndexCode.ToString("X") + "  該当レコードなし");
                            sortedSetFolderMftRecordNo = null;
                            break;
                        }
                        common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号結合 : フォルダ名N-gramインデックス=0x" + nNgramIndexCode.ToString("X") + "  " + mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndexCode].Count.ToString() + "件");

                        //----------------
                        // 前回の結果と比較（結合）して絞り込む
                        if (sortedSetFolderMftRecordNo == null)
                        {
                            // When the set is null on entry, the first window seeds a fresh copy.
                            // A non-null set passed in is instead narrowed in place from the first
                            // window on, so its prior contents act as an extra filter.
                            sortedSetFolderMftRecordNo = new System.Collections.Generic.SortedSet<int>(mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndexCode]);
                        }
                        else
                        {
                            sortedSetFolderMftRecordNo.IntersectWith(mftDataValue[byteDriveID].dicFolderNameNgramIndex[nNgramIndexCode]);
                            // An empty intersection is turned into null, keeping null as the
                            // single "no match" signal for callers.
                            if (sortedSetFolderMftRecordNo.Count <= 0)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.WARNING, "フォルダMFTレコード番号結合後 該当レコードなし");
                                sortedSetFolderMftRecordNo = null;
                                break;
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.CRITICAL, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                // On an exception the output is set to null as well as returning false, so callers
                // never receive a partly built set.
                sortedSetFolderMftRecordNo = null;
                return false;
            }

            return true;

        }

        #endregion

    }

}
