/*
 * Shared constants and enums for the namespace: a newline search-word separator, wildcard kinds,
 * workflow and thread states, taskbar menu actions, process performance levels and attribute bit
 * flags.
 */
namespace TorriLia
{
    public static class SEARCH_WORD
    {
        /// <summary>
        /// A single newline character, so text joined with it puts one entry on each line.
        /// </summary>
        public const string SEPARATOR = "\n";
    }

    public enum WILD_CARD_TYPE
    {
        MULTI,
        SINGLE,
        NONE,
    }

    public enum WORK_FLOW_STATUS
    {
        INIT,
        GET_MFT_DATA,
        CAN_SEARCH,
        ERROR,
    }

    public enum THREAD_STATUS
    {
        WAIT,
        RUN,
        COMPLETE,
        ABORT,
    }

    public enum TASKBAR_FUNCTION_ID
    {
        SEARCH,
        SETTING,
        DRIVE_INFO,
        EXIT,
    }

    /// <summary>
    /// プロセスのパフォーマンスクラス
    /// </summary>
    public enum PROC_PERFORMANCE_TYPE
    {
        LOW,
        MIDDLE,
        HIGH
    }

    /// <summary>
    /// 属性の定数クラス
    /// </summary>
    public static class RECORD_ATTRIBUTE
    {
        /// <summary>
        /// Each value is one bit, so flags combine with | and are tested with &amp;. For example,
        /// READONLY | HIDDEN gives 0x0003, and (value &amp; DIRECTORY) != 0 detects a directory.
        /// </summary>
        public const ushort READONLY = 0x0001;
        public const ushort HIDDEN = 0x0002;
        public const ushort SYSTEM = 0x0004;
        public const ushort DIRECTORY = 0x0010;
        public const ushort ARCHIVE = 0x0020;
        public const ushort DEVICE = 0x0040;
        public const ushort NORMAL = 0x0080;
        public const ushort TEMPORARY = 0x0100;
        public const ushort SPARSE_FILE = 0x0200;
        public const ushort REPARSE_POINT = 0x0400;
        public const ushort COMPRESSED = 0x0800;
        public const ushort OFFLINE = 0x1000;
        public const ushort NOT_CONTENT_INDEXED = 0x2000;
        public const ushort ENCRYPTED = 0x4000;
        /// <summary>
        /// This is the highest bit a ushort holds, so no further flag fits this type.
        /// </summary>
        public const ushort VIRTUAL = 0x8000;
    }
}
