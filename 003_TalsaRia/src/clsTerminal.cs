/*
 * Owns the socket server and the IPC server for terminals. It creates both at construction and
 * forwards the IPC message calls to the IPC server.
 */
using System;
using common;

namespace TalsaRia
{
    
    // 端末インスタンス生成クラス
    //   IPC・Socket共に使用
    public class clsTerminal
    {
        // ソケットサーバ
        clsTerminalSocket terminalSocketServer;

        // IPCサーバ
        clsTerminalIpc terminalIpcServer;

        // コンストラクタ
        public clsTerminal()
        {
            // A failure while creating either server is logged and swallowed, so the object can
            // exist with one or both fields still null.
            try
            {
                // ソケットサーバ設定
                terminalSocketServer = new clsTerminalSocket();

                // IPCサーバ設定
                terminalIpcServer = new clsTerminalIpc();
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            return;
        }

        // デストラクタ
        ~clsTerminal()
        {
            // Runs as the finalizer. Only the socket server gets an explicit Stop, and only while
            // it reports running; the IPC server reference is just cleared.
            try
            {
                // ソケットサーバ停止
                if (this.terminalSocketServer != null && this.terminalSocketServer.IsRunning())
                {
                    // ソケットサーバ停止
                    this.terminalSocketServer.Stop();
                }

                // IPCサーバ停止
                this.terminalIpcServer = null;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            return;
        }

        // 端末受信メッセージ取得
        public bool GetIpcRecvMessage(long nMessageSeqNo, ref byte[] byteIpcRecvMessage, ref int nIpcRecvMessageBytes)
        {
            // These four methods forward to terminalIpcServer unchanged and rely on the
            // constructor having created it.
            return this.terminalIpcServer.GetIpcRecvMessage(nMessageSeqNo, ref byteIpcRecvMessage, ref nIpcRecvMessageBytes);
        }

        // 端末送信データ設定
        public bool SendIpcData(String sIpcChannel, byte[] byteSendBuffer, int nSendBufferByes)
        {
            return this.terminalIpcServer.SendIpcData(sIpcChannel, byteSendBuffer, nSendBufferByes);
        }

        // IPC端末要求受信処理
        public bool RecvRequestIpcProc()
        {
            return this.terminalIpcServer.RecvRequestIpcProc();
        }

        // 端末からの受信要求データ破棄
        public bool GarbageIpcData()
        {
            return this.terminalIpcServer.GarbageIpcData();
        }
    }
}
