/*
 * Defines byte offsets for clsSocketData: the header positions and fixed sizes, and for each
 * message type the field offsets counted from the payload start, so users add
 * SOCKET_DATA_HEADER_SIZE to them. Each offset must leave room for the field before it, for
 * example the 1-byte PC ID and two ints put the query password at 9.
 */
namespace TorriLia
{
    //ソケットデータ位置定義クラス
    public class clsSocketPosConst
    {
        //ソケットデータ固定長
        public const int SOCKET_DATA_HEADER_SIZE = 16;      //データタイプまで
        /// <summary>
        /// This must equal the length of clsSocketValueConst.DELIMITER_VALUE. Frame sizing uses
        /// this constant, while WriteDelimiter copies the array's own length.
        /// </summary>
        public const int SOCKET_DATA_DELIMITER_SIZE = 8;    //ソケットデータ終端

        //各データ固定長
        public const int SOCKET_STATUS_RECV_SIZE = 1;       //resultのみ


        //データ位置定義値
        public class SOCKET_HEADER
        {
            public const int DELIMITER = 0;
            public const int DATA_SIZE = 8;
            public const int DATA_TYPE = 12;
        }

        public class SOCKET_STATUS_SEND    //パスワードデータ
        {
            public const int PASSWORD_LEN = 0;
            public const int PASSWORD = 4;
        }

        public class SOCKET_STATUS_RECV
        {
            public const int RESULT = 0;
        }

        public class SOCKET_SEARCH_QUERY   //送信データ
        {
            public const int PC_ID = 0;
            public const int PASSWORD_LEN = 1;
            public const int QUERY_BYTES = 5;
            public const int PASSWORD = 9;
        }

        public class SOCKET_SEARCH_RESULT  //受信データ
        {
            public const int RESULT_STATUS = 0;
            public const int PC_ID = 1;
            public const int SEARCH_DATE = 2;
            public const int RESULT_BYTES = 10;
            public const int RESULT_DATA = 14;
        }


    }


}
