/*
 * Hosts a .NET Remoting IPC server on the channel TalsaRiaIpcChannel and buffers incoming messages
 * until a polling caller picks them up. The constructor registers the server channel and publishes
 * a clsIpcFunction object. That object's OnTrance event feeds OnTranceRecvIpcMessageEvent, which
 * sorts each message by type into a response dictionary or a request dictionary, keyed by sequence
 * number and stored as hex text. Callers then poll: GetIpcRecvMessage takes one response out by
 * sequence number, RecvRequestIpcProc handles the lowest-numbered pending request and replies
 * through clsIpcSend, and GarbageIpcData drops responses whose key lies more than an hour of ticks
 * behind now. Both dictionaries are shared between the receive handler and the polling methods,
 * and each serves as its own lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorriLia;
using common;

using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Collections;
using System.Runtime.Remoting;
using System.Security.Principal;


namespace TalsaRia
{
    /// <summary>
    /// Owns the server channel, the published receiver object, the sender and both message buffers
    /// for the lifetime of one instance; the finalizer unregisters the channel.
    /// </summary>
    public class clsTerminalIpc
    {
         //-----------------------------
        // メンバ変数
        //-----------------------------
        private clsIpcSend ipcSend = null;     // IPC送信用クラス
        /// <summary>
        /// Keeps the published remoting object, and with it its OnTrance subscription, referenced
        /// by this instance; assigned in RegistIpcServer.
        /// </summary>
        private clsIpcFunction ipcRecv = null; // IPC受信用クラス

        /// <summary>
        /// Threshold checked only in the receive handler. Once the response dictionary holds more
        /// than 10 entries, the handler purges expired ones. Entries that have not expired stay, so
        /// the count can remain above 10.
        /// </summary>
        private const int IPC_RECV_MESSAGE_STORE_LIMIT = 10;                      // IPC受信メッセージ格納件数上限
        /// <summary>
        /// Measured in DateTime ticks of 100 ns, so 36,000,000,000 ticks equal 3,600 seconds, one
        /// hour. It is subtracted from DateTime.Now.Ticks to get the cutoff below which a key is
        /// deleted.
        /// </summary>
        private const long IPC_RECV_MESSAGE_STORE_LIMIT_TIME = 36000000000;        // IPC受信メッセージ保持期間
        /// <summary>
        /// Responses keyed by message sequence number, with the raw bytes held as a hex string.
        /// Each entry leaves when GetIpcRecvMessageFunction hands it out or when an expiry purge
        /// removes it.
        /// </summary>
        private SortedDictionary<long, string> dicIpcResponseMessage = null;      // IPC応答メッセージ格納用
        /// <summary>
        /// Pending requests, also keyed by sequence number and hex-encoded. Because the dictionary
        /// is sorted, First() in RecvRequestIpcProcFunction yields the lowest sequence number, so
        /// requests are handled in ascending key order. No expiry purge touches this dictionary.
        /// </summary>
        private SortedDictionary<long, string> dicIpcRequestMessage = null;       // IPCリクエストメッセージ格納用

        /// <summary>
        /// Held so UnregistIpcServer can remove the same channel from ChannelServices.
        /// </summary>
        private IpcServerChannel channel = null;           // IPCｻｰﾊﾞﾁｬﾝﾈﾙ

        //-----------------------------
        // コンストラクタ
        //-----------------------------
        public clsTerminalIpc()
        {
            // The dictionaries are created before the server is registered because the receive
            // handler locks on them and can run as soon as the object is published. If
            // registration fails, the constructor returns before ipcSend is assigned, so ipcSend
            // stays null.
            try
            {
                // IPC通信のメッセージ保持用の辞書を生成
                dicIpcResponseMessage = new SortedDictionary<long, string>();
                dicIpcRequestMessage = new SortedDictionary<long, string>();

                // IPCサーバを立てる
                if (RegistIpcServer("TalsaRiaIpcChannel") == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "IPCサーバチャンネルの登録に失敗しました : TalsaRiaIpcChannel");
                    return;
                }

                // IPC送信クラス生成
                ipcSend = new clsIpcSend();
            }
            catch (Exception e)
            {
                // Logs the exception together with the current call stack; the constructor does
                // not rethrow, so the caller receives an instance even when setup failed.
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }
       
        }


        //-----------------------------
        // デストラクタ
        //-----------------------------
        ~clsTerminalIpc()
        {
            // Runs on the finalizer thread at an unspecified time after the instance becomes
            // unreachable, so the channel stays registered until then. Only the response
            // dictionary is cleared here.
            try
            {
                ipcSend = null;
                ipcRecv = null;
                if (dicIpcResponseMessage != null)
                {
                    dicIpcResponseMessage.Clear();
                    dicIpcResponseMessage = null;
                }

                // IPC受信処理の登録を解除
                UnregistIpcServer();
                return;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }
        }

        //-----------------------------
        // IPC受信メッセージ取得
        //-----------------------------
        /// <summary>
        /// IPC受信メッセージ取得
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="byteIpcRecvMessage">受信バッファ</param>
        /// <param name="nIpcRecvMessageBytes">受信バッファ有効バイト数</param>
        /// <returns></returns>
        public bool GetIpcRecvMessage(long nMessageSeqNo, ref byte[] byteIpcRecvMessage, ref int nIpcRecvMessageBytes)
        {
            // Returns true with nIpcRecvMessageBytes set to 0 when no response with that sequence
            // number has arrived yet. Callers must therefore test the byte count, not only the
            // return value, to know whether data came back.
            return GetIpcRecvMessageFunction(nMessageSeqNo, ref byteIpcRecvMessage, ref nIpcRecvMessageBytes);
        }


        public bool SendIpcData(string sIpcChannel, byte[] byteSendBuffer, int nSendBufferByes)
        {
            // Forwards to clsIpcSend; ipcSend is assigned only after the server channel has
            // registered successfully in the constructor.
            return ipcSend.SendIpcData(sIpcChannel, byteSendBuffer, nSendBufferByes);
        }

        //-----------------------------
        // IPCリクエスト受信メソッド
        //-----------------------------
        public bool RecvRequestIpcProc()
        {
            // Handles at most one pending request per call, so it has to be called repeatedly to
            // drain the request dictionary.
            return RecvRequestIpcProcFunction();
        }


        //-----------------------------
        // IPCガーベッジ
        //-----------------------------
        public bool GarbageIpcData()
        {
            // Purges expired responses however many are stored, unlike the count-triggered purge
            // inside the receive handler.
            return GarbageIpcDataFunction();
        }


        //--------------------------------
        // IPCサーバチャンネルの登録
        //--------------------------------
        /// <summary>
        /// IPCサーバチャンネルの登録
        /// </summary>
        /// <param name="sIpcChannel"></param>
        /// <returns></returns>
        private bool RegistIpcServer(string sIpcChannel)
        {
            // Any exception from the account lookup, channel creation, registration or publishing
            // is logged and reported as false.
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "IPCサーバチャンネル登録開始");

                // ローカルシステムアカウント名を取得する
                NTAccount adminGroupAccount = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Translate(typeof(NTAccount)) as NTAccount;

                // IPCサーバチャンネルのプロパティを設定する
                IDictionary serverPropaties = new Hashtable();
                serverPropaties["name"] = string.Empty;    // 名称
                serverPropaties["priority"] = "20";        // 待ち受けの優先度
                serverPropaties["portName"] = sIpcChannel; // ポート名
                // With impersonation enabled at level Impersonation, the server can act under the
                // calling client's identity while it handles a call.
                serverPropaties["tokenImpersonationLevel"] = TokenImpersonationLevel.Impersonation; // なりすましレベルを「偽装」に設定

                // IPCのセキュリティ設定
                serverPropaties["impersonation"] = true;  // 演技（なりすまし）を有効にする
                serverPropaties["secure"] = true;   // 処理を安全にする
                // authorizedGroup limits which accounts may connect to the channel. The value is
                // the name translated from the well-known LocalSystem SID, so it follows the
                // operating system's own account naming.
                serverPropaties["authorizedGroup"] = adminGroupAccount.Value;

                // IPCサーバチャンネルを有効にする
                channel = new IpcServerChannel(serverPropaties, null);

                // IPCチャンネル登録
                clsLogger.WriteLog(LogLevel.DEBUG, "IPCチャンネル登録 : " + sIpcChannel);
                // ensureSecurity is passed as true only when the Mono.Runtime type cannot be
                // loaded, that is, when running outside Mono.
                ChannelServices.RegisterChannel(channel, Type.GetType("Mono.Runtime") == null);     // Mono(unixソケット)はセキュア指定不可

                // IPC受信クラスのメソッドを登録
                clsLogger.WriteLog(LogLevel.DEBUG, "イベントを登録 : message");
                ipcRecv = new clsIpcFunction();
                ipcRecv.OnTrance += OnTranceRecvIpcMessageEvent;
                RemotingServices.Marshal(ipcRecv, "message", typeof(clsIpcFunction));


                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }


        //--------------------------------
        // IPCサーバチャンネルの登録解除
        //--------------------------------
        /// <summary>
        /// IPCサーバチャンネルの登録解除
        /// </summary>
        /// <returns></returns>
        private bool UnregistIpcServer()
        {
            // Returns true also when no channel was ever registered.
            try
            {
                if (channel != null)
                {
                    // IPCチャンネル解放
                    clsLogger.WriteLog(LogLevel.DEBUG, "IPCチャンネル解放");
                    ChannelServices.UnregisterChannel(channel);
                }

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }


        //------------------------------
        // IPCサーバ受信イベントメソッド
        //------------------------------
        // IPC受信イベント
        //
        // ＜引数＞
        // e : IPC受信イベント引数
        // 
        // ＜戻り値＞
        // なし
        private void OnTranceRecvIpcMessageEvent(clsIpcFunction.clsInitMftEventArg e)
        {
            // Called for each message delivered to the published clsIpcFunction object, possibly
            // while the polling methods run on another thread. A message with a null buffer or an
            // unreadable sequence number is logged and dropped.
            try
            {
                // 受信データをバッファに格納
                if (e.byteRecvBuffer == null)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "IPC受信メッセージ : NULLエラー");
                    return;
                }

                long nMessageSeqNo = 0;
                if (clsIpcMessage.GetRecvMessageSeqNo(e.byteRecvBuffer, ref nMessageSeqNo) == false)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "IPC受信メッセージシーケンス番号取得エラー");
                    return;
                }

                bool bResponse = false;
                bool bRequest = false;
                // Seven response types, ERROR_RESPONSE among them, go to the response dictionary,
                // and GET_SERVER_VERSION goes to the request dictionary. Any other type is stored
                // nowhere but still lets the expiry check below run.
                switch (clsIpcMessage.GetIpcMessageType(e.byteRecvBuffer))
                {
                    // 応答メッセージ
                    case clsIpcConst.MESSAGE_TYPE.RESPONSE_DRIVE_MFT_DATA:
                    case clsIpcConst.MESSAGE_TYPE.RESPONSE_NTFS_DRIVE_INFO:
                    case clsIpcConst.MESSAGE_TYPE.RESPONSE_MFT_RECORD:
                    case clsIpcConst.MESSAGE_TYPE.RESPONSE_MFT_UPDATE:
                    case clsIpcConst.MESSAGE_TYPE.RESPONSE_HEART_BEAT:
                    case clsIpcConst.MESSAGE_TYPE.RESPONSE_SERVER_VERSION:
                    case clsIpcConst.MESSAGE_TYPE.ERROR_RESPONSE:
                        bResponse = true;
                        break;

                    // リクエストメッセージ
                    case clsIpcConst.MESSAGE_TYPE.GET_SERVER_VERSION:
                        bRequest = true;
                        break;

                    default:
                        break;
                }
              
                // 応答メッセージ
                if (bResponse == true)
                {
                    // リクエストメッセージシーケンス番号で判定し、存在しなければ新規キーで追加する。
                    lock (dicIpcResponseMessage)
                    {
                        // A repeated sequence number keeps the first message and discards the new
                        // one. The early return also skips the expiry check below.
                        if (dicIpcResponseMessage.ContainsKey(nMessageSeqNo) == true)
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "受信応答メッセージ格納 同一メッセージシーケンス番号受信エラー : " + nMessageSeqNo.ToString());
                            return;
                        }
                        else
                        {
                            // The bytes are stored as the string from
                            // clsByteControl.BytesToHexString and are turned back into bytes only
                            // when taken out.
                            dicIpcResponseMessage.Add(nMessageSeqNo, clsByteControl.BytesToHexString(e.byteRecvBuffer));
                            clsLogger.WriteLog(LogLevel.DEBUG, "IPC応答メッセージ受信 : " + e.byteRecvBuffer.Length.ToString() + "bytes  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        }
                    }
                }
                // リクエストメッセージ
                else if (bRequest == true)
                {
                    // リクエストメッセージシーケンス番号で判定し、存在しなければ新規キーで追加する。
                    lock (dicIpcRequestMessage)
                    {
                        // Same duplicate rule as for responses: the first arrival with a given
                        // sequence number wins.
                        if (dicIpcRequestMessage.ContainsKey(nMessageSeqNo) == true)
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "受信リクエストメッセージ格納 同一メッセージシーケンス番号受信エラー : " + nMessageSeqNo.ToString());
                            return;
                        }
                        else
                        {
                            dicIpcRequestMessage.Add(nMessageSeqNo, clsByteControl.BytesToHexString(e.byteRecvBuffer));
                            clsLogger.WriteLog(LogLevel.DEBUG, "IPCリクエストメッセージ受信 : " + e.byteRecvBuffer.Length.ToString() + "bytes  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        }
                    }
                }

                // Only the response dictionary is trimmed here. The trim starts only above
                // IPC_RECV_MESSAGE_STORE_LIMIT entries and then deletes just the keys older than
                // the cutoff. For example, with 11 entries whose keys are all newer than now minus
                // one hour in ticks, nothing is removed and the count stays at 11.
                lock (dicIpcResponseMessage)
                {
                    // 受信メッセージ件数制限から越えていたら古いものから削除
                    if (dicIpcResponseMessage.Count > IPC_RECV_MESSAGE_STORE_LIMIT)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "IPC受信メッセージ格納バッファ格納件数上限オーバー : " + dicIpcResponseMessage.Count.ToString() + "件");

                        // 削除タイミング時刻
                        long lSpanTime = System.DateTime.Now.Ticks - IPC_RECV_MESSAGE_STORE_LIMIT_TIME;

                        // 削除対象のキーを集める
                        HashSet<long> hsDicDeleteKeys = new HashSet<long>();
                        // Keys are collected first and removed afterwards because a
                        // SortedDictionary cannot be modified while its key collection is being
                        // enumerated.
                        foreach (long lKey in dicIpcResponseMessage.Keys)
                        {
                            // The keys are sequence numbers but are compared against a tick value,
                            // so expiry here treats each key as a DateTime tick count.
                            if (lKey < lSpanTime)
                            {
                                hsDicDeleteKeys.Add(lKey);
                            }
                        }

                        // 削除実行
                        if (hsDicDeleteKeys.Count > 0)
                        {
                            foreach (long lDeleteKey in hsDicDeleteKeys)
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "IPC受信メッセージ 保持期限オーバーにより削除 : " + lDeleteKey.ToString());
                                dicIpcResponseMessage.Remove(lDeleteKey);
                            }

                            hsDicDeleteKeys.Clear();
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }

        //-----------------------------
        // 指定メッセージシーケンス番号のIPC受信メッセージ取得
        //-----------------------------
        // 指定メッセージシーケンス番号のIPC受信メッセージ取得 
        //
        // ＜引数＞
        // nMessageSeqNo : メッセージシーケンス番号
        // byteIpcRecvMessage : 受信バッファ
        // nIpcRecvMessageBytes : 受信バッファ有効バイト数
        //
        // ＜戻り値＞
        // 処理結果
        private bool GetIpcRecvMessageFunction(long nMessageSeqNo, ref byte[] byteIpcRecvMessage, ref int nIpcRecvMessageBytes)
        {
            try
            {
                lock (dicIpcResponseMessage)
                {
                    // A missing key is not an error: the method reports success with zero bytes,
                    // so a caller can keep polling until the response arrives.
                    if (dicIpcResponseMessage.ContainsKey(nMessageSeqNo) == false)
                    {
                        // 指定したキーが存在しない
                        nIpcRecvMessageBytes = 0;
                        return true;
                    }

                    // 辞書に書き込まれていれば、それはIPC受信メッセージ
                    // その該当するDictionaryのValueをIPCメッセージ受信バッファにチェックイン
                    nIpcRecvMessageBytes = clsByteControl.HexStringToBytes(dicIpcResponseMessage[nMessageSeqNo], ref byteIpcRecvMessage);

                    // 該当するメッセージシーケンス番号の受信メッセージを削除
                    dicIpcResponseMessage.Remove(nMessageSeqNo);
                    // The entry was removed just before returning, so each response can be fetched
                    // only once; a second call with the same sequence number gets zero bytes.
                    return true;
                }
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());

                // On exception the byte count is zeroed and false is returned, which separates a
                // failure from a response that has not yet arrived.
                nIpcRecvMessageBytes = 0;
                return false;
            }
        }

        //-----------------------------
        // IPCリクエスト受信メソッド
        //-----------------------------
        private bool RecvRequestIpcProcFunction()
        {
            try
            {
                long nMessageSeqNo;
                byte[] byteRecvBuffer;
                // Only the lookup and decoding run under the lock. The request is processed
                // outside it, so the receive handler can keep adding entries while a reply is
                // built and sent.
                lock (dicIpcRequestMessage)
                {
                    if (dicIpcRequestMessage == null || dicIpcRequestMessage.Count == 0)
                    {
                        return true;
                    }

                    // 処理対象の受信データを取得
                    nMessageSeqNo = dicIpcRequestMessage.First().Key;
                    clsLogger.WriteLog(LogLevel.DEBUG, "処理対象受信データキー : " + nMessageSeqNo.ToString());
                    // Uses the HexStringToBytes overload that returns a new array instead of
                    // filling a ref buffer.
                    byteRecvBuffer = clsByteControl.HexStringToBytes(dicIpcRequestMessage[nMessageSeqNo]);
                }

                clsIpcConst.MESSAGE_TYPE eMessageKind = clsIpcMessage.GetIpcMessageType(byteRecvBuffer);

                string sProcErrorReason = "";

                // 要求元への応答
                bool bRequest = false;
                // GET_SERVER_VERSION is the only request type handled. GetServerVersion sends the
                // normal reply itself and returns false on any failure, which becomes an error
                // reply below.
                if (eMessageKind == clsIpcConst.MESSAGE_TYPE.GET_SERVER_VERSION)
                {
                    bRequest = true;
                    if (GetServerVersion(byteRecvBuffer) == false)
                    {
                        sProcErrorReason = "サーババージョン情報取得エラー";
                    }
                }
                else
                {
                    bRequest = false;
                }

                // The entry is removed only when the type read here is GET_SERVER_VERSION, the one
                // request type the receive handler stores. Removal happens whether the reply
                // succeeded or not, so a failed request is not retried.
                if (bRequest == true)
                {
                    // エラー応答
                    if (string.IsNullOrEmpty(sProcErrorReason) == false)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "受信メッセージ処理エラー発生 : " + nMessageSeqNo.ToString() + " : " + sProcErrorReason);

                        // 受信メッセージからISXシーケンス番号取得してエラー応答
                        long nIsxSeqNo = 0;
                        // The sequence number is read again from the request, so the error reply
                        // carries the same number the request used.
                        if (clsIpcMessage.GetRecvMessageSeqNo(byteRecvBuffer, ref nIsxSeqNo) == false)
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "受信メッセージ処理 メッセージシーケンス番号取得エラー : " + nMessageSeqNo.ToString());
                        }
                        else
                        {
                            string sSender = clsIpcMessage.GetRecvSenderIpcChannel(byteRecvBuffer);
                            if (string.IsNullOrEmpty(sSender) == true)
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "受信メッセージ処理 要求元IPCチャンネル未登録 : " + nMessageSeqNo.ToString());
                            }
                            else
                            {
                                // エラー応答バッファを作成し、IPC通信で送信する
                                byte[] byteResponseMessageBuf = null;
                                int nResponseBytes = 0;
                                // The error reply names TalsaRiaIpcChannel as its sender and is
                                // sent to the channel taken from the request.
                                if (clsIpcMessage.WriteErrorResponseBuf(nIsxSeqNo, "TalsaRiaIpcChannel", sProcErrorReason,
                                    ref byteResponseMessageBuf, ref nResponseBytes) == true)
                                {
                                    ipcSend.SendIpcData(sSender, byteResponseMessageBuf, nResponseBytes);
                                }
                            }
                        }
                    }

                    //  受信処理対象のリクエストメッセージを受信辞書から削除
                    lock (dicIpcRequestMessage)
                    {
                        dicIpcRequestMessage.Remove(nMessageSeqNo);
                    }
                }


                // 成功終了
                byteRecvBuffer = null;
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        //-----------------------------
        // サーババージョン情報取得
        //-----------------------------
        private bool GetServerVersion(byte[] byteRecvMessageBuf)
        {
            // Builds the reply to a GET_SERVER_VERSION request and sends it straight to the
            // channel named in the request. Each failing step logs a warning and returns false, so
            // the caller can send an error reply instead.
            byte[] byteRecvBuff = null;
            try
            {
                // ----------------------------------------
                // 受信メッセージバッファから必要な情報を取得する
                // ----------------------------------------
                // IPC送受信用にメッセージシーケンス番号を取得
                long nMessageSeqNo = 0;
                if (clsIpcMessage.GetRecvMessageSeqNo(byteRecvMessageBuf, ref nMessageSeqNo) == false)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "サーババージョン情報取得 受信メッセージシーケンス番号取得エラー");
                    return false;
                }

                // 要求元IPCチャンネルを取得
                string sSenderIpcChannel = clsIpcMessage.GetRecvSenderIpcChannel(byteRecvMessageBuf);
                if (string.IsNullOrEmpty(sSenderIpcChannel) == true)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "サーババージョン情報取得 要求元IPCチャンネル未登録 : 受信メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                    return false;
                }

                // ----------------------------------------
                // バージョン取得用に生成するバッファ
                // ----------------------------------------
                int nResponceMessageBytes = 0;

                // バージョン情報を取得
                double dServiceModuleVersion = Assembly.GetExecutingAssembly().GetName().Version.Major + (Assembly.GetExecutingAssembly().GetName().Version.Minor / 10.0) +
                    (Assembly.GetExecutingAssembly().GetName().Version.Build / 100.0);

                // ----------------------------------------
                // サーババージョン情報送信
                // ----------------------------------------
                // IPC通信メッセージ
                clsLogger.WriteLog(LogLevel.DEBUG, "IPC通信メッセージ サーババージョン情報送信開始 : メッセージシーケンス番号=" + nMessageSeqNo.ToString() + "  サービスモジュールバージョン=" + dServiceModuleVersion.ToString("000.00"));
                // dServiceModuleVersion folds Major, Minor and Build of the executing assembly
                // into one double, with Minor as tenths and Build as hundredths. For example,
                // version 1.2.3 gives 1 + 0.2 + 0.03 = 1.23, which the format "000.00" logs as
                // 001.23.
                clsLogger.WriteLog(LogLevel.DEBUG, "サーババージョン情報 : Ver." + dServiceModuleVersion.ToString("000.00"));

                // The reply reuses the request's sequence number and names TalsaRiaIpcChannel as
                // its sender; the builder returns the buffer and its valid length through ref.
                if (clsIpcMessage.WriteResponseServerVersionBuf(nMessageSeqNo, "TalsaRiaIpcChannel", dServiceModuleVersion, ref byteRecvBuff, ref nResponceMessageBytes) == false)
                {
                    // バッファIPC作成エラー
                    clsLogger.WriteLog(LogLevel.WARNING, "サーババージョン情報取得 バッファ作成エラー");
                    return false;
                }

                // IPC通信でサーババージョン情報を送出
                if (ipcSend.SendIpcData(sSenderIpcChannel, byteRecvBuff, nResponceMessageBytes) == false)
                {
                    // A send failure after a successful build also returns false, so the caller
                    // then tries to send an error reply to the same channel.
                    clsLogger.WriteLog(LogLevel.WARNING, "IPC通信メッセージ サーババージョン情報応答送信エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "IPC通信メッセージ サーババージョン情報送信完了 : メッセージシーケンス番号=" + nMessageSeqNo.ToString());


                // 成功終了
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // Drops the reference to the reply buffer on every exit path, including the early
                // returns.
                byteRecvBuff = null;
            }
        }


        //-----------------------------
        // IPCガーベッジ
        //-----------------------------
        private bool GarbageIpcDataFunction()
        {
            try
            {
                // Runs the same expiry purge as the receive handler but without the count
                // threshold, so one call removes every response whose key lies below now minus one
                // hour in ticks. Returns true even when nothing was removed.
                if (dicIpcResponseMessage != null)
                {
                    lock (dicIpcResponseMessage)
                    {
                        // 削除タイミング時刻
                        long lSpanTime = System.DateTime.Now.Ticks - IPC_RECV_MESSAGE_STORE_LIMIT_TIME;

                        // 削除対象のキーを集める
                        HashSet<long> hsDicDeleteKeys = new HashSet<long>();
                        foreach (long lKey in dicIpcResponseMessage.Keys)
                        {
                            // With DateTime.Now.Ticks at T, a key of T − 36,000,000,001 is
                            // deleted, while a key of T − 36,000,000,000 is kept, because the test
                            // is strictly less-than.
                            if (lKey < lSpanTime)
                            {
                                hsDicDeleteKeys.Add(lKey);
                            }
                        }

                        // 削除実行
                        if (hsDicDeleteKeys.Count > 0)
                        {
                            foreach (long lDeleteKey in hsDicDeleteKeys)
                            {
                                clsLogger.WriteLog(LogLevel.INFORMATION, "IPC受信メッセージ 保持期限オーバーにより削除 : " + lDeleteKey.ToString());
                                dicIpcResponseMessage.Remove(lDeleteKey);
                            }

                            hsDicDeleteKeys.Clear();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
    }
}
