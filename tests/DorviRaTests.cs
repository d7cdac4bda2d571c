/*
 * Tests the TorriLia MFT reader and the DorviRa service against a small NTFS image that a bash
 * helper builds and that is served as drive V: through the NTFS_IMAGE_V environment variable. The
 * class fixture builds the image once for all facts and deletes it and its source folder
 * afterwards. Two facts compare clsMft's drive info and raw records with values parsed straight
 * from the image bytes: boot sector fields, the $MFT record's $DATA attribute and $FILE_NAME
 * attributes. Another fact starts the service under mono-service, waits until its IPC channel
 * answers, kills it and reads its log, and the last checks that a drive with no image fails to
 * open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using TorriLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An NTFS image (tests/helpers/make_ntfs_image.sh) served as drive V: by the volume stand-in.
    /// </summary>
    public class DorviRaImageFixture : IDisposable
    {
        public const string DRIVE = "V:\\";
        public const string FILE_NAME = "ドルビラ_test.txt";
        public readonly string sImage = Path.Combine(Path.GetTempPath(), "dorvira_test_" + Guid.NewGuid().ToString("N") + ".img");
        private readonly string sSrc;

        public DorviRaImageFixture()
        {
            string sRoot = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary's folder until one holds
            // tests/helpers/make_ntfs_image.sh; TrimEnd('/') matters because GetDirectoryName of
            // "a/b/" gives "a/b", which would keep the loop on the same folder.
            while (!File.Exists(Path.Combine(sRoot, "tests", "helpers", "make_ntfs_image.sh")))
            {
                sRoot = Path.GetDirectoryName(sRoot.TrimEnd('/'));
            }
            // The source tree is one file inside one subfolder, so the image holds the records
            // "folder" and FILE_NAME that the record fact looks for.
            sSrc = sImage + ".src";
            Directory.CreateDirectory(Path.Combine(sSrc, "folder"));
            File.WriteAllText(Path.Combine(sSrc, "folder", FILE_NAME), "x");
            // The script gets the image path, the number 8 and the source folder, each quoted, and
            // any nonzero exit code fails the fixture.
            Process p = Process.Start("bash", "\"" + Path.Combine(sRoot, "tests", "helpers", "make_ntfs_image.sh") + "\" \"" + sImage + "\" 8 \"" + sSrc + "\"");
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            // clsMft reads NTFS_IMAGE_V to serve drive V: from this image, which every fact below
            // relies on.
            Environment.SetEnvironmentVariable("NTFS_IMAGE_V", sImage);
        }

        public void Dispose()
        {
            // Directory.GetFiles returns only files, so the source folder is removed on its own
            // and recursively; the pattern then catches the image and any file whose name extends
            // it.
            Directory.Delete(sSrc, true);
            foreach (string s in Directory.GetFiles(Path.GetDirectoryName(sImage), Path.GetFileName(sImage) + "*"))
            {
                File.Delete(s);
            }
        }
    }

    /// <summary>
    /// Takes the image through IClassFixture, so xUnit creates the fixture once before the first
    /// fact and disposes it after the last.
    /// </summary>
    public class DorviRaTests : IClassFixture<DorviRaImageFixture>
    {
        private readonly DorviRaImageFixture fixture;

        public DorviRaTests(DorviRaImageFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void GetNtfsDriveInfo_GivesTheImagesRecordCountAndMftExtents()
        {
            // expected: $MFT's initialized $DATA size / 1024, read from the image's own boot sector and record 0
            byte[] img = File.ReadAllBytes(fixture.sImage);
            // The boot sector holds bytes per sector at 0x0B, sectors per cluster at 0x0D and the
            // MFT's first cluster at 0x30, so the MFT byte offset is their product; with 512-byte
            // sectors, 8 sectors per cluster and cluster 4 that is 16384.
            int nSectorBytes = BitConverter.ToUInt16(img, 0x0B);
            int nMftPos = (int)(BitConverter.ToInt64(img, 0x30) * nSectorBytes * img[0x0D]);
            // Record 0 is $MFT itself; its word at 0x14 gives the first attribute's offset, each
            // attribute's length at +4 steps to the next until type 0x80 ($DATA), and non-resident
            // $DATA keeps its initialized size at +0x38.
            int nAttr = nMftPos + BitConverter.ToUInt16(img, nMftPos + 0x14);
            while (BitConverter.ToUInt32(img, nAttr) != 0x80)
            {
                nAttr += BitConverter.ToInt32(img, nAttr + 4);
            }

            // nUsn starts at -1 so the check below shows GetNtfsDriveInfo wrote a non-negative
            // USN.
            int nCount = 0, nSector = 0; long nUsn = -1; ulong nJournalID = 0;
            SortedDictionary<long, int> dicMftRecordList = null;
            Assert.True(clsMft.GetNtfsDriveInfo(DorviRaImageFixture.DRIVE, ref nCount, ref nSector, ref nUsn, ref nJournalID, ref dicMftRecordList));
            Assert.Equal(BitConverter.ToInt64(img, nAttr + 0x38) / 1024, nCount);
            Assert.Equal(nSectorBytes, nSector);
            Assert.True(nUsn >= 0 && nJournalID != 0);
            // the extent list: sector position -> records there, first one where the boot sector puts the MFT
            Assert.Equal(nMftPos, new List<long>(dicMftRecordList.Keys)[0] * nSector);
            // The per-extent counts must add up to the total record count, so no record is missed
            // or counted twice across fragments.
            int nSum = 0;
            foreach (int n in dicMftRecordList.Values) nSum += n;
            Assert.Equal(nCount, nSum);
        }

        [Fact]
        public void ReadMftRecord_GivesTheRecordOfAFileOnTheImage()
        {
            int nCount = 0, nSector = 0; long nUsn = 0; ulong nJournalID = 0;
            SortedDictionary<long, int> dicMftRecordList = null;
            Assert.True(clsMft.GetNtfsDriveInfo(DorviRaImageFixture.DRIVE, ref nCount, ref nSector, ref nUsn, ref nJournalID, ref dicMftRecordList));
            IntPtr hFile = clsMft.OpenDrive(DorviRaImageFixture.DRIVE);
            Assert.NotEqual(IntPtr.Zero, hFile);
            List<string> names = new List<string>();
            byte[] buf = null;
            for (int i = 0; i < nCount; i++)
            {
                if (!clsMft.ReadMftRecord(hFile, i, ref buf)) continue;
                // The "FILE" signature is read at 12 and not 0, so record data starts 12 bytes
                // into buf and every offset below adds 12.
                Assert.Equal("FILE", Encoding.ASCII.GetString(buf, 12, 4));
                // Attributes are walked from the record's first-attribute offset by their own
                // lengths until the 0xFFFFFFFF end marker.
                for (int a = 12 + BitConverter.ToUInt16(buf, 12 + 0x14); BitConverter.ToUInt32(buf, a) != 0xFFFFFFFF; a += BitConverter.ToInt32(buf, a + 4))
                {
                    // v is where the resident value starts; for type 0x30 ($FILE_NAME) the name
                    // length in characters is at byte 64 and the UTF-16 name starts at byte 66, so
                    // a 4-character name fills bytes 66 to 73.
                    int v = a + BitConverter.ToUInt16(buf, a + 0x14);
                    if (BitConverter.ToUInt32(buf, a) == 0x30) names.Add(Encoding.Unicode.GetString(buf, v + 66, buf[v + 64] * 2));
                }
            }
            Assert.True(clsMft.CloseHandle(hFile));
            Assert.Contains(DorviRaImageFixture.FILE_NAME, names);
            Assert.Contains("folder", names);
        }

        [Fact]
        public void Service_StoppedSoonAfterStart_ItsLogKeepsTheStopLines()
        {
            // started and stopped as the README does (mono-service, then kill), settings and log in a folder of its own
            string sConfig = Path.Combine(Path.GetTempPath(), "dorvira_log_" + Guid.NewGuid().ToString("N"));
            // The lock file sits next to the config folder, and XDG_CONFIG_HOME is set only for
            // the child process so its settings and log go to that folder.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/mono-service.exe -l:\"" + sConfig + ".lock\" \"" + typeof(DorviRa.DorviRaService).Assembly.Location + "\"");
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = sConfig;
            Process service = Process.Start(psi);
            // Polls every 200 ms for up to 30 seconds: a remote call on Counter succeeds only once
            // the service has registered its IPC channel, and the exception filter lets the
            // failure through, failing the fact, when time runs out or the process has exited.
            clsIpcFunction.InitIpcClient();
            for (DateTime dtLimit = DateTime.Now.AddSeconds(30); ; System.Threading.Thread.Sleep(200))
            {
                try
                {
                    ((clsIpcFunction)Activator.GetObject(typeof(clsIpcFunction), "ipc://DorviRaIpcChannel/message")).Counter.ToString();
                    break;
                }
                catch (Exception) when (DateTime.Now < dtLimit && !service.HasExited)
                {
                }
            }
            // kill sends its default signal to ask the service to stop, and WaitForExit(10000)
            // fails the fact if the process still runs after 10 seconds.
            Process.Start("kill", service.Id.ToString()).WaitForExit();
            Assert.True(service.WaitForExit(10000));

            // The log is looked for in every subfolder of the config folder and read as UTF-16
            // (Encoding.Unicode), taking the first match.
            string sLog = File.ReadAllText(Directory.GetFiles(sConfig, "DorviRa_*.log", SearchOption.AllDirectories)[0], Encoding.Unicode);
            Assert.Contains("サービス停止", sLog);
            Directory.Delete(sConfig, true);
        }

        [Fact]
        public void UnknownDrive_FailsToOpenAndGivesNoDriveInfo()
        {
            // Clearing NTFS_IMAGE_Q leaves Q: with no image while V: still opens, so the failure
            // below comes from the drive and not from a broken open path.
            Environment.SetEnvironmentVariable("NTFS_IMAGE_Q", null);
            int nCount = 0, nSector = 0; long nUsn = 0; ulong nJournalID = 0;
            SortedDictionary<long, int> dicMftRecordList = null;
            IntPtr hKnown = clsMft.OpenDrive(DorviRaImageFixture.DRIVE);      // the stand-in answers for a drive it has
            Assert.NotEqual(IntPtr.Zero, hKnown);
            clsMft.CloseHandle(hKnown);
            Assert.Equal(IntPtr.Zero, clsMft.OpenDrive("Q:\\"));
            Assert.False(clsMft.GetNtfsDriveInfo("Q:\\", ref nCount, ref nSector, ref nUsn, ref nJournalID, ref dicMftRecordList));
            // Even on failure, GetNtfsDriveInfo leaves dicMftRecordList as an empty dictionary
            // instead of null.
            Assert.Empty(dicMftRecordList);
        }
    }
}
