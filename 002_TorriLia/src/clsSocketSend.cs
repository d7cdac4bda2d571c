/*
 * Sends a byte message over TCP to a host given by name or by literal address and, on request,
 * collects the reply until the peer closes the connection. Send drives every step on the calling
 * thread. It resolves or parses the address, starts asynchronous connect, send and receive
 * operations, and polls a ManualResetEvent for each in 500 ms slices, checking the shared bTerm
 * flag between slices. The Callback methods run as each operation completes and report back
 * through those events, the error-code fields and bTerm. Break clears bTerm to abort a running
 * Send and IsBusy reads it. After Send returns, the caller fetches the reply with GetRecvData and
 * any failure reason with GetErrorMessageCode.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using common;

namespace TorriLia
{
    //ソケット送信クラス
    public class clsSocketSend
    {
        #region メンバ
        //定数
        private const int WAIT_TIME = 500;
        /// <summary>
        /// Each wait phase (connect per address, send, receive) polls up to WAIT_COUNT times for
        /// WAIT_TIME ms each, so 10 × 500 = 5000 ms at most, with an abort check between polls.
        /// </summary>
        private const int WAIT_COUNT = 10;
        /// <summary>
        /// Starting size of both the per-read buffer and the accumulated result array; the result
        /// array is enlarged on demand in CallbackRecv.
        /// </summary>
        private const int BUFFER_SIZE = 1024;
        //サーバーホスト名
        private string sComputerName = "";

        /// <summary>
        /// Copy of the last successful reception. It is replaced only when a Send with bRecv ends
        /// with data, so after a failed call GetRecvData still returns the previous result.
        /// </summary>
        private int nRecvResultBufferSize = 0;
        private byte[] byteRecvResultBuffer = new byte[0];

        //フラグ
        private bool bTerm = false;

        //スレッド制御

        private System.Net.Sockets.Socket socketSend = null;

        /// <summary>
        /// Each event is Reset just before its Begin call and Set by the matching callback. Being
        /// manual-reset, a Set stays signaled, so every later WaitOne in the same poll loop returns
        /// at once.
        /// </summary>
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        private ManualResetEvent sendDone = new ManualResetEvent(false);
        private ManualResetEvent receiveDone = new ManualResetEvent(false);

        //エラーメッセージ
        private string sErrorMessageCode = "";
        /// <summary>
        /// Paired with sErrorMessageCode; the failure paths that set a code store the computer name
        /// here, and GetErrorMessageCode hands it out.
        /// </summary>
        private string sErrorMessageString = "";

        /// <summary>
        /// State passed as AsyncState to each BeginReceive, so chained CallbackRecv calls append
        /// into the same result array and running size.
        /// </summary>
        private class clsRecvData
        {
            public System.Net.Sockets.Socket socket;
            public byte[] byteRecvBuffer;
            public byte[] byteResult;
            public int nResultSize;
        }

        #endregion

        #region 破棄処理
        /// <summary>
        /// Only drops the socket reference; shutdown and close happen in Send's finally block.
        /// </summary>
        ~clsSocketSend()
        {
            try
            {
                //オブジェクト破棄
                socketSend = null;
            }

            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return;
            }

        }

        #endregion

        #region Publcメソッド
        //送信
        public bool Send(string sComputerName, int nPortNo, string sIpAddress,
                         bool bUseIpAddress,
                         byte[] byteSendMessage, int nSendMessageSize, bool bRecv)
        {
            // Returns true only when connect, send and, if bRecv is set, a receive ending in a
            // non-empty result all finish within their waits. The outer catch paths log without
            // setting a code, so GetErrorMessageCode then returns the empty code set at the start.
            try
            {
                //初期化
                //サーバーホスト名
                this.sComputerName = sComputerName;

                //エラー内容
                sErrorMessageCode = "";
                // Cleared so that a code left by a previous call is not read as this call's
                // failure; the connect wait also treats a non-empty code as failure.
                sErrorMessageString = "";

                //ソケットオブジェクト
                socketSend = null;

                //制御フラグ
                bTerm = true;

                //IPアドレス確認
                IPAddress[] ipAddressList = null;
                // The host name is looked up when bUseIpAddress is false or the given address is
                // blank. Because bUseIpAddress is tested first, sIpAddress is trimmed only when it
                // may be used. Setting bTerm to true just above marks the call busy and arms the
                // abort checks that Break clears.
                if (!bUseIpAddress || string.IsNullOrEmpty(sIpAddress.Trim()))
                {
  
                    try
                    {
                        // A lookup failure arrives as SocketException and ends the call with the
                        // connect failure code.
                        ipAddressList = Dns.GetHostEntry(sComputerName).AddressList;
                    }
                    catch (SocketException)
                    {
                        sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE";
                        sErrorMessageString = sComputerName;

                        clsLogger.WriteLog(LogLevel.WARNING, "IPアドレス取得エラー : " + sComputerName);
                        return false;
                    }
                }
                else
                {
                    ipAddressList = new IPAddress[1];
                    // Parses straight into the single array slot, so the connect loop below
                    // handles a literal address and a looked-up list the same way.
                    if (!IPAddress.TryParse(sIpAddress, out ipAddressList[0]))
                    {
                        sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE";
                        sErrorMessageString = sComputerName;

                        clsLogger.WriteLog(LogLevel.WARNING, "IPアドレス変換エラー : " + sComputerName + "(" + sIpAddress + ")");
                        return false;
                    }
                }
               
                //中断チェック
                if (!bTerm)
                {
                    sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_BREAK_MESSAGE";
                    sErrorMessageString = sComputerName;

                    clsLogger.WriteLog(LogLevel.WARNING, "送信中断 : " + sComputerName);
                    return false;
                }

                //サーバー接続
                try
                {
                    //Connect処理がブロックしないように、BeginConnect/EndConnect処理に変更
                    //コールバックからの結果を確認するため、接続成功データを保持
                    bool bGetConnect = false;
                    // Tries the addresses in order and stops at the first one that connects.
                    // Entries that are not IPv4 are skipped, so a list holding only IPv6 entries
                    // reaches the timeout branch below without any attempt.
                    for (int i = 0; i < ipAddressList.Length; i++)
                    {
                        if (ipAddressList[i].AddressFamily == AddressFamily.InterNetwork)
                        {
                            //IPV4処理
                            IPEndPoint ipEndpointServer = new IPEndPoint(ipAddressList[i], nPortNo);
                            // A new socket is made for each address; on success socketSend keeps
                            // the connected one for send, receive and the finally block.
                            socketSend = new Socket(ipAddressList[i].AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                            clsLogger.WriteLog(LogLevel.INFORMATION, "接続開始 : " + sComputerName + "(" + ipAddressList[i]?.ToString() + ")");
                            // Cleared for each address so that a failure CallbackConnect recorded
                            // for an earlier address does not count against this one.
                            sErrorMessageCode = "";
                            connectDone.Reset();
                            socketSend.BeginConnect(ipEndpointServer,
                                       new AsyncCallback(CallbackConnect), socketSend);


                            //接続待機
                            for (int nCount = 0; nCount < WAIT_COUNT; nCount++)
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "接続待機 : " + nCount.ToString());

                                // Success needs the event to be set and the code to be empty. A
                                // failing CallbackConnect sets both the code and the event, so
                                // each remaining WaitOne returns at once. The ten iterations then
                                // finish quickly and the loop moves to the next address instead of
                                // waiting 5000 ms.
                                if (connectDone.WaitOne(WAIT_TIME, false) && string.IsNullOrEmpty(sErrorMessageCode))
                                {
                                    //接続成功
                                    clsLogger.WriteLog(LogLevel.INFORMATION, "接続成功 : " + sComputerName + "(" + ipAddressList[i]?.ToString() + ")");
                                    bGetConnect = true;
                                    break;
                                }

                                //中断チェック
                                if (!bTerm)
                                {
                                    sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_BREAK_MESSAGE";
                                    sErrorMessageString = sComputerName;

                                    clsLogger.WriteLog(LogLevel.WARNING, "送信中断 : " + sComputerName);
                                    return false;
                                }
                            }

                            // With bGetConnect still false, the outer loop continues with the next
                            // address in the list.
                            if (bGetConnect)
                            {
                                break;
                            }
                            else
                            {
                                //connectタイムアウト
                                clsLogger.WriteLog(LogLevel.WARNING, "接続エラーまたはconnectタイムアウト : " + sComputerName + "(" + ipAddressList[i]?.ToString() + ")");

                                //中断チェック
                                if (!bTerm)
                                {
                                    sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_BREAK_MESSAGE";
                                    sErrorMessageString = sComputerName;

                                    clsLogger.WriteLog(LogLevel.WARNING, "送信中断 : " + sComputerName);
                                    return false;
                                }
                            }
                        }
                    }

                    // Reached either after a break with a connection or after the list is used up;
                    // the error code is checked once more before going on.
                    if (bGetConnect)
                    {
                        //接続成功
                        if (string.IsNullOrEmpty(sErrorMessageCode))
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "接続開始");
                        }
                        else
                        {
                            //接続失敗
                            clsLogger.WriteLog(LogLevel.INFORMATION, "接続エラー");
                            return false;
                        }
                    }
                    else
                    {
                        //connectタイムアウト
                        sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE";
                        sErrorMessageString = sComputerName;

                        clsLogger.WriteLog(LogLevel.WARNING, "connectタイムアウト : " + sComputerName + "(" + sIpAddress + ")");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    //ソケットオープンエラー
                    System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                    // Exceptions from socket creation or BeginConnect end here with the connect
                    // failure code, whichever address was being tried.
                    clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + trace.ToString());
                    sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE";
                    sErrorMessageString = sComputerName;
                    return false;
                }

                //接続完了
                clsLogger.WriteLog(LogLevel.INFORMATION, "接続完了");


                //送信処理
                clsLogger.WriteLog(LogLevel.INFORMATION, "送信開始");
                // Reset before BeginSend so that a signal left by an earlier call is not taken as
                // this send's completion.
                sendDone.Reset();
                // Sends the first nSendMessageSize bytes of byteSendMessage; CallbackSend reports
                // completion.
                socketSend.BeginSend(byteSendMessage, 0, nSendMessageSize, SocketFlags.None,
                                     new AsyncCallback(CallbackSend),
                                     socketSend);

                //送信待機
                bool bSend = false;
                for (int nCount = 0; nCount < WAIT_COUNT; nCount++)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "送信待機 : " + nCount.ToString());
                    // CallbackSend sets sendDone only on success. On failure it stores a send
                    // error code and clears bTerm, so this loop leaves through the abort check
                    // below, which writes the break code in its place.
                    if (sendDone.WaitOne(WAIT_TIME, false))
                    {
                        //送信成功
                        clsLogger.WriteLog(LogLevel.INFORMATION, "送信成功 : " + sComputerName);
                        bSend = true;
                        break;
                    }

                    //中断チェック
                    if (!bTerm)
                    {
                        sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_BREAK_MESSAGE";
                        sErrorMessageString = sComputerName;

                        clsLogger.WriteLog(LogLevel.WARNING, "送信中断 : " + sComputerName);
                        return false;
                    }
                }

                //確認OK
                if (bSend)
                {
                    //送信成功
                    if (string.IsNullOrEmpty(sErrorMessageCode))
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "送信完了");
                    }
                    else
                    {
                        //送信失敗
                        clsLogger.WriteLog(LogLevel.INFORMATION, "送信エラー");
                        return false;
                    }
                }
                else
                {
                    //送信タイムアウト
                    sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_ERROR_MESSAGE";
                    sErrorMessageString = sComputerName;

                    clsLogger.WriteLog(LogLevel.INFORMATION, "送信タイムアウト");
                    return false;
                }


                //シャットダウンまたはタイムアウトするまで受信処理（継続受信）
                if (bRecv)
                {
                    // The reply counts as complete only when the peer closes its side and a
                    // zero-byte read occurs. All data must arrive within the single 5000 ms wait
                    // below, however many chunks that takes.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信開始");
                    clsRecvData recvData = new clsRecvData();

                    recvData.socket = socketSend;
                    recvData.byteRecvBuffer = new byte[BUFFER_SIZE];
                    // Starts at BUFFER_SIZE and is enlarged by CallbackRecv as chunks accumulate.
                    recvData.byteResult = new byte[BUFFER_SIZE];
                    recvData.nResultSize = 0;

                    //まずは受信
                    receiveDone.Reset();
                    socketSend.BeginReceive(recvData.byteRecvBuffer, 0, recvData.byteRecvBuffer.Length, 0,
                                            new AsyncCallback(CallbackRecv),
                                            recvData);

                    //受信待機
                    bool bRecieve = false;
                    for (int nCount = 0; nCount < WAIT_COUNT; nCount++)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "受信待機 : " + nCount.ToString());
                        // receiveDone is set only on the zero-byte read. Receive errors clear
                        // bTerm instead, which ends this loop at the abort check.
                        if (receiveDone.WaitOne(WAIT_TIME, false))
                        {
                            //受信成功
                            clsLogger.WriteLog(LogLevel.INFORMATION, "受信成功 : " + sComputerName);
                            bRecieve = true;
                            break;
                        }

                        //中断チェック
                        if (!bTerm)
                        {
                            sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_BREAK_MESSAGE";
                            sErrorMessageString = sComputerName;

                            clsLogger.WriteLog(LogLevel.WARNING, "送信中断 : " + sComputerName);
                            return false;
                        }
                    }

                    //確認OK
                    if (bRecieve)
                    {
                        //受信OK（ステータス取得）
                        if (!string.IsNullOrEmpty(sErrorMessageCode))
                        {
                            //受信エラー
                            clsLogger.WriteLog(LogLevel.INFORMATION, "受信エラー");
                            return false;
                        }

                        //データあり
                        if (recvData.nResultSize <= 0)
                        {
                            sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_ERROR_MESSAGE";
                            sErrorMessageString = sComputerName;

                            clsLogger.WriteLog(LogLevel.INFORMATION, "受信データなし");
                            return false;
                        }

                        //結果データ保持
                        clsLogger.WriteLog(LogLevel.INFORMATION, "受信結果を保持");
                        // Copies only the filled part. For example, 1500 bytes held in a 2045-byte
                        // result array give a 1500-byte buffer and a size of 1500.
                        byteRecvResultBuffer = new byte[recvData.nResultSize];
                        nRecvResultBufferSize = recvData.nResultSize;
                        Array.Copy(recvData.byteResult, byteRecvResultBuffer, recvData.nResultSize);
                    }
                    else
                    {
                        //受信失敗
                        sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_ERROR_MESSAGE";
                        sErrorMessageString = sComputerName;

                        clsLogger.WriteLog(LogLevel.INFORMATION, "受信タイムアウト");
                        return false;
                    }

                }


                return true;
            }
            catch (SocketException ex)
            {
                //一般エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "Socket送信エラー : " + ex.ToString());
                // These catch paths set no error code, so the code cleared at the start is what
                // GetErrorMessageCode returns.
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return false;
            }
            finally
            {
                //終了処理
                try
                {
                    // Runs on every exit from the try block, whether Send succeeds or fails; only
                    // a socket still reported as connected is shut down and closed.
                    if (socketSend != null && socketSend.Connected)
                    {
                        //切断処理
                        clsLogger.WriteLog(LogLevel.WARNING, "切断処理");
                        socketSend.Shutdown(SocketShutdown.Both);
    					socketSend.Close();
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                    clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.ToString() + Environment.NewLine + trace.ToString());
                }

                // Clearing bTerm here makes IsBusy report false once Send returns, whatever the
                // outcome.
                bTerm = false;
            }
        }
        
        //中断
        public bool Break()
        {
            try
            {
                // Only flips the flag. Send notices it at its next abort check, which comes at
                // most one WAIT_TIME (500 ms) later while it is polling.
                bTerm = false;
                return true;
            }

            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return false;
            }
        }
        
        //処理中か確認
        public bool IsBusy()
        {
            // True from the start of Send until its finally block, unless Break or a failing
            // callback clears it earlier.
            return bTerm;
        }

        //受信データを取得
        public int GetRecvData(ref byte[] byteRecvBuffer)
        {
            try
            {
                //バッファチェック
                if (byteRecvBuffer == null)
                {
                    // A null or too-short buffer is replaced, so the caller must use the returned
                    // reference. A longer buffer is kept, and only its first nRecvResultBufferSize
                    // bytes are written.
                    byteRecvBuffer = new byte[nRecvResultBufferSize];
                }
                else
                {
                    if (byteRecvBuffer.Length < nRecvResultBufferSize)
                    {
                        byteRecvBuffer = new byte[nRecvResultBufferSize];
                    }
                }

                //データコピー
                Array.Copy(byteRecvResultBuffer, byteRecvBuffer, nRecvResultBufferSize);
                // Zero if no reception has succeeded yet, because the size starts at 0.
                return nRecvResultBufferSize;

            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return 0;
            }
        }

        //エラーメッセージコードを取得
        public string GetErrorMessageCode(ref string sErrorMessageString)
        {
            // The string comes back through the ref parameter and the code as the return value;
            // both describe the most recent Send.
            sErrorMessageString = this.sErrorMessageString;
            return sErrorMessageCode;
        }



        #endregion

        #region Privateメソッド
        //SERVER DISCONNECT
        private bool disconnectServer(Socket socketSend)
        {
            // Shuts down both directions before closing the socket passed in, which is a parameter
            // and not the field of the same name.
            try
            {
                socketSend.Shutdown(SocketShutdown.Both);
                socketSend.Close();

                return true;
            }
            catch (SocketException ex)
            {
                //一般エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "Socket接続終了エラー : " + ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                return false;
            }
        }

        //非同期通信/コールバック処理
        private void CallbackConnect(IAsyncResult ar)
        {
            try
            {
                // The socket comes from the state passed to BeginConnect rather than from the
                // field, which the connect loop replaces for each address.
                Socket socketSend = (Socket)ar.AsyncState;
                //しばらくしてもサーバに接続できないとSocketException
                socketSend.EndConnect(ar);

                connectDone.Set();
            }
            catch (SocketException ex)
            {
                //一般エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "Socket接続エラー : " + ex.ToString());
                // The code is set before the event so the waiter can tell failure from success
                // when its WaitOne returns.
                sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE";
                sErrorMessageString = sComputerName;

                clsLogger.WriteLog(LogLevel.WARNING, "送信処理 connectエラー");
                // 中断ではないので次のIPアドレスへ（待機側は接続エラーとして扱う）
                connectDone.Set();
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                // Other exceptions do not set connectDone; clearing bTerm makes the wait loop stop
                // at its abort check instead of waiting out the full time.
                bTerm = false;
            }
        }

        private void CallbackSend(IAsyncResult ar)
        {
            try
            {
                Socket socketSend = (Socket)ar.AsyncState;
                // EndSend returns the number of bytes sent; it is logged but not compared with the
                // requested size.
                int nResultSize = socketSend.EndSend(ar);

                clsLogger.WriteLog(LogLevel.INFORMATION, "送信コールバック処理 : {0}バイト送信", nResultSize);

                sendDone.Set();
            }
            catch (SocketException ex)
            {
                //一般エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "Socket送信エラー : " + ex.ToString());
                sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_ERROR_MESSAGE";
                sErrorMessageString = sComputerName;

                clsLogger.WriteLog(LogLevel.INFORMATION, "送信エラー");
                bTerm = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                bTerm = false;
            }
        }

        private void CallbackRecv(IAsyncResult ar)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.INFORMATION, "受信コールバック処理");


                clsRecvData recvData = (clsRecvData)ar.AsyncState;
                // A pending read can still complete after Send's finally block has closed the
                // socket; this branch returns without touching the events.
                if (!recvData.socket.Connected)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "未接続のため、受信キャンセル");
                    return;
                }

                //受信処理
                int nReceived = recvData.socket.EndReceive(ar);
                if (nReceived > 0)
                {
                    // Worked example: with 1020 bytes held in a 1024-byte array and 1024 more
                    // received, 1024 < 2044. The array therefore grows to 1 + 1020 + 1024 = 2045
                    // before the copy at offset 1020.
                    if (recvData.byteResult.Length < recvData.nResultSize + nReceived)
                    {
                        //配列の拡張
                        int nReqSize = 1 + recvData.nResultSize + nReceived;
                        Array.Resize(ref recvData.byteResult, nReqSize);
                    }
                    Array.Copy(recvData.byteRecvBuffer, 0, recvData.byteResult, recvData.nResultSize, nReceived);
                    recvData.nResultSize = recvData.nResultSize + nReceived;

                    //継続受信
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信継続");
                    // Re-arms the read with the same state object, so the next chunk is appended
                    // after nResultSize.
                    recvData.socket.BeginReceive(recvData.byteRecvBuffer, 0, recvData.byteRecvBuffer.Length, 0,
                                                 new AsyncCallback(CallbackRecv),
                                                 recvData);
                    return;     // 受信完了はサーバの切断（0バイト受信）時
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "受信終了");
                // Reached on a zero-byte read, which means the peer has closed its sending side.
                receiveDone.Set();

            }
            catch (SocketException ex)
            {
                //一般エラー
                clsLogger.WriteLog(LogLevel.INFORMATION, "Socket受信エラー : " + ex.ToString());
                sErrorMessageCode = "SETTING_DIALOG_NETWORK_COMPUTER_TEST_SEND_ERROR_MESSAGE";
                sErrorMessageString = sComputerName;

                clsLogger.WriteLog(LogLevel.INFORMATION, "受信エラー");
                // Clearing bTerm is how a receive failure reaches the waiting loop, since
                // receiveDone stays unset.
                bTerm = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + trace.ToString());
                bTerm = false;
            }
        }
        #endregion
    }
}
