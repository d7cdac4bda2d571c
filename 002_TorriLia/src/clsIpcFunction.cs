using System;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using common;
using System.Diagnostics;

namespace TorriLia
{
    /// <summary>
    /// Derives from MarshalByRefObject so that remote callers get a proxy, and methods run in the
    /// hosting process rather than on a copy.
    /// </summary>
    public class clsIpcFunction: MarshalByRefObject
    {
        //*====================================================================================
        //* イベント（非同期監視実行）
        //*====================================================================================
        public event CallEventHandler OnTrance = null;

        /// <summary>
        /// Handlers receive the trimmed buffer. They run synchronously on the thread that serviced
        /// the remote call, so a slow handler delays the sender's return from SendIpcMessage.
        /// </summary>
        public delegate void CallEventHandler(clsInitMftEventArg e);

        //*====================================================================================
        //* イベント引数
        //*====================================================================================
        public class clsInitMftEventArg : EventArgs
        {
            /// <summary>
            /// Starts as an empty array; the constructor replaces it with the caller's array
            /// itself, not a copy.
            /// </summary>
            byte[] m_byteRecvBuffer = new byte[0];
            public byte[] byteRecvBuffer
            {
                get { return m_byteRecvBuffer; }
                set { m_byteRecvBuffer = value; }
            }

            public clsInitMftEventArg(byte[] byteArgRecvBuffer)
            {
                m_byteRecvBuffer = byteArgRecvBuffer;
            }
        }

        /// <summary>
        /// Process-wide channel; null means it is not registered, which both InitIpcClient and
        /// ReleaseIpcClient test.
        /// </summary>
        public static IpcClientChannel clientChannel;
        public int Counter { get; set; }

        //----------------                                                                       
		//--- メソッド    --- 
		//----------------   

        //---------------------------------------------------------------------------------------
        //寿命フリー指定
        //---------------------------------------------------------------------------------------
        public override Object InitializeLifetimeService()
        {
            // Returning null gives the object an unlimited remoting lease, so a published instance
            // is not disconnected after sitting idle.
            return (null);
        }

        ///////////////////////////////////////////////////////////////////////////////
        // IPCチャネル作成
        ///////////////////////////////////////////////////////////////////////////////
        public static bool InitIpcClient()
        {

            Boolean bRetStruct;

            try
            {
                // The null test makes repeated calls do nothing: only the first registers a
                // channel, until ReleaseIpcClient clears it.
                if (clientChannel == null)
                {
                    // RegisterChannel throws if a channel with the same name is already
                    // registered, and the catch turns that into false.
                    clientChannel = new IpcClientChannel(new System.Collections.Hashtable { { "name", "ipc client" } }, null);     // 既定名(Monoではunixでサーバと重複)を明示
                    ChannelServices.RegisterChannel(clientChannel, Type.GetType("Mono.Runtime") == null);     // Mono(unixソケット)はセキュア指定不可
                }

                //---------------
                // 復帰値
                //---------------
                bRetStruct = true;

                return (bRetStruct);
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());

                return (false);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        // IPCチャネル破棄
        ///////////////////////////////////////////////////////////////////////////////
        public static bool ReleaseIpcClient()
        {

            Boolean bRetStruct;

            try
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                    // Clearing the field lets a later InitIpcClient register a fresh channel.
                    clientChannel = null;
                }

                //---------------
                // 復帰値
                //---------------
                bRetStruct = true;

                return (bRetStruct);
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());

                return (false);
            }
        }


        ///////////////////////////////////////////////////////////////////////////////
        // IPCメッセージ送信
        ///////////////////////////////////////////////////////////////////////////////
        public bool SendIpcMessage(byte[] byteSendDataBuffer, int nSendDataBufferBytes)
        {
            try
            {
                //---------------------------
                // バッファ不正のとき
                //---------------------------
                if ((byteSendDataBuffer == null) || (byteSendDataBuffer.Length < nSendDataBufferBytes))
                {
                    // A null buffer or a count larger than the array is rejected before any
                    // copying, so Array.Copy never reads past the end. A negative count passes
                    // this test, but then new byte[] throws and the catch returns false.
                    clsLogger.WriteLog(LogLevel.WARNING, "IPC送信エラー（送信データバッファ不正）");
                    return (false);
                }

                //---------------------------
                // 送信バッファとIPC送信バイト数が不一致（送信バッファのほうが多い場合）、送信バッファを再作成
                //---------------------------
                if (byteSendDataBuffer.Length != nSendDataBufferBytes)
                {
                    // Example: a 256-byte array with a count of 40 yields a new 40-byte array
                    // holding the first 40 bytes, so handlers see exactly the message length.
                    byte[] newBuf = new byte[nSendDataBufferBytes];
                    Array.Copy(byteSendDataBuffer, 0, newBuf, 0, nSendDataBufferBytes);
                    byteSendDataBuffer = newBuf;
                }

                //---------------------------
                // イベント処理（※ Send 待機しているところを動かすために使用）
                //---------------------------
                if (OnTrance != null)
                {
                    // Runs only when a handler is subscribed; true is returned either way, so the
                    // sender cannot tell whether anyone received the bytes.
                    OnTrance(new clsInitMftEventArg(byteSendDataBuffer));
                }

                //---------------------------
                // 復帰値セット
                //---------------------------
                return (true);
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + e.TargetSite + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return (false);
            }
        }
    }
}
