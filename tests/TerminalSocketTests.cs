/*
 * Two xUnit tests drive the socket classes over loopback TCP. The first fills the program's shared
 * static objects in a fixed order. It then sends three frames to the default port: a status
 * request, a search query and a status frame with a spoiled last byte, and checks each reply's
 * status, type and echoed PC id. The second starts its own listener that answers with 3000 bytes
 * and closes, and checks that clsSocketSend returns that whole reply. It then sends again to the
 * stopped port and expects a failure with a specific error code.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using common;
using TalsaRia;
using TorriLia;
using Xunit;

namespace Tests
{
    public class TerminalSocketTests
    {
        [Fact]
        public void TerminalSocket_AnswersStatusSearchAndBrokenFrame()
        {
            // frmMain_Load の順に生成（索引は空）
            Program.mainData = new clsMainData();
            Program.messsageData = new clsMessage();
            Program.messsageData.LoadMessageFile(Program.mainData.GetSettingMessageFilePath());
            Program.mainData.RefreshSearchDriveList();
            Program.terminalServer = new clsTerminal();
            Program.driveStatusForm = new frmDriveStatus();
            Program.mainData.InitDriveInfoPanelControl();
            Program.mftDatabase = new clsMftDatabase();
            Program.mftControl = new clsMftControl();
            Program.mftSearch = new clsMftSearch();
            int nPort = clsServerSetting.DEFAULT_PORT_NO;

            // ステータス確認 → SUCCESS
            byte[] frame = null, recv = null;
            int n = clsSocketData.CreateServerStatusSend("pw", ref frame);
            clsSocketSend send = new clsSocketSend();
            Assert.True(send.Send("localhost", nPort, "127.0.0.1", true, frame, n, true));
            int nRecv = send.GetRecvData(ref recv);
            Assert.Equal(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.SUCCESS, clsSocketAnalyze.GetServerStatus(recv, nRecv));

            // 検索要求 → 検索結果フレーム
            byte[] word = Encoding.Unicode.GetBytes("test");
            // The query has an 88-byte fixed part followed by the UTF-16 word, whose byte length
            // goes at offset 64; for "test" that is 8, giving a 96-byte query.
            byte[] query = new byte[88 + word.Length];
            clsByteControl.IntToByte(ref query, 64, word.Length);
            word.CopyTo(query, 88);
            // 7 is passed as the PC id and must come back unchanged in the search result checked
            // below.
            n = clsSocketData.CreateQuerySend(query, 7, null, 0, new byte[0], 0, new byte[0], 0, "", ref frame);
            Assert.True(send.Send("localhost", nPort, "127.0.0.1", true, frame, n, true));
            nRecv = send.GetRecvData(ref recv);
            Assert.True(clsSocketAnalyze.IsRecvDataComplete(recv, nRecv));
            Assert.Equal(clsSocketValueConst.SOCKET_DATA_TYPE.SOCKET_SEARCH_RESULT, recv[clsSocketPosConst.SOCKET_HEADER.DATA_TYPE]);
            // Search-result fields are read at 16 plus their position constant, so the result body
            // starts 16 bytes into the reply.
            Assert.Equal(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.SUCCESS, recv[16 + clsSocketPosConst.SOCKET_SEARCH_RESULT.RESULT_STATUS]);
            Assert.Equal(7, recv[16 + clsSocketPosConst.SOCKET_SEARCH_RESULT.PC_ID]);

            // 末端デリミタ不正の電文 → FAILED
            n = clsSocketData.CreateServerStatusSend("", ref frame);
            // Zeroing the final byte breaks the end delimiter, so the receiver should reject the
            // frame and answer FAILED.
            frame[n - 1] = 0;
            using (TcpClient client = new TcpClient("127.0.0.1", nPort))
            {
                client.GetStream().Write(frame, 0, n);
                nRecv = 0;
                recv = new byte[64];
                // The loop reads until Read returns 0 when the server closes, so the whole reply
                // arrives even in pieces, up to the 64-byte buffer.
                for (int r; (r = client.GetStream().Read(recv, nRecv, recv.Length - nRecv)) > 0;) nRecv += r;
            }
            Assert.Equal(clsSocketValueConst.SOCKET_STATUS_RECV_RESULT.FAILED, clsSocketAnalyze.GetServerStatus(recv, nRecv));
        }

        [Fact]
        public void SocketSend_ReadsAReplyOfSeveralChunksToItsEnd_RefusedConnectIsAFailure()
        {
            // a server whose reply is longer than one 1024-byte receive; it closes after writing
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Casting i to byte wraps every 256 values, so the 3000 bytes repeat a 0–255 pattern.
            byte[] reply = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            Task server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    // The server reads one request of at most 64 bytes before replying, and
                    // leaving the using block closes the connection, which ends the client's read.
                    client.GetStream().Read(new byte[64], 0, 64);
                    client.GetStream().Write(reply, 0, reply.Length);
                }
            });
            byte[] frame = null, recv = null;
            int n = clsSocketData.CreateServerStatusSend("pw", ref frame);
            clsSocketSend send = new clsSocketSend();
            Assert.True(send.Send("localhost", nPort, "127.0.0.1", true, frame, n, true));
            int nRecv = send.GetRecvData(ref recv);
            // Only the first nRecv bytes are compared, since the returned buffer may be longer
            // than the data.
            Assert.Equal(reply, recv.Take(nRecv).ToArray());
            server.Wait();
            listener.Stop();

            // nothing listens there now: the connect fails, which is no break by the user
            string sErrorTarget = "";
            // The listener is stopped, so connecting to the same port is refused and Send returns
            // false.
            Assert.False(send.Send("localhost", nPort, "127.0.0.1", true, frame, n, true));
            Assert.Equal("SETTING_DIALOG_NETWORK_COMPUTER_TEST_FAILD_MESSAGE", send.GetErrorMessageCode(ref sErrorTarget));
        }
    }
}
