/*
 * Tests the search window against a fresh copy of Program's shared data with no control object, so
 * searches run over an empty index. The constructor rebuilds that data before each test, in a
 * fixed order. The first test checks that a blank word is refused and that a pattern with no
 * matches shows the not-found label and enters the search history. The second test drives the sort
 * submenu and checks the stored column, the order and the header marks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TalsaRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 検索ウィンドウ（Program の共有データは frmMain_Load と同じ順で作る。サービスが無いので mftControl は作らず、検索は空の索引に対して行う）
    /// </summary>
    public class SearchWindowTests
    {
        public SearchWindowTests()
        {
            // Each test instance gets its own unused folder under the temp path, set before
            // clsMainData is built.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "sw_" + Guid.NewGuid().ToString("N")));
            Program.mainData = new clsMainData();
            Program.messsageData = new clsMessage();
            Program.messsageData.LoadMessageFile(Program.mainData.GetSettingMessageFilePath());
            Program.mftDatabase = new clsMftDatabase();
            Program.mftSearch = new clsMftSearch();
            Program.mftControl = null;
        }

        private static T Find<T>(Form form, string sName) where T : Control
        {
            // Searches nested controls too and takes the first match; a missing name throws on the
            // index.
            return (T)form.Controls.Find(sName, true)[0];
        }

        [Fact]
        public void Search_EmptyWordIsRefused_WordOverEmptyIndexShowsNotFound()
        {
            frmSearchWindow form = frmSearchWindow.Instance();
            form.Show();
            try
            {
                ComboBox comboBoxSearchWord = Find<ComboBox>(form, "comboBoxSearchWord");
                Button btnSearch = Find<Button>(form, "btnSearch");
                ToolStripItem status = Find<StatusStrip>(form, "statusStripSearchWindow").Items["toolStripStatusLabelStatus"];
                // Whitespace only counts as no input.
                comboBoxSearchWord.Text = "  ";
                btnSearch.PerformClick();
                Assert.Equal("検索文字列または検索条件を入力してください", status.Text);

                comboBoxSearchWord.Text = "readme*.txt";
                btnSearch.PerformClick();
                Label lblNotFound = Find<Label>(form, "lblNotFound");
                // The result can arrive after the click returns, so messages are pumped for up to
                // 20 seconds before asserting.
                DateTime dtLimit = DateTime.Now.AddSeconds(20);
                while (!lblNotFound.Visible && DateTime.Now < dtLimit)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(lblNotFound.Visible);
                Assert.Equal("検索条件に一致するファイルはありません。", lblNotFound.Text);
                // The searched word is placed first in the combo's history.
                Assert.Equal("readme*.txt", comboBoxSearchWord.Items[0]);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void ContextMenu_SortItemsSetColumnAndOrder()
        {
            frmSearchWindow form = frmSearchWindow.Instance();
            try
            {
                // 項目非選択時メニュー：検索実行・検索条件・区切り・並び替え(名前,フォルダ,サイズ,更新日時,属性,区切り,昇順,降順)
                ToolStripMenuItem menuSort = (ToolStripMenuItem)form.contextMenuStripSearchWindow.Items[3];
                // Per the listed order, index 3 is the date column, 7 descending and 6 ascending.
                menuSort.DropDownItems[3].PerformClick();
                menuSort.DropDownItems[7].PerformClick();
                Assert.Equal(3, Program.mainData.GetSortColumn());
                Assert.False(Program.mainData.GetSortAsc());
                menuSort.DropDownItems[6].PerformClick();
                Assert.True(Program.mainData.GetSortAsc());

                // 列ヘッダーのマークは並び替え列だけ
                ListView listView = form.Controls.OfType<ListView>().Single();
                // Exactly one header carries the sort column's image.
                Assert.Equal(1, listView.Columns.Cast<ColumnHeader>().Count(c => c.ImageIndex == listView.Columns[3].ImageIndex));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
