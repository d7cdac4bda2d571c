using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using common;
using TalsaRia;
using TorriLia;
using Xunit;
using DRIVE_STATUS = TalsaRia.DRIVE_STATUS;

namespace Tests
{
    /// <summary>
    /// An NTFS image served as drive W: by DorviRa (a copy of mono-sgen named DorviRa, running mono-service),
    /// TalsaRia's shared instances made in frmMain_Load's order, and the drive loaded once through IPC and shared memory.
    /// </summary>
    public class IndexFixture : IDisposable
    {
        public const string DRIVE = "W:\\";
        public readonly string sImage = Path.Combine(Path.GetTempPath(), "index_test_" + Guid.NewGuid().ToString("N") + ".img");
        public readonly string sHelper;
        private readonly string sWork;
        private readonly Process dorviRa;
        private readonly string sConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private bool bOwnTerminal;

        public IndexFixture()
        {
            string sRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(sRoot, "tests", "helpers", "make_ntfs_image.sh")))
            {
                sRoot = Path.GetDirectoryName(sRoot.TrimEnd('/'));
            }
            sHelper = Path.Combine(sRoot, "tests", "helpers", "make_ntfs_image.sh");
            sWork = sImage + ".work";
            string sSrc = Path.Combine(sWork, "src");
            Directory.CreateDirectory(Path.Combine(sSrc, "資料", "2024年"));
            Directory.CreateDirectory(Path.Combine(sSrc, "work"));
            File.WriteAllText(Path.Combine(sSrc, "資料", "2024年", "会議の議事録.txt"), "x");
            File.WriteAllText(Path.Combine(sSrc, "資料", "見積書_最終.xlsx"), "x");
            File.WriteAllText(Path.Combine(sSrc, "work", "report_draft.docx"), "x");
            File.WriteAllText(Path.Combine(sSrc, "work", "old_notes.txt"), "x");
            File.WriteAllText(Path.Combine(sSrc, "readme.md"), "x");
            File.WriteAllText(Path.Combine(sSrc, "work", "設計図.bin"), new string('x', 5000));
            Assert.Equal(0, Run("bash", Quote(sHelper) + " " + Quote(sImage) + " 16 " + Quote(sSrc)));

            // A bgwReadMft loop left by an earlier test (clsMftControl's constructor starts one) ends at its exit check, as
            // frmMain_FormClosed ends it; one that waits in CheckDorviRa for a DorviRa process ends once it sees this one.
            bool bEarlierData = Program.mainData != null;
            if (bEarlierData)
            {
                Program.mainData.SetTalsaRiaExit();
            }

