/*
 * Builds and parses the byte buffers that a client and a server exchange over IPC. The requests
 * ask for the server version, a heartbeat, per-drive MFT data, MFT updates, MFT record ranges and
 * NTFS drive information; there are matching replies, plus an error reply and a cancel message.
 * Each Write… method calls WriteIpcCommonHeaderBuf, which sizes or reuses the caller's ref buffer
 * and fills a header (type at byte 0, a length at 1, a sequence number at 5, the sender channel
 * from 13), then places its own fields from IPC_COMMON_HEADER_BUF_BYTES onward. The Anaryze…
 * methods and GetNtfsDriveInfo_DriveLetter read the same offsets back, mostly through
 * GetRecvMessageSeqNo, GetRecvMessageBytes and GetIpcMessageType, so a layout change on one side
 * must be mirrored in its partner. Integers go through clsByteControl, strings are UTF-16 via
 * Encoding.Unicode, and every method catches its own exceptions and reports failure as false, an
 * empty string or UNKNOWN after logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.IO;
using common;

namespace TorriLia
{
    /// <summary>
    /// クラス定義 : IPCメッセージクラス
    /// </summary>
    public class clsIpcMessage : clsIpcConst
    {
        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバへの送信（キャンセル）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteCancelBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                          ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Produces a cancel message that has no data fields. The data size passed to the
            // header writer is IPC_COMMON_HEADER_BUF_BYTES, so the buffer grows to twice the
            // header size unless the caller's buffer is already that large, and that value goes
            // into the length field at offset 1. Afterwards nIpcBuffer is cut back to the header
            // size alone, which is the count the caller is meant to send.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.SERVICE_CANCEL,
                    IPC_COMMON_HEADER_BUF_BYTES,    //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // nIpcBuffer is still 0 here, because it was cleared above and the header
                    // writer sets its count only when it succeeds.
                    return false;
                }

                //--- IPCバッファ使用バイト数の更新
                nIpcBuffer = IPC_COMMON_HEADER_BUF_BYTES;

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバへの送信（サーババージョン取得）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteGetServerVersionBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                    ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds a version request that carries nothing beyond the header. Unlike
            // WriteCancelBuf, this method neither clears nor trims nIpcBuffer. On success the
            // count is therefore the header writer's value: IPC_COMMON_HEADER_BUF_BYTES plus the
            // same amount again, declared as data bytes.
            try
            {
                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.GET_SERVER_VERSION,
                    IPC_COMMON_HEADER_BUF_BYTES,    //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "サーババージョン取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // nIpcBuffer was not reset before the call, so on this path it still holds
                    // whatever value the caller passed in.
                    return false;
                }

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// IPCメッセージ応答バッファの作成とクライアントへの送信（サーババージョン応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="nServerVersion">サーババージョン</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteResponseServerVersionBuf(long nMessageSeqNo, string sSenderIpcChannel, double nServerVersion,
                                                         ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the server version reply. The version is formatted with "000.00" and sent as
            // UTF-16 text directly after the header. The length field at offset 1 holds the text's
            // byte count rather than a total size, and AnaryzeResponseServerVersion reads exactly
            // that field back. The type stamped is RESPONSE_MFT_RECORD, which the heartbeat and
            // MFT record replies also use, so the reply can only be matched to the request it
            // answers.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //--- サーババージョンのbyte変換
                byte[] byteServerVersion;
                // The format pads to three integer digits and two decimals: 1.5 becomes "001.50",
                // six characters, which UTF-16 turns into 12 bytes. No format provider is given,
                // so the decimal separator follows the current culture, and a value of 1000 or
                // more produces longer text.
                byteServerVersion = Encoding.Unicode.GetBytes(nServerVersion.ToString("000.00"));

                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.RESPONSE_MFT_RECORD,
                    byteServerVersion.Length,       //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "サーババージョン応答バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // nIpcBuffer was zeroed above and the header writer sets it only on success,
                    // so a failure here leaves it 0 and nothing has been copied after the header.
                    return false;
                }

                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //--- サーババージョン
                Array.Copy(byteServerVersion, 0,
                    byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, byteServerVersion.Length);


                //--- 変数の解放
                byteServerVersion = null;


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// クライアント側のサーババージョン応答受信バッファ解析
        /// </summary>
        /// <param name="byteIpcBuffer">IPCメッセージバッファ</param>
        /// <param name="nIpcBuffer">受信IPCメッセージバイト数</param>
        /// <param name="nMessageSeqNo">送信時メッセージシーケンス番号</param>
        /// <param name="sServerVersion">サーババージョン</param>
        /// <param name="sErrorMessage">エラーメッセージ</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool AnaryzeResponseServerVersion(byte[] byteIpcBuffer, int nIpcBuffer,
                            ref long nMessageSeqNo, ref string sServerVersion, ref string sErrorMessage)
        {
            // Parses the reply to a version request on the client side. After the length and
            // sequence checks, the type byte decides the path. RESPONSE_MFT_RECORD, the type
            // WriteResponseServerVersionBuf stamps, leads on to reading the version text.
            // ERROR_RESPONSE is decoded through AnaryzeErrorResponse and yields false with
            // sErrorMessage filled. Any other type yields false.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                // Outputs are cleared first, so every early false leaves an empty version and
                // message rather than values from a previous call.
                sServerVersion = "";
                sErrorMessage = "";

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < IPC_COMMON_HEADER_BUF_BYTES)
                {
                    // Only a null buffer or one shorter than the header is rejected here. The
                    // version text behind the header is bounds-checked only by GetString, and the
                    // catch turns its exception into false.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "サーババージョン応答 IPCメッセージバッファバイト数不足");
                    return false;
                }

                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    // The length was already checked above, so this branch is reached only when
                    // GetRecvMessageSeqNo fails inside its own try and returns false.
                    clsLogger.WriteLog(LogLevel.ERROR, "サーババージョン応答 メッセージシーケンス番号読み込みエラー");
                    return false;
                }

                //--- IPC受信メッセージ種類判定
                MESSAGE_TYPE recvMessageType = GetIpcMessageType(byteIpcBuffer);
                // GetIpcMessageType turns any byte it does not list into UNKNOWN, which then falls
                // to the mismatch branch below.
                if (recvMessageType == MESSAGE_TYPE.RESPONSE_MFT_RECORD)
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "サーババージョン応答受信 : " + "メッセージシーケンス番号=" + nMessageSeqNo);
                }
                else if (recvMessageType == MESSAGE_TYPE.ERROR_RESPONSE)
                {
                    //--- エラー応答解析
                    long nErrorSeqNo = 0;
                    // The error reply's own sequence number replaces the one read above only when
                    // decoding succeeds. Either way the method returns false, so callers have to
                    // look at sErrorMessage to tell a server-reported error from a reply that
                    // could not be decoded.
                    if (!AnaryzeErrorResponse(byteIpcBuffer, nIpcBuffer, ref nErrorSeqNo, ref sErrorMessage))
                    {
                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.ERROR, "エラー応答解析エラー");
                    }
                    else
                    {
                        //--- シーケンス番号補正
                        nMessageSeqNo = nErrorSeqNo;

                        //--- ログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "サーババージョン取得 エラー応答受信 : " +
                                                    "メッセージシーケンス番号=" + nMessageSeqNo +
                                                    "  エラーメッセージ=" + sErrorMessage);
                    }

                    //--- エラー終了
                    return false;
                }
                else
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "サーババージョン応答受信 : " + 
                                                    "IPCメッセージ種類不整合=" + recvMessageType +
                                                    "  メッセージシーケンス番号=" + nMessageSeqNo);

                    //--- エラー終了
                    return false;
                }


                //*************************
                //***   メッセージ解析
                //*************************
                //--- サーババージョン
                int nServerVersionBytes = clsByteControl.ByteToInt(byteIpcBuffer, 1);
                // The byte count comes from the length field at offset 1, which the writer filled
                // with the text length, not from nIpcBuffer. For a version of 1.5 that field holds
                // 12, so the six characters "001.50" are decoded from IPC_COMMON_HEADER_BUF_BYTES
                // onward. The text is returned unparsed.
                sServerVersion = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, nServerVersionBytes);

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバへの送信（サービス起動チェック）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteCheckHeartBeatBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                  ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the heartbeat request, shaped exactly like the version request. It has only
            // the header, declares data bytes equal to IPC_COMMON_HEADER_BUF_BYTES, and leaves
            // nIpcBuffer as the header writer sets it on success.
            try
            {
                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.CHECK_HEART_BEAT, 
                    IPC_COMMON_HEADER_BUF_BYTES,    //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "サービス起動チェックバッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // nIpcBuffer is not reset in this method, so on this path it keeps the
                    // caller's prior value.
                    return false;
                }

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ応答バッファの作成とクライアントへの送信（サービス起動チェック応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="nServiceModuleVersion">サーバ利用可能サービスモジュールバージョン</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteResponseHeartBeatBuf(long nMessageSeqNo, string sSenderIpcChannel, double nServiceModuleVersion,
                                                    ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the heartbeat reply with the same layout as the version reply. It carries a
            // "000.00" formatted number as UTF-16 after the header, puts that text's byte count in
            // the length field, and stamps RESPONSE_MFT_RECORD as the type byte, which is what
            // AnaryzeResponseHeartBeat accepts.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //--- 利用可能サービスモジュールのbyte変換
                byte[] byteServiceModuleVersion;
                // For 2 the text is "002.00", 12 bytes. The header writer grows the buffer to the
                // header plus those bytes when the caller's buffer is smaller.
                byteServiceModuleVersion = Encoding.Unicode.GetBytes(nServiceModuleVersion.ToString("000.00"));

                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.RESPONSE_MFT_RECORD,
                    byteServiceModuleVersion.Length,        //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "サービス起動チェック応答バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // The header writer may already have resized or partly written the caller's
                    // buffer before failing, so its contents carry no meaning after false.
                    return false;
                }

                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //--- 利用可能サービスモジュールバージョン
                Array.Copy(byteServiceModuleVersion, 0,
                    byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, byteServiceModuleVersion.Length);


                //--- 変数の解放
                byteServiceModuleVersion = null;

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// クライアント側のサービス起動チェック応答受信バッファ解析
        /// </summary>
        /// <param name="byteIpcBuffer">IPCメッセージバッファ</param>
        /// <param name="nIpcBuffer">受信IPCメッセージバイト数</param>
        /// <param name="nMessageSeqNo">送信時メッセージシーケンス番号</param>
        /// <param name="sServiceModuleVersion">サーバ利用可能サービスモジュールバージョン</param>
        /// <param name="sErrorMessage">エラーメッセージ</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool AnaryzeResponseHeartBeat(byte[] byteIpcBuffer, int nIpcBuffer, 
                            ref long nMessageSeqNo, ref string sServiceModuleVersion, ref string sErrorMessage)
        {
            // Mirrors AnaryzeResponseServerVersion step for step: the same length, sequence and
            // type checks, the same error-reply handling, and the version text decoded with the
            // byte count taken from offset 1.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                // Clearing the text output means a false result never leaves a version from an
                // earlier call behind.
                sServiceModuleVersion = "";
                sErrorMessage = "";

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < IPC_COMMON_HEADER_BUF_BYTES)
                {
                    // Logged at information level, yet the reply is rejected exactly as in the
                    // other failure branches.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "サービス起動チェック応答 IPCメッセージバッファバイト数不足");
                    return false;
                }

                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "サービス起動チェック応答 メッセージシーケンス番号読み込みエラー");
                    return false;
                }

                //--- IPC受信メッセージ種類判定
                MESSAGE_TYPE recvMessageType = GetIpcMessageType(byteIpcBuffer);
                // Accepting RESPONSE_MFT_RECORD matches the type WriteResponseHeartBeatBuf writes.
                // RESPONSE_HEART_BEAT, although GetIpcMessageType recognises it, lands in the
                // mismatch branch and yields false.
                if (recvMessageType == MESSAGE_TYPE.RESPONSE_MFT_RECORD)
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "サービス起動チェック応答受信 : " + "メッセージシーケンス番号=" + nMessageSeqNo);
                }
                else if (recvMessageType == MESSAGE_TYPE.ERROR_RESPONSE)
                {
                    //--- エラー応答解析
                    long nErrorSeqNo = 0;
                    // As in the version parser, the sequence number is replaced from the error
                    // reply only when that reply decodes, and false is returned either way.
                    if (!AnaryzeErrorResponse(byteIpcBuffer, nIpcBuffer, ref nErrorSeqNo, ref sErrorMessage))
                    {
                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.ERROR, "エラー応答解析エラー");
                    }
                    else
                    {
                        //--- シーケンス番号補正
                        nMessageSeqNo = nErrorSeqNo;

                        //--- ログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "サービス起動チェック エラー応答受信 : " +
                                                    "メッセージシーケンス番号=" + nMessageSeqNo +
                                                    "  エラーメッセージ=" + sErrorMessage);
                    }

                    //--- エラー終了
                    return false;
                }
                else
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "サービス起動チェック応答受信 : " +
                                                    "IPCメッセージ種類不整合=" + recvMessageType +
                                                    "  メッセージシーケンス番号=" + nMessageSeqNo);

                    //--- エラー終了
                    return false;
                }


                //*************************
                //***   メッセージ解析
                //*************************
                //--- 利用可能サービスモジュールバージョン
                int nServiceModuleVersionBytes = clsByteControl.ByteToInt(byteIpcBuffer, 1);
                // Decodes the number of bytes given at offset 1, starting right after the header.
                // A length field larger than the rest of the array makes GetString throw, and the
                // catch returns false.
                sServiceModuleVersion = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, nServiceModuleVersionBytes);

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }






        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバへの送信（ドライブ別MFTデータ取得）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="nServiceModuleVersion">サービスモジュールのバージョン</param>
        /// <param name="nSharedMemoryCount">ドライブ別MFTデータ格納用共有メモリの数</param>
        /// <param name="byteDriveID">取得対象ドライブID</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteGetDriveMftDataBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                   double nServiceModuleVersion,
                                                   byte nSharedMemoryCount, byte byteDriveID,
                                                   ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the per-drive MFT data request. It declares 270 data bytes, so the buffer is
            // at least IPC_COMMON_HEADER_BUF_BYTES + 270 long. It writes the module version text
            // after the header and two single bytes at the absolute positions 268 and 269, then
            // sets nIpcBuffer to 270. AnaryzeGetDriveMftData reads exactly those positions, so the
            // literals on both sides must move together.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;


                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.GET_DRIVE_MFT_DATA,
                    270,    //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // Failure here leaves nIpcBuffer at 0, and no data field has been written.
                    return false;
                }



                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //***************************
                //--- サーバ利用可能サービスモジュールバージョン
                //***************************
                byte[] byteServiceModuleVersion;
                // Any value that formats to six characters gives 12 bytes, e.g. 3.1 becomes
                // "003.10". AnaryzeGetDriveMftData reads back exactly 12 bytes, so longer text is
                // cut short on the receiving side. The text must also end before byte 268, or the
                // count and drive ID written next overwrite its tail.
                byteServiceModuleVersion = Encoding.Unicode.GetBytes(nServiceModuleVersion.ToString("000.00"));

                //--- 利用可能サービスモジュールバージョン
                Array.Copy(byteServiceModuleVersion, 0,
                    byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, byteServiceModuleVersion.Length);


                //***************************
                //--- 共有メモリ件数
                //***************************
                byteIpcBuffer[268] = nSharedMemoryCount;


                //***************************
                //--- 取得対象ドライブID
                //***************************
                byteIpcBuffer[269] = byteDriveID;


                //--- IPCバッファ使用バイト数の更新
                nIpcBuffer = 270;

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// 受信バッファの解析（ドライブ別MFTデータ取得）
        /// </summary>
        /// <param name="byteIpcRecvBuf">受信バッファ</param>
        /// <param name="nServiceModuleVersion">サービスモジュールのバージョン</param>
        /// <param name="nSharedMemoryCount">ドライブ別MFTデータ格納用共有メモリの数</param>
        /// <param name="byteDriveID">取得対象ドライブID</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool AnaryzeGetDriveMftData(byte[] byteIpcRecvBuf,
                                    ref double nServiceModuleVersion, ref int nSharedMemoryCount,
                                    ref byte byteDriveID)
        {
            // Server-side parse of the request built by WriteGetDriveMftDataBuf. It neither checks
            // the type byte nor reads the sequence number. It only requires an array of 270 bytes,
            // then decodes the 12-byte version text, the shared memory count at 268 and the drive
            // ID at 269.
            try
            {
                //--- 出力パラメータ初期化
                nServiceModuleVersion = 0;
                // nSharedMemoryCount is an int here but travels as one byte, so the decoded value
                // is always between 0 and 255.
                nSharedMemoryCount = 0;
                byteDriveID = 0;

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcRecvBuf == null || byteIpcRecvBuf.Length < 270) 
                {
                    // The check uses the array length, not a received byte count, so a reused
                    // larger buffer passes even when fewer bytes actually arrived.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得 受信IPCメッセージバッファバイト数不足");
                    return false;
                }

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 受信IPCメッセージバッファ : " + byteIpcRecvBuf.Length + "バイト");


                //***************************
                //--- 利用可能サービスモジュールバージョン
                //***************************
                //--- サービスモジュール利用可能バージョン取得
                string sServiceModuleVersion = Encoding.Unicode.GetString(byteIpcRecvBuf,
                                                        IPC_COMMON_HEADER_BUF_BYTES,    //--- 位置オフセット
                                                        12);                            //--- バイト数

                //--- バージョン文字列-->数値の変換
                if (!double.TryParse(sServiceModuleVersion, out nServiceModuleVersion))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得 利用可能サービスモジュールバージョン変換エラー : " + sServiceModuleVersion);
                    // A version that does not parse becomes 0, but the method carries on and still
                    // returns true, so callers see 0 rather than false. TryParse uses the current
                    // culture, as the writer's formatting does, so both processes must share the
                    // decimal separator for the value to survive.
                    nServiceModuleVersion = 0;
                }

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 利用可能サービスモジュールバージョン : " + sServiceModuleVersion);


                //***************************
                //--- 共有メモリ件数
                //***************************
                nSharedMemoryCount = byteIpcRecvBuf[268];

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 共有メモリ件数 : " + nSharedMemoryCount);


                //***************************
                //--- 取得対象ドライブID
                //***************************
                byteDriveID = byteIpcRecvBuf[269];

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "ドライブ別MFTデータ取得 取得対象ドライブID : 0x" + byteDriveID.ToString("X"));


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }





        /// <summary>
        /// ドライブ別MFTデータ取得の応答バッファ作成とクライアントへの送信（ドライブ別MFTデータ取得応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="bServiceModuleVersionResult">サービスモジュールバージョンチェック結果</param>
        /// <param name="bGetDriveMftDataResult">ドライブ別MFTデータ取得結果</param>
        /// <param name="byteDriveID">ドライブID</param>
        /// <param name="nMftRecordCount">MFTレコード件数</param>
        /// <param name="nMftSectorBytes">MFTデータ先頭セクタまでのバイト数</param>
        /// <param name="nLastUsn">MFT最新USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteResponseDriveMftData(long nMessageSeqNo, string sSenderIpcChannel,
                                                     bool bServiceModuleVersionResult, bool bGetDriveMftDataResult,
                                                     byte byteDriveID,
                                                     int nMftRecordCount, int nMftSectorBytes,
                                                     long nLastUsn, ulong nUsnJournalID,
                                                     ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the server's reply to the MFT data request. After the header, the data region
            // holds in order: version-check flag (1 byte, 0 ok, 1 failed), MFT-fetch flag (1 byte,
            // same coding), drive ID (1), record count (4), bytes to the first MFT sector (4),
            // latest USN (8) and journal ID (8), 27 bytes in all. The header is told
            // IPC_COMMON_HEADER_BUF_BYTES + 27 data bytes, and nIpcBuffer is then set to that same
            // sum.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;


                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.RESPONSE_DRIVE_MFT_DATA, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4 + 4 + 8 + 8,
                                                nMessageSeqNo, sSenderIpcChannel,
                                                ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // Failure here leaves nIpcBuffer at 0; neither flag nor any later field has
                    // been written.
                    return false;
                }

                //***************************
                //--- サービスモジュールバージョンチェック結果
                //***************************
                if (bServiceModuleVersionResult)
                {
                    //--- 正常
                    byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 0] = 0;
                }
                else
                {
                    //--- エラー発生
                    byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 0] = 1;
                }

                //***************************
                //--- ドライブ別MFTデータ取得結果
                //***************************
                if (bGetDriveMftDataResult)
                {
                    //--- 正常
                    byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 1 + 0] = 0;
                }
                else
                {
                    //--- エラー発生
                    byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 1 + 0] = 1;
                }

                //--- ドライブID
                byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 0] = byteDriveID;

                //--- MFTレコード件数
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1, nMftRecordCount);

                //--- MFTデータ先頭セクタまでのバイト数
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4, nMftSectorBytes);

                //--- MFT最新USN
                clsByteControl.LongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4 + 4, nLastUsn);

                //--- USNジャーナルＩＤ
                clsByteControl.ULongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4 + 4 + 8, nUsnJournalID);

                //--- IPCバッファ使用バイト数
                nIpcBuffer = IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4 + 4 + 8 + 8;

                //--- 正常終了
                return true;

            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// クライアント側のドライブ別MFTデータ取得応答バッファ解析
        /// </summary>
        /// <param name="byteIpcBuffer">IPCメッセージバッファ</param>
        /// <param name="nIpcBuffer">受信IPCメッセージバイト数</param>
        /// <param name="nMessageSeqNo">送信時メッセージシーケンス番号</param>
        /// <param name="bServiceModuleVersionResult">サービスモジュールバージョンチェック結果</param>
        /// <param name="bGetDriveMftDataResult">ドライブ別MFTデータ取得結果</param>
        /// <param name="byteGetDriveID">ドライブ別MFTデータ取得ドライブID</param>
        /// <param name="nMftRecordCount">MFTレコード件数</param>
        /// <param name="nMftSectorBytes">MFTデータ先頭セクタまでのバイト数</param>
        /// <param name="nLastUsn">MFT最新USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <param name="sErrorMessage">エラーメッセージ</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool AnaryzeResponseDriveMftData(byte[] byteIpcBuffer, int nIpcBuffer,
                                                       ref long nMessageSeqNo, ref bool bServiceModuleVersionResult,
                                                       ref bool bGetDriveMftDataResult,
                                                       ref byte byteGetDriveID, ref int nMftRecordCount, ref int nMftSectorBytes,
                                                       ref long nLastUsn, ref ulong nUsnJournalID, 
                                                       ref string sErrorMessage)
        {
            // Client-side parse of WriteResponseDriveMftData's reply. A true result means the
            // buffer was understood, not that the server succeeded. A version-check failure
            // returns true with bServiceModuleVersionResult false, and an MFT failure returns true
            // with bGetDriveMftDataResult false. An ERROR_RESPONSE also returns true, with
            // sErrorMessage set and the flags left at their defaults. Only an unlisted type, a
            // short buffer or a read failure returns false.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                // With these defaults, an ERROR_RESPONSE reply leaves bServiceModuleVersionResult
                // true and bGetDriveMftDataResult false, so the second flag on its own shows that
                // the data was not obtained.
                bServiceModuleVersionResult = true;
                bGetDriveMftDataResult = false;
                byteGetDriveID = 0;
                nMftRecordCount = 0;
                nMftSectorBytes = 0;
                nLastUsn = 0;
                nUsnJournalID = 0;
                sErrorMessage = "";

                //--- 受信バッファチェック(全部受信したかどうかちぇっく)
                if (byteIpcBuffer == null || byteIpcBuffer.Length < nIpcBuffer)
                {
                    // Only ensures the array holds at least nIpcBuffer bytes. An array that passes
                    // but is shorter than the 27 fields read below makes those reads throw, and
                    // the catch turns that into false.
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答バッファ解析 IPCメッセージバッファ不足エラー : " + nIpcBuffer);
                    return false;
                }

                //----------------------
                //--- IPC通信共通ヘッダ部
                //----------------------
                //--- データバイト数取得
                int nMessageBytes = 0;
                // GetRecvMessageBytes fails only when the array is shorter than the header or its
                // own read throws.
                if (!GetRecvMessageBytes(byteIpcBuffer, ref nMessageBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答バッファ解析 データバイト数取得エラー : " + nIpcBuffer);
                    return false;
                }

                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答バッファ解析 メッセージシーケンス番号取得エラー : " + nIpcBuffer);
                    return false;
                }


                //---------------------
                //--- メッセージ解析
                //---------------------
                //--- IPC受信メッセージ種類判定
                if (byteIpcBuffer[0] == (byte)MESSAGE_TYPE.RESPONSE_DRIVE_MFT_DATA)
                {
                    //--- サービスモジュールバージョンチェック結果
                    if (byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 0] == 0)
                    {
                        //--- 正常
                        bServiceModuleVersionResult = true;
                    }
                    else
                    {
                        //--- エラー発生
                        bServiceModuleVersionResult = false;

                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得応答バッファ解析 サービスモジュールバージョンチェックエラー");

                        //--- エラー終了
                        return true;
                    }


                    //--- ドライブ別MFTデータ取得結果
                    if (byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 1 + 0] == 0)
                    {
                        //--- 正常
                        bGetDriveMftDataResult = true;
                    }
                    else
                    {
                        //--- エラー発生
                        bGetDriveMftDataResult = false;

                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ別MFTデータ取得応答バッファ解析 MFTデータ取得エラー");

                        //--- エラー終了
                        return true;
                    }



                    //--- ドライブID
                    byteGetDriveID = byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 0];

                    //--- MFTレコード件数
                    nMftRecordCount = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1);

                    //--- MFTデータ先頭セクタまでのバイト数
                    nMftSectorBytes = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4);

                    //--- MFT最新USN
                    nLastUsn = clsByteControl.ByteToLong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4 + 4);

                    //--- USNジャーナルＩＤ
                    nUsnJournalID = clsByteControl.ByteToULong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 1 + 1 + 1 + 4 + 4 + 8);
                }
                else if (byteIpcBuffer[0] == (byte)MESSAGE_TYPE.ERROR_RESPONSE)
                {
                    //--- エラーメッセージバイト数
                    int nErrorMessageBytes = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES);

                    //--- エラーメッセージ
                    if(nErrorMessageBytes > 0)
                    {
                        // Follows the layout from WriteErrorResponseBuf: a 4-byte length at the
                        // start of the data region, then that many UTF-16 bytes. A length of 0 or
                        // less leaves sErrorMessage empty, and this branch falls through to return
                        // true.
                        sErrorMessage = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 4, nErrorMessageBytes);
                    }
                }
                else
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブ別MFTデータ取得応答バッファ解析 メッセージ種類エラー : 0x" + byteIpcBuffer[0].ToString("X"));
                    // Only a type byte other than the two handled above makes the parse itself
                    // fail. The type is compared as a raw byte here, not through
                    // GetIpcMessageType.
                    return false;
                }

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ応答バッファの作成とクライアントへの送信（エラー応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="sErrorMessage">処理失敗時のエラーメッセージ（サーバの別スレッド（メッセージ受信中の場合）ではログ出力が出来ないので、別途クライアントへ通知し、クライアントにてログ出力を行う）</param>
        /// <param name="byteErrorBuffer">エラー応答バッファ（out）</param>
        /// <param name="nErrorBufferBytes">エラー応答データ長（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteErrorResponseBuf(long nMessageSeqNo, string sSenderIpcChannel, string sErrorMessage,
                                                 ref byte[] byteErrorBuffer, ref int nErrorBufferBytes)
        {
            // Builds the error reply a server sends when a request fails. The message is UTF-16
            // encoded, its byte length is stored as a 4-byte integer at the start of the data
            // region, and the text follows immediately. The declared data size is 260 plus the
            // text length; the header writer uses that figure to size the buffer and set
            // nErrorBufferBytes. Example: "abc" is 6 bytes, so the length field holds 6, the text
            // fills offsets +4 to +9, and 266 is declared.
            byte[] byteErrorMessage = null;
            // A null sErrorMessage makes Encoding.Unicode.GetBytes throw, so the catch returns
            // false and no buffer is built.
            try
            {
                //--- エラーメッセージ
                clsLogger.WriteLog(LogLevel.DEBUG, "エラー応答バッファ作成開始 : " + sErrorMessage);


                //--- エラーメッセージをbyteに変換
                byteErrorMessage = Encoding.Unicode.GetBytes(sErrorMessage);


                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "IPC通信共通ヘッダ部作成");

                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.ERROR_RESPONSE, 
                                    260 + byteErrorMessage.Length,  //--- メッセージデータバイト数=共通ヘッダ部+エラーメッセージバイト数(4バイト)+可変長のエラーメッセージバイト数
                                    nMessageSeqNo, sSenderIpcChannel,
                                    ref byteErrorBuffer, ref nErrorBufferBytes))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "エラー応答 IPC通信共通ヘッダ部作成エラー");
                    // The header writer sets nErrorBufferBytes only on success, so on this path it
                    // keeps the caller's value.
                    return false;
                }


                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "エラーメッセージバイト数(" + byteErrorMessage.Length + "バイト)書き込み");

                //--- エラーメッセージバイト数
                clsByteControl.IntToByte(ref byteErrorBuffer,
                                IPC_COMMON_HEADER_BUF_BYTES,    //--- 開始位置
                                byteErrorMessage.Length);       //--- このフィールドのバイト数


                //--- エラーメッセージ
                if(byteErrorMessage.Length > 0)
                {
                    // Skipped for an empty message. The length field already says 0, and the
                    // reader decodes text only when the length is positive.
                    Array.Copy(byteErrorMessage, 0,
                    byteErrorBuffer, IPC_COMMON_HEADER_BUF_BYTES + 4, byteErrorMessage.Length);
                }


                //--- ログ出力
                clsLogger.WriteLog(LogLevel.DEBUG, "エラー応答バッファ作成完了 : " + nErrorBufferBytes + "バイト");

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }
            finally
            {
                //--- 変数の解放
                byteErrorMessage = null;
            }

            //--- 異常終了
            return false;
        }


        /// <summary>
        /// クライアント側のエラー応答バッファ解析
        /// </summary>
        /// <param name="byteIpcBuffer">IPCメッセージバッファ</param>
        /// <param name="nIpcBufferBytes">受信IPCメッセージバイト数</param>
        /// <param name="nMessageSeqNo">送信時メッセージシーケンス番号</param>
        /// <param name="sErrorMessage">エラーメッセージ</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool AnaryzeErrorResponse(byte[] byteIpcBuffer, int nIpcBufferBytes, 
                                                ref long nMessageSeqNo, ref string sErrorMessage)
        {
            // Decodes an error reply on the client. It needs an array of at least 260 bytes, the
            // sequence number and an ERROR_RESPONSE type byte. The message length is then read at
            // the literal offset 256 and the text from 260, whereas WriteErrorResponseBuf places
            // them at IPC_COMMON_HEADER_BUF_BYTES and four bytes later. Those literals and the
            // constant must name the same positions for the two sides to agree.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                sErrorMessage = "";

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < 260)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.INFORMATION, "エラー応答 IPCメッセージバッファバイト数不足 : " + byteIpcBuffer.Length + "バイト");
                    // A null buffer reaches byteIpcBuffer.Length inside the log call. The
                    // exception that raises is caught, and the result is still false.
                    return false;
                }

                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "エラー応答 メッセージシーケンス番号読み込みエラー");
                    return false;
                }


                //*************************
                //***   メッセージ解析
                //*************************
                //--- IPC受信メッセージ種類判定
                MESSAGE_TYPE recvMessageType = GetIpcMessageType(byteIpcBuffer);
                // Any type but ERROR_RESPONSE is refused, so true is returned only for buffers
                // whose first byte marks an error reply.
                if (recvMessageType == MESSAGE_TYPE.ERROR_RESPONSE)
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "エラー応答受信 : " + "メッセージシーケンス番号=" + nMessageSeqNo); 
                }
                else
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "エラー応答受信 : " +
                                                    "IPCメッセージ種類不整合=" + recvMessageType +
                                                    "  メッセージシーケンス番号=" + nMessageSeqNo);

                    //--- エラー終了
                    return false;
                }


                //--- エラーメッセージバイト数取得
                int nErrorMessageBytes = clsByteControl.ByteToInt(byteIpcBuffer, 256);
                // A length of 0 or less leaves sErrorMessage empty yet returns true. When the
                // stated text would run past the array end, only a log entry is written, and the
                // method still returns true with an empty message. Example: a length of 20 needs
                // an array of at least 280 bytes.
                if (nErrorMessageBytes > 0)
                {
                    //--- 受信IPCメッセージバッファバイト数チェック
                    if (byteIpcBuffer == null || byteIpcBuffer.Length < (260 + nErrorMessageBytes))
                    {
                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新情報取得応答 IPCメッセージバッファバイト数不足（テンポラリファイルパス） : " + byteIpcBuffer.Length + "バイト" +
                                                                              "  エラーメッセージバイト数=" + nErrorMessageBytes + "バイト");
                    }
                    else
                    {
                        //--- エラーメッセージ
                        sErrorMessage = Encoding.Unicode.GetString(byteIpcBuffer, 260, nErrorMessageBytes);
                    }

                }

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }





        /// <summary>
        /// IPCメッセージ送信（MFT更新情報取得）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">クライアント側IPCチャネル番号</param>
        /// <param name="sDriveLetter">更新情報取得対象ドライブ</param>
        /// <param name="nLastUsn">指定したドライブの前回参照USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool WriteGetMftUpdateBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                string sDriveLetter, long nLastUsn, ulong nUsnJournalID,
                                                ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the MFT-update request. After the header come the drive's first character as
            // 2 UTF-16 bytes, the USN last seen (8 bytes) and the journal ID (8 bytes), 18 bytes
            // of fields. The declared data size is the literal 274, so nIpcBuffer is left at the
            // header writer's IPC_COMMON_HEADER_BUF_BYTES + 274. AnaryzeGetMftUpdateData checks
            // for an array of at least 274 bytes.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.GET_MFT_UPDATE, 274,
                                            nMessageSeqNo, sSenderIpcChannel,
                                            ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    return false;
                }


                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //--- 更新情報取得対象ドライブ
                byte[] byteDriveLetter;
                // Only the first character is sent. "D:\\" encodes to 6 bytes, and only the first
                // 2, holding 'D', are copied; the receiver appends ":\\" again.
                byteDriveLetter = Encoding.Unicode.GetBytes(sDriveLetter);
                // UTF-16 output always has an even length, so this test rejects only an empty
                // string. A null string throws inside GetBytes and reaches the catch.
                if (byteDriveLetter == null || byteDriveLetter.Length <= 1)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得バッファ作成 データ部書き込みエラー");
                    byteDriveLetter = null;
                    // The header is already in the buffer and nIpcBuffer already holds the header
                    // writer's total when this returns, so only the false result marks the message
                    // as unusable.
                    return false;
                }

                //--- ドライブレターを頭２バイトに格納
                Array.Copy(byteDriveLetter, 0, byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2);
                byteDriveLetter = null;

                //--- 前回参照USNの格納
                clsByteControl.LongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2, nLastUsn);

                //--- USNジャーナルＩＤの格納
                clsByteControl.ULongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 8, nUsnJournalID);

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }


        /// <summary>
        /// クライアント側受信バッファ解析（MFT更新情報取得）
        /// </summary>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>        
        /// <param name="sDriveLetter">更新情報取得対象ドライブ</param>
        /// <param name="nLastUsn">指定したドライブの前回参照USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool AnaryzeGetMftUpdateData(byte[] byteIpcBuffer, int nIpcBuffer,
                                                    ref long nMessageSeqNo, ref string sDriveLetter,
                                                    ref long nLastUsn, ref ulong nUsnJournalID)
        {
            // Server-side parse of WriteGetMftUpdateBuf's request. Besides the 274-byte minimum
            // and the sequence number, it makes no type check. It rebuilds the drive as one
            // character plus ":\\", then reads the previous USN at +2 and the journal ID at +10
            // after the header.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                sDriveLetter = "";
                nLastUsn = 0;
                nUsnJournalID = 0;

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < 274)
                {
                    // The 274 here matches the literal the writer declares as its data size.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新情報取得 IPCメッセージバッファバイト数不足");
                    return false;
                }


                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得 メッセージシーケンス番号読み込みエラー");
                    return false;
                }


                //*************************
                //***   メッセージ解析
                //*************************
                //--- 更新情報取得対象ドライブ
                sDriveLetter = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2)
                                    + ":\\";

                //--- 指定したドライブの前回参照USN取得
                nLastUsn = clsByteControl.ByteToLong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2);

                //--- USNジャーナルＩＤ
                nUsnJournalID = clsByteControl.ByteToULong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 8);


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ応答バッファの作成とクライアントへの送信（MFT更新情報取得応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">クライアント側IPCチャネル番号</param>
        /// <param name="sDriveLetter">更新情報取得対象ドライブ</param>
        /// <param name="bSuccess">更新情報取得の成否</param>
        /// <param name="nLastUsn">指定したドライブの最新USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <param name="nMftUpdateRecordCount">更新したMFTレコード数</param>
        /// <param name="nDataBytes">共有メモリに書き込んだデータのバイト数</param>
        /// <param name="sTemporaryPath">共有メモリに書き込んだデータのバイト数がデフォルト値以下の場合は「0」を、デフォルト値より大きい場合はテンポラリファイルパスが格納される。</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteResponseMftUpdateBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                     string sDriveLetter, bool bSuccess,
                                                     long nLastUsn, ulong nUsnJournalID,
                                                     int nMftUpdateRecordCount, int nDataBytes, string sTemporaryPath,
                                                     ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the reply to an MFT-update request. The data region holds: drive character
            // (2), success flag (1, 0 = success), latest USN (8), journal ID (8), updated record
            // count (4), byte count of the update data (4), temporary-path byte length (4) and the
            // UTF-16 path itself, 31 bytes plus the path. The update data itself is not in this
            // message. The reader fetches nDataBytes from shared memory when the path length is 0,
            // and from the named file otherwise.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //--- テンポラリファイルパスのbyte変換
                byte[] byteTemporaryPath = null;
                // A null or empty path sends length 0, which the reader takes as the signal to
                // read shared memory.
                int nTemporaryPathBytes = 0;
                if (!string.IsNullOrEmpty(sTemporaryPath))
                {
                    byteTemporaryPath = Encoding.Unicode.GetBytes(sTemporaryPath);
                    // The value is the UTF-16 byte count, twice the character count. A
                    // 20-character path gives 40, so the message carries
                    // IPC_COMMON_HEADER_BUF_BYTES + 31 + 40 bytes.
                    nTemporaryPathBytes = byteTemporaryPath.Length;
                }


                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.RESPONSE_MFT_UPDATE, 
                                            IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4 + 4 + 4 + nTemporaryPathBytes,  //--- 共通ヘッダ部+更新後ドライブ(2)+MFT更新情報取得の成否(1)+MFT最新USN(8)+ USNジャーナルＩＤ(8)+更新したMFTレコード数(4)+共有メモリに書き込んだデータのバイト数(4)+テンポラリファイルパスバイト数(4)+テンポラリファイルパス
                                            nMessageSeqNo, sSenderIpcChannel,
                                            ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得応答バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    // Failure here happens before any data field is written.
                    return false;
                }




                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //***************************
                //--- 更新情報取得対象ドライブ
                //***************************
                byte[] byteDriveLetter;
                byteDriveLetter = Encoding.Unicode.GetBytes(sDriveLetter);
                // As in the request, an empty drive string is rejected and a null one throws; only
                // the first UTF-16 character is stored.
                if (byteDriveLetter == null || byteDriveLetter.Length <= 1)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得応答バッファ作成 ドライブレターエラー : " + sDriveLetter);
                    byteDriveLetter = null;
                    // nIpcBuffer already holds the header writer's total at this point, so callers
                    // must rely on the false result, not the count.
                    return false;
                }
                //--- ドライブレターを頭２バイトに格納
                Array.Copy(byteDriveLetter, 0, byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2);

                //--- 変数解放
                byteDriveLetter = null;

                //***************************
                //--- 指定したドライブの最新USN格納
                //***************************
                if (bSuccess)
                {
                    // 0 means success and 1 failure, the inverse of a C# bool; the reader decodes
                    // the flag the same way.
                    byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 2] = 0;
                }
                else
                {
                    byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 2] = 1;
                }
                // The USN and journal ID are written whatever the flag says, so the client
                // receives these values on failure too.
                clsByteControl.LongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3, nLastUsn);
                clsByteControl.ULongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8, nUsnJournalID);

                //***************************
                //--- 更新したMFTレコード数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8, nMftUpdateRecordCount);

                //***************************
                //--- 共有メモリに書き込んだデータのバイト数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4, nDataBytes);

                //***************************
                //--- テンポラリファイルパスのフレームバイト
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4 + 4, nTemporaryPathBytes);

                //***************************
                //--- テンポラリファイルパス
                //***************************
                if (nTemporaryPathBytes > 0)
                {
                    // The path starts 31 bytes into the data region. AnaryzeResponseMftUpdateData
                    // reads it from its literal 287, so that literal has to name this same
                    // position. nIpcBuffer then ends exactly at the end of the path.
                    Array.Copy(byteTemporaryPath, 0,
                        byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4 + 4 + 4, byteTemporaryPath.Length);

                    //--- 変数解放
                    byteTemporaryPath = null;     
                }


                //--- IPCバッファバイト数
                nIpcBuffer = IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4 + 4 + 4 + nTemporaryPathBytes;

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// クライアント側のMFT更新情報取得応答バッファ解析
        /// </summary>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sDriveLetter">更新後ドライブ（送信時メッセージ）</param>
        /// <param name="bSuccess">更新情報取得の成否</param>
        /// <param name="nLastUsn">指定したドライブの最新USN</param>
        /// <param name="nUsnJournalID">指定したドライブのMFTのUSNジャーナルのジャーナルＩＤ</param>
        /// <param name="nMftUpdateRecordCount">更新したMFTレコード数</param>
        /// <param name="byteMftUpdateDataBuf">サーバ側のMFT更新情報バッファ</param>
        /// <param name="nMftUpdateDataBytes">Serverから受け取ったデータのバイト数</param>
        /// <param name="sErrorMessage">エラーメッセージ</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool AnaryzeResponseMftUpdateData(byte[] byteIpcBuffer, int nIpcBuffer,
                                                        ref long nMessageSeqNo, ref string sDriveLetter,
                                                        ref bool bSuccess, ref long nLastUsn, ref ulong nUsnJournalID,
                                                        ref int nMftUpdateRecordCount, ref byte[] byteMftUpdateDataBuf,
                                                        ref int nMftUpdateDataBytes, ref string sErrorMessage)
        {
            // Client-side parse of the MFT-update reply, and also the step that actually collects
            // the update data. After the header checks it decodes the fixed fields and then the
            // optional temporary path. When the server reported success with a positive byte
            // count, it copies the data either from a fixed global shared-memory block (no path)
            // or from the temporary file, which it deletes after reading.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                // sDriveLetter, bSuccess and byteMftUpdateDataBuf are not reset here, so every
                // false return before decoding leaves the caller's previous values in them.
                nLastUsn = 0;
                nUsnJournalID = 0;
                nMftUpdateRecordCount = 0;
                nMftUpdateDataBytes = 0;
                sErrorMessage = "";

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < 287)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新情報取得応答 IPCメッセージバッファバイト数不足 : " + byteIpcBuffer.Length + "バイト");
                    // As in AnaryzeErrorResponse, a null buffer throws inside the log call and
                    // ends up as false through the catch.
                    return false;
                }

                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFT更新情報取得応答 メッセージシーケンス番号読み込みエラー");
                    return false;
                }




                //*************************
                //***   メッセージ解析
                //*************************
                //--- IPC受信メッセージ種類判定
                MESSAGE_TYPE recvMessageType = GetIpcMessageType(byteIpcBuffer);
                // Only RESPONSE_MFT_UPDATE goes on to decoding; an error reply or any other type
                // returns false.
                if (recvMessageType == MESSAGE_TYPE.RESPONSE_MFT_UPDATE)
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得応答受信 : " + "メッセージシーケンス番号=" + nMessageSeqNo);
                }
                else if (recvMessageType == MESSAGE_TYPE.ERROR_RESPONSE)
                {
                    //--- エラー応答解析
                    long nErrorSeqNo = 0;
                    // Unlike the version and heartbeat parsers, this one does not replace
                    // nMessageSeqNo with the error reply's own sequence number.
                    if (!AnaryzeErrorResponse(byteIpcBuffer, nIpcBuffer, ref nErrorSeqNo, ref sErrorMessage))
                    {
                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.ERROR, "エラー応答解析エラー");
                    }
                    else
                    {
                        //--- ログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得 エラー応答受信 : " +
                                                    "メッセージシーケンス番号=" + nMessageSeqNo +
                                                    "  エラーメッセージ=" + sErrorMessage);
                    }

                    //--- エラー終了
                    return false;
                }
                else
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFT更新情報取得応答受信 : " +
                                                "IPCメッセージ種類不整合=" + recvMessageType +
                                                "  メッセージシーケンス番号=" + nMessageSeqNo);

                    //--- エラー終了
                    return false;
                }




                //*************************
                //***   メッセージ解析
                //*************************
                //--- 更新後ドライブ
                sDriveLetter = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2)
                                    + ":\\";

                //--- 更新情報取得の成否
                if (byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 2] == 0)
                {
                    // Uses the same 0 = success coding as the writer; any nonzero byte counts as
                    // failure.
                    bSuccess = true;
                }
                else
                {
                    bSuccess = false;
                }

                //--- MFT最新USN、指定したドライブのMFTのUSNジャーナルのジャーナルＩＤ
                nLastUsn = clsByteControl.ByteToLong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3);
                // Offsets follow the writer's layout: the USN at +3 and the journal ID at +11
                // after the header.
                nUsnJournalID = clsByteControl.ByteToULong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8);

                //--- 更新したMFTレコード数
                nMftUpdateRecordCount = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8);

                //--- Serverから受け取ったデータのバイト数
                nMftUpdateDataBytes = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4);

                //--- テンポラリファイルバイト数
                int nTemporaryPathBytes = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 3 + 8 + 8 + 4 + 4);

                //--- テンポラリファイルパス
                string sTemporaryPath = "";
                // When the stated path would run past the array, only a log entry is made and the
                // path stays empty. The code below then reads shared memory instead of the file.
                if (nTemporaryPathBytes > 0)
                {
                    //--- 受信IPCメッセージバッファバイト数チェック
                    if (byteIpcBuffer == null || byteIpcBuffer.Length < (287 + nTemporaryPathBytes))
                    {
                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.INFORMATION, "MFT更新情報取得応答 IPCメッセージバッファバイト数不足（テンポラリファイルパス） : " + byteIpcBuffer.Length + "バイト" +
                                                                              "  テンポラリファイルパスバイト数=" + nTemporaryPathBytes + "バイト");
                    }
                    else
                    {
                        // A 40-byte length needs an array of at least 327 bytes and yields a
                        // 20-character path.
                        sTemporaryPath = Encoding.Unicode.GetString(byteIpcBuffer, 287, nTemporaryPathBytes);
                    }
                }


                //--- MFT更新情報データ取得
                if (nMftUpdateDataBytes > 0)
                {
                    //--- SUCCESSの場合はMFT更新情報の取得
                    if (bSuccess)
                    {
                        // Data is fetched only when the server reported success and a positive
                        // byte count. Otherwise byteMftUpdateDataBuf is left as the caller passed
                        // it.
                        if (string.IsNullOrEmpty (sTemporaryPath)) 
                        {
                            //--- 共有メモリからMFT更新情報バッファを取得
                            if (byteMftUpdateDataBuf == null || byteMftUpdateDataBuf.Length < nMftUpdateDataBytes)
                            {
                                // The caller's buffer is reused when it is large enough, so it can
                                // be longer than the data. Callers must treat nMftUpdateDataBytes,
                                // not the array length, as the valid size. Example: a 4096-byte
                                // buffer receiving 1000 data bytes stays a 4096-byte array.
                                byteMftUpdateDataBuf = new byte[nMftUpdateDataBytes];
                            }
                            // The block's name is fixed here, and the byte count comes from the
                            // reply. The read assumes the server has put that many bytes in the
                            // same block before replying.
                            clsSharedMemory.ReadSharedMemory("Global\\GALVIRO_SEARCH_MFT_UPDATE_MEMORY_NAME",
                                                                (uint)nMftUpdateDataBytes,
                                                                ref byteMftUpdateDataBuf);
                        }
                        else
                        {
                            //--- テンポラリファイルからバイナリデータ読込
                            using (BinaryReader FileBinaryReader = new BinaryReader (File.OpenRead(sTemporaryPath))) 
                            {
                                // ReadBytes returns fewer bytes when the file is shorter than the
                                // stated count, and the caller's buffer is then replaced by that
                                // shorter array. The file is deleted only after reading succeeds;
                                // if opening or reading throws, the catch returns false and the
                                // file remains.
                                FileBinaryReader.BaseStream.Seek(0, SeekOrigin.Begin);
                                byteMftUpdateDataBuf = FileBinaryReader.ReadBytes(nMftUpdateDataBytes);
                            }

                            //--- ログ出力
                            clsLogger.WriteLog(LogLevel.DEBUG, "テンポラリファイル削除 : " + sTemporaryPath);

                            //--- テンポラリファイルの削除
                            File.Delete(sTemporaryPath);
                        }
                    }
                }


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバへの送信（MFTレコード取得）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="sDriveLetter">更新情報取得対象ドライブレター</param>
        /// <param name="nMftRecordStorePos">取得するMFTレコードの格納開始位置</param>
        /// <param name="nMftRecordStoreCount">取得するMFTレコード件数</param>
        /// <param name="nGetMftSharedMemoryNo">MFT取得用の共有メモリNo</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteGetMftRecordBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                string sDriveLetter, long nMftRecordStorePos, int nMftRecordStoreCount,
                                                byte nGetMftSharedMemoryNo,
                                                ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the request for a range of MFT records. After the header come the drive
            // character (2 bytes), the starting store position (8), the record count (4) and the
            // number of the shared-memory block to use (1), 15 bytes in all. The declared data
            // size is IPC_COMMON_HEADER_BUF_BYTES + 15, and nIpcBuffer keeps the header writer's
            // total.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.GET_MFT_RECORD,
                    IPC_COMMON_HEADER_BUF_BYTES + 2 + 8 + 4 + 1,          //--- メッセージデータバイト数=共通ヘッダ部+2(ドライブレター)+8(MFTレコード格納開始位置バイト数)+4(MFTレコード件数)+1(MFT取得用の共有メモリNo)
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    return false;
                }


                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //***************************
                //--- 更新情報取得対象ドライブ
                //***************************
                byte[] byteDriveLetter;
                byteDriveLetter = Encoding.Unicode.GetBytes(sDriveLetter);
                // Only an empty drive string is rejected; a null one throws inside GetBytes, and
                // the catch returns false.
                if (byteDriveLetter == null || byteDriveLetter.Length <= 1)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得バッファ作成 ドライブレターエラー : " + sDriveLetter);
                    byteDriveLetter = null;
                    // As in WriteGetMftUpdateBuf, nIpcBuffer already holds the header writer's
                    // total when this returns false, so callers must not send based on the count
                    // alone.
                    return false;
                }
                //--- ドライブレターを頭２バイトに格納
                Array.Copy(byteDriveLetter, 0, byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2);

                //--- 変数解放
                byteDriveLetter = null;

                //***************************
                //--- 取得するMFTレコードの格納開始位置
                //***************************
                clsByteControl.LongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2, nMftRecordStorePos);

                //***************************
                //--- 取得するMFTレコード件数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 8, nMftRecordStoreCount);

                //*************************
                //--- MFT取得用の共有メモリNo
                //*************************
                byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 2 + 8 + 4] = nGetMftSharedMemoryNo;

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }


        /// <summary>
        /// クライアント側受信バッファ解析（MFTレコード取得）
        /// </summary>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sDriveLetter">更新情報取得対象ドライブレター</param>
        /// <param name="nMftRecordStorePos">取得するMFTレコードの格納開始位置</param>
        /// <param name="nMftRecordStoreCount">取得するMFTレコード件数</param>
        /// <param name="sSharedMemoryName">格納共有メモリ名称</param>
        /// <param name="nSharedMemoryNameNo">格納共有メモリ名称No</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool AnaryzeGetMftRecordData(byte[] byteIpcBuffer, int nIpcBuffer,
                                                   ref long nMessageSeqNo, ref string sDriveLetter, 
                                                   ref long nMftRecordStorePos, ref int nMftRecordStoreCount,
                                                   ref string sSharedMemoryName, ref byte nSharedMemoryNameNo)
        {
            // Server-side parse of WriteGetMftRecordBuf's request. After the 271-byte minimum and
            // the sequence number, it reads the four fields back at the writer's offsets. It then
            // converts the block number to a name with
            // clsSharedMemoryConst.GetMftRecordSharedMemoryName.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                sDriveLetter = "";
                nMftRecordStorePos = 0;
                nMftRecordStoreCount = 0;
                sSharedMemoryName = "";
                nSharedMemoryNameNo = 0;

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < 271)
                {
                    // No type check is made here, so the caller must route only GET_MFT_RECORD
                    // buffers to this method.
                    clsLogger.WriteLog(LogLevel.INFORMATION, "MFTレコード取得 IPCメッセージバッファバイト数不足");
                    return false;
                }


                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得 メッセージシーケンス番号読み込みエラー");
                    return false;
                }


                //*************************
                //***   メッセージ解析
                //*************************
                //--- 更新情報取得対象ドライブ
                sDriveLetter = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2)
                                    + ":\\";

                //--- 取得するMFTレコードの格納開始位置
                nMftRecordStorePos = clsByteControl.ByteToLong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2);

                //--- 取得するMFTレコード件数
                nMftRecordStoreCount = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 8);

                //*************************
                //--- MFT取得用の共有メモリNo
                //*************************
                nSharedMemoryNameNo = byteIpcBuffer[IPC_COMMON_HEADER_BUF_BYTES + 2 + 8 + 4];

                //*************************
                //--- MFT取得用の共有メモリ名称（サーバ側での処理用）
                //*************************
                sSharedMemoryName = clsSharedMemoryConst.GetMftRecordSharedMemoryName(nSharedMemoryNameNo);
                if (string.IsNullOrEmpty(sSharedMemoryName))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得 格納共有メモリ番号不正 : " + nSharedMemoryNameNo);
                    // An empty name is treated as an invalid block number. The other outputs were
                    // already filled from the buffer and are not reset on this false return.
                    return false;
                }

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }





        /// <summary>
        /// IPCメッセージ応答バッファの作成とクライアントへの送信（MFTレコード取得応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="nMftRecordDataBytes">取得したMFTレコード格納のバイト数</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteResponseMftRecordBuf(long nMessageSeqNo, string sSenderIpcChannel, int nMftRecordDataBytes,
                                                     ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the reply to an MFT record request. Only a 4-byte count of record bytes
            // follows the header, and the records themselves are not part of the message. The type
            // byte is RESPONSE_MFT_RECORD, and nIpcBuffer keeps the header writer's total.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.RESPONSE_MFT_RECORD,
                    IPC_COMMON_HEADER_BUF_BYTES + 4,          //--- メッセージデータバイト数=共通ヘッダ部+4(取得したMFTレコード格納のバイト数)
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得応答バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    return false;
                }


                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //***************************
                //--- 取得したMFTレコード格納のバイト数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, nMftRecordDataBytes);

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// クライアント側のMFTレコード取得応答バッファ解析
        /// </summary>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="nMftRecordDataBytes">取得したMFTレコード格納のバイト数</param>
        /// <param name="sErrorMessage">エラーメッセージ</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool AnaryzeResponseMftRecordData(byte[] byteIpcBuffer, int nIpcBuffer,
                                                        ref long nMessageSeqNo, ref int nMftRecordDataBytes, ref string sErrorMessage)
        {
            // Client-side parse of WriteResponseMftRecordBuf's reply. ERROR_RESPONSE is decoded
            // through AnaryzeErrorResponse and returns false, and any type other than
            // RESPONSE_MFT_RECORD returns false. Otherwise the 4-byte count right after the header
            // is returned.
            try
            {
                //--- 出力パラメータ初期化
                nMessageSeqNo = 0;
                nMftRecordDataBytes = 0;
                sErrorMessage = "";

                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcBuffer == null || byteIpcBuffer.Length < 260)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.INFORMATION, "MFTレコード取得応答 IPCメッセージバッファバイト数不足");
                    return false;
                }

                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード取得応答 メッセージシーケンス番号読み込みエラー");
                    return false;
                }
                 

                //*************************
                //***   メッセージ解析
                //*************************
                //--- IPC受信メッセージ種類判定
                MESSAGE_TYPE recvMessageType = GetIpcMessageType(byteIpcBuffer);
                // The type byte cannot tell this reply apart from the version and heartbeat
                // replies, which share RESPONSE_MFT_RECORD, so callers must pass here only the
                // reply to the request they sent.
                if (recvMessageType == MESSAGE_TYPE.ERROR_RESPONSE)
                {
                    //--- エラー応答解析
                    long nErrorSeqNo = 0;
                    if (!AnaryzeErrorResponse(byteIpcBuffer, nIpcBuffer, ref nErrorSeqNo, ref sErrorMessage))
                    {
                        ///--- ログ出力
                        clsLogger.WriteLog(LogLevel.ERROR, "エラー応答解析エラー");
                    }
                    else
                    {
                        //--- ログ出力
                        clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード取得 エラー応答受信 : " +
                                                    "メッセージシーケンス番号=" + nMessageSeqNo +
                                                    "  エラーメッセージ=" + sErrorMessage);
                    }

                    //--- エラー終了
                    return false;
                }
                else if (recvMessageType != MESSAGE_TYPE.RESPONSE_MFT_RECORD)
                {
                    //--- ログ出力
                    clsLogger.WriteLog(LogLevel.DEBUG, "MFTレコード取得応答受信 : " +
                                                "IPCメッセージ種類不整合=" + recvMessageType +
                                                "  メッセージシーケンス番号=" + nMessageSeqNo);

                    //--- エラー終了
                    return false;
                }



                //*************************
                //***   メッセージ解析
                //*************************
                //--- 取得したMFTレコード格納のバイト数
                nMftRecordDataBytes = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES);

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }





        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバへの送信（NTFSドライブ情報取得）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="sDriveLetter">取得対象ドライブ</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteGetNtfsDriveInfoBuf(long nMessageSeqNo, string sSenderIpcChannel, string sDriveLetter,
                                                    ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the NTFS drive info request: the drive's first character as 2 UTF-16 bytes
            // after the header, with a declared data size of IPC_COMMON_HEADER_BUF_BYTES + 2.
            // Unlike most builders, it does not clear nIpcBuffer first; on success the header
            // writer sets it.
            try
            {
                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.GET_NTFS_DRIVE_INFO,
                    IPC_COMMON_HEADER_BUF_BYTES + 2,          //--- メッセージデータバイト数
                    nMessageSeqNo, sSenderIpcChannel,
                    ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    return false;
                }


                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //***************************
                //--- 取得対象ドライブ
                //***************************
                byte[] byteGetDriveLetter;
                byteGetDriveLetter = Encoding.Unicode.GetBytes(sDriveLetter);
                // Because UTF-16 output has an even length, this test behaves like the <= 1 test
                // elsewhere and rejects only an empty string.
                if (byteGetDriveLetter == null || byteGetDriveLetter.Length < 2)
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得バッファ作成 データ部書き込みエラー");
                    // The header is already written and nIpcBuffer already set when this returns
                    // false.
                    return false;
                }

                //--- ドライブレターを頭２バイトに格納
                Array.Copy(byteGetDriveLetter, 0, byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2);

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }


        /// <summary>
        /// NTFSドライブ情報取得送信バッファ解析：取得対象ドライブ解析
        /// </summary>
        /// <param name="byteIpcRecvBuf">受信バッファ</param>
        /// <returns>取得対象ドライブ</returns>
        public static string GetNtfsDriveInfo_DriveLetter(byte[] byteIpcRecvBuf)
        {
            // Server-side read of the request's single field. Returns the character with ":\\"
            // appended, e.g. "E:\\". It returns an empty string when the array is null, under 258
            // bytes, or when the read throws.
            try
            {
                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcRecvBuf == null || byteIpcRecvBuf.Length < 258)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブ情報取得 受信IPCメッセージバッファバイト数不足");
                    return "";
                }

                //--- 更新情報取得対象ドライブ
                return Encoding.Unicode.GetString(byteIpcRecvBuf, IPC_COMMON_HEADER_BUF_BYTES, 2)
                                + ":\\";
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return "";
        }



        /// <summary>
        /// IPCメッセージ応答バッファの作成とクライアントへの送信（NTFSドライブ情報取得応答）
        /// </summary>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="sDriveLetter">取得対象ドライブレター</param>
        /// <param name="nMftRecordCount">MFTレコード件数</param>
        /// <param name="nMftSectorBytes">MFTデータ先頭セクタまでのバイト数</param>
        /// <param name="nLastUsn">MFT最新USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <param name="dicMftRecordStoreList">MFTレコード格納位置リスト</param>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数（out）</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool WriteResponseNtfsDriveInfoBuf(long nMessageSeqNo, string sSenderIpcChannel,
                                                        string sDriveLetter,
                                                        int nMftRecordCount, int nMftSectorBytes,
                                                        long nLastUsn, ulong nUsnJournalID,
                                                        SortedDictionary<long, int> dicMftRecordStoreList,
                                                        ref byte[] byteIpcBuffer, ref int nIpcBuffer)
        {
            // Builds the reply carrying a drive's MFT layout. The data region holds the drive
            // character (2), record count (4), bytes to the first MFT sector (4), latest USN (8),
            // journal ID (8) and list entry count (4), then one 12-byte entry per dictionary pair:
            // an 8-byte store position followed by a 4-byte record count. With 3 entries the data
            // size is 30 + 36 = 66, and nIpcBuffer ends at IPC_COMMON_HEADER_BUF_BYTES + 66.
            try
            {
                //--- 出力パラメータ初期化
                nIpcBuffer = 0;

                //--- ドライブレター存在チェック
                if (string.IsNullOrEmpty(sDriveLetter))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得応答バッファ作成 ドライブレター未登録");
                    // An empty drive string stops here. A one-character string passes this test,
                    // but the two-character GetBytes call below then throws and the catch returns
                    // false. For "C:\\" that call writes four bytes, 'C' and ':'. The record count
                    // written next overwrites the ':' bytes, so only 'C' remains, and the count
                    // must keep being written after the drive.
                    return false;
                }


                //--- dicMftRecordStoreListチェック
                if (dicMftRecordStoreList == null)
                {
                    // A null list is replaced locally, so the count and loop below see zero
                    // entries. The parameter is not ref, so the caller's variable is unaffected.
                    dicMftRecordStoreList = new SortedDictionary<long, int>();
                }


                //--- メッセージデータ部バイト数計算(固定長部(30バイト)+MFTレコード格納位置リスト(12バイト*件数))
                int nMftRecordStoreListDataBytes = 0;
                // 30 is the sum of the fixed fields: 2 + 4 + 4 + 8 + 8 + 4.
                nMftRecordStoreListDataBytes = 30
                                                + 12 * dicMftRecordStoreList.Count;



                //-------------------------
                //--- IPC通信共通ヘッダ部
                //-------------------------
                //--- IPC通信共通ヘッダ部作成
                if (!WriteIpcCommonHeaderBuf(MESSAGE_TYPE.RESPONSE_NTFS_DRIVE_INFO,
                                            IPC_COMMON_HEADER_BUF_BYTES + nMftRecordStoreListDataBytes,  //--- メッセージデータバイト数=共通ヘッダ部+取得対象ドライブ(2)+MFTレコード件数(4)+MFTデータ先頭セクタまでのバイト数(4)+MFT最新USN(8)+USNジャーナルＩＤ(8)+MFTレコード格納位置リスト件数(4)+MFTレコード格納位置リスト(12*nMftRecordStoreListCount)
                                            nMessageSeqNo, sSenderIpcChannel,
                                            ref byteIpcBuffer, ref nIpcBuffer))
                {
                    ///--- ログ出力
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得バッファ作成 IPC通信共通ヘッダ部作成エラー");
                    return false;
                }


                //-------------------------
                //--- メッセージデータ部
                //-------------------------
                //***************************
                //--- 取得対象ドライブ
                //***************************
                Encoding.Unicode.GetBytes(sDriveLetter, 0, 2, byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES);


                //***************************
                //--- MFTレコード件数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2, nMftRecordCount);


                //***************************
                //--- MFTデータ先頭セクタまでのバイト数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4, nMftSectorBytes);



                //***************************
                //--- MFT最新USN
                //***************************
                clsByteControl.LongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4, nLastUsn);



                //***************************
                //--- USNジャーナルＩＤ
                //***************************
                clsByteControl.ULongToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4 + 8, nUsnJournalID);



                //***************************
                //--- MFTレコード格納位置リスト件数
                //***************************
                clsByteControl.IntToByte(ref byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4 + 8 + 8, dicMftRecordStoreList.Count);



                //***************************
                //--- MFTレコード格納位置リスト
                //***************************
                int nOffset = IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4 + 8 + 8 + 4;
                // SortedDictionary enumerates by key, so entries go out in ascending position
                // order.
                if (dicMftRecordStoreList.Count > 0)
                {
                    foreach (long nDriveStorePos in dicMftRecordStoreList.Keys)
                    {
                        clsByteControl.LongToByte(ref byteIpcBuffer, nOffset, nDriveStorePos);
                        // Each key is a position and each value a record count. The reader
                        // multiplies the position by the sector byte count written above.
                        clsByteControl.IntToByte(ref byteIpcBuffer, nOffset + 8, dicMftRecordStoreList[nDriveStorePos]);

                        // Example: the first entry occupies header + 30 to header + 41, and the
                        // next starts at header + 42.
                        nOffset += 12;
                    }
                }

                //--- IPCバッファバイト数
                nIpcBuffer = nOffset;

                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// クライアント側のNTFSドライブ情報取得応答バッファ解析（全て）
        /// </summary>
        /// <param name="byteIpcBuffer">IPCバッファ</param>
        /// <param name="nIpcBuffer">IPCバッファバイト数</param>
        /// <param name="nMessageSeqNo">送信時のメッセージシーケンス番号</param>
        /// <param name="sDriveLetter">取得対象ドライブ</param>
        /// <param name="nMftRecordCount">MFTレコード件数</param>
        /// <param name="nMftSectorBytes">MFTデータ先頭セクタまでのバイト数</param>
        /// <param name="nLastUsn">MFT最新USN</param>
        /// <param name="nUsnJournalID">USNジャーナルＩＤ</param>
        /// <param name="dicMftRecordStoreList">MFTレコード格納位置リスト</param>
        /// <returns>True=正常終了、False=エラー発生</returns>
        public static bool AnaryzeResponseNtfsDriveInfoBuf(byte[] byteIpcBuffer, int nIpcBuffer,
                                                        ref long nMessageSeqNo,
                                                        ref string sDriveLetter,
                                                        ref int nMftRecordCount, ref int nMftSectorBytes,
                                                        ref long nLastUsn, ref ulong nUsnJournalID,
                                                        ref SortedDictionary<long, int> dicMftRecordStoreList)
        {
            // Client-side parse of WriteResponseNtfsDriveInfoBuf's reply, which also reshapes the
            // list. Each received position is turned into a byte position by multiplying it by
            // nMftSectorBytes. Each record count is split into chunks of at most
            // GET_MFT_RECORD_MAX_COUNT records, keyed 81920000 bytes apart. No type check is made,
            // and a read past the array end throws so that the catch returns false.
            try
            {
                //--- 出力パラメータ初期化
                sDriveLetter = "";
                nMftRecordCount = 0;
                nMftSectorBytes = 0;
                nLastUsn = 0;
                nUsnJournalID = 0;
                // A fresh dictionary is assigned before any check, so callers never see entries
                // from an earlier call, even when the result is false.
                dicMftRecordStoreList = new SortedDictionary<long, int>();


                //--- 受信バッファチェック(全部受信したかどうかちぇっく)
                if (byteIpcBuffer == null || byteIpcBuffer.Length < nIpcBuffer)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得応答バッファ解析 IPCメッセージバッファ不足エラー : " + nIpcBuffer);
                    return false;
                }


                //----------------------
                //--- IPC通信共通ヘッダ部
                //----------------------
                //--- データバイト数取得
                int nMessageBytes = 0;
                if (!GetRecvMessageBytes(byteIpcBuffer, ref nMessageBytes))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得応答バッファ解析 データバイト数取得エラー : " + nIpcBuffer);
                    return false;
                }


                //--- メッセージシーケンス番号取得
                if (!GetRecvMessageSeqNo(byteIpcBuffer, ref nMessageSeqNo))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSドライブ情報取得応答バッファ解析 メッセージシーケンス番号取得エラー : " + nIpcBuffer);
                    return false;
                }


                //------------------------
                //--- メッセージデータ部
                //------------------------
                //***************************
                //--- 取得対象ドライブ
                //***************************
                sDriveLetter = Encoding.Unicode.GetString(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES, 2)
                                    + ":\\";

                //***************************
                //--- MFTレコード件数
                //***************************
                nMftRecordCount = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2);


                //***************************
                //--- MFTデータ先頭セクタまでのバイト数
                //***************************
                nMftSectorBytes = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4);


                //***************************
                //--- MFT最新USN
                //***************************
                nLastUsn = clsByteControl.ByteToLong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4);


                //***************************
                //--- USNジャーナルＩＤ
                //***************************
                nUsnJournalID = clsByteControl.ByteToULong(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4 + 8);


                //***************************
                //--- MFTレコード格納件数
                //***************************
                int nMftRecordStoreListCount;
                // This count is the writer's dictionary size. The loop below uses it as its bound
                // but also stops at nIpcBuffer.
                nMftRecordStoreListCount = clsByteControl.ByteToInt(byteIpcBuffer, IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4 + 8 + 8);


                //***************************
                //--- MFTレコード格納位置リスト取得
                //***************************
                int nOffset = IPC_COMMON_HEADER_BUF_BYTES + 2 + 4 + 4 + 8 + 8 + 4;
                for (int nCnt = 0; nCnt < nMftRecordStoreListCount; nCnt++)
                {
                    //--- メッセージサイズチェック
                    if (nOffset >= nIpcBuffer)
                    {
                        clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブ情報取得応答バッファ解析 MFTレコード格納位置リスト取得バッファサイズエラー : " + nIpcBuffer);
                        // This is a break, not a return: entries already added stay in the
                        // dictionary and the method still returns true.
                        break;
                    }

                    //--- MFTレコード格納位置（物理セクタ位置）
                    long nDriveSectorPos = clsByteControl.ByteToLong(byteIpcBuffer, nOffset);

                    //--- MFTレコード格納位置のバイト位置
                    long nDriveStorePos = nDriveSectorPos * nMftSectorBytes;


                    //--- MFTレコード取得件数
                    int nMftRecordCnt = clsByteControl.ByteToInt(byteIpcBuffer, nOffset + 8);
                    // Example: sector position 1000 with nMftSectorBytes 4096 gives byte position
                    // 4096000. A count of 0 or less adds nothing for this entry.
                    if (nMftRecordCnt > 0)
                    {
                        //--- 保存件数の計算
                        int nLoopCount = (int)Math.Floor(nMftRecordCnt / 80000d) + 1;

                        // nLoopCount is floor(count / 80000) + 1, so 170000 gives 3 passes and
                        // 50000 gives 1. The running total nStoreRecordCount tells each pass how
                        // many records remain.
                        int nStoreRecordCount = 0;
                        // Each pass stores min(remaining, GET_MFT_RECORD_MAX_COUNT) at the current
                        // position, then moves the position on by 81920000, which is 80000 × 1024.
                        // With a cap of 80000, a count of 170000 at position P yields (P, 80000),
                        // (P + 81920000, 80000) and (P + 163840000, 10000). An exact multiple such
                        // as 160000 still runs 3 passes, and the last one adds a 0-count entry.
                        for (int nLoopCnt = 0; nLoopCnt < nLoopCount; nLoopCnt++)
                        {
                            //--- MFTレコード格納位置リスト件数計算
                            int nStoreMftRecordCount = nMftRecordCnt - nStoreRecordCount;

                            //--- MFTレコード格納件数チェック
                            if (nStoreMftRecordCount > GET_MFT_RECORD_MAX_COUNT)
                            {
                                nStoreMftRecordCount = GET_MFT_RECORD_MAX_COUNT;
                            }

                            //--- データの登録
                            if (dicMftRecordStoreList.ContainsKey(nDriveStorePos))
                            {
                                // A position already present, whether from this entry or an
                                // earlier one, stops splitting this entry; the count check below
                                // then reports the shortfall.
                                clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブ情報取得応答バッファ解析 MFTレコード格納位置リストキー重複エラー : " + nDriveStorePos);
                                break;
                            }
                            // Values are per-chunk counts, so they add up to the received total
                            // only when no duplicate or cap shortfall cut the passes short.
                            dicMftRecordStoreList.Add(nDriveStorePos, nStoreMftRecordCount);

                            //--- ストア件数の更新
                            nStoreRecordCount += nStoreMftRecordCount;

                            //--- MFTレコード格納位置の更新
                            nDriveStorePos += 81920000;
                        }

                        // The totals differ when a duplicate stopped the passes early, or when the
                        // cap is below 80000 so that nLoopCount passes cannot hold every record.
                        // The mismatch is only logged, and the method still returns true.
                        if (nStoreRecordCount != nMftRecordCnt)
                        {
                            clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブ情報取得応答バッファ解析 MFTレコード格納件数登録不一致エラー : " +
                                                                "登録件数=" + nMftRecordCnt +
                                                                "  MFTレコード格納位置リスト格納件数=" + nStoreRecordCount);
                        }


                    }

                    //--- メッセージオフセット更新（1レコード12バイト）
                    nOffset += 12;
                }


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }



        /// <summary>
        /// クライアントPCからの応答送信受信用のIPCメッセージングのメッセージ種類取得
        /// </summary>
        /// <param name="byteIpcRecvBuf">受信IPCバッファ</param>
        /// <returns></returns>
        public static MESSAGE_TYPE GetIpcMessageType(byte[] byteIpcRecvBuf)
        {
            // Maps the first byte of a buffer to a MESSAGE_TYPE value. Each listed type maps to
            // itself and any other byte gives UNKNOWN, so callers can compare against enum members
            // without casting. Only null is screened; an empty array throws at index 0, and the
            // catch also returns UNKNOWN.
            try
            {
                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcRecvBuf == null || byteIpcRecvBuf.Length < 0)
                {
                    return MESSAGE_TYPE.UNKNOWN;
                }

                //--- メッセージ種類判定
                switch (byteIpcRecvBuf[0])  //--- メッセージの先頭は1バイトはメッセージ種類
                {
                    // A message type added to the enum must also be added to this switch, or
                    // buffers of that type are reported as UNKNOWN.
                    case (byte)MESSAGE_TYPE.GET_DRIVE_MFT_DATA:
                        return MESSAGE_TYPE.GET_DRIVE_MFT_DATA;
                    case (byte)MESSAGE_TYPE.RESPONSE_DRIVE_MFT_DATA:
                        return MESSAGE_TYPE.RESPONSE_DRIVE_MFT_DATA;


                    case (byte)MESSAGE_TYPE.GET_NTFS_DRIVE_INFO:
                        return MESSAGE_TYPE.GET_NTFS_DRIVE_INFO;
                    case (byte)MESSAGE_TYPE.RESPONSE_NTFS_DRIVE_INFO:
                        return MESSAGE_TYPE.RESPONSE_NTFS_DRIVE_INFO;


                    case (byte)MESSAGE_TYPE.GET_MFT_RECORD:
                        return MESSAGE_TYPE.GET_MFT_RECORD;
                    case (byte)MESSAGE_TYPE.RESPONSE_MFT_RECORD:
                        return MESSAGE_TYPE.RESPONSE_MFT_RECORD;


                    case (byte)MESSAGE_TYPE.GET_MFT_UPDATE:
                        return MESSAGE_TYPE.GET_MFT_UPDATE;
                    case (byte)MESSAGE_TYPE.RESPONSE_MFT_UPDATE:
                        return MESSAGE_TYPE.RESPONSE_MFT_UPDATE;


                     case (byte)MESSAGE_TYPE.CHECK_HEART_BEAT:
                        return MESSAGE_TYPE.CHECK_HEART_BEAT;
                     case (byte)MESSAGE_TYPE.RESPONSE_HEART_BEAT:
                        return MESSAGE_TYPE.RESPONSE_HEART_BEAT;

                    case (byte)MESSAGE_TYPE.GET_SERVER_VERSION:
                        return MESSAGE_TYPE.GET_SERVER_VERSION;
                    case (byte)MESSAGE_TYPE.RESPONSE_SERVER_VERSION:
                        return MESSAGE_TYPE.RESPONSE_SERVER_VERSION;


                    case (byte)MESSAGE_TYPE.ERROR_RESPONSE:
                        return MESSAGE_TYPE.ERROR_RESPONSE;


                    case (byte)MESSAGE_TYPE.SERVICE_CANCEL:
                        return MESSAGE_TYPE.SERVICE_CANCEL;


                    default:
                        return MESSAGE_TYPE.UNKNOWN;
                }
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return MESSAGE_TYPE.UNKNOWN;
        }





        /// <summary>
        /// IPCメッセージ送信バッファの作成とサーバクライアント間の送信（共通ヘッダ部）
        /// </summary>
        /// <param name="messageType">メッセージ種類</param>
        /// <param name="nMessageBytes">メッセージデータバイト数</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <param name="sSenderIpcChannel">送信元IPCチャネル番号</param>
        /// <param name="byteIpcMessageBuffer">送信バッファ</param>
        /// <param name="nIpcMessageBufferBytes">通信バッファ使用バイト数(out)</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        private static bool WriteIpcCommonHeaderBuf(MESSAGE_TYPE messageType, int nMessageBytes, long nMessageSeqNo,
                                                    string sSenderIpcChannel,
                                                    ref byte[] byteIpcMessageBuffer, ref int nIpcMessageBufferBytes)
        {
            // Writes the header every builder shares and sizes the buffer. The header holds the
            // type at byte 0, nMessageBytes as a 4-byte integer at 1, the sequence number as 8
            // bytes at 5, the channel's UTF-16 byte count as one byte at 13, and the channel text
            // from 14. On success the count output is IPC_COMMON_HEADER_BUF_BYTES + nMessageBytes,
            // which several callers then overwrite with the smaller size they actually fill.
            try
            {
                //*******************************
                //---  送信バッファチェック、作成
                //*******************************
                if (byteIpcMessageBuffer == null || byteIpcMessageBuffer.Length < (IPC_COMMON_HEADER_BUF_BYTES + nMessageBytes))
                {
                    // A buffer that is already large enough is reused without clearing. Bytes from
                    // a previous message therefore remain beyond the fields this call and its
                    // caller write, and readers rely on the length and count fields rather than on
                    // zeros. Example: reusing a 600-byte buffer for a 300-byte message leaves
                    // bytes 300 to 599 as they were.
                    byteIpcMessageBuffer = new byte[IPC_COMMON_HEADER_BUF_BYTES + nMessageBytes];
                }


                //*******************************
                //---  Byteへの変換
                //*******************************
                byte[] byteIpcSenderIpcChannel = Encoding.Unicode.GetBytes(sSenderIpcChannel);



                //*******************************
                //--- 送信バッファ共通ヘッダ部作成
                //*******************************
                //--- メッセージ種類
                byteIpcMessageBuffer[0] = (byte)messageType;

                //--- メッセージバイト数
                clsByteControl.IntToByte(ref byteIpcMessageBuffer, 1, nMessageBytes);

                //--- メッセージシーケンス番号
                clsByteControl.LongToByte(ref byteIpcMessageBuffer, 5, nMessageSeqNo);

                //--- メッセージ送信元IPCチャネル
                byteIpcMessageBuffer[13] = (byte)byteIpcSenderIpcChannel.Length;
                // The channel length is cast to a byte, so the encoded channel must stay under 256
                // bytes (127 characters). The copy must also end before
                // IPC_COMMON_HEADER_BUF_BYTES, where data fields begin. Example: a 6-character
                // channel stores 12 at byte 13 and occupies bytes 14 to 25. A null channel makes
                // GetBytes throw, and the method returns false.
                Array.Copy(byteIpcSenderIpcChannel, 0,
                                byteIpcMessageBuffer, 14, byteIpcSenderIpcChannel.Length);


                //*******************************
                //--- 通信バッファ共通ヘッダ部作成
                //*******************************
                nIpcMessageBufferBytes = IPC_COMMON_HEADER_BUF_BYTES + nMessageBytes;


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ受信バッファからメッセージシーケンス番号の取得
        /// </summary>
        /// <param name="byteIpcRecvBuf">受信バッファ</param>
        /// <param name="nMessageSeqNo">メッセージシーケンス番号</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool GetRecvMessageSeqNo(byte[] byteIpcRecvBuf, ref long nMessageSeqNo)
        {
            // Reads the 8-byte sequence number that WriteIpcCommonHeaderBuf placed at offset 5.
            // The output is left untouched when the buffer is null or shorter than the header.
            try
            {
                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcRecvBuf == null || byteIpcRecvBuf.Length < IPC_COMMON_HEADER_BUF_BYTES)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信IPCメッセージバッファバイト数不足");
                    return false;
                }


                //--- メッセージシーケンス番号
                nMessageSeqNo = clsByteControl.ByteToLong(byteIpcRecvBuf, 5);


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }




        /// <summary>
        /// IPCメッセージ受信バッファから送信元IPCチャネルの取得
        /// </summary>
        /// <param name="byteIpcRecvBuf">受信バッファ</param>
        /// <returns>送信元IPCチャネル</returns>
        public static string GetRecvSenderIpcChannel(byte[] byteIpcRecvBuf)
        {
            // Recovers the sender channel from the header: the byte at 13 gives its UTF-16 byte
            // count, and the text starts at 14. A count of 0, a short buffer and a read that
            // throws all yield an empty string, so "" cannot be told apart from an empty channel.
            try
            {
                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcRecvBuf == null || byteIpcRecvBuf.Length < IPC_COMMON_HEADER_BUF_BYTES)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信IPCメッセージバッファバイト数不足");
                    return "";
                }

                //--- 送信元IPCチャネルのバイト数
                byte dataBytes = byteIpcRecvBuf[13];

                //--- 送信元IPCチャネル
                string sSenderIpcChannel = "";
                if (dataBytes > 0)
                {
                    // Example: a count byte of 12 decodes bytes 14 to 25 as six characters.
                    sSenderIpcChannel = Encoding.Unicode.GetString(byteIpcRecvBuf, 14, dataBytes);  //--- メッセージ送信元IPCチャネルの開始位置14でオフセットして受け取る
                }

                //--- 送信元IPCチャネル
                return sSenderIpcChannel;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return "";
        }




        /// <summary>
        /// クライアント側での受信メッセージ種別ごとの受信
        /// </summary>
        /// <param name="byteIpcRecvBuf">受信バッファ</param>
        /// <param name="nMessageBytes">メッセージ格納バイト数</param>
        /// <returns>True=正常終了、False=異常終了</returns>
        public static bool GetRecvMessageBytes(byte[] byteIpcRecvBuf, ref int nMessageBytes)
        {
            // Reads the 4-byte value at offset 1. That field means different things per message:
            // the declared data size for most, and the version text's byte count for the version
            // and heartbeat replies. The output is left unchanged on failure.
            try
            {
                //--- 受信IPCメッセージバッファバイト数チェック
                if (byteIpcRecvBuf == null || byteIpcRecvBuf.Length < IPC_COMMON_HEADER_BUF_BYTES)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "受信IPCメッセージバッファバイト数不足");
                    return false;
                }


                //--- 送信バイト数
                nMessageBytes = clsByteControl.ByteToInt(byteIpcRecvBuf, 1);


                //--- 正常終了
                return true;
            }
            catch (Exception e)
            {
                //--- スタックトレース
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                //--- ログ出力
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
            }

            //--- 異常終了
            return false;
        }

    }
}
