using System;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalsaRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// frmUpdateCheck against the update server's stand-in (stubs/update_server.py), reached as
    /// the HTTP proxy of the address in the code.
    /// </summary>
    public class UpdateCheckTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"));
        private Process server;

        public void Dispose()
        {
            if (server != null && !server.HasExited) { server.Kill(); server.WaitForExit(); }
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        // Serves versionFile as the version file (null: the server is stopped) and runs one check
        // on a UI thread until its download completes; returns the dialog's texts.
        private string[] RunCheck(bool bManual, string versionFile)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            if (versionFile != null)
            {
                // the version file's path as the fixed address in frmUpdateCheck.cs names it
                string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../"));
                string urlPath = Regex.Match(File.ReadAllText(root + "003_TalsaRia/src/frmUpdateCheck.cs"), @"sDownloadFilePath = ""http://[^/]+/([^""]+)""").Groups[1].Value;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, urlPath)));
                File.WriteAllText(Path.Combine(dir, urlPath), versionFile);
                string script = root + "stubs/update_server.py";
                server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" \"" + dir + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
                server.StandardOutput.ReadLine();   // "serving ..." once it listens
            }
            // What http_proxy=http://127.0.0.1:PORT sets up for the program (read once per process).
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);

            string[] texts = null;
            var ui = new Thread(() =>
            {
                var loop = new LoopContext();
                SynchronizationContext.SetSynchronizationContext(loop);
                Program.mainData = new clsMainData();
                Program.messsageData = new clsMessage();
                Program.messsageData.LoadMessageFile(Program.mainData.GetSettingMessageFilePath());
                Program.mainData.SetNextUpdateInfoSkipFlag(false);
                WindowsFormsSynchronizationContext.AutoInstall = false;   // else the form puts Mono's in place of loop
                var form = new frmUpdateCheck(bManual);
                WindowsFormsSynchronizationContext.AutoInstall = true;
                var watch = Stopwatch.StartNew();
                while (frmUpdateCheck.IsRunUpdateCheck() && watch.Elapsed.TotalSeconds < 30) { Application.DoEvents(); loop.RunPosted(); Thread.Sleep(10); }
                Func<string, Control> ctl = name => (Control)typeof(frmUpdateCheck).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                texts = new[] { ctl("txtStatus").Text, ctl("txtMessage").Text, ctl("txtLatestVersion").Text, ctl("btnOpenHtml").Enabled.ToString(), (form.Visible && form.Opacity > 0).ToString() };
                if (!form.IsDisposed) form.Close();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            return texts;
        }

        // Runs what WebClient posts on the thread that started the download, as the program's UI
        // thread does. (Mono's WindowsFormsSynchronizationContext posts to the thread that made the
        // first one in the process, which in a test run is not this one.)
        private class LoopContext : SynchronizationContext
        {
            private readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
            public override void Post(SendOrPostCallback d, object state) { posted.Enqueue(() => d(state)); }
            public void RunPosted() { Action a; while (posted.TryDequeue(out a)) a(); }
        }

        [Fact]
        public void NewerVersion_AutomaticCheckShowsDialogWithMessage()
        {
            DateTime before = DateTime.Now;
            string[] t = RunCheck(false, "<html>\r\n<!-- Version=\"9.99\" -->\r\n<!-- Message=\"Line one\" -->\r\n<!-- Message=\"Line two\" -->\r\n</html>\r\n");
            Assert.Equal(new[] { Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_NEW_VERSION", "9.99"), "Line one" + Environment.NewLine + "Line two", "Ver.9.99", "True", "True" }, t);
            Assert.Equal(9.99f, Program.mainData.GetLastCheckVersion());
            Assert.True(Program.mainData.GetUpdateCheckDate() >= before);
        }

        [Fact]
        public void ServerStopped_ManualCheckShowsError()
        {
            string[] t = RunCheck(true, null);
            Assert.Equal(Program.messsageData.GetMessage("UPDATE_CHECK_STATUS_ERROR"), t[0]);
            Assert.Equal("False", t[3]);
        }
    }
}
