/*
 * Packs two signed integers into one wider integer and splits it back. The first value goes to the
 * high half. The second value, offset by half its range, fills the low half without any sign bits,
 * so the packed values sort by the first value and then by the second.
 */
using System;

namespace common
{
    /// <summary>
    /// int64 int32型変換クラス
    /// </summary>
    public class clsConvMath
    {
        public static Int64 Int2ToLong(int nValue1, int nValue2)
        {
            // Example: (1, 0) gives 0x1_8000_0000, and (0, -1) gives 0x7FFF_FFFF; LongToInt2
            // returns both pairs unchanged.
            return ( ((Int64)nValue1) << 32 ) | ((Int64)(nValue2 + 0x80000000));
        }
        public static void LongToInt2(Int64 nValue, ref int nResult1, ref int nResult2)
        {
            nResult1 = (int)(nValue >> 32);
            nResult2 = (int)((nValue & 0xFFFFFFFF) - 0x80000000);
        }
        public static Int32 Short2ToInt(Int16 nValue1, Int16 nValue2)
        {
            return (nValue1 << 16) | ((Int32)(nValue2 + 0x8000));
        }
        public static void IntToshort2(Int32 nValue, ref Int16 nResult1, ref Int16 nResult2)
        {
            nResult1 = IntToshortUpper(nValue);
            nResult2 = IntToshortLower(nValue);
        }
        public static Int16 IntToshortUpper(Int32 nValue)
        {
            return (Int16)(nValue >> 16);
        }
        public static Int16 IntToshortLower(Int32 nValue)
        {
            return (Int16)((nValue & 0xFFFF) - 0x8000);
        }
    }
    /// <summary>
    /// int型値域管理クラス
    /// </summary>
    public class clsRangeInteger
    {
        public int nMin;
        public int nMax = Int32.MaxValue;
    }
}
