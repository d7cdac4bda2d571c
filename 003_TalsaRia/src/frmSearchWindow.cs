/*
 * Builds the search result window's three right-click menus, picks which one to show on a
 * right-click, and sets up the query panel's labels and change events. InitContextMenu fills the
 * item, background and column-header menus with localized text. Every command item gets the single
 * menuItem_Click handler and a distinct uint Tag. ShowContextMenu chooses a menu from the cursor
 * position and the current selection, and refreshes its state first through UpdateContextMenuItem
 * or UpdateContextMenuSearchWindow. It reads listViewData and dicListViewParentFolderPath, which
 * must stay in step with the list view's rows. InitQueryPanel resets the panel values before it
 * subscribes eventQueryPanelValueChanged to every query control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using common;
using TorriLia;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using IOPath = System.IO.Path;

namespace TalsaRia
{
	/// <summary>
	/// 検索時の型結果ウィンドウ
	/// </summary>
	public partial class frmSearchWindow : Form
	{
		/// <summary>
		/// One entry per list view row, read by the same index i as listViewSearchResult.Items;
		/// each entry carries a drive ID, a parent record number and a file name that
		/// ShowContextMenu combines into a full path.
		/// </summary>
		private frmSearchWindow.clsListViewValue[] listViewData;

		private int nListViewDataCount;

		private const int SEARCH_RESULT_TIMEOUT = 600;

		private long nMessageSeqNo;

		private byte[] byteSearchFolderResult;

		private int nSearchFolderResultBytes;

		private bool bSearchFolderComplateFlag;

		private byte[] byteSearchFileResult;

		private int nSearchFileResultBytes;

		private bool bSearchFileComplateFlag;

		private ListView.SelectedIndexCollection selectedIndexCollection;

		private DateTime dtSendToUpdateTimeMenu;

		/// <summary>
		/// Passed by ref to IsUpdateSendToFolder in UpdateContextMenuItem, so that call can store a
		/// new time here; it is kept apart from dtSendToUpdateTimeMenu so the context menu keeps
		/// its own time.
		/// </summary>
		private DateTime dtSendToUpdateTimeContextMenu;

		private bool bInitQueryPanelValue;

		private const string ICON_NONE_KEY = "<ICON_NONE_KEY>";

		private const string SORT_ASC_COLUMN = "<SORT_ASC_COLUMN>";

		private const string SORT_DESC_COLUMN = "<SORT_DESC_COLUMN>";

		private const string DEFAULT_FOLDER_ICON_KEY = "<DEFAULT_FOLDER_ICON_KEY>";

		private const string DEFAULT_FILE_ICON_KEY = "<DEFAULT_FILE_ICON_KEY>";

		private ImageList imageSmallIcon;

		private Dictionary<string, int> dicSmallIconIndex;

		private const int FILENAME_REQUEST_INTERVAL_SECOND = 60;

		private const int FILENAME_REQUEST_RANGE_FRONT = 2;

		private const int FILENAME_REQUEST_RANGE_REAR = 3;

		private const int SEARCH_COMPLATE_COUNTER_INIT = 3;

		private CancellationTokenSource ctsSearchCancel;

		private CancellationTokenSource ctsRequestFileNameCancel;

		private clsDoubleBufferedListView listViewSearchResult;

		private System.Windows.Forms.Timer timerSearchWindow;

		private bool bWaitAddDrive;

		private bool bCanSearch;

		private int nTimeOutCount;

		private long nBeforeMessageSeqNo;

		private bool bSearchFolderListViewComplate;

		private bool bSearchFileListViewComplate;























































































		/// <summary>
		/// Fills the item, background and column-header menus and returns false if any step throws.
		/// Each strip is cleared before AddRange so a second call does not list items twice.
		/// </summary>
		private bool InitContextMenu()
		{
			bool result;
			try
			{
				this.contextMenuStripItem.Items.Clear();
				// The Tag is boxed as a uint because of the U suffix, so code reading it back must
				// unbox it as uint; unboxing to int would throw InvalidCastException.
				this.contextMenuItemFileOpen.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_OPEN", new object[0]);
				this.contextMenuItemFileOpen.Tag = 30002U;
				this.contextMenuItemFileOpen.Click += this.menuItem_Click;
				// The program and send-to items get text but no Tag or Click handler; their
				// submenus are rebuilt by UpdateSendToMenu in UpdateContextMenuItem.
				this.contextMenuItemFileProgram.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_PROGRAM", new object[0]);
				this.contextMenuItemFileOpenFileHere.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_OPEN_FILE_HERE", new object[0]);
				this.contextMenuItemFileOpenFileHere.Tag = 30004U;
				this.contextMenuItemFileOpenFileHere.Click += this.menuItem_Click;
				this.contextMenuItemFileSend.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_SEND", new object[0]);
				// Separators are new local objects on each call, because a ToolStripItem can sit
				// in only one strip at a time.
				ToolStripSeparator item = new ToolStripSeparator();
				this.contextMenuItemEditCut.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_EDIT_CUT", new object[0]);
				this.contextMenuItemEditCut.Tag = 30010U;
				this.contextMenuItemEditCut.Click += this.menuItem_Click;
				this.contextMenuItemEditCopy.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_EDIT_COPY", new object[0]);
				this.contextMenuItemEditCopy.Tag = 30011U;
				this.contextMenuItemEditCopy.Click += this.menuItem_Click;
				this.contextMenuItemEditCopyPath.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_EDIT_COPY_PATH", new object[0]);
				this.contextMenuItemEditCopyPath.Tag = 30012U;
				this.contextMenuItemEditCopyPath.Click += this.menuItem_Click;
				ToolStripSeparator item2 = new ToolStripSeparator();
				this.contextMenuItemFileDelete.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_DELETE", new object[0]);
				this.contextMenuItemFileDelete.Tag = 30005U;
				this.contextMenuItemFileDelete.Click += this.menuItem_Click;
				this.contextMenuItemFileRename.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_RENAME", new object[0]);
				this.contextMenuItemFileRename.Tag = 30006U;
				this.contextMenuItemFileRename.Click += this.menuItem_Click;
				this.contextMenuItemFileProperty.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_FILE_PROPERTY", new object[0]);
				this.contextMenuItemFileProperty.Tag = 30007U;
				this.contextMenuItemFileProperty.Click += this.menuItem_Click;
				// The array order is the on-screen order: open commands, a separator, cut, copy
				// and copy path, a separator, then delete, rename and properties.
				this.contextMenuStripItem.Items.AddRange(new ToolStripItem[]
				{
					this.contextMenuItemFileOpen,
					this.contextMenuItemFileProgram,
					this.contextMenuItemFileOpenFileHere,
					this.contextMenuItemFileSend,
					item,
					this.contextMenuItemEditCut,
					this.contextMenuItemEditCopy,
					this.contextMenuItemEditCopyPath,
					item2,
					this.contextMenuItemFileDelete,
					this.contextMenuItemFileRename,
					this.contextMenuItemFileProperty
				});
				// The background menu is shown when nothing is selected: it holds search commands,
				// the sort and text-size submenus, and refresh.
				this.contextMenuStripSearchWindow.Items.Clear();
				this.contextMenuSearchExecute.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_SEARCH_EXECUTE", new object[0]);
				this.contextMenuSearchExecute.Tag = 30038U;
				this.contextMenuSearchExecute.Click += this.menuItem_Click;
				this.contextMenuSearchQuery.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_SEARCH_QUERY", new object[0]);
				this.contextMenuSearchQuery.Tag = 30039U;
				this.contextMenuSearchQuery.Click += this.menuItem_Click;
				ToolStripSeparator item3 = new ToolStripSeparator();
				this.contextMenuViewSortName.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_NAME", new object[0]);
				this.contextMenuViewSortName.Tag = 30021U;
				this.contextMenuViewSortName.Click += this.menuItem_Click;
				this.contextMenuViewSortFolder.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_FOLDER", new object[0]);
				this.contextMenuViewSortFolder.Tag = 30022U;
				this.contextMenuViewSortFolder.Click += this.menuItem_Click;
				this.contextMenuViewSortSize.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_SIZE", new object[0]);
				this.contextMenuViewSortSize.Tag = 30023U;
				this.contextMenuViewSortSize.Click += this.menuItem_Click;
				this.contextMenuViewSortDate.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_DATE", new object[0]);
				this.contextMenuViewSortDate.Tag = 30024U;
				this.contextMenuViewSortDate.Click += this.menuItem_Click;
				this.contextMenuViewSortAttribute.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_ATTRIBUTE", new object[0]);
				this.contextMenuViewSortAttribute.Tag = 30025U;
				this.contextMenuViewSortAttribute.Click += this.menuItem_Click;
				ToolStripSeparator item4 = new ToolStripSeparator();
				this.contextMenuViewSortAscending.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_ASC", new object[0]);
				this.contextMenuViewSortAscending.Tag = 30026U;
				this.contextMenuViewSortAscending.Click += this.menuItem_Click;
				this.contextMenuViewSortDescending.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT_DESC", new object[0]);
				this.contextMenuViewSortDescending.Tag = 30027U;
				this.contextMenuViewSortDescending.Click += this.menuItem_Click;
				// The sort submenu holds five sort keys, a separator, then the direction pair;
				// their check marks are set just before display by UpdateContextMenuSearchWindow,
				// not here.
				this.contextMenuViewSort.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_SORT", new object[0]);
				this.contextMenuViewSort.DropDownItems.AddRange(new ToolStripItem[]
				{
					this.contextMenuViewSortName,
					this.contextMenuViewSortFolder,
					this.contextMenuViewSortSize,
					this.contextMenuViewSortDate,
					this.contextMenuViewSortAttribute,
					item4,
					this.contextMenuViewSortAscending,
					this.contextMenuViewSortDescending
				});
				this.contextMenuItemViewTextSizeMaximum.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MAXIMUM", new object[0]);
				this.contextMenuItemViewTextSizeMaximum.Tag = 30029U;
				this.contextMenuItemViewTextSizeMaximum.Click += this.menuItem_Click;
				this.contextMenuItemViewTextSizeLarge.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_LARGE", new object[0]);
				this.contextMenuItemViewTextSizeLarge.Tag = 30030U;
				this.contextMenuItemViewTextSizeLarge.Click += this.menuItem_Click;
				this.contextMenuItemViewTextSizeMedium.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MEDIUM", new object[0]);
				this.contextMenuItemViewTextSizeMedium.Tag = 30031U;
				this.contextMenuItemViewTextSizeMedium.Click += this.menuItem_Click;
				this.contextMenuItemViewTextSizeSmall.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_SMALL", new object[0]);
				this.contextMenuItemViewTextSizeSmall.Tag = 30032U;
				this.contextMenuItemViewTextSizeSmall.Click += this.menuItem_Click;
				this.contextMenuItemViewTextSizeMinimum.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE_MINIMUM", new object[0]);
				this.contextMenuItemViewTextSizeMinimum.Tag = 30033U;
				this.contextMenuItemViewTextSizeMinimum.Click += this.menuItem_Click;
				this.contextMenuItemViewTextSize.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_TEXTSIZE", new object[0]);
				// The text-size submenu lists five sizes from maximum down to minimum, each tagged
				// 30029U to 30033U in that order.
				this.contextMenuItemViewTextSize.DropDownItems.AddRange(new ToolStripItem[]
				{
					this.contextMenuItemViewTextSizeMaximum,
					this.contextMenuItemViewTextSizeLarge,
					this.contextMenuItemViewTextSizeMedium,
					this.contextMenuItemViewTextSizeSmall,
					this.contextMenuItemViewTextSizeMinimum
				});
				this.contextMenuItemViewRefresh.Text = Program.messsageData.GetMessage("SEARCHWINDOW_MENU_VIEW_REFRESH", new object[0]);
				this.contextMenuItemViewRefresh.Tag = 30034U;
				this.contextMenuItemViewRefresh.Click += this.menuItem_Click;
				this.contextMenuStripSearchWindow.Items.AddRange(new ToolStripItem[]
				{
					this.contextMenuSearchExecute,
					this.contextMenuSearchQuery,
					item3,
					this.contextMenuViewSort,
					this.contextMenuItemViewTextSize,
					this.contextMenuItemViewRefresh
				});
				// The column-header menu has a single item, tagged 30049U, shown when the
				// right-click lands on the header row in Details view.
				this.contextMenuStripColumnHeader.Items.Clear();
				this.contextMenuItemColumnInit.Text = Program.messsageData.GetMessage("SEARCHWINDOW_CONTEXT_MENU_COLUMN_HEADER_INIT", new object[0]);
				this.contextMenuItemColumnInit.Tag = 30049U;
				this.contextMenuItemColumnInit.Click += this.menuItem_Click;
				this.contextMenuStripColumnHeader.Items.Add(this.contextMenuItemColumnInit);
				result = true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[0]);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Prepares the item menu just before it is shown; ShowContextMenu ignores the returned
		/// bool.
		/// </summary>
		private bool UpdateContextMenuItem()
		{
			bool result;
			try
			{
				// The program and send-to submenus are rebuilt only when IsUpdateSendToFolder
				// reports a change since the stored time, so the usual right-click skips the
				// rebuild.
				if (this.IsUpdateSendToFolder(ref this.dtSendToUpdateTimeContextMenu))
				{
					this.UpdateSendToMenu(Program.mainData.GetProgramPathList(), ref this.contextMenuItemFileSend, ref this.contextMenuItemFileProgram);
				}
				// Rename needs exactly one target: with 1 selected row it is enabled, with 0 or 3
				// rows it is disabled.
				if (this.listViewSearchResult.SelectedIndices.Count == 1)
				{
					this.contextMenuItemFileRename.Enabled = true;
				}
				else
				{
					this.contextMenuItemFileRename.Enabled = false;
				}
				result = true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[0]);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sets the sort check marks so the background menu matches the current sort settings in
		/// Program.mainData.
		/// </summary>
		private bool UpdateContextMenuSearchWindow()
		{
			bool result;
			try
			{
				// All five checks are cleared first, so a sort key left from an earlier display
				// cannot stay checked beside the new one.
				this.contextMenuViewSortName.Checked = false;
				this.contextMenuViewSortFolder.Checked = false;
				this.contextMenuViewSortSize.Checked = false;
				this.contextMenuViewSortDate.Checked = false;
				this.contextMenuViewSortAttribute.Checked = false;
				// Column 0 checks name, 1 folder, 2 size, 3 date and 4 attribute; any other value,
				// such as 5 or -1, leaves no sort key checked.
				int sortColumn = Program.mainData.GetSortColumn();
				if (sortColumn != 0)
				{
					if (sortColumn != 1)
					{
						if (sortColumn != 2)
						{
							if (sortColumn != 3)
							{
								if (sortColumn == 4)
								{
									this.contextMenuViewSortAttribute.Checked = true;
								}
							}
							else
							{
								this.contextMenuViewSortDate.Checked = true;
							}
						}
						else
						{
							this.contextMenuViewSortSize.Checked = true;
						}
					}
					else
					{
						this.contextMenuViewSortFolder.Checked = true;
					}
				}
				else
				{
					this.contextMenuViewSortName.Checked = true;
				}
				// The direction pair is always set as opposites, so exactly one of ascending and
				// descending is checked.
				if (Program.mainData.GetSortAsc())
				{
					this.contextMenuViewSortAscending.Checked = true;
					this.contextMenuViewSortDescending.Checked = false;
				}
				else
				{
					this.contextMenuViewSortAscending.Checked = false;
					this.contextMenuViewSortDescending.Checked = true;
				}
				result = true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[0]);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Itemの右クリック処理
		/// </summary>
		private bool ShowContextMenu()
		{
			bool result;
			try
			{
				// Cursor.Position is in screen coordinates; converting to client coordinates lets
				// the result be compared with the header height and item bounds.
				Point point = this.listViewSearchResult.PointToClient(Cursor.Position);
				clsLogger.WriteLog(LogLevel.DEBUG, "マウスクリック位置:" + point.ToString(), new object[0]);
				ListViewItem itemAt = this.listViewSearchResult.GetItemAt(point.X, point.Y);
				// In Details view a point above nColumnHeight is treated as the column header
				// whatever the selection, so the header menu takes priority over the item menu.
				if (this.listViewSearchResult.View == View.Details && point.Y < this.nColumnHeight)
				{
					clsLogger.WriteLog(LogLevel.DEBUG, "カラムヘッダーメニュー表示", new object[0]);
					this.contextMenuStripColumnHeader.Show(Cursor.Position);
				}
				else if (this.listViewSearchResult.SelectedIndices.Count >= 1)
				{
					clsLogger.WriteLog(LogLevel.DEBUG, "項目選択時メニュー表示", new object[0]);
					bool flag = false;
					string text = "";
					List<string> list = new List<string>();
					// Walks every row rather than SelectedIndices, because the row index i is also
					// the index into listViewData.
					for (int i = 0; i < this.listViewSearchResult.Items.Count; i++)
					{
						if (this.listViewSearchResult.Items[i].Selected)
						{
							byte byteDriveID = this.listViewData[i].byteDriveID;
							int nParentMftRecordNo = this.listViewData[i].nParentMftRecordNo;
							// The parent path is looked up by drive ID and then by parent record
							// number; a missing key throws KeyNotFoundException, which the catch
							// below logs.
							string text2 = this.dicListViewParentFolderPath[byteDriveID][nParentMftRecordNo];
							string text3 = text2 + Path.DirectorySeparatorChar + this.listViewData[i].sFileName;
							list.Add(text3);
							// The first selected path fixes the folder to compare against. For
							// example, C:\a\x.txt and C:\a\y.txt share C:\a, so the flag stays
							// false; C:\a\x.txt and C:\b\y.txt differ, so the flag becomes true.
							if (string.IsNullOrEmpty(text))
							{
								text = Path.GetDirectoryName(text3);
							}
							else if (!text.Equals(Path.GetDirectoryName(text3)))
							{
								// The loop stops at the first differing folder, so list then holds
								// only the paths collected so far; it is used only when the flag
								// is false.
								flag = true;
								break;
							}
						}
					}
					// When the selection spans more than one folder, the form's own item menu is
					// shown instead of clsContextMenu.DisplayContextMenu.
					if (flag)
					{
						this.UpdateContextMenuItem();
						this.contextMenuStripItem.Show(Cursor.Position);
					}
					else
					{
						bool isShowAllMenu = false;
						// Holding Shift during the right-click passes isShowAllMenu as true to
						// DisplayContextMenu; without Shift it stays false.
						if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
						{
							isShowAllMenu = true;
						}
						// All the collected full paths go in together with three localized
						// captions, so a multi-selection within one folder yields one menu for
						// every item.
						clsContextMenu.DisplayContextMenu(this, isShowAllMenu, list, Program.messsageData.GetMessage("SEARCHWINDOW_CONTEXT_MENU_OPEN", new object[0]), Program.messsageData.GetMessage("SEARCHWINDOW_CONTEXT_MENU_OPEN_FILE_HERE", new object[0]), Program.messsageData.GetMessage("SEARCHWINDOW_CONTEXT_MENU_COPY_PATH", new object[0]));
					}
				}
				else
				{
					// With no selection, and not on the header, the background menu is shown after
					// its sort checks are refreshed.
					clsLogger.WriteLog(LogLevel.DEBUG, "項目非選択時メニュー表示", new object[0]);
					this.UpdateContextMenuSearchWindow();
					this.contextMenuStripSearchWindow.Show(Cursor.Position);
				}
				result = true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[0]);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// 検索条件指定パネル項目初期化
		/// </summary>
		public bool InitQueryPanel()
		{
			bool result;
			try
			{
				// Values are reset before any handler is subscribed below, so on the first call
				// this reset raises no eventQueryPanelValueChanged.
				this.InitQueryPanelValue();
				this.btnClearQuery.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BUTTON_CLEAR", new object[0]);
				this.groupBoxQuery.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_QUERY", new object[0]);
				this.groupBoxQueryFolder.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_FOLDER", new object[0]);
				this.btnSearchFolderBrowse.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BUTTON_SEARCH_FOLDER", new object[0]);
				this.groupBoxFolderFile.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_SEARCH_TYPE", new object[0]);
				this.radioFolderFileAll.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_TYPE_ALL", new object[0]);
				this.radioFolderOnly.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_TYPE_FOLDER_ONLY", new object[0]);
				this.radioFileOnly.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_SEARCH_TYPE_FILE_ONLY", new object[0]);
				this.groupBoxUpdateTime.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_UPDATE_TIME", new object[0]);
				// The same BETWEEN text labels the update time, creation time and file size
				// ranges.
				this.lblUpdateTimeBetween.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN", new object[0]);
				this.groupBoxCreateTime.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_CREATE_TIME", new object[0]);
				this.lblCreateTimeBetween.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN", new object[0]);
				this.radioButtonOrUpdateTime.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_UPDATE_TIME_OR", new object[0]);
				this.radioButtonAndUpdateTime.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_UPDATE_TIME_AND", new object[0]);
				this.groupBoxFileSize.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_FILE_SIZE", new object[0]);
				this.checkBoxFileSizeMin.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MIN", new object[0]);
				this.checkBoxFileSizeMax.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MAX", new object[0]);
				this.lblFileSizeBetween.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_BETWEEN", new object[0]);
				this.radioButtonBytes.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_BYTES", new object[0]);
				this.radioButtonKB.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_KB", new object[0]);
				this.radioButtonMB.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_MB", new object[0]);
				this.radioButtonGB.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_FILE_SIZE_GB", new object[0]);
				this.groupBoxFileAttribute.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_GROUP_ATTRIBUTE", new object[0]);
				this.checkBoxFileAttributeReadOnly.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_READ_ONLY", new object[0]);
				this.checkBoxFileAttributeHidden.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_HIDDEN", new object[0]);
				this.checkBoxFileAttributeSystem.Text = Program.messsageData.GetMessage("SEARCHWINDOW_QUERY_STRING_ATTRIBUTE_SYSTEM", new object[0]);
				// Both size boxes span 0 to long.MaxValue (9223372036854775807), so any entered
				// value converts to a long without overflow and cannot be negative.
				this.numericUpDownFileSizeMin.Minimum = 0m;
				this.numericUpDownFileSizeMin.Maximum = 9223372036854775807m;
				this.numericUpDownFileSizeMax.Minimum = 0m;
				this.numericUpDownFileSizeMax.Maximum = 9223372036854775807m;
				// Every option, date, size, unit and attribute control reports changes through the
				// one eventQueryPanelValueChanged handler, so that handler sees every edit to the
				// panel.
				this.radioFileOnly.CheckedChanged += this.eventQueryPanelValueChanged;
				this.radioFolderOnly.CheckedChanged += this.eventQueryPanelValueChanged;
				this.radioFolderFileAll.CheckedChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerUpdateFromYMD.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerUpdateFromTime.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerUpdateToYMD.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerUpdateToTime.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerCreateFromYMD.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerCreateFromTime.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerCreateToYMD.ValueChanged += this.eventQueryPanelValueChanged;
				this.dateTimePickerCreateToTime.ValueChanged += this.eventQueryPanelValueChanged;
				this.radioButtonOrUpdateTime.CheckedChanged += this.eventQueryPanelValueChanged;
				this.radioButtonAndUpdateTime.CheckedChanged += this.eventQueryPanelValueChanged;
				this.numericUpDownFileSizeMin.ValueChanged += this.eventQueryPanelValueChanged;
				this.numericUpDownFileSizeMax.ValueChanged += this.eventQueryPanelValueChanged;
				this.radioButtonGB.CheckedChanged += this.eventQueryPanelValueChanged;
				this.radioButtonMB.CheckedChanged += this.eventQueryPanelValueChanged;
				this.radioButtonKB.CheckedChanged += this.eventQueryPanelValueChanged;
				this.radioButtonBytes.CheckedChanged += this.eventQueryPanelValueChanged;
				this.checkBoxFileAttributeReadOnly.CheckedChanged += this.eventQueryPanelValueChanged;
				this.checkBoxFileAttributeHidden.CheckedChanged += this.eventQueryPanelValueChanged;
				this.checkBoxFileAttributeSystem.CheckedChanged += this.eventQueryPanelValueChanged;
				result = true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString(), new object[0]);
				result = false;
			}
			return result;
		}
	}
}
