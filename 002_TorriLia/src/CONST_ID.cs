/*
 * Declares enums of identifiers and states, with no behaviour of their own. FUNCTION_ID members
 * take consecutive values from 30001 to 30050, and FILE_PATH_ID stands apart at 50000.
 * DRIVE_STATUS is stored in a byte. MFT_SERVER_STATUS and FILE_TYPE count up from 0.
 */
namespace TorriLia
{
    public enum FUNCTION_ID
    {
        FILE = 30001,

        FILE_OPEN = 30002,
        FILE_PROGRAM_BROWSE = 30003,
        FILE_OPEN_HERE_FOLDER = 30004,
        FILE_DELETE = 30005,
        FILE_RENAME = 30006,
        FILE_PROPERTY = 30007,
        FILE_CLOSE = 30008,

        EDIT = 30009,

        EDIT_CUT = 30010,
        EDIT_COPY = 30011,
        EDIT_COPY_PATH = 30012,
        EDIT_SELECT_ALL = 30013,
        EDIT_INVERT = 30014,

        VIEW = 30015,

        VIEW_THUMBNAIL = 30016,
        VIEW_ICON = 30017,
        VIEW_LIST = 30018,
        VIEW_DETAIL = 30019,
        VIEW_SORT = 30020,
        VIEW_SORT_NAME = 30021,
        VIEW_SORT_FOLDER = 30022,
        VIEW_SORT_SIZE = 30023,
        VIEW_SORT_DATE = 30024,
        VIEW_SORT_ATTRIBUTE = 30025,
        VIEW_SORT_ASC = 30026,
        VIEW_SORT_DESC = 30027,

        VIEW_TEXTSIZE = 30028,
        VIEW_TEXTSIZE_MAXIMUM = 30029,
        VIEW_TEXTSIZE_LARGE = 30030,
        VIEW_TEXTSIZE_MEDIUM = 30031,
        VIEW_TEXTSIZE_SMALL = 30032,
        VIEW_TEXTSIZE_MINIMUM = 30033,

        VIEW_REFRESH = 30034,
        VIEW_DRIVE_INFO = 30035,

        SEARCH = 30036,
        
        SEARCH_INCREMENTAL = 30037,
        SEARCH_EXECUTE = 30038,
        SEARCH_QUERY = 30039,
        QUERY_FOLDER = 30040,
        QUERY_DATE = 30041,
        QUERY_SIZE = 30042,
        QUERY_FILE_TYPE = 30043,
        QUERY_SAVE = 30044,
        QUERY_HISTORY = 30045,
        QUERY_CLEAR = 30046,

        TOOL = 30047,

        TOOL_OPTION = 30048,
        COLUMN_HEADER_INIT = 30049,
        CONTROL_INCREMENTAL_FOCUS = 30050,

        /// <summary>
        /// Every other FUNCTION_ID value lies in 30001–30050, so this one stays clear of them. A
        /// new member needs an unused number, because a repeated value would make two names compare
        /// equal.
        /// </summary>
        FILE_PATH_ID = 50000,
    }

    public enum MFT_SERVER_STATUS
    {
        SUSPEND = 0,
        READ = 1,
        OK = 2,
    }

    public enum FILE_TYPE
    {
        FOLDER = 0,
        FILE = 1,
        UNKNOWN = 2,
    }

    /// <summary>
    /// Values are grouped by their high hex digit (0x0_, 0x1_, 0x2_, 0x5_, 0x9_), and the low digit
    /// tells the states within a group apart. With the byte base, every value must fit in
    /// 0x00–0xFF.
    /// </summary>
    public enum DRIVE_STATUS : byte
    {
        INIT = 0x00,
        OK = 0x01,

        LOAD = 0x10,
        LOAD_COMPLATE = 0x11,

        UPDATE = 0x20,
        UPDATE_COMPLATE = 0x21,

        DISABLE = 0x50,
        NOT_NTFS = 0x51,
        IGNORE_DRIVE = 0x52,

        ERROR = 0x99,
    }
}
