/*
 * Runs the service end of a remoting IPC link that answers NTFS drive requests. An incoming
 * message is queued under its arrival time, a self-rearming one-shot timer takes the oldest entry
 * on each tick, and a dispatcher routes it by message type to handlers that read the drive and
 * reply through the send object. Bulk MFT record data travels through named shared memory rather
 * than messages, while USN update data goes to a separate shared memory or a temporary file. start
 * must run before messages arrive, because it creates the timer, journal buffer and send object
 * that the handlers use; stop releases them.
 */
using common;
using TorriLia;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace DorviRa
{
    /// <summary>
    /// DorviRaのIPC通信管理
    /// </summary>
    public class clsIpcTerminal
    {
        #region [メンバー変数定義]

        /// <summary>
        /// 受信データテーブル
        /// </summary>
        private SortedDictionary<long, byte[]> dicIpcRecvBuffer = new SortedDictionary<long, byte[]>();

        #region [IPC受信関連]

        /// <summary>
        /// IPC受信タイマ処理間隔(msec)
        /// </summary>
        private const int RECV_TIMER_INTERVAL = 100;

        /// <summary>
        /// IPC受信タイマ作動回数
        /// </summary>
        private const int SUSPEND_COUNT = 600;

        /// <summary>
        /// IPC受信データテーブルロックオブジェクト
        /// </summary>
        private object lockIpcRecv = new object();

        /// <summary>
        /// データ処理ロックオブジェクト
        /// </summary>
        private object lockDataProc = new object();

        /// <summary>
        /// IPC受信タイマ処理実行回数
        /// </summary>
        private int nTimerSuspendCounter = 0;

        #endregion

        #region [MFT取得関連]

        /// <summary>
        /// IPC受信日時（MFT取得要求）
        /// </summary>
        private DateTime dtRecvGetMftData = new DateTime(0);

        /// <summary>
        /// IPC受信日時（MFT取得キャンセル）
        /// </summary>
        private DateTime dtRecvCancel = new DateTime(0);

        /// <summary>
        /// 受信タイマ
        /// </summary>
        private System.Threading.Timer timerRecv;

        /// <summary>
        /// 受信タイマ起動状態フラグ
        /// </summary>
        private bool bRecvTimerEnable = false;

        /// <summary>
        /// USNジャーナル取得構造体ポインタ
        /// </summary>
        private IntPtr pReadUsnJournal = IntPtr.Zero;

        /// <summary>
        /// MFT取得タスクキャンセルトークンソース
        /// </summary>
        private System.Threading.CancellationTokenSource ctsGetMftCancel;

        /// <summary>
        /// MFT取得共有メモリハンドル辞書登録件数
        /// </summary>
        private const int MAX_SHARED_MEMORY_COUNT = 10;

        /// <summary>
        /// MFT取得共有メモリハンドル辞書
        /// </summary>
        private Dictionary<byte, IntPtr> dicGetMftSharedMemory = new Dictionary<byte, IntPtr>();

        /// <summary>
        /// MFT取得共有メモリ使用可能確認ウェイト時間（100msec）
        /// </summary>
        private const int SHARED_MEMORY_USE_WAIT_INTERVAL = 100;

        /// <summary>
        /// MFT取得共有メモリ使用可能確認ウェイト回数
        /// </summary>
        private const int SHARED_MEMORY_USE_WAIT_COUNT = 600;

        #endregion

        #region [MFT取得記録関連]

        /// <summary>
        /// IPC通信処理クラス
        /// </summary>
        private TorriLia.clsIpcFunction m_msg;

        /// <summary>
        /// IPC送信処理クラス
        /// </summary>
        private TorriLia.clsIpcSend ipcSend;

        /// <summary>
        /// MFT取得共有メモリサイズ1（バイト）
        /// </summary>
        private UInt32 nGetMftSharedMemoryBytes1 = 0;

        /// <summary>
        /// MFT取得共有メモリハンドル1
        /// </summary>
        private IntPtr hGetMftSharedMemory1 = IntPtr.Zero;

        /// <summary>
        /// MFT取得共有メモリサイズ2（バイト）
        /// </summary>
        private UInt32 nGetMftSharedMemoryBytes2 = 0;

        /// <summary>
        /// MFT取得共有メモリハンドル2
        /// </summary>
        private IntPtr hGetMftSharedMemory2 = IntPtr.Zero;

        /// <summary>
        /// MFT更新データ取得共有メモリサイズ（バイト）
        /// </summary>
        private UInt32 nMftUpdateMemoryBytes = 0;

        /// <summary>
        /// MFT更新データ取得共有メモリハンドル
        /// </summary>
        private IntPtr hMftUpdateMemory = IntPtr.Zero;

        /// <summary>
        /// USNジャーナル構造体
        /// </summary>
        private clsMft.READ_USN_JOURNAL_DATA readUsnJournalData = new clsMft.READ_USN_JOURNAL_DATA();

        /// <summary>
        /// USNジャーナル出力構造体
        /// </summary>
        private clsMft.strReadUsnJournalDataOutput readUsnJournalDataOutput = new clsMft.strReadUsnJournalDataOutput();

        #endregion

        /// <summary>
        /// IPCチャンネルクラス
        /// </summary>
        private System.Runtime.Remoting.Channels.Ipc.IpcServerChannel channel;

        #endregion

        #region [コンストラクタ・デストラクタ]

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public clsIpcTerminal()
        {
            // 処理無し
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~clsIpcTerminal()
        {
            // Releases the same shared memory handles that stop releases, so an instance collected
            // without stop still frees them. Each handle field is zeroed after release, so
            // anything stop has already destroyed is skipped here.
            try
            {
                #region [MFT取得]

                // MFT取得共有メモリハンドル辞書
                if (dicGetMftSharedMemory != null)
                {
                    // The dictionary is only read inside the loop and cleared after it, because
                    // removing entries while a foreach is enumerating the keys would throw.
                    foreach (byte nKey in dicGetMftSharedMemory.Keys)
                    {
                        if (dicGetMftSharedMemory[nKey] != IntPtr.Zero)
                        {
                            // The handle is logged in hexadecimal so that creation and release
                            // lines in the log can be matched up.
                            clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ[" + nKey.ToString() + "]廃棄 : 0x" + dicGetMftSharedMemory[nKey].ToString("X"));
                            clsSharedMemory.DestroySharedMemory(dicGetMftSharedMemory[nKey]);
                        }
                    }
                    dicGetMftSharedMemory.Clear();
                }

                // MFT取得共有メモリハンドル1
                if (hGetMftSharedMemory1 != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ1廃棄 : 0x" + hGetMftSharedMemory1.ToString("X"));
					clsSharedMemory.DestroySharedMemory(hGetMftSharedMemory1);
                    // Zeroing the handle and its recorded size marks the slot as gone, so a later
                    // release path or a size check in GetMftRecord does not act on a destroyed
                    // handle.
                    hGetMftSharedMemory1 = IntPtr.Zero;
                    nGetMftSharedMemoryBytes1 = 0;
				}

                // MFT取得共有メモリハンドル2
                if (hGetMftSharedMemory2 != IntPtr.Zero)
                {
					clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ2廃棄 : 0x" + hGetMftSharedMemory2.ToString("X"));
					clsSharedMemory.DestroySharedMemory(hGetMftSharedMemory2);
                    hGetMftSharedMemory2 = IntPtr.Zero;
                    nGetMftSharedMemoryBytes2 = 0;
                }

                // MFT更新データ取得共有メモリハンドル
                if (hMftUpdateMemory != IntPtr.Zero)
                {
					clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新データ共有メモリ廃棄 : 0x" + hMftUpdateMemory.ToString("X"));
					clsSharedMemory.DestroySharedMemory(hMftUpdateMemory);
                    hMftUpdateMemory = IntPtr.Zero;
                    nMftUpdateMemoryBytes = 0;
                }

                #endregion

                return;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                // Every catch block in the class logs the throwing method, the exception text and
                // the current stack, then returns a failure value instead of rethrowing.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return;
            }
        }

        #endregion

        #region [IPCチャンネル登録関連]

        /// <summary>
        /// IPC受信タイマ初期化
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool InitRecvTimer()
        {
            try
            {
                // Marked disabled until StartRecvTimer succeeds, so the tick's stop test sees the
                // correct state from the first message onward.
                bRecvTimerEnable = false;

                // タイマを登録
                TimerCallback tcb = new TimerCallback(timerMain_Tick);
                // Created with both due time and period infinite, so the timer exists but never
                // fires until StartRecvTimer changes it. This must happen before the channel is
                // registered, because the receive callback calls StartRecvTimer and needs a timer
                // to change.
                timerRecv = new Timer(tcb, null, Timeout.Infinite, Timeout.Infinite);

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// IPC受信タイマ解放
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool DestroyRecvTimer()
        {
            try
            {
                // Only the field is cleared here; StopRecvTimer is expected to have halted the
                // timer first, which is the order stop uses.
                bRecvTimerEnable = false;

                // タイマを解除
                timerRecv = null;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// IPC受信タイマ起動
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool StartRecvTimer()
        {
            try
            {
                // Due time 0 fires one tick at once and an infinite period makes it one-shot; each
                // tick re-arms itself. Because this runs on every received message, a new message
                // can start a tick while another chain is running, and lockDataProc in IpcRecvProc
                // keeps the processing of those ticks one at a time.
                timerRecv.Change(0, Timeout.Infinite);

                // Set after Change succeeds, so a failed Change leaves the flag false and the next
                // tick stops the chain.
                bRecvTimerEnable = true;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// IPC受信タイマ停止
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool StopRecvTimer()
        {
            try
            {
                // The counter is pushed to int.MinValue so that a tick already in flight cannot
                // pass the SUSPEND_COUNT test; when that tick later sees the flag false it stops
                // the timer and sets the counter back to 0.
                nTimerSuspendCounter = int.MinValue;

                // Both arguments infinite disarm the timer without disposing it, so StartRecvTimer
                // can reuse the same timer.
                timerRecv.Change(Timeout.Infinite, Timeout.Infinite);

                bRecvTimerEnable = false;

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// IPC受信タイマ実行
        /// </summary>
        /// <param name="o">受け渡しパラメタ</param>
        private async void timerMain_Tick(Object o)
        {
            // async void suits the TimerCallback signature; the try around the await catches
            // anything thrown after the await, which would otherwise be unobserved on a
            // thread-pool thread.
            try
            {
                // Each tick handles at most one queued message, running it on the thread pool and
                // awaiting it so that the counter check and re-arm below happen only after it
                // finishes.
                await Task.Run(() =>
                {
                    // IPC受信処理
                    IpcRecvProc();
                });

                // タイマ起動回数超過チェック
                if ( nTimerSuspendCounter >= SUSPEND_COUNT || bRecvTimerEnable == false )
                {
                    // IPC受信タイマ起動回数超過

                    // IPC受信タイマを無効にする
                    StopRecvTimer();

                    // IPC受信タイマ起動回数をリセット
                    nTimerSuspendCounter = 0;
                    return;
                }

                // タイマ再起動
                timerRecv.Change(RECV_TIMER_INTERVAL, Timeout.Infinite);

                // IPC受信タイマ起動回数インクリメント
                nTimerSuspendCounter++;

                // The counter is advanced only when the timer is re-armed; the stop branch above
                // resets it to 0 instead.
                return;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return;
            }
        }

        /// <summary>
        /// IPCサーバチャンネル登録
        /// </summary>
        /// <param name="sIpcChannel">IPCチャンネル名</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public bool RegistIpcServer(string sIpcChannel)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "IPCサーバチャンネル登録開始");

                // ローカルユーザ群のSID
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                NTAccount ntAccount = sid.Translate(typeof(NTAccount)) as NTAccount;

                // These keys are the property names IpcServerChannel reads. An empty name lets
                // more than one IPC channel be registered in the process, portName sets the pipe
                // name that clients use, and priority orders channels in the remoting channel
                // list.
                IDictionary p = new Hashtable();
                p["name"] = string.Empty;
                p["priority"] = "20";
                p["portName"] = sIpcChannel;
                // With secure set, the channel authenticates callers and lets the server
                // impersonate them at the Impersonation level; authorizedGroup then limits access
                // to members of the translated group.
                p["tokenImpersonationLevel"] = System.Security.Principal.TokenImpersonationLevel.Impersonation;
                p["impersonation"] = true;
                p["secure"] = true;
                p["authorizedGroup"] = ntAccount.Value;    // ローカルユーザ群のみ

                // The second argument is the sink provider; null makes the channel use its default
                // formatter sinks.
                channel = new System.Runtime.Remoting.Channels.Ipc.IpcServerChannel(p, null);
                clsLogger.WriteLog(LogLevel.DEBUG, "IPCチャンネル登録 : " + sIpcChannel);
    
				// IPCチャンネルの登録
				ChannelServices.RegisterChannel(channel, Type.GetType("Mono.Runtime") == null);     // Mono(unixソケット)はセキュア指定不可

                // イベントの登録
                clsLogger.WriteLog(LogLevel.DEBUG, "イベントを登録 : message");
                // The event handler is attached before the object is published, so no remote call
                // can reach the object while it has no handler.
                m_msg = new TorriLia.clsIpcFunction();
                m_msg.OnTrance += new TorriLia.clsIpcFunction.CallEventHandler(m_msg_OnTrance);
                // Publishes this one instance under the URI "message", so every client connecting
                // on the port reaches the same object and the same handler.
                RemotingServices.Marshal(m_msg, "message", typeof(TorriLia.clsIpcFunction));

                clsLogger.WriteLog(LogLevel.DEBUG, "IPCサーバチャンネル登録完了");

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        /// <summary>
        /// IPCサーバチャンネル解放
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public bool UnregistIpcServer()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "IPCサーバチャンネル解放開始");

                // The channel field is not nulled here, so calling this method a second time
                // passes the same channel to UnregisterChannel again.
                if (channel != null)
                {
                    // IPCチャンネル解放
                    clsLogger.WriteLog(LogLevel.DEBUG, "IPCチャンネル解放");
                    ChannelServices.UnregisterChannel(channel);
                }

                if (m_msg != null)
                {
                    // イベント削除
                    clsLogger.WriteLog(LogLevel.DEBUG, "イベント削除");
                    // A newly built delegate removes the earlier subscription because delegate
                    // equality compares the target object and method, not the delegate instance.
                    m_msg.OnTrance -= new TorriLia.clsIpcFunction.CallEventHandler(m_msg_OnTrance);
                    m_msg = null;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "IPCサーバチャンネル解放完了");

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region [IPCサーバチャンネル受信処理]

        /// <summary>
        /// データ受信コールバック
        /// </summary>
        /// <param name="e">受信データ</param>
        private void m_msg_OnTrance(TorriLia.clsIpcFunction.clsInitMftEventArg e)
        {
            try
            {
                // Runs on a remoting thread for each client call. The payload is stored in a
                // sorted table keyed by the current DateTime ticks and the timer is started; the
                // actual handling happens later in IpcRecvProc. The whole body holds lockIpcRecv,
                // so a new arrival waits while a tick is reading or updating the table.
                lock (lockIpcRecv)
                {
                    // A null argument is logged as a warning and dropped, and the timer is not
                    // started for it.
                    if (e == null)
                    {
                        Thread.Sleep(100);

                        if (e == null)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, "受信データ取得エラー");
                            return;
                        }
                    }

                    // 受信テーブルにデータ追加
                    dicIpcRecvBuffer.Add(DateTime.Now.Ticks, e.byteRecvBuffer);
                    // Last returns the largest key, which is the entry just added unless the clock
                    // has gone back.
                    clsLogger.WriteLog(LogLevel.DEBUG, "受信データ追加 : " + dicIpcRecvBuffer.Last().Key.ToString());

                    // The 100 ms pause is taken while still holding the lock, so two arrivals are
                    // stored at least 1,000,000 ticks apart (one tick is 100 ns). Equal keys would
                    // make Add throw, which the catch would log without starting the timer.
                    Thread.Sleep(100);
                }

                // データ受信タイマ起動
                StartRecvTimer();

                return;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return;
            }
        }

        #endregion

        #region [IPC受信処理]

        /// <summary>
        /// IPC受信処理
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool IpcRecvProc()
        {
            try
            {
                // Both locks are taken in the order lockDataProc, then lockIpcRecv. The first
                // keeps overlapping timer chains from handling two messages at once, and the
                // second keeps the receive callback out of the table for the whole handler,
                // including the waits inside GetDriveMftData.
                lock (lockDataProc)
                lock (lockIpcRecv)
                {
                    // An empty table is a normal outcome for a polling tick and counts as success.
                    if (dicIpcRecvBuffer.Count <= 0)
                    {
                        return true;
                    }

                    // SortedDictionary orders keys ascending, so First is the oldest arrival and
                    // messages are handled in the order they were received. After the switch the
                    // entry is removed whether or not its handler succeeded, so a failed message
                    // is not tried again.
                    long nKey = dicIpcRecvBuffer.First().Key;
                    clsLogger.WriteLog(LogLevel.DEBUG, "処理対象受信データキー : " + nKey.ToString());

                    // The message type is read from the raw payload; each handler then parses its
                    // own fields from the same byte array.
                    clsIpcConst.MESSAGE_TYPE type = clsIpcMessage.GetIpcMessageType(dicIpcRecvBuffer[nKey]);

                    string sErrMsg = "";

                    switch (type)
                    {
                        // ドライブ別MFTデータ取得要求
                        case clsIpcConst.MESSAGE_TYPE.GET_DRIVE_MFT_DATA:
                            // The request time is stored before the handler runs. The handler then
                            // records its own start time, which is the same or later, so the
                            // background task it starts treats only a later request as a reason to
                            // stop.
                            dtRecvGetMftData = DateTime.Now;

                            if(GetDriveMftData(dicIpcRecvBuffer[nKey]) == false)
                            {
                                sErrMsg = "ドライブ別MFTデータ取得エラー";
                            }

                            // レスポンスは別途行われるので、レスポンス処理不要
                            break;

                        // MFT取得キャンセル要求
                        case clsIpcConst.MESSAGE_TYPE.SERVICE_CANCEL:
                            clsLogger.WriteLog(LogLevel.INFORMATION, "処理キャンセル受信");
                            // Only a timestamp is recorded; a running MFT read task compares it
                            // with its start time at each check point and stops if the cancel
                            // arrived later.
                            dtRecvCancel = DateTime.Now;

                            // レスポンスは別途行われるので、レスポンス処理不要
                            break;

                        // NTFSドライブ情報取得要求
                        case clsIpcConst.MESSAGE_TYPE.GET_NTFS_DRIVE_INFO:
                            // NTFS drive information, single MFT record reads, USN updates and
                            // heartbeats send their own replies, so a false return only means a
                            // generic error reply is still due.
                            if (GetNtfsDriveInfo(dicIpcRecvBuffer[nKey]) == false)
                            {
                                sErrMsg = "NTFSドライブ情報取得エラー";
                            }

                            // レスポンスは本メソッドで完了しているので、レスポンス処理不要
                            break;

                        // MFTレコード取得要求
                        case clsIpcConst.MESSAGE_TYPE.GET_MFT_RECORD:
                            if (GetMftRecord(dicIpcRecvBuffer[nKey]) == false)
                            {
                                sErrMsg = "MFTレコード取得エラー";
                            }

                            // レスポンスは本メソッドで完了しているので、レスポンス処理不要
                            break;

                        // MFT更新情報取得要求
                        case clsIpcConst.MESSAGE_TYPE.GET_MFT_UPDATE:
                            if (GetMftUpdate(dicIpcRecvBuffer[nKey]) == false)
                            {
                                sErrMsg = "MFT更新情報取得エラー";
                            }

                            // レスポンスは本メソッドで完了しているので、レスポンス処理不要
                            break;

                        // サービス起動確認要求
                        case clsIpcConst.MESSAGE_TYPE.CHECK_HEART_BEAT:
                            if (RecvHeartBeat(dicIpcRecvBuffer[nKey]) == false)
                            {
                                sErrMsg = "サービス起動チェックエラー";
                            }

                            // レスポンスは本メソッドで完了しているので、レスポンス処理不要
                            break;

                        // Unknown types get no reply and are removed like any other entry.
                        default:
                            clsLogger.WriteLog(LogLevel.WARNING, "対象外受信メッセージ種類 : " + type.ToString());
                            break;
                    }

                    // The generic error reply is sent only when a handler returned false.
                    // GetDriveMftData returns true after it has sent its own failure reply, so the
                    // client does not get a second one.
                    if (string.IsNullOrEmpty(sErrMsg) == false)
                    {
                        // エラー発生

                        clsLogger.WriteLog(LogLevel.WARNING, "IPC受信データ処理 : 受信メッセージ処理エラー応答  受信キー=" + nKey.ToString() + "  " + sErrMsg);

                        long nSeqNo = 0;
                        // The reply must echo the request's sequence number; if that number cannot
                        // be read from the payload, no error reply is sent.
                        if (clsIpcMessage.GetRecvMessageSeqNo(dicIpcRecvBuffer[nKey], ref nSeqNo) == true)
                        {
                            byte[] byteSendBuffer = null;
                            int nSendDataBytes = 0;

                            // The service's own channel name goes into the reply; the reply itself
                            // is sent to the fixed peer channel name below.
                            if (clsIpcMessage.WriteErrorResponseBuf(nSeqNo, "DorviRaIpcChannel", sErrMsg, ref byteSendBuffer, ref nSendDataBytes) == true)
                            {
                                // エラーレスポンスの送信

                                clsLogger.WriteLog(LogLevel.INFORMATION, "IPC受信データ処理 : エラー応答送信  受信キー=" + nKey.ToString());
                                // ipcSend is created in start, so replies cannot be sent before
                                // start has reached that step.
                                ipcSend.SendIpcData("TalsaRiaIpcChannel", byteSendBuffer, nSendDataBytes);

                            }
                        }
                    }

                    // 受信テーブルから消去
                    dicIpcRecvBuffer.Remove(nKey);
                    clsLogger.WriteLog(LogLevel.DEBUG, "IPC受信データ処理完了 : 削除キー=" + nKey.ToString());
                }

                return true;
            }
            catch(Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region [IPC通信開始処理]

        /// <summary>
        /// IPC通信開始
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public bool start()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.INFORMATION, "IPC通信開始");

                // USNジャーナル取得領域確保
                pReadUsnJournal = Marshal.AllocHGlobal(Marshal.SizeOf(readUsnJournalData));
                // The buffer is sized for one READ_USN_JOURNAL_DATA structure and zero-filled.
                // GetMftUpdateData copies the structure into it for each update request, and stop
                // frees it.
                clsWinAPI.ZeroMemory(pReadUsnJournal, Marshal.SizeOf(readUsnJournalData));
                clsLogger.WriteLog(LogLevel.DEBUG, "USNジャーナル取得領域確保 : 0x" + pReadUsnJournal.ToString("X"));

                // The timer is created before the channel is registered, because a message can
                // arrive as soon as registration completes and its callback starts the timer.
                InitRecvTimer();

                // IPCチャンネル登録
                if (RegistIpcServer("DorviRaIpcChannel") == false)
                {
                    clsLogger.WriteLog(LogLevel.CRITICAL, "IPCサーバチャンネルの登録に失敗しました : DorviRaIpcChannel");
                    // If registration fails, start returns without creating the send object or the
                    // update shared memory.
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "IPCサーバチャンネル登録 : DorviRaIpcChannel");

                // Used by every handler that replies, so it has to exist before a queued message
                // is handled.
                ipcSend = new clsIpcSend();

                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新データ共有メモリ作成 : Global\\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME  " + 10000000.ToString() + "バイト" );
                // Creates the 10,000,000-byte update shared memory that GetMftUpdateData writes to
                // when the update payload is below that size. A creation failure is logged and the
                // size is left at 0, but start still returns true.
                hMftUpdateMemory = clsSharedMemory.CreateSharedMemory("Global\\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME", 10000000u, true);
                if (hMftUpdateMemory == IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新データ共有メモリ作成エラー : Global\\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME  " + 10000000.ToString() + "バイト");
                    nMftUpdateMemoryBytes = 0;
                }
                else
                {
                    nMftUpdateMemoryBytes = 10000000u;

                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新データ共有メモリハンドル=0x" + hMftUpdateMemory.ToString("X") + "  " + nMftUpdateMemoryBytes.ToString() + "バイト");
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region [IPC通信停止処理]

        /// <summary>
        /// IPC通信停止
        /// </summary>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public bool stop()
        {
            try
            {
                // The timer is stopped before the channel is released, so no further message is
                // handled while shared memory and the journal buffer are being freed.
                clsLogger.WriteLog(LogLevel.INFORMATION, "IPC通信停止");

                // IPC受信タイマを無効にする
                StopRecvTimer();
                // DestroyRecvTimer only clears the field; the preceding StopRecvTimer is what
                // disarms the timer.
                DestroyRecvTimer();

                // IPCチャンネルの解放
                UnregistIpcServer();

                // USNジャーナル取得領域解放
                if (pReadUsnJournal != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "USNジャーナル取得領域解放 : 0x" + pReadUsnJournal.ToString("X"));
                    // Freed once here, and the pointer is reset to zero afterward so a second stop
                    // does not free it again.
                    Marshal.FreeHGlobal(pReadUsnJournal);
                }
                pReadUsnJournal = IntPtr.Zero;

                #region [MFT取得]

                // MFT取得共有メモリハンドル辞書
                if (dicGetMftSharedMemory != null)
                {
                    // Releases every rotating slot created by GetDriveMftData, then clears the
                    // dictionary so the next request creates new slots.
                    foreach (byte nKey in dicGetMftSharedMemory.Keys)
                    {
                        if (dicGetMftSharedMemory[nKey] != IntPtr.Zero)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ[" + nKey.ToString() + "]廃棄 : 0x" + dicGetMftSharedMemory[nKey].ToString("X"));
                            clsSharedMemory.DestroySharedMemory(dicGetMftSharedMemory[nKey]);
                        }
                    }
                    dicGetMftSharedMemory.Clear();
                }

                // MFT取得共有メモリハンドル1
                if (hGetMftSharedMemory1 != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ1廃棄 : 0x" + hGetMftSharedMemory1.ToString("X"));
                    clsSharedMemory.DestroySharedMemory(hGetMftSharedMemory1);
                    hGetMftSharedMemory1 = IntPtr.Zero;
                    nGetMftSharedMemoryBytes1 = 0;
                }

                // MFT取得共有メモリハンドル2
                if (hGetMftSharedMemory2 != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ2廃棄 : 0x" + hGetMftSharedMemory2.ToString("X"));
                    clsSharedMemory.DestroySharedMemory(hGetMftSharedMemory2);
                    hGetMftSharedMemory2 = IntPtr.Zero;
                    nGetMftSharedMemoryBytes2 = 0;
                }

                // MFT更新データ取得共有メモリハンドル
                if (hMftUpdateMemory != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新データ共有メモリ廃棄 : 0x" + hMftUpdateMemory.ToString("X"));
                    clsSharedMemory.DestroySharedMemory(hMftUpdateMemory);
                    hMftUpdateMemory = IntPtr.Zero;
                    nMftUpdateMemoryBytes = 0;
                }

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region [ドライブ別MFTデータ取得関連処理]

        /// <summary>
        /// ドライブ別MFTデータ取得
        /// </summary>
        /// <param name="byteIpcRecvBuffer">IPC受信データ</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool GetDriveMftData(byte[] byteIpcRecvBuffer)
        {
            try
            {
                #region [前回処理中断]

                if (ctsGetMftCancel != null)
                {
                    // A previous background read still holding a token source may not have
                    // finished, so it is told to cancel first.
                    clsLogger.WriteLog(LogLevel.DEBUG, "前回ドライブ別MFTデータ取得中断");

                    // 正常に完了していない可能性があるので、前回処理を中断する
                    ctsGetMftCancel.Cancel();

                    // 中断完了待ち
                    for (int i = 0; i < 100; i++)
                    {
                        // The task's continuation disposes the source and sets this field to null,
                        // so a null field here means the previous task has ended.
                        if (ctsGetMftCancel == null)
                        {
                            break;
                        }

                        // 100 waits of 100 ms give the previous task up to about 10 seconds to
                        // end. The wait runs inside IpcRecvProc's locks, so no other message is
                        // queued or handled meanwhile.
                        Thread.Sleep(100);
                    }

                    // After the wait runs out, the field is simply dropped so a new source can be
                    // created for this request; the old source is not disposed here.
                    if (ctsGetMftCancel != null)
                    {
                        // 中断完了待ちタイムオーバー
                        clsLogger.WriteLog(LogLevel.WARNING, "前回ドライブ別MFTデータ取得中断エラー");

                        // 強制的にCTS廃棄
                        ctsGetMftCancel = null;
                    }

                    clsLogger.WriteLog(LogLevel.DEBUG, "前回ドライブ別MFTデータ取得中断処理完了");
                }

                #endregion

                // dtGetDriveMftData is this request's start time. The background task compares the
                // cancel time and the latest request time against it to decide whether to stop.
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得開始");

                // ドライブ別MFTデータ取得開始日時
                DateTime dtGetDriveMftData = DateTime.Now;

                // MFT取得共有メモリ管理バイト数
                uint nGetMftRecordMemoryBytes = 81920020u;
                // 81,920,020 bytes is a 20-byte slot header plus room for 80,000 records of 1,024
                // bytes, the largest chunk the read plan below produces.
                clsLogger.WriteLog(LogLevel.DEBUG, "共有メモリバイト数 : " + nGetMftRecordMemoryBytes.ToString() + "バイト");

                // 返信するIPC通信メッセージのシーケンス番号を取得
                long nMessageSeqNo = 0;
                // Without a sequence number no reply can be matched to the request, so the method
                // returns false; IpcRecvProc's error reply needs the same number and is skipped as
                // well.
                if (clsIpcMessage.GetRecvMessageSeqNo(byteIpcRecvBuffer, ref nMessageSeqNo) == true)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "メッセージシーケンス番号 : " + nMessageSeqNo.ToString());
                }
                else
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 メッセージシーケンス番号取得エラー");
                    return false;
                }

                // The request supplies the minimum version it accepts, the number of rotating
                // slots to use and a drive ID. If the payload cannot be parsed, a failure reply
                // with zero values is sent and true is returned.
                double serviceModuleVersion = 0;
                int nSharedMemoryCount = 0;
                byte byteDriveID = 0;

                // 取得したIPC通信データを解析
                if (clsIpcMessage.AnaryzeGetDriveMftData(byteIpcRecvBuffer, ref serviceModuleVersion, ref nSharedMemoryCount, ref byteDriveID) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得メッセージ解析エラー");

                    // レスポンス
                    ResponseDriveMftData(nMessageSeqNo,
                                         true,          // バージョンチェック 正常
                                         false,         // 処理結果 異常
                                         0,
                                         0,
                                         0,
                                         0,
                                         0
                        );
                    return true;
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブデータ取得 : " + clsDriveID.GetDriveLetter(byteDriveID));

                // サービスモジュールのバージョンにより処理を行うかを決定
                double serviceVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major
                                + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor / 10.0
                                + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build / 100.0;

                // serviceVersion is Major + Minor/10 + Build/100 of this assembly, so 1.2.5 gives
                // 1.25. If the requester needs a higher value, for example 1.30, a reply with the
                // version check marked failed is sent.
                clsLogger.WriteLog(LogLevel.DEBUG, "サービスモジュールバージョンチェック : サービスバージョン=Ver" + serviceVersion.ToString("0.00") + "  使用可能サービスバージョン=Ver" + serviceModuleVersion.ToString("0.00"));

                if (serviceVersion < serviceModuleVersion)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "サービスモジュールバージョンチェックエラー : サービスバージョン=Ver" + serviceVersion.ToString("0.00") + "  使用可能サービスバージョン=Ver" + serviceModuleVersion.ToString("0.00"));

                    // レスポンス
                    ResponseDriveMftData(nMessageSeqNo,
                                         false,             // バージョンチェック 異常
                                         false,
                                         0,
                                         0,
                                         0,
                                         0,
                                         0
        );

                    return true;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "NTFSドライブ情報取得開始 : " + clsDriveID.GetDriveLetter(byteDriveID));

                // NTFSドライブ情報取得
                int nDriveMftRecordCount = 0;           // ドライブ内のMFTレコード総件数
                int nDriveMftSectorBytes = 0;           // 物理セクタバイト数
                Int64 nLastUsn = 0;                     // 最終更新USN
                UInt64 nUsnJournalID = 0;               // USNジャーナルID
                SortedDictionary<Int64, int> dicMftRecordList = new SortedDictionary<Int64, int>();

                // Fills the drive's total MFT record count, its byte multiplier, the latest USN,
                // the journal ID, and a sorted list of MFT runs whose keys are scaled by that
                // multiplier and whose values are record counts. On failure false is returned, so
                // IpcRecvProc sends the generic error reply.
                if (clsMft.GetNtfsDriveInfo(clsDriveID.GetDriveLetter(byteDriveID),
                                            ref nDriveMftRecordCount,
                                            ref nDriveMftSectorBytes,
                                            ref nLastUsn,
                                            ref nUsnJournalID,
                                            ref dicMftRecordList) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得エラー : " + clsDriveID.GetDriveLetter(byteDriveID));
                    return false;
                }
                // A slot count below one is refused with a failure reply, because the writer below
                // rotates through that many slots and needs at least one.
                clsLogger.WriteLog(LogLevel.DEBUG, "NTFSドライブ情報取得完了 : ドライブ内レコード件数=" + string.Format("{0:#,0}", nDriveMftRecordCount) + "件" + "  最終USN=0x" + nLastUsn.ToString("X") + "  USNジャーナル=0x" + nUsnJournalID.ToString("X"));

                // MFT取得共有メモリ管理件数
                if (nSharedMemoryCount < 1)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 MFT取得共有メモリ件数エラー : 指定MFT取得共有メモリ件数=" + nSharedMemoryCount.ToString() + "件");

                    // レスポンス
                    ResponseDriveMftData(nMessageSeqNo,
                                         true,              // バージョンチェック 正常
                                         false,             // 処理結果 異常
                                         0,
                                         0,
                                         0,
                                         0,
                                         0
                        );
                    return true;
                }

                // 共有メモリ作成

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ作成開始 : " + string.Format("{0:#,0}", nSharedMemoryCount) + "件  " + string.Format("{0:#,0}", nGetMftRecordMemoryBytes) + "バイト" );

                // MFT取得共有メモリハンドル辞書
                if (dicGetMftSharedMemory == null)
                {
                    // The dictionary is recreated if it was ever nulled; stop and GetMftUpdate
                    // only clear it.
                    dicGetMftSharedMemory = new Dictionary<byte, IntPtr>();
                }

                // Four zero bytes are written to the start of each slot. A zero first word marks
                // the slot as free, which is what WriteSharedMemoryMftRecord waits for before
                // filling it.
                byte[] byteKeepBuffer = new byte[4];
                Array.Clear(byteKeepBuffer, 0, byteKeepBuffer.Length);

                // Slots are numbered 0 to count - 1, and each name is the fixed prefix plus the
                // number. The writer derives the same names from its rotating index, so both sides
                // must use this numbering.
                for (byte nKey = 0; nKey < nSharedMemoryCount; nKey++)
                {
                    string sSharedMemoryName = "Global\\GET_MFT_RECORD_MEMORY_NAME_" + nKey.ToString();

                    // A slot already in the dictionary from an earlier request is reused and only
                    // reset below; only missing numbers are created.
                    if (dicGetMftSharedMemory.ContainsKey(nKey) == false)
                    {
                        // MFT取得共有メモリハンドル辞書未登録
                        clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ作成 : " + sSharedMemoryName + "  " + string.Format("{0:#,0}", nGetMftRecordMemoryBytes) + "バイト");
                        // Each slot is created at the full 81,920,020 bytes. If any creation
                        // fails, a failure reply is sent and the slots created so far stay
                        // registered for later requests.
                        IntPtr hGetMftSharedMemory = clsSharedMemory.CreateSharedMemory(sSharedMemoryName, nGetMftRecordMemoryBytes, true);
                        if (hGetMftSharedMemory == IntPtr.Zero)
                        {
                            // 共有メモリ作成エラー
                            clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 MFT取得共有メモリ作成エラー : " + sSharedMemoryName + "  " + nGetMftRecordMemoryBytes.ToString() + "バイト");

                            // レスポンス
                            ResponseDriveMftData(nMessageSeqNo,
                                                 true,              // バージョンチェック 正常
                                                 false,             // 処理結果 異常
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0
                                );
                            return true;
                        }

                        clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリハンドル=0x" + hGetMftSharedMemory.ToString("X"));

                        // MFT取得共有メモリハンドル辞書に登録
                        dicGetMftSharedMemory.Add(nKey, hGetMftSharedMemory);
                    }

                    // MFT取得共有メモリ先頭4バイトをクリア(32bitのint型は4バイト)
                    if (clsSharedMemory.WriteSharedMemory(sSharedMemoryName,    // 共有メモリ名
                                                          byteKeepBuffer,       // 書き込みデータ
                                                          0,                    // 書き込み開始位置
                                                          (uint)byteKeepBuffer.Length)  // 書き込みデータ バイト数
                        == false)
                    {
                        // 共有メモリ書き込みエラー
                        clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 登録済みMFT取得共有メモリクリアエラー : " + sSharedMemoryName);

                        // レスポンス
                        ResponseDriveMftData(nMessageSeqNo,
                                             true,              // バージョンチェック 正常
                                             false,             // 処理結果 異常
                                             0,
                                             0,
                                             0,
                                             0,
                                             0
                            );
                        return true;
                    }
                }
                byteKeepBuffer = null;

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ作成完了");

                #region [読込開始位置]

                // Maps a byte offset on the volume to the number of 1,024-byte records to read
                // there, in ascending offset order, so that no single read is larger than 80,000
                // records.
                SortedDictionary<Int64, int> dicReadMftRecordList = new SortedDictionary<long, int>();     // MFTレコード読み込みリスト

                // 全レコード件数
                int nMftRecordAllCount = 0;

                // Tracks the last planned offset, which is used only in the log line after the
                // plan is built.
                Int64 nReadMaxPosition = 0;

                // 読み込みレコード件数
                foreach (Int64 nKey in dicMftRecordList.Keys)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード格納位置リスト MFTレコード位置=" + nKey.ToString() + "  MFTレコード=" + string.Format("{0:#,0}", dicMftRecordList[nKey]) + "件");

                    // A run below 80,000 records becomes one read. Its key times the drive
                    // multiplier gives the byte offset, for example key 3 with 4,096 gives 12,288.
                    if (dicMftRecordList[nKey] < 80000)
                    {
                        dicReadMftRecordList.Add(nKey * nDriveMftSectorBytes, dicMftRecordList[nKey]);

                        // 読み込みポジション
                        nReadMaxPosition = nKey * nDriveMftSectorBytes;
                    }
                    else
                    {
                        // ReadFileで1回に読み込むバイト数が大きすぎないよう、データを分割して読み込む
                        int nSplitCount = (int)Math.Floor((double)dicMftRecordList[nKey] / 80000) + 1;      // 80,000件単位で区切る

                        // The split count is floor(count / 80,000) + 1. A run of 200,000 records
                        // gives 3 pieces: 80,000 at the start offset, 80,000 at +81,920,000 bytes,
                        // and 40,000 at +163,840,000 bytes.
                        Int64 nReadStartPosition = nKey * nDriveMftSectorBytes;     // 開始位置を算出
                        int nSumRecordCount = 0;            // 合計取得件数

                        for(int i = 0; i < nSplitCount; i++)
                        {
                            // Each piece takes the records still unread in the run, capped at
                            // 80,000.
                            int nGetMaxCount = dicMftRecordList[nKey] - nSumRecordCount;
                            if(nGetMaxCount > 80000)
                            {
                                nGetMaxCount = 80000;
                            }

                            // If a piece's offset is already in the plan, the rest of that run is
                            // skipped, because adding the same key would throw.
                            if (dicReadMftRecordList.ContainsKey(nReadStartPosition))
                            {
                                // 登録済み
                                clsLogger.WriteLog(LogLevel.WARNING, "ドライブ別MFTデータ取得 読み込み順MFTレコード格納位置リスト キー重複エラー : " + nReadStartPosition.ToString());
                                break;
                            }

                            dicReadMftRecordList.Add(nReadStartPosition, nGetMaxCount);

                            // 読み込みポジション
                            nReadMaxPosition = nReadStartPosition;

                            // nSumRecordCount is the part of the run already planned; the next
                            // piece starts 81,920,000 bytes (80,000 × 1,024) further on.
                            nSumRecordCount += nGetMaxCount;

                            // 読み込み開始アドレスを80,000件分(1,024Byte * 80,000件)進める
                            nReadStartPosition += 81920000;
                        }
                    }
                    // The full run count is added even when a duplicate offset cut its pieces
                    // short, so the logged total follows the drive's run list rather than the
                    // plan.
                    nMftRecordAllCount += dicMftRecordList[nKey];
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 全件数=" + nMftRecordAllCount.ToString() + "件" + "  最終MFTレコード位置=" + nReadMaxPosition.ToString());

                #endregion

                // The success reply, with the drive's record count, multiplier, latest USN and
                // journal ID, is sent before any record is read, so the requester knows the totals
                // while it reads the slots.
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得応答メッセージ（正常）送信 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  レコード数=" + nMftRecordAllCount.ToString() + "  セクタサイズ=" + nDriveMftSectorBytes.ToString() + "バイト" + "  最終USN=0x" + nLastUsn.ToString("X") + "  USNジャーナル=0x" + nUsnJournalID.ToString("X"));

                // GETMFT成功時にレスポンスする
                if (ResponseDriveMftData(nMessageSeqNo,
                                        true,                   // バージョンチェック 正常
                                        true,                   // 処理結果 正常
                                        byteDriveID,
                                        nDriveMftRecordCount,
                                        nDriveMftSectorBytes,
                                        nLastUsn,
                                        nUsnJournalID)
                    == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答メッセージ（正常）送信エラー : " + clsDriveID.GetDriveLetter(byteDriveID));
                    // If the success reply cannot be sent, no background read starts, and the
                    // false return makes IpcRecvProc send a generic error reply.
                    return false;
                }

                // MFTレコードの読み込みを非同期で行う
                ctsGetMftCancel = new CancellationTokenSource();
                // The token passed to Task.Run only stops the body from starting; the body never
                // reads the token. Once running, the task stops only through the timestamp checks
                // and failures inside it.
                Task.Run(() =>
                {
                    // bResult decides in the finally block whether a failure reply and an error
                    // chunk are sent.
                    bool bResult = true;
                    IntPtr hFile = IntPtr.Zero;
                    byte[] byteMftReadBuffer = null;
                    byte[] byteGetMftRecordBuffer = null;        // 共有メモリ書き込みバッファ
                    byte[] byteMftRecordBuffer = null;           // MFTレコード1件取得バッファ
                    Int32 nWriteMemoryNo = 0;

                    try
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード読み込みタスク開始");

                        // 81,920,000 bytes holds one planned read of up to 80,000 records and also
                        // covers the 10,000-record batches of the fallback below.
                        byteMftReadBuffer = new byte[81920000];

                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード読み込みバッファ確保 : " + byteMftReadBuffer.Length.ToString() + "バイト");

                        // ドライブ情報取得
                        hFile = clsMft.OpenDrive(clsDriveID.GetDriveLetter(byteDriveID));
                        // An open failure skips all reading; the finally block then reports the
                        // failure because bResult is false.
                        if (hFile == IntPtr.Zero)
                        {
                            // ドライブオープンエラー
                            clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 ドライブオープンエラー : " + clsDriveID.GetDriveLetter(byteDriveID));

                            // 処理エラー
                            bResult = false;
                        }
                        else
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 ドライブオープン : " + clsDriveID.GetDriveLetter(byteDriveID) + "  0x" + hFile.ToString("X"));

                            #region [共有メモリへ書込]

                            clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード格納位置リスト別MFTレコード取得開始 : " + dicReadMftRecordList.Count.ToString() + "件");

                            // The slot-sized staging array (20-byte header plus records) is reused
                            // for every chunk written by WriteSharedMemoryMftRecord.
                            byteGetMftRecordBuffer = new byte[nGetMftRecordMemoryBytes];
                            int nReadCount = 0;                                     // ReadFile実行時の戻り値
                            int nMftReadCount = 0;                                  // MftReadCount
                            int nMftReadSumCount = 0;                               // MftReadCount
                            int nReadStep = 0;                                      // ReadFile実行回数

                            // Planned reads run in ascending offset order, and each read becomes
                            // one chunk in the next slot of the rotation.
                            foreach (Int64 nRecordPos in dicReadMftRecordList.Keys)
                            {
                                #region [条件チェック]

                                // A cancel received after this task's request stops it before the
                                // next read.
                                if (dtRecvCancel.CompareTo(dtGetDriveMftData) > 0)
                                {
                                    // MFT取得中断要求受信済み
                                    clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得中断 : " + clsDriveID.GetDriveLetter(byteDriveID));

                                    // 処理中断
                                    bResult = false;
                                    break;
                                }

                                // A newer drive request also stops this task, so only the latest
                                // request keeps writing to the shared slots.
                                if (dtRecvGetMftData.CompareTo(dtGetDriveMftData) > 0)
                                {
                                    // ドライブ別MFT取得要求受信済み(誤投入や取りこぼし時対応)
                                    clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得を追加受信により中断 : " + clsDriveID.GetDriveLetter(byteDriveID));

                                    // 処理中断
                                    bResult = false;
                                    break;
                                }

                                #endregion

                                nReadStep++;
                                // ReadFile
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 NTFSドライブ読込（" + nReadStep.ToString() + "回目） : " + clsDriveID.GetDriveLetter(byteDriveID) + "  読み込み位置=" + nRecordPos.ToString() + "  " + (dicReadMftRecordList[nRecordPos] * 1024).ToString() + "バイト");
                                // Reads count × 1,024 bytes starting at the planned byte offset
                                // into the read buffer and returns the number of bytes read.
                                nReadCount = clsMft.ReadMftRecordBuffer(hFile,
                                                                nRecordPos,
                                                                0,
                                                                dicReadMftRecordList[nRecordPos] * 1024,
                                                                ref byteMftReadBuffer);

                                // A read of zero or fewer bytes ends the run list without marking
                                // failure; records not read here are then fetched one at a time in
                                // the fallback below.
                                if (nReadCount <= 0)
                                {
                                    // 読み込んだバイト数がなかった場合は格納位置リストの読み込みを終了
                                    clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得 NTFSドライブReadFileエラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  読み込み位置=" + nRecordPos.ToString() + "  " + (dicReadMftRecordList[nRecordPos] * 1024).ToString() + "バイト");
                                    bResult = true;
                                    break;
                                }

                                // MFTレコード分割(1024バイト単位に切り分け)
                                if ((dicReadMftRecordList[nRecordPos] * 1024) != nReadCount)
                                {
                                    // For a short read the count comes from the bytes actually
                                    // read: asking for 80,000 records and getting 40,960,000 bytes
                                    // gives 40,000 records. If more bytes than asked are reported,
                                    // the planned count is kept.
                                    clsLogger.WriteLog(LogLevel.WARNING, "ドライブ別MFTデータ取得 NTFSドライブ読込バイト数不一致 : " + clsDriveID.GetDriveLetter(byteDriveID) + "  読み込み指定=" + (dicReadMftRecordList[nRecordPos] * 1024).ToString() + "バイト" + "  ReadFile関数バイト数=" + nReadCount.ToString() + "バイト");

                                    if (nReadCount <= 0)
                                    {
                                        nMftReadCount = 0;
                                    }
                                    else if ((dicReadMftRecordList[nRecordPos] * 1024) > nReadCount)
                                    {
                                        // ReadFileで読み込めたバイト数 ／ 1024バイト
                                        nMftReadCount = nReadCount / 1024;
                                    }
                                    else
                                    {
                                        nMftReadCount = dicReadMftRecordList[nRecordPos];
                                    }
                                }
                                else
                                {
                                    nMftReadCount = dicReadMftRecordList[nRecordPos];
                                }

                                // The running total is what WriteSharedMemoryMftRecord turns into
                                // the progress byte of each chunk.
                                nMftReadSumCount += nMftReadCount;
                                
                                // Chunks from this path are written with byte 14 of the header set
                                // to 1; chunks built from single-record reads below use 0.
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード件数=" + nMftReadCount.ToString() + "件" + "  合計件数=" + nMftReadSumCount.ToString() + "件");

                                // 共有メモリへ書込
                                if (WriteSharedMemoryMftRecord(nMessageSeqNo,
                                                               dtGetDriveMftData,
                                                               false,
                                                               true,
                                                               byteMftReadBuffer,
                                                               nReadCount,              // byteMftReadBufferを格納
                                                               nMftReadCount,           // MFTレコード件数
                                                               nMftReadSumCount,        // MFTレコード読み込み合計件数
                                                               nDriveMftRecordCount,
                                                               nSharedMemoryCount,
                                                               ref byteGetMftRecordBuffer,
                                                               ref nWriteMemoryNo)
                                    == false)
                                {
                                    bResult = false;
                                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード情報 共有メモリ書き込みエラー");
                                    break;
                                }
                            }

                            clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード格納位置リスト別MFTレコード取得完了 : MFTレコード格納位置リスト取得合計件数=" + nMftReadSumCount.ToString() + "件");

                            # region [MFTレコード格納位置リスト外をDeviceIoControl(DISK)で取得]

                            // Runs when the run list covered fewer records than the drive reports,
                            // including after a zero-byte read; records are then fetched by record
                            // number from the current total upward.
                            if (nMftReadSumCount < nDriveMftRecordCount)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード取得開始 : " + nMftReadSumCount.ToString() + "～" + nDriveMftRecordCount.ToString());

                                // MFTレコード取得(MFT取得共有メモリサイズ目一杯データ格納＆MFT全件データ格納のループ)
                                int nGetMaxCount = 0;
                                // Each pass reads one batch of up to 10,000 records and writes it
                                // as one chunk.
                                while (nMftReadSumCount < nDriveMftRecordCount)
                                { 
                                    // 1回に取得する最大個数
                                    nGetMaxCount = 10000;    // 10,000件

                                    // The last batch is cut to what remains: with 1,000,000
                                    // records and 995,000 already read, it reads 5,000.
                                    if ((nGetMaxCount + nMftReadSumCount) > nDriveMftRecordCount)
                                    {
                                        // 取得件数 ＋ 取得合計件数 ＞ MFT全レコード数の場合は差異を取得
                                        nGetMaxCount = nDriveMftRecordCount - nMftReadSumCount;
                                    }

                                    if (nGetMaxCount < 0)
                                    {
                                        clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 MFTレコード取得件数エラー : 取得合計件数=" + nMftReadSumCount.ToString() + "件" + "  MFTレコード取得件数=" + nGetMaxCount.ToString() + "件");
                                        break;
                                    }

                                    // Grows the buffer only when it is smaller than the batch; the
                                    // 81,920,000-byte buffer from above already covers 10,000 ×
                                    // 1,024.
                                    if ((byteMftReadBuffer == null) || (byteMftReadBuffer.Length < nGetMaxCount * 1024))
                                    {
                                        byteMftReadBuffer = new byte[nGetMaxCount * 1024];
                                    }

                                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード取得(DeviceIoControl)開始 : " + nMftReadSumCount.ToString() + "～" + (nMftReadSumCount + nGetMaxCount).ToString());
                                    // 共有メモリ格納のために1回に取得するレコード
                                    nMftReadCount = 0;
                                    nReadCount = 0;
                                    // Cancel and newer-request checks run before every single
                                    // record, so a stop takes effect within one record read.
                                    for (int i = 0; i < nGetMaxCount; i++)
                                    {
                                        if (dtRecvCancel.CompareTo(dtGetDriveMftData) > 0)
                                        {
                                            // MFT取得中断要求受信済み
                                            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得中断 : " + clsDriveID.GetDriveLetter(byteDriveID));

                                            // 処理中断
                                            bResult = false;
                                            break;
                                        }

                                        if (dtRecvGetMftData.CompareTo(dtGetDriveMftData) > 0)
                                        {
                                            // MFT取得要求受信済み(誤投入や取りこぼし時対応)
                                            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得を追加受信により中断 : " + clsDriveID.GetDriveLetter(byteDriveID));

                                            // 処理中断
                                            bResult = false;
                                            break;
                                        }

                                        // Reads record number total + i. The returned buffer holds
                                        // the 1,024-byte record starting at offset 12, and only
                                        // that part is packed into the batch. A record that fails
                                        // to read is skipped, so the chunk can hold fewer records
                                        // than the batch size.
                                        if (clsMft.ReadMftRecord(hFile, nMftReadSumCount + i, ref byteMftRecordBuffer) == true)
                                        {
                                            // 取得データの12バイト目以降のMFTレコード(1024バイト)を読み込みバッファに追加
                                            Array.Copy(byteMftRecordBuffer, 12, byteMftReadBuffer, nReadCount, 1024);

                                            nMftReadCount++;
                                            nReadCount += 1024;
                                        }
                                    }

                                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード取得(DeviceIoControl)完了 : " + nMftReadSumCount.ToString() + "～  " + nMftReadCount.ToString() + "件");

                                    // A stop inside the batch discards it without writing.
                                    // Otherwise the chunk is written with a total of current total
                                    // plus batch size, so progress advances by the batch even when
                                    // some records were skipped.
                                    if (bResult == false)
                                    {
                                        // 処理中断
                                        break;
                                    }

                                    // 共有メモリへ書き込み
                                    if (WriteSharedMemoryMftRecord(nMessageSeqNo,
                                                                   dtGetDriveMftData,
                                                                   false,
                                                                   false,
                                                                   byteMftReadBuffer,
                                                                   nReadCount,
                                                                   nMftReadCount,
                                                                   nMftReadSumCount + nGetMaxCount,
                                                                   nDriveMftRecordCount,
                                                                   nSharedMemoryCount,
                                                                   ref byteGetMftRecordBuffer,
                                                                   ref nWriteMemoryNo)
                                        == false)
                                    {
                                        bResult = false;
                                        clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード情報(DeviceIoControl) 共有メモリ書き込みエラー");
                                        break;
                                    }

                                    // Advances by the batch size, not by the records actually
                                    // read, so the loop always ends after the planned number of
                                    // batches.
                                    nMftReadSumCount += nGetMaxCount;
                                }
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFTレコード取得完了 : 合計=" + nDriveMftRecordCount.ToString() + "件");
                            }

                            #endregion

                            #endregion
                        }

                        clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード読み込みタスク完了");
                    }
                    catch (Exception e)
                    {
                        // The return leaves the task body, but the finally block still runs and
                        // reports the failure, because bResult is false.
                        StackTrace st = new StackTrace();
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                        bResult = false;
                        return;
                    }
                    finally
                    {
                        byteMftReadBuffer = null;
                        byteGetMftRecordBuffer = null;
                        byteMftRecordBuffer = null;

                        try
                        {
                            // The drive handle is closed whether the task finished, stopped early
                            // or threw.
                            if (hFile != IntPtr.Zero)
                            {
                                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブクローズ : 0x" + hFile.ToString("X"));
                                clsMft.CloseHandle(hFile);
                                hFile = IntPtr.Zero;
                            }

                            // On any failure or stop the requester gets two signals: a failure
                            // reply message, and a header-only chunk with the error flag set in
                            // the next slot of the rotation.
                            if (bResult == false)
                            {
                                // 処理中断

                                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード読み込みエラー通知");
                                // レスポンス
                                ResponseDriveMftData(nMessageSeqNo,
                                                     true,          // バージョンチェック 正常
                                                     false,         // 処理結果 異常
                                                     0,
                                                     0,
                                                     0,
                                                     0,
                                                     0
                                    );

                                // A 20-byte buffer holds just the header. The records count and
                                // byte count are 0, so WriteSharedMemoryMftRecord skips the copy
                                // from the read buffer, which is already null at this point.
                                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード情報取得エラー 共有メモリ書き込み");
                                // 共有メモリ管理情報(20バイト)書き込み用バッファ
                                byteGetMftRecordBuffer = new byte[20];
                                // 共有メモリへ書き込み
                                if (WriteSharedMemoryMftRecord(nMessageSeqNo,
                                                               dtGetDriveMftData,
                                                               true,
                                                               false,
                                                               byteMftReadBuffer,
                                                               0,
                                                               0,
                                                               0,
                                                               nDriveMftRecordCount,
                                                               nSharedMemoryCount,
                                                               ref byteGetMftRecordBuffer,
                                                               ref nWriteMemoryNo)
                                    == false)
                                {
                                    bResult = false;
                                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード情報取得エラー 共有メモリ書き込みエラー");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            StackTrace st = new StackTrace();
                            clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                        }
                    }
                },ctsGetMftCancel.Token).ContinueWith(task =>
                {
                    //タスクが完了した時に実行される
                    if (ctsGetMftCancel != null)
                    {
                        // The continuation runs after the task ends in any state. It disposes the
                        // source and nulls the field, which is the signal the wait at the start of
                        // the next request is polling for.
                        ctsGetMftCancel.Dispose();
                        ctsGetMftCancel = null;
                    }
                });

                // Returns true as soon as the task is queued; the results of reading reach the
                // requester only through the shared memory slots.
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得完了");
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// MFT取得共有メモリ書き込み(MFT取得用)
        /// </summary>
        /// <param name="nMessageSeqNo">IPC通信メッセージのシーケンス番号</param>
        /// <param name="dtGetDriveMftData">ドライブ別MFTデータ取得開始日時</param>
        /// <param name="bErrorFlag">エラー発生フラグ</param>
        /// <param name="bUpdateSeqConvFlag">シーケンス番号変換済みフラグ</param>
        /// <param name="byteMftReadBuffer">ReadFile関数MFTデータ</param>
        /// <param name="nMftReadBufferBytes">ReadFile関数MFTデータ 読み込みデータバイト数</param>
        /// <param name="nMftReadCount">読み込みMFTレコード件数</param>
        /// <param name="nTotalMftReadCount">読み込みMFTレコード合計件数</param>
        /// <param name="nDriveMftRecordCount">ドライブ内MFTレコード件数</param>
        /// <param name="nSharedMemoryCount">MFT取得共有メモリ管理件数</param>
        /// <param name="byteSharedMemoryBuffer">MFT取得共有メモリ データ格納バイト配列</param>
        /// <param name="nWriteMemoryNo">書き込みMFT取得共有メモリ件数</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool WriteSharedMemoryMftRecord(long nMessageSeqNo,
                                                DateTime dtGetDriveMftData,
                                                bool bErrorFlag,
                                                bool bUpdateSeqConvFlag,
                                                byte[] byteMftReadBuffer,
                                                int nMftReadBufferBytes,
                                                int nMftReadCount,
                                                int nTotalMftReadCount,
                                                int nDriveMftRecordCount,
                                                int nSharedMemoryCount,
                                                ref byte[] byteSharedMemoryBuffer,
                                                ref int nWriteMemoryNo
                    )
        {
            // Writes one chunk into the slot numbered nWriteMemoryNo and then advances the
            // rotation. It waits until the slot's first four bytes are zero (the slot is free),
            // writes the whole chunk with a zero length, then writes the real length into those
            // four bytes. The length therefore becomes non-zero only after the data is complete,
            // and a non-zero length is what makes the next call wait for this slot.
            byte[] byteKeepBuffer = new byte[4];

            try
            {
                int nSpinCount = 0;         // 待機回数

                // The name is built from the same prefix and numbering GetDriveMftData used when
                // it created the slots, so the index must stay below that slot count.
                string sSharedMemoryName = "Global\\GET_MFT_RECORD_MEMORY_NAME_" + nWriteMemoryNo.ToString();
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 書き込み対象MFT取得共有メモリ名 : " + sSharedMemoryName);

                #region [書き込み可能確認]

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFT取得共有メモリ 書き込み可能判定開始");

                bool bTimeOver = true;
                nSpinCount = 0;
                // Up to 600 checks 100 ms apart give the slot about 60 seconds to be freed before
                // the write is abandoned.
                for (int i = 0; i < SHARED_MEMORY_USE_WAIT_COUNT; i++)
                {
                    // Reads only the 4-byte length at the start of the slot; a failed read ends
                    // the write at once.
                    if (clsSharedMemory.ReadSharedMemory(sSharedMemoryName,         // 共有メモリ名
                                                         (uint)byteKeepBuffer.Length,    // 読み込みバイト数
                                                         ref byteKeepBuffer)             // 読み込みデータ配列
                        == false)
                    {
                        // 読み込みエラー
                        clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 共有メモリ読み込み(書き込み可能判定)エラー : " + sSharedMemoryName + "  " + byteKeepBuffer.Length.ToString() + "バイト");
                        return false;
                    }

                    // 他プロセスで未取得データが存在しているかの確認
                    // byteKeepBufferが0x0の場合→未使用中
                    if (byteKeepBuffer[0] == 0
                        && byteKeepBuffer[1] == 0
                        && byteKeepBuffer[2] == 0
                        && byteKeepBuffer[3] == 0)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFT取得共有メモリ書き込み可能 : " + sSharedMemoryName);

                        bTimeOver = false;
                        break;
                    }

                    // While waiting, a later cancel or a later drive request ends the write with
                    // false, which stops the calling task.
                    if (dtRecvCancel.CompareTo(dtGetDriveMftData) > 0)
                    {
                        // MFT取得中断要求受信済み
                        clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得中断");

                        // 処理中断
                        return false;
                    }

                    if (dtRecvGetMftData.CompareTo(dtGetDriveMftData) > 0)
                    {
                        // ドライブ別MFT取得要求受信済み(誤投入や取りこぼし時対応)
                        clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得を追加受信により中断");

                        // 処理中断
                        return false;
                    }

                    Thread.Sleep(SHARED_MEMORY_USE_WAIT_INTERVAL);
                    nSpinCount++;
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFT取得共有メモリ書き込み可能待ち : " + sSharedMemoryName + "  " + nSpinCount.ToString() + "回目");
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 MFT取得共有メモリ 書き込み可能判定完了 : タイムアウト=" + bTimeOver.ToString()
                                     + "  待ち回数=" + nSpinCount.ToString() + "回");

                // bTimeOver stays true only when all 600 checks saw a non-zero length.
                if (bTimeOver == true)
                {
                    // 待ちタイムオーバー
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 共有メモリ読み込み(書き込み可能判定)エラー : " + sSharedMemoryName + "  " + byteKeepBuffer.Length.ToString() + "バイト");
                    return false;
                }

                #endregion

                #region [進捗率計算]
                // Progress is the share of the drive's records read so far, as a whole percent,
                // and 100 is used only once the total reaches the drive count.
                byte nProgress = 0;

                // 取得レコードがレコード全件数に達したら進捗率が100％になる件数
                if (nTotalMftReadCount >= nDriveMftRecordCount)
                {
                    // 100％達成
                    clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 進捗率計算 : 取得レコード件数が全レコード件数に到達した場合、進捗率100%に変更");
                    nProgress = 100;
                }
                else
                {
                    // The cast truncates: 250,000 of 1,000,000 gives 25, and 999,999 gives 99.9,
                    // stored as 99. Values of 100 or more before the total is reached are held at
                    // 99.
                    nProgress = (byte)(((double)nTotalMftReadCount / (double)nDriveMftRecordCount) * 100);

                    // 全レコード未取得の場合は99で固定
                    if (nProgress >= 100)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 進捗率計算 : 全レコード未取得の場合99%に変更");
                        nProgress = 99;
                    }
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 進捗率=" + nProgress.ToString() + "%" + "  合計読み込み件数=" + nTotalMftReadCount.ToString() + "件");

                #endregion

                #region [共有メモリにMFT取得データ書き込み]

                // Header layout: bytes 0-3 length, 4-11 sequence number, 12 progress, 13 error
                // flag, 14 the flag from bUpdateSeqConvFlag, 15 wait count, 16-19 record count,
                // records from byte 20. The length is written as 0 here and set only after the
                // data is in place.
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ書き込みバッファ作成開始 : データバイト数=" + string.Format("{0:#,0}", (20 + nMftReadBufferBytes)) + "バイト");

                // データバイト数を書込
                clsByteControl.IntToByte(ref byteSharedMemoryBuffer, 0, 0);

                // メッセージシーケンス番号を書込
                clsByteControl.LongToByte(ref byteSharedMemoryBuffer, 4, nMessageSeqNo);

                // 共有領域に書き込む値
                byteSharedMemoryBuffer[12] = nProgress;             // 進捗率
                // Casting to byte keeps the low eight bits of the wait count, so 300 waits are
                // stored as 44.
                byteSharedMemoryBuffer[15] = (byte)nSpinCount;      // 書き込み可能待ち回数

                // MFTレコード件数
                clsByteControl.IntToByte(ref byteSharedMemoryBuffer, 16, nMftReadCount);

                // MFTレコード
                if (nMftReadBufferBytes > 0)
                {
                    // Records are copied only when there are bytes to copy, so the error chunk can
                    // pass a null read buffer with a byte count of 0.
                    Array.Copy(byteMftReadBuffer, 0, byteSharedMemoryBuffer, 20, nMftReadBufferBytes);
                }

                if (bErrorFlag == false)
                {
                    // Byte 13 is 1 only for the error chunk sent from the task's finally block.
                    byteSharedMemoryBuffer[13] = 0;     // エラーなし
                }
                else
                {
                    byteSharedMemoryBuffer[13] = 1;     // エラーあり
                }

                if (bUpdateSeqConvFlag == true)
                {
                    byteSharedMemoryBuffer[14] = 1;     // シーケンス番号変換済み
                }
                else
                {
                    byteSharedMemoryBuffer[14] = 0;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ書き込みバッファ作成完了");

                // The write covers only header plus records, so bytes left over from a larger
                // earlier chunk stay in the slot past the new length.
                uint writeBytes = (uint)(20 + nMftReadBufferBytes);     // 共有メモリ管理情報(20バイト)+MFTレコードバイト数
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ書き込み開始 : " + sSharedMemoryName + "  " + string.Format("{0:#,0}", writeBytes) + "バイト");

                // 共有メモリに書き込む
                if (clsSharedMemory.WriteSharedMemory(sSharedMemoryName,    // 共有メモリ名
                                                      byteSharedMemoryBuffer,    // 書き込みデータ
                                                      0,                    // 書き込み開始位置
                                                      writeBytes)           // 書き込みデータ バイト数
                    == false)
                {
                    // 共有メモリ書き込みエラー
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 共有メモリ書き込みエラー : " + sSharedMemoryName + "  " + string.Format("{0:#,0}", writeBytes) + "バイト");
                    return false;
                }
                // The length, 20 plus the record bytes, is written by itself as the last step; a
                // reader that waits for a non-zero length at the start of the slot sees it only
                // after the rest of the chunk is written.
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ書き込み完了 : " + sSharedMemoryName + "  " + string.Format("{0:#,0}", writeBytes) + "バイト");

                // データバイト数書込(先頭4バイト[32bitの符号付き整数＝int型]は、データバイト数[20+MFTレコードバイト数])
                clsByteControl.IntToByte(ref byteSharedMemoryBuffer, 0, (20 + nMftReadBufferBytes));

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ（データバイト数）書き込み開始 : " + sSharedMemoryName);

                if (clsSharedMemory.WriteSharedMemory(sSharedMemoryName,    // 共有メモリ名
                                                      byteSharedMemoryBuffer,    // 書き込みデータ
                                                      0,                    // 書き込み開始位置
                                                      4)                    // 書き込みデータ バイト数
                    == false)
                {
                    // 共有メモリ書き込みエラー
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 共有メモリ（データバイト数）書き込みエラー : " + sSharedMemoryName);
                    return false;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ（データバイト数）書き込み完了 : " + sSharedMemoryName);

                #endregion

                // 次回共有メモリ管理領域開始位置を更新
                nWriteMemoryNo++;
                // Wraps the slot index, so with 3 slots chunks go to 0, 1, 2, 0, 1 and so on. The
                // index is passed by ref, so the caller keeps the rotation position between calls.
                if (nWriteMemoryNo >= nSharedMemoryCount)
                {
                    nWriteMemoryNo = 0;
                }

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
                byteKeepBuffer = null;
            }
        }

        #endregion

        #region [ドライブ別MFTデータ取得応答]

        /// <summary>
        /// ドライブ別MFTデータ取得応答
        /// </summary>
        /// <param name="nMessageSeqNo">IPC通信メッセージのシーケンス番号</param>
        /// <param name="bServiceModuleVersionResult">バージョンチェック結果</param>
        /// <param name="bGetDriveMftDataResult">ドライブ別MFTデータ取得要求結果</param>
        /// <param name="byteDriveID">ドライブレター(列挙型)</param>
        /// <param name="nMftRecordCount">MFTレコード件数</param>
        /// <param name="nMftSectorBytes">１レコード取得バイト数</param>
        /// <param name="nLastUsn">最終USN</param>
        /// <param name="nUsnJournalID">USNジャーナルID</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool ResponseDriveMftData(Int64 nMessageSeqNo,
                                         bool bServiceModuleVersionResult,
                                         bool bGetDriveMftDataResult,
                                         byte byteDriveID,
                                         int nMftRecordCount,
                                         int nMftSectorBytes,
                                         Int64 nLastUsn,
                                         UInt64 nUsnJournalID)
        {
            // Builds the drive MFT reply with the service channel name and sends it to the peer
            // channel. Failure replies pass zeros for the drive and counts; the two flags tell the
            // version result apart from the handling result.
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得応答開始");

                // ドライブ別MFTデータ取得応答作成・応答
                byte[] byteMessage = null;
                int nMessageBytes = 0;
                // The message builder writes the array and its used length through the ref
                // parameters; only nMessageBytes bytes are sent.
                if(clsIpcMessage.WriteResponseDriveMftData(nMessageSeqNo,
                                                            "DorviRaIpcChannel",
                                                            bServiceModuleVersionResult,
                                                            bGetDriveMftDataResult,
                                                            byteDriveID,
                                                            nMftRecordCount,
                                                            nMftSectorBytes,
                                                            nLastUsn,
                                                            nUsnJournalID,
                                                            ref byteMessage,
                                                            ref nMessageBytes)
                        == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 ドライブ別MFTデータ取得応答バッファ作成エラー");
                    return false;
                }

                // ドライブ別MFTデータ取得応答送信
                if (ipcSend.SendIpcData("TalsaRiaIpcChannel", byteMessage, nMessageBytes) == false)
                {
                    // A false return lets callers stop; the success path in GetDriveMftData then
                    // starts no background read.
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答エラー");
                    return false;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得応答完了");

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region [NTFSドライブ情報取得応答処理]

        /// <summary>
        /// NTFSドライブ情報取得
        /// </summary>
        /// <param name="byteIpcRecvBuffer">IPC受信データ</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool GetNtfsDriveInfo(byte[] byteIpcRecvBuffer)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "NTFSドライブ情報取得開始");

                long nMessageSeqNo = 0;
                // Every failure here returns false without a reply of its own, leaving the generic
                // error reply to IpcRecvProc.
                if (clsIpcMessage.GetRecvMessageSeqNo(byteIpcRecvBuffer, ref nMessageSeqNo) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報 メッセージシーケンス番号取得エラー");
                    return false;
                }

                // An empty or null drive letter from the payload is treated as a parse failure.
                string sDrive = clsIpcMessage.GetNtfsDriveInfo_DriveLetter(byteIpcRecvBuffer);

                if(string.IsNullOrEmpty(sDrive) == true)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報 対象ドライブレター取得エラー");
                    return false;
                }

                int nMftRecordCount = 0;
                int nSectorBytes = 0;
                Int64 nLastUsn = 0;
                UInt64 nUsnJournalID = 0;
                SortedDictionary<Int64, int> dicMftRecordList = new SortedDictionary<Int64, int>();

                // NTFSドライブ情報取得
                if (clsMft.GetNtfsDriveInfo(sDrive, ref nMftRecordCount, ref nSectorBytes, ref nLastUsn, ref nUsnJournalID, ref dicMftRecordList) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得エラー : " + sDrive);
                    return false;
                }

                // NTFSドライブ情報取得応答メッセージ作成・送信
                byte[] sendBytes = null;
                int sendBytesSize = 0;
                // The reply carries the whole run list as well as the counts, so the requester can
                // plan its own single-record reads through GetMftRecord.
                if (clsIpcMessage.WriteResponseNtfsDriveInfoBuf(nMessageSeqNo,
                                                                "DorviRaIpcChannel",
                                                                sDrive,
                                                                nMftRecordCount,
                                                                nSectorBytes,
                                                                nLastUsn,
                                                                nUsnJournalID,
                                                                dicMftRecordList,
                                                                ref sendBytes,
                                                                ref sendBytesSize)
                    == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得応答バッファ作成エラー : " + sDrive);
                    return false;
                }

                // NTFSドライブ情報取得応答送信
                if (ipcSend.SendIpcData("TalsaRiaIpcChannel", sendBytes, sendBytesSize) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得応答エラー : " + sDrive);
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "NTFSドライブ情報取得完了");

                return true;
            }
            catch (Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        #endregion

        #region [MFTレコード取得応答処理]

        /// <summary>
        /// MFTレコード取得応答
        /// </summary>
        /// <param name="byteIpcRecvBuffer">IPC受信データ</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool GetMftRecord(byte[] byteIpcRecvBuffer)
        {
            // Serves one read of nSectorNum consecutive 1,024-byte records at a byte offset into
            // one of two fixed slots, 0 or 1, and replies with the byte count. Unlike the rotating
            // slots there is no free-slot wait; the slot is overwritten in one write.
            IntPtr hFile = IntPtr.Zero;
            byte[] byteReadDriveBufferEntire = null;
            byte[] byteWriteSharedMemoryBuffer = null;

            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード取得開始");

                #region [共有メモリ作成]

                // 共有メモリ作成
                if (hGetMftSharedMemory1 == IntPtr.Zero)
                {
                    // Each fixed slot is created on first use at 81,920,020 bytes and kept until
                    // GetMftUpdate, stop or the destructor releases it.
                    UInt32 nMftRecordMemoryBytes = 81920020u;         // MFT取得共有メモリ管理バイト数

                    string sCreateSharedMemoryName = clsSharedMemoryConst.GetMftRecordSharedMemoryName(0);

                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ1作成 : " + sCreateSharedMemoryName + "  " + nMftRecordMemoryBytes.ToString() + "バイト");
                    hGetMftSharedMemory1 = clsSharedMemory.CreateSharedMemory(sCreateSharedMemoryName, nMftRecordMemoryBytes, true);
                    if (hGetMftSharedMemory1 == IntPtr.Zero)
                    {
                        // MFT取得共有メモリ作成エラー
                        clsLogger.WriteLog(LogLevel.ERROR, "MFT取得共有メモリ1作成エラー : " + sCreateSharedMemoryName + "  " + nMftRecordMemoryBytes.ToString() + "バイト");
                        // A size of 0 after a failed creation makes the size check below reject
                        // every request for that slot.
                        nGetMftSharedMemoryBytes1 = 0;
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ1ハンドル=0x" + hGetMftSharedMemory1.ToString("X"));
                        nGetMftSharedMemoryBytes1 = nMftRecordMemoryBytes;
                    }
                }

                if (hGetMftSharedMemory2 == IntPtr.Zero)
                {
                    UInt32 nMftRecordMemoryBytes = 81920020u;         // MFT取得共有メモリ管理バイト数

                    string sCreateSharedMemoryName = clsSharedMemoryConst.GetMftRecordSharedMemoryName(1);

                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ2作成 : " + sCreateSharedMemoryName + "  " + nMftRecordMemoryBytes.ToString() + "バイト");
                    hGetMftSharedMemory2 = clsSharedMemory.CreateSharedMemory(sCreateSharedMemoryName, nMftRecordMemoryBytes, true);
                    if (hGetMftSharedMemory2 == IntPtr.Zero)
                    {
                        // MFT取得共有メモリ作成エラー
                        clsLogger.WriteLog(LogLevel.ERROR, "MFT取得共有メモリ2作成エラー : " + sCreateSharedMemoryName + "  " + nMftRecordMemoryBytes.ToString() + "バイト");
                        nGetMftSharedMemoryBytes2 = 0;
                    }
                    else
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ2ハンドル=0x" + hGetMftSharedMemory2.ToString("X"));
                        nGetMftSharedMemoryBytes2 = nMftRecordMemoryBytes;
                    }
                }
                #endregion

                // 取得したIPC通信データを解析
                long nMessageSeqNo = 0;
                string sDrive = "";
                Int64 nPosition = 0;
                int nSectorNum = 0;
                string sSharedMemoryName = "";
                byte byteSharedMemoryNo = 0;

                // The parse yields the sequence number, drive, byte offset, record count, a slot
                // name and a slot number.
                if (clsIpcMessage.AnaryzeGetMftRecordData(byteIpcRecvBuffer, byteIpcRecvBuffer.Length, ref nMessageSeqNo, ref sDrive, ref nPosition, ref nSectorNum, ref sSharedMemoryName, ref byteSharedMemoryNo) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得情報解析エラー");
                    return false;
                }

                // A request for 80,000 records needs 20 + 81,920,000 = 81,920,020 bytes, exactly
                // the slot size; 80,001 records would be refused.
                int nGetMaxCount = 20 + nSectorNum * 1024;     // 共有メモリ管理20バイト ＋ 1024(バイト) ×セクタ数
                clsLogger.WriteLog(LogLevel.DEBUG, "共有メモリ書き込みバイト数 : " + nGetMaxCount.ToString() + "バイト");

                // Only slot numbers 0 and 1 are accepted, each checked against its own recorded
                // size. The slot name read from the request is then replaced by the name built
                // from the slot number, so only the two slots created here are ever written.
                if (byteSharedMemoryNo == 0)
                {
                    if (nGetMftSharedMemoryBytes1 < nGetMaxCount)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "MFT取得共有メモリ1サイズ不足エラー : " + nGetMftSharedMemoryBytes1.ToString() + "バイト");
                        return false;
                    }
                }
                else if (byteSharedMemoryNo == 1)
                {
                    if (nGetMftSharedMemoryBytes2 < nGetMaxCount)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "MFT取得共有メモリ2サイズ不足エラー : " + nGetMftSharedMemoryBytes2.ToString() + "バイト");
                        return false;
                    }
                }
                else
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT取得共有メモリ番号エラー : " + byteSharedMemoryNo.ToString());
                    return false;
                }

                // 書き込み先は本サービスが作成したMFT取得共有メモリ
                sSharedMemoryName = clsSharedMemoryConst.GetMftRecordSharedMemoryName(byteSharedMemoryNo);


                // ドライブ情報取得
                hFile = clsMft.OpenDrive(sDrive);
                if (hFile == IntPtr.Zero)
                {
                    // MFT取得ドライブハンドルエラー
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブオープンエラー : " + sDrive);
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブオープン : " + sDrive.ToUpper().Trim().Substring(0,1) + "ドライブ(0x" + hFile.ToString("X") + ")");

                #region [ReadFileでMFT取得]
                clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブ読込 : " + sDrive.ToUpper());
                // Sized to the exact byte count so that the whole array can later be copied behind
                // the 20-byte header.
                byteReadDriveBufferEntire = new byte[nSectorNum * 1024];
                // Zero or fewer bytes read counts as failure. A short positive read still passes,
                // leaving the unread tail of the array as zeros.
                if (clsMft.ReadMftRecordBuffer(hFile,               // ドライブハンドル
                                               nPosition,           // 読み込み開始位置
                                               0,
                                               nSectorNum * 1024,   // 読み込むバイト数（1セクタ1024バイト）
                                               ref byteReadDriveBufferEntire //読み込みデータ
                                ) <= 0)
                {
                    // MFT取得ドライブ読込エラー
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード読み込みエラー : 読み込み位置=" + nPosition.ToString() + " 読み込みバイト数=" + (nSectorNum * 1024).ToString());
                    return false;
                }

                // MFTレコード格納バイトに & メッセージシーケンス番号 & MFTレコード件数
                byteWriteSharedMemoryBuffer = new byte[nGetMaxCount];

                // 共有メモリ書込み対象データ領域にReadFile()で読み込んだMFTレコードを書込む
                Array.Copy(byteReadDriveBufferEntire, 0, byteWriteSharedMemoryBuffer, 20, byteReadDriveBufferEntire.Length);

                // Header: bytes 0-3 hold only the record bytes (without the 20-byte header, unlike
                // the rotating slots), 4-11 the sequence number, 16-19 the record count. Bytes
                // 12-15 stay zero because the array is new.
                byteReadDriveBufferEntire = null;

                // 先頭位置にデータバイト数書込み
                clsByteControl.IntToByte(ref byteWriteSharedMemoryBuffer, 0, (int)(nSectorNum * 1024));

                // メッセージシーケンス番号書込み
                clsByteControl.LongToByte(ref byteWriteSharedMemoryBuffer, 4, nMessageSeqNo);

                // MFTのレコード件数を設定（1024バイト単位のため、セクタ数をそのまま件数として格納）
                clsByteControl.IntToByte(ref byteWriteSharedMemoryBuffer, 16, nSectorNum);

                #endregion
                // The whole buffer, header and records, goes into the slot in a single write
                // starting at offset 0.
                clsLogger.WriteLog(LogLevel.DEBUG, "共有メモリ書き込み : " + sSharedMemoryName + "  " + byteWriteSharedMemoryBuffer.Length.ToString() + "バイト");

                // データ受け渡し共有メモリに書き込む
                if (clsSharedMemory.WriteSharedMemory(sSharedMemoryName,
                                                      byteWriteSharedMemoryBuffer,
                                                      0,
                                                      (UInt32)byteWriteSharedMemoryBuffer.Length)
                    == false)
                {
                    // 共有メモリ書込エラー
                    clsLogger.WriteLog(LogLevel.DEBUG, "共有メモリ書き込みエラー : " + sSharedMemoryName + "  " + byteWriteSharedMemoryBuffer.Length.ToString() + "バイト");
                    return false;
                }

                byteWriteSharedMemoryBuffer = null;

                // MFTレコード取得応答メッセージ作成・送信
                byte[] sendBytes = null;
                int sendBytesSize = 0;

                // The reply reports 20 + count × 1,024 bytes, which is the full size written to
                // the slot including the header.
                if (clsIpcMessage.WriteResponseMftRecordBuf(nMessageSeqNo,                          // メッセージシーケンス番号
                                                            "DorviRaIpcChannel",        // IPCチャンネル名
                                                            (int)(20 + nSectorNum * 1024),          // 応答バイト
                                                            ref sendBytes,                          // 応答バイト配列
                                                            ref sendBytesSize) == false)            // 応答バイト サイズ
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得応答バッファ作成エラー : " + sDrive);
                    return false;
                }
                clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル情報取得 : " + sDrive.ToUpper() + " " + nSectorNum.ToString() + "件  データ=" + sendBytesSize.ToString() + "バイト");

                if (ipcSend.SendIpcData("TalsaRiaIpcChannel", sendBytes, sendBytesSize) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得応答エラー : " + sDrive);
                    return false;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード取得完了");
                return true;
            }
            catch (System.Exception e)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                // The drive handle is closed on every path, including the early returns after it
                // was opened.
                byteReadDriveBufferEntire = null;
                byteWriteSharedMemoryBuffer = null;


                // ドライブ確実にCLOSE
                try
                {
                    if (hFile != IntPtr.Zero)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブクローズ : 0x" + hFile.ToString("X"));
                        clsMft.CloseHandle(hFile);
                        hFile = IntPtr.Zero;
                    }
                }
                catch (Exception ex)
                {
                    StackTrace st = new StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                }
            }
        }

        #endregion

        #region [MFT更新応答処理]

        /// <summary>
        /// MFT更新情報取得応答
        /// </summary>
        /// <param name="byteIpcRecvBuffer">IPC受信データ</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool GetMftUpdate(byte[] byteIpcRecvBuffer)
        {
            // Drops all bulk MFT shared memory first, then reads USN changes since the requester's
            // last USN. A reply is sent even when reading fails, with the result flag false.
            byte[] byteMessage = null;

            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得開始");

                // MFT取得共有メモリ廃棄
                if (dicGetMftSharedMemory != null)
                {
                    // Releases the rotating slots and the two fixed slots; the next
                    // GetDriveMftData or GetMftRecord request creates them again.
                    foreach (byte nKey in dicGetMftSharedMemory.Keys)
                    {
                        if (dicGetMftSharedMemory[nKey] != IntPtr.Zero)
                        {
                            clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ[" + nKey.ToString() + "]廃棄 : 0x" + dicGetMftSharedMemory[nKey].ToString("X"));
                            clsSharedMemory.DestroySharedMemory(dicGetMftSharedMemory[nKey]);
                        }
                    }
                    dicGetMftSharedMemory.Clear();
                }
                if (hGetMftSharedMemory1 != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ1廃棄 : 0x" + hGetMftSharedMemory1.ToString("X"));
                    clsSharedMemory.DestroySharedMemory(hGetMftSharedMemory1);
                    hGetMftSharedMemory1 = IntPtr.Zero;
                }
                if (hGetMftSharedMemory2 != IntPtr.Zero)
                {
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT取得共有メモリ2廃棄 : 0x" + hGetMftSharedMemory2.ToString("X"));
                    clsSharedMemory.DestroySharedMemory(hGetMftSharedMemory2);
                    hGetMftSharedMemory2 = IntPtr.Zero;
                }


                // MFT更新情報取得
                long nMessageSeqNo = 0;
                string sDriveLetter = "";
                Int64 nLastUsn = 0;
                UInt64 nUsnJournalID = 0;
                int nMftUpdateRecordCount = 0;
                int nDataBytes = 0;
                string sTemporaryPath = "";

                // Failure of GetMftUpdateData is carried in the reply instead of returning early,
                // so the requester always gets an answer it can match by sequence number.
                bool bResult = true;

                if (GetMftUpdateData(byteIpcRecvBuffer,
                                     ref nMessageSeqNo,
                                     ref sDriveLetter,
                                     ref nLastUsn,
                                     ref nUsnJournalID,
                                     ref nMftUpdateRecordCount,
                                     ref nDataBytes,
                                     ref sTemporaryPath) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得応答データ取得エラー : " + sDriveLetter);
                    bResult = false;
                }

                // MFT更新情報取得応答メッセージ作成・送信
                int nMessageBytes = 0;
                // On failure the USN and journal ID fields hold whatever GetMftUpdateData left in
                // them; after its restore steps these are the values from the request.
                if (clsIpcMessage.WriteResponseMftUpdateBuf(nMessageSeqNo,
                                                            "DorviRaIpcChannel",
                                                            sDriveLetter,
                                                            bResult,
                                                            nLastUsn,
                                                            nUsnJournalID,
                                                            nMftUpdateRecordCount,
                                                            nDataBytes,
                                                            sTemporaryPath,
                                                            ref byteMessage,
                                                            ref nMessageBytes) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得応答バッファ作成エラー : " + sDriveLetter);
                    return false;
                }

                if (ipcSend.SendIpcData("TalsaRiaIpcChannel", byteMessage, nMessageBytes) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得応答エラー : " + sDriveLetter);
                    return false;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得完了");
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
                byteMessage = null;
            }
        }

        /// <summary>
        /// MFT更新応答データ取得
        /// </summary>
        /// <param name="byteIpcRecvBuffer">IPC受信データ</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sDriveLetter">ドライブレター</param>
        /// <param name="nLastUsn">最終USN</param>
        /// <param name="nUsnJournalID">USNジャーナルID</param>
        /// <param name="nMftUpdateRecordCount">MFT更新レコード件数</param>
        /// <param name="nDataBytes">応答データバイト数</param>
        /// <param name="sTemporaryPath">テンポラリーファイルパス</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool GetMftUpdateData(byte[] byteIpcRecvBuffer,
                                      ref long nMessageSeqNo,
                                      ref string sDriveLetter,
                                      ref Int64 nLastUsn,
                                      ref UInt64 nUsnJournalID,
                                      ref int nMftUpdateRecordCount,
                                      ref int nDataBytes,
                                      ref string sTemporaryPath)
        {
            // Reads every USN journal change since the caller's USN and writes the changed records
            // for the requester: into the 10,000,000-byte update shared memory when the payload is
            // smaller, otherwise into a temporary file whose path is returned. The ref outputs
            // carry the new latest USN, the journal ID, the change count and the payload size back
            // to the reply.
            IntPtr hFile = IntPtr.Zero;
            Dictionary<int, uint> dicMftRecordList = new Dictionary<int, uint>();       // 更新MFTレコード番号リスト
            byte[] byteReadUsnJournal = null;
            byte[] byteMessageHeader = null;
            byte[] byteMessage = null;

            try
            {
                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得応答データ取得開始");

                // 取得したIPC通信データを解析
                Int64 nGetUsn = 0;
                UInt64 nGetUsnJournalID = 0;
                // The request supplies the sequence number, the drive letter and the USN and
                // journal ID the requester last saw.
                if (clsIpcMessage.AnaryzeGetMftUpdateData(byteIpcRecvBuffer,
                                                         byteIpcRecvBuffer.Length,
                                                         ref nMessageSeqNo,
                                                         ref sDriveLetter,
                                                         ref nGetUsn,
                                                         ref nGetUsnJournalID) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得解析エラー");
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得解析 : " + "メッセージシーケンス番号=" + nMessageSeqNo.ToString() + "  ドライブレター=" + sDriveLetter + "  前回最終USN=" + nGetUsn.ToString() + "  前回USNジャーナル=" + nGetUsnJournalID.ToString());

                // ドライブ情報取得
                hFile = clsMft.OpenDrive(sDriveLetter);
                // An open failure returns before nLastUsn is set, so the reply then carries the
                // initial zero.
                if (hFile == IntPtr.Zero)
                {
                    // MFT取得ドライブハンドルエラー
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブオープンエラー : " + sDriveLetter);
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブオープン : " + sDriveLetter.ToUpper().Trim().Substring(0,1) + "ドライブ(0x" + hFile.ToString("X") + ")");

                // NTFSドライブ情報取得(最新USN値取得)
                UInt32 nRecordLength = 0;
                clsMft.strUsnJournalData UsnJournalData = new clsMft.strUsnJournalData();
                // The current latest USN and journal ID are read first and returned to the
                // requester as its next starting point.
                if (clsMft.GetNowUsn(hFile, ref UsnJournalData, ref nRecordLength, out nLastUsn, out nUsnJournalID) == false)
                {
                    // On failure the requester's own USN and journal ID are handed back, so its
                    // next request starts from the same place.
                    nLastUsn = nGetUsn;
                    nUsnJournalID = nGetUsnJournalID;
                    clsLogger.WriteLog(LogLevel.ERROR, "最新USN取得エラー : " + sDriveLetter);
                    return false;
                }
                clsLogger.WriteLog(LogLevel.DEBUG, "最新USN取得 : ドライブレター=" + sDriveLetter + "  最終USN=" + nLastUsn.ToString() + "  USNジャーナル=" + nUsnJournalID.ToString());

                // 引数に渡すUSNジャーナル取得領域に書き込む
                readUsnJournalData.StartUsn = nGetUsn;
                // ReasonMask of all ones asks for every change reason. ReturnOnlyOnClose, Timeout
                // and BytesToWaitFor of 0 make the journal read return what is there now without
                // waiting for new records.
                readUsnJournalData.ReasonMask = uint.MaxValue;
                readUsnJournalData.ReturnOnlyOnClose = 0;
                readUsnJournalData.Timeout = 0;
                readUsnJournalData.BytesToWaitFor = 0;
                readUsnJournalData.UsnJournalID = nGetUsnJournalID;

                // Copies the structure into the buffer allocated in start; true frees any
                // structure contents from the previous copy. start must have run, or the pointer
                // is zero.
                Marshal.StructureToPtr(readUsnJournalData, pReadUsnJournal, true);

                // MFT更新レコード番号リスト取得
                if (clsMft.GetMftUpdateRecordList(hFile,
                                                  pReadUsnJournal,
                                                  Marshal.SizeOf(readUsnJournalData),
                                                  ref readUsnJournalDataOutput,
                                                  ref dicMftRecordList) == false)
                {
                    // The same restore as above, so a failed journal read lets the requester retry
                    // from its old position.
                    nLastUsn = nGetUsn;
                    nUsnJournalID = nGetUsnJournalID;
                    readUsnJournalData.UsnJournalID = nGetUsnJournalID;
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新レコード番号リスト取得エラー : " + sDriveLetter);
                    return false;
                }
                // The change count is the number of distinct entries in the returned dictionary.
                // Counts above 100,000,000 are refused and return false.
                nMftUpdateRecordCount = dicMftRecordList.Count;
                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新レコード番号リスト取得 : ドライブレター=" + sDriveLetter + "  MFT更新レコード番号リスト=" + nMftUpdateRecordCount.ToString() + "件");

                // 取得したMFT更新レコード数が規定を超える場合はエラー
                if (nMftUpdateRecordCount > 100000000)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "MFT更新ジャーナル件数 最大値オーバー : " + sDriveLetter + "  " + nMftUpdateRecordCount.ToString() + "件");
                    return false;
                }

                // With no changes, nothing is written: nDataBytes stays 0 and the path stays
                // empty, and the method still returns true.
                if (nMftUpdateRecordCount > 0)
                {
                    // MFT更新ジャーナルデータの取得
                    int nWriteMemoryBytes = clsMft.GetMftJournalData(hFile, dicMftRecordList, ref byteReadUsnJournal);
                    // A negative byte count from the journal data builder means failure.
                    if (nWriteMemoryBytes < 0)
                    {
                        clsLogger.WriteLog(LogLevel.WARNING, "MFT更新チェック 更新MFTジャーナルデータバッファ作成エラー : " + sDriveLetter);
                        return false;
                    }
                    clsLogger.WriteLog(LogLevel.DEBUG, "更新MFTジャーナルデータバッファ作成 : " + nWriteMemoryBytes.ToString() + "バイト");

                    // The 16-byte header is counted in the size: 5,000 bytes of journal data give
                    // 5,016 bytes in total.
                    nDataBytes = 16 + nWriteMemoryBytes;

                    // 更新MFTジャーナルデータヘッダ
                    byteMessageHeader = new byte[16];
                    // Header: bytes 0-3 total size, 4-11 sequence number, 12-15 change count.
                    clsByteControl.IntToByte(ref byteMessageHeader, 0, nDataBytes);
                    clsByteControl.LongToByte(ref byteMessageHeader, 4, nMessageSeqNo);
                    clsByteControl.IntToByte(ref byteMessageHeader, 12, nMftUpdateRecordCount);

                    // 更新MFTジャーナルデータ登録
                    if (nDataBytes < 10000000)
                    {
                        // Payloads below 10,000,000 bytes fit in the update shared memory created
                        // in start and are written there from offset 0 in one write.
                        clsLogger.WriteLog(LogLevel.DEBUG, "更新MFTジャーナルデータ登録 共有メモリ書き込み : Global\\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME");

                        byteMessage = new byte[nDataBytes];
                        Array.Copy(byteMessageHeader, 0, byteMessage, 0, byteMessageHeader.Length);
                        Array.Copy(byteReadUsnJournal, 0, byteMessage, 16, nWriteMemoryBytes);

                        clsSharedMemory.WriteSharedMemory("Global\\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME", byteMessage, 0, (UInt32)byteMessage.Length);
                    }
                    else
                    {
                        // Larger payloads go to a new temporary file, and its path is returned so
                        // the reply can name it.
                        sTemporaryPath = System.IO.Path.GetTempFileName();

                        clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新情報取得 テンポラリファイル書き込み : " + sTemporaryPath);

                        // Header and journal data are written at offsets 0 and 16, the same layout
                        // as the shared memory copy.
                        using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.OpenWrite(sTemporaryPath)))
                        {
                            writer.Seek(0, System.IO.SeekOrigin.Begin);
                            writer.Write(byteMessageHeader);

                            writer.Seek(16, System.IO.SeekOrigin.Begin);
                            writer.Write(byteReadUsnJournal, 0, nWriteMemoryBytes);
                        }
                    }
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得応答データ取得完了 : " + nMftUpdateRecordCount.ToString() + "件");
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
                // Buffers are released and the drive handle is closed on every path; an exception
                // here is logged and does not change the return value.
                try
                {
                    // バッファ初期化
                    byteMessage = null;
                    byteReadUsnJournal = null;
                    byteMessageHeader = null;

                    // 取得ファイルリストのクリア
                    if (dicMftRecordList != null)
                    {
                        dicMftRecordList.Clear();
                        dicMftRecordList = null;
                    }

                    if (hFile != IntPtr.Zero)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "ドライブクローズ : 0x" + hFile.ToString("X"));
                        clsMft.CloseHandle(hFile);
                        hFile = IntPtr.Zero;
                    }
                }
                catch (Exception e)
                {
                    StackTrace st = new StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                }
            }
        }

        #endregion

        #region [サービス起動確認応答]

        /// <summary>
        /// サービス起動確認応答
        /// </summary>
        /// <param name="byteIpcRecvBuffer">IPC受信データ</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        private bool RecvHeartBeat(byte[] byteIpcRecvBuffer)
        {
            // Replies to a heartbeat with this assembly's version, so the requester can check both
            // that the service is running and which version it is.
            byte[] byteResponse = null;

            try
            {
                // サービス起動確認応答作成
                long nSeqNo = 0;
                if (clsIpcMessage.GetRecvMessageSeqNo(byteIpcRecvBuffer, ref nSeqNo) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "受信メッセージシーケンス番号取得エラー");
                    return false;
                }

                int nMessageBytes = 0;
                // The same formula as the version check in GetDriveMftData: version 2.1.3 is
                // reported as 2.13.
                double serviceModuleVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major
                                + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor / 10.0
                                + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build / 100.0;

                clsLogger.WriteLog(LogLevel.DEBUG, "IPC通信メッセージ サービス起動チェック送信開始 : メッセージシーケンス番号=" + nSeqNo.ToString() + "  サービスモジュールバージョン=Ver" + serviceModuleVersion.ToString("0.00"));

                clsLogger.WriteLog(LogLevel.INFORMATION, "サービス起動チェック : サービスモジュールバージョン=Ver" + serviceModuleVersion.ToString("0.00"));

                // The reply echoes the request's sequence number and carries the service channel
                // name, and it is sent to the peer channel.
                if (clsIpcMessage.WriteResponseHeartBeatBuf(nSeqNo,
                                                            "DorviRaIpcChannel",
                                                            serviceModuleVersion,
                                                            ref byteResponse,
                                                            ref nMessageBytes) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "サービス起動チェックバッファ作成エラー");
                    return false;
                }

                // サービス起動確認応答送信
                if (ipcSend.SendIpcData("TalsaRiaIpcChannel", byteResponse, nMessageBytes) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "IPC通信メッセージ サービス起動チェック応答送信エラー");
                    return false;
                }

                clsLogger.WriteLog(LogLevel.DEBUG, "IPC通信メッセージ サービス起動チェック送信完了 : メッセージシーケンス番号=" + nSeqNo.ToString());
                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
            finally
            {
                byteResponse = null;
            }
        }

        #endregion
    }
}
