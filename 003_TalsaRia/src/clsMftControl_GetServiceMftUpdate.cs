/*
 * Asks a separate service process, over IPC, for the USN change journal records of one drive that
 * follow a given USN and journal ID, then waits for the matching reply. The outputs are first set
 * to "no change" (the previous position and zero counts). A request tagged with a tick-based
 * sequence number is built and sent, and then the receive side is polled for the reply carrying
 * that number. The reply is parsed straight into the caller's ref outputs. False means the request
 * could not be built or sent, a shutdown or cancel happened, the data header was short or its
 * sequence number mismatched, or an exception occurred; other outcomes return true, so bSuccess
 * and nMftUpdateRecordCount, not the return value, show whether new records arrived.
 */
using Microsoft.VisualBasic;
using System;
using System.Threading;

namespace TalsaRia
{
    public partial class clsMftControl
    {
        //--------------------------------------------------------------------------------
        /// <summary>
        /// MFT更新情報取得処理
        /// </summary>
        /// <param name="byteDriveID">ドライブのインデックス番号</param>
        /// <param name="nBeforeLastUsn">前回取得最終USN</param>
        /// <param name="nBeforeUsnJournalID">前回取得USN変更ジャーナルID</param>
        /// <param name="bSuccess">取得成功フラグ(0:エラー、非0:正常)</param>
        /// <param name="nNowLastUsn">再取得最終USN</param>
        /// <param name="nNowUsnJournalID">再取得USN変更ジャーナルID</param>
        /// <param name="nMftUpdateRecordCount">UsnJournalEntryRecordデータ数</param>
        /// <param name="byteMftReadBuffer">UsnJournalEntryRecordデータ取得バッファ(書込み追加)</param>
        /// <param name="nMftReadBufferBytes">UsnJournalEntryRecordデータ格納バイト数(書込み追加)</param>
        /// <param name="nMftUpdateCount">MFT更新キュー件数(取得状況表示用、複数ドライブ同時更新時のみ有効)</param>
        /// <returns>true:正常、false:异常</returns>
        //--------------------------------------------------------------------------------
        private bool GetServiceMftUpdate(byte byteDriveID,
                                         long nBeforeLastUsn, ulong nBeforeUsnJournalID,
                                         ref bool bSuccess, ref long nNowLastUsn, ref ulong nNowUsnJournalID,
                                         ref int nMftUpdateRecordCount, ref byte[] byteMftReadBuffer, ref int nMftReadBufferBytes,
                                         ref int nMftUpdateCount)
        {
            // IPCメッセージ作成用配列
            byte[] byteSendBuff = null;

            // Every exit from the try block, including early returns, passes through the finally
            // block below.
            try
            {
                // 出力値初期化
                bSuccess = false;
                // The current position starts equal to the previous one, so a return before any
                // valid reply reports the position unchanged.
                nNowLastUsn = nBeforeLastUsn;
                nNowUsnJournalID = nBeforeUsnJournalID;
                nMftUpdateRecordCount = 0;
                nMftReadBufferBytes = 0;
                nMftUpdateCount = 0;

                // ドライブ文字取得
                string strDriveLetter = common.clsDriveID.GetDriveLetter(byteDriveID);

                // メッセージシーケンス番号取得
                long nMessageSeqNo = DateTime.Now.Ticks;
                // Filled by the request builder and later overwritten by the received message
                // length.
                int nSendBuffBytes = 0;

                // MFT更新情報取得電文送信
                // ■電文フォーマット
                // ・リクエスト電文
                // ②MFT更新情報取得依頼
                // 更新情報取得
                // 最終USN
                // USN変更ジャーナルID

                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "MFT更新情報取得送信開始 : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                // The request carries the drive letter with the previous USN and journal ID; if
                // building it fails nothing is sent.
                if (TorriLia.clsIpcMessage.WriteGetMftUpdateBuf(nMessageSeqNo, "TalsaRiaIpcChannel", strDriveLetter, nBeforeLastUsn, nBeforeUsnJournalID, ref byteSendBuff, ref nSendBuffBytes) == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFT更新情報取得バッファ作成エラー : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                    return false;
                }
                // A send failure is only a warning and returns false with all outputs still at
                // their starting values.
                if (Program.terminalServer.SendIpcData("DorviRaIpcChannel", byteSendBuff, nSendBuffBytes) == false)
                {
                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "MFT更新情報取得送信エラー : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                    return false;
                }
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "MFT更新情報取得送信完了 : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());

                // MFT更新情報取得電文受信
                // ■電文フォーマット
                // ・レスポンス電文
                // ②MFT更新情報取得依頼
                // 実行結果
                // 取得成功フラグ(0:エラー、非0:正常)
                // エラーメッセージ(128文字)
                // 参照最終USN
                // 参照USN変更ジャーナルID
                // 参照UsnJournalEntryRecordデータ数
                // 参照UsnJournalEntryRecordデータ格納バイト数
                // 参照UsnJournalEntryRecordデータ
                // MFT更新情報解析数

                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "MFT更新情報取得応答待ち開始 : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                // The wait is at most 600 polls of 100 ms each; when it runs out
                // without a reply, the method still falls through and returns true with the
                // outputs still at their starting values.
                for (int i = 0; i < 600; i++)
                {
                    // The sleep comes before each check, so even an immediate reply is read no
                    // earlier than 100 ms after sending.
                    Thread.Sleep(100);
                    // Shutdown or the cancel flag is checked on every poll and aborts with false.
                    if (Program.mainData.IsTalsaRiaExit() == true || bCancelGetMft == true)
                    {
                        return false;
                    }
                    // If the drive leaves READY while waiting, the wait ends with true and the
                    // starting outputs, so no records are reported.
                    if (Program.mainData.GetDriveStatus(byteDriveID) != DRIVE_STATUS.READY)
                    {
                        common.clsLogger.WriteLog(common.LogLevel.DEBUG, "ドライブステータスが「検索可能」以外のため、MFT更新情報取得中断 : " + strDriveLetter);
                        return true;
                    }
                    // The reply is looked up by this request's sequence number, and the request
                    // buffer and its length are reused to receive it, replacing the request bytes.
                    if (Program.terminalServer.GetIpcRecvMessage(nMessageSeqNo, ref byteSendBuff, ref nSendBuffBytes) == true)
                    {
                        // An empty or inconsistent buffer (length not positive, null, or shorter
                        // than the stated length) is ignored and polling continues.
                        if (nSendBuffBytes <= 0 || byteSendBuff == null || byteSendBuff.Length < nSendBuffBytes)
                        {
                            common.clsLogger.WriteLog(common.LogLevel.DEBUG, "MFT更新情報取得応答 受信メッセージ0バイト(受信待ち継続) : " + strDriveLetter);
                        }
                        else
                        {
                            // レスポンスメッセージを解析する
                            long nResMessageSeqNo = 0;      // レスポンス側のメッセージシーケンス番号
                            string strIndexMessage = "";    // インデックスメッセージ
                            string strErrMessage = "";      // エラーメッセージ
                            // The parser writes into the caller's ref outputs, so after success
                            // they hold the service's values.
                            if (TorriLia.clsIpcMessage.AnaryzeResponseMftUpdateData(byteSendBuff, nSendBuffBytes, ref nResMessageSeqNo, ref strIndexMessage,
                                                                                              ref bSuccess, ref nNowLastUsn, ref nNowUsnJournalID, ref nMftUpdateRecordCount,
                                                                                              ref byteMftReadBuffer, ref nMftReadBufferBytes, ref strErrMessage) == false)
                            {
                                // レスポンス電文の解析に失敗した場合
                                common.clsLogger.WriteLog(common.LogLevel.WARNING, "MFT更新情報取得応答電文解析エラー : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                                nBeforeLastUsn = nNowLastUsn;
                                nBeforeUsnJournalID = nNowUsnJournalID;
                                // After a parse failure the counts are cleared and bSuccess is
                                // false, and the loop keeps polling for another reply.
                                nMftUpdateRecordCount = 0;
                                nMftReadBufferBytes = 0;
                                bSuccess = false;
                            }
                            else
                            {
                                // サービスプロセス側の実行結果がエラーの場合
                                if (bSuccess == false)
                                {
                                    common.clsLogger.WriteLog(common.LogLevel.WARNING, "MFT更新情報取得 エラー応答受信 : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());

                                    // リトライ回数以内の場合は応答待ちを終了する
                                    if (Program.mainData.AddMftUpdateRetryCount(byteDriveID) <= 3)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // MFT更新情報取得に失敗したドライブをエラー状態にする
                                        common.clsLogger.WriteLog(common.LogLevel.WARNING, "MFT更新情報取得応答電文解析 : " + strDriveLetter + "  ドライブステータス:エラー");
                                        Program.mainData.SetErrorMftLoadDrive(byteDriveID);
                                        break;
                                    }
                                }
                                else
                                {
                                    // リトライ数クリア
                                    Program.mainData.ResetMftUpdateRetryCount(byteDriveID);

                                    // 更新情報がない場合
                                    if (nMftUpdateRecordCount <= 0)
                                    {
                                        // Success with zero records ends the wait at once; the
                                        // outputs carry the service's last USN and journal ID with
                                        // no data.
                                        break;
                                    }

                                    // メッセージシーケンス番号が不一致の場合
                                    if (nResMessageSeqNo != nMessageSeqNo)
                                    {
                                        // A reply tagged with another sequence number is
                                        // discarded: the counts are zeroed, and polling continues
                                        // for the right reply until the limit is reached.
                                        common.clsLogger.WriteLog(common.LogLevel.WARNING, "受信メッセージシーケンス番号不一致 : " + strDriveLetter + "  MFT更新情報取得応答メッセージシーケンス番号=" + nMessageSeqNo.ToString() + "  受信メッセージシーケンス番号=" + nResMessageSeqNo.ToString());
                                        nBeforeLastUsn = nNowLastUsn;
                                        nBeforeUsnJournalID = nNowUsnJournalID;
                                        nMftUpdateRecordCount = 0;
                                        nMftReadBufferBytes = 0;
                                        nMftUpdateCount = 0;
                                    }
                                    else
                                    {
                                        // 生データのバイト数がヘッダの16バイト未満の場合
                                        if (nMftReadBufferBytes < 16)
                                        {
                                            // The record data starts with a 16-byte header: an
                                            // 8-byte sequence number at offset 4 (bytes 4 to 11)
                                            // and a 4-byte count at offset 12 (bytes 12 to 15), so
                                            // exactly 16 bytes is the smallest size both reads fit
                                            // in.
                                            common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFT更新情報データバイト数不足 : " + strDriveLetter + "  " + nMftReadBufferBytes.ToString() + "バイト");
                                            return false;
                                        }

                                        // 結果受領メッセージシーケンス番号
                                        long lngRecvSeqNumber = common.clsByteControl.ByteToLong(byteMftReadBuffer, 4);
                                        // MFT更新情報解析数
                                        nMftUpdateCount = common.clsByteControl.ByteToInt(byteMftReadBuffer, 12);

                                        // MFT更新情報取得応答メッセージシーケンス番号とMFT更新情報メッセージシーケンス番号が一致した場合
                                        if (lngRecvSeqNumber == nMessageSeqNo)
                                        {
                                            // Both the reply header and the embedded data header
                                            // match this request, so the records are accepted and
                                            // the wait ends.
                                            break;
                                        }
                                        common.clsLogger.WriteLog(common.LogLevel.ERROR, "MFT更新情報メッセージシーケンス番号不一致 : " + strDriveLetter + "  MFT更新情報取得応答メッセージシーケンス番号=" + nMessageSeqNo.ToString() + "  MFT更新情報メッセージシーケンス番号=" + lngRecvSeqNumber.ToString());
                                        // The reply tag matched but the embedded data belongs to
                                        // another request, so the call fails instead of returning
                                        // those records.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached after a break from the loop or after all 600 polls end without one.
                common.clsLogger.WriteLog(common.LogLevel.DEBUG, "MFT更新情報取得応答待ち完了 : " + strDriveLetter + "  メッセージシーケンス番号=" + nMessageSeqNo.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // A fresh stack trace is taken inside the handler and logged together with the
                // exception, and the method then returns false.
                System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objStackTrace.ToString());
                return false;

            }
            finally
            {
                // Drops the local reference to the send/receive buffer on every exit path.
                byteSendBuff = null;
            }
        }
    }
}
