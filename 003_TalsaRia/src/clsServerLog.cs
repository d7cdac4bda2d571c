/*
 * Builds a log directory under the user's roaming application data folder, from fixed subfolder
 * names each followed by the platform separator, and hands it to clsLogger.SetLogPath with the
 * file-name pattern, level limit and day count. If that setup throws, the exception is logged
 * through clsLogger.WriteLog instead of reaching the caller.
 */
using System;
using System.Diagnostics;

using common;

namespace TalsaRia {
    public class clsServerLog {
        /// <summary>
        /// Passed unformatted; this class never fills the {0} placeholder.
        /// </summary>
        private const string SERVER_LOG_FORMAT = "TalsaRia_{0}.log";
        private const int GARBAGE_LOG_DAYS = 7;

        /// <summary>
        /// ログ管理インスタンスを生成します
        /// </summary>
        /// <param name="logLevelLimit">制限するログレベル</param>
        public clsServerLog(LogLevel logLevelLimit = LogLevel.INFORMATION) {
            try {
                // The path ends in a separator, so anything appended to it lands inside the log
                // folder.
                clsLogger.SetLogPath(
                                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                    System.IO.Path.DirectorySeparatorChar +
                                    "Northwind Apps" +
                                    System.IO.Path.DirectorySeparatorChar +
                                    "kodama Search" +
                                    System.IO.Path.DirectorySeparatorChar +
                                    "log" +
                                    System.IO.Path.DirectorySeparatorChar,
                                    SERVER_LOG_FORMAT,
                                    logLevelLimit,
                                    GARBAGE_LOG_DAYS
                );

            } catch (Exception ex) {
                // Captures the constructor's own call stack, which is added after the exception's
                // throw-site trace.
                StackTrace ST = new StackTrace();

                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + ST.ToString());

            }
        }

        /// <summary>
        /// ログ管理インスタンスを削除します
        /// </summary>
        ~clsServerLog() {

        }

    }
}
