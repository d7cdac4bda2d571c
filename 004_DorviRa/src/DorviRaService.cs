/*
 * Runs as a service whose start creates an IPC terminal and starts it, and whose stop stops it and
 * drops it. The terminal field is the only state shared by OnStart and OnStop. Failures are only
 * logged: OnStart still returns normally, so the service keeps running without IPC.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;

using common;
using TorriLia;

namespace DorviRa
{
    /// <summary>
    /// DorviRaサービス（IPC通信の開始・停止）
    /// </summary>
    public class DorviRaService : ServiceBase
    {
        /// <summary>
        /// IPC通信管理
        /// </summary>
        private clsIpcTerminal ipcTerminal = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DorviRaService()
        {
            this.ServiceName = APP_STRING.SERVICE_NAME;
        }

        /// <summary>
        /// サービス開始
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                clsLogger.WriteLog(LogLevel.INFORMATION, "サービス開始 : " + this.ServiceName);
                ipcTerminal = new clsIpcTerminal();
                // On a false return the terminal stays assigned, so OnStop still calls stop on it.
                if (ipcTerminal.start() == false)
                {
                    clsLogger.WriteLog(LogLevel.CRITICAL, "IPC通信開始エラー");
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the start counts as successful; the extra
                // StackTrace logs this handler's own call stack.
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }

        /// <summary>
        /// サービス停止
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                clsLogger.WriteLog(LogLevel.INFORMATION, "サービス停止 : " + this.ServiceName);
                // The field is still null if OnStart threw before it was assigned.
                if (ipcTerminal != null)
                {
                    ipcTerminal.stop();
                    // Clearing the field stops a second OnStop from calling stop again.
                    ipcTerminal = null;
                }
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
            }
        }
    }
}
