/*
 * Holds the search window's command IDs and the part of the form that shows results and acts on
 * them. The results list is a virtual ListView whose rows are built on demand from listViewData,
 * cached in dicListViewItem, and rebuilt when their index is in hashSetUpdateListViewItem. Every
 * menu item carries its command ID in Tag and routes through menuItem_Click. That handler first
 * checks the dynamic IDs of program-history, browse and Send To items, then the fixed MenuTop
 * values. Commands on the selection go to CustomFunctionProc, which turns selected rows into full
 * paths through dicListViewParentFolderPath. Sort order and column widths live in Program.mainData
 * and are applied by SetListViewHeader.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using common;

namespace TalsaRia
{
    /// <summary>
    /// 検索ウィンドウのメニューコマンドID（メニュー項目のTagに設定する値）
    /// </summary>
    public enum MenuTop : uint
    {
        /// <summary>
        /// Each value is stored as a uint in a menu item's Tag and compared back in menuItem_Click
        /// and CustomFunctionProc. Every value here is below 31000, where the dynamically numbered
        /// menu items start.
        /// </summary>
        Open = 30002,
        OpenFileHere = 30004,
        Delete = 30005,
        Rename = 30006,
        ProperyDialog = 30007,
        Close = 30008,
        Cut = 30010,
        Copy = 30011,
        CopyPath = 30012,
        SelectAll = 30013,
        Invert = 30014,
        // 並び替え（SortName～SortAttributeの順が列番号0～4）
        SortName = 30021,
        SortFolder = 30022,
        SortSize = 30023,
        SortDate = 30024,
        SortAttribute = 30025,
        /// <summary>
        /// SortAsc and SortDesc follow the column entries but are matched by exact comparison, so
        /// they never take part in the column subtraction.
        /// </summary>
        SortAsc = 30026,
        SortDesc = 30027,
        // 文字のサイズ（最大～最小）
        TextSizeMaximum = 30029,
        TextSizeLarge = 30030,
        TextSizeMedium = 30031,
        TextSizeSmall = 30032,
        TextSizeMinimum = 30033,
        Refresh = 30034,
        SearchExecute = 30038,
        SearchQuery = 30039,
        ColumnInit = 30049
    }

    /// <summary>
    /// ツールバー（マウス操作）のコマンドID
    /// </summary>
    public enum ToolbarButtonType : uint
    {
        /// <summary>アプリケーション起動・ファイルを開く（ダブルクリック）</summary>
        TBB_APPLICATION_START_AND_FILE_OPEN = 1
    }

    /// <summary>
    /// 検索ウィンドウ　リストビュー・メニュー・項目操作
    /// </summary>
    public partial class frmSearchWindow : Form
    {
        #region Win32 API（シェル）

        /// <summary>
        /// Sequential Unicode layout matches the shell's wide-character file operation structure,
        /// which SHFileOperation reads field by field, so the field order and types must not
        /// change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            /// <summary>
            /// A C# bool marshals as a 4-byte Win32 BOOL here, matching the native field.
            /// </summary>
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        /// <summary>
        /// This mirrors the shell's wide-character execute structure. Its cbSize must be set to the
        /// marshaled size before each call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        private const uint FO_DELETE = 0x0003;
        /// <summary>
        /// This flag suppresses the shell's own prompt, because CustomFunctionProc asks the user
        /// first.
        /// </summary>
        private const ushort FOF_NOCONFIRMATION = 0x0010;
        /// <summary>
        /// With this flag, deleted items go to the Recycle Bin instead of being removed
        /// permanently.
        /// </summary>
        private const ushort FOF_ALLOWUNDO = 0x0040;
        /// <summary>
        /// This mask lets the "properties" verb be handled by the item's shell menu handlers, which
        /// is what opens the property sheet.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 0x0000000C;
        private const int SW_SHOW = 5;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a failed ShellExecuteEx call
        /// failed.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        #endregion

        #region リストビュー

        /// <summary>
        /// 検索結果リストビュー作成（仮想モード・詳細表示）
        /// </summary>
        private void InitListView()
        {
            try
            {
                // The list is created here, so this must run before SetListViewHeader, which
                // indexes its Columns and dicSmallIconIndex.
                listViewSearchResult = new clsDoubleBufferedListView();
                listViewSearchResult.View = View.Details;
                // In virtual mode no items are stored. Rows come from RetrieveVirtualItem, and
                // VirtualListSize sets how many there are.
                listViewSearchResult.VirtualMode = true;
                listViewSearchResult.FullRowSelect = true;
                // With HideSelection off, the selection stays visible while focus is in the search
                // box or a menu.
                listViewSearchResult.HideSelection = false;
                listViewSearchResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // 右クリックはcontextMenuStripBaseのOpeningで項目／ヘッダー／非選択のメニューに振り分ける
                listViewSearchResult.ContextMenuStrip = contextMenuStripBase;

                // 小さいアイコン：アイコンなし・ソート方向 ※ファイルのアイコンは表示時に追加
                imageSmallIcon = new ImageList();
                // A 32-bit color depth keeps the alpha channel of shell icons.
                imageSmallIcon.ColorDepth = ColorDepth.Depth32Bit;
                imageSmallIcon.ImageSize = new Size(clsSearchWindowConst.LISTVIEW_TYPE_ICON_SIZE_DETAIL, clsSearchWindowConst.LISTVIEW_TYPE_ICON_SIZE_DETAIL);
                imageSmallIcon.Images.Add(MainResource.IconNone);
                imageSmallIcon.Images.Add(MainResource.SortGlyphAsc);
                imageSmallIcon.Images.Add(MainResource.SortGlyphDesc);
                // The three images above were added in the order 0, 1, 2, and these keys record
                // exactly those indexes, so the two lists must be kept in step.
                dicSmallIconIndex = new Dictionary<string, int>();
                dicSmallIconIndex.Add(ICON_NONE_KEY, 0);
                dicSmallIconIndex.Add(SORT_ASC_COLUMN, 1);
                dicSmallIconIndex.Add(SORT_DESC_COLUMN, 2);
                listViewSearchResult.SmallImageList = imageSmallIcon;

                // 列（名前・フォルダ・サイズ・更新日時・属性）※文字と幅はSetListViewHeader
                for (int nColumn = 0; nColumn < clsSearchWindowConst.LISTVIEW_COLUMN_COUNT; nColumn++)
                {
                    // Headers start empty because SetListViewHeader fills in their text and width.
                    listViewSearchResult.Columns.Add("");
                }
                // Only the size column is right-aligned, so the numbers line up.
                listViewSearchResult.Columns[clsSearchWindowConst.LISTVIEW_COLUMN_POS_SIZE].TextAlign = HorizontalAlignment.Right;

                listViewSearchResult.RetrieveVirtualItem += listViewSearchResult_RetrieveVirtualItem;
                listViewSearchResult.ColumnWidthChanged += listViewSearchResult_ColumnWidthChanged;
                listViewSearchResult.KeyUp += listViewSearchResult_KeyUp;
                // Mouse selection has no other handler in this code, so the selected count is
                // refreshed on each mouse release.
                listViewSearchResult.MouseUp += delegate { DisplayStatusBarCount(); };
                listViewSearchResult.MouseDoubleClick += listViewSearchResult_MouseDoubleClick;
                this.Controls.Add(listViewSearchResult);
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 列ヘッダーの文字・幅・ソート方向表示を設定する
        /// </summary>
        private void SetListViewHeader()
        {
            try
            {
                // Both arrays are indexed by column number and must follow the column order name,
                // folder, size, time, attribute.
                string[] sColumnMessageID = { "SEARCHWINDOW_LISTVIEW_COLUMN_NAME", "SEARCHWINDOW_LISTVIEW_COLUMN_FOLDER", "SEARCHWINDOW_LISTVIEW_COLUMN_SIZE", "SEARCHWINDOW_LISTVIEW_COLUMN_TIME", "SEARCHWINDOW_LISTVIEW_COLUMN_ATTRIBUTE" };
                int[] nColumnWidth = { Program.mainData.GetColumnWidthName(), Program.mainData.GetColumnWidthFolder(), Program.mainData.GetColumnWidthSize(), Program.mainData.GetColumnWidthTime(), Program.mainData.GetColumnWidthAttribute() };
                // The stored sort column is an index from 0 to 4. The glyph goes only on the
                // column that matches it.
                int nSortColumn = Program.mainData.GetSortColumn();
                for (int nColumn = 0; nColumn < clsSearchWindowConst.LISTVIEW_COLUMN_COUNT; nColumn++)
                {
                    ColumnHeader columnHeader = listViewSearchResult.Columns[nColumn];
                    columnHeader.Text = Program.messsageData.GetMessage(sColumnMessageID[nColumn]);
                    columnHeader.Width = nColumnWidth[nColumn];
                    // ソート列だけ昇順／降順のマークを付ける
                    if (nColumn == nSortColumn)
                    {
                        // Setting ImageIndex on a header draws the image from SmallImageList, here
                        // the ascending or descending glyph.
                        columnHeader.ImageIndex = dicSmallIconIndex[Program.mainData.GetSortAsc() ? SORT_ASC_COLUMN : SORT_DESC_COLUMN];
                    }
                    else
                    {
                        columnHeader.ImageIndex = dicSmallIconIndex[ICON_NONE_KEY];
                    }
                }
                // ヘッダーの高さ（右クリック位置の判定と「見つかりません」表示位置に使う）
                nColumnHeight = listViewSearchResult.Font.Height + 8;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 列幅変更：設定に記憶する
        /// </summary>
        private void listViewSearchResult_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            try
            {
                // Each new width is written straight to Program.mainData, so the next
                // SetListViewHeader call restores it. Any index outside the five columns is
                // ignored.
                int nWidth = listViewSearchResult.Columns[e.ColumnIndex].Width;
                switch (e.ColumnIndex)
                {
                    case clsSearchWindowConst.LISTVIEW_COLUMN_POS_NAME: Program.mainData.SetColumnWidthName(nWidth); break;
                    case clsSearchWindowConst.LISTVIEW_COLUMN_POS_FOLDER: Program.mainData.SetColumnWidthFolder(nWidth); break;
                    case clsSearchWindowConst.LISTVIEW_COLUMN_POS_SIZE: Program.mainData.SetColumnWidthSize(nWidth); break;
                    case clsSearchWindowConst.LISTVIEW_COLUMN_POS_TIME: Program.mainData.SetColumnWidthTime(nWidth); break;
                    case clsSearchWindowConst.LISTVIEW_COLUMN_POS_ATTRIBUTE: Program.mainData.SetColumnWidthAttribute(nWidth); break;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 仮想リストの行を作成する
        /// </summary>
        /// <remarks>
        /// 詳細情報（ファイル名等）がまだ無い行はRequestFileNameDetailで取得を要求し、取得後の再描画で作り直す。
        /// </remarks>
        private void listViewSearchResult_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            try
            {
                // The lock serializes access to dicListViewItem and hashSetUpdateListViewItem with
                // any other code that takes objRetrieveVirtualItem.
                lock (objRetrieveVirtualItem)
                {
                    ListViewItem item;
                    // 作成済みで更新の無い行はそのまま使う
                    if (dicListViewItem.TryGetValue(e.ItemIndex, out item) && !hashSetUpdateListViewItem.Contains(e.ItemIndex))
                    {
                        e.Item = item;
                        return;
                    }
                    // Clearing the mark before rebuilding means a row that was marked once is
                    // rebuilt once. Removing an index that is not present does nothing.
                    hashSetUpdateListViewItem.Remove(e.ItemIndex);

                    // listViewData must have an entry for every index below VirtualListSize, or
                    // this throws and the catch below returns an empty row.
                    clsListViewValue value = listViewData[e.ItemIndex];
                    string[] sSubItem = new string[clsSearchWindowConst.LISTVIEW_COLUMN_COUNT];
                    for (int nColumn = 0; nColumn < sSubItem.Length; nColumn++)
                    {
                        sSubItem[nColumn] = "";
                    }
                    // Every cell starts as an empty string, and the row shows the blank icon until
                    // its details are known.
                    item = new ListViewItem(sSubItem, dicSmallIconIndex[ICON_NONE_KEY]);
                    // A row without details is not cached, so each redraw asks again until
                    // bDetailInfo becomes true.
                    if (!value.bDetailInfo)
                    {
                        // 詳細情報取得要求（取得後に再描画される）
                        RequestFileNameDetail(e.ItemIndex);
                        e.Item = item;
                        return;
                    }

                    string sFolder = "";
                    Dictionary<int, string> dicFolderPath;
                    // The folder comes from a two-level lookup: drive ID, then parent MFT record
                    // number. If the drive is unknown, sFolder stays empty. If the drive is known
                    // but the record is not, TryGetValue sets sFolder to null, which the
                    // concatenation below treats as empty.
                    if (dicListViewParentFolderPath.TryGetValue(value.byteDriveID, out dicFolderPath))
                    {
                        dicFolderPath.TryGetValue(value.nParentMftRecordNo, out sFolder);
                    }
                    bool bFolder = clsMftFileAttribute.IsDirectory(value.nFileAttribute);
                    item.SubItems[clsSearchWindowConst.LISTVIEW_COLUMN_POS_NAME].Text = value.sFileName;
                    item.SubItems[clsSearchWindowConst.LISTVIEW_COLUMN_POS_FOLDER].Text = sFolder;
                    // Folders leave the size cell blank.
                    if (!bFolder)
                    {
                        // サイズはKB単位（切り上げ）
                        item.SubItems[clsSearchWindowConst.LISTVIEW_COLUMN_POS_SIZE].Text = string.Format("{0:#,0} KB", (value.nFileSize + 1023) / 1024);
                    }
                    // The stored time is decoded by clsShortDateTime and shown to the minute.
                    item.SubItems[clsSearchWindowConst.LISTVIEW_COLUMN_POS_TIME].Text = clsShortDateTime.GetDateTime(value.nUpdateTime).ToString("yyyy/MM/dd HH:mm");
                    item.SubItems[clsSearchWindowConst.LISTVIEW_COLUMN_POS_ATTRIBUTE].Text = clsMftFileAttribute.GetFileAttributeSymbol(value.nFileAttribute);
                    // The full path matters only for the icon key and the shell icon lookup.
                    item.ImageIndex = GetSmallIconIndex(sFolder + Path.DirectorySeparatorChar + value.sFileName, bFolder);
                    // Only completed rows are cached, and later requests return this same object
                    // until the index is marked for update.
                    dicListViewItem[e.ItemIndex] = item;
                    e.Item = item;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
                // 行が無いとリストビューが例外になるため空行を返す
                e.Item = new ListViewItem(new string[clsSearchWindowConst.LISTVIEW_COLUMN_COUNT]);
            }
        }

        /// <summary>
        /// 小さいアイコンのインデックスを取得する（フォルダ共通・拡張子毎・実行ファイル等はファイル毎）
        /// </summary>
        private int GetSmallIconIndex(string sPath, bool bFolder)
        {
            // Path.GetExtension includes the dot, so both "b.txt" and "d.TXT" give ".TXT" and
            // share one icon.
            string sExtension = Path.GetExtension(sPath).ToUpper();
            // Folders share one key. Extensions listed in sCustomIconExt are keyed by the full
            // path, so each such file gets its own icon. Other files share a key per extension,
            // and files without an extension use the default file key.
            string sKey = bFolder ? DEFAULT_FOLDER_ICON_KEY : (sCustomIconExt.Contains(sExtension) ? sPath : (sExtension.Length > 0 ? sExtension : DEFAULT_FILE_ICON_KEY));
            // The shell is asked only the first time a key is seen. Later calls are a dictionary
            // lookup.
            if (!dicSmallIconIndex.ContainsKey(sKey))
            {
                // シェルから取得できない場合はアイコンなし
                Icon icon = clsDefaultIcon.GetExtraLargeIcon(sPath);
                if (icon == null)
                {
                    // A failed lookup is remembered as the blank icon, so the shell is not asked
                    // again for this key.
                    dicSmallIconIndex.Add(sKey, dicSmallIconIndex[ICON_NONE_KEY]);
                }
                else
                {
                    imageSmallIcon.Images.Add(icon);
                    // A newly added image takes the last index, which is Count - 1.
                    dicSmallIconIndex.Add(sKey, imageSmallIcon.Images.Count - 1);
                }
            }
            return dicSmallIconIndex[sKey];
        }

        /// <summary>
        /// 選択件数をステータスバーに表示する
        /// </summary>
        private void DisplayStatusBarCount()
        {
            try
            {
                toolStripStatusLabelStatus.Text = Program.messsageData.GetMessage("SEARCHWINDOW_ITEM_SELECTED", listViewSearchResult.SelectedIndices.Count);
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 選択中の項目のフルパス一覧（詳細情報未取得の行は含まない）
        /// </summary>
        private List<string> GetSelectedPathList()
        {
            // Rows whose file name is not loaded yet are skipped, so the list can be shorter than
            // the selection.
            List<string> listPath = new List<string>();
            foreach (int nIndex in listViewSearchResult.SelectedIndices)
            {
                clsListViewValue value = listViewData[nIndex];
                if (string.IsNullOrEmpty(value.sFileName))
                {
                    continue;
                }
                // These indexers throw if the folder maps lack the drive or the record. That
                // exception reaches the caller's catch.
                listPath.Add(dicListViewParentFolderPath[value.byteDriveID][value.nParentMftRecordNo] + Path.DirectorySeparatorChar + value.sFileName);
            }
            return listPath;
        }

        #endregion

        #region メニュー

        /// <summary>
        /// メニュー項目に文字・コマンドID・クリック処理を設定する
        /// </summary>
        private void SetMenuCommand(ToolStripMenuItem menuItem, string sMessageID, MenuTop command)
        {
            // The command is stored in Tag as a uint, and menuItem_Click reads it back the same
            // way.
            menuItem.Text = Program.messsageData.GetMessage(sMessageID);
            menuItem.Tag = (uint)command;
            menuItem.Click += menuItem_Click;
        }

        /// <summary>
        /// メニューバー作成（ファイル・編集・表示・検索）
        /// </summary>
        private void InitMenuBar()
        {
            try
            {
                // Only the top level is cleared before the four menus are re-added.
                menuStripSearchWindow.Items.Clear();

                // ファイル
                menuItemFile.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE");
                SetMenuCommand(menuItemFileOpen, "SEARCHWINDOW_MENU_FILE_OPEN", MenuTop.Open);
                // The program and Send To submenus get only their text here, because
                // UpdateSendToMenu fills their items.
                menuItemFileProgram.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_PROGRAM");
                SetMenuCommand(menuItemFileOpenFolder, "SEARCHWINDOW_MENU_FILE_OPEN_FILE_HERE", MenuTop.OpenFileHere);
                menuItemFileSend.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_SEND");
                SetMenuCommand(menuItemFileDelete, "SEARCHWINDOW_MENU_FILE_DELETE", MenuTop.Delete);
                SetMenuCommand(menuItemFileRename, "SEARCHWINDOW_MENU_FILE_RENAME", MenuTop.Rename);
                SetMenuCommand(menuItemFileProperty, "SEARCHWINDOW_MENU_FILE_PROPERTY", MenuTop.ProperyDialog);
                SetMenuCommand(menuItemFileClose, "SEARCHWINDOW_MENU_FILE_CLOSE", MenuTop.Close);
                menuItemFile.DropDownItems.AddRange(new ToolStripItem[] { menuItemFileOpen, menuItemFileProgram, menuItemFileOpenFolder, menuItemFileSend, new ToolStripSeparator(), menuItemFileDelete, menuItemFileRename, menuItemFileProperty, new ToolStripSeparator(), menuItemFileClose });

                // 編集
                menuItemEdit.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_EDIT");
                SetMenuCommand(menuItemEditCut, "SEARCHWINDOW_MENU_EDIT_CUT", MenuTop.Cut);
                SetMenuCommand(menuItemEditCopy, "SEARCHWINDOW_MENU_EDIT_COPY", MenuTop.Copy);
                SetMenuCommand(menuItemEditCopyPath, "SEARCHWINDOW_MENU_EDIT_COPY_PATH", MenuTop.CopyPath);
                SetMenuCommand(menuItemEditSelectAll, "SEARCHWINDOW_MENU_EDIT_SELECT_ALL", MenuTop.SelectAll);
                SetMenuCommand(menuItemEditInvert, "SEARCHWINDOW_MENU_EDIT_INVERT", MenuTop.Invert);
                menuItemEdit.DropDownItems.AddRange(new ToolStripItem[] { menuItemEditCut, menuItemEditCopy, menuItemEditCopyPath, new ToolStripSeparator(), menuItemEditSelectAll, menuItemEditInvert });

                // 表示
                menuItemView.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW");
                menuItemViewSort.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT");
                SetMenuCommand(menuItemViewSortName, "SEARCHWINDOW_MENU_VIEW_SORT_NAME", MenuTop.SortName);
                SetMenuCommand(menuItemViewSortFolder, "SEARCHWINDOW_MENU_VIEW_SORT_FOLDER", MenuTop.SortFolder);
                SetMenuCommand(menuItemViewSortSize, "SEARCHWINDOW_MENU_VIEW_SORT_SIZE", MenuTop.SortSize);
                SetMenuCommand(menuItemViewSortDate, "SEARCHWINDOW_MENU_VIEW_SORT_DATE", MenuTop.SortDate);
                SetMenuCommand(menuItemViewSortAttribute, "SEARCHWINDOW_MENU_VIEW_SORT_ATTRIBUTE", MenuTop.SortAttribute);
                SetMenuCommand(menuItemViewSortAscending, "SEARCHWINDOW_MENU_VIEW_SORT_ASC", MenuTop.SortAsc);
                SetMenuCommand(menuItemViewSortDescending, "SEARCHWINDOW_MENU_VIEW_SORT_DESC", MenuTop.SortDesc);
                menuItemViewSort.DropDownItems.AddRange(new ToolStripItem[] { menuItemViewSortName, menuItemViewSortFolder, menuItemViewSortSize, menuItemViewSortDate, menuItemViewSortAttribute, new ToolStripSeparator(), menuItemViewSortAscending, menuItemViewSortDescending });
                menuItemViewTextSize.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE");
                SetMenuCommand(menuItemViewTextSizeMaximum, "SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MAXIMUM", MenuTop.TextSizeMaximum);
                SetMenuCommand(menuItemViewTextSizeLarge, "SEARCHWINDOW_MENU_VIEW_TEXTSIZE_LARGE", MenuTop.TextSizeLarge);
                SetMenuCommand(menuItemViewTextSizeMedium, "SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MEDIUM", MenuTop.TextSizeMedium);
                SetMenuCommand(menuItemViewTextSizeSmall, "SEARCHWINDOW_MENU_VIEW_TEXTSIZE_SMALL", MenuTop.TextSizeSmall);
                SetMenuCommand(menuItemViewTextSizeMinimum, "SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MINIMUM", MenuTop.TextSizeMinimum);
                menuItemViewTextSize.DropDownItems.AddRange(new ToolStripItem[] { menuItemViewTextSizeMaximum, menuItemViewTextSizeLarge, menuItemViewTextSizeMedium, menuItemViewTextSizeSmall, menuItemViewTextSizeMinimum });
                SetMenuCommand(menuItemViewRefresh, "SEARCHWINDOW_MENU_VIEW_REFRESH", MenuTop.Refresh);
                menuItemView.DropDownItems.AddRange(new ToolStripItem[] { menuItemViewSort, menuItemViewTextSize, menuItemViewRefresh });

                // 検索
                menuItemSearch.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_SEARCH");
                SetMenuCommand(menuItemSearchExecute, "SEARCHWINDOW_MENU_SEARCH_EXECUTE", MenuTop.SearchExecute);
                SetMenuCommand(menuItemSearchQuery, "SEARCHWINDOW_MENU_SEARCH_QUERY", MenuTop.SearchQuery);
                menuItemSearch.DropDownItems.AddRange(new ToolStripItem[] { menuItemSearchExecute, menuItemSearchQuery });

                menuStripSearchWindow.Items.AddRange(new ToolStripItem[] { menuItemFile, menuItemEdit, menuItemView, menuItemSearch });
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// メニューバー表示直前の更新（選択状態による有効／無効、並び替えのチェック）
        /// </summary>
        private void UpdateMenubar()
        {
            try
            {
                int nSelectCount = listViewSearchResult.SelectedIndices.Count;
                foreach (ToolStripMenuItem menuItem in new ToolStripMenuItem[] { menuItemFileOpen, menuItemFileProgram, menuItemFileOpenFolder, menuItemFileSend, menuItemFileDelete, menuItemFileProperty, menuItemEditCut, menuItemEditCopy, menuItemEditCopyPath })
                {
                    // These items act on the selection, so they are enabled only when at least one
                    // row is selected. Select all, invert and the view items stay enabled.
                    menuItem.Enabled = (nSelectCount > 0);
                }
                // 名前の変更は1件選択時のみ
                menuItemFileRename.Enabled = (nSelectCount == 1);

                int nSortColumn = Program.mainData.GetSortColumn();
                // Column numbers 0 to 4 match SortName to SortAttribute minus SortName.
                menuItemViewSortName.Checked = (nSortColumn == 0);
                menuItemViewSortFolder.Checked = (nSortColumn == 1);
                menuItemViewSortSize.Checked = (nSortColumn == 2);
                menuItemViewSortDate.Checked = (nSortColumn == 3);
                menuItemViewSortAttribute.Checked = (nSortColumn == 4);
                menuItemViewSortAscending.Checked = Program.mainData.GetSortAsc();
                menuItemViewSortDescending.Checked = !Program.mainData.GetSortAsc();
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 送るフォルダが前回確認時から変更されたか
        /// </summary>
        /// <param name="dtUpdateTime">前回確認時の送るフォルダ更新日時（変更時は更新する）</param>
        /// <returns>true:変更あり（メニュー作り直し） false:変更なし</returns>
        private bool IsUpdateSendToFolder(ref DateTime dtUpdateTime)
        {
            try
            {
                // The folder's last write time is compared with the caller's stored value. A
                // caller holding the default DateTime, as menuItem_Click sets after a history
                // change, always sees a difference and a rebuild.
                string sSendToFolder = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
                // 送るフォルダなしはMaxValue（初回のみ作成する）
                DateTime dtSendToFolder = Directory.Exists(sSendToFolder) ? Directory.GetLastWriteTime(sSendToFolder) : DateTime.MaxValue;
                if (dtSendToFolder == dtUpdateTime)
                {
                    return false;
                }
                dtUpdateTime = dtSendToFolder;
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
                // On an error the stored time is left as it was, and no rebuild is requested.
                return false;
            }
        }

        /// <summary>
        /// 「プログラムから開く」と「送る」のサブメニューを作り直す
        /// </summary>
        private void UpdateSendToMenu(string[] sProgramPathList, ref ToolStripMenuItem menuItemSend, ref ToolStripMenuItem menuItemProgram)
        {
            try
            {
                // プログラムから開く：履歴（最大件数まで）＋プログラムを選択して開く
                menuItemProgram.DropDownItems.Clear();
                foreach (string sProgramPath in sProgramPathList)
                {
                    if (menuItemProgram.DropDownItems.Count >= clsSearchWindowConst.MAX_PROGRAM_HISTORY)
                    {
                        break;
                    }
                    menuItemProgram.DropDownItems.Add(CreatePathMenuItem(sProgramPath, Path.GetFileNameWithoutExtension(sProgramPath)));
                }
                // The separator is added only when history exists, so an empty history shows just
                // the browse item.
                if (menuItemProgram.DropDownItems.Count > 0)
                {
                    menuItemProgram.DropDownItems.Add(new ToolStripSeparator());
                }
                // Browse IDs come from the same counter as path items. With 3 path IDs and 1
                // browse ID already taken, this gives 31004. Neither collection is cleared here,
                // so IDs from earlier builds keep working.
                uint nBrowseMenuID = 31000 + (uint)(dictionaryPathID.Count + nProgramBrowseMenuID.Count);
                // Recording the ID lets menuItem_Click recognize it as browse before looking up
                // paths.
                nProgramBrowseMenuID.Add(nBrowseMenuID);
                ToolStripMenuItem menuItemBrowse = new ToolStripMenuItem(Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_PROGRAM_BROWSE"));
                menuItemBrowse.Tag = nBrowseMenuID;
                menuItemBrowse.Click += menuItem_Click;
                menuItemProgram.DropDownItems.Add(menuItemBrowse);

                // 送る：ユーザーの送るフォルダの項目（隠しファイルを除く）
                menuItemSend.DropDownItems.Clear();
                string sSendToFolder = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
                if (Directory.Exists(sSendToFolder))
                {
                    // Each visible file in the user's Send To folder becomes an item that launches
                    // that file with the selection as arguments.
                    foreach (FileInfo fileInfo in new DirectoryInfo(sSendToFolder).GetFiles())
                    {
                        if ((fileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        {
                            menuItemSend.DropDownItems.Add(CreatePathMenuItem(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.Name)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 選択項目をパラメータにして起動するプログラム（送る先）のメニュー項目を作る
        /// </summary>
        private ToolStripMenuItem CreatePathMenuItem(string sPath, string sText)
        {
            // The ID is registered before anything else, so the next call gets the next number.
            // With 5 path IDs and 2 browse IDs this item gets 31007.
            uint nMenuID = 31000 + (uint)(dictionaryPathID.Count + nProgramBrowseMenuID.Count);
            dictionaryPathID.Add(nMenuID, sPath);
            // Icons are cached per path across rebuilds. A null is cached when the shell gives no
            // icon, and the item then shows no image.
            if (!dictionarySendToProgramIcon.ContainsKey(sPath))
            {
                Icon icon = clsDefaultIcon.GetExtraLargeIcon(sPath);
                dictionarySendToProgramIcon.Add(sPath, icon == null ? null : icon.ToBitmap());
            }
            ToolStripMenuItem menuItem = new ToolStripMenuItem(sText, dictionarySendToProgramIcon[sPath]);
            menuItem.Tag = nMenuID;
            menuItem.Click += menuItem_Click;
            return menuItem;
        }

        /// <summary>
        /// メニュー項目クリック（メニューバー・コンテキストメニュー共通、Tagがコマンド）
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Tag must hold a boxed uint. Every item wired to this handler gets one from
                // SetMenuCommand, UpdateSendToMenu or CreatePathMenuItem.
                uint nCommandID = (uint)((ToolStripItem)sender).Tag;
                clsLogger.WriteLog(LogLevel.DEBUG, "メニュー選択 : " + nCommandID.ToString());

                // プログラムを選択して開く
                if (nProgramBrowseMenuID.Contains(nCommandID))
                {
                    OpenFileDialog dlgProgram = new OpenFileDialog();
                    dlgProgram.Filter = Program.messsageData.GetMessage("SEARCHWINDOW_PROGRAM_BROWSE_FILTER");
                    dlgProgram.Title = Program.messsageData.GetMessage("SEARCHWINDOW_PROGRAM_BROWSE_TITLE");
                    if (dlgProgram.ShowDialog(this) == DialogResult.OK)
                    {
                        // The chosen program joins the history, and it is started with the current
                        // selection as its arguments.
                        Program.mainData.AddProgramPathList(dlgProgram.FileName);
                        // 履歴が変わったので次回表示時に両メニューを作り直す
                        dtSendToUpdateTimeMenu = new DateTime();
                        dtSendToUpdateTimeContextMenu = new DateTime();
                        StartProgram(dlgProgram.FileName);
                    }
                    return;
                }
                // プログラムから開く・送る
                if (dictionaryPathID.ContainsKey(nCommandID))
                {
                    StartProgram(dictionaryPathID[nCommandID]);
                    return;
                }

                switch ((MenuTop)nCommandID)
                {
                    case MenuTop.SortName:
                    case MenuTop.SortFolder:
                    case MenuTop.SortSize:
                    case MenuTop.SortDate:
                    case MenuTop.SortAttribute:
                    case MenuTop.SortAsc:
                    case MenuTop.SortDesc:
                        // Asc and Desc set only the direction. The column commands set the column
                        // as command minus SortName, so SortSize gives 2.
                        if (nCommandID == (uint)MenuTop.SortAsc || nCommandID == (uint)MenuTop.SortDesc)
                        {
                            Program.mainData.SetSortAsc(nCommandID == (uint)MenuTop.SortAsc);
                        }
                        else
                        {
                            Program.mainData.SetSortColumn((int)(nCommandID - (uint)MenuTop.SortName));
                        }
                        // The header is refreshed so the glyph moves to the new sort column or
                        // direction.
                        SetListViewHeader();
                        // 検索結果の並びはデータベース検索で決まるため、結果があれば再検索する
                        if (listViewSearchResult.VirtualListSize > 0)
                        {
                            // The last search word is run again, so the list comes back in the new
                            // order.
                            SearchFileDatabase(sSearchWordLast);
                        }
                        break;
                    case MenuTop.TextSizeMaximum:
                    case MenuTop.TextSizeLarge:
                    case MenuTop.TextSizeMedium:
                    case MenuTop.TextSizeSmall:
                    case MenuTop.TextSizeMinimum:
                        {
                            // 最大～最小 = 200/150/100/75/50(%)、レイアウトで消える入力文字は戻す
                            string sSearchWord = comboBoxSearchWord.Text;
                            // The array index is the command minus TextSizeMaximum. TextSizeSmall
                            // gives 3, which picks 75.
                            SettingSearchWindowLayout(new int[] { 200, 150, 100, 75, 50 }[nCommandID - (uint)MenuTop.TextSizeMaximum]);
                            comboBoxSearchWord.Text = sSearchWord;
                            break;
                        }
                    case MenuTop.Refresh:
                        // Refresh reruns the last executed word, while SearchExecute uses the
                        // current trimmed text in the box.
                        SearchFileDatabase(sSearchWordLast);
                        break;
                    case MenuTop.SearchExecute:
                        SearchFileDatabase(comboBoxSearchWord.Text.Trim());
                        break;
                    case MenuTop.SearchQuery:
                        ToggleQueryPanel(!panelQuery.Visible);
                        break;
                    case MenuTop.ColumnInit:
                        // 列幅の初期値（clsMainData.InitSearchWindowLayoutと同じ）
                        Program.mainData.SetColumnWidthName(200);
                        Program.mainData.SetColumnWidthFolder(200);
                        Program.mainData.SetColumnWidthSize(100);
                        Program.mainData.SetColumnWidthTime(120);
                        Program.mainData.SetColumnWidthAttribute(70);
                        // The default widths are saved first and then applied right away through
                        // SetListViewHeader.
                        SetListViewHeader();
                        break;
                    case MenuTop.Close:
                        this.Close();
                        break;
                    case MenuTop.SelectAll:
                    case MenuTop.Invert:
                        // SelectAll adds every index. Invert removes each selected index and adds
                        // the rest. With three rows and row 1 selected, Invert leaves rows 0 and 2
                        // selected.
                        for (int nIndex = 0; nIndex < listViewSearchResult.VirtualListSize; nIndex++)
                        {
                            if (nCommandID == (uint)MenuTop.Invert && listViewSearchResult.SelectedIndices.Contains(nIndex))
                            {
                                listViewSearchResult.SelectedIndices.Remove(nIndex);
                            }
                            else
                            {
                                listViewSearchResult.SelectedIndices.Add(nIndex);
                            }
                        }
                        DisplayStatusBarCount();
                        break;
                    default:
                        // 選択項目に対する操作
                        CustomFunctionProc(this, nCommandID);
                        break;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        #endregion

        #region 選択項目の操作

        /// <summary>
        /// 選択項目をパラメータにしてプログラム（送る先）を起動する
        /// </summary>
        private void StartProgram(string sProgramPath)
        {
            try
            {
                // Each path is quoted and followed by a space, and the trailing space is trimmed.
                // Paths a and b become "\"a\" \"b\"". With nothing selected, the program starts
                // with no arguments.
                string sParameter = "";
                foreach (string sPath in GetSelectedPathList())
                {
                    sParameter += "\"" + sPath + "\" ";
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "プログラム起動 : " + sProgramPath + " " + sParameter);
                ProcessStartInfo startInfo = new ProcessStartInfo(sProgramPath, sParameter.Trim());
                // Shell execute lets Send To shortcuts and documents be launched, as well as
                // executables.
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 選択項目に対するコマンド実行（メニュー・キー・ダブルクリック・エクスプローラーメニューの独自項目）
        /// </summary>
        /// <param name="owner">検索ウィンドウ</param>
        /// <param name="nCommandID">MenuTop／ToolbarButtonTypeの値</param>
        internal static void CustomFunctionProc(IWin32Window owner, uint nCommandID)
        {
            try
            {
                // The method is static, but owner must be a frmSearchWindow. Any other owner makes
                // this cast throw, and the catch logs it.
                frmSearchWindow form = (frmSearchWindow)owner;
                List<string> listPath = form.GetSelectedPathList();
                clsLogger.WriteLog(LogLevel.DEBUG, "コマンド実行 : " + nCommandID.ToString() + "  選択件数=" + listPath.Count.ToString());
                // With nothing selected, or only rows without loaded names, no command runs.
                if (listPath.Count <= 0)
                {
                    return;
                }
                switch (nCommandID)
                {
                    // 開く（ダブルクリック・Enter）
                    case (uint)ToolbarButtonType.TBB_APPLICATION_START_AND_FILE_OPEN:
                    case (uint)MenuTop.Open:
                        // 一度に多数開く場合は確認する
                        if (listPath.Count > clsSearchWindowConst.MAX_PROCESS_START
                            && MessageBox.Show(owner, Program.messsageData.GetMessage("SEARCHWINDOW_CONFIRM_PROCESS_START", listPath.Count), Program.messsageData.GetMessage("TEXT_PROGRAM_TITLE"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            break;
                        }
                        foreach (string sPath in listPath)
                        {
                            ProcessStartInfo startInfo = new ProcessStartInfo(sPath);
                            startInfo.UseShellExecute = true;
                            // Each item starts with its own folder as the working directory.
                            startInfo.WorkingDirectory = Path.GetDirectoryName(sPath);
                            Process.Start(startInfo);
                        }
                        break;

                    // ファイルの場所を開く（エクスプローラーで選択表示）
                    case (uint)MenuTop.OpenFileHere:
                        foreach (string sPath in listPath)
                        {
                            // One Explorer window is opened per selected item, each with that item
                            // selected.
                            Process.Start("explorer.exe", "/select,\"" + sPath + "\"");
                        }
                        break;

                    // 切り取り・コピー（エクスプローラーに貼り付けできる形式）
                    case (uint)MenuTop.Cut:
                    case (uint)MenuTop.Copy:
                        {
                            StringCollection fileList = new StringCollection();
                            // A file drop list is the form Explorer accepts for paste.
                            fileList.AddRange(listPath.ToArray());
                            DataObject dataObject = new DataObject();
                            dataObject.SetFileDropList(fileList);
                            // Preferred DropEffect : 2=移動 5=コピー
                            dataObject.SetData("Preferred DropEffect", new MemoryStream(BitConverter.GetBytes(nCommandID == (uint)MenuTop.Cut ? 2 : 5)));
                            // Passing true keeps the data on the clipboard after this program
                            // exits.
                            Clipboard.SetDataObject(dataObject, true);
                            break;
                        }

                    // パスをコピー
                    case (uint)MenuTop.CopyPath:
                        // The paths are copied one per line.
                        Clipboard.SetText(string.Join(Environment.NewLine, listPath.ToArray()));
                        break;

                    // 削除（Shift押下時は完全削除、それ以外はごみ箱へ）
                    case (uint)MenuTop.Delete:
                        {
                            // The Shift key is read when the command runs, not when the menu was
                            // opened.
                            bool bRecycleBin = (Control.ModifierKeys & Keys.Shift) != Keys.Shift;
                            string sMessage;
                            // One item gets a message naming the file. Several items get a message
                            // with the count.
                            if (listPath.Count == 1)
                            {
                                sMessage = Program.messsageData.GetMessage(bRecycleBin ? "SEARCHWINDOW_CONFIRM_MOVE_RECYCLE_BIN_FILE" : "SEARCHWINDOW_CONFIRM_DELETE_FILE", Path.GetFileName(listPath[0]));
                            }
                            else
                            {
                                sMessage = Program.messsageData.GetMessage(bRecycleBin ? "SEARCHWINDOW_CONFIRM_MOVE_RECYCLE_BIN_MULTI_FILE" : "SEARCHWINDOW_CONFIRM_DELETE_MULTI_FILE", listPath.Count);
                            }
                            if (MessageBox.Show(owner, sMessage, Program.messsageData.GetMessage("SEARCHWINDOW_CONFIRM_DELETE_FILE_TITLE"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                            {
                                break;
                            }
                            SHFILEOPSTRUCT fileOp = new SHFILEOPSTRUCT();
                            fileOp.hwnd = form.Handle;
                            fileOp.wFunc = FO_DELETE;
                            // パスはNULL区切り、最後はNULL2つ
                            fileOp.pFrom = string.Join("\0", listPath.ToArray()) + "\0\0";
                            // No-confirmation is always set because the user has already answered.
                            // Allow-undo is added only for the Recycle Bin case.
                            fileOp.fFlags = (ushort)(FOF_NOCONFIRMATION | (bRecycleBin ? FOF_ALLOWUNDO : 0));
                            // The result is only logged. SHFileOperation returns 0 on success.
                            int nResult = SHFileOperation(ref fileOp);
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル削除 : " + listPath.Count.ToString() + "件  結果=" + nResult.ToString());
                            break;
                        }

                    // 名前の変更（1件のみ）
                    case (uint)MenuTop.Rename:
                        // Rename runs only when exactly one path was collected, and UpdateMenubar
                        // also disables the item otherwise.
                        if (listPath.Count == 1)
                        {
                            form.RenameFile(listPath[0]);
                        }
                        break;

                    // プロパティ（シェルのプロパティシート）
                    case (uint)MenuTop.ProperyDialog:
                        foreach (string sPath in listPath)
                        {
                            SHELLEXECUTEINFO executeInfo = new SHELLEXECUTEINFO();
                            // cbSize must equal the marshaled size of the structure, or the shell
                            // rejects the call.
                            executeInfo.cbSize = Marshal.SizeOf(executeInfo);
                            executeInfo.fMask = SEE_MASK_INVOKEIDLIST;
                            executeInfo.hwnd = form.Handle;
                            // Each item opens its own property sheet through the "properties"
                            // verb.
                            executeInfo.lpVerb = "properties";
                            executeInfo.lpFile = sPath;
                            executeInfo.nShow = SW_SHOW;
                            if (!ShellExecuteEx(ref executeInfo))
                            {
                                clsLogger.WriteLog(LogLevel.ERROR, "プロパティ表示エラー : " + sPath + "  " + Marshal.GetLastWin32Error().ToString());
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        /// <summary>
        /// 名前の変更（入力ダイアログ）
        /// </summary>
        private void RenameFile(string sPath)
        {
            string sFileName = Path.GetFileName(sPath);
            // InputBox returns an empty string on Cancel, so the empty check below covers both
            // Cancel and blank input.
            string sNewFileName = Interaction.InputBox(Program.messsageData.GetMessage("SEARCHWINDOW_INPUT_RENAME_FILE"), Program.messsageData.GetMessage("SEARCHWINDOW_INPUT_RENAME_FILE_TITLE"), sFileName).Trim();
            // 未入力（キャンセル）・変更なしは何もしない
            if (sNewFileName.Length == 0 || sNewFileName.Equals(sFileName))
            {
                return;
            }
            // The new name is placed in the same folder as the old one.
            string sNewPath = Path.Combine(Path.GetDirectoryName(sPath), sNewFileName);
            // An existing file or folder with the new name stops the rename with a warning, so
            // nothing is overwritten.
            if (File.Exists(sNewPath) || Directory.Exists(sNewPath))
            {
                MessageBox.Show(this, Program.messsageData.GetMessage("SEARCHWINDOW_INPUT_RENAME_FILE_EXIST", sNewFileName), Program.messsageData.GetMessage("SEARCHWINDOW_INPUT_RENAME_FILE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Folders and files need different move calls. A failure in either throws up to
            // CustomFunctionProc's catch, which logs it.
            if (Directory.Exists(sPath))
            {
                Directory.Move(sPath, sNewPath);
            }
            else
            {
                File.Move(sPath, sNewPath);
            }
            clsLogger.WriteLog(LogLevel.INFORMATION, "名前の変更 : " + sPath + " → " + sNewFileName);
            // 表示中の行を新しい名前で作り直す
            int nIndex = listViewSearchResult.SelectedIndices[0];
            listViewData[nIndex].sFileName = sNewFileName;
            hashSetUpdateListViewItem.Add(nIndex);
            listViewSearchResult.Invalidate();
        }

        #endregion
    }
}
