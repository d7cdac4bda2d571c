/*
 * Defines the search result window's row and folder value types and its static state.
 * clsListViewValue holds one list row's file data: record numbers, name index, attributes, drive
 * id, name, times, size and a detail flag. clsSearchFolderList pairs a folder path with a byte id.
 * The static fields are set when the type is first initialized, which also creates the single
 * window instance. A bool-returning delegate type and a progress enum complete the shared pieces.
 */
using System;
using System.Windows.Forms;
using TorriLia;
using TalsaRia;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;


namespace TalsaRia
{
    /// <summary>
    /// 検索結果ウィンドウクラス
    /// </summary>
    public partial class frmSearchWindow : Form
    {
        /// <summary>リストビューに表示するメンバクラス</summary>
        private class clsListViewValue
        {
            /// <summary>
            /// 親ファイルレコードNo
            /// </summary>
            public int nParentMftRecordNo;

            /// <summary>
            /// ファイルレコードNo
            /// </summary>
            public int nMftRecordNo;

            /// <summary>ファイル名に複数ファイル名がある場合の複数ファイル名番号</summary>
            public byte byteMultiFileNameIndex;

            /// <summary>ファイル属性</summary>
            public UInt16 nFileAttribute;

            /// <summary>
            /// Starts at 0xFF, the largest byte value, rather than 0, until a row assigns a drive.
            /// </summary>
            public byte byteDriveID = 0xFF;

            /// <summary>ファイル名</summary>
            public string sFileName = "";

            /// <summary>ファイル作成日時</summary>
            public UInt32 nCreateTime;

            /// <summary>ファイル更新日時</summary>
            public UInt32 nUpdateTime;

            /// <summary>ファイルサイズ</summary>
            public long nFileSize;

            /// <summary>フルパスが表示されている？</summary>
            public bool bDetailInfo;
        }

        /// <summary>検索対象にするフォルダリスト</summary>
        public class clsSearchFolderList
        {
            /// <summary>フォルダ名</summary>
            public string sFolderPath = "";

            /// <summary>フォルダID</summary>
            public byte nFolderID;
        }

        /// <summary>
        /// 検索結果ウィンドウを表示した時刻
        /// </summary>
        private static System.DateTime dtFormActive = System.DateTime.Now;

        /// <summary>
        /// 検索結果ウィンドウを表示するときにTrueになります
        /// </summary>
        private static bool bShow = false;

        /// <summary>
        /// 検索結果ウィンドウ作成
        /// </summary>
        private static frmSearchWindow instance = new frmSearchWindow();

        /// <summary>
        /// Signature for a parameterless method returning bool, so such a method can be passed
        /// around as a delegate object.
        /// </summary>
        private delegate bool RefreshSearchResultListDelegate();


        /// <summary>検索進捗の状態</summary>
        private enum SEARCHWINDOW_SEARCH_PROGRESS : int
        {
            /// <summary>
            /// The int values are spaced 0, 10, 40, 100, so states can be compared by order;
            /// SEARCHING (40) is greater than START (10).
            /// </summary>
            INIT = 0,
            START = 10,
            SEARCHING = 40,
            COMPLATE = 100,
        }
    }
}
