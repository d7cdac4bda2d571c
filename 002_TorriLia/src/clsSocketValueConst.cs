/*
 * Holds the byte values written into frames: the delimiter pattern placed at both ends of every
 * frame, the type byte stored at header offset 12, and the receive result codes.
 */
namespace TorriLia
{
    //ソケット値定義クラス
    public class clsSocketValueConst
    {
        /// <summary>
        /// WriteDelimiter copies all of this array, so its length, 8, must match
        /// SOCKET_DATA_DELIMITER_SIZE.
        /// </summary>
        public static readonly byte[] DELIMITER_VALUE = new byte[] { 0xFF, 0xFE, 0xFF, 0xFE, 0xFF, 0xFE, 0xFF, 0xFE };

        //データタイプ定義値
        public class SOCKET_DATA_TYPE
        {
            public const byte SOCKET_SEARCH_QUERY = 0x01;
            public const byte SOCKET_SEARCH_RESULT = 0x02;
            public const byte SOCKET_STATUS_SEND = 0x10;
            public const byte SOCKET_STATUS_RECV = 0x11;
            public const byte UNKNOWN = 0xFF;
        }

        //受信ステータス値
        //  受信プログラムで設定
        public class SOCKET_STATUS_RECV_RESULT
        {
            public const byte FAILED = 0x00;
            public const byte SUCCESS = 0x01;
            public const byte PASSWORD_INVALID = 0x02;
            public const byte SEND_ERROR = 0x03;

            public const byte UNKNOWN = 0xFF;
        }

    }
}
