/*
 * Manages the search window's lifetime and keyboard and menu input, and fills result rows lazily
 * in the background. The constructor builds the list view, menus, query panel and layout, then
 * starts a one-second timer that keeps the search controls in step with
 * Program.mftControl.CanSearch(). Closing saves the window bounds, hides the form, clears the
 * shown flag and disposes the timer; closed then releases the result list, the icon list and the
 * icon index map, and Instance() builds a new form once the old one is disposed.
 * RequestFileNameDetail runs a task that reads names and attributes for a band of rows around a
 * requested index, records the changed indices and invalidates the list on the UI thread. Key
 * handlers map Enter, function keys and shortcuts to searches, the query panel and menu commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Messaging;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using common;

namespace TalsaRia
{
    public partial class frmSearchWindow : Form
    {
        /// <summary>
        /// Context menu items are allocated once with the form, so the same instances exist for the
        /// form's whole lifetime.
        /// </summary>
        private ToolStripMenuItem contextMenuItemFileOpen = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemFileProgram = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemFileOpenFileHere = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemFileSend = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemEditCut = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemEditCopy = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemEditCopyPath = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemFileDelete = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemFileRename = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemFileProperty = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuSearchExecute = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuSearchQuery = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuView = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewThumbnail = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewIcon = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewList = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewDetail = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSort = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortName = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortFolder = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortSize = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortDate = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortAttribute = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortAscending = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewSortDescending = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewTextSize = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewTextSizeMaximum = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewTextSizeLarge = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewTextSizeMedium = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewTextSizeSmall = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewTextSizeMinimum = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemViewRefresh = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuViewDriveInfo = new ToolStripMenuItem();
        private ToolStripMenuItem contextMenuItemColumnInit = new ToolStripMenuItem();
        /// <summary>
        /// Nested map from a byte key and then an int key to a folder path string.
        /// </summary>
        private Dictionary<byte, Dictionary<int, string>> dicListViewParentFolderPath = new Dictionary<byte, Dictionary<int, string>>();
        private Dictionary<int, ListViewItem> dicListViewItem = new Dictionary<int, ListViewItem>();
        /// <summary>
        /// Indices of result rows whose detail RequestFileNameDetail has just filled in; the
        /// background task adds to it as each row is read.
        /// </summary>
        private HashSet<int> hashSetUpdateListViewItem = new HashSet<int>();
        /// <summary>
        /// Upper-case extensions added in the constructor (.EXE, .LNK, .ICO, .ICON, .COM), so any
        /// lookup against this list must compare upper-case extensions.
        /// </summary>
        private List<string> sCustomIconExt = new List<string>();
        /// <summary>
        /// Upper-case extensions of runnable files (.EXE, .COM, .LNK, .BAT, .CMD, .VBS, .WSH),
        /// filled in the constructor.
        /// </summary>
        private List<string> sExecuteFileList = new List<string>();
        private int nColumnHeight = -1;
        private string sBeforeSearchFolder = "";
        private object objRetrieveVirtualItem = new object();
        private Dictionary<uint, String> dictionaryPathID = new Dictionary<uint, String>();
        private List<uint> nProgramBrowseMenuID = new List<uint>();
        private Dictionary<string, Bitmap> dictionarySendToProgramIcon = new Dictionary<string, Bitmap>();
        /// <summary>
        /// Items of the window's menu bar, parallel to the context menu items above.
        /// </summary>
        private ToolStripMenuItem menuItemFile = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileOpen = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileProgram = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileOpenFolder = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileSend = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileDelete = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileRename = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileProperty = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemFileClose = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemEdit = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemEditCut = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemEditCopy = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemEditCopyPath = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemEditSelectAll = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemEditInvert = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemView = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortName = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortFolder = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortSize = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortDate = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortAttribute = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortAscending = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSortDescending = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewSort = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewTextSizeMaximum = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewTextSizeLarge = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewTextSizeMedium = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewTextSizeSmall = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewTextSizeMinimum = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewTextSize = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemViewRefresh = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemSearch = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemSearchExecute = new ToolStripMenuItem();
        private ToolStripMenuItem menuItemSearchQuery = new ToolStripMenuItem();
        /// <summary>
        /// Search word that F5 runs again; it is also written to the log after an earlier detail
        /// request has been interrupted.
        /// </summary>
        private string sSearchWordLast = "";
        /// <summary>
        /// Start time of the running detail request; DateTime(0) means none is running, and the
        /// continuation in RequestFileNameDetail resets it to that value.
        /// </summary>
        private DateTime dtRequestFileName = new DateTime(0);
        /// <summary>
        /// Bounds are saved only in Normal state and only when GetBeforeWindowSize() is on, so a
        /// minimized or maximized size never replaces the stored size. The form is then hidden,
        /// bShow is cleared so IsShow() reports it closed, and the timer is disposed so no tick
        /// runs on a closing form. Exceptions are logged and not rethrown, so closing goes on.
        /// </summary>
        private void frmSearchWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (WindowState == FormWindowState.Normal && Program.mainData.GetBeforeWindowSize())
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "検索ウィンドウ位置・サイズ記憶 : (" + Left + "," + Top + ")-(" + Width + "," + Height + ")");
                    Program.mainData.SetSearchWindowLeft(Left);
                    Program.mainData.SetSearchWindowTop(Top);
                    Program.mainData.SetSearchWindowWidth(Width);
                    Program.mainData.SetSearchWindowHeight(Height);
                }
                Visible = false;
                bShow = false;
                // Null check lets this run twice without disposing the timer again.
                if (timerSearchWindow != null)
                {
                    timerSearchWindow.Dispose();
                    timerSearchWindow = null;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Clears the result list, the small icon image list and the icon index map and nulls each
        /// field, so nothing else may touch these on a closed form. Each null check lets the
        /// handler run again without failing.
        /// </summary>
        private void FrmSearchWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (listViewSearchResult != null)
                {
                    listViewSearchResult.Clear();
                    listViewSearchResult = null;
                }
                if (imageSmallIcon != null)
                {
                    imageSmallIcon.Images.Clear();
                    imageSmallIcon = null;
                }
                if (dicSmallIconIndex != null)
                {
                    dicSmallIconIndex.Clear();
                    dicSmallIconIndex = null;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                dtFormActive = default;
            }
        }
        /// <summary>
        /// InitializeComponent must run first, because every Init call below works on the
        /// designer's controls. ToggleQueryPanel(false) starts with the query panel hidden, and the
        /// layout is built for the stored text size. EnableSearch is called only when
        /// Program.mftControl exists; otherwise the controls keep their current state until the
        /// timer sees a change.
        /// </summary>
        public frmSearchWindow()
        {
            InitializeComponent();
            try
            {
                this.Text = Program.messsageData.GetMessage("TEXT_PROGRAM_TITLE");
                this.Icon = MainResource.kodama;
                InitListView();
                InitMenuBar();
                InitContextMenu();
                SettingSearchWordHistory();
                InitQueryPanel();
                ToggleQueryPanel(false);
                SettingSearchWindowLayout(Program.mainData.GetSearchWindowTextSize());
                if (Program.mftControl != null)
                {
                    EnableSearch(Program.mftControl.CanSearch());
                }
                // Entries are upper case, so lookups must upper-case the extension first.
                sCustomIconExt.Add(".EXE");
                sCustomIconExt.Add(".LNK");
                sCustomIconExt.Add(".ICO");
                sCustomIconExt.Add(".ICON");
                sCustomIconExt.Add(".COM");
                sExecuteFileList.Add(".EXE");
                sExecuteFileList.Add(".COM");
                sExecuteFileList.Add(".LNK");
                sExecuteFileList.Add(".BAT");
                sExecuteFileList.Add(".CMD");
                sExecuteFileList.Add(".VBS");
                sExecuteFileList.Add(".WSH");

                // A WinForms timer raises Tick on the UI thread, so timerSearchWindow_Tick can
                // touch controls directly; it fires every 1000 ms until FormClosing disposes it.
                timerSearchWindow = new System.Windows.Forms.Timer();
                timerSearchWindow.Interval = 1000;
                timerSearchWindow.Tick += new EventHandler(timerSearchWindow_Tick);
                timerSearchWindow.Enabled = true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Starts a background read of detail for the rows around nRequestItemIndex and returns
        /// true as soon as the task is queued. It returns false when a request is already running
        /// and began less than 60 seconds ago, when a running request does not end within about 3
        /// seconds, or when an exception is thrown. For example, a request started at 10:00:00
        /// blocks another at 10:00:30 (limit 10:01:00 is later than now), but one at 10:01:05
        /// interrupts it and starts anew.
        /// </summary>
        private bool RequestFileNameDetail(int nRequestItemIndex)
        {
            try
            {
                // A non-null source means an earlier request has not yet reached its continuation,
                // which is the only place that clears it.
                if (ctsRequestFileNameCancel != null)
                {
                    DateTime dtLimit = dtRequestFileName.AddSeconds(60);
                    if (dtLimit.CompareTo(DateTime.Now) > 0)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "前回のファイル名取得要求日時から60秒未満の場合、ファイル名を追加要求しない");
                        return false;
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, "前回ファイル名取得要求中断");
                    // After Cancel the loop polls 30 times at 100 ms, waiting for the continuation
                    // below to dispose and null the source; if it is still set after 3 seconds the
                    // request gives up.
                    ctsRequestFileNameCancel.Cancel();
                    for (int nLoop = 0; nLoop < 30; nLoop++)
                    {
                        if (ctsRequestFileNameCancel == null)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    if (ctsRequestFileNameCancel != null)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "前回ファイル名取得要求中断エラー発生");
                        return false;
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, "前回ファイル名取得要求中断処理完了 : " + sSearchWordLast);
                }
                // The new source and timestamp must be set before Task.Run, because the next call
                // checks them to decide whether this request is still running.
                ctsRequestFileNameCancel = new CancellationTokenSource();
                clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名取得要求開始");
                dtRequestFileName = DateTime.Now;
                Task.Run(() =>
                {
                    // Rows visible in the list plus a margin of 10. Example: client height 400 and
                    // icon height 16 give 25 + 10 = 35, so a request at index 200 reads rows 130
                    // up to but not including 305.
                    int nOldOver = listViewSearchResult.ClientSize.Height / listViewSearchResult.SmallImageList.ImageSize.Height + 10;
                    int nItemFrom = nRequestItemIndex - (nOldOver * 2);
                    // Near the top the band starts at 0; with index 50 and 35 it would start at
                    // -20.
                    if (nItemFrom < 0)
                    {
                        nItemFrom = 0;
                    }
                    int nItemTo = nRequestItemIndex + (nOldOver * 3);
                    // Clamping to the row count keeps the last row in range, since the loop stops
                    // before nItemTo.
                    if (nItemTo >= nListViewDataCount)
                    {
                        nItemTo = nListViewDataCount;
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名取得範囲 : " + nItemFrom + "～" + nItemTo);
                    int nReadMaxSize = 0;
                    ushort nFileAttribute = 0;
                    uint nFileCreateTime = 0;
                    uint nFileUpdateTime = 0;
                    long nFileSize = 0;
                    int nFilePathLength = 0;
                    string sFileName = "";
                    byte[] byteFileExtension = null;
                    int nExtensionBufferSize = 0;
                    // The ref variables are declared once outside the loop, so values left by one
                    // database call are passed into the next.
                    for (int nFileCounter = nItemFrom; nFileCounter < nItemTo; nFileCounter++)
                    {
                        // Skips indices past the array, empty slots and rows that already have
                        // detail, so repeated requests over the same area read only the missing
                        // rows.
                        if (listViewData.Length >= nFileCounter + 1 && listViewData[nFileCounter] != null && !listViewData[nFileCounter].bDetailInfo)
                        {
                            // Index 0 reads the record's main name with GetFileName; any other
                            // index reads that numbered extra name with GetMultiFileName. On
                            // failure only a log line is written and bDetailInfo stays false, so a
                            // later request tries the row again.
                            if (listViewData[nFileCounter].byteMultiFileNameIndex == 0)
                            {
                                if (!Program.mftDatabase.GetFileName(listViewData[nFileCounter].byteDriveID, listViewData[nFileCounter].nMftRecordNo, listViewData[nFileCounter].byteMultiFileNameIndex, ref nReadMaxSize, ref nFileAttribute, ref nFileCreateTime, ref nFileUpdateTime, ref nFileSize, ref nFilePathLength, ref sFileName, ref byteFileExtension, ref nExtensionBufferSize))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "ファイル名取得エラー : " + clsDriveID.GetDriveLetter(listViewData[nFileCounter].byteDriveID) + "  MFTレコード番号=" + listViewData[nFileCounter].nMftRecordNo);
                                }
                                else
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名取得 : " + clsDriveID.GetDriveLetter(listViewData[nFileCounter].byteDriveID) + "  MFTレコード番号=" + listViewData[nFileCounter].nMftRecordNo + "  " + sFileName);
                                    listViewData[nFileCounter].nFileAttribute = nFileAttribute;
                                    listViewData[nFileCounter].nCreateTime = nFileCreateTime;
                                    listViewData[nFileCounter].nUpdateTime = nFileUpdateTime;
                                    listViewData[nFileCounter].nFileSize = nFileSize;
                                    listViewData[nFileCounter].sFileName = sFileName;
                                    // Setting bDetailInfo last marks the row complete only after
                                    // every field has been copied in.
                                    listViewData[nFileCounter].bDetailInfo = true;
                                    this.hashSetUpdateListViewItem.Add(nFileCounter);
                                }
                            }
                            else
                            {
                                if (!Program.mftDatabase.GetMultiFileName(listViewData[nFileCounter].byteDriveID, listViewData[nFileCounter].nMftRecordNo, listViewData[nFileCounter].byteMultiFileNameIndex, ref nFileAttribute, ref nFileCreateTime, ref nFileUpdateTime, ref nFileSize, ref sFileName, ref byteFileExtension, ref nExtensionBufferSize))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "複数ファイル名取得エラー : " + clsDriveID.GetDriveLetter(listViewData[nFileCounter].byteDriveID) + "  MFTレコード番号=" + listViewData[nFileCounter].nMftRecordNo + "  複数ファイル名情報インデックス=" + listViewData[nFileCounter].byteMultiFileNameIndex);
                                }
                                else
                                {
                                    clsLogger.WriteLog(LogLevel.DEBUG, "複数ファイル名取得 : " + clsDriveID.GetDriveLetter(listViewData[nFileCounter].byteDriveID) + "  MFTレコード番号=" + listViewData[nFileCounter].nMftRecordNo + "  複数ファイル名情報インデックス=" + listViewData[nFileCounter].byteMultiFileNameIndex + "  " + sFileName);
                                    listViewData[nFileCounter].nFileAttribute = nFileAttribute;
                                    listViewData[nFileCounter].nCreateTime = nFileCreateTime;
                                    listViewData[nFileCounter].nUpdateTime = nFileUpdateTime;
                                    listViewData[nFileCounter].nFileSize = nFileSize;
                                    listViewData[nFileCounter].sFileName = sFileName;
                                    listViewData[nFileCounter].bDetailInfo = true;
                                    this.hashSetUpdateListViewItem.Add(nFileCounter);
                                }
                            }
                        }
                    }
                    // Drops the last name and extension buffer before the task ends.
                    sFileName = "";
                    byteFileExtension = null;
                    // Invoke runs RefreshSearchResultList on the UI thread and waits for it, so
                    // the list is repainted with the new detail only after every row in the band
                    // has been read.
                    this.Invoke(new RefreshSearchResultListDelegate(RefreshSearchResultList));
                }, ctsRequestFileNameCancel.Token).ContinueWith(task =>
                {
                    // The continuation runs whether the task ran to completion, faulted or was
                    // canceled. It disposes and nulls the source and resets the timestamp to
                    // DateTime(0), which is what the polling loop above waits for and what lets
                    // the next request start without the 60-second limit.
                    if (ctsRequestFileNameCancel != null)
                    {
                        ctsRequestFileNameCancel.Dispose();
                        ctsRequestFileNameCancel = null;
                    }
                    dtRequestFileName = new DateTime(0);
                    clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名取得要求完了");
                });
                // True means a request was queued, not that the rows are already filled.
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
        /// Invalidate only marks the list for repaint; the rows are drawn again on the next paint.
        /// Returns false after logging if the call throws.
        /// </summary>
        private bool RefreshSearchResultList()
        {
            try
            {
                listViewSearchResult.Invalidate();
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
        private int nButtonSize = 32;
        private int nSearchComplateCounter = 3;
        /// <summary>
        /// Activation time is stored in dtFormActive; Deactivate resets it to default, so a default
        /// value means the window is not active.
        /// </summary>
        private void frmSearchWindow_Activated(object sender, EventArgs e)
        {
            try
            {
                dtFormActive = System.DateTime.Now;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                dtFormActive = default;
            }
        }
        private void frmSearchWindow_Deactivate(object sender, EventArgs e)
        {
            try
            {
                dtFormActive = default;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                dtFormActive = default;
            }
        }
        /// <summary>
        /// Reads the static flag that Instance() sets and FormClosing clears.
        /// </summary>
        public static bool IsShow()
        {
            return bShow;
        }
        /// <summary>
        /// When the stored form is disposed a new one is built, but this method does not show it,
        /// so the caller must. A live form is brought forward and the search box gets focus with
        /// its text selected, so typing replaces the old word. bShow is set in both cases, and on
        /// an exception the current stored instance is returned as it is.
        /// </summary>
        public static frmSearchWindow Instance()
        {
            try
            {
                if (instance.IsDisposed)
                {
                    instance = new frmSearchWindow();
                }
                else
                {
                    instance.Activate();
                    instance.comboBoxSearchWord.Focus();
                    instance.comboBoxSearchWord.SelectAll();
                }
                bShow = true;
                return instance;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return instance;
            }
        }
        /// <summary>
        /// bCanSearch holds the last state passed to EnableSearch; the controls are updated only
        /// when CanSearch() differs from it, not on every tick. Nothing changes while
        /// Program.mftControl is null.
        /// </summary>
        private void timerSearchWindow_Tick(object sender, EventArgs e)
        {
            try
            {
                if (Program.mftControl != null && Program.mftControl.CanSearch() != bCanSearch)
                {
                    bCanSearch = !bCanSearch;
                    EnableSearch(bCanSearch);
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Cancels the designer strip's own opening and shows the menu built by ShowContextMenu
        /// instead.
        /// </summary>
        private void contextMenuStripBase_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                ShowContextMenu();
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Leading and trailing spaces are trimmed before searching, the same as Enter in the
        /// search box.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                SearchFileDatabase(comboBoxSearchWord.Text.Trim());
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Shows the query panel when hidden and hides it when shown; Shift+F3 and Ctrl+Q do the
        /// same.
        /// </summary>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            try
            {
                if (!panelQuery.Visible)
                {
                    ToggleQueryPanel(true);
                }
                else
                {
                    ToggleQueryPanel(false);
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// A disabled btnSearch blocks every shortcut below. Key map: Enter opens and Alt+Enter
        /// shows properties, both only when the result list has focus; F1 opens the manual page; F2
        /// copies the path; F3 or Alt+D focuses the search box; Shift+F3 or Ctrl+Q toggles the
        /// query panel; F5 repeats the last search; Delete runs the delete command from any focused
        /// control.
        /// </summary>
        private void frmSearchWindow_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "frmSearchWindow_KeyUp キー押下 : " + listViewSearchResult.SelectedIndices.Count + "件選択");
                if (!btnSearch.Enabled)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "frmSearchWindow_KeyUp キー押下 : 入力不可のため、キー別処理未実施");
                }
                else
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Return:
                            {
                                // Modifiers must equal Alt exactly, so Ctrl+Alt+Enter falls
                                // through to nothing here.
                                if (e.Modifiers == Keys.Alt)
                                {
                                    if (listViewSearchResult.Focused)
                                    {
                                        CustomFunctionProc(this, (uint)MenuTop.ProperyDialog);
                                    }
                                }
                                else
                                {
                                    // Enter in the search box is handled on key down as a search,
                                    // so it is excluded here and one press does not both search
                                    // and open a file.
                                    if (!comboBoxSearchWord.Focused && listViewSearchResult.Focused)
                                    {
                                        CustomFunctionProc(this, (uint)MenuTop.Open);
                                    }
                                }
                                break;
                            }
                        case Keys.F1:
                            {
                                // Process.Start with a web address opens it with the system's
                                // default handler.
                                Process.Start("http://www.manual-site.example/search/manual.html");
                                break;
                            }
                        case Keys.F2:
                            {
                                CustomFunctionProc(this, (uint)MenuTop.CopyPath);
                                break;
                            }
                        case Keys.F3:
                            {
                                if (e.Shift)
                                {
                                    if (!panelQuery.Visible)
                                    {
                                        ToggleQueryPanel(true);
                                    }
                                    else
                                    {
                                        ToggleQueryPanel(false);
                                    }
                                }
                                else
                                {
                                    comboBoxSearchWord.Focus();
                                    comboBoxSearchWord.SelectAll();
                                }
                                break;
                            }
                        case Keys.F5:
                            {
                                // Uses the stored last search word, not the text currently in the
                                // search box.
                                SearchFileDatabase(sSearchWordLast);
                                break;
                            }
                        case Keys.D:
                            {
                                if (e.Modifiers == Keys.Alt)
                                {
                                    comboBoxSearchWord.Focus();
                                    comboBoxSearchWord.SelectAll();
                                }
                                break;
                            }
                        case Keys.Q:
                            {
                                if (e.Control)
                                {
                                    if (!panelQuery.Visible)
                                    {
                                        ToggleQueryPanel(true);
                                    }
                                    else
                                    {
                                        ToggleQueryPanel(false);
                                    }
                                }
                                break;
                            }
                        case Keys.Delete:
                            {
                                CustomFunctionProc(this, (uint)MenuTop.Delete);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Enter in the search box starts a search on key down, before KeyUp runs.
        /// </summary>
        private void frmSearchWindow_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return && comboBoxSearchWord.Focused)
                {
                    SearchFileDatabase(comboBoxSearchWord.Text.Trim());
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// Marks Enter, Escape and character code 17 as handled so the combo box does not process
        /// these characters itself.
        /// </summary>
        private void comboBoxSearchWord_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar.Equals((char)Keys.Enter) || e.KeyChar.Equals((char)Keys.Escape) || e.KeyChar.Equals((char)17))
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        /// <summary>
        /// The Send To and program submenus are rebuilt only when IsUpdateSendToFolder reports a
        /// change against dtSendToUpdateTimeMenu, which it updates by ref; UpdateMenubar runs on
        /// every opening of the menu bar.
        /// </summary>
        private void menuStripSearchWindow_MenuActivate(object sender, EventArgs e)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "menuStripSearchWindow_MenuActivate");
                if (IsUpdateSendToFolder(ref dtSendToUpdateTimeMenu))
                {
                    UpdateSendToMenu(Program.mainData.GetProgramPathList(), ref menuItemFileSend, ref menuItemFileProgram);
                }
                UpdateMenubar();
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
    }
}
