/*
 * Runs request-and-reply exchanges with a separate service over IPC. Each request is built by
 * TorriLia.clsIpcMessage, names "TalsaRiaIpcChannel" inside the message and is sent on
 * "DorviRaIpcChannel". Its reply is found by polling GetIpcRecvMessage for the request's
 * tick-based sequence number, then checking the number parsed back out of the reply. One exchange
 * starts MFT retrieval for a drive ID and returns the record count, sector size, last USN and
 * journal ID. Another returns NTFS drive information and a SortedDictionary<long, int> of stored
 * MFT records. Record data is requested into a numbered shared memory block, then the completion
 * reply is awaited and the block is read and checked against the same sequence number; every wait
 * sleeps in 100 ms steps and returns false once the application is exiting or bCancelGetMft is
 * set.
 */
#undef DebugConsole

using System;
using System.Diagnostics;


namespace TalsaRia
{
    public partial class clsMftControl
    {
        //-------------------------------------------------------------------
        // クラス関数
        //-------------------------------------------------------------------
        // ドライブデータ取得のサービス送信の関数
        // ※ 戻り値 : 結果OKでtrue、NGでfalse
        // ※ Out引数
        // nDriveMftRecordCount : ドライブMFTレコード件数
        // nMftSectorBytes      : 記録セクタのバイト数
        // nLastUsn             : 最新USN
        // nUsnJournalID        : USNジャーナルID
        // bServiceModuleVersionResult : サービスプログラムバージョンチェック結果 結果OKでtrue、NGでfalse
        private bool SendServiceGetMftData(
              byte nSharedMemoryCount
            , byte byteDriveID
            , ref int nDriveMftRecordCount
            , ref int nMftSectorBytes
            , ref long nLastUsn
            , ref ulong nUsnJournalID
            , ref bool bServiceModuleVersionResult
            , ref long nMessageSeqNo)
        {
            // Holds the built request, and after GetIpcRecvMessage succeeds it is reused for the
            // reply; nSendBufferBytes likewise switches from the request length to the reply
            // length.
            byte[] byteSendBuffer = null;
            int nSendBufferBytes = 0;

            try
            {
                //-------------------------------------------------------------------
                // 初期化処理
                //-------------------------------------------------------------------
                nDriveMftRecordCount = 0;
                nMftSectorBytes = 0;
                nLastUsn = 0;
                nUsnJournalID = 0;
                // Outputs are reset first, so an early return leaves zero counts. The version flag
                // starts true and can only become false through the reply parser, which receives
                // it by ref.
                bServiceModuleVersionResult = true;

                // 共有メモリ件数チェック
                if (nSharedMemoryCount < 2)
                {
                    // Clamps the shared memory count into 2..10 before it goes into the request: 0
                    // or 1 becomes 2, 15 becomes 10, and 5 passes unchanged.
                    nSharedMemoryCount = 2;
                }
                else if (nSharedMemoryCount > 10)
                {
                    nSharedMemoryCount = 10;
                }

                //-------------------------------------------------------------------
                // 通信シーケンス：ドライブデータ取得の送信処理
                //-------------------------------------------------------------------
                nMessageSeqNo = DateTime.Now.Ticks;
                // The sequence number is the current DateTime tick count in 100-nanosecond units.
                // It is taken once before the retry loop, so every resend carries the same number
                // and the reply is matched against it; the caller also receives it through the ref
                // parameter.
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得 : "
                    + common.clsDriveID.GetDriveLetter(byteDriveID)
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                    + "  共有メモリ件数=" + nSharedMemoryCount.ToString() + "件");

                // ドライブデータ取得の送信バッファ作成
                bool bSendResult = false;
                // Makes up to 12 send attempts. Before every attempt after the first it waits 50 ×
                // 100 ms = 5 seconds, so about 11 × 5 = 55 seconds of waiting pass before the
                // twelfth attempt.
                for (int i = 0; i < 12; i++)
                {
                    // サービス送信失敗時は5秒待機して再送（最大12回）
                    if (i > 0)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得サービス送信 再送のため5秒待機 : " + common.clsDriveID.GetDriveLetter(byteDriveID));

                        // 5秒停止
                        for (int j = 0; j < 50; j++)
                        {
                            // Sleeping in 100 ms slices instead of one 5-second call lets an exit
                            // request or bCancelGetMft be noticed within about a tenth of a
                            // second.
                            System.Threading.Thread.Sleep(100);

                            if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                            {
                                return false;
                            }
                        }
                    }

                    // The request is rebuilt on every attempt from the same sequence number, with
                    // 0.04 and the clamped count passed as they stand. A build failure ends the
                    // method at once with no further attempts, whereas a send failure only moves
                    // on to the next attempt.
                    if (TorriLia.clsIpcMessage.WriteGetDriveMftDataBuf(
                                                                         nMessageSeqNo
                                                                       , "TalsaRiaIpcChannel"
                                                                       , 0.04
                                                                       , nSharedMemoryCount
                                                                       , byteDriveID
                                                                       , ref byteSendBuffer
                                                                       , ref nSendBufferBytes
                    ) == false)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.ERROR
                            , "ドライブデータ取得バッファ作成エラー : "
                            + common.clsDriveID.GetDriveLetter(byteDriveID)
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        return false;
                    }

