/*
 * Keeps the server's runtime state: the settings loaded from an XML file in the user's
 * application-data folder, a fuzzy-match dictionary kept as rows of strings, and a table of drive
 * statuses sorted by a one-byte drive ID. The constructor must run first: it loads or creates both
 * files, then enumerates the system drives and classifies each one. A drive normally moves from
 * INIT to LOAD (GetMftLoadDrive), then INDEX (SetCreateIndex), then READY
 * (SetComplateMftLoadDrive); ERROR and IGNORE_DRIVE sit outside that path, 0xFF is returned to
 * mean "no drive" and 0xFE means "every drive loading or indexing". Several timestamps throttle
 * the work: update checks stop while loading and for 10 minutes after an update, and each READY
 * drive's check interval doubles up to 64 when nothing changed. Most public methods forward to a
 * private *Function method, which logs any exception with a stack trace and returns a failure
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using common;

namespace TalsaRia
{
    /// <summary>
    /// A single object that owns both the persisted settings and the in-memory drive table; most
    /// getters and setters read or write fields of the settings object directly, and nothing
    /// reaches disk until SaveData is called.
    /// </summary>
    public class clsMainData
    {
        /// <summary>
        /// Set to now when InitAllNtfsDriveStatus resets the drives and on every SetMftLoading
        /// progress report. IsDriveStatusFormUpdate compares it with the form's last-control and
        /// hide times, and CheckDriveAddDelete compares it with dtChangeSearchFolderUpdateTime.
        /// </summary>
        private DateTime dtLastGetMft;         //最終MFT取得日時（検索対象ドライブの情報を取得した日時に設定する。）
        /// <summary>
        /// Zero ticks means no update is recorded. SetLastMftUpdate stamps it, and
        /// IsLastMftUpdateFunction blocks update checks for 10 minutes after that stamp, then
        /// clears it back to zero.
        /// </summary>
        private DateTime dtLastMftUpdate;      //最終MFT更新日時

        /// <summary>
        /// One-way flag: SetTalsaRiaExit sets it to true and nothing in this class ever sets it
        /// back to false.
        /// </summary>
        private bool bTalsaRiaExit;   //talsaRia終了フラグ   true=talsaRia終了 ※「終了」コマンドを受信した場合true設定
        /// <summary>
        /// Only stamped by SetUpdateSettingDate and returned by GetUpdateSettingDate; no logic in
        /// this class reads it.
        /// </summary>
        private DateTime dtLastUpdateSetting;  //設定変更日時

        private const int MFT_UPDATE_CHECK_INTERVAL_INIT = 1;   //MFT更新チェックカウンタ初期値
        /// <summary>
        /// Upper bound for the doubling in SetMftUpdateCheckResultFunction. When no change is found
        /// the interval goes 1, 2, 4, 8, 16, 32, 64 and then stays at 64.
        /// </summary>
        private const int MFT_UPDATE_CHECK_INTERVAL_MAX = 64;   //MFT更新チェックカウンタ最大値

        /// <summary>
        /// Stamped by UpdateDriveStatusFormLastControlDate. When it is newer than dtLastGetMft, the
        /// 5-second auto-hide timer in IsDriveStatusFormUpdateFunction counts from this time
        /// instead of from the last MFT read.
        /// </summary>
        private DateTime dtDriveStatusFormLastControl;  //ドライブ情報操作日時
        /// <summary>
        /// Stamped only when the form's shown flag is set to false. An MFT read later than this
        /// time makes IsDriveStatusFormUpdate report that the hidden form should reappear.
        /// </summary>
        private DateTime dtDriveStatusFormHide;     //ドライブ情報非表示日時
        /// <summary>
        /// Used as the display window in both branches of IsDriveStatusFormUpdateFunction: after
        /// the last MFT read, or after the last user action while the form is shown.
        /// </summary>
        private const int DRIVE_STATUS_FORM_HIDE_INTERVAL = 5; //ドライブ情報表示時間（秒）

        private const int RUN_SEARCH_CANCEL_INTERVAL_MAX = 10; //検索実行判定時間（分）

        /// <summary>
        /// SortedDictionary, so every loop over Keys runs in ascending drive-ID order. That is why
        /// GetMftLoadDrive hands out the lowest-ID INIT drive first and why ties in update-check
        /// selection go to the lower ID. It is created inside the constructor's try block, so it
        /// stays null if an earlier step throws; that is why most methods test for null.
        /// </summary>
        private SortedDictionary<byte, clsDriveStatusValue> dicDriveStatus; //ドライブ別管理リスト

        //　その他
        bool bLoadingDrive;     //MFTデータ取得中フラグ

        /// <summary>
        /// Chooses which branch of IsDriveStatusFormUpdateFunction applies: the auto-hide timers
        /// while the form is shown, the reopen checks while it is hidden.
        /// </summary>
        bool bDriveStatusFormShow;      //ドライブ情報表示中フラグ

        /// <summary>
        /// While true and the form is shown, IsDriveStatusFormUpdate always returns true, so the
        /// panel never auto-hides while the user has it expanded.
        /// </summary>
        bool bDriveStatusFormUserOpen;  //ドライブ情報パネル展開中フラグ

        /// <summary>
        /// Bumped when an active drive appears or disappears, when a drive switches between
        /// IGNORE_DRIVE and INIT, and by RefreshAllDrive. IsNtfsDriveAddRemove compares it with the
        /// caller's load start time, so a load that began earlier can be seen as out of date.
        /// </summary>
        private DateTime dtLastNtfsDriveAddRemove;      //最終NTFSドライブ追加／削除日時

        /// <summary>
        /// Bumped by SetSearchDriveList and SetNoSearchDriveList when the content changes, and
        /// always by SetIgnoreFolderList and ReCreateDatabase. CheckDriveAddDelete re-evaluates
        /// every drive while this is newer than dtLastGetMft, then sets it equal to dtLastGetMft so
        /// the same change is processed only once.
        /// </summary>
        private DateTime dtChangeSearchFolderUpdateTime;    //最終検索対象フォルダ更新日時

        /// <summary>
        /// Always ends with a directory separator, because SaveDataFunction builds the settings
        /// path by appending the file name directly.
        /// </summary>
        private string sSettingFileFolder;  //設定ファイル保存フォルダパス

        /// <summary>
        /// Starts as a default instance and is replaced by the object loaded in the constructor. If
        /// loading throws, the default instance stays in use.
        /// </summary>
        private clsServerSetting setting;   //設定値

        /// <summary>
        /// Replaced as a whole object, never edited in place here. GetCollateRuleList hands out
        /// this same list reference.
        /// </summary>
        private List<List<string>> listFuzzyDictionarySetting;    //あいまい検索辞書

        /// <summary>
        /// Built from the settings type in the constructor and reused by SaveDataFunction for the
        /// settings file.
        /// </summary>
        private clsXmlFile xmlSettingFileSave;  //設定情報ファイル保存用クラス

        /// <summary>
        /// Created in the constructor only when the default dictionary has to be written, and
        /// created again on every SaveDataFunction call from the list's current type.
        /// </summary>
        private clsXmlFile xmlFuzzyDictionarySettingFileSave; //あいまい検索辞書ファイル保存用クラス

        /// <summary>
        /// Zero ticks means no search is running. IsRunSearch stays true for 10 minutes after
        /// SetRunSearch, unless ComplateSearch clears it first.
        /// </summary>
        private DateTime dtRunSearchTime;   //検索実行日時

        /// <summary>
        /// サーバ管理クラス初期化処理
        /// </summary>
        public clsMainData()
        {
            //変数初期化処理(初期値をセット)
            dtLastGetMft = new DateTime(0);
            // Every timestamp starts at tick 0. Later checks treat that value as "never":
            // IsLastMftUpdate passes when ticks are 0, and any real time compares as later than
            // it.
            dtLastMftUpdate = new DateTime(0);

            dtLastUpdateSetting = new DateTime(0);

            dtDriveStatusFormLastControl = new DateTime(0);
            dtDriveStatusFormHide = new DateTime(0);

            dtLastNtfsDriveAddRemove = new DateTime(0);
            dtChangeSearchFolderUpdateTime = new DateTime(0);

            dtRunSearchTime = new DateTime(0);

            sSettingFileFolder = "";
            // The setting and dictionary defaults are assigned before the try block, so both are
            // non-null even if reading either file throws.
            setting = new clsServerSetting();

            listFuzzyDictionarySetting = new List<List<string>>();

            // Any exception in the steps below is logged and swallowed, so construction always
            // completes. Whatever was not reached keeps its default; the drive table may stay
            // null.
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "メインデータ作成");

                // The folder is two fixed subfolder names under the roaming application-data
                // folder, ending with a separator. The folder is created when it does not exist.
                sSettingFileFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar + "Bluefern Works" + System.IO.Path.DirectorySeparatorChar + "kodama Search" + System.IO.Path.DirectorySeparatorChar;
                if (!System.IO.Directory.Exists(sSettingFileFolder))
                {
                    System.IO.Directory.CreateDirectory(sSettingFileFolder);
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "メインデータ作成 : 設定データファイル保存フォルダ=" + sSettingFileFolder);

                // The serializer is built from the type of the default setting object, before that
                // object is replaced by the loaded one.
                xmlSettingFileSave = new clsXmlFile(setting.GetType());

                //設定情報ファイルの読込
                if (System.IO.Directory.Exists(sSettingFileFolder))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "メインデータ作成 : 設定情報ファイル=" + sSettingFileFolder + "ServerSetting.xml");

                    //設定情報の読込
                    setting = clsServerSettingLoad.LoadFile(clsPrepareFolderPath.GetFolderAndFilePath(sSettingFileFolder, "ServerSetting.xml"));

                    clsLogger.WriteLog(LogLevel.DEBUG, "メインデータ作成 : 設定情報 Ver." + setting.nVersionNumber.ToString("0.00"));

                    //バージョン情報更新
                    if (setting.nVersionNumber <= 0.01)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "設定情報 Ver." + setting.nVersionNumber.ToString("0.00") + "更新 : 処理パフォーマンスレベル LOW→HIGH");
                        setting.ProcPerformanceLevel = PROC_PERFORMANCE_TYPE.HIGH;

                        clsLogger.WriteLog(LogLevel.LOG, "設定情報 Ver." + setting.nVersionNumber.ToString("0.00") + "更新 : 共有メモリ件数 " + 10.ToString() + "件");
                        setting.nSharedMemoryCount = 10;
                    }
                    //アセンブリバージョン取得
                    double dVersion = Assembly.GetExecutingAssembly().GetName().Version.Major + Assembly.GetExecutingAssembly().GetName().Version.Minor / 10.0d + Assembly.GetExecutingAssembly().GetName().Version.Build / 100.0d;
                    //バージョン情報設定値とアセンブリバージョン値が同じでない場合、設定情報のバージョンを更新
                    if (dVersion != setting.nVersionNumber)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "設定情報バージョン更新 Ver." + setting.nVersionNumber.ToString("0.00") + " → Ver." + dVersion.ToString("0.00"));
                        setting.nVersionNumber = dVersion;
                    }

                    //あいまい検索辞書の読込
                    var fileName = clsPrepareFolderPath.GetFolderAndFilePath(sSettingFileFolder, "MatchRuleDictionary.xml");
                    // Stays false when the file is missing, when Load returns false, or when Load
                    // or the cast throws. In each of these cases the default rules are installed
                    // below.
                    var loadResult = false;
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            object loadData = null;
                            if (clsXmlFile.Load(fileName, listFuzzyDictionarySetting.GetType(), out loadData))
                            {
                                listFuzzyDictionarySetting = (List<List<string>>)loadData;
                                loadResult = true;
                                clsLogger.WriteLog(LogLevel.DEBUG, "検索辞書ファイル読込 : " + listFuzzyDictionarySetting.Count.ToString() + "件");

                                // A file that loads with zero rows still counts as loaded, so an
                                // empty saved dictionary is kept and is not replaced by the
                                // defaults.
                                if (listFuzzyDictionarySetting.Count <= 0)
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "検索辞書ファイル読込 : 0件");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "検索辞書ファイル読込エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString());
                        }
                    }
                    // The default rules from clsCollateRuleSetting are written to disk at once, so
                    // the next start loads the file. A failed write is only logged, and the
                    // defaults stay in memory.
                    if (!loadResult)
                    {
                        //標準辞書をセット
                        listFuzzyDictionarySetting = clsCollateRuleSetting.GetInitCollateRuleSetting();
                        xmlFuzzyDictionarySettingFileSave = new clsXmlFile(listFuzzyDictionarySetting.GetType());

                        if (!xmlFuzzyDictionarySettingFileSave.Save(fileName, listFuzzyDictionarySetting))
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "検索辞書ファイル保存エラー : " + sSettingFileFolder + "MatchRuleDictionary.xml");
                        }
                    }
                }

                //全ドライブ情報をDictionary(dicDriveStatus)にセットする

                dicDriveStatus = new SortedDictionary<byte, clsDriveStatusValue>();

                //選択ドライブ一覧の更新
                var drv = DriveInfo.GetDrives();
                // Each drive the system reports goes through AddDriveStatus, which classifies it
                // with CheckDriveStatusFunction against the settings loaded above.
                foreach (DriveInfo drive in drv)
                {
                    AddDriveStatus(drive, ref dicDriveStatus);
                }
                foreach (byte key in dicDriveStatus.Keys)
                {
                    // Logs each drive whose letter is non-empty and whose status is IGNORE_DRIVE;
                    // Substring(0, 1) keeps just the drive letter.
                    if (!string.IsNullOrEmpty(clsDriveID.GetDriveLetter(key)) && dicDriveStatus[key].driveStatus != DRIVE_STATUS.INIT
                        && dicDriveStatus[key].driveStatus == DRIVE_STATUS.IGNORE_DRIVE)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, clsDriveID.GetDriveLetter(key).Substring(0, 1) + "ドライブ 検索対象外");
                    }
                }
            }
            catch (Exception ex)
            {
                // The StackTrace is taken where the exception is caught and is added to the
                // exception's own text; this same pattern is used in every catch block in this
                // class.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 全NTFSドライブのステータスを初期状態に戻す
        /// </summary>
        public bool InitAllNtfsDriveStatus()
        {
            return InitAllNtfsDriveStatusFunction();
        }

        /// <summary>
        /// 検索対象ドライブ一覧を再スキャンする
        /// </summary>
        /// <returns></returns>
        public bool RefreshSearchDriveList()
        {
            return RefreshSearchDriveListFunction();
        }

        /// <summary>
        /// MFTデータ取得対象ドライブを取得する
        /// </summary>
        /// <returns></returns>
        public byte GetMftLoadDrive()
        {
            // Not a plain query: the drive it returns is switched to LOAD at once, so each INIT
            // drive is handed out only once.
            return GetMftLoadDriveFunction();
        }

        /// <summary>
        /// MFT取得処理開始時点からドライブ追加・削除があったかどうか
        /// </summary>
        /// <param name="dtBeforeMftDataLoad"></param>
        /// <returns></returns>
        public bool IsNtfsDriveAddRemove(DateTime dtBeforeMftDataLoad)
        {
            return IsNtfsDriveAddRemoveFunction(dtBeforeMftDataLoad);
        }

        /// <summary>
        /// MFT更新チェック対象ドライブを取得する
        /// </summary>
        /// <returns></returns>
        public byte GetMftUpdateCheckDrive()
        {
            // Not a plain query: each call counts down every READY drive's counter and may reset
            // the counter of the drive it chooses.
            return GetMftUpdateCheckDriveFunction();
        }

        /// <summary>
        /// ドライブ情報フォームの最終操作日時を更新する
        /// </summary>
        public void UpdateDriveStatusFormLastControlDate()
        {
            // The time stamped here lets a user action restart the 5-second auto-hide window in
            // IsDriveStatusFormUpdateFunction.
            dtDriveStatusFormLastControl = DateTime.Now;
        }

        /// <summary>
        /// ドライブ情報表示状態を設定する
        /// </summary>
        public bool SetDriveStatusFormShow(bool bDriveStatusFormShow)
        {
            return SetDriveStatusFormShowFunction(bDriveStatusFormShow);
        }

        /// <summary>
        /// 最終MFT更新（前回のMFT更新から10分以内）をチェックする
        /// </summary>
        /// <returns></returns>
        public bool IsLastMftUpdate()
        {
            // Despite the name, it also clears dtLastMftUpdate once 10 minutes have passed, so
            // calling it changes state.
            return IsLastMftUpdateFunction();
        }

        /// <summary>
        /// 最終MFT更新日時をセットする
        /// </summary>
        /// <returns></returns>
        public bool SetLastMftUpdate()
        {
            return SetLastMftUpdateFunction();
        }

        /// <summary>
        /// 最終MFT更新日時をリセットする
        /// </summary>
        public bool ResetLastMftUpdate()
        {
            return ResetLastMftUpdateFunction();
        }

        /// <summary>
        /// Puts every drive that is not IGNORE_DRIVE back to INIT, including READY, LOAD, INDEX and
        /// ERROR drives, so GetMftLoadDrive hands them out again. A null table counts as success
        /// with nothing to do.
        /// </summary>
        private bool InitAllNtfsDriveStatusFunction()
        {
            try
            {
                if (dicDriveStatus == null)
                {
                    return true;
                }

                // Only a property of the stored entry object is changed, not the dictionary's set
                // of keys, so looping over Keys stays valid.
                foreach (byte key in dicDriveStatus.Keys)
                {
                    if (dicDriveStatus[key].driveStatus != DRIVE_STATUS.IGNORE_DRIVE)
                    {
                        dicDriveStatus[key].driveStatus = DRIVE_STATUS.INIT;
                    }
                }
                // Stamping dtLastGetMft opens the 5-second display window for the drive form, and
                // it also moves the reference time that CheckDriveAddDelete uses for folder-list
                // changes.
                dtLastGetMft = DateTime.Now;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs in two passes. The first adds any NTFS drive that is in neither settings list to
        /// the search list or the no-search list, depending on the new-drive permission. The second
        /// re-classifies every known drive from scratch.
        /// </summary>
        private bool RefreshSearchDriveListFunction()
        {
            try
            {
                if (dicDriveStatus == null)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "検索対象ドライブ全更新 : ドライブ情報リスト 未初期化");
                    return true;
                }

                if (dicDriveStatus.Count <= 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "検索対象ドライブ全更新 : ドライブ情報リスト 未登録");
                    return true;
                }

                // Each entry in these lists is matched as the text "letter,volumeSerial", built
                // the same way inside the loop below.
                string[] sSearchDriveList = GetSearchDriveList();
                string[] sNoSearchDriveList = GetNoSearchDriveList();
                var sSearchDriveNewList = new SortedSet<string>();
                var sNoSearchDriveNewList = new SortedSet<string>();

                foreach (byte key in dicDriveStatus.Keys)
                {
                    var sDriveLetter = clsDriveID.GetDriveLetter(key);
                    var sDriveLetterSerial = clsDriveID.GetDriveLetter(key) + "," + clsDriveStatus.GetVolumeSerialNumber(sDriveLetter);
                    // A drive counts as new only when its letter-plus-serial text is in neither
                    // list and the drive is NTFS. Non-NTFS drives are never added to either list.
                    if (!sSearchDriveList.Contains(sDriveLetterSerial) && !sNoSearchDriveList.Contains(sDriveLetterSerial))
                    {
                        var drive = new DriveInfo(sDriveLetter);
                        var fileSystem = "";
                        if (clsDriveStatus.IsNtfsDrive(drive, ref fileSystem))
                        {
                            // Only ALLOW sends new drives to the search list; every other
                            // permission value sends them to the no-search list.
                            if (setting.newDrivePermissionType == NEW_DRIVE_PERMISSION_TYPE.ALLOW)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "検索対象ドライブ全更新 : 新規ドライブ " + sDriveLetter + " 検索対象リスト追加");
                                sSearchDriveNewList.Add(sDriveLetter);
                            }
                            else
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "検索対象ドライブ全更新 : 新規ドライブ " + sDriveLetter + " 検索対象外リスト追加");
                                sNoSearchDriveNewList.Add(sDriveLetter);
                            }
                        }
                    }
                }

                // The new and old entries are merged in a SortedSet, so the stored array comes out
                // sorted with duplicates removed. The settings are replaced only when at least one
                // new drive was found.
                if (sSearchDriveNewList.Count > 0)
                {
                    for (var i = 0; i < sSearchDriveList.Length; i++)
                    {
                        sSearchDriveNewList.Add(sSearchDriveList[i]);
                    }
                    // This writes the settings field directly rather than calling
                    // SetSearchDriveListFunction, so dtChangeSearchFolderUpdateTime is not bumped
                    // here.
                    setting.sSearchDriveList = sSearchDriveNewList.ToArray();
                }

                if (sNoSearchDriveNewList.Count > 0)
                {
                    for (var i = 0; i < sNoSearchDriveList.Length; i++)
                    {
                        sNoSearchDriveNewList.Add(sNoSearchDriveList[i]);
                    }
                    setting.sNoSearchDriveList = sNoSearchDriveNewList.ToArray();
                }


                // Every drive's status is overwritten by a fresh classification. An enabled drive
                // that was LOAD, INDEX, READY or ERROR comes back as INIT and is loaded again.
                foreach (byte key in dicDriveStatus.Keys)
                {
                    var dstValue = dicDriveStatus[key];
                    string sDrivePath = clsDriveID.GetDriveLetter(key).ToUpper().Trim();
                    var driveInfo = new DriveInfo(sDrivePath);
                    dstValue.driveStatus = CheckDriveStatusFunction(driveInfo);
                    var fileSystem = "";
                    // In this class bEnableDrive is assigned only here. InitDriveInfoPanelControl
                    // and CheckDriveAddDelete rely on it to show ignored NTFS drives, so it
                    // reflects the drive only after this method has run.
                    dstValue.bEnableDrive = clsDriveStatus.IsNtfsDrive(driveInfo, ref fileSystem);
                    if (dstValue.bEnableDrive)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "検索対象ドライブステータス : " + sDrivePath + "  ステータス=" + dstValue.driveStatus.ToString());
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "検索対象外ドライブステータス : " + sDrivePath + "  ステータス=" + dstValue.driveStatus.ToString());
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Changes the list, and stamps the change time, only when the new array differs in content
        /// or order, so setting an identical list triggers no re-evaluation. A null current or new
        /// array makes SequenceEqual throw; the exception is caught and logged and the setting
        /// stays as it was.
        /// </summary>
        private void SetSearchDriveListFunction(string[] sSearchDriveList)
        {
            try
            {
                // SequenceEqual compares element by element in order: the same drives in a
                // different order count as a change.
                if (!setting.sSearchDriveList.SequenceEqual(sSearchDriveList))
                {
                    setting.sSearchDriveList = sSearchDriveList;
                    dtChangeSearchFolderUpdateTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// Same rule as SetSearchDriveListFunction, applied to the no-search list: it replaces the
        /// list and bumps the change time only when the order or content differs.
        /// </summary>
        private void SetNoSearchDriveListFunction(string[] sNoSearchDriveList)
        {
            try
            {
                if (!setting.sNoSearchDriveList.SequenceEqual(sNoSearchDriveList))
                {
                    setting.sNoSearchDriveList = sNoSearchDriveList;
                    dtChangeSearchFolderUpdateTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// Hands out the lowest-ID drive still in INIT and moves it to LOAD in the same step.
        /// Repeated calls therefore walk through the INIT drives one by one, and 0xFF means there
        /// is none left, or the table is null, empty or failed.
        /// </summary>
        private byte GetMftLoadDriveFunction()
        {
            try
            {
                if (dicDriveStatus == null)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報リスト 未初期化");
                    return 0xFF;
                }

                if (dicDriveStatus.Count <= 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報リスト未登録");
                    return 0xFF;
                }

                // The byte casts compare the enum values as numbers; the result is the same as
                // comparing the enum values directly.
                foreach (byte key in dicDriveStatus.Keys)
                {
                    if ((byte)dicDriveStatus[key].driveStatus == (byte)DRIVE_STATUS.INIT)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "レコード情報取得開始 : " + key.ToString());
                        dicDriveStatus[key].driveStatus = DRIVE_STATUS.LOAD;
                        return key;
                    }
                }

                return 0xFF;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return 0xFF;
            }
        }

        /// <summary>
        /// MFT取得処理開始時点からドライブ追加・削除があったかどうか
        /// </summary>
        /// <param name="dtBeforeMftDataLoad"></param>
        /// <returns></returns>
        public bool IsNtfsDriveAddRemoveFunction(DateTime dtBeforeMftDataLoad)
        {
            // Later-than test only: with a load that started at 10:00:00 and a drive added at
            // 10:00:05 it returns true; identical times return false. Any exception also gives
            // false.
            try
            {
                if (dtLastNtfsDriveAddRemove.CompareTo(dtBeforeMftDataLoad) > 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除発生  最終NTFSドライブ追加／削除日時=" + dtLastNtfsDriveAddRemove.ToLongTimeString() + "  前回MFTデータ取得完了日時=" + dtBeforeMftDataLoad.ToLongTimeString());
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Chooses at most one drive to check for MFT changes. It returns 0xFF while loading or
        /// within 10 minutes of the last update. It returns the first INIT drive at once, without
        /// changing it. Otherwise it picks the READY drive whose countdown has run out, or any
        /// READY drive while the search window was recently active.
        /// </summary>
        private byte GetMftUpdateCheckDriveFunction()
        {
            try
            {
                if (dicDriveStatus == null)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報リスト 未初期化");
                    return 0xFF;
                }
                else if (dicDriveStatus.Count <= 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報リスト未登録");
                    return 0xFF;
                }

                // This call can also clear dtLastMftUpdate once the 10-minute window has passed,
                // so the check has a side effect.
                if (!IsLastMftUpdateFunction())
                {
                    clsLogger.WriteLog(LogLevel.LOG, "ドライブ更新反映中");
                    return 0xFF;
                }

                bool bActiveFormFlag = false;

                // If the search window was active within the last 5 minutes, every READY drive
                // qualifies no matter what its countdown is, so changes are picked up quickly
                // while the user is searching.
                var dt = frmSearchWindow.GetSearchWindowActiveTime();
                dt = dt.AddMinutes(5);
                if (dt.CompareTo(System.DateTime.Now) > 0)
                {
                    //検索ウィンドウが5分以内にアクティブだった場合は、チェック間隔を1にする
                    bActiveFormFlag = true;
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新チェックドライブ取得 : 検索ウィンドウアクティブ");
                }

                // Each READY drive's countdown goes down by one per call. Among the qualifying
                // drives the lowest count wins, and ties go to the lower ID because the test is
                // strictly less-than. Example: C at 1 drops to 0 and D at 3 drops to 2; with the
                // window inactive C is chosen and D keeps 2. Drives that qualify but are not
                // chosen keep dropping below zero, so they win on later calls.
                var nMinMftUpdateCheck = int.MaxValue;
                byte byteMftUpdateCheckDrive = 0xFF;
                foreach (byte key in dicDriveStatus.Keys)
                {
                    if ((byte)dicDriveStatus[key].driveStatus == (byte)DRIVE_STATUS.INIT)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "初期状態ドライブあり : " + dicDriveStatus[key].sDisplayName);
                        return key;
                    }
                    if (dicDriveStatus[key].driveStatus == DRIVE_STATUS.READY)
                    {
                        // Drives before an INIT drive in key order have already been counted down
                        // by the time that INIT drive is returned early.
                        dicDriveStatus[key].nCountMftUpdateCheck--;
                        if (dicDriveStatus[key].nCountMftUpdateCheck <= 0 || bActiveFormFlag)
                        {
                            //最小値を取る
                            if (dicDriveStatus[key].nCountMftUpdateCheck < nMinMftUpdateCheck)
                            {
                                byteMftUpdateCheckDrive = key;
                                nMinMftUpdateCheck = dicDriveStatus[key].nCountMftUpdateCheck;
                            }
                        }
                    }
                }

                if (byteMftUpdateCheckDrive != 0xFF)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新チェックドライブ取得 : チェック対象ドライブ=" + clsDriveID.GetDriveLetter(byteMftUpdateCheckDrive) + "  検索ウィンドウアクティブ化判定=" + bActiveFormFlag.ToString());
                    // Normally the chosen drive's countdown restarts at its current interval;
                    // SetMftUpdateCheckResult later sets both the interval and the countdown
                    // again.
                    if (!bActiveFormFlag)
                    {
                        dicDriveStatus[byteMftUpdateCheckDrive].nCountMftUpdateCheck = dicDriveStatus[byteMftUpdateCheckDrive].nMftUpdateCheckInterval;
                    }
                    else
                    {
                        // While the window is active, the interval and the countdown are both
                        // forced to 1. The back-off then starts again from 1 once the window goes
                        // idle.
                        dicDriveStatus[byteMftUpdateCheckDrive].nCountMftUpdateCheck = 1;
                        dicDriveStatus[byteMftUpdateCheckDrive].nMftUpdateCheckInterval = 1;
                    }
                    return byteMftUpdateCheckDrive;
                }

                return 0xFF;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());

                return 0xFF;
            }
        }

        /// <summary>
        /// Hiding stamps dtDriveStatusFormHide; showing changes no timestamp. The parameter hides
        /// the field of the same name, which is why the field is written through this.
        /// </summary>
        private bool SetDriveStatusFormShowFunction(bool bDriveStatusFormShow)
        {
            try
            {
                this.bDriveStatusFormShow = bDriveStatusFormShow;
                if (!this.bDriveStatusFormShow)
                {
                    dtDriveStatusFormHide = DateTime.Now;
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 前回のMFT更新から10分以内かどうか（更新可能かどうか）をチェックする
        /// </summary>
        /// <returns></returns>
        private bool IsLastMftUpdateFunction()
        {
            // Checks in order: a load in progress blocks the update, no recorded update allows it,
            // and otherwise it is allowed only once more than 10 minutes have passed. Example:
            // with the last update at 12:00, it returns false at 12:05; at 12:11 it returns true
            // and clears the stamp. At exactly 12:10 CompareTo returns 0, so the update is still
            // refused.
            try
            {
                // bLoadingDrive stays true from the first SetMftLoading or SetCreateIndex call
                // until SetSearchReady is called.
                if (bLoadingDrive)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "最終MFT更新日時判定 : MFT取得中のため更新不可");
                    return false;
                }

                if (dtLastMftUpdate.Ticks <= 0)
                {
                    return true;
                }

                //前回のMFT更新から10分以内かどうか（更新可能かどうか）をチェックする
                if (dtLastMftUpdate.AddMinutes(10).CompareTo(System.DateTime.Now) < 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "最終MFT更新日時判定 : 更新可能（最終MFT更新日時=" + dtLastMftUpdate.ToString("yyyy/MM/dd HH:mm:ss") + "から10分以上経過のため）");
                    //最終MFT更新日時を初期化
                    dtLastMftUpdate = new DateTime(0);
                    return true;
                }
                //不許可
                clsLogger.WriteLog(LogLevel.DEBUG, "最終MFT更新日時判定 : 更新不可（最終MFT更新日時から10分以内）");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Always stamps the current time, which restarts the 10-minute block. An earlier stamp is
        /// only logged before it is overwritten.
        /// </summary>
        private bool SetLastMftUpdateFunction()
        {
            try
            {
                if (dtLastMftUpdate.Ticks > 0)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "最終MFT更新日時判定 : 最終MFT更新日時（" + dtLastMftUpdate.ToString("yyyy/MM/dd HH:mm:ss") + "）が登録済みの状態で上書き");
                }
                dtLastMftUpdate = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Clears the stamp, so the next IsLastMftUpdate returns true at once unless a load is in
        /// progress.
        /// </summary>
        private bool ResetLastMftUpdateFunction()
        {
            try
            {
                dtLastMftUpdate = new DateTime(0);
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        #region "ドライブ別情報設定処理"

        /// <summary>
        /// ドライブ状態を初期値（MFTデータ取得前の状態）へ戻す
        /// </summary>
        /// <param name="byteDriveID"></param>
        private bool SetInitDriveFunction(byte byteDriveID)
        {
            // Unlike the other per-drive setters there is no null or key check here. An unknown ID
            // throws KeyNotFoundException from the indexer, which is caught and turned into false.
            // The retry count is cleared together with the status.
            try
            {
                dicDriveStatus[byteDriveID].driveStatus = DRIVE_STATUS.INIT;
                dicDriveStatus[byteDriveID].nMftUpdateRetryCount = 0;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// MFTデータ取得中ドライブの進捗率を更新する
        /// </summary>
        /// <param name="byteDriveID"></param>
        /// <param name="nProgress"></param>
        private bool SetMftLoadingFunction(byte byteDriveID, int nProgress)
        {
            // Records load progress, clamped to 0..100: 150 is stored as 100 and -5 as 0. The
            // drive's status is not changed here, because GetMftLoadDrive already set LOAD.
            try
            {
                if (dicDriveStatus==null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータ取得中 未登録ドライブ : " + byteDriveID.ToString());
                    return false;
                }

                if (nProgress < 0)
                {
                    dicDriveStatus[byteDriveID].nDriveLoadProgress = 0;
                }
                else if (nProgress > 100)
                {
                    dicDriveStatus[byteDriveID].nDriveLoadProgress = 100;
                }
                else
                {
                    dicDriveStatus[byteDriveID].nDriveLoadProgress = nProgress;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別進捗率更新 : " + dicDriveStatus[byteDriveID].sDrivePath + " " + dicDriveStatus[byteDriveID].nDriveLoadProgress.ToString() + "%");

                // Each progress report stamps dtLastGetMft, which keeps the drive form showing for
                // at least 5 seconds. It also sets bLoadingDrive, which blocks update checks until
                // SetSearchReady.
                dicDriveStatus[byteDriveID].dtLastReadDate = DateTime.Now;
                dtLastGetMft = DateTime.Now;
                bLoadingDrive = true;
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// インデックス作成中ドライブの進捗率を更新する
        /// </summary>
        /// <param name="byteDriveID"></param>
        /// <param name="nProgress"></param>
        private bool SetCreateIndexFunction(byte byteDriveID, int nProgress)
        {
            // For ID 0xFE the progress goes to every drive in LOAD or INDEX. Each such drive moves
            // to INDEX, and its progress only ever increases. For a single ID the value is stored
            // as given, clamped, so it can go down, and the drive is forced to INDEX whatever its
            // status was.
            try
            {
                if (byteDriveID == 0xFE)
                {
                    if (dicDriveStatus == null)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "インデックス作成中 ドライブステータス無効エラー");
                        return false;
                    }

                    int nSetProgress = nProgress;
                    if (nSetProgress < 0)
                    {
                        nSetProgress = 0;
                    }
                    else if (nSetProgress > 100)
                    {
                        nSetProgress = 100;
                    }

                    foreach (byte key in dicDriveStatus.Keys)
                    {
                        if (dicDriveStatus[key].driveStatus == DRIVE_STATUS.INDEX || dicDriveStatus[key].driveStatus == DRIVE_STATUS.LOAD)
                        {
                            dicDriveStatus[key].driveStatus = DRIVE_STATUS.INDEX;

                            // The progress only increases: a lower shared value never lowers a
                            // drive that is already further along, for example 40 leaves a drive
                            // at 60 unchanged.
                            if (dicDriveStatus[key].nCreateIndexProgress < nSetProgress)
                            {
                                dicDriveStatus[key].nCreateIndexProgress = nSetProgress;
                            }
                        }
                    }
                }
                else
                {
                    if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "インデックス作成中 未登録ドライブ : " + byteDriveID.ToString());
                        return false;
                    }

                    if (nProgress < 0)
                    {
                        dicDriveStatus[byteDriveID].nCreateIndexProgress = 0;
                    }
                    else if (nProgress > 100)
                    {
                        dicDriveStatus[byteDriveID].nCreateIndexProgress = 100;
                    }
                    else
                    {
                        dicDriveStatus[byteDriveID].nCreateIndexProgress = nProgress;
                    }

                    dicDriveStatus[byteDriveID].driveStatus = DRIVE_STATUS.INDEX;
                }

                // Reached only after the drive table was found valid. Like SetMftLoading it raises
                // the loading flag, but unlike it this method leaves dtLastGetMft unchanged.
                bLoadingDrive = true;
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 指定したドライブのMFTデータ取得処理を完了する
        /// </summary>
        /// <param name="byteDriveID"></param>
        private bool SetComplateMftLoadDriveFunction(byte byteDriveID)
        {
            // Marks only this drive as READY. The loading flag stays set until SetSearchReady is
            // called separately.
            try
            {
                if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータ取得完了 未登録ドライブ : " + byteDriveID.ToString());
                    return false;
                }

                dicDriveStatus[byteDriveID].driveStatus = DRIVE_STATUS.READY;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 検索対象全ドライブ検索(ロード)完了状態にする
        /// </summary>
        /// <returns></returns>
        private bool SetSearchReadyFunction()
        {
            // Clears the loading flag without changing any drive's status. Until this is called,
            // IsLastMftUpdate returns false and the drive form stays visible.
            try
            {
                bLoadingDrive = false;
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// 指定したドライブのMFTデータ取得処理でエラーが発生したことを知らせる
        /// </summary>
        /// <param name="byteDriveID"></param>
        private bool SetErrorMftLoadDriveFunction(byte byteDriveID)
        {
            // ERROR drives are excluded from GetEnableDriveCount and GetEnableDriveLetter and are
            // never picked for loading or update checks. Only InitAllNtfsDriveStatus or a fresh
            // classification sets them back to INIT.
            try
            {
                if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブステータス:エラー 未登録ドライブ : " + byteDriveID.ToString());
                    return false;
                }

                dicDriveStatus[byteDriveID].driveStatus = DRIVE_STATUS.ERROR;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// ドライブ情報更新（再読込）エラーリトライ回数加算
        /// </summary>
        /// <param name="byteDriveID"></param>
        public int AddMftUpdateRetryCountFunction(byte byteDriveID)
        {
            // Returns the new retry count, or -1 for an unknown drive or an error. No upper limit
            // is applied here, so the caller decides when to stop retrying.
            try
            {
                if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ更新情報取得エラー（リトライ回数+1） 未登録ドライブ : " + byteDriveID.ToString());
                    return -1;
                }
                // The count only grows here; it goes back to zero through ResetMftUpdateRetryCount
                // or SetInitDrive.
                dicDriveStatus[byteDriveID].nMftUpdateRetryCount += 1;

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ更新情報取得エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + " リトライ=" + dicDriveStatus[byteDriveID].nMftUpdateRetryCount.ToString() + "回");

                return dicDriveStatus[byteDriveID].nMftUpdateRetryCount;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return -1;
            }
        }

        /// <summary>
        /// ドライブ更新（再読込）エラーのリトライ回数をリセット
        /// </summary>
        /// <param name="byteDriveID"></param>
        public bool ResetMftUpdateRetryCountFunction(byte byteDriveID)
        {
            // Returns false without doing anything for a null table or an unknown ID.
            try
            {
                if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新エラーリトライ回数リセット 未登録ドライブ : " + byteDriveID.ToString());
                    return false;
                }
                dicDriveStatus[byteDriveID].nMftUpdateRetryCount = 0;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns IGNORE_DRIVE for an unknown ID, a null table or an error, so a caller cannot
        /// tell an absent drive from an ignored one.
        /// </summary>
        private DRIVE_STATUS GetDriveStatusFunction(byte byteDriveID)
        {
            try
            {
                if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    return DRIVE_STATUS.IGNORE_DRIVE;
                }

                return dicDriveStatus[byteDriveID].driveStatus;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return DRIVE_STATUS.IGNORE_DRIVE;
            }
        }

        /// <summary>
        /// ドライブ更新チェック結果を反映させる
        /// </summary>
        /// <param name="byteDriveID"></param>
        /// <param name="nMftUpdateCount"></param>
        private bool SetMftUpdateCheckResultFunction(byte byteDriveID, int nMftUpdateCount)
        {
            // Adjusts the per-drive back-off after an update check. A positive change count resets
            // the interval to 1; zero or less doubles it, with a cap of 64. The countdown then
            // restarts at the new interval, counted in calls to GetMftUpdateCheckDrive.
            try
            {
                if (dicDriveStatus == null || !dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新チェック結果反映 未登録ドライブ : " + byteDriveID.ToString());
                    return false;
                }

                // Example: after checks that find no change the interval goes 1, 2, 4 and so on;
                // one check that finds a change drops it straight back to 1.
                if (nMftUpdateCount > 0)
                {
                    //更新あり
                    dicDriveStatus[byteDriveID].nMftUpdateCheckInterval = 1;
                }
                else
                {
                    //更新なし(前回更新時間よりも間隔を開ける)
                    dicDriveStatus[byteDriveID].nMftUpdateCheckInterval *= 2;
                    if (dicDriveStatus[byteDriveID].nMftUpdateCheckInterval > MFT_UPDATE_CHECK_INTERVAL_MAX)
                    {
                        dicDriveStatus[byteDriveID].nMftUpdateCheckInterval = MFT_UPDATE_CHECK_INTERVAL_MAX;
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新チェック間隔 : " + dicDriveStatus[byteDriveID].sDisplayName + " : " + dicDriveStatus[byteDriveID].nMftUpdateCheckInterval.ToString() + "秒");

                // Setting the countdown equal to the interval means the drive qualifies again
                // after that many GetMftUpdateCheckDrive calls, unless the search window is
                // active.
                dicDriveStatus[byteDriveID].nCountMftUpdateCheck = dicDriveStatus[byteDriveID].nMftUpdateCheckInterval;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion ドライブ別情報設定処理

        /// <summary>
        /// ドライブ情報フォーム側のタイマ間隔内で情報を更新させる必要があるかを判定する
        /// </summary>
        /// <returns>true=更新必要 false=更新不要</returns>
        private bool IsDriveStatusFormUpdateFunction()
        {
            // Decides whether the drive form should be visible. While it is shown: an expanded
            // panel or a load in progress always keeps it; otherwise it hides 5 seconds after the
            // later of the last MFT read and the last user action. While it is hidden: it reopens
            // if an MFT read happened after it was hidden, or within 5 seconds of the last read.
            try
            {
                if (bDriveStatusFormShow)
                {
                    //パネル展開中なら表示
                    if (bDriveStatusFormUserOpen)
                    {
                        return true;
                    }

                    //MFTデータ取得中なら表示
                    if (bLoadingDrive)
                    {
                        return true;
                    }

                    // Example: last read at 10:00:00 and last user action at 09:59:58; the read is
                    // later, so the form stays until 10:00:05.
                    if (dtLastGetMft.CompareTo(dtDriveStatusFormLastControl) > 0)
                    {
                        //最終MFT取得日時から一定時間経過で非表示
                        if (System.DateTime.Now.CompareTo(dtLastGetMft.AddSeconds(DRIVE_STATUS_FORM_HIDE_INTERVAL)) > 0)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "最終MFT取得日時(" + dtLastGetMft.ToString("yyyy/MM/dd HH:mm:ss") + ")から" + DRIVE_STATUS_FORM_HIDE_INTERVAL.ToString() + "秒経過したため、ドライブ情報を非表示");
                            return false;
                        }
                    }
                    else
                    {
                        //最終操作日時から一定時間経過で非表示
                        if (System.DateTime.Now.CompareTo(dtDriveStatusFormLastControl.AddSeconds(DRIVE_STATUS_FORM_HIDE_INTERVAL)) > 0)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報フォーム 最終操作日時(" + dtDriveStatusFormLastControl.ToString("yyyy/MM/dd HH:mm:ss") + ")から" + DRIVE_STATUS_FORM_HIDE_INTERVAL.ToString() + "秒経過したため、ドライブ情報を非表示");
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    //最終MFT取得日時が非表示日時より後の場合は表示に切り替え

                    if (dtLastGetMft.CompareTo(dtDriveStatusFormHide) > 0)
                    {
                        // At start-up both times are tick 0, so this test fails and the 5-second
                        // test below decides.
                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ情報表示(最終MFT取得更新) : " + dtLastGetMft.ToString("yyyy/MM/dd HH:mm:ss"));
                        return true;
                    }

                    //最終MFT取得から５秒間は表示
                    if (System.DateTime.Now.CompareTo(dtLastGetMft.AddSeconds(DRIVE_STATUS_FORM_HIDE_INTERVAL)) < 0)
                    {
                        // When no MFT read has happened yet, the last read is tick 0, so this test
                        // fails and the method returns false.
                        clsLogger.WriteLog(LogLevel.DEBUG, "最終MFT取得日時(" + dtLastGetMft.ToString("yyyy/MM/dd HH:mm:ss") + ")から" + DRIVE_STATUS_FORM_HIDE_INTERVAL.ToString() + "秒間はドライブ情報を表示");
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Creates one panel on the drive form for each drive in the table. Returns false without
        /// creating anything when the table is null.
        /// </summary>
        private bool InitDriveInfoPanelControlFunction()
        {
            try
            {
                if (dicDriveStatus == null)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブステータス未登録");
                    return false;
                }

                foreach (byte key in dicDriveStatus.Keys)
                {
                    bool bShowDriveFlag = false;
                    bool bEnableProcAnimation = false;
                    // INIT drives are shown with the progress animation. IGNORE_DRIVE drives are
                    // shown without animation only when bEnableDrive is set. Every other status,
                    // such as LOAD, READY or ERROR, gets a panel that is hidden and not animated.
                    if (dicDriveStatus[key].driveStatus == DRIVE_STATUS.INIT)
                    {
                        bShowDriveFlag = true;
                        bEnableProcAnimation = true;
                    }
                    else if (dicDriveStatus[key].driveStatus == DRIVE_STATUS.IGNORE_DRIVE)
                    {
                        if (dicDriveStatus[key].bEnableDrive)
                        {
                            bShowDriveFlag = true;
                            bEnableProcAnimation = false;
                        }
                        else
                        {
                            bShowDriveFlag = false;
                            bEnableProcAnimation = false;
                        }
                    }
                    // Program.driveStatusForm must already exist when this runs.
                    Program.driveStatusForm.AddDriveInfoPanelControl(key, dicDriveStatus[key].sDrivePath, dicDriveStatus[key].sDisplayName, dicDriveStatus[key].sVolumeLabel, bShowDriveFlag, bEnableProcAnimation);
                }
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// ドライブの追加/削除を確認する
        /// </summary>
        private bool CheckDriveAddDeleteFunction()
        {
            // Has two parts. The first syncs the drive table with the drives the system reports,
            // adding and removing entries and panels. The second re-classifies every drive when
            // the search lists or folder lists changed after the last MFT read.
            try
            {
                //--------------------
                //検索対象ドライブの追加削除判定・ドライブ情報コントロール追加削除処理

                if (dicDriveStatus.Count != DriveInfo.GetDrives().Count())
                {
                    // This part runs only when the number of known drives differs from the number
                    // the system reports.
                    HashSet<byte> ftSampleGetDrives = new HashSet<byte>();    //取得ドライブ一覧
                    var orgDrves = DriveInfo.GetDrives();
                    byte byteDriveID = 0;
                    foreach (DriveInfo orgDrv in orgDrves)
                    {
                        byteDriveID = clsDriveID.GetDriveID(orgDrv.Name);
                        if (!dicDriveStatus.ContainsKey(byteDriveID))
                        {
                            clsLogger.WriteLog(LogLevel.LOG, "ドライブ追加 : " + orgDrv.Name);

                            //ドライブ別情報追加
                            byte byteAddDriveID = AddDriveStatus(orgDrv, ref dicDriveStatus);
                            // AddDriveStatus returns 0xFF when it could not register the drive;
                            // such a drive gets no panel.
                            if (byteAddDriveID == 0xFF)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, "追加ドライブ登録エラー : " + orgDrv.Name);
                            }
                            else
                            {
                                //新規検索対象ドライブ選択ダイアログ表示
                                if (Program.mainData.GetNewDriveSearch() == NEW_DRIVE_PERMISSION_TYPE.SHOW_DIALOG
                                    && frmSelectDriveDialog.IsNewNtfsDrive(Program.mainData.GetSearchDriveList(), Program.mainData.GetNoSearchDriveList()))
                                {
                                    // The dialog is modal, so this call blocks until the user
                                    // closes it, and it is shown only when the new-drive
                                    // permission is SHOW_DIALOG. RefreshSearchDriveList runs after
                                    // it and re-classifies every drive, not only the new one.
                                    var frm = new frmSelectDriveDialog(false);
                                    frm.ShowDialog();
                                }

                                //検索対象ドライブ一覧を更新
                                Program.mainData.RefreshSearchDriveList();

                                //ドライブ情報ウィンドウ 新規コントロール追加
                                bool bShowDriveFlag = false;
                                // Uses the same flag rules as InitDriveInfoPanelControlFunction.
                                bool bEnableProcAnimation = false;
                                if (dicDriveStatus[byteAddDriveID].driveStatus == DRIVE_STATUS.INIT)
                                {
                                    bShowDriveFlag = true;
                                    bEnableProcAnimation = true;
                                }
                                else if (dicDriveStatus[byteAddDriveID].driveStatus == DRIVE_STATUS.IGNORE_DRIVE)
                                {
                                    if (dicDriveStatus[byteAddDriveID].bEnableDrive)
                                    {
                                        bShowDriveFlag = true;
                                        bEnableProcAnimation = false;
                                    }
                                    else
                                    {
                                        bShowDriveFlag = false;
                                        bEnableProcAnimation = false;
                                    }
                                }
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブステータスコントロール追加 : " + orgDrv.Name);
                                Program.driveStatusForm.AddDriveInfoPanelControl(byteAddDriveID, dicDriveStatus[byteAddDriveID].sDrivePath, dicDriveStatus[byteAddDriveID].sDisplayName, dicDriveStatus[byteAddDriveID].sVolumeLabel, bShowDriveFlag, bEnableProcAnimation);

                                //ドライブ追加は有効ドライブ追加の処理が動くようフラグ立て
                                if (dicDriveStatus[byteAddDriveID].driveStatus == DRIVE_STATUS.INIT || dicDriveStatus[byteAddDriveID].driveStatus == DRIVE_STATUS.LOAD
                                    || dicDriveStatus[byteAddDriveID].driveStatus == DRIVE_STATUS.INDEX || dicDriveStatus[byteAddDriveID].driveStatus == DRIVE_STATUS.READY)
                                {
                                    // Only a drive that ends up INIT, LOAD, INDEX or READY bumps
                                    // this time; adding an ignored or ERROR drive does not ask for
                                    // a reload.
                                    dtLastNtfsDriveAddRemove = DateTime.Now;
                                    clsLogger.WriteLog(LogLevel.DEBUG, "最終NTFSドライブ追加／削除日時 更新（有効ドライブ追加） : " + dtLastNtfsDriveAddRemove.ToLongTimeString());
                                }
                            }
                        }
                        // Each reported ID is recorded here whether or not it was new; the
                        // deletion pass treats any table key missing from this set as removed.
                        ftSampleGetDrives.Add(byteDriveID);
                    }

                    //削除確認
                    HashSet<byte> ftDeleteDrv = new HashSet<byte>();    //削除ドライブ一覧
                    // Removed keys are collected first and deleted in a second loop, because
                    // removing entries from dicDriveStatus while looping over Keys would throw
                    // InvalidOperationException.
                    foreach (byte key in dicDriveStatus.Keys)
                    {
                        if (!ftSampleGetDrives.Contains(key))
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "削除ドライブ発生 : " + clsDriveID.GetDriveLetter(key));
                            ftDeleteDrv.Add(key);
                        }
                    }
                    if (ftDeleteDrv.Count > 0)
                    {
                        // Becomes true only when at least one removed drive was in an active
                        // status.
                        bool bDelFlag = false;
                        foreach (byte key in ftDeleteDrv)
                        {
                            if ((byte)dicDriveStatus[key].driveStatus == (byte)DRIVE_STATUS.INIT || dicDriveStatus[key].driveStatus == DRIVE_STATUS.LOAD
                                || dicDriveStatus[key].driveStatus == DRIVE_STATUS.INDEX || dicDriveStatus[key].driveStatus == DRIVE_STATUS.READY)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "有効ドライブ削除 : " + clsDriveID.GetDriveLetter(key));
                                bDelFlag = true;
                            }
                            clsLogger.WriteLog(LogLevel.LOG, "ドライブ削除 : " + clsDriveID.GetDriveLetter(key));

                            //ドライブ別管理情報から該当ドライブIDを削除
                            dicDriveStatus.Remove(key);

                            //ドライブ情報ウィンドウコントロール削除
                            clsLogger.WriteLog(LogLevel.DEBUG, "ドライブステータスコントロール削除 : " + clsDriveID.GetDriveLetter(key));
                            // The table entry is deleted before its panel, so the panel can no
                            // longer look up the drive.
                            Program.driveStatusForm.RemoveDriveInfoPanelControl(key);
                        }

                        //ドライブ削除は有効ドライブ追加の処理が動くようフラグ立て
                        if (bDelFlag)
                        {
                            // Removing only ignored or ERROR drives does not bump this time.
                            dtLastNtfsDriveAddRemove = DateTime.Now;
                            clsLogger.WriteLog(LogLevel.DEBUG, "最終NTFSドライブ追加／削除日時 更新（有効ドライブ削除） : " + dtLastNtfsDriveAddRemove.ToLongTimeString());
                        }

                        if (ftDeleteDrv != null)
                        {
                            ftDeleteDrv.Clear();
                        }
                    }

                    ftDeleteDrv = null;
                    if (ftSampleGetDrives != null)
                    {
                        ftSampleGetDrives.Clear();
                        ftSampleGetDrives = null;
                    }
                }

                //--------------------
                //フォルダ/パス対象外一覧と更新対象内容の判定

                //検索対象フォルダ情報が更新されているとき
                //  検索対象ドライブのステータスを初期値⇔対象外で切り替える

                if (dtChangeSearchFolderUpdateTime.CompareTo(dtLastGetMft) > 0)
                {
                    //フォルダリスト更新
                    clsLogger.WriteLog(LogLevel.DEBUG, "対象外フォルダ判定（対象外フォルダリスト更新時）");

                    // Each drive is first checked against the no-search list, then against the
                    // search list and the new-drive permission, then against the ignore-folder
                    // list. After the loop the change time is set equal to dtLastGetMft. Example:
                    // an ignore list set at 10:05 with the last read at 10:00 runs this once, and
                    // it then waits for the next change.
                    foreach (byte key in dicDriveStatus.Keys)
                    {
                        bool bSearchNoFlag = false;
                        bool bIgnoreFlag = false;

                        //0-1.検索対象外ドライブ選択情報にあるか？
                        if (setting.sNoSearchDriveList != null)
                        {
                            // Only the text before the first comma of each entry is compared, so
                            // an entry of the form "letter,serial" matches by its drive path
                            // alone.
                            foreach (string sNoDriveStr in setting.sNoSearchDriveList)
                            {
                                var sNoDrive = sNoDriveStr;
                                if (sNoDrive.IndexOf(",") >= 0)
                                {
                                    sNoDrive = sNoDrive.Substring(0, sNoDrive.IndexOf(","));
                                }

                                if (clsPrepareFolderPath.PreparePath(sNoDrive.ToUpper().Trim()).Equals(dicDriveStatus[key].sDrivePath.ToUpper().Trim()))
                                {
                                    bSearchNoFlag = true;
                                    break;
                                }
                            }
                        }

                        //0-2. 検索対象ドライブ選択情報に無く、新規ドライブも検索対象外の設定なら対象外
                        if (!bSearchNoFlag)
                        {
                            // A drive in neither list is enabled only when the permission is
                            // ALLOW.
                            bool bSearchEnabledFlag = false;
                            if (setting.sSearchDriveList != null)
                            {
                                foreach (string sSearchDriveStr in setting.sSearchDriveList)
                                {
                                    var sSearchDrive = sSearchDriveStr;
                                    if (sSearchDrive.IndexOf(",") >= 0)
                                    {
                                        sSearchDrive = sSearchDrive.Substring(0, sSearchDrive.IndexOf(","));
                                    }

                                    if (clsPrepareFolderPath.PreparePath(sSearchDrive.ToUpper().Trim()).Equals(dicDriveStatus[key].sDrivePath))
                                    {
                                        //検索対象ドライブ
                                        bSearchEnabledFlag = true;
                                        break;
                                    }
                                }
                            }
                            // Reached only when the drive is missing from the no-search list and
                            // no search-list entry matched its path.
                            if (!bSearchEnabledFlag)
                            {
                                if (setting.newDrivePermissionType == NEW_DRIVE_PERMISSION_TYPE.ALLOW)
                                {
                                    bSearchNoFlag = false;
                                }
                                else
                                {
                                    bSearchNoFlag = true;
                                }
                            }
                        }

                        // A drive excluded by the lists skips the ignore-folder check.
                        if (bSearchNoFlag)
                        {
                            bIgnoreFlag = true;
                        }
                        else
                        {
                            //フォルダ対象外で該当するか？
                            if (setting.sIgnoreFolderList != null)
                            {
                                // Only an ignore-folder entry equal to the drive's root path makes
                                // a drive ignored; deeper folders do not affect its status.
                                foreach (string sIgnoreItem in setting.sIgnoreFolderList)
                                {
                                    if (clsPrepareFolderPath.PreparePath(sIgnoreItem.ToUpper().Trim()).Equals(dicDriveStatus[key].sDrivePath))
                                    {
                                        bIgnoreFlag = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Only two changes are made: IGNORE_DRIVE to INIT when the drive is no
                        // longer excluded, and any other status to IGNORE_DRIVE when it now is.
                        // Each change bumps dtLastNtfsDriveAddRemove. Drives whose result is
                        // unchanged are left as they are.
                        if (dicDriveStatus[key].driveStatus == DRIVE_STATUS.IGNORE_DRIVE)
                        {
                            if (!bIgnoreFlag)
                            {
                                //検索対象ドライブステータスを変更
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除判定 対象外ドライブから有効ドライブに変更 : " + dicDriveStatus[key].sDrivePath);

                                dicDriveStatus[key].driveStatus = DRIVE_STATUS.INIT;

                                //有効ドライブ追加の処理が動くようフラグ立て
                                dtLastNtfsDriveAddRemove = DateTime.Now;

                                continue;
                            }
                        }
                        else
                        {
                            // A drive already in LOAD, INDEX or READY that becomes ignored is
                            // switched at once, even in the middle of a load.
                            if (bIgnoreFlag)
                            {
                                if (dicDriveStatus[key].driveStatus != DRIVE_STATUS.IGNORE_DRIVE)
                                {
                                    //検索対象ドライブステータスを変更
                                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ追加／削除判定 対象外ドライブに変更 : " + dicDriveStatus[key].sDrivePath);

                                    dicDriveStatus[key].driveStatus = DRIVE_STATUS.IGNORE_DRIVE;

                                    //ドライブ削除は有効ドライブ追加の処理が動くようフラグ立て
                                    dtLastNtfsDriveAddRemove = DateTime.Now;

                                    continue;
                                }
                            }
                        }
                    }
                    //最終検索対象フォルダ更新日時
                    dtChangeSearchFolderUpdateTime = dtLastGetMft;
                }

                // A null drive table makes the first part throw; the catch below logs it and
                // returns false.
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());

                return false;
            }
        }
        /// <summary>
        /// Bumps the add/remove time without touching any drive. Any load that started earlier then
        /// sees IsNtfsDriveAddRemove return true.
        /// </summary>
        private void RefreshAllDriveFunction()
        {
            dtLastNtfsDriveAddRemove = DateTime.Now;
        }

        /// <summary>
        /// Counts every drive that is neither IGNORE_DRIVE nor ERROR, so INIT, LOAD, INDEX and
        /// READY drives all count. Returns 0 for a null or empty table and -1 on an error.
        /// </summary>
        private int GetEnableDriveCountFunction()
        {
            try
            {
                if (dicDriveStatus == null || dicDriveStatus.Count <= 0)
                {
                    return 0;
                }

                int nCount = 0;
                foreach (byte key in dicDriveStatus.Keys)
                {
                    // Null entries are skipped rather than counted.
                    if (dicDriveStatus[key] != null
                        && dicDriveStatus[key].driveStatus != DRIVE_STATUS.IGNORE_DRIVE
                        && dicDriveStatus[key].driveStatus != DRIVE_STATUS.ERROR)
                    {
                        ++nCount;
                    }
                }

                return nCount;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Joins the letters of the counted drives with commas in ascending ID order, for example
        /// "C,D". Returns an empty string when there are none or on an error.
        /// </summary>
        private string GetEnableDriveLetterFunction()
        {
            try
            {
                if (dicDriveStatus == null || dicDriveStatus.Count <= 0)
                {
                    return "";
                }

                string sEnableDiveLetter = "";
                foreach (byte key in dicDriveStatus.Keys)
                {
                    if (dicDriveStatus[key] != null
                        && dicDriveStatus[key].driveStatus != DRIVE_STATUS.IGNORE_DRIVE
                        && dicDriveStatus[key].driveStatus != DRIVE_STATUS.ERROR)
                    {
                        if (sEnableDiveLetter.Length > 0)
                        {
                            sEnableDiveLetter += ",";
                        }
                        // GetDriveLetter's text is cut to its first character, so only the bare
                        // letter is joined.
                        sEnableDiveLetter += clsDriveID.GetDriveLetter(key).Substring(0, 1);
                    }
                }
                return sEnableDiveLetter;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return "";
            }
        }

        /// <summary>
        /// Saves the settings first; if that fails it returns false and the dictionary is not
        /// written. A failed dictionary write is only logged, and the method still returns true.
        /// </summary>
        private bool SaveDataFunction()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.LOG, "設定データファイル保存");
                // The path is built by plain concatenation, which relies on sSettingFileFolder
                // ending with a separator.
                if (!xmlSettingFileSave.Save(sSettingFileFolder + "ServerSetting.xml", setting))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "設定データファイル保存 設定情報保存エラー");
                    return false;
                }

                // The dictionary uses the same helper the constructor used to read it, so both
                // refer to the same file.
                var sFileName = clsPrepareFolderPath.GetFolderAndFilePath(sSettingFileFolder, "MatchRuleDictionary.xml");
                xmlFuzzyDictionarySettingFileSave = new clsXmlFile(listFuzzyDictionarySetting.GetType());
                if (!xmlFuzzyDictionarySettingFileSave.Save(sFileName, listFuzzyDictionarySetting))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "検索辞書ファイル保存エラー : " + sSettingFileFolder + "MatchRuleDictionary.xml");
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        ~clsMainData()
        {
        }

        #region "検索ウィンドウ表示設定処理"

        /// <summary>
        /// 検索ウィンドウ表示位置等の設定初期化
        /// </summary>
        private bool InitSearchWindowLayoutFunction()
        {
            // Resets the search window's position, size, font, columns and sort to fixed defaults,
            // in memory only. The program path list and the search history are left as they are.
            try
            {
                setting.nSearchWindowLeft = 0;
                setting.nSearchWindowTop = 0;
                setting.nSearchWindowWidth = 800;
                setting.nSearchWindowHeight = 500;
                setting.nSearchWindowTextSize = 100;
                setting.bFontCustom = false;
                setting.sFontFamilyName = "";
                setting.nFontSize = 9.0f;
                setting.nSortColumn = 0;    //ファイル名
                setting.nColumnWidthName = 200;
                setting.nColumnWidthFolder = 200;
                setting.nColumnWidthSize = 100;
                setting.nColumnWidthTime = 120;
                setting.nColumnWidthAttribute = 70;
                setting.bSortAsc = true;    //昇順

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// プログラムパスリストに指定したパスを登録する
        /// </summary>
        /// <param name="sAddProgramPath"></param>
        /// <returns></returns>
        private bool AddProgramPathListFunciton(string sAddProgramPath)
        {
            // Keeps a most-recently-used list with the given path at the front. A case-insensitive
            // match moves the existing entry to the front, stored with the new spelling; an
            // unmatched path grows the array by one. Example: [A, B, C] plus "c" gives [c, A, B];
            // [A, B] plus "X" gives [X, A, B]. No length limit is applied.
            try
            {
                //既に登録されているか判定
                bool bExist = false;
                // A null list makes this Length access throw; the exception is caught and false is
                // returned.
                for (var i = 0; i < setting.sProgramPathList.Length; i++)
                {
                    if (setting.sProgramPathList[i].ToUpper().Equals(sAddProgramPath.ToUpper()))
                    {
                        //登録されているなら、指定したフォルダを先頭にして終了
                        for (var j = i; j > 0; j--)
                        {
                            setting.sProgramPathList[j] = setting.sProgramPathList[j - 1];
                        }
                        setting.sProgramPathList[0] = sAddProgramPath;
                        bExist = true;
                        break;
                    }
                }
                if (!bExist)
                {
                    //未登録なら指定したフォルダを先頭に追加
                    //　配列を拡張
                    var nLength = setting.sProgramPathList.Length + 1;
                    // Array.Resize can take the setting's array field by ref and store the new,
                    // longer array back in it.
                    Array.Resize(ref setting.sProgramPathList, nLength);

                    for (var i = setting.sProgramPathList.Length - 1; i >= 1; i--)
                    {
                        setting.sProgramPathList[i] = setting.sProgramPathList[i - 1];
                    }
                    setting.sProgramPathList[0] = sAddProgramPath;
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion 検索ウィンドウ表示設定処理

        /// <summary>
        /// Returns true within 10 minutes of SetRunSearch. Example: started at 10:00, it is true at
        /// 10:09 and false at 10:10:01, when the stamp is cleared and the reset is logged once.
        /// </summary>
        private bool IsRunSearchFuntion()
        {
            try
            {
                //検索実行から10分以内かどうかを判定する
                if (dtRunSearchTime.AddMinutes(10).CompareTo(System.DateTime.Now) > 0)
                {
                    // A zero stamp plus 10 minutes is still long before now, so with no search
                    // running the method falls through to false.
                    return true;
                }

                //前回検索実行から10分経過している場合は検索実行日時を初期化する
                if (dtRunSearchTime.Ticks > 0)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "検索実行日時をリセット : " + dtRunSearchTime.ToShortTimeString());
                    dtRunSearchTime = new DateTime(0);
                }

                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces the dictionary reference, then calls Program.mftDatabase.InitFuzzyDictionary
        /// with the current start code. The new list reaches disk only when SaveData runs.
        /// </summary>
        private bool SetFuzzyDictionaryListFunction(List<List<string>> listFuzzyDictionaryList)
        {
            try
            {
                listFuzzyDictionarySetting = listFuzzyDictionaryList;
                // If this call throws, the new list is already stored, but false is returned.
                Program.mftDatabase.InitFuzzyDictionary(Program.mainData.GetUserStartConvCode());
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// Records the start of a search; IsRunSearch stays true for 10 minutes from now unless
        /// ComplateSearch is called first.
        /// </summary>
        private void SetRunSearchFuntion()
        {
            try
            {
                dtRunSearchTime = System.DateTime.Now;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// Clears the stamp, so IsRunSearch returns false on its next call.
        /// </summary>
        private void ComplateSearchFuntion()
        {
            try
            {
                dtRunSearchTime = new DateTime(0);
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
            }
        }

        #region "関数"

        /// <summary>
        /// ドライブ状態管理情報を追加する
        /// </summary>
        /// <param name="driveInfoValue">ドライブ情報オブジェクト</param>
        /// <param name="dicDriveStatus">ドライブ状態管理辞書</param>
        /// <returns>情報を登録したドライブのドライブID(エラー時=0xFF)</returns>
        private byte AddDriveStatus(DriveInfo driveInfoValue, ref SortedDictionary<byte, clsDriveStatusValue> dicDriveStatus)
        {
            // Registers one drive in the table passed by ref; the constructor and
            // CheckDriveAddDelete pass the field itself. A fresh entry object replaces any
            // existing one, so that drive's progress, counters and retry count start over. Returns
            // 0xFF for a blank name or an unknown ID.
            try
            {
                if (string.IsNullOrWhiteSpace(driveInfoValue.Name))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "ドライブステータス追加 ドライブレター無効エラー");
                    return 0xFF;
                }

                // The ID and the stored path both come from the upper-cased, trimmed name
                // normalized with PreparePath, so later comparisons are made against that form.
                byte byteDriveID = clsDriveID.GetDriveID(clsPrepareFolderPath.PreparePath(driveInfoValue.Name.ToUpper().Trim()));
                if (byteDriveID == 0xFF)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "ドライブステータス追加 ドライブID取得エラー : " + driveInfoValue.Name);
                    return 0xFF;
                }

                var sDriveStatusObject = new clsDriveStatusValue();
                sDriveStatusObject.sDrivePath = clsPrepareFolderPath.PreparePath(driveInfoValue.Name.ToUpper().Trim());
                sDriveStatusObject.sDisplayName = sDriveStatusObject.sDrivePath;

                var sVolumeLabel = "";
                // Reading VolumeLabel can throw, for example on a drive that is not ready. The
                // exception is swallowed and the label stays an empty string, so the drive is
                // still registered.
                try
                {
                    sVolumeLabel = driveInfoValue.VolumeLabel;
                }
                catch
                { }
                sDriveStatusObject.sVolumeLabel = sVolumeLabel;

                // The status is decided once, when the entry is added; later changes to the
                // settings are applied by CheckDriveAddDelete or RefreshSearchDriveList.
                sDriveStatusObject.driveStatus = CheckDriveStatusFunction(driveInfoValue);

                if (!dicDriveStatus.ContainsKey(byteDriveID))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別ステータス追加 : " + sDriveStatusObject.sDrivePath);
                    dicDriveStatus.Add(byteDriveID, sDriveStatusObject);
                }
                else
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別ステータス更新 : " + sDriveStatusObject.sDrivePath);
                    dicDriveStatus[byteDriveID] = sDriveStatusObject;
                }

                return byteDriveID;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return 0xFF;
            }
        }

        /// <summary>
        /// ドライブの検索対象状態判定
        /// </summary>
        /// <param name="driveInfoValue">対象ドライブ情報</param>
        /// <returns>ドライブ状態</returns>
        private DRIVE_STATUS CheckDriveStatusFunction(DriveInfo driveInfoValue)
        {
            // Decides in order: non-NTFS means IGNORE_DRIVE; an exact "path,serial" entry in the
            // search list enables the drive; otherwise an entry in the no-search list ignores it;
            // an ignore folder equal to the root overrides both. With no explicit match, ALLOW
            // enables the drive, and otherwise bBeforeNewDriveEnableFlag decides. Example: D:\ in
            // neither list, permission not ALLOW and the flag false gives IGNORE_DRIVE. Errors
            // also give IGNORE_DRIVE.
            try
            {
                var fileSystem = "";
                if (!clsDriveStatus.IsNtfsDrive(driveInfoValue, ref fileSystem))
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ状態判定 : " + driveInfoValue.Name + " 対象外ドライブ(NTFS以外)");
                    return DRIVE_STATUS.IGNORE_DRIVE;
                }

                string sDrivePath = clsPrepareFolderPath.PreparePath(driveInfoValue.Name.ToUpper().Trim());
                bool bSearchDriveFlag = false;
                bool bIgnoreDriveFlag = false;

                //0-1.検索対象/対象外ドライブの判定
                //(対象ドライブ指定有りを優先)
                if (setting.sSearchDriveList != null)
                {
                    // The key is the normalized drive path, a comma and the volume serial number,
                    // so the same letter on a different volume does not match.
                    var sSearchDriveLetterSerial = sDrivePath + "," + clsDriveStatus.GetVolumeSerialNumber(sDrivePath);
                    if (setting.sSearchDriveList.Contains(sSearchDriveLetterSerial))
                    {
                        bSearchDriveFlag = true;
                    }
                    else
                    {
                        // The no-search list is checked only when the search list is non-null and
                        // does not contain the drive.
                        if (setting.sNoSearchDriveList != null)
                        {
                            if (setting.sNoSearchDriveList.Contains(sSearchDriveLetterSerial))
                            {
                                bIgnoreDriveFlag = true;
                            }
                        }
                    }
                }

                //0-2.フォルダ対象外判定(フォルダ対象外を優先)
                if (!bIgnoreDriveFlag && setting.sIgnoreFolderList != null)
                {
                    // This check runs only when the drive is not already ignored, and it clears
                    // any search-list match.
                    foreach (string sIgnoreFolderItem in setting.sIgnoreFolderList)
                    {
                        if (clsPrepareFolderPath.PreparePath(sIgnoreFolderItem.ToUpper().Trim()).Equals(sDrivePath))
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ状態判定 : " + sDrivePath + " 対象外フォルダ登録済み=" + sIgnoreFolderItem);
                            bSearchDriveFlag = false;
                            bIgnoreDriveFlag = true;
                            break;
                        }
                    }
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ状態判定 : " + sDrivePath + " 対象ドライブ判定=" + bSearchDriveFlag.ToString() + "  対象外ドライブ判定=" + bIgnoreDriveFlag.ToString());

                if (bIgnoreDriveFlag)
                {
                    //検索対象外ドライブ判定
                    return DRIVE_STATUS.IGNORE_DRIVE;
                }

                if (bSearchDriveFlag)
                {
                    //検索対象ドライブ判定
                    return DRIVE_STATUS.INIT;
                }

                // Only drives with no explicit list entry reach this point.
                if (setting.newDrivePermissionType == NEW_DRIVE_PERMISSION_TYPE.ALLOW)
                {
                    return DRIVE_STATUS.INIT;
                }
                else
                {
                    // Consulted only when the permission is not ALLOW.
                    if (setting.bBeforeNewDriveEnableFlag)
                    {
                        return DRIVE_STATUS.INIT;
                    }
                    else
                    {
                        return DRIVE_STATUS.IGNORE_DRIVE;
                    }
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + st.ToString());
                return DRIVE_STATUS.IGNORE_DRIVE;
            }
        }

        #endregion 関数

        #region "メンバアクセス処理"

        //バージョン情報

        /// <summary>
        /// バージョン番号取得
        /// </summary>
        /// <returns>バージョン番号</returns>
        public double GetSettingVersionNumber()
        {
            return setting.nVersionNumber;
        }

        /// <summary>
        /// 初回インストール日取得
        /// </summary>
        /// <returns>初回インストール日</returns>
        public DateTime GetInstallDate()
        {
            return setting.dtInstallDate;
        }

        /// <summary>
        /// 更新チェックフラグ取得
        /// </summary>
        /// <returns>更新チェックフラグ true=する false=しない</returns>
        public bool GetUpdateCheck()
        {
            return setting.bUpdateCheck;
        }

        /// <summary>
        /// 更新チェックフラグ設定
        /// </summary>
        /// <param name="bUpdateCheck">更新チェックフラグ true=する false=しない</param>
        public void SetUpdateCheck(bool bUpdateCheck)
        {
            // Like the other setters in this region it changes only the in-memory settings;
            // SaveData persists them.
            setting.bUpdateCheck = bUpdateCheck;
        }

        /// <summary>
        /// メッセージファイルパス取得
        /// </summary>
        /// <returns>メッセージファイルパス</returns>
        public String GetSettingMessageFilePath()
        {
            return setting.sMessageFilePath;
        }

        /// <summary>
        /// 保存先ルートフォルダパス取得
        /// </summary>
        /// <returns></returns>
        public string GetMftDataFileDirectory()
        {
            return setting.sMftDataFileDirectory;
        }

        /// <summary>
        /// 検索処理パフォーマンスレベル取得
        /// </summary>
        /// <returns>検索処理パフォーマンスレベル</returns>
        public PROC_PERFORMANCE_TYPE GetProcPerformanceLevel()
        {
            return setting.ProcPerformanceLevel;
        }

        /// <summary>
        /// 検索処理パフォーマンスレベル設定
        /// </summary>
        /// <param name="level">検索処理パフォーマンスレベル</param>
        public void SetProcPerformanceLevel(PROC_PERFORMANCE_TYPE level)
        {
            setting.ProcPerformanceLevel = level;
        }

        /// <summary>
        /// 共有メモリ件数取得
        /// </summary>
        /// <returns>共有メモリ件数</returns>
        public byte GetSharedMemoryCount()
        {
            // The count is stored as a byte, so it is limited to 0..255.
            return setting.nSharedMemoryCount;
        }

        /// <summary>
        /// 共有メモリ件数設定
        /// </summary>
        /// <param name="nSharedMemoryCount">共有メモリ件数</param>
        public void SetSharedMemoryCount(byte nSharedMemoryCount)
        {
            setting.nSharedMemoryCount = nSharedMemoryCount;
        }

        /// <summary>
        /// 最終設定変更日時設定
        /// </summary>
        public void SetUpdateSettingDate()
        {
            dtLastUpdateSetting = DateTime.Now;
        }

        /// <summary>
        /// 最終設定変更日時取得
        /// </summary>
        /// <returns>最終設定変更日時</returns>
        public DateTime GetUpdateSettingDate()
        {
            return dtLastUpdateSetting;
        }

        /// <summary>
        /// ドライブ情報ウィンドウ自動表示フラグを取得する
        /// </summary>
        /// <returns></returns>
        public bool GetDriveStatusWindowsAutoOpen()
        {
            return setting.bDriveStatusWindowsAutoOpen;
        }

        /// <summary>
        /// ドライブ情報ウィンドウ自動表示フラグを設定する
        /// </summary>
        /// <param name="bDriveStatusWindowsAutoOpen"></param>
        public void SetDriveStatusWindowsAutoOpen(bool bDriveStatusWindowsAutoOpen)
        {
            setting.bDriveStatusWindowsAutoOpen = bDriveStatusWindowsAutoOpen;
        }

        //メイン

        /// <summary>
        ///ドライブ情報表示状態を取得する（bDriveStatusFormShow）
        /// </summary>
        /// <returns></returns>
        public bool IsDriveStatusFormShow()
        {
            // Reports the flag last passed to SetDriveStatusFormShow; false before the first call.
            return bDriveStatusFormShow;
        }

        /// <summary>
        /// ドライブ情報フォーム ユーザの展開中有無フラグ（bDriveStatusFormUserOpen）を設定する
        /// </summary>
        /// <param name="bDriveStatusFormUserOpen">展開中有無フラグ</param>
        public void SetDriveStatusFormUserOpen(bool bDriveStatusFormUserOpen)
        {
            // Unlike SetDriveStatusFormShow, this records no timestamp.
            this.bDriveStatusFormUserOpen = bDriveStatusFormUserOpen;
        }

        /// <summary>
        /// ドライブ情報フォーム ユーザの展開中有無フラグ（bDriveStatusFormUserOpen）を取得する
        /// </summary>
        /// <returns></returns>
        public bool GetDriveStatusFormUserOpen()
        {
            return bDriveStatusFormUserOpen;
        }

        //可変な情報の提供

        /// <summary>
        /// 指定ドライブ ドライブ状態を初期状態に戻す
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        public bool SetInitDrive(byte byteDriveID)
        {
            // See SetInitDriveFunction: an unknown ID returns false via the caught lookup
            // exception.
            return SetInitDriveFunction(byteDriveID);
        }

        /// <summary>
        /// 指定ドライブのMFTデータ取得進捗率を更新する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nProgress">進捗率（0～100）</param>
        public bool SetMftLoading(byte byteDriveID, int nProgress)
        {
            // Along with the progress, this call stamps dtLastGetMft and sets the loading flag.
            return SetMftLoadingFunction(byteDriveID, nProgress);
        }

        /// <summary>
        /// 指定ドライブをインデックスファイル作成中に切り替え、進捗率を更新する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nProgress">進捗率（0～100）</param>
        public bool SetCreateIndex(byte byteDriveID, int nProgress)
        {
            return SetCreateIndexFunction(byteDriveID, nProgress);
        }

        /// <summary>
        /// 全ドライブ共通の工程の進捗を、ロード中・索引作成中の全ドライブ(ID 0xFE)に設定する
        /// </summary>
        /// <param name="progressType">工程</param>
        /// <param name="nProgress">進捗</param>
        public bool SetCreateIndex(CREATE_DATA_PROGRESS progressType, int nProgress)
        {
            return SetCreateIndexFunction(0xFE, nProgress);
        }

        /// <summary>
        /// 指定ドライブ ドライブ状態を完了(READY)に切り替える
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        public bool SetComplateMftLoadDrive(byte byteDriveID)
        {
            // Call SetSearchReady afterwards to clear the loading flag.
            return SetComplateMftLoadDriveFunction(byteDriveID);
        }

        /// <summary>
        /// 検索対象全ドライブの検索処理を完了状態にする
        /// </summary>
        public bool SetSearchReady()
        {
            // Until this is called, update checks stay blocked and the drive form stays visible.
            return SetSearchReadyFunction();
        }

        /// <summary>
        /// 指定ドライブ ドライブの状態をエラー状態に切り替える
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        public bool SetErrorMftLoadDrive(byte byteDriveID)
        {
            return SetErrorMftLoadDriveFunction(byteDriveID);
        }

        /// <summary>
        /// 指定ドライブのMFTデータ取得処理エラーリトライ回数をカウントアップする
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <returns>リトライ回数</returns>
        public int AddMftUpdateRetryCount(byte byteDriveID)
        {
            return AddMftUpdateRetryCountFunction(byteDriveID);
        }

        /// <summary>
        /// 指定ドライブのMFTデータ取得処理エラーリトライ回数をリセットする
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        public bool ResetMftUpdateRetryCount(byte byteDriveID)
        {
            return ResetMftUpdateRetryCountFunction(byteDriveID);
        }

        /// <summary>
        /// MFTデータ取得中かどうかを取得する
        /// </summary>
        /// <returns>true=取得中 false=取得中でない</returns>
        public bool IsMftLoading()
        {
            // True from the first progress report until SetSearchReady.
            return bLoadingDrive;
        }

        /// <summary>
        /// MFT更新チェック結果を反映する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nMftUpdateCount">更新結果</param>
        public bool SetMftUpdateCheckResult(byte byteDriveID, int nMftUpdateCount)
        {
            return SetMftUpdateCheckResultFunction(byteDriveID, nMftUpdateCount);
        }

        //可変な情報の取得

        /// <summary>
        /// 指定ドライブ ドライブ状態を取得する
        /// </summary>
        /// <param name="byteDriveID"></param>
        /// <returns></returns>
        public DRIVE_STATUS GetDriveStatus(byte byteDriveID)
        {
            // Returns IGNORE_DRIVE for an ID that is not in the table.
            return GetDriveStatusFunction(byteDriveID);
        }

        /// <summary>
        /// Reads the table directly with no catch: an unknown ID throws KeyNotFoundException to the
        /// caller, as does the same lookup in GetMftLoadProgress and GetCreateIndexProgress.
        /// </summary>
        public string GetDriveStatusDisplayName(byte byteDriveID)
        {
            return dicDriveStatus[byteDriveID].sDisplayName;
        }

        /// <summary>
        /// 指定ドライブ（ドライブステータスがMFTデータ取得中の時） MFTデータ取得進捗率を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        public int GetMftLoadProgress(byte byteDriveID)
        {
            // Holds the last value stored by SetMftLoading, which is already clamped to 0..100.
            return dicDriveStatus[byteDriveID].nDriveLoadProgress;
        }

        /// <summary>
        /// 指定ドライブ（ドライブステータスがインデックスファイル作成中の時） インデックス作成進捗率を取得する
        /// </summary>
        /// <param name="byteDriveID">ドライブID</param>
        public int GetCreateIndexProgress(byte byteDriveID)
        {
            // Holds the last value stored by SetCreateIndex, which is already clamped to 0..100.
            return dicDriveStatus[byteDriveID].nCreateIndexProgress;
        }

        /// <summary>
        /// ドライブ情報ウィンドウ更新処理を行う必要があるかどうかを判定する
        /// </summary>
        /// <returns>true=更新必要 false=更新不要</returns>
        public bool IsDriveStatusFormUpdate()
        {
            return IsDriveStatusFormUpdateFunction();
        }

        public bool InitDriveInfoPanelControl()
        {
            // Intended for filling the drive form at the start; CheckDriveAddDelete adds and
            // removes panels after that.
            return InitDriveInfoPanelControlFunction();
        }

        /// <summary>
        /// ドライブの追加/削除を確認する
        /// </summary>
        public bool CheckDriveAddDelete()
        {
            // Returns false when the first part throws, for example on a null table.
            return CheckDriveAddDeleteFunction();
        }

        public void RefreshAllDrive()
        {
            // Asks any running or later load to be treated as out of date by IsNtfsDriveAddRemove,
            // without changing drive statuses.
            RefreshAllDriveFunction();
        }

        /// <summary>
        /// マウントされている有効なドライブ数を取得する
        /// </summary>
        /// <returns></returns>
        public int GetEnableDriveCount()
        {
            // Returns -1 when counting fails, so a negative result is not a drive count.
            return GetEnableDriveCountFunction();
        }

        /// <summary>
        /// マウントされている有効なドライブのドライブレターを取得する
        /// </summary>
        /// <returns></returns>
        public string GetEnableDriveLetter()
        {
            return GetEnableDriveLetterFunction();
        }

        /// <summary>
        /// ドライブの検索対象状態判定
        /// </summary>
        /// <param name="driveInfoValue"></param>
        /// <returns></returns>
        public DRIVE_STATUS CheckDriveStatus(DriveInfo driveInfoValue)
        {
            // Returns a status value only; the drive table is not changed.
            return CheckDriveStatusFunction(driveInfoValue);
        }

        /// <summary>
        /// 設定情報保存
        /// </summary>
        /// <returns></returns>
        public bool SaveData()
        {
            // A true result means the settings file was written; the dictionary file may still
            // have failed, which is only logged.
            return SaveDataFunction();
        }

        /// <summary>
        /// 検索ウィンドウ情報初期化
        /// </summary>
        public bool InitSearchWindowLayout()
        {
            // The reset layout is kept only in memory until SaveData.
            return InitSearchWindowLayoutFunction();
        }

        /// <summary>
        /// 更新チェック種別を取得する
        /// </summary>
        /// <returns></returns>
        public UPDATE_CHECK_STATUS GetUpdateCheckStatus()
        {
            return setting.updateCheckStatus;
        }

        /// <summary>
        /// 更新チェック種別を設定する
        /// </summary>
        /// <param name="updateCheckStatus"></param>
        public void SetUpdateCheckStatus(UPDATE_CHECK_STATUS updateCheckStatus)
        {
            setting.updateCheckStatus = updateCheckStatus;
        }

        /// <summary>
        /// 検索対象ドライブ情報リストを取得する
        /// </summary>
        /// <returns></returns>
        public string[] GetSearchDriveList()
        {
            // Returns the settings array itself, so changing its elements changes the settings
            // directly and bypasses the change detection in SetSearchDriveList.
            return setting.sSearchDriveList;
        }

        /// <summary>
        /// 検索対象ドライブ情報リストを設定する
        /// </summary>
        /// <param name="sSearchDriveList"></param>
        public void SetSearchDriveList(string[] sSearchDriveList)
        {
            // Goes through change detection: only a different array bumps the folder-change time
            // that CheckDriveAddDelete reacts to.
            SetSearchDriveListFunction(sSearchDriveList);
        }

        /// <summary>
        /// 検索対象外ドライブ情報リストを取得する
        /// </summary>
        /// <returns></returns>
        public string[] GetNoSearchDriveList()
        {
            // Returns the settings array itself, not a copy.
            return setting.sNoSearchDriveList;
        }

        /// <summary>
        /// 検索対象外ドライブ情報リストを設定する
        /// </summary>
        /// <param name="sNoSearchDriveList"></param>
        public void SetNoSearchDriveList(string[] sNoSearchDriveList)
        {
            // Same change detection as SetSearchDriveList.
            SetNoSearchDriveListFunction(sNoSearchDriveList);
        }

        /// <summary>
        /// 新しく検出したドライブを検索対象にするかどうかのパーミッション種別を取得する
        /// </summary>
        /// <returns></returns>
        public NEW_DRIVE_PERMISSION_TYPE GetNewDriveSearch()
        {
            return setting.newDrivePermissionType;
        }

        /// <summary>
        /// 新しく検出したドライブを検索対象にするかどうかのパーミッション種別を設定する
        /// </summary>
        /// <param name="newDrivePermissionType"></param>
        public void SetNewDriveSearch(NEW_DRIVE_PERMISSION_TYPE newDrivePermissionType)
        {
            // Affects new-drive classification in CheckDriveStatus, RefreshSearchDriveList and
            // CheckDriveAddDelete from their next run.
            setting.newDrivePermissionType = newDrivePermissionType;
        }

        /// <summary>
        /// 新規ドライブを検索対象とするかどうかのフラグを取得する
        /// </summary>
        /// <returns></returns>
        public bool GetBeforeNewDriveEnableFlag()
        {
            return setting.bBeforeNewDriveEnableFlag;
        }

        /// <summary>
        /// 新規ドライブを検索対象とするかどうかのフラグを設定する
        /// </summary>
        /// <param name="bBeforeNewDriveEnableFlag"></param>
        public void SetBeforeNewDriveEnableFlag(bool bBeforeNewDriveEnableFlag)
        {
            // Used only by CheckDriveStatusFunction, when the permission is not ALLOW.
            setting.bBeforeNewDriveEnableFlag = bBeforeNewDriveEnableFlag;
        }

        /// <summary>
        /// 対象外フォルダリストを取得する
        /// </summary>
        /// <returns></returns>
        public string[] GetIgnoreFolderList()
        {
            return setting.sIgnoreFolderList;
        }

        /// <summary>
        /// 対象外フォルダリストを設定する
        /// </summary>
        /// <param name="sIgnoreFolderList"></param>
        public void SetIgnoreFolderList(string[] sIgnoreFolderList)
        {
            // Always bumps the change time, even for an identical list, so the next
            // CheckDriveAddDelete re-evaluates every drive.
            setting.sIgnoreFolderList = sIgnoreFolderList;
            dtChangeSearchFolderUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 最終検索対象フォルダ更新日時を現在日時に更新する
        /// </summary>
        public void ReCreateDatabase()
        {
            // Does no database work here: it only bumps the change time, so the next
            // CheckDriveAddDelete re-classifies every drive.
            dtChangeSearchFolderUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 終了コマンドを受信したかどうかのフラグを取得する
        /// </summary>
        /// <returns></returns>
        public bool IsTalsaRiaExit()
        {
            return bTalsaRiaExit;
        }

        /// <summary>
        /// 終了コマンドを受信したかどうかのフラグを設定する
        /// </summary>
        public void SetTalsaRiaExit()
        {
            // Nothing in this class clears the flag once it has been set.
            bTalsaRiaExit = true;
        }

        /// <summary>
        /// 検索ウィンドウ自動表示フラグを取得する
        /// </summary>
        /// <returns>検索ウィンドウ自動表示フラグ</returns>
        public bool GetAutoOpenSearchWindow()
        {
            return setting.bAutoOpenSearchWindow;
        }

        /// <summary>
        /// 検索ウィンドウ自動表示フラグを設定する
        /// </summary>
        /// <param name="bAutoOpenSearchWindow">検索ウィンドウ自動表示フラグ</param>
        public void SetAutoOpenSearchWindow(bool bAutoOpenSearchWindow)
        {
            setting.bAutoOpenSearchWindow = bAutoOpenSearchWindow;
        }

        /// <summary>
        /// 前回のウィンドウサイズを使用するかどうかのフラグを取得する
        /// </summary>
        /// <returns></returns>
        public bool GetBeforeWindowSize()
        {
            return setting.bBeforeWindowSize;
        }

        /// <summary>
        /// 前回のウィンドウサイズを使用するかどうかのフラグを設定する
        /// </summary>
        /// <param name="bBeforeWindowSize"></param>
        public void SetBeforeWindowSize(bool bBeforeWindowSize)
        {
            setting.bBeforeWindowSize = bBeforeWindowSize;
        }

        //ウィンドウ位置
        public int GetSearchWindowLeft()
        {
            // The search-window getters and setters from here on read and write the settings
            // fields directly with no range checks.
            return setting.nSearchWindowLeft;
        }

        public void SetSearchWindowLeft(int nSearchWindowLeft)
        {
            setting.nSearchWindowLeft = nSearchWindowLeft;
        }

        public int GetSearchWindowTop()
        {
            return setting.nSearchWindowTop;
        }

        public void SetSearchWindowTop(int nSearchWindowTop)
        {
            setting.nSearchWindowTop = nSearchWindowTop;
        }

        public int GetSearchWindowWidth()
        {
            return setting.nSearchWindowWidth;
        }

        public void SetSearchWindowWidth(int nSearchWindowWidth)
        {
            setting.nSearchWindowWidth = nSearchWindowWidth;
        }

        public int GetSearchWindowHeight()
        {
            return setting.nSearchWindowHeight;
        }

        public void SetSearchWindowHeight(int nSearchWindowHeight)
        {
            setting.nSearchWindowHeight = nSearchWindowHeight;
        }

        public int GetSearchWindowTextSize()
        {
            return setting.nSearchWindowTextSize;
        }

        public void SetSearchWindowTextSize(int nSearchWindowTextSize)
        {
            setting.nSearchWindowTextSize = nSearchWindowTextSize;
        }

        public bool GetFontCustom()
        {
            return setting.bFontCustom;
        }

        public void SetFontCustom(bool bFontCustom)
        {
            setting.bFontCustom = bFontCustom;
        }

        public string GetFontFamilyName()
        {
            return setting.sFontFamilyName;
        }

        public void SetFontFamilyName(string sFontFamilyName)
        {
            setting.sFontFamilyName = sFontFamilyName;
        }

        public float GetFontSize()
        {
            return setting.nFontSize;
        }

        public void SetFontSize(float nFontSize)
        {
            setting.nFontSize = nFontSize;
        }

        public String[] GetProgramPathList()
        {
            // Returns the live array that AddProgramPathList reorders in place.
            return setting.sProgramPathList;
        }

        public void SetProgramPathList(String[] sProgramPathList)
        {
            // Replaces the array; AddProgramPathList then works on the new one.
            setting.sProgramPathList = sProgramPathList;
        }

        public bool AddProgramPathList(string sAddProgramPath)
        {
            // Moves or inserts the path at the front; see AddProgramPathListFunciton.
            return AddProgramPathListFunciton(sAddProgramPath);
        }

        public int GetColumnWidthName()
        {
            return setting.nColumnWidthName;
        }

        public void SetColumnWidthName(int nColumnWidthName)
        {
            setting.nColumnWidthName = nColumnWidthName;
        }

        public int GetColumnWidthFolder()
        {
            return setting.nColumnWidthFolder;
        }

        public void SetColumnWidthFolder(int nColumnWidthFolder)
        {
            setting.nColumnWidthFolder = nColumnWidthFolder;
        }

        public int GetColumnWidthSize()
        {
            return setting.nColumnWidthSize;
        }

        public void SetColumnWidthSize(int nColumnWidthSize)
        {
            setting.nColumnWidthSize = nColumnWidthSize;
        }

        public int GetColumnWidthTime()
        {
            return setting.nColumnWidthTime;
        }

        public void SetColumnWidthTime(int nColumnWidthTime)
        {
            setting.nColumnWidthTime = nColumnWidthTime;
        }

        public int GetColumnWidthAttribute()
        {
            return setting.nColumnWidthAttribute;
        }

        public void SetColumnWidthAttribute(int nColumnWidthAttribute)
        {
            setting.nColumnWidthAttribute = nColumnWidthAttribute;
        }

        public int GetSortColumn()
        {
            return setting.nSortColumn;
        }

        public void SetSortColumn(int nSortColumn)
        {
            setting.nSortColumn = nSortColumn;
        }

        public bool GetSortAsc()
        {
            return setting.bSortAsc;
        }

        public void SetSortAsc(bool bSortAsc)
        {
            setting.bSortAsc = bSortAsc;
        }

        public String[] GetSearchStringHistory()
        {
            return setting.sSearchStringHistory;
        }

        public void SetSearchStringHistory(String[] sSearchStringHistory)
        {
            setting.sSearchStringHistory = sSearchStringHistory;
        }

        #endregion メンバアクセス処理

        public DateTime GetUpdateCheckDate()
        {
            return this.setting.dtUpdateCheckDate;
        }

        public void SetUpdateCheckDate(System.DateTime dtUpdateCheckDate)
        {
            setting.dtUpdateCheckDate = dtUpdateCheckDate;
        }

        public float GetLastCheckVersion()
        {
            return this.setting.nLastCheckVersion;
        }

        public void SetLastCheckVersion(float nLastCheckVersion)
        {
            setting.nLastCheckVersion = nLastCheckVersion;
        }

        public bool GetNextUpdateInfoSkipFlag()
        {
            return setting.bNextUpdateInfoSkipFlag;
        }

        public void SetNextUpdateInfoSkipFlag(bool bNextUpdateInfoSkipFlag)
        {
            setting.bNextUpdateInfoSkipFlag = bNextUpdateInfoSkipFlag;
        }

        //あいまい検索辞書利用フラグ
        public bool IsCustomCollateRule()
        {
            return setting.bCustomCollateRuleFlag;
        }

        public void SetCustomCollateRule(bool bCustomCollateRule)
        {
            setting.bCustomCollateRuleFlag = bCustomCollateRule;
        }

        //あいまい検索辞書
        public List<List<string>> GetCollateRuleList()
        {
            // Returns the live list; changing it bypasses SetCollateRuleList, so
            // InitFuzzyDictionary is not called again.
            return listFuzzyDictionarySetting;
        }

        //あいまい検索辞書を更新する
        public bool SetCollateRuleList(List<List<string>> listFuzzyDictionaryList)
        {
            // Returns false if the database rebuild throws, even though the list was already
            // replaced.
            return SetFuzzyDictionaryListFunction(listFuzzyDictionaryList);
        }

        //文字照合起点設定値を取得する
        public UInt16 GetUserStartConvCode()
        {
            return setting.nUserStartConvCode;
        }

        //文字照合起点設定値を設定更新する
        public void SetUserStartConvCode(UInt16 nUserStartConvCode)
        {
            // Only stores the value; the fuzzy dictionary is rebuilt with it on the next
            // SetCollateRuleList call.
            setting.nUserStartConvCode = nUserStartConvCode;
        }

        //検索実行
        public bool IsRunSearch()
        {
            // True within 10 minutes of SetRunSearch; see IsRunSearchFuntion.
            return IsRunSearchFuntion();
        }

        //検索実行
        public void SetRunSearch()
        {
            // Restarts the 10-minute search window from now.
            SetRunSearchFuntion();
        }

        //検索実行
        public void ComplateSearch()
        {
            // Ends the search window at once.
            ComplateSearchFuntion();
        }
    }
}
