/*
 * Defines attribute flags for records as single-bit UInt16 constants, so they combine with bitwise
 * OR and are tested with AND.
 */
using System;

namespace DorviRa
{
    public static class RECORD_ATTRIBUTE
    {
        public const UInt16 READONLY = 0x0001;
        public const UInt16 HIDDEN = 0x0002;
        public const UInt16 SYSTEM = 0x0004;

        /// <summary>
        /// Bit 0x0008 is unassigned. For example, DIRECTORY | HIDDEN gives 0x0012.
        /// </summary>
        public const UInt16 DIRECTORY = 0x0010;
        public const UInt16 ARCHIVE = 0x0020;
        public const UInt16 DEVICE = 0x0040;
        public const UInt16 NORMAL = 0x0080;
        public const UInt16 TEMPORARY = 0x0100;
        public const UInt16 SPARSE_FILE = 0x0200;
        public const UInt16 REPARSE_POINT = 0x0400;
        public const UInt16 COMPRESSED = 0x0800;
        public const UInt16 OFFLINE = 0x1000;
        public const UInt16 NOT_CONTENT_INDEXED = 0x2000;
        public const UInt16 ENCRYPTED = 0x4000;
        /// <summary>
        /// VIRTUAL uses the top bit, so UInt16 has no spare high bits.
        /// </summary>
        public const UInt16 VIRTUAL = 0x8000;
    }
}