                    // ドライブデータ取得の送信
                    if (Program.terminalServer.SendIpcData(
                                                                      "DorviRaIpcChannel"
                                                                    , byteSendBuffer
                                                                    , nSendBufferBytes
                        ) == false)
                    {
                        // A failed send is logged as a warning and counts as one used attempt, not
                        // as a final failure.
                        common.clsLogger.WriteLog(common.LogLevel.WARNING
                             , "ドライブデータ取得送信エラー : "
                             + common.clsDriveID.GetDriveLetter(byteDriveID)
                             + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        continue;
                    }
                    else
                    {
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得送信完了 : "
                            + common.clsDriveID.GetDriveLetter(byteDriveID)
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        // bSendResult is the only way the code after the loop can tell a delivered
                        // request from one that used up all 12 attempts.
                        bSendResult = true;
                        break;
                    }
                }

                // サービス送信失敗
                if (bSendResult == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR
                        , "ドライブデータ取得送信失敗（再送回数オーバー） : "
                        + common.clsDriveID.GetDriveLetter(byteDriveID)
                        + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                    return false;
                }


                //-------------------------------------------------------------------
                // 通信シーケンス：ドライブデータ取得の応答受信処理
                //-------------------------------------------------------------------
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得応答待ち開始 : "
                    + common.clsDriveID.GetDriveLetter(byteDriveID)
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                // bRecvResult is filled by the reply parser and tells whether the service started
                // retrieval. bGetRecv becomes true only once a matching reply with no error text
                // and both flags true has been accepted.
                bool bRecvResult = false;
                bool bGetRecv = false;
                // Polls for the reply up to 600 times with a 100 ms sleep before each poll, about
                // 60 seconds in all. The exit/cancel check runs after every sleep.
                for (int i = 0; i < 600; i++)
                {
                    System.Threading.Thread.Sleep(100);

                    if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                    {
                        return false;
                    }

                    //-------------------------------------------------------------------
                    // 受信データ取得
                    //-------------------------------------------------------------------
                    if (Program.terminalServer.GetIpcRecvMessage(
                              nMessageSeqNo
                            , ref byteSendBuffer
                            , ref nSendBufferBytes
                            ) == true)
                    {

                        // A reply that is empty, null, or whose array is shorter than its stated
                        // byte count is treated as not yet usable. Polling continues instead of
                        // failing.
                        if (nSendBufferBytes <= 0 || byteSendBuffer == null || byteSendBuffer.Length < nSendBufferBytes)
                        {
                            common.clsLogger.WriteLog(common.LogLevel.DEBUG,
                                "ドライブデータ取得応答 受信メッセージ0バイト(受信待ち継続) : "
                                + common.clsDriveID.GetDriveLetter(byteDriveID)
                                + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                            continue;
                        }

                        long nOutRecvMessageSeqNo = 0;
                        byte nGetResult = 0;
                        string strGetErrMessage = "";
                        // The caller's ref outputs for the version flag and drive figures are
                        // handed straight to the parser, so no copy step follows a good reply.
                        if (TorriLia.clsIpcMessage.AnaryzeResponseDriveMftData(
                                                                byteSendBuffer
                                                                , nSendBufferBytes
                                                                , ref nOutRecvMessageSeqNo
                                                                , ref bServiceModuleVersionResult
                                                                , ref bRecvResult
                                                                , ref nGetResult
                                                                , ref nDriveMftRecordCount
                                                                , ref nMftSectorBytes
                                                                , ref nLastUsn
                                                                , ref nUsnJournalID
                                                                , ref strGetErrMessage
                        ) == false)
                        {
                            // A reply that cannot be parsed is logged and skipped. The same poll
                            // loop keeps waiting for a usable one.
                            common.clsLogger.WriteLog(common.LogLevel.WARNING,
                                "ドライブデータ取得応答電文解析エラー（再受信待ち） : "
                                + common.clsDriveID.GetDriveLetter(byteDriveID)
                                + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                            continue;
                        }
                        else if (nOutRecvMessageSeqNo != nMessageSeqNo)
                        {
                            // A reply carrying another sequence number is not this request's
                            // answer. It is logged and skipped, and polling resumes.
                            common.clsLogger.WriteLog(common.LogLevel.WARNING,
                                 "受信メッセージシーケンス番号不一致（再受信待ち） : "
                                + common.clsDriveID.GetDriveLetter(byteDriveID)
                                + "  ドライブデータ取得メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                                + "  受信メッセージシーケンス番号=" + nOutRecvMessageSeqNo.ToString());
                            continue;
                        }
                        else
                        {

                            // エラー文字列が取れてなかったら、成功なので、成功終了
                            // エラー文字列に値があったら、エラー継続
                            if (string.IsNullOrEmpty(strGetErrMessage))
                            {
                                // サービスプログラムモジュールバージョンチェック失敗
                                if (bServiceModuleVersionResult == false)
                                {
                                    // On a matching reply the checks run in a fixed order:
                                    // non-empty error text first, then a false version result,
                                    // then a false start result. Each ends the method with false
                                    // instead of resuming the poll.
                                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "サービスモジュールバージョンチェック結果エラー受信 : "
                                                                                     + common.clsDriveID.GetDriveLetter(byteDriveID)
                                                                                     + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                                    return false;
                                }

                                // ドライブデータ取得開始失敗
                                if (bRecvResult == false)
                                {
                                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "ドライブデータ取得開始エラー受信 : "
                                                                                     + common.clsDriveID.GetDriveLetter(byteDriveID)
                                                                                     + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                                    return false;
                                }

                                    // Reaching here means a matching reply with no error text, a
                                    // passing version check and a started retrieval. Both branches
                                    // of the drive-letter test leave the loop in the same way.
                                    bGetRecv = true;
                                    // その他のOK
                                    if (String.IsNullOrEmpty(common.clsDriveID.GetDriveLetter(byteDriveID)))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                            }
                            else
                            {
                                // ドライブデータ取得の応答エラー
                                common.clsLogger.WriteLog(common.LogLevel.ERROR, "ドライブデータ取得 : サービスエラー応答受信  "
                                                                                 + common.clsDriveID.GetDriveLetter(byteDriveID)
                                                                                 + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                                                                                 + "  エラーメッセージ=" + strGetErrMessage);
                                // Because the error text is checked before the flags, any
                                // non-empty service error ends the method with false even when
                                // both flags are true.
                                return false;
                            }
                        }
                    }
                }
                // This point is reached either on a matching reply or when all 600 polls are used
                // up. A timeout returns false here.
                if (bGetRecv == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "ドライブデータ取得応答 受信タイムアウトエラー : "
                        + common.clsDriveID.GetDriveLetter(byteDriveID)
                        + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                    return false;
                }
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得応答待ち完了 : "
                    + common.clsDriveID.GetDriveLetter(byteDriveID)
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                // True means the request was delivered and a matching reply reported success. The
                // ref outputs then hold the record count, sector size, last USN and journal ID
                // handed to the parser.
                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Under .NET Framework the runtime re-raises a ThreadAbortException at the end of
                // this handler unless the abort is reset. The thread still unwinds after the
                // warning is logged, so the false result may never reach a caller.
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its target site, full text and the current
                // stack. The caller sees only false.
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : "
                    + ex.TargetSite.ToString() + " : " + ex.ToString()
                    + Environment.NewLine + st.ToString());

                return false;
            }
            finally
            {
                byteSendBuffer = null;
                nSendBufferBytes = 0;
            }
        }

