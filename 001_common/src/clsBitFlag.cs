/*
 * Treats a byte array as a growable bit set, with the least significant bit first within each
 * byte.
 */
using System;

namespace common
{
    /// <summary>
    /// バイト配列をビットフラグ列として扱うクラス（インデックスnは n/8 バイト目の n%8 ビット目）
    /// </summary>
    public static class clsBitFlag
    {
        /// <summary>指定インデックスのフラグを設定する。配列が足りなければ広げる</summary>
        public static void SetIndexFlag(int nIndex, bool bFlag, ref byte[] byteFlags)
        {
            // Example: index 11 falls in byte 1 (11 / 8) at bit 3 (11 % 8), which is mask 0x08.
            int nBytePos = nIndex / 8;
            if (byteFlags == null)
            {
                byteFlags = new byte[nBytePos + 1];
            }
            else if (byteFlags.Length <= nBytePos)
            {
                // Array.Resize keeps the existing bytes and zero-fills the new ones, so newly
                // covered indexes read as false.
                Array.Resize(ref byteFlags, nBytePos + 1);
            }
            if (bFlag)
            {
                byteFlags[nBytePos] |= (byte)(1 << (nIndex % 8));
            }
            else
            {
                byteFlags[nBytePos] &= (byte)~(1 << (nIndex % 8));
            }
        }

        /// <summary>指定インデックスのフラグを取得する。配列の範囲外はfalse</summary>
        public static bool GetIndexFlag(int nIndex, byte[] byteFlags)
        {
            int nBytePos = nIndex / 8;
            if (byteFlags == null || nIndex < 0 || byteFlags.Length <= nBytePos)
            {
                // A read past the end returns false, the same value that growth would later fill
                // in.
                return false;
            }
            return (byteFlags[nBytePos] & (1 << (nIndex % 8))) != 0;
        }
    }
}
