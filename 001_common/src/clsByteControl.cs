/*
 * Converts between byte arrays and integers in little-endian order, and between bytes and
 * two-character uppercase hex text. Every fixed-width read and write goes through one shared pair
 * of loops; the typed methods only cast and choose the width. None of the methods check bounds, so
 * an offset too close to the end throws IndexOutOfRangeException.
 */
using System;
using System.Text;

namespace common
{
    /// <summary>
    /// バイト配列と数値・16進文字列の相互変換クラス
    /// All values are little-endian, so both processes and every file layout agree.
    /// </summary>
    public static class clsByteControl
    {
        #region 定数定義
        /// <summary>0x00～0xFF の2桁16進文字列表</summary>
        public static readonly string[] HEX_STRING_TABLE = CreateHexStringTable();
        #endregion

        /// <summary>
        /// Built once, so hex conversion is one table lookup per byte instead of a format call.
        /// </summary>
        private static string[] CreateHexStringTable()
        {
            string[] sTable = new string[256];
            for (int i = 0; i < 256; i++)
            {
                sTable[i] = i.ToString("X2");
            }
            return sTable;
        }

        #region バイト配列→数値
        /// <summary>
        /// Casting the 64-bit result down keeps only the low 32 bits, so the bytes FF FF FF FF read
        /// as -1.
        /// </summary>
        public static int ByteToInt(byte[] b, long nOffset)
        {
            return (int)ByteToULongBytes(b, nOffset, 4);
        }

        public static uint ByteToUInt(byte[] b, long nOffset)
        {
            return (uint)ByteToULongBytes(b, nOffset, 4);
        }

        public static long ByteToLong(byte[] b, long nOffset)
        {
            return (long)ByteToULongBytes(b, nOffset, 8);
        }

        public static ulong ByteToULong(byte[] b, long nOffset)
        {
            return ByteToULongBytes(b, nOffset, 8);
        }

        public static ushort ByteToUShort(byte[] b, long nOffset)
        {
            return (ushort)ByteToULongBytes(b, nOffset, 2);
        }

        private static ulong ByteToULongBytes(byte[] b, long nOffset, int nBytes)
        {
            ulong nValue = 0;
            // Starts at the highest-addressed byte and shifts it upward, so the first byte ends up
            // lowest; for example, bytes 34 12 at nOffset give 0x1234.
            for (int i = nBytes - 1; i >= 0; i--)
            {
                nValue = (nValue << 8) | b[nOffset + i];
            }
            return nValue;
        }
        #endregion

        #region 数値→バイト配列
        public static void IntToByte(ref byte[] b, long nOffset, int nValue)
        {
            // The uint cast keeps the two's complement bits, so -1 is written as FF FF FF FF.
            ULongToBytes(b, nOffset, (uint)nValue, 4);
        }

        public static void UIntToByte(ref byte[] b, long nOffset, uint nValue)
        {
            ULongToBytes(b, nOffset, nValue, 4);
        }

        public static void LongToByte(ref byte[] b, long nOffset, long nValue)
        {
            ULongToBytes(b, nOffset, (ulong)nValue, 8);
        }

        public static void ULongToByte(ref byte[] b, long nOffset, ulong nValue)
        {
            ULongToBytes(b, nOffset, nValue, 8);
        }

        public static void UShortToByte(ref byte[] b, long nOffset, ushort nValue)
        {
            ULongToBytes(b, nOffset, nValue, 2);
        }

        private static void ULongToBytes(byte[] b, long nOffset, ulong nValue, int nBytes)
        {
            // Writes the lowest byte first, the mirror of ByteToULongBytes.
            for (int i = 0; i < nBytes; i++)
            {
                b[nOffset + i] = (byte)(nValue >> (8 * i));
            }
        }
        #endregion

        #region 16進文字列
        /// <summary>バイト配列全体を16進文字列にする</summary>
        public static string BytesToHexString(byte[] b)
        {
            return BytesToHexString(b, 0, b.Length);
        }

        /// <summary>バイト配列の指定範囲を16進文字列にする（1バイト＝2文字）</summary>
        public static string BytesToHexString(byte[] b, long nOffset, int nBytes)
        {
            StringBuilder sb = new StringBuilder(nBytes * 2);
            for (long i = nOffset; i < nOffset + nBytes; i++)
            {
                sb.Append(HEX_STRING_TABLE[b[i]]);
            }
            return sb.ToString();
        }

        /// <summary>16進文字列をバイト配列にする</summary>
        public static byte[] HexStringToBytes(string s)
        {
            // An odd-length string loses its last character, because the length is halved with
            // integer division.
            byte[] b = new byte[s.Length / 2];
            HexStringToBytes(s, ref b);
            return b;
        }

        /// <summary>16進文字列をバイト配列に書き込み、書き込んだバイト数を返す（足りなければ配列を広げる）</summary>
        public static int HexStringToBytes(string s, ref byte[] b)
        {
            int nBytes = s.Length / 2;
            // A buffer that is already long enough is reused, and bytes past nBytes keep their old
            // contents, so only the returned count marks valid data.
            if (b == null || b.Length < nBytes)
            {
                b = new byte[nBytes];
            }
            for (int i = 0; i < nBytes; i++)
            {
                // Convert.ToByte with base 16 accepts either case and throws FormatException on a
                // pair that is not hex.
                b[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }
            return nBytes;
        }
        #endregion
    }
}