            // DorviRa as the README starts it (foreground; the image is its drive W:; settings and logs in the work folder)
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(sWork, "config"));
            Assert.Equal(0, Run("bash", "-c 'cp \"$(readlink -f \"$(command -v mono-sgen)\")\" " + Quote(Path.Combine(sWork, "DorviRa")) + "'"));
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(sWork, "DorviRa"),
                "/usr/lib/mono/4.5/mono-service.exe -l:" + Quote(Path.Combine(sWork, "dorvira.lock")) + " " + Quote(typeof(DorviRa.DorviRaService).Assembly.Location));
            psi.UseShellExecute = false;
            Environment.SetEnvironmentVariable("NTFS_IMAGE_W", sImage);
            dorviRa = Process.Start(psi);
            try
            {
                // until its IPC socket answers a remote call
                clsIpcFunction.InitIpcClient();
                DateTime dtLimit = DateTime.Now.AddSeconds(30);
                while (true)
                {
                    try
                    {
                        ((clsIpcFunction)Activator.GetObject(typeof(clsIpcFunction), "ipc://DorviRaIpcChannel/message")).Counter.ToString();
                        break;
                    }
                    catch (Exception) when (DateTime.Now < dtLimit && !dorviRa.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }

                if (bEarlierData)
                {
                    Thread.Sleep(2000);     // CheckDorviRa looks for the process once a second
                }

                // frmMain_Load の順に生成。This clsMftControl's bgwReadMft loop stops at its cancel check, as its drive scan
                // (DriveInfo) is the Windows host's: the test runs the loop's steps.
                Program.mainData = new clsMainData();
                Program.messsageData = new clsMessage();
                Program.messsageData.LoadMessageFile(Program.mainData.GetSettingMessageFilePath());
                Program.mainData.RefreshSearchDriveList();
                if (Program.terminalServer == null)
                {
                    Program.terminalServer = new clsTerminal();     // IPCサーバチャンネル（TalsaRiaIpcChannel）はプロセスに1つ
                    bOwnTerminal = true;
                }
                Program.mftDatabase = new clsMftDatabase();
                Program.mftControl = new clsMftControl();
                Program.mftSearch = new clsMftSearch();
                Assert.True(StopLoop(Program.mftControl));

                AddDrive(DRIVE);
                LoadDrives();
                Assert.Equal(DRIVE_STATUS.READY, Program.mainData.GetDriveStatus(clsDriveID.GetDriveID(DRIVE)));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            if (!dorviRa.HasExited)
            {
                Run("kill", dorviRa.Id.ToString());     // mono-service stops the service
                if (!dorviRa.WaitForExit(10000))
                {
                    dorviRa.Kill();
                    dorviRa.WaitForExit();
                }
            }
            Directory.Delete(sWork, true);
            foreach (string s in Directory.GetFiles(Path.GetDirectoryName(sImage), Path.GetFileName(sImage) + "*"))
            {
                File.Delete(s);
            }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sConfigHome);
            Environment.SetEnvironmentVariable("NTFS_IMAGE_W", null);
            if (bOwnTerminal)
            {
                // ~clsTerminal stops its socket server, so a later test's clsTerminal can listen on the port
                Program.terminalServer = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        public static string Quote(string s)
        {
            return "\"" + s + "\"";
        }

        public static int Run(string sFile, string sArgs)
        {
            Process p = Process.Start(sFile, sArgs);
            p.WaitForExit();
            return p.ExitCode;
        }

        private static bool StopLoop(clsMftControl mftControl)
        {
            BackgroundWorker bgwReadMft = (BackgroundWorker)typeof(clsMftControl).GetField("bgwReadMft", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mftControl);
            bgwReadMft.CancelAsync();
            for (int i = 0; i < 100 && bgwReadMft.IsBusy; i++)
            {
                Thread.Sleep(100);
            }
            return !bgwReadMft.IsBusy;
        }

        /// <summary>
        /// A non-public member of clsMftControl, called as bgwReadMft_DoWork calls it
        /// </summary>
        public static object Call(string sName, object[] args)
        {
            return typeof(clsMftControl).GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Program.mftControl, args);
        }

        /// <summary>
        /// The drive enters clsMainData's drive status list as AddDriveStatus enters a searched NTFS letter drive (status INIT)
        /// </summary>
        public static void AddDrive(string sDrive)
        {
            SortedDictionary<byte, clsDriveStatusValue> dicDriveStatus = (SortedDictionary<byte, clsDriveStatusValue>)typeof(clsMainData)
                .GetField("dicDriveStatus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Program.mainData);
            dicDriveStatus[clsDriveID.GetDriveID(sDrive)] = new clsDriveStatusValue { sDrivePath = sDrive, sDisplayName = sDrive, driveStatus = DRIVE_STATUS.INIT };
        }

        /// <summary>
        /// bgwReadMft_DoWork's passes until no drive is left to load: GetMftLoadDrive → ReadDriveMftRecord for each drive, then CreateAllDriveSortList
        /// </summary>
        public static void LoadDrives()
        {
            SortedDictionary<byte, clsMftDatabase.clsGetMftDataValue> dicGetMftData = new SortedDictionary<byte, clsMftDatabase.clsGetMftDataValue>();
            for (byte byteDriveID = Program.mainData.GetMftLoadDrive(); byteDriveID != 255; byteDriveID = Program.mainData.GetMftLoadDrive())
            {
                clsMftDatabase.clsGetMftDataValue value = new clsMftDatabase.clsGetMftDataValue();
                value.byteDriveID = byteDriveID;
                object[] args = new object[] { Call("CalcSharedMemoryCount", new object[0]), value, true, 0 };
                bool bRead = (bool)Call("ReadDriveMftRecord", args);
                Assert.True((bool)args[2]);
                if (bRead && value.nDriveMftRecordCount > 0)
                {
                    dicGetMftData[byteDriveID] = value;
                    Program.mainData.SetCreateIndex(byteDriveID, 0);
                }
                else
                {
                    Program.mainData.SetErrorMftLoadDrive(byteDriveID);
                    DeleteFile(value.sTemporaryFuzzyFileNamePath);
                }
            }
            if (dicGetMftData.Count > 0)
            {
                bool bSort = Program.mftDatabase.CreateAllDriveSortList(ref dicGetMftData);
                foreach (byte byteDriveID in dicGetMftData.Keys)
                {
                    if (bSort)
                    {
                        Program.mainData.SetComplateMftLoadDrive(byteDriveID);
                    }
                    else
                    {
                        Program.mainData.SetErrorMftLoadDrive(byteDriveID);
                    }
                    DeleteFile(dicGetMftData[byteDriveID].sTemporaryFuzzyFileNamePath);     // as the loop drops the temporary fuzzy-name file
                }
                Program.mainData.SetSearchReady();
            }
        }

        private static void DeleteFile(string sPath)
        {
            if (!string.IsNullOrEmpty(sPath))
            {
                File.Delete(sPath);
            }
        }

        /// <summary>
        /// The loop's rebuild (drive added or removed, settings changed, the daily refresh): every drive back to INIT, all loaded again
        /// </summary>
        public static void Rebuild()
        {
            Program.mainData.InitAllNtfsDriveStatus();
            LoadDrives();
        }

        /// <summary>
        /// The loop's update round for the drive: GetMftUpdateCheckDrive (once per second in the loop) until it names the drive, then CheckMftUpdate
        /// </summary>
        public static bool UpdateRound(string sDrive)
        {
            byte byteDriveID = clsDriveID.GetDriveID(sDrive);
            byte byteCheckDrive = 255;
            for (int i = 0; i < 200 && byteCheckDrive != byteDriveID; i++)
            {
                byteCheckDrive = Program.mainData.GetMftUpdateCheckDrive();
            }
            Assert.Equal(byteDriveID, byteCheckDrive);
            object[] args = new object[] { byteDriveID, false, 0 };
            if ((bool)Call("CheckMftUpdate", args))
            {
                if ((bool)args[1])
                {
                    Program.mainData.SetComplateMftLoadDrive(byteDriveID);
                    Program.mainData.SetMftUpdateCheckResult(byteDriveID, (int)args[2]);
                }
            }
            else
            {
                Program.mainData.SetErrorMftLoadDrive(byteDriveID);
            }
            return (bool)args[1];
        }

        /// <summary>
        /// clsMftSearch.SearchMftDatabase: the files found, each as "folder path|name" (and their sizes into listSize)
        /// </summary>
        public static List<string> Search(string sWord, List<long> listSize = null)
        {
            byte[] byteFolderResult = null, byteFileResult = null;
            int nFolderBytes = 0, nFileBytes = 0;
            bool bFolderComplate = false, bFileComplate = false;
            CancellationTokenSource cts = new CancellationTokenSource();
            long nSeqNo = DateTime.Now.Ticks;
            Assert.True(Program.mftSearch.SearchMftDatabase(sWord, SEARCH_SORT_COLUMN_TYPE.FILENAME, true, new clsSearchQueryValue(), int.MaxValue, nSeqNo,
                ref byteFolderResult, ref nFolderBytes, ref bFolderComplate, ref byteFileResult, ref nFileBytes, ref bFileComplate, ref cts));
            List<string> list = new List<string>();
            Dictionary<byte, Dictionary<int, string>> dicPath = null;
            clsDataFormat.clsSearchResultDataFolderInfoValue[] folders = null;
            clsDataFormat.clsSearchResultDataFileInfoValue[] files = null;
            int nFolderCount = 0, nFileCount = 0;
            bool bComplate = false;
            if (nFileBytes > 0)
            {
                Assert.True(clsDataFormat.AnalyzeSearchResultBuf(byteFileResult, nFileBytes, nSeqNo, ref dicPath, ref folders, ref nFolderCount, ref files, ref nFileCount, ref bComplate));
            }
            for (int i = 0; i < nFileCount; i++)
            {
                list.Add(dicPath[files[i].byteDriveID][files[i].nParentMftRecordNo] + "|" + files[i].sFileName);
                listSize?.Add(files[i].nFileSize);
            }
            return list;
        }

        /// <summary>
        /// a folder path as the index builds it (Path.DirectorySeparatorChar between folder names)
        /// </summary>
        public static string FolderPath(params string[] names)
        {
            return DRIVE + string.Join(Path.DirectorySeparatorChar.ToString(), names);
        }
    }

    /// <summary>
    /// Program's shared instances and the machine-wide IPC channels: not in parallel with the other tests
    /// </summary>
    [CollectionDefinition("IndexTests", DisableParallelization = true)]
    public class IndexCollection : ICollectionFixture<IndexFixture>
    {
    }

    [Collection("IndexTests")]
    public class IndexTests
    {
        private readonly IndexFixture fixture;

        public IndexTests(IndexFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void LoadedDrive_SearchFindsFileByPartOfItsNameWithItsFolderPath()
        {
            Assert.Equal(new[] { IndexFixture.FolderPath("資料", "2024年") + "|会議の議事録.txt" }, IndexFixture.Search("議事"));
            Assert.Equal(new[] { IndexFixture.FolderPath("資料") + "|見積書_最終.xlsx" }, IndexFixture.Search("見積"));
            Assert.Equal(new[] { IndexFixture.DRIVE + "|readme.md" }, IndexFixture.Search("eadm"));
            // a file too large for its MFT record keeps its data outside it: the size comes from that $DATA attribute
            List<long> listSize = new List<long>();
            Assert.Equal(new[] { IndexFixture.FolderPath("work") + "|設計図.bin" }, IndexFixture.Search("設計", listSize));
            Assert.Equal(new long[] { 5000 }, listSize);
        }

        [Fact]
        public void DriveWithoutImage_LoadFails_DriveStatusIsError()
        {
            IndexFixture.AddDrive("Q:\\");
            IndexFixture.Rebuild();
            Assert.Equal(DRIVE_STATUS.ERROR, Program.mainData.GetDriveStatus(clsDriveID.GetDriveID("Q:\\")));
            Assert.Equal(DRIVE_STATUS.READY, Program.mainData.GetDriveStatus(clsDriveID.GetDriveID(IndexFixture.DRIVE)));
        }

        [Fact]
        public void LoadCancelled_DriveStatusIsError()
        {
            Program.mainData.InitAllNtfsDriveStatus();
            Task load = Task.Run(() => IndexFixture.LoadDrives());
            while (!load.IsCompleted)
            {
                Program.mftControl.CancelGetMft();      // as the search window cancels
                Thread.Sleep(5);
            }
            load.Wait();
            Assert.Equal(DRIVE_STATUS.ERROR, Program.mainData.GetDriveStatus(clsDriveID.GetDriveID(IndexFixture.DRIVE)));

            IndexFixture.Rebuild();
            Assert.Equal(DRIVE_STATUS.READY, Program.mainData.GetDriveStatus(clsDriveID.GetDriveID(IndexFixture.DRIVE)));
        }

        [Fact]
        public void FilesAddedRenamedDeletedOnImage_NextUpdateRoundShowsThemInSearch()
        {
            Assert.Equal(0, IndexFixture.Run("bash", IndexFixture.Quote(fixture.sHelper) + " --exec " + IndexFixture.Quote(fixture.sImage)
                + " 'echo y > 資料/新しい企画書.txt; mv work/report_draft.docx work/報告書_確定.docx; rm work/old_notes.txt; head -c 5000 /dev/zero > work/図面.bin'"));
            IndexFixture.UpdateRound(IndexFixture.DRIVE);
            Assert.Equal(new[] { IndexFixture.FolderPath("資料") + "|新しい企画書.txt" }, IndexFixture.Search("企画"));
            // a file too large for its MFT record keeps its data outside it: the size comes from that $DATA attribute
            List<long> listSize = new List<long>();
            Assert.Equal(new[] { IndexFixture.FolderPath("work") + "|図面.bin" }, IndexFixture.Search("図面", listSize));
            Assert.Equal(new long[] { 5000 }, listSize);
            Assert.Equal(new[] { IndexFixture.FolderPath("work") + "|報告書_確定.docx" }, IndexFixture.Search("報告書"));
            Assert.Empty(IndexFixture.Search("report_draft"));
            Assert.Empty(IndexFixture.Search("old_notes"));
        }

        [Fact]
        public void JournalIdChanged_DriveTurnsErrorAfterRetries_RebuildLoadsItAgain()
        {
            // a new journal (new id) in place of the one the index was built from
            foreach (string s in Directory.GetFiles(Path.GetDirectoryName(fixture.sImage), Path.GetFileName(fixture.sImage) + ".usnjrnl*"))
            {
                File.Delete(s);
            }
            int nCount = 0, nSector = 0; long nUsn = 0; ulong nJournalID = 0;
            SortedDictionary<long, int> dicMftRecordList = null;
            Assert.True(clsMft.GetNtfsDriveInfo(IndexFixture.DRIVE, ref nCount, ref nSector, ref nUsn, ref nJournalID, ref dicMftRecordList));

            // DorviRa answers each update request with an error: three retries, then the drive is ERROR
            byte byteDriveID = clsDriveID.GetDriveID(IndexFixture.DRIVE);
            for (int i = 0; i < 3; i++)
            {
                Assert.False(IndexFixture.UpdateRound(IndexFixture.DRIVE));
                Assert.Equal(DRIVE_STATUS.READY, Program.mainData.GetDriveStatus(byteDriveID));
            }
            Assert.False(IndexFixture.UpdateRound(IndexFixture.DRIVE));
            Assert.Equal(DRIVE_STATUS.ERROR, Program.mainData.GetDriveStatus(byteDriveID));

            // the loop's next rebuild puts ERROR drives back to INIT and loads them again, from the new journal
            IndexFixture.Rebuild();
            Assert.Equal(DRIVE_STATUS.READY, Program.mainData.GetDriveStatus(byteDriveID));
            Assert.True(IndexFixture.UpdateRound(IndexFixture.DRIVE));
            Assert.Equal(new[] { IndexFixture.FolderPath("資料", "2024年") + "|会議の議事録.txt" }, IndexFixture.Search("議事"));
        }
    }
}
