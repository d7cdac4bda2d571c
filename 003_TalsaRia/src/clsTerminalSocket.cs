/*
 * Runs a TCP server on a fixed port that answers status checks and search requests from search
 * terminals. The constructor starts listening and launches a background accept thread. Each
 * accepted connection goes to the thread pool, where RecvRequestProc reads one framed request,
 * chooses a reply from the header's data type, and writes that reply. Search requests are parsed
 * in SearchQueryProc, run through Program.mftSearch, and packed into a result frame. The volatile
 * bRunning flag is shared between Stop and the accept thread, and Stop closing the listener is
 * what releases the blocked accept call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using TorriLia;
using common;

namespace TalsaRia
{
    /// <summary>
    /// ソケットサーバ（検索端末からのステータス確認・検索要求に応答する）
    /// Frames are the ones clsSocketData builds and clsSocketAnalyze reads; one request and one
    /// reply per connection, then the connection is closed.
    /// </summary>
    public class clsTerminalSocket
    {
        #region "定数"
        /// <summary>
        /// The receive buffer starts at this size and grows by this step whenever less than one
        /// step of free space remains.
        /// </summary>
        private const int BUFFER_SIZE = 1024;           // 受信バッファ単位
        /// <summary>
        /// This is applied as ReceiveTimeout, so a Read that waits longer throws IOException, which
        /// the receive loop treats as the end of input.
        /// </summary>
        private const int RECV_TIMEOUT = 5000;          // 受信タイムアウト(ms)
        // 検索クエリ内の位置（clsSocketData.CreateQuerySendと同じ値）
        private const int QUERY_HEADER_SIZE = 88;       // クエリ固定部サイズ
        /// <summary>
        /// This is used as an offset, not a length: the word's byte count is read as an int 64
        /// bytes into the query's fixed part, and the word text starts right after the 88-byte
        /// fixed part.
        /// </summary>
        private const int QUERY_WORD_BYTES = 64;        // 検索文字列バイト数
        #endregion

        #region "メンバ変数"
        private TcpListener listener = null;            // 待ち受けソケット
        /// <summary>
        /// The field is volatile so the accept thread sees the false written by Stop on another
        /// thread instead of a cached true.
        /// </summary>
        private volatile bool bRunning = false;         // 待ち受け中フラグ
        #endregion

        #region "メソッド"
        // コンストラクタ（待ち受け開始）
        public clsTerminalSocket()
        {
            // Start must succeed before bRunning is set and the thread is launched, because
            // AcceptThread loops only while bRunning is true and calls AcceptTcpClient, which
            // needs a started listener.
            try
            {
                // IPAddress.Any accepts connections on every local interface.
                listener = new TcpListener(IPAddress.Any, clsServerSetting.DEFAULT_PORT_NO);
                listener.Start();
                bRunning = true;

                // 接続受付スレッド起動
                new Thread(AcceptThread) { IsBackground = true }.Start();
                clsLogger.WriteLog(LogLevel.INFORMATION, "ソケットサーバ待ち受け開始 : ポート=" + clsServerSetting.DEFAULT_PORT_NO.ToString());
            }
            catch (Exception ex)
            {
                // The failure stays here, so clsTerminal still creates the IPC server.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        // 待ち受け中か確認
        public bool IsRunning()
        {
            // This is true only after the constructor reached the point past listener.Start. It
            // stays false if setup threw, and it becomes false again after Stop.
            return bRunning;
        }

        // 待ち受け停止
        public void Stop()
        {
            try
            {
                // The flag is cleared before the listener closes, so that the exception this
                // causes in AcceptThread is read as a shutdown and is not logged.
                bRunning = false;
                listener.Stop();
                clsLogger.WriteLog(LogLevel.INFORMATION, "ソケットサーバ待ち受け停止");
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        // 接続受付スレッド
        private void AcceptThread()
        {
            while (bRunning)
            {
                try
                {
                    // This blocks until a terminal connects, or until Stop closes the listener.
                    TcpClient client = listener.AcceptTcpClient();
                    // The connection is handed off so that a slow or timed-out client does not
                    // hold up accepting others. The lambda captures a client variable that is
                    // declared fresh on each pass.
                    ThreadPool.QueueUserWorkItem(o => RecvRequestProc(client));
                }
                catch (Exception ex)
                {
                    // Stop() closes the listener, which ends AcceptTcpClient with an exception.
                    if (bRunning)
                    {
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                    }
                }
            }
        }

        // 要求受信・応答処理
        private void RecvRequestProc(TcpClient client)
        {
            try
            {
                // Disposing the client on every path, exceptions included, closes the connection
                // after the single reply.
                using (client)
                {
                    client.ReceiveTimeout = RECV_TIMEOUT;
                    NetworkStream stream = client.GetStream();

                    // ヘッダデリミタ不正、またはヘッダのデータサイズ分を受け終わるまで受信（切断・タイムアウトで打ち切り）
                    byte[] byteRecv = new byte[BUFFER_SIZE];
                    int nRecv = 0;
                    // Reading continues while fewer bytes than header plus delimiter have arrived,
                    // or while the delimiter is valid and less than header plus delimiter plus the
                    // header's data size has arrived. If the header says 100 data bytes, the loop
                    // runs until at least that many follow the delimiter. A bad delimiter stops
                    // reading at once.
                    while (nRecv < clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_DATA_DELIMITER_SIZE
                           || (clsSocketAnalyze.IsDelimiter(byteRecv, nRecv, clsSocketPosConst.SOCKET_HEADER.DELIMITER)
                               && nRecv < clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_DATA_DELIMITER_SIZE + clsByteControl.ByteToInt(byteRecv, clsSocketPosConst.SOCKET_HEADER.DATA_SIZE)))
                    {
                        // Growth keeps at least one step free for each Read. With 0 bytes
                        // received, 1024 bytes are free and no growth happens. After 300 bytes,
                        // only 724 are free, so the buffer grows to 2048.
                        if (byteRecv.Length - nRecv < BUFFER_SIZE)
                        {
                            Array.Resize(ref byteRecv, byteRecv.Length + BUFFER_SIZE);
                        }
                        int nRead = 0;
                        try
                        {
                            // Read returns 0 when the peer closes the connection, which ends the
                            // loop below.
                            nRead = stream.Read(byteRecv, nRecv, byteRecv.Length - nRecv);
                        }
                        catch (IOException)
                        {
                            // After a timeout nRead stays 0, so the loop breaks with what has
                            // arrived so far. The completeness check then decides the reply.
                            clsLogger.WriteLog(LogLevel.WARNING, "ソケット受信タイムアウト : " + nRecv.ToString() + "バイト");
                        }
                        if (nRead <= 0)
                        {
                            break;
                        }
                        nRecv += nRead;
                    }

                    // 応答データ作成
                    byte[] byteSend = null;
                    int nSendSize;
                    // The type byte is read only if it arrived. Otherwise UNKNOWN is used, which
                    // can only lead to a failed reply.
                    byte byteDataType = nRecv > clsSocketPosConst.SOCKET_HEADER.DATA_TYPE ? byteRecv[clsSocketPosConst.SOCKET_HEADER.DATA_TYPE] : clsSocketValueConst.SOCKET_DATA_TYPE.UNKNOWN;
                    // Completeness is checked before the type, so a truncated or malformed frame
                    // gets a FAILED status whatever its type byte says.
                    if (clsSocketAnalyze.IsRecvDataComplete(byteRecv, nRecv) == false)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "ソケット受信電文不正 : " + nRecv.ToString() + "バイト");
                        nSendSize = CreateStatusRecv(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.FAILED, ref byteSend);
                    }
                    else if (byteDataType == clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_STATUS_SEND)
                    {
                        // The password is not checked: no setting holds one, so any is accepted.
                        nSendSize = CreateStatusRecv(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.SUCCESS, ref byteSend);
                    }
                    else if (byteDataType == clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_SEARCH_QUERY)
                    {
                        // SearchQueryProc builds its own result frame, for failure as well as
                        // success.
                        nSendSize = SearchQueryProc(byteRecv, ref byteSend);
                    }
                    else
                    {
                        // An unknown type still gets a FAILED status reply instead of a silent
                        // close.
                        clsLogger.WriteLog(LogLevel.WARNING, "ソケット受信データタイプ不正 : 0x" + byteDataType.ToString("X"));
                        nSendSize = CreateStatusRecv(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.FAILED, ref byteSend);
                    }

                    // 応答送信
                    if (nSendSize > 0)
                    {
                        // A size of 0 or less means frame creation failed, so nothing is written
                        // and the connection just closes.
                        stream.Write(byteSend, 0, nSendSize);
                    }
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        // ステータス応答データ作成
        private int CreateStatusRecv(byte byteResult, ref byte[] byteSend)
        {
            // WriteSocketFormat allocates the frame and writes its header. Its return value is the
            // full frame length, which is later used as the send count.
            int nSize = clsSocketData.WriteSocketFormat(clsSocketPosConst.SOCKET_STATUS_RECV_SIZE, clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_STATUS_RECV, ref byteSend);
            if (nSize > 0)
            {
                // The result byte sits at its offset inside the data part, which begins after the
                // header.
                byteSend[clsSocketPosConst.SOCKET_DATA_HEADER_SIZE + clsSocketPosConst.SOCKET_STATUS_RECV.RESULT] = byteResult;
            }
            return nSize;
        }

        // 検索要求処理（検索結果データ作成）
        private int SearchQueryProc(byte[] byteRecv, ref byte[] byteSend)
        {
            // nData is where the data part begins, and every query offset below is measured from
            // it.
            int nData = clsSocketPosConst.SOCKET_DATA_HEADER_SIZE;
            // The PC ID and the sequence number are taken before the try, so every reply built
            // here, success or failure, echoes the same values.
            byte bytePCID = byteRecv[nData + clsSocketPosConst.SOCKET_SEARCH_QUERY.PC_ID];
            // The reply's search date is the search sequence number (ticks), as the search window uses.
            long nSearchSeqNo = DateTime.Now.Ticks;
            try
            {
                // クエリ位置・検索文字列の取得
                int nEnd = nData + clsByteControl.ByteToInt(byteRecv, clsSocketPosConst.SOCKET_HEADER.DATA_SIZE);
                int nPasswordBytes = clsByteControl.ByteToInt(byteRecv, nData + clsSocketPosConst.SOCKET_SEARCH_QUERY.PASSWORD_LEN);
                // The query block follows the variable-length password. With a 10-byte password,
                // the query starts 10 bytes after the password field's offset.
                int nQueryPos = nData + clsSocketPosConst.SOCKET_SEARCH_QUERY.PASSWORD + nPasswordBytes;
                int nWordBytes = -1;
                // The length field is read only when the whole 88-byte fixed part fits before
                // nEnd. A negative password length or a short frame leaves nWordBytes at -1, which
                // forces the rejection below.
                if (nPasswordBytes >= 0 && nQueryPos + QUERY_HEADER_SIZE <= nEnd)
                {
                    nWordBytes = clsByteControl.ByteToInt(byteRecv, nQueryPos + QUERY_WORD_BYTES);
                }
                // The word must fit after the fixed part. A 20-byte word needs nQueryPos + 108 to
                // be no greater than nEnd.
                if (nWordBytes < 0 || nQueryPos + QUERY_HEADER_SIZE + nWordBytes > nEnd)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "検索要求電文不正 : パスワード=" + nPasswordBytes.ToString() + "バイト  検索文字列=" + nWordBytes.ToString() + "バイト");
                    return clsSocketData.CreateSearchResultData(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.FAILED, bytePCID, nSearchSeqNo, null, 0, ref byteSend);
                }
                // The word is decoded as UTF-16, two bytes per character.
                string sSearchWord = Encoding.Unicode.GetString(byteRecv, nQueryPos + QUERY_HEADER_SIZE, nWordBytes);
                clsLogger.WriteLog(LogLevel.INFORMATION, "ソケット検索要求 : PC ID=" + bytePCID.ToString() + "  検索文字列=" + sSearchWord);

                // MFTデータベース検索（全件詳細、ファイル名昇順、検索条件なし）
                byte[] byteFolderResult = null;
                byte[] byteFileResult = null;
                int nFolderResultBytes = 0;
                int nFileResultBytes = 0;
                bool bFolderComplate = false;
                bool bFileComplate = false;
                // This source is never cancelled here, so the search runs to completion.
                CancellationTokenSource ctsSearchCancel = new CancellationTokenSource();
                // The same nSearchSeqNo is passed to the search and to the reply, so both carry
                // one value.
                if (!Program.mftSearch.SearchMftDatabase(sSearchWord, SEARCH_SORT_COLUMN_TYPE.FILENAME, true, new clsSearchQueryValue(), Int32.MaxValue, nSearchSeqNo,
                                                         ref byteFolderResult, ref nFolderResultBytes, ref bFolderComplate,
                                                         ref byteFileResult, ref nFileResultBytes, ref bFileComplate, ref ctsSearchCancel))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTデータベース検索実行エラー : " + nSearchSeqNo.ToString());
                    return clsSocketData.CreateSearchResultData(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.FAILED, bytePCID, nSearchSeqNo, null, 0, ref byteSend);
                }

                // 結果データ：フォルダ検索結果＋ファイル検索結果（各々clsDataFormatの検索結果形式）
                byte[] byteResult = new byte[nFolderResultBytes + nFileResultBytes];
                // A side that returned no bytes is skipped, so its array is never read.
                if (nFolderResultBytes > 0)
                {
                    Array.Copy(byteFolderResult, byteResult, nFolderResultBytes);
                }
                if (nFileResultBytes > 0)
                {
                    Array.Copy(byteFileResult, 0, byteResult, nFolderResultBytes, nFileResultBytes);
                }
                return clsSocketData.CreateSearchResultData(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.SUCCESS, bytePCID, nSearchSeqNo, byteResult, byteResult.Length, ref byteSend);
            }
            catch (Exception ex)
            {
                // Any exception, including offsets that run past the received data, still produces
                // a FAILED result frame for the terminal.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return clsSocketData.CreateSearchResultData(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.FAILED, bytePCID, nSearchSeqNo, null, 0, ref byteSend);
            }
        }
        #endregion
    }
}
