/*
 * Constants for the search window: list view column count and positions, icon sizes for the icon
 * and detail views, and limits of ten for process starts and history lists.
 */
using System.Windows.Forms;

namespace TalsaRia
{
    public class clsSearchWindowConst
    {
        /// <summary>
        /// The positions 0 to 4 below fill exactly this count of columns.
        /// </summary>
        public const int LISTVIEW_COLUMN_COUNT = 5;
        public const int LISTVIEW_COLUMN_POS_NAME = 0;
        public const int LISTVIEW_COLUMN_POS_FOLDER = 1;
        public const int LISTVIEW_COLUMN_POS_SIZE = 2;
        public const int LISTVIEW_COLUMN_POS_TIME = 3;
        public const int LISTVIEW_COLUMN_POS_ATTRIBUTE = 4;
        public const int LISTVIEW_TYPE_ICON_SIZE_ICON = 48;
        public const int LISTVIEW_TYPE_ICON_SIZE_DETAIL = 16;
        public const int MAX_PROCESS_START = 10;
        public const int MAX_PROGRAM_HISTORY = 10;
        public const int MAX_SEARCH_STRING_HISTORY = 10;
    }
}