        // サービス側で取得した、選択NTFSドライブ上の情報を取得する
        // ※ 戻り値 : 結果OKでtrue、NGでfalse
        // ※ Out引数
        // dicMftRecordStoreList  : サービス側でMFTレコード格納済のリスト
        private bool GetServiceNtfsInfo(
              string sDriveLetter
            , ref int nDriveMftRecordCount
            , ref int nMftSectorBytes
            , ref long nLastUsn
            , ref ulong nUsnJournalID
            , ref System.Collections.Generic.SortedDictionary<long,
                int> dicMftRecordStoreList)
        {
            byte[] byteSendBuffer = null;
            int nSendBufferBytes = 0;

            try
            {
                //-------------------------------------------------------------------
                // 初期化処理
                //-------------------------------------------------------------------
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "NTFSドライブ情報取得 : " + sDriveLetter);
                // dicMftRecordStoreList starts null because a non-null dictionary at the end is
                // the sole success signal of this method.
                nDriveMftRecordCount = 0;
                nMftSectorBytes = 0;
                nLastUsn = 0;
                nUsnJournalID = 0;
                dicMftRecordStoreList = null;


                //-------------------------------------------------------------------
                // MFT情報返答待ちループ
                //-------------------------------------------------------------------
                long nMessageSeqNo = 0;
                // Runs up to 12 rounds of send-then-wait. Unlike the drive data request, a reply
                // timeout here also leads to a new round. Each round takes a fresh tick-based
                // sequence number, so a late reply to an earlier round fails the sequence
                // comparison.
                for (int nRetry = 0; nRetry < 12; nRetry++)
                {
                    // サービス送信失敗時は5秒待機して再送（最大12回）

                    // 管理者が停止要求中断、終了要求中断
                    if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                    {
                        // Exit and cancel are checked at the top of every round as well as inside
                        // each wait.
                        return false;
                    }

                    if (nRetry > 0)
                    {
                        // From the second round on, it waits 5 seconds in 100 ms steps before
                        // building and sending again.
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "再送 5秒待機 : " + sDriveLetter);

                        // 5秒停止
                        for (int nLoop = 0; nLoop < 50; nLoop++)
                        {
                            System.Threading.Thread.Sleep(100);

                            if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                            {
                                return false;
                            }
                        }
                    }

                    // NTFSドライブ情報取得のメッセージシーケンス番号を採番
                    nMessageSeqNo = DateTime.Now.Ticks;
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "NTFSドライブ情報取得送信開始 : "
                        + sDriveLetter
                        + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());

