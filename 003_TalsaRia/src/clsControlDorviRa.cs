/*
 * Checks that a process named DorviRa is running and, if it is not, polls once a second for up to
 * 60 seconds for it to appear. The single static method returns true when the process is found and
 * false otherwise, putting a text from the program's message table into the ref message. Any
 * exception is logged with the current stack trace and also yields false.
 */
using System;
using common;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace TalsaRia
{
    public class clsControlDorviRa
    {
        private const string DORVIRA_NAME = "DorviRa";

        public static bool CheckDorviRa(ref string sErrorMessage)
        {
            try
            {
                // Cleared first so a caller that gets true also sees an empty message.
                sErrorMessage = "";

                // こだま検索サービスプロセスチェック
                if (Process.GetProcessesByName(DORVIRA_NAME).Length == 0)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION
                                        , "こだま検索サービスプロセス未実行のため、60秒まで待機");

                    // 60秒間待機
                    bool bFound = false;
                    // Blocks the calling thread: at most 60 sleeps of one second each before
                    // giving up.
                    for (int iCount = 0; iCount < 60; iCount++)
                    {
                        Thread.Sleep(1000);

                        if (Process.GetProcessesByName(DORVIRA_NAME).Length > 0)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING
                                                , "こだま検索サービス起動");
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound == false)
                    {
                        sErrorMessage = Program.messsageData.GetMessage("ERROR_RUNNIG_SERVICE");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Captures the stack at the catch site, logged after the exception's own trace.
                var st = new System.Diagnostics.StackTrace();

                clsLogger.WriteLog(LogLevel.ERROR
                                    , "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }
    }
}
