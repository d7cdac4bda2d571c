/*
 * Entry point: it sets the log path and level with a seven passed as the last argument, logs the
 * start arguments, then hands a new DorviRaService to ServiceBase.Run.
 */
using System;
using System.IO;
using System.ServiceProcess;

using common;

namespace DorviRa
{
    /// <summary>
    /// サービスのエントリポイント
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// サービスのメイン エントリ ポイント
        /// </summary>
        public static void Main(string[] args)
        {
            // ログ出力先の設定（TalsaRiaと同じログフォルダ）
            clsLogger.SetLogPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar
                                 + "Northwind Apps" + Path.DirectorySeparatorChar + "kodama Search" + Path.DirectorySeparatorChar
                                 + "log" + Path.DirectorySeparatorChar,
                                 "DorviRa_{0}.log", LogLevel.INFORMATION, 7);
            clsLogger.WriteLog(LogLevel.INFORMATION, "DorviRa 起動 : 引数=" + string.Join(" ", args));

            // The logger is set up before this call because OnStart and OnStop write to it.
            ServiceBase.Run(new DorviRaService());
        }
    }
}
