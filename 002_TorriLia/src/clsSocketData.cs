/*
 * Builds byte frames for socket messages. Each frame has an 8-byte delimiter, an int data size at
 * offset 8, a type byte at offset 12, the payload from offset 16, and a second delimiter directly
 * after the payload. WriteSocketFormat sizes the buffer and writes this frame. The three Create
 * methods call it first and then fill the payload at offsets from clsSocketPosConst. Every public
 * method returns the frame length, or -1 after logging when a step fails or throws, and the
 * caller's buffer may be replaced through the ref parameter.
 */
using System;
using System.Text;

using common;

namespace TorriLia
{
    //ソケット通信データクラス
    public class clsSocketData

    {
        #region Publicメソッド
        //ソケットデータにフォーマット情報を書き込む
        public static int WriteSocketFormat(int nDataSize, byte byteDataType, ref byte[] byteSocketData)
        {
            // The frame length is header (16) plus payload plus trailing delimiter (8). For
            // example, nDataSize 10 gives 34, with the size written at offset 8, the type at 12
            // and the trailing delimiter at offsets 26–33.
            try
            {
                //バッファサイズ計算
                int nBufferSize = clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + nDataSize +
                                  clsSocketPosConst.SOCKET_DATA_DELIMITER_SIZE;

                //バッファ作成
                if (byteSocketData == null)
                {
                    // A null buffer is allocated at exactly the frame length.
                    byteSocketData = new byte[nBufferSize];
                }
                else
                {
                    // A buffer that is already large enough is kept and may be longer than the
                    // frame. Callers must use the returned length rather than
                    // byteSocketData.Length, because bytes past the frame are left untouched.
                    if (byteSocketData.Length < nBufferSize)
                    {
                        byteSocketData = new byte[nBufferSize];
                    }
                }

                //デリミタ書き込み
                if (!WriteDelimiter(clsSocketPosConst.SOCKET_HEADER.DELIMITER, ref byteSocketData))
                {
                    // WriteDelimiter returns false when the buffer is too short for a delimiter at
                    // the given position, or when it throws.
                    return -1;
                }

                //データサイズ書き込み
                clsByteControl.IntToByte(ref byteSocketData, clsSocketPosConst.SOCKET_HEADER.DATA_SIZE, nDataSize);

                //データタイプ書き込み
                byteSocketData[clsSocketPosConst.SOCKET_HEADER.DATA_TYPE] = byteDataType;

                //デリミタ書き込み
                if (!WriteDelimiter(clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + nDataSize, ref byteSocketData))
                {
                    return -1;
                }

                return nBufferSize;
            }
            catch (Exception ex)
            {
                // On any exception, the message and the current call stack are logged and -1 is
                // returned, the same value as a delimiter failure.
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return -1;
            }
        }
        #endregion


        #region Privateメソッド
        //ソケットデータへデリミタ書き込み
        private static bool WriteDelimiter(int nWritePos, ref byte[] byteWriteBuffer)
        {
            // Copies the whole delimiter array starting at nWritePos. The position passes the
            // check when nWritePos plus the delimiter length is no more than the buffer length:
            // position 26 in a 34-byte buffer passes because 26 + 8 = 34.
            try
            {
                //書き込みバッファサイズチェック
                if (byteWriteBuffer.Length < nWritePos + clsSocketValueConst.DELIMITER_VALUE.Length)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "デリミタ書き込みバッファサイズ不足 : " + byteWriteBuffer.Length.ToString());
                    return false;
                }

