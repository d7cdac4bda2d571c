/*
 * Writes timestamped log lines for the whole process through one lazily created writer. Callers
 * use clsLogger.WriteLog. The writer formats each line and echoes some levels to the console. Once
 * SetLogPath has set a file, it appends lines that pass the level limit to an in-memory buffer. A
 * timer started by the first buffered line flushes the buffer to the file about ten seconds later
 * and then stops. The buffer is also flushed on a day change, at process exit and in the writer's
 * finalizer. thisLock serializes writes and flushes across caller threads and the timer thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.VisualBasic;

namespace common
{
    /// <summary>ログ出力クラス</summary>
    public static class clsLogger
    {
        /// <summary>ログ出力インスタンス</summary>
        private static clsLogWriter logWriter = null;

        /// <summary>
        /// Guards creating the writer, every write call and the flushes on the timer thread.
        /// </summary>
        private static object thisLock = new object();
        /// <summary>ログレベル指定のログ出力を行う
        /// </summary>
        /// <param name="logLevel">ログ出力を行うログレベル</param>
        /// <param name="sFormat">文字列</param>
        /// <param name="objLogArg">ログ引数</param>
        public static void WriteLog(LogLevel logLevel, string sFormat, params object[] objLogArg)
        {
            try
            {
                // Creating the writer inside the lock means concurrent first calls still produce a
                // single writer.
                lock (thisLock)
                {
                    //アプリケーションログクラスの初期化
                    if (logWriter == null)
                    {
                        // logWriter is assigned before SetLogLevel runs because SetLogLevel logs
                        // through this same method. The nested call finds the writer already set,
                        // and because the lock is reentrant for the same thread, it does not
                        // block.
                        logWriter = new clsLogWriter();
                        logWriter.SetLogLevel(LogLevel.LOG);
                    }

                    switch (logLevel)
                    {
                        // NO drops the message. DEBUG and any other level not listed fall through
                        // to default and are never forwarded, whatever limit the writer has.
                        case LogLevel.NO:
                            return;
                        case (LogLevel.LOG):
                        case (LogLevel.INFORMATION):
                        case (LogLevel.WARNING):
                        case (LogLevel.ERROR):
                        case (LogLevel.CRITICAL):
                        case (LogLevel.EXCEPTION):
                            //ログ出力
                            logWriter.WriteLog(logLevel, sFormat, objLogArg);
                            break;
                        default:
                            //未対応ログレベル
                            //対応無し
                            break;
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                return;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }
        /// <summary>
        /// sLogFolder is joined to sLogFileFormat without a separator, so it must end with one.
        /// sLogFileFormat may contain {0}, which becomes the current date as yyyyMMdd. Returns the
        /// resolved file path, or an empty string when the path could not be set or an exception
        /// was thrown.
        /// </summary>
        public static string SetLogPath(string sLogFolder, string sLogFileFormat, LogLevel LimitLogLevel, int nGarbageDays = -1)
        {
            try
            {
                //アプリケーションログクラスの初期化
                if (logWriter == null)
                {
                    logWriter = new clsLogWriter();
                }

                //ログフォダ作成
                if (!Directory.Exists(sLogFolder))
                {
                    //フォルダが存在しない場合は作成
                    Directory.CreateDirectory(sLogFolder);
                }
                //ログファイル出力場所ログファイル名セット
                string sRet = logWriter.SetPath(sLogFolder + sLogFileFormat);
                // Set after the path, so the level announcement written by SetLogLevel can already
                // reach the new file if it passes the new limit.
                logWriter.SetLogLevel(LimitLogLevel);
                

                //過去ログ整理
                if (nGarbageDays >= 1)
                {
                    // Cleanup runs only for a positive day count. The default of -1 keeps all old
                    // files.
                    GarbageLogFile(sLogFolder, sLogFileFormat, nGarbageDays);
                }
                return sRet;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return "";
            }
        }
        /// <summary>ログファイルの整理を行う
        /// </summary>
        /// <param name="sLogFolder">ログフォルダ</param>
        /// <param name="sLogFileFormat">ログファイルフォーマット</param>
        /// <param name="nGarbageDays">整理する日付</param>
        /// <returns>成功・失敗</returns>
        private static bool GarbageLogFile(string sLogFolder, string sLogFileFormat, int nGarbageDays)
        {
            try
            {
                // Builds the set of full paths to keep: today and the nGarbageDays - 1 days before
                // it, so with 3, today, yesterday and the day before are kept. Paths are compared
                // as exact, case-sensitive strings built from the same sLogFolder text that
                // GetFiles receives.
                HashSet<string> emitFileName = new HashSet<string>();
                for (int i = 0; i < nGarbageDays; i++)
                {
                    emitFileName.Add(sLogFolder + string.Format(sLogFileFormat, System.DateTime.Now.AddDays(i * -1).ToString("yyyyMMdd")));
                }
                // Eight ? wildcards stand in for the yyyyMMdd part, so any dated file of this
                // format matches. The search includes subfolders, and their files never match a
                // kept path, so they are deleted as well.
                foreach (string sFindPath in System.IO.Directory.GetFiles(sLogFolder, string.Format(sLogFileFormat, "????????"), SearchOption.AllDirectories))
                {
                    if (emitFileName.Contains(sFindPath) == false)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "過去ログガベージ処理 : " + sFindPath + " 削除");
                        // Files are sent to the recycle bin instead of being removed outright, and
                        // only error dialogs can appear.
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(sFindPath, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + t.ToString());
                return false;
            }
        }

        /// <summary>
        /// Holds the current file path, the level limit and the pending text. Its buffer is touched
        /// under thisLock by clsLogger.WriteLog, the timer callback and the process-exit handler.
        /// </summary>
        private class clsLogWriter
        {
            // About Wait for check the Second

            private const int WAIT_SECOND = 10;		// wait for check the Second
            /// <summary>
            /// Null when no flush is pending. WriteLog starts the timer and ThreadWriteTimer
            /// disposes it on its first tick, so it acts as a one-shot delay.
            /// </summary>
            private System.Threading.Timer timerFileWrite;

            // End about Wait for check the Second

            private string sLogPath = "";             // logwriter object's member
            /// <summary>
            /// The unformatted path is kept so the dated file name can be recomputed when the day
            /// changes.
            /// </summary>
            private string sLogPathFormat = "";       // logwriter logpath format
            private DateTime dtLastWriteDateTime = DateTime.Now;              // logwriter object's member

            // About produce log message

            private LogLevel logLevelNow = LogLevel.LOG; // loglevel

            /// <summary>
            /// Scratch text for the line being built; it is reset to empty after each write.
            /// </summary>
            private string sLogString = ""; // produce log message

            /// <summary>
            /// Day of the month (1 to 31) of the file currently named by sLogPath; -1 until SetPath
            /// succeeds.
            /// </summary>
            private int nOutputDay = -1;            // Date of output log
            /// <summary>
            /// Lines waiting to be appended to the file. A new builder replaces it only after a
            /// successful write.
            /// </summary>
            private StringBuilder sLogBuffer = new StringBuilder();

            // End about produce log message

            // コンストラクタ（プロセス終了時にバッファの未記録分をファイルへ転記する）
            public clsLogWriter()
            {
                // The handler captures this instance, so the static event keeps the writer
                // reachable for the rest of the process. It flushes under thisLock because the
                // timer thread may be flushing at the same moment.
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => { lock (thisLock) { this.FlushLogFile(); } };
            }

            // デストラクタ
            ~clsLogWriter()
            {
                try
                {

                    // The timer is disposed first so that no further ticks are scheduled while the
                    // finalizer flushes. This path does not take thisLock.
                    timerFileWrite?.Dispose();
                    timerFileWrite = null;
                    // Lines still in the buffer are written here or at process exit; on a hard
                    // exit they are lost.
                    this.FlushLogFile();

                }
                catch (Exception ex)
                {
                    System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                    clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + t.ToString());
                }
            }
            /// <summary>
            /// Log write method. Compound argument is acceptable. 
            /// Level restriction is done based on the PublicEnum.LogLevel 
            /// Include Date field and Loglevel field.
            /// </summary>
            /// <param name="logLevel">Loglevel in LogLevel object</param>
            /// <param name="sFormat">format of log string</param>
            /// <param name="objLogArg">value of log string</param>
            public void WriteLog(LogLevel logLevel, string sFormat, params object[] objLogArg)
            {
                try
                {


                    // 出力するログの編集

                    this.sLogString = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "." + string.Format("{0:D3}", DateTime.Now.Millisecond);

                    // Level tags are padded to the same width so messages line up. A line reads as
                    // the date and time with milliseconds, then a tag such as " : INFO      : ",
                    // then the text.
                    switch (logLevel)
                    {
                        case (LogLevel.LOG):
                            this.sLogString = this.sLogString + " : LOG       : ";
                            break;
                        case (LogLevel.INFORMATION):
                            this.sLogString = this.sLogString + " : INFO      : ";
                            break;
                        case (LogLevel.WARNING):
                            this.sLogString = this.sLogString + " : WARNING   : ";
                            break;
                        case (LogLevel.ERROR):
                            this.sLogString = this.sLogString + " : ERROR     : ";
                            break;
                        case (LogLevel.CRITICAL):
                            this.sLogString = this.sLogString + " : CRITICAL  : ";
                            break;
                        case (LogLevel.EXCEPTION):
                            this.sLogString = this.sLogString + " : EXCEPTION : ";
                            break;
                        case (LogLevel.DEBUG):
                            this.sLogString = this.sLogString + " : DEBUG     : ";
                            break;
                        default:
                            this.sLogString = this.sLogString + " : ";
                            break;
                    }
                    // Arguments trigger string.Format. Without them, sFormat is appended as it is,
                    // so braces in a plain message stay literal and cannot cause a
                    // FormatException.
                    if ((objLogArg != null) && (objLogArg.Length >= 1))
                    {
                        this.sLogString = this.sLogString + string.Format(sFormat, objLogArg);
                    }
                    else
                    {
                        this.sLogString = this.sLogString + sFormat;
                    }

                    // コンソールに表示

                    if ((logLevel == LogLevel.ERROR)
                       || (logLevel == LogLevel.CRITICAL)
                       || (logLevel == LogLevel.EXCEPTION)
                       || (logLevel == LogLevel.LOG)
                    )
                    {
                        // Only LOG, ERROR, CRITICAL and EXCEPTION reach the console. They appear
                        // there even when no file path is set or when the level limit keeps them
                        // out of the file.
                        Console.WriteLine(sLogString);
                    }

                    // ファイルに出力
                    if ((!string.IsNullOrEmpty(sLogPath))&& ((int)logLevel >= (int)logLevelNow) && (logLevel != 0))
                    {
                        //ログバッファの未記録分をファイルへ転記
                        if (nOutputDay != DateTime.Now.Day)
                        {
                            // nOutputDay holds a day of the month, so any change of date,
                            // including a change of month, is detected. The lines already buffered
                            // belong to the old day, so they are flushed to the old file before
                            // SetPath switches the path to the new date.
                            this.FlushLogFile();
                            SetPath(this.sLogPathFormat);
                        }
                        // The line is only buffered here. The file is written later by the timer
                        // or by another flush.
                        sLogBuffer.AppendLine(sLogString);
                        dtLastWriteDateTime = DateTime.Now;
                        if (timerFileWrite == null)
                        {
                            TimerCallback timerDelegate = new TimerCallback(ThreadWriteTimer);
                            // Due time and period are both ten seconds, but the callback disposes
                            // the timer on its first run. Buffered lines are therefore flushed
                            // about ten seconds after the first line buffered since the previous
                            // flush.
                            timerFileWrite = new System.Threading.Timer(timerDelegate, null, WAIT_SECOND*1000, WAIT_SECOND*1000);
                        }
                    }
                    sLogString = "";
                }
                catch (ThreadAbortException ex)
                {
                    return;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                }
            }

            /// <summary>
            /// ログ出力場所＆ログファイル名セット
            /// </summary>
            /// <param name="sFormatPath"></param>
            public string SetPath(string sFormatPath)
            {
                try
                {
                    if (string.IsNullOrEmpty(sFormatPath))
                    {
                        return "";
                    }
                    // The folder must already exist. When it does not, or the argument is empty,
                    // the previous path and day are left as they were and an empty string is
                    // returned.
                    if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(sFormatPath)))
                    {
                        //ログファイル出力先が未生成の場合は中断
                        return "";
                    }
                    string sOutPutPath = sFormatPath;
                    // Example: a format ending in app_{0}.log becomes app_ followed by today's
                    // yyyyMMdd and .log. A format without {0} names one file that is used every
                    // day.
                    if (sFormatPath.Contains("{0}"))
                    {
                        sOutPutPath = string.Format(sFormatPath, System.DateTime.Now.ToString("yyyyMMdd"));
                    }
                    nOutputDay = System.DateTime.Now.Day;
                    sLogPath = sOutPutPath;
                    sLogPathFormat = sFormatPath;
                    return sOutPutPath;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                    return "";
                }
            }

            /// <summary>ログ出力レベルの設定を行う</summary>
            /// <param name="LimitLogLevel">出力レベル</param>
            /// <returns>成功・失敗を返す</returns>
            public bool SetLogLevel(LogLevel LimitLogLevel)
            {
                try
                {
                    // WriteLog compares this limit numerically: a level is written to the file
                    // when its value is at least this one and is not zero.
                    logLevelNow = LimitLogLevel;

                    // The announcement goes through clsLogger.WriteLog at INFORMATION, so it is
                    // itself filtered by the limit just set.
                    switch (logLevelNow)
                    {
                        case (LogLevel.LOG):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : LOG");
                            break;
                        case (LogLevel.INFORMATION):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : INFORMATION");
                            break;
                        case (LogLevel.WARNING):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : WARNING");
                            break;
                        case (LogLevel.ERROR):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : ERROR");
                            break;
                        case (LogLevel.CRITICAL):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : CRITICAL");
                            break;
                        case (LogLevel.EXCEPTION):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : EXCEPTION");
                            break;
                        case (LogLevel.DEBUG):
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ログレベル設定 : DEBUG");
                            break;
                        default:
                            clsLogger.WriteLog(LogLevel.WARNING, "未対応ログレベル設定 : " + logLevelNow.ToString());
                            break;
                    }
                    return true;

                }
                catch (Exception ex)
                {
                    System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                    return false;
                }
            }

            /// <summary>ログファイル出力を行うためのスレッドメソッド</summary>
            /// <param name="state">スレッドに渡す変数</param>
            private void ThreadWriteTimer(object state)
            {
                try
                {
                    // The flush and the timer disposal happen under the same lock as WriteLog. A
                    // WriteLog that runs afterwards finds timerFileWrite null and starts a fresh
                    // timer for its lines.
                    lock (thisLock)
                    {
                        this.FlushLogFile();
                        timerFileWrite?.Dispose();
                        timerFileWrite = null;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                }
            }
            private void FlushLogFile()
            {
                try
                {
                    // Nothing happens without a path or without pending text.
                    if ((!string.IsNullOrEmpty(sLogPath)) && (sLogBuffer.Length > 0))
                    {
                        //ログバッファをファイルへ追記する
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(sLogPath, true, System.Text.Encoding.Unicode))
                        {
                            // Appends in UTF-16 (Encoding.Unicode). The buffer is replaced only
                            // after the write call returns.
                            sw.Write(sLogBuffer);
                            sLogBuffer = new StringBuilder();
                        }
                    }
                }
                catch (IOException ex)
                {
                    return;   //使用中の場合はバッファを残し次回出力する
                }
                catch (Exception ex)
                {
                    // Other failures before the buffer is replaced also keep it, so those lines
                    // are retried on the next flush.
                    return;
                }

            }
        }
    }
}
