/*
 * Converts between DateTime and a uint count of whole seconds since the Unix epoch in UTC.
 */
using System;

namespace common
{
    /// <summary>
    /// 日時と4バイト値（1970/01/01 UTCからの秒数、MFTの日時を索引に入れる形式）の相互変換クラス
    /// </summary>
    public static class clsShortDateTime
    {
        private static readonly DateTime dtEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>日時を4バイト値にする（範囲外は0またはuint.MaxValue）</summary>
        public static uint GetShortDateTimeValue(DateTime dt)
        {
            // ToUniversalTime treats a value of Unspecified kind as local time, and the uint cast
            // drops fractional seconds.
            double dSeconds = (dt.ToUniversalTime() - dtEpoch).TotalSeconds;
            if (dSeconds <= 0)
            {
                return 0;
            }
            return dSeconds >= uint.MaxValue ? uint.MaxValue : (uint)dSeconds;
        }

        /// <summary>4バイト値を日時（ローカル時刻）にする</summary>
        public static DateTime GetDateTime(uint nShortDateTime)
        {
            // Returns local time, so a round trip loses any sub-second part and the original kind.
            return dtEpoch.AddSeconds(nShortDateTime).ToLocalTime();
        }
    }
}
