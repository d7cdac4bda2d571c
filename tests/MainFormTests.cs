using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalsaRia;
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
        public void Start_BuildsTrayMenu_ExitSavesSettings()
        {
            string sConfigDir = Path.Combine(Path.GetTempPath(), "main_" + Guid.NewGuid().ToString("N"));
            AppDomain domain = AppDomain.CreateDomain("TalsaRia", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var probe = (MainFormProbe)domain.CreateInstanceAndUnwrap(typeof(MainFormProbe).Assembly.FullName, typeof(MainFormProbe).FullName);
                string[][] result = probe.Run(sConfigDir);
                Assert.Equal(result[1], result[0]);
                Assert.Equal(8, result[0].Length);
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
        /// <summary>Runs frmMain until its Load has built the tray menu, then exits it as the menu's Exit does; returns the menu texts and the expected texts</summary>
        public string[][] Run(string sConfigDir)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sConfigDir);
            string[] menu = null;
            string[] expected = null;
            var thread = new Thread(() =>
            {
                var form = new frmMain(false);
                form.Load += (s, e) =>
                {
                    var strip = (ContextMenuStrip)typeof(frmMain).GetField("TaskBarMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    menu = strip.Items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text).ToArray();
                    expected = new[] { "TASKBAR_MENU_SEARCH_WINDOW_OPEN", "-", "TASKBAR_MENU_SETTING_DIALOG", "TASKBAR_MENU_DRIVE_INFO_OPEN", "-", "TASKBAR_MENU_ABOUT_DIALOG", "-", "TASKBAR_MENU_EXIT" }
                        .Select(k => k == "-" ? k : Program.messsageData.GetMessage(k)).ToArray();
                    form.BeginInvoke(new Action(form.Close));
                };
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join(60000);
            return new[] { menu, expected };
        }
    }
}