                //デリミタ書き込み
                System.Array.Copy(clsSocketValueConst.DELIMITER_VALUE, 0, byteWriteBuffer, nWritePos, clsSocketValueConst.DELIMITER_VALUE.Length);

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return false;
            }
        }

        //ソケットステータス確認要求データ作成
        public static int CreateServerStatusSend(string sPassword, ref byte[] byteSocketData)
        {
            // The payload is the password byte count at payload offset 0, followed by the UTF-16
            // password from offset 4. For example, "ab" encodes to 4 bytes, which gives a payload
            // size of 8, a frame of 32, and the password at frame offset 20.
            try
            {
                //送信データ作成
                byte[] byteSendData = new byte[0];
                // An empty or whitespace-only password sends no bytes, leaving a 4-byte payload
                // and a 28-byte frame. Any other password is encoded untrimmed. A null password
                // throws here, and the catch below returns -1.
                if (!string.IsNullOrEmpty(sPassword.Trim()))
                {
                    byteSendData = Encoding.Unicode.GetBytes(sPassword);
                }

                //ソケットデータ作成
                int nSocketSize = clsSocketData.WriteSocketFormat(clsSocketPosConst.SOCKET_STATUS_SEND.PASSWORD +
                                                                                   byteSendData.Length,
                                                                  clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_STATUS_SEND,
                                                                  ref byteSocketData);
                if (nSocketSize < 0)
                {
                    return -1;
                }
                    
                //データ書き込み
                clsByteControl.IntToByte(ref byteSocketData, 
                                         clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_STATUS_SEND.PASSWORD_LEN, 
                                         byteSendData.Length);
                // With an empty password the copy is skipped, and only the zero length written
                // above remains.
                if (byteSendData.Length != 0)
                {
                    Array.Copy(byteSendData, 0, byteSocketData, clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_STATUS_SEND.PASSWORD, byteSendData.Length);
                }
                return nSocketSize;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return -1;
            }
        }

        //検索要求データ作成
        public static int CreateQuerySend(byte[] byteQuery,
                                          byte bytePCID,
                                          byte[] byteSearchFolderList, int nSearchFolderListSize,
                                          byte[] byteNetworkComputerName, int nNetworkComputerNameSize,
                                          byte[] byteRecvIpAddress, int nRecvIpAddressSize,
                                          string sPassword, ref byte[] byteSocketData)
        {
            // Payload layout: PC ID byte at 0, password length at 1, total payload size at 5,
            // password from 9. After that come the query block, the search folder list, the IP
            // address bytes and the computer name bytes, placed back to back. A null password
            // makes GetBytes throw, which ends in -1.
            try
            {

                //パスワードデータ作成
                byte[] byteSendPassword = Encoding.Unicode.GetBytes(sPassword);

                //bye[] byteQueryはバッファなので
                //検索結果データサイズ部分から解析すると
                //何バイトまでがQueryのデータとして有効か判定できるので、
                //検索結果データサイズ部分から解析を開始する
                int nSearchResultSize = clsByteControl.ByteToInt(byteQuery, 64);

                //ソケットデータサイズ計算
                int nSocketSize = clsSocketPosConst.SOCKET_SEARCH_QUERY.PASSWORD + byteSendPassword.Length +
                                   88 + nSearchResultSize +
                                   nSearchFolderListSize + nRecvIpAddressSize + nNetworkComputerNameSize;

                //ソケットデータフレーム作成
                int nBufferSize = WriteSocketFormat(nSocketSize, clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_SEARCH_QUERY, ref byteSocketData);
                if (nBufferSize < 0)
                {
                    return -1;
                }

                //データ書き込み
                byteSocketData[clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_QUERY.PC_ID] = bytePCID;

                clsByteControl.IntToByte(ref byteSocketData,
                                         clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_QUERY.PASSWORD_LEN,
                                         byteSendPassword.Length);

                //search query 全体のサイズ
                clsByteControl.IntToByte(ref byteSocketData,
                                         clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_QUERY.QUERY_BYTES,
                                         nSocketSize);
                //パスワードデータ書き込み
                if (byteSendPassword.Length != 0)
                {
                    Array.Copy(byteSendPassword, 0, byteSocketData, clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_QUERY.PASSWORD, byteSendPassword.Length);
                }

                //次の書き込み開始位置
                int nStartWritePos = clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_QUERY.PASSWORD +
                                     byteSendPassword.Length;

                //クエリデータ書き込み
                int nUseSize = 88 + nSearchResultSize;
                // In the example, the query block starts at frame offset 16+9+4 = 29 and runs for
                // 88+20 = 108 bytes.
                Array.Copy(byteQuery, 0, byteSocketData, nStartWritePos, nUseSize);

                // These writes patch the copied query block: offset 21 becomes bytePCID, the int
                // at offset 0 becomes the total payload size, and the int at offset 76 becomes the
                // computer name size. They must come after the Array.Copy, or the copy would
                // overwrite them.
                byteSocketData[nStartWritePos + 21] = bytePCID;

                //クエリ内のデータサイズ書き込み
                clsByteControl.IntToByte(ref byteSocketData,
                                        nStartWritePos,
                                        nSocketSize);
                //ネットワークコンピュータ名サイズ書き込み
                clsByteControl.IntToByte(ref byteSocketData,
                                        nStartWritePos + 76,
                                        nNetworkComputerNameSize);


                // Each following part starts where the previous one ends. In the example, the
                // folder list starts at 29+108 = 137, the IP at 147 and the name at 151, finishing
                // just before the trailing delimiter at 163.
                nStartWritePos += nUseSize;

                //検索フォルダリスト書き込み
                nUseSize = nSearchFolderListSize;
                // With a size of 0 the folder list is not read and may be null. The IP address and
                // computer name are copied at their given sizes in every case.
                if (nSearchFolderListSize > 0)
                {
                    Array.Copy(byteSearchFolderList, 0, byteSocketData, nStartWritePos, nUseSize);
                    nStartWritePos += nUseSize;
                }

                //IPアドレスデータ書き込み
                Array.Copy(byteRecvIpAddress, 0, byteSocketData, nStartWritePos, nRecvIpAddressSize);
                nStartWritePos += nRecvIpAddressSize;

                //ネットワークコンピュータ名書き込み
                Array.Copy(byteNetworkComputerName, 0, byteSocketData, nStartWritePos, nNetworkComputerNameSize);
                nStartWritePos += nNetworkComputerNameSize;

                // Returns the whole frame length from WriteSocketFormat, which is 171 in the
                // example.
                return nBufferSize;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return -1;
            }
        }

        //検索結果データ作成
        public static int CreateSearchResultData(byte byteRecvResult, byte bytePCID, long nSearchDateTime,
                                                 byte[] byteResultData, int nResultDataSize, ref byte[] byteSocketData)
        {
            // Payload layout: status byte at 0, PC ID at 1, long search date from 2, result byte
            // count at 10, result bytes from 14. For example, 100 result bytes give a payload of
            // 114, a frame of 138, and result data from frame offset 30.
            try
            {
                //ソケットデータフレーム作成
                int nSocketSize = WriteSocketFormat(clsSocketPosConst.SOCKET_SEARCH_RESULT.RESULT_DATA + nResultDataSize,
                                                  clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_SEARCH_RESULT,
                                                  ref byteSocketData);
                if (nSocketSize < 0)
                {
                    return -1;
                }

                //データ書き込み
                byteSocketData[clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_RESULT.RESULT_STATUS] = byteRecvResult;
                byteSocketData[clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_RESULT.PC_ID] = bytePCID;
                clsByteControl.LongToByte(ref byteSocketData, clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_RESULT.SEARCH_DATE, nSearchDateTime);
                clsByteControl.IntToByte(ref byteSocketData, clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_RESULT.RESULT_BYTES, nResultDataSize);
                // With nResultDataSize 0 nothing is copied, so byteResultData is not read and may
                // be null.
                if (nResultDataSize > 0)
                {
                    Array.Copy(byteResultData, 0, byteSocketData, clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_SEARCH_RESULT.RESULT_DATA, nResultDataSize);
                }



                return nSocketSize;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return -1;
            }
        }
        #endregion


    }



}
