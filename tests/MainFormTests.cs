using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using common;
using TalsaRia;
using TorriLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// frmMain started as Program.Main starts it. It runs in its own AppDomain, so that the MFT
    /// worker it starts (which waits for the service) ends with the domain.
    /// </summary>
    public class MainFormTests
    {
        [Fact]
        public void Start_BuildsTrayMenu_CommandMessagesOpenSearchAndExit_ExitSavesSettings()
        {
            string sConfigDir = Path.Combine(Path.GetTempPath(), "main_" + Guid.NewGuid().ToString("N"));
            AppDomain domain = AppDomain.CreateDomain("TalsaRia", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var probe = (MainFormProbe)domain.CreateInstanceAndUnwrap(typeof(MainFormProbe).Assembly.FullName, typeof(MainFormProbe).FullName);
                string[][] result = probe.Run(sConfigDir);
                Assert.Equal(result[1], result[0]);
                Assert.Equal(8, result[0].Length);
                // FindWindowEx("talsaria") is frmMain's Handle; command 1 opened the search window; command 99 ended the message loop
                Assert.Equal(new[] { "True", "True", "True" }, result[2]);
                Assert.NotEmpty(Directory.GetFiles(sConfigDir, "ServerSetting.xml", SearchOption.AllDirectories));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    public class MainFormProbe : MarshalByRefObject
    {
        /// <summary>Runs frmMain until its Load has built the tray menu, then posts it the command messages as another program does (1: open the search window, 99: exit);
        /// returns the menu texts, the expected texts and { found window is frmMain, search window opened, message loop ended }</summary>
        public string[][] Run(string sConfigDir)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sConfigDir);
            string[] menu = null;
            string[] expected = null;
            bool bFound = false, bOpened = false;
            var thread = new Thread(() =>
            {
                var form = new frmMain(false);
                form.Load += (s, e) =>
                {
                    var strip = (ContextMenuStrip)typeof(frmMain).GetField("TaskBarMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    menu = strip.Items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text).ToArray();
                    expected = new[] { "TASKBAR_MENU_SEARCH_WINDOW_OPEN", "-", "TASKBAR_MENU_SETTING_DIALOG", "TASKBAR_MENU_DRIVE_INFO_OPEN", "-", "TASKBAR_MENU_ABOUT_DIALOG", "-", "TASKBAR_MENU_EXIT" }
                        .Select(k => k == "-" ? k : Program.messsageData.GetMessage(k)).ToArray();
                    // the search window that Load may open by the setting is closed first, so that command 1 is what opens it
                    foreach (Form open in Application.OpenForms.OfType<frmSearchWindow>().ToArray()) open.Close();
                    IntPtr hWnd = IntPtr.Zero;
                    var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
                    timer.Tick += (s2, e2) =>
                    {
                        if (hWnd == IntPtr.Zero)
                        {
                            hWnd = clsWinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "talsaria");
                            bFound = hWnd == form.Handle;
                            clsWinAPI.PostMessage(hWnd, clsSearchDatabaseMessage.KODAMA_COMMAND_MESSAGE, 1, 0);
                        }
                        else if (frmSearchWindow.IsShow())
                        {
                            timer.Stop();
                            bOpened = true;
                            clsWinAPI.PostMessage(hWnd, clsSearchDatabaseMessage.KODAMA_COMMAND_MESSAGE, 99, 0);
                        }
                    };
                };
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            bool bEnded = thread.Join(60000);
            return new[] { menu, expected, new[] { bFound.ToString(), bOpened.ToString(), bEnded.ToString() } };
        }
    }
}
