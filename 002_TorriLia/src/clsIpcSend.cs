using System;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using common;
using System.Diagnostics;


namespace TorriLia
{
    /// <summary>
    /// Inherits clsIpcConst so the protocol enums and channel names can be used without
    /// qualification.
    /// </summary>
    public class clsIpcSend : clsIpcConst
    {
        ///////////////////////////////////////////////////////////////////////////////
        // IPCメッセージ送信リトライ回数
        ///////////////////////////////////////////////////////////////////////////////
        private const int RETRY_COUNT = 2;

        ///////////////////////////////////////////////////////////////////////////////
        // 再送信間隔（単位=ミリ秒）
        ///////////////////////////////////////////////////////////////////////////////
        private const int RETRY_INTERVAL_SECOND = 5000;

        ///////////////////////////////////////////////////////////////////////////////
        // コンストラクタ
        ///////////////////////////////////////////////////////////////////////////////
        public clsIpcSend()
        {
            // The channel is static in clsIpcFunction, so only an instance created while no
            // channel is registered actually registers one.
            try
            {
                // IPCチャネル作成
                clsIpcFunction.InitIpcClient();
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        // デストラクタ
        ///////////////////////////////////////////////////////////////////////////////
        ~clsIpcSend()
        {
            // Runs on the finalizer thread. Because the channel is shared, finalizing any one
            // instance unregisters it for all; the next clsIpcSend constructed registers it again.
            try
            {
                // IPCチャネル破棄
                clsIpcFunction.ReleaseIpcClient();
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        // IPCメッセージ送信
        ///////////////////////////////////////////////////////////////////////////////
        public bool SendIpcData(string sIpcChannel, byte[] byteSendBuffer, int nSendBufferByes)
        {
            try
            {
                //---------------------------
                // 送信バッファのバイト数確認
                //---------------------------
                if ((byteSendBuffer == null) || (byteSendBuffer.Length < nSendBufferByes))
                {
                    // Null and undersized buffers are rejected, with the actual length logged (0
                    // for null).
                    int nLen = 0;
                    if (byteSendBuffer != null)
                    {
                        nLen = byteSendBuffer.Length;
                    }
                    clsLogger.WriteLog(LogLevel.WARNING, "IPCデータ送信 : 送信データバッファサイズ不正  送信データバッファ=" + nLen + "bytes  送信データバッファバイト数=" + nSendBufferByes);
                    return (false);
                }

                //---------------------------
                // メッセージ送信（再送信ありの場合は２回送信行う）
                //---------------------------
                bool ipcSendResult = true;
                // At most two attempts. If the first call throws RemotingException, there is a
                // 5000 ms sleep, and if the second succeeds the loop breaks and true is returned.
                // If both throw, a further 5000 ms sleep follows the last attempt before false is
                // returned, about 10 s in all.
                for (int count = 0; count < RETRY_COUNT; count++)
                {
                    if (count >= 1)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "IPCデータ送信(" + (count + 1) + "回目) : ipc://" + sIpcChannel + "/message");
                    }

                    // Activator.GetObject only builds a proxy; the connection is attempted when
                    // SendIpcMessage is invoked, so a missing server surfaces as a
                    // RemotingException on that call.
                    try
                    {
                        // リモートインスタンスを取得
                        clsIpcFunction remote = (clsIpcFunction)Activator.GetObject(typeof(clsIpcFunction), "ipc://" + sIpcChannel + "/message");

                        // ipcSendResult is true while a retry is needed: it is cleared before the
                        // call, set again only in the RemotingException handler, and inverted on
                        // return. The bool returned by the remote SendIpcMessage is not read.
                        ipcSendResult = false;

                        // サーバー側のメソッドを呼び出し
                        remote.SendIpcMessage(byteSendBuffer, nSendBufferByes);
                    }
                    catch (RemotingException e)
                    {
                        // Only RemotingException leads to a retry; any other exception escapes to
                        // the outer catch and ends the send with false at once.
                        clsLogger.WriteLog(LogLevel.INFORMATION, "IPCデータ送信エラー(RemotingException) : " + e.ToString());
                        ipcSendResult = true;
                    }

                    if (ipcSendResult == false)
                    {
                        break;
                    }
                    Thread.Sleep(RETRY_INTERVAL_SECOND);
                }

                //---------------------------
                // 復帰値セット
                //---------------------------
                return (!ipcSendResult);
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return (false);
            }
            finally
            {
            }
        }
    }
}