                    // ドライブ情報取得の送信バッファ作成
                    if (TorriLia.clsIpcMessage.WriteGetNtfsDriveInfoBuf(
                                                                         nMessageSeqNo
                                                                       , "TalsaRiaIpcChannel"
                                                                       , sDriveLetter
                                                                       , ref byteSendBuffer
                                                                       , ref nSendBufferBytes
                    ) == false)
                    {
                        // A failure to build the request buffer ends the method at once instead of
                        // using another round.
                        common.clsLogger.WriteLog(common.LogLevel.ERROR
                            , "NTFSドライブ情報取得バッファ作成エラー : "
                            + sDriveLetter
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        return false;
                    }

                    // ドライブ情報取得の送信
                    if (Program.terminalServer.SendIpcData(
                                                                      "DorviRaIpcChannel"
                                                                    , byteSendBuffer
                                                                    , nSendBufferBytes
                        ) == false)
                    {

                        // A failed send skips the receive wait entirely and goes straight to the
                        // next round, with its 5-second pause.
                        common.clsLogger.WriteLog(common.LogLevel.WARNING
                             , "NTFSドライブ情報取得送信エラー : "
                             + sDriveLetter
                             + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        continue;
                    }
                    else
                    {
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "NTFSドライブ情報取得送信完了 : "
                            + sDriveLetter
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());

                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "NTFSドライブ情報取得応答待ち開始 : "
                            + sDriveLetter
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());


                        // NTFSドライブ情報取得の応答受信
                        for (int i = 0; i < 600; i++)
                        {
                            // Each round can wait up to 600 × 100 ms ≈ 60 seconds for its reply.
                            // Twelve rounds that all send but get no match take about 12 × 60 + 11
                            // × 5 = 775 seconds before false is returned.
                            System.Threading.Thread.Sleep(100);

                            if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                            {
                                return false;
                            }


                            //-------------------------------------------------------------------
                            // 受信データ取得
                            //-------------------------------------------------------------------
                            if (Program.terminalServer.GetIpcRecvMessage(
                                      nMessageSeqNo
                                    , ref byteSendBuffer
                                    , ref nSendBufferBytes
                                    ) == true)
                            {
                                // An empty or short reply sets the dictionary back to null before
                                // polling on, so nothing left over can count as success.
                                if (nSendBufferBytes <= 0 || byteSendBuffer == null || byteSendBuffer.Length < nSendBufferBytes)
                                {
                                    common.clsLogger.WriteLog(common.LogLevel.DEBUG,
                                        "NTFSドライブ情報取得応答 受信メッセージ0バイト(受信待ち継続) : " + sDriveLetter);

                                    dicMftRecordStoreList = null;
                                    continue;
                                }

                                long nOutRecvMessageSeqNo = 0;
                                string strNtfsBootSectorErrMessage = "";
                                // Whether the round succeeded is judged from the parse result, the
                                // sequence match and the dictionary. The drive figures are written
                                // through the caller's own ref parameters.
                                if (TorriLia.clsIpcMessage.AnaryzeResponseNtfsDriveInfoBuf(
                                                                        byteSendBuffer
                                                                      , nSendBufferBytes
                                                                      , ref nOutRecvMessageSeqNo
                                                                      , ref strNtfsBootSectorErrMessage
                                                                      , ref nDriveMftRecordCount
                                                                      , ref nMftSectorBytes
                                                                      , ref nLastUsn
                                                                      , ref nUsnJournalID
                                                                      , ref dicMftRecordStoreList
                                ) == false)
                                {
                                    // A parse failure nulls the dictionary and the poll loop
                                    // continues. Any dictionary the parser may have produced for a
                                    // bad message is discarded.
                                    common.clsLogger.WriteLog(common.LogLevel.WARNING,
                                        "NTFSドライブ情報取得応答電文解析エラー : "
                                        + sDriveLetter
                                        + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                                    dicMftRecordStoreList = null;
                                }
                                else
                                {
                                    if (nOutRecvMessageSeqNo != nMessageSeqNo)
                                    {
                                        // A mismatched sequence number also nulls the dictionary
                                        // and keeps polling, so a reply to an earlier round cannot
                                        // be taken as this round's answer.
                                        common.clsLogger.WriteLog(common.LogLevel.WARNING,
                                            "受信メッセージシーケンス番号不一致 : "
                                            + sDriveLetter
                                            + "  NTFSドライブ情報取得メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                                            + "  受信メッセージシーケンス番号=" + nOutRecvMessageSeqNo.ToString());
                                        dicMftRecordStoreList = null;
                                    }
                                    else
                                    {
                                        // Breaking here keeps the parsed dictionary. Every other
                                        // path through the loop body either sets it to null or
                                        // leaves it null, so after the loop a non-null dictionary
                                        // means a matched reply.
                                        break;
                                    }
                                }
                            }
                        }
                        // This completion line is logged both after a match and after all 600
                        // polls pass with no match.
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG,
                            "NTFSドライブ情報取得応答待ち完了 : "
                            + sDriveLetter
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());

                        // A non-null dictionary ends the rounds. Otherwise the next round waits,
                        // takes a new number and resends.
                        if (dicMftRecordStoreList != null) break;
                    }
                }

