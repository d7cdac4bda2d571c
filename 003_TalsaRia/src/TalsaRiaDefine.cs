/*
 * Holds the program's server settings, their defaults and limits, and reads them back from an XML
 * file. clsServerSetting is a plain field bag whose initialisers double as defaults;
 * clsServerSettingLoad.LoadFile starts from a fresh instance and overwrites one field at a time
 * from matching XML elements. GetXmlElementValue, GetXmlNodeValue and GetTypeValue pick a parse by
 * the runtime type of the current field value, and they fall back to that value whenever an
 * element is missing, empty or unparsable. Two small helpers sit alongside: a ListView that stays
 * double-buffered, and clsMftFileAttribute, which turns an attribute bit mask into letters or a
 * directory test.
 */
using TorriLia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace TalsaRia
{
    /// <summary>
    /// 設定情報
    /// </summary>
    [Serializable]
    [XmlRoot("ServerSetting")]
    public class clsServerSetting
    {
        #region "定数"

        /// <summary>
        /// 設定ファイル名
        /// </summary>
        public const string SERVER_SETTING_FILENAME = "ServerSetting.xml";

        /// <summary>
        /// 暗号化キー
        /// </summary>
        public const string CRYPT_KEY = "CRYPT_KEY_PLACEHOLDER";

        /// <summary>
        /// ポート番号:ポート番号初期値
        /// </summary>
        public const int DEFAULT_PORT_NO = 53963;

        /// <summary>
        /// ポート番号:ポート番号最小
        /// </summary>
        public const int PORT_NO_MIN = 0;

        /// <summary>
        /// ポート番号:ポート番号最大
        /// </summary>
        public const int PORT_NO_MAX = 65535;

        /// <summary>
        /// プロセス速度:プロセス速度[低速]
        /// </summary>
        protected const int PROC_PERFORMANCE_LOW = 0;

        /// <summary>
        /// プロセス速度:プロセス速度[中速]
        /// </summary>
        public const int PROC_PERFORMANCE_MIDDLE = 1;

        /// <summary>
        /// プロセス速度:プロセス速度[高速]
        /// </summary>
        public const int PROC_PERFORMANCE_HIGHT = 2;

        /// <summary>
        /// 共有メモリ個数取得最小値
        /// </summary>
        public const byte GET_MFT_SHARED_MEMORY_COUNT_MIN = 2;

        /// <summary>
        /// 共有メモリ個数取得最大値
        /// </summary>
        public const byte GET_MFT_SHARED_MEMORY_COUNT_MAX = 10;

        /// <summary>
        /// 検索ウィンドウレイアウト:X座標
        /// </summary>
        public const int SEARCH_WINDOW_LAYOUT_LEFT = 0;

        /// <summary>
        /// 検索ウィンドウレイアウト:Y座標
        /// </summary>
        public const int SEARCH_WINDOW_LAYOUT_TOP = 0;

        /// <summary>
        /// 検索ウィンドウレイアウト:表示位置スクリーン
        /// </summary>
        public const int SEARCH_WINDOW_LAYOUT_SCREEN = 0;

        /// <summary>
        /// 検索ウィンドウレイアウト:幅
        /// </summary>
        public const int SEARCH_WINDOW_LAYOUT_WIDTH = 800;

        /// <summary>
        /// 検索ウィンドウレイアウト:高さ
        /// </summary>
        public const int SEARCH_WINDOW_LAYOUT_HEIGHT = 500;

        /// <summary>
        /// 検索ウィンドウフォント:フォント設定
        /// </summary>
        public const bool SEARCH_WINDOW_FONT_CUSTOM = false;

        /// <summary>
        /// 検索ウィンドウフォント:フォント名
        /// </summary>
        public const string SEARCH_WINDOW_FONT_NAME = "";

        /// <summary>
        /// 検索ウィンドウフォント:フォントサイズ
        /// </summary>
        public const float SEARCH_WINDOW_FONT_SIZE = 9f;

        /// <summary>
        /// 検索ウィンドウＵＩサイズ
        /// </summary>
        public const int TEXT_SIZE_MAXIMUM = 200;
        /// <summary>
        /// Steps for nSearchWindowTextSize, ordered from TEXT_SIZE_MAXIMUM (200) down to
        /// TEXT_SIZE_MINIMUM (50); TEXT_SIZE_MEDIUM (100) is the field's default.
        /// </summary>
        public const int TEXT_SIZE_LARGE = 150;
        public const int TEXT_SIZE_MEDIUM = 100;
        public const int TEXT_SIZE_SMALL = 75;
        public const int TEXT_SIZE_MINIMUM = 50;

        /// <summary>
        /// 共有ドライブ検索結果の名前の最小幅
        /// </summary>
        public const int SEARCH_PERMISSION_FOLDER_HEADER_NAME_WIDTH = 150;

        /// <summary>
        /// 共有ドライブ検索結果のパスの最小幅
        /// </summary>
        public const int SEARCH_PERMISSION_FOLDER_HEADER_PATH_WIDTH = 250;

        /// <summary>
        /// ネットワークコンピューター検索結果の名前の最小幅
        /// </summary>
        public const int SEARCH_NETWORK_COMPUTER_HEADER_NAME_WIDTH = 400;


        /// <summary>
        /// ListView関連 : カラムの幅 : 名前
        /// </summary>
        public const int LISTVIEW_COLUMN_WIDTH_NAME = 200;

        /// <summary>
        /// ListView関連 : カラムの幅 : フォルダ
        /// </summary>
        public const int LISTVIEW_COLUMN_WIDTH_FOLDER = 200;

        /// <summary>
        /// ListView関連 : カラムの幅 : サイズ
        /// </summary>
        public const int LISTVIEW_COLUMN_WIDTH_SIZE = 100;

        /// <summary>
        /// ListView関連 : カラムの幅 : 時刻
        /// </summary>
        public const int LISTVIEW_COLUMN_WIDTH_TIME = 120;

        /// <summary>
        /// ListView関連 : カラムの幅 : 属性
        /// </summary>
        public const int LISTVIEW_COLUMN_WIDTH_ATTRIBUTE = 70;


        /// <summary>
        /// 表示形式:サムネイル
        /// </summary>
        public const int LISTVIEW_VIEW_TYPE_THUMBNAIL = 1;

        /// <summary>
        /// 表示形式:アイコン
        /// </summary>
        public const int LISTVIEW_VIEW_TYPE_ICON = 2;

        /// <summary>
        /// 表示形式:リスト
        /// </summary>
        public const int LISTVIEW_VIEW_TYPE_LIST = 3;

        /// <summary>
        /// 表示形式:詳細
        /// </summary>
        public const int LISTVIEW_VIEW_TYPE_DETAIL = 4;


        /// <summary>
        /// サムネイルサイズの初期化:幅
        /// </summary>
        public const int LISTVIEW_THUMBNAIL_SIZE_WIDTH_INIT = 256;

        /// <summary>
        /// サムネイルサイズの初期化:高さ
        /// </summary>
        public const int LISTVIEW_THUMBNAIL_SIZE_HEIGHT_INIT = 256;

        /// <summary>
        /// サムネイルサイズの最小(＝アイコンサイズ)
        /// </summary>
        public const int LISTVIEW_THUMBNAIL_SIZE_MIN = 16;

        /// <summary>
        /// サムネイルサイズの最大
        /// </summary>
        public const int LISTVIEW_THUMBNAIL_SIZE_MAX = 65535;

        #endregion

        #region "プロパティ"

        /// <summary>バージョン番号</summary>
        [XmlElement("VersionNumber")]
        public double nVersionNumber = Assembly.GetExecutingAssembly().GetName().Version.Major + Assembly.GetExecutingAssembly().GetName().Version.Minor / 10d + Assembly.GetExecutingAssembly().GetName().Version.Build / 100d;

        /// <summary>インストール日時</summary>
        [XmlElement("InstallDate")]
        public DateTime dtInstallDate = DateTime.Now;

        /// <summary>自動アップデートのチェックをする</summary>
        [XmlElement("UpdateCheck")]
        public Boolean bUpdateCheck = true;


        /// <summary>メッセージファイルのパス</summary>
        [XmlElement("MessageFilePath")]
        public String sMessageFilePath = "";

        /// <summary>MFTファイルを配置するディレクトリ</summary>
        [XmlElement("MftDataFileDirectory")]
        public String sMftDataFileDirectory = "";

        /// <summary>プロセス速度</summary>
        [XmlElement("ProcPerformanceLevel")]
        public PROC_PERFORMANCE_TYPE ProcPerformanceLevel = PROC_PERFORMANCE_TYPE.HIGH;

        /// <summary>共有メモリ個数</summary>
        [XmlElement("SharedMemoryCount")]
        public byte nSharedMemoryCount = GET_MFT_SHARED_MEMORY_COUNT_MAX;

        /// <summary>起動時にドライブ監視状況画面を表示する</summary>
        [XmlElement("DriveStatusWindowsAutoOpen")]
        public Boolean bDriveStatusWindowsAutoOpen = true;

        /// <summary>検索対象ドライブリスト</summary>
        [XmlElement("SearchDriveList")]
        public string[] sSearchDriveList = new string[0];

        /// <summary>非対象ドライブリスト</summary>
        [XmlElement("NoSearchDriveList")]
        public string[] sNoSearchDriveList = new string[0];

        /// <summary>新規ドライブに対する権限付与の『種別』</summary>
        [XmlElement("NewDrivePermissionType")]
        public NEW_DRIVE_PERMISSION_TYPE newDrivePermissionType = NEW_DRIVE_PERMISSION_TYPE.SHOW_DIALOG;

        /// <summary>変更前の検索可否フラグ</summary>
        [XmlElement("BeforeNewDriveEnableFlag")]
        public Boolean bBeforeNewDriveEnableFlag = true;

        /// <summary>収集除外フォルダリスト</summary>
        [XmlElement("IgnoreFolderList")]
        public string[] sIgnoreFolderList = new string[0];


        /// <summary>変換対象文字コードの開始</summary>
        [XmlElement("UserStartConvCode")]
        public UInt16 nUserStartConvCode = 0xF300;


        /// <summary>照合ルールをカスタマイズする</summary>
        [XmlElement("CustomCollateRuleFlag")]
        public bool bCustomCollateRuleFlag;


        /// <summary>起動時に検索ウィンドウを作る</summary>
        [XmlElement("AutoOpenSearchWindow")]
        public Boolean bAutoOpenSearchWindow = true;

        /// <summary>変更前のサイズを使う</summary>
        [XmlElement("BeforeWindowSize")]
        public Boolean bBeforeWindowSize = true;

        /// <summary>検索ウィンドウ表示位置:X座標 </summary>
        [XmlElement("SearchWindowLeft")]
        public int nSearchWindowLeft = SEARCH_WINDOW_LAYOUT_LEFT;

        /// <summary>検索ウィンドウ表示位置:Y座標 </summary>
        [XmlElement("SearchWindowTop")]
        public int nSearchWindowTop = SEARCH_WINDOW_LAYOUT_TOP;

        /// <summary>検索ウィンドウサイズ:幅</summary>
        [XmlElement("SearchWindowWidth")]
        public int nSearchWindowWidth = SEARCH_WINDOW_LAYOUT_WIDTH;

        /// <summary>検索ウィンドウサイズ:高さ</summary>
        [XmlElement("SearchWindowHeight")]
        public int nSearchWindowHeight = SEARCH_WINDOW_LAYOUT_HEIGHT;

        /// <summary>検索ウィンドウサイズ:文字の大きさ</summary>
        [XmlElement("SearchWindowTextSize")]
        public int nSearchWindowTextSize = TEXT_SIZE_MEDIUM;

        /// <summary>フォントを指定する</summary>
        [XmlElement("FontCustom")]
        public bool bFontCustom;

        /// <summary>フォントファミリー名</summary>
        [XmlElement("FontFamilyName")]
        public String sFontFamilyName = "";

        /// <summary>フォントサイズ ※標準は9。</summary>
        [XmlElement("FontSize")]
        public float nFontSize = 9f;


        /// <summary>検索ウィンドウの起動ボタン押下後に開くファイルの実行プログラムのパスのリスト</summary>
        [XmlElement("ProgramPathList")]
        public string[] sProgramPathList = new string[0];


        /// <summary>⇒幅 : 名前</summary>
        [XmlElement("ColumnWidthName")]
        public int nColumnWidthName = LISTVIEW_COLUMN_WIDTH_NAME;

        /// <summary>⇒幅 : フォルダ</summary>
        [XmlElement("ColumnWidthFolder")]
        public int nColumnWidthFolder = LISTVIEW_COLUMN_WIDTH_FOLDER;

        /// <summary>⇒幅 : サイズ</summary>
        [XmlElement("ColumnWidthSize")]
        public int nColumnWidthSize = LISTVIEW_COLUMN_WIDTH_SIZE;

        /// <summary>⇒幅 : 時刻</summary>
        [XmlElement("ColumnWidthTime")]
        public int nColumnWidthTime = LISTVIEW_COLUMN_WIDTH_TIME;

        /// <summary>⇒幅 :属性</summary>
        [XmlElement("ColumnWidthAttribute")]
        public int nColumnWidthAttribute = LISTVIEW_COLUMN_WIDTH_ATTRIBUTE;



        /// <summary>
        /// 検索結果一覧の列番号
        /// ※０から始まる番号
        /// </summary>
        [XmlElement("SortColumn")]
        public int nSortColumn;

        /// <summary>
        /// 検索結果一覧の並べ替え
        /// </summary>
        [XmlElement("SortAsc")]
        public bool bSortAsc = true;



        /// <summary>検索結果画面で使用した検索文字列の履歴</summary>
        [XmlElement("SearchStringHistory")]
        public string[] sSearchStringHistory = new string[0];





        /// <summary>
        /// アップデートチェック状態の保存
        /// </summary>
        [XmlElement("UpdateCheckDate")]
        public DateTime dtUpdateCheckDate = DateTime.Now;

        /// <summary>
        /// アップデートチェック状態の保存
        /// </summary>
        [XmlElement("UpdateCheckStatus")]
        public UPDATE_CHECK_STATUS updateCheckStatus;

        /// <summary>
        /// 最後にチェックしたバージョン情報
        /// </summary>
        [XmlElement("LastCheckVersion")]
        public float nLastCheckVersion;

        /// <summary>
        /// 次回以降の最新バージョン情報案内を省略するフラグ
        /// </summary>
        [XmlElement("NextUpdateInfoSkipFlag")]
        public bool bNextUpdateInfoSkipFlag;

        #endregion

    }

    /// <summary>
    /// Hand-written loader rather than XmlSerializer. A missing, empty or bad element affects only
    /// its own field, and every other field keeps the default from clsServerSetting's initialisers.
    /// </summary>
    public class clsServerSettingLoad
    {
        /// <summary>
        /// 初期化ファイルのロード
        /// </summary>
        /// <param name="sFilePath">設定ファイルのフルパス</param>
        /// <returns></returns>
        public static clsServerSetting LoadFile(string sFilePath)
        {
            // Any exception escaping the reads below, such as a malformed XML file, discards
            // whatever was already read; the catch returns an all-default instance.
            try
            {
                // Its field initialisers are the defaults. Each read below passes the current
                // field value as the fallback, so unread fields stay at these values.
                clsServerSetting settingRet = new clsServerSetting();

                // A null or empty path is not an error; the caller gets the defaults, as it does
                // for a missing file.
                if (string.IsNullOrEmpty(sFilePath) == true)
                {
                    return settingRet;
                }

                if (File.Exists(sFilePath) == false)
                {
                    return settingRet;
                }

                XmlDocument document = new XmlDocument();
                // XmlDocument.Load throws on unreadable or malformed XML, which lands in the catch
                // and yields a default instance.
                document.Load(sFilePath);

                // The default is Major + Minor/10 + Build/100 of the running assembly, so version
                // 2.1.5 gives 2.15. A stored value replaces it only if it parses as a double.
                settingRet.nVersionNumber = (double)GetXmlElementValue(document, "VersionNumber", settingRet.nVersionNumber);
                settingRet.dtInstallDate = (DateTime)GetXmlElementValue(document, "InstallDate", settingRet.dtInstallDate);
                settingRet.bUpdateCheck = (bool)GetXmlElementValue(document, "UpdateCheck", settingRet.bUpdateCheck);
                settingRet.sMessageFilePath = (string)GetXmlElementValue(document, "MessageFilePath", settingRet.sMessageFilePath);
                settingRet.sMftDataFileDirectory = (string)GetXmlElementValue(document, "MftDataFileDirectory", settingRet.sMftDataFileDirectory);

                // The fallback is GET_MFT_SHARED_MEMORY_COUNT_MAX (10). The text must parse as a
                // byte (0 to 255), or the fallback stays.
                settingRet.nSharedMemoryCount = (byte)GetXmlElementValue(document, "SharedMemoryCount", settingRet.nSharedMemoryCount);
                // GetTypeValue has no enum branch, so enum fields are parsed here. Enum.IsDefined
                // with a string matches member names exactly, so numeric text or a misspelt name
                // is skipped. If several elements carry this tag, the last valid one wins.
                foreach (XmlNode node in document.GetElementsByTagName("ProcPerformanceLevel"))
                {
                    if (Enum.IsDefined(typeof(PROC_PERFORMANCE_TYPE), node.InnerText))
                    {
                        settingRet.ProcPerformanceLevel = (PROC_PERFORMANCE_TYPE)Enum.Parse(typeof(PROC_PERFORMANCE_TYPE), node.InnerText);
                    }
                }

                // The tag is looked up anywhere in the document, not only under the ServerSetting
                // root; the first element with this name decides the value.
                settingRet.bDriveStatusWindowsAutoOpen = (bool)GetXmlElementValue(document, "DriveStatusWindowsAutoOpen", settingRet.bDriveStatusWindowsAutoOpen);
                // Each repeated SearchDriveList element adds one entry, and empty elements are
                // dropped. If no non-empty element is found, the empty default array is kept.
                settingRet.sSearchDriveList = (string[])GetXmlElementValue(document, "SearchDriveList", settingRet.sSearchDriveList);
                settingRet.sNoSearchDriveList = (string[])GetXmlElementValue(document, "NoSearchDriveList", settingRet.sNoSearchDriveList);

                settingRet.bBeforeNewDriveEnableFlag = (bool)GetXmlElementValue(document, "BeforeNewDriveEnableFlag", settingRet.bBeforeNewDriveEnableFlag);
                // Same name-only enum parse as ProcPerformanceLevel; an unknown name leaves
                // SHOW_DIALOG in place.
                foreach (XmlNode node in document.GetElementsByTagName("NewDrivePermissionType"))
                {
                    if (Enum.IsDefined(typeof(NEW_DRIVE_PERMISSION_TYPE), node.InnerText))
                    {
                        settingRet.newDrivePermissionType = (NEW_DRIVE_PERMISSION_TYPE)Enum.Parse(typeof(NEW_DRIVE_PERMISSION_TYPE), node.InnerText);
                    }
                }

                settingRet.sIgnoreFolderList = (string[])GetXmlElementValue(document, "IgnoreFolderList", settingRet.sIgnoreFolderList);

                // UInt16.TryParse reads decimal text, so the XML holds, for example, 62208 for
                // 0xF300.
                settingRet.nUserStartConvCode = (UInt16)GetXmlElementValue(document, "UserStartConvCode", settingRet.nUserStartConvCode);
                // Accepted range is 0xE000 to 0xF8FF inclusive. For example, stored text 4096
                // (0x1000) is below it, is logged as "0x1000 → 0xF300" and is reset. The default
                // 0xF300 lies inside the range.
                if (settingRet.nUserStartConvCode < 0xE000 ||
                    settingRet.nUserStartConvCode > 0xF8FF)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "設定情報 変換開始コード範囲外のため調整 : 変換開始コード=0x" + settingRet.nUserStartConvCode.ToString("X") + " → 0x" + ((UInt16)0xF300).ToString("X"));
                    settingRet.nUserStartConvCode = 0xF300;
                }

                settingRet.bCustomCollateRuleFlag = (bool)GetXmlElementValue(document, "CustomCollateRuleFlag", settingRet.bCustomCollateRuleFlag);

                settingRet.bAutoOpenSearchWindow = (bool)GetXmlElementValue(document, "AutoOpenSearchWindow", settingRet.bAutoOpenSearchWindow);
                settingRet.bBeforeWindowSize = (bool)GetXmlElementValue(document, "BeforeWindowSize", settingRet.bBeforeWindowSize);

                settingRet.nSearchWindowLeft = (int)GetXmlElementValue(document, "SearchWindowLeft", settingRet.nSearchWindowLeft);
                settingRet.nSearchWindowTop = (int)GetXmlElementValue(document, "SearchWindowTop", settingRet.nSearchWindowTop);

                settingRet.nSearchWindowWidth = (int)GetXmlElementValue(document, "SearchWindowWidth", settingRet.nSearchWindowWidth);
                settingRet.nSearchWindowHeight = (int)GetXmlElementValue(document, "SearchWindowHeight", settingRet.nSearchWindowHeight);
                settingRet.nSearchWindowTextSize = (int)GetXmlElementValue(document, "SearchWindowTextSize", settingRet.nSearchWindowTextSize);
                settingRet.bFontCustom = (bool)GetXmlElementValue(document, "FontCustom", settingRet.bFontCustom);
                settingRet.sFontFamilyName = (string)GetXmlElementValue(document, "FontFamilyName", settingRet.sFontFamilyName);
                // float.TryParse uses the current culture, so a decimal separator that doesn't
                // match it fails the parse and 9 is kept.
                settingRet.nFontSize = (float)GetXmlElementValue(document, "FontSize", settingRet.nFontSize);

                settingRet.sProgramPathList = (string[])GetXmlElementValue(document, "ProgramPathList", settingRet.sProgramPathList);

                settingRet.nColumnWidthName = (int)GetXmlElementValue(document, "ColumnWidthName", settingRet.nColumnWidthName);
                settingRet.nColumnWidthFolder = (int)GetXmlElementValue(document, "ColumnWidthFolder", settingRet.nColumnWidthFolder);
                settingRet.nColumnWidthSize = (int)GetXmlElementValue(document, "ColumnWidthSize", settingRet.nColumnWidthSize);
                settingRet.nColumnWidthTime = (int)GetXmlElementValue(document, "ColumnWidthTime", settingRet.nColumnWidthTime);
                settingRet.nColumnWidthAttribute = (int)GetXmlElementValue(document, "ColumnWidthAttribute", settingRet.nColumnWidthAttribute);
                // Zero-based column index; the loader does not check it against the number of
                // columns.
                settingRet.nSortColumn = (int)GetXmlElementValue(document, "SortColumn", settingRet.nSortColumn);
                settingRet.bSortAsc = (bool)GetXmlElementValue(document, "SortAsc", settingRet.bSortAsc);

                settingRet.sSearchStringHistory = (string[])GetXmlElementValue(document, "SearchStringHistory", settingRet.sSearchStringHistory);



                // DateTime.TryParse also uses the current culture. An unreadable date keeps
                // DateTime.Now from the fresh instance, not the earlier stored date.
                settingRet.dtUpdateCheckDate = (DateTime)GetXmlElementValue(document, "UpdateCheckDate", settingRet.dtUpdateCheckDate);
                // Same name-only enum parse; when nothing valid is found, the field keeps the
                // enum's zero value.
                foreach (XmlNode node in document.GetElementsByTagName("UpdateCheckStatus"))
                {
                    if (Enum.IsDefined(typeof(UPDATE_CHECK_STATUS), node.InnerText))
                    {
                        settingRet.updateCheckStatus = (UPDATE_CHECK_STATUS)Enum.Parse(typeof(UPDATE_CHECK_STATUS), node.InnerText);
                    }
                }
                // LastCheckVersion is a float, while nVersionNumber is a double; each is parsed
                // with its own branch in GetTypeValue.
                settingRet.nLastCheckVersion = (float)GetXmlElementValue(document, "LastCheckVersion", settingRet.nLastCheckVersion);
                settingRet.bNextUpdateInfoSkipFlag = (bool)GetXmlElementValue(document, "NextUpdateInfoSkipFlag", settingRet.bNextUpdateInfoSkipFlag);

                return settingRet;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());

                // The error is logged with a stack trace, and the caller still gets a usable
                // default object instead of null.
                return new clsServerSetting();
            }
        }

        /// <summary>
        /// 要素値の取得
        /// </summary>
        /// <param name="xmlDocument">XMLドキュメント</param>
        /// <param name="sTagName">タグ名</param>
        /// <param name="objInitValue">初期値</param>
        /// <returns>要素値</returns>
        private static object GetXmlElementValue(XmlDocument xmlDocument, string sTagName, object objInitValue)
        {
            // Returns one value of the same runtime type as objInitValue. Errors never propagate;
            // they are logged and the initial value comes back.
            try
            {
                // The runtime type of the fallback chooses the parse, so objInitValue must be
                // non-null. The string fields satisfy this because they are initialised to "".
                Type type = objInitValue.GetType();
                List<object> listTmp = new List<object>();

                // Searches the whole document by tag name. Scalar types return on the first match;
                // array types keep looping to collect every match.
                foreach (XmlNode node in xmlDocument.GetElementsByTagName(sTagName))
                {
                    // Arrays are built from all matching elements in document order. Blank
                    // elements are skipped, so a list of A, (empty), B yields two entries.
                    if (type == typeof(string[]))
                    {
                        if (string.IsNullOrEmpty(node.InnerText) == false)
                        {
                            listTmp.Add(node.InnerText);
                        }

                        continue;
                    }

                    // Parses the first matching element's child nodes into one folder value and
                    // ignores later matches.
                    if (type == typeof(clsSearchPermissionFolderValue))
                    {
                        return GetSearchPermissionFolderValue(node);
                    }

                    // Each match becomes one element. A null from a failed parse is still added,
                    // so the array length follows the element count.
                    if (type == typeof(clsSearchPermissionFolderValue[]))
                    {
                        listTmp.Add(GetSearchPermissionFolderValue(node));
                        continue;
                    }

                    // The first matching element decides a scalar, even if it is empty or
                    // unparsable, in which case GetTypeValue gives back the fallback.
                    return GetTypeValue(type, node.InnerText, objInitValue);
                }

                // Copies the untyped list into the exact array type, so the caller's cast to
                // string[] or clsSearchPermissionFolderValue[] succeeds.
                if (listTmp.Count > 0)
                {
                    if (type == typeof(string[]))
                    {
                        string[] sRet = new string[listTmp.Count];
                        for (int nCnt = 0; nCnt < sRet.Length; nCnt++)
                        {
                            sRet[nCnt] = (string)listTmp[nCnt];
                        }
                        return sRet;
                    }

                    if (type == typeof(clsSearchPermissionFolderValue[]))
                    {
                        clsSearchPermissionFolderValue[] folderValues = new clsSearchPermissionFolderValue[listTmp.Count];
                        for (int nCnt = 0; nCnt < folderValues.Length; nCnt++)
                        {
                            folderValues[nCnt] = (clsSearchPermissionFolderValue)listTmp[nCnt];
                        }
                        return folderValues;
                    }
                }

                // Reached when no element matched, or an array type found only blank elements; the
                // caller's value is left unchanged.
                return objInitValue;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());

                // A fallback on any failure, including a null objInitValue making GetType throw.
                return objInitValue;
            }
        }

        /// <summary>
        /// 型変換した値を返却
        /// </summary>
        /// <remarks>型変換できなかった場合、初期値を返却する</remarks>
        /// <param name="typeValue">タイプ</param>
        /// <param name="sInnerText">値</param>
        /// <param name="objInitValue">初期値</param>
        /// <returns></returns>
        private static object GetTypeValue(Type typeValue, string sInnerText, object objInitValue)
        {
            // Supports int, string, double, float, bool, DateTime, UInt16 and byte. Any other
            // type, or text that fails to parse, logs an ERROR and returns objInitValue.
            try
            {
                // Empty text means "keep the current value", so an empty element never resets a
                // field to zero, false or "".
                if (string.IsNullOrEmpty(sInnerText) == true)
                {
                    return objInitValue;
                }

                // The branch is picked by exact Type equality, so an enum type or a nullable type
                // matches none of them and falls through to the error log.
                if (typeValue == typeof(int))
                {
                    // TryParse overwrites this seed even on failure. Failure falls through to
                    // return objInitValue, so the seed itself is never returned.
                    int nRet = (int)objInitValue;
                    if (int.TryParse(sInnerText, out nRet))
                    {
                        return nRet;
                    }
                }
                else if (typeValue == typeof(string))
                {
                    // Always true here after the empty check above, so any non-empty string is
                    // returned as is, without trimming.
                    if (string.IsNullOrEmpty(sInnerText) == false)
                    {
                        return sInnerText;
                    }
                }
                else if (typeValue == typeof(double))
                {
                    double dRet = (double)objInitValue;
                    if (double.TryParse(sInnerText, out dRet))
                    {
                        return dRet;
                    }
                }
                else if (typeValue == typeof(float))
                {
                    float fRet = (float)objInitValue;
                    if (float.TryParse(sInnerText, out fRet))
                    {
                        return fRet;
                    }
                }
                else if (typeValue == typeof(bool))
                {
                    bool bRet = (bool)objInitValue;
                    // bool.TryParse accepts only "True" or "False", case-insensitively and with
                    // surrounding whitespace allowed. "1" or "yes" fails and keeps the fallback.
                    if (bool.TryParse(sInnerText, out bRet))
                    {
                        return bRet;
                    }
                }
                else if (typeValue == typeof(DateTime))
                {
                    DateTime dtRet = (DateTime)objInitValue;
                    if (DateTime.TryParse(sInnerText, out dtRet))
                    {
                        return dtRet;
                    }
                }
                else if (typeValue == typeof(UInt16))
                {
                    UInt16 nRet = (UInt16)objInitValue;
                    if (UInt16.TryParse(sInnerText, out nRet))
                    {
                        return nRet;
                    }
                }
                else if(typeValue == typeof(byte))
                {
                    byte bRet = (byte)objInitValue;
                    if (byte.TryParse(sInnerText, out bRet))
                    {
                        return bRet;
                    }
                }

                // Logs the raw text for every failed conversion, including types with no branch,
                // then keeps the fallback.
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "型変換した値を取得エラー : 変換できなかった場合、初期値を返却  変換対象の値=" + sInnerText);
                return objInitValue;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());

                return objInitValue;
            }
        }


        /// <summary>
        /// 子要素の値を取得
        /// </summary>
        /// <param name="node">ルート要素</param>
        /// <param name="sTagName">タグ名</param>
        /// <param name="objInitValue">初期値</param>
        /// <returns></returns>
        private static object GetXmlNodeValue(XmlNode node, string sTagName, object objInitValue)
        {
            // Same idea as GetXmlElementValue, but it looks only at the direct children of node
            // whose Name matches sTagName exactly, not at deeper descendants.
            try
            {
                List<object> listTmp = new List<object>();
                for (int nCnt = 0; nCnt < node.ChildNodes.Count; nCnt++)
                {
                    // Name is the qualified name, so a prefixed element such as x:Path would not
                    // match "Path".
                    if (sTagName.Equals(node.ChildNodes[nCnt].Name))
                    {
                        // For string arrays, the non-empty text of every matching child is
                        // gathered; any other type returns on the first matching child.
                        if (objInitValue.GetType() == typeof(string[]))
                        {
                            if (string.IsNullOrEmpty(node.ChildNodes[nCnt].InnerText) == false)
                            {
                                listTmp.Add(node.ChildNodes[nCnt].InnerText);
                            }
                        }
                        else
                        {
                            return GetTypeValue(objInitValue.GetType(), node.ChildNodes[nCnt].InnerText, objInitValue);
                        }
                    }
                }

                // An array is returned only when at least one non-empty child was found; otherwise
                // the fallback array is kept.
                if (objInitValue.GetType() == typeof(string[]) &&
                    listTmp.Count > 0)
                {
                    string[] sRet = new string[listTmp.Count];
                    for (int nCnt = 0; nCnt < sRet.Length; nCnt++)
                    {
                        sRet[nCnt] = (string)listTmp[nCnt];
                    }
                    return sRet;
                }

                // No matching child, so the caller's default stands.
                return objInitValue;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());

                return objInitValue;
            }
        }

        /// <summary>
        /// 共有ドライブの検索結果を取得
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static clsSearchPermissionFolderValue GetSearchPermissionFolderValue(XmlNode node)
        {
            try
            {
                // Each field falls back to the value this new instance already holds when its
                // child element is missing or empty.
                clsSearchPermissionFolderValue value = new clsSearchPermissionFolderValue();

                // SharedName and Path are read from direct children of the given element, so they
                // must be nested immediately inside it.
                value.sSharedName = (string)GetXmlNodeValue(node, "SharedName", value.sSharedName);
                value.sPath = (string)GetXmlNodeValue(node, "Path", value.sPath);

                return value;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());

                // Null signals a failed parse; GetXmlElementValue passes it on, or stores it as an
                // array element.
                return null;
            }
        }
    }


    /// <summary>
    /// ListView whose DoubleBuffered property always reports true. Painting stays buffered, and
    /// neither designer code nor other code can turn it off.
    /// </summary>
    public class clsDoubleBufferedListView : ListView
    {
        /// <summary>
        /// 画面のチラつき防止
        /// </summary>
        protected override bool DoubleBuffered
        {
            get
            {
                // Hard-wired on, to reduce flicker while items are redrawn.
                return true;
            }
            // Assignments are ignored on purpose, so setting false has no effect.
            set
            {
                // 何もしない。
            }
        }
    }


    /// <summary>
    /// MFTにおけるファイル属性
    /// </summary>
    public class clsMftFileAttribute
    {
        /// <summary>
        /// MFTにおけるファイル属性記号を取得
        /// </summary>
        /// <param name="nFileAttribute">MFTにおけるファイル属性</param>
        /// <returns>MFTにおけるファイル属性記号</returns>
        public static string GetFileAttributeSymbol(UInt16 nFileAttribute)
        {
            // Builds a string of letters, one per set bit, in the fixed order R H S D A C E I L.
            // For example, 0x0021 gives "RA" and 0x0030 gives "DA"; no bits set gives "".
            try
            {
                string strAttribute = "";
                // Each test is independent, so several letters can appear, and bits not listed
                // here add nothing.
                if ((nFileAttribute & 0x0001) == 0x0001) { strAttribute += "R"; }
                if ((nFileAttribute & 0x0002) == 0x0002) { strAttribute += "H"; }
                if ((nFileAttribute & 0x0004) == 0x0004) { strAttribute += "S"; }
                if ((nFileAttribute & 0x0010) == 0x0010) { strAttribute += "D"; }
                if ((nFileAttribute & 0x0020) == 0x0020) { strAttribute += "A"; }
                if ((nFileAttribute & 0x0800) == 0x0800) { strAttribute += "C"; }
                // The 0x4000 letter is added before 0x2000, so the output order follows this code
                // rather than bit value: 0x6000 gives "EI".
                if ((nFileAttribute & 0x4000) == 0x4000) { strAttribute += "E"; }
                if ((nFileAttribute & 0x2000) == 0x2000) { strAttribute += "I"; }
                if ((nFileAttribute & 0x0400) == 0x0400) { strAttribute += "L"; }
                // Letters are appended in place, so the same mask always gives the same string.
                return strAttribute;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return "";
            }
        }


        /// <summary>
        /// フォルダかどうか
        /// </summary>
        /// <param name="nFileAttribute">MFTのファイル属性</param>
        /// <returns></returns>
        public static bool IsDirectory(UInt16 nFileAttribute)
        {
            try
            {
                // Uses the same 0x0010 bit that GetFileAttributeSymbol shows as "D"; other bits do
                // not matter, so 0x0030 is still a directory.
                if ((nFileAttribute & 0x0010) == 0x0010) { return  true; }
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
                return false;
            }
        }
    }

}