                // The method returns false when every retry failed, leaving dicMftRecordStoreList
                // null.
                return dicMftRecordStoreList != null;
            }
            catch (System.Threading.ThreadAbortException)
            {
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : "
                    + ex.TargetSite.ToString() + " : " + ex.ToString()
                    + Environment.NewLine + st.ToString());

                return false;
            }
            finally
            {
                byteSendBuffer = null;
                nSendBufferBytes = 0;
            }
        }


        // ドライブデータ取得のMFTレコード情報を要求する
        // ※ 戻り値 : 結果OKでtrue、NGでfalse
        private bool RequestServiceMftRecord(
              string sDriveLetter
            , long nMessageSeqNo
            , long nMftRecordStorePos
            , int nMftRecordStoreCount
            , byte nGetMftSharedMemoryNo)
        {
            byte[] byteSendBuffer = null;
            try
            {
                //-------------------------------------------------------------------
                // 通信シーケンス：ドライブデータ取得の送信処理
                //-------------------------------------------------------------------
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得要求開始 : " + sDriveLetter);

                // Makes up to 3 attempts. bSendResult is reset at the start of each, so the value
                // returned reflects only the latest attempt.
                bool bSendResult = true;
                for (int nRetry = 0; nRetry < 3; nRetry++)
                {
                    // The caller's sequence number, start position, count and shared memory number
                    // go into the request unchanged. RecvServiceMftRecord checks the reply and the
                    // shared memory header against the nMessageSeqNo it is given, so it needs the
                    // value used here and the same block number.
                    int nSendBufferBytes = 0;
                    bSendResult = true;

                    // ドライブデータ取得の送信バッファ作成
                    if (TorriLia.clsIpcMessage.WriteGetMftRecordBuf(
                                                                          nMessageSeqNo
                                                                        , "TalsaRiaIpcChannel"
                                                                        , sDriveLetter
                                                                        , nMftRecordStorePos
                                                                        , nMftRecordStoreCount
                                                                        , nGetMftSharedMemoryNo
                                                                        , ref byteSendBuffer
                                                                        , ref nSendBufferBytes
                    ) == false)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.ERROR
                            , "ドライブデータ取得バッファ作成エラー : "
                            + sDriveLetter
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        // Unlike the other requests in this class, a failure to build the buffer
                        // is retried here just like a failed send.
                        bSendResult = false;
                    }
                    // ドライブデータ取得の送信
                    else if (Program.terminalServer.SendIpcData(
                                                                     "DorviRaIpcChannel"
                                                                   , byteSendBuffer
                                                                   , nSendBufferBytes
                        ) == false)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.WARNING
                            , "ドライブデータ取得送信エラー : "
                            + sDriveLetter
                            + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                        bSendResult = false;
                    }

                    // 送信成功なら終了
                    if (bSendResult == true)
                    {
                        break;
                    }

                    // 送信失敗なら、1秒待って再送検討
                    System.Threading.Thread.Sleep(1000);

                    // After each failure it sleeps 1 second and then checks exit/cancel, including
                    // after the third failure. Three failed attempts therefore take about 3
                    // seconds before false is returned.
                    if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "ドライブデータ取得処理中断");
                        return false;
                    }
                }

                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得要求完了 : "
                    + sDriveLetter
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                // This point is also reached after three failed attempts, in which case false is
                // returned.
                return bSendResult;
            }
            catch (System.Threading.ThreadAbortException)
            {
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : "
                    + ex.TargetSite.ToString() + " : " + ex.ToString()
                    + Environment.NewLine + st.ToString());

                return false;
            }
            finally
            {
                byteSendBuffer = null;
            }
        }


        // MFT情報の受信を行う
        // ※ 戻り値 : 結果OKでtrue、NGでfalse
        // ※ Out引数
        // nMftRecordBufferBytes：byteMftReadBufferのバイト数
        // nMftRecordCount      ：MFTレコード件数
        private bool RecvServiceMftRecord(
                string sDriveLetter
            ,   long nMessageSeqNo
            ,   byte nGetMftSharedMemoryNo
            , ref byte[] byteMftReadBuffer
            , ref int nMftRecordBufferBytes
            , ref int nMftRecordCount)
        {
            byte[] byteRecvBuffer = null;
            string strMemoryName = "";

            try
            {
                // Both counts are zeroed first, so every early return reports no bytes and no
                // records.
                nMftRecordBufferBytes = 0;
                nMftRecordCount = 0;
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得応答受信開始 : "
                    + sDriveLetter
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());


                //-------------------------------------------------------------------
                // 通信シーケンス：ドライブデータ取得の受信処理
                //-------------------------------------------------------------------
                int nLastMessageSeqNo = 0;
                // nLastMessageSeqNo is filled by the reply parser. It is later logged as the
                // received byte count and passed, cast to uint, as the number of bytes to read
                // from shared memory.
                bool bGetRecv = false;
                // Unlike the other waits, this loop checks exit/cancel and polls before sleeping.
                // The first poll happens immediately, and the 100 ms sleep comes at the end of
                // each pass that did not find a match.
                for (int i = 0; i < 600; i++)
                {
                    // 600回 x 0.1秒待機 = サービス側の完了待ち最大時間（60秒）

                    if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                    {
                        return false;
                    }

                    int nGetMessageBytes = 0;
                    if (Program.terminalServer.GetIpcRecvMessage(
                                  nMessageSeqNo
                                , ref byteRecvBuffer
                                , ref nGetMessageBytes
                                ) == false)
                    {
                    }
                    else
                    {
                        // Empty or short messages, parse failures and sequence mismatches are only
                        // logged. The loop keeps polling until a match or 600 passes.
                        if (nGetMessageBytes <= 0 || byteRecvBuffer == null || byteRecvBuffer.Length < nGetMessageBytes)
                        {
                            common.clsLogger.WriteLog(common.LogLevel.DEBUG,
                                "ドライブデータ取得応答 受信メッセージ0バイト(受信待ち継続) : " + sDriveLetter);
                        }
                        else
                        {
                            long nOutRecvMessageSeqNo = 0;
                            string strNtfsBootSectorErrMessage = "";
                            if (TorriLia.clsIpcMessage.AnaryzeResponseMftRecordData(
                                          byteRecvBuffer
                                        , nGetMessageBytes
                                        , ref nOutRecvMessageSeqNo
                                        , ref nLastMessageSeqNo
                                        , ref strNtfsBootSectorErrMessage
                            ) == false)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.WARNING,
                                      "ドライブデータ取得応答電文解析エラー : "
                                    + sDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                                    + "  エラーメッセージ=" + strNtfsBootSectorErrMessage);
                            }
                            else if (nOutRecvMessageSeqNo != nMessageSeqNo)
                            {
                                common.clsLogger.WriteLog(common.LogLevel.WARNING,
                                    "受信メッセージシーケンス番号不一致 : "
                                    + sDriveLetter
                                    + "  ドライブデータ取得メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                                    + "  受信メッセージシーケンス番号=" + nOutRecvMessageSeqNo.ToString());
                            }
                            else
                            {
                                // The parsed reply supplies only the sequence number, the byte
                                // count and any error text. The records themselves are read from
                                // shared memory after the loop.
                                bGetRecv = true;
                                break;
                            }
                        }
                    }

                    // This wait message is logged on every pass that did not break, including
                    // passes where no message had arrived at all.
                    common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブデータ取得応答受信待ち : "
                        + sDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());

                    System.Threading.Thread.Sleep(100);
                }
                // 正常受信できない場合
                if (bGetRecv == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR,
                                "ドライブデータ取得応答 受信タイムアウトエラー : "
                        + sDriveLetter);
                    return false;
                }

                common.clsLogger.WriteLog(common.LogLevel.DEBUG,
                    "ドライブデータ取得応答待ち完了 : " + sDriveLetter
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                    + "  受信データバイト数=" + nLastMessageSeqNo.ToString() + "バイト");

                //-------------------------------------------------------------------
                // 共有メモリへの格納結果読み込み
                // 1) 0バイト目  : バイト長
                // 2) 4バイト目  : メッセージシーケンス番号（不一致ならエラー）
                // 3) 16バイト目 : MFTレコード件数
                //-------------------------------------------------------------------
                strMemoryName = TorriLia.clsSharedMemoryConst.GetMftRecordSharedMemoryName(nGetMftSharedMemoryNo);
                // The block name comes from the same shared memory number that was sent in
                // RecvServiceMftRecord's matching request. An empty name for that number ends the
                // method with false.
                if (string.IsNullOrEmpty(strMemoryName ))
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING,
                          "共有メモリ番号エラー : " + nGetMftSharedMemoryNo.ToString());
                            return false;
                }

                // Reads nLastMessageSeqNo bytes from the named block into the caller's buffer. The
                // header checks below all run on that buffer.
                if (common.clsSharedMemory.ReadSharedMemory(
                                  strMemoryName
                                , (uint)nLastMessageSeqNo
                                , ref byteMftReadBuffer
                    ) == false)
                {
                   common.clsLogger.WriteLog(common.LogLevel.WARNING,
                          "共有メモリ読み込みエラー : " + strMemoryName);
                    return false;
                }

                // 共有メモリ格納メッセージシーケンス番号
                long nUseMessageSeqNo = common.clsByteControl.ByteToLong(
                                                          byteMftReadBuffer
                                                        , 4L
                                                        );
                // The value read at offset 4 must equal this request's sequence number, or the
                // data is rejected. On rejection false is returned with both counts still zero
                // from the start of the method.
                if (nUseMessageSeqNo != nMessageSeqNo)
                {
                    // 不正や再利用によるその他処理結果メッセージを受信した想定
                    common.clsLogger.WriteLog(common.LogLevel.WARNING,
                              "共有メモリ格納メッセージシーケンス番号不一致 : "
                            + sDriveLetter
                            + "  ドライブデータ取得メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                            + "  共有メモリ格納メッセージシーケンス番号=" + nUseMessageSeqNo.ToString());
                    return false;
                }

                // バイト数
                nMftRecordBufferBytes = common.clsByteControl.ByteToInt(
                              byteMftReadBuffer
                            , 0L
                            );

                // レコード件数
                nMftRecordCount = common.clsByteControl.ByteToInt(
                              byteMftReadBuffer
                            , 16L
                            );
                // The byte and record counts are taken only after the sequence check passes. The
                // logged byte count uses thousands separators, so 1048576 shows as 1,048,576.
                common.clsLogger.WriteLog(common.LogLevel.INFORMATION, "ドライブデータ取得応答受信 : "
                    + sDriveLetter
                    + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString()
                    + "  データバイト数=" + string.Format("{0:#,0}" , nMftRecordBufferBytes) + "バイト"
                );

                // True means a matching completion reply arrived, the block was read, and its
                // stored sequence number matched the request.
                return true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                common.clsLogger.WriteLog(common.LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : "
                    + ex.TargetSite.ToString() + " : " + ex.ToString()
                    + Environment.NewLine + st.ToString());

                return false;
            }
            finally
            {
                byteRecvBuffer = null;
            }
        }
    }
}
