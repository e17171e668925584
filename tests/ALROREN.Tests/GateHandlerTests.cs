/*
 * Drives the lane-controller routes end to end. Each test posts through Service.Post, and the
 * service looks up controller 7 in the rows the constructor seeds. The service then sends the lane
 * command to the stub device server on the lane port. The test checks the JSON answer and the
 * lines the stub added to its command log during that call. A second TCP port lets a test switch
 * the stub into busy, silent or preset-status modes. The busy, silent and status switches are
 * undone in finally blocks, so later tests meet the stub in its normal mode.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using TordeNia.Common.Data;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Lane-controller handlers against the device stand-in (stubs/Devices): controller 7 / C01 is
    /// registered at 127.0.0.1, System/AppPort is the stand-in's lane port, and each test reads
    /// what the stand-in logged while its request ran.
    /// </summary>
    public class GateHandlerTests
    {
        /// <summary>
        /// Port where the service reaches the stub's lane commands; the constructor writes it into
        /// System/AppPort, which is how the service finds it.
        /// </summary>
        static readonly int LanePort = Port("DEVICES_LANE_PORT", 13700);
        /// <summary>
        /// Separate port on which Control sends mode commands (busy, silent, status, calcid) to the
        /// stub.
        /// </summary>
        static readonly int ControlPort = Port("DEVICES_CONTROL_PORT", 13701);
        /// <summary>
        /// File the stub logs its lane commands to. Without the environment variable it is
        /// .run/devices-commands.log under the folder holding ALROREN.sln, found by Root.
        /// PartnerHandlerTests reads the same file.
        /// </summary>
        internal static readonly string CommandLog = Environment.GetEnvironmentVariable("DEVICES_COMMAND_LOG") ?? Path.Combine(Root(), ".run", "devices-commands.log");

        public GateHandlerTests()
        {
            // Rebuilds the registration before each test, because xUnit creates a new instance per
            // test. It seeds one PC, workstation WS1 on that PC, and controller C01 with DeviceID
            // 7 on WS1, so 7/C01 resolves to the local machine. AppPort points the service at
            // LanePort. All other controller rows are deleted, which is why deviceID 99 is
            // unregistered.
            Db.Execute("delete from Pub_PCSet", "delete from Park_WorkStation", "delete from Park_Controller",
                "delete from Sys_InfoSet where SysType = 'System' and ItemName = 'AppPort'",
                "insert into Pub_PCSet(PCNo, IPAddress) values ('PC1', '127.0.0.1')",
                "insert into Park_WorkStation(WorkStationNo, PCNo) values ('WS1', 'PC1')",
                "insert into Park_Controller(ControllerNO, DeviceID, WorkStationNo, FullName) values ('C01', 7, 'WS1', '1号出口')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'AppPort', '" + LanePort + "')");
        }

        /// <summary>
        /// Opening carries the plate and openId, which is logged as operID, and the stub's
        /// executeStatus 0 is read as success. With the stub in busy mode the same request is
        /// refused with the operator-busy message instead.
        /// </summary>
        [Fact]
        public void GateOpenSendsPlateAndOperatorAndReadsTheExecuteStatus()
        {
            var res = Post("park/gate/open", new { deviceID = 7, plate = "粤B12345", openId = "12" }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane open-gate deviceID=7 deviceType=1 plate=粤B12345 operID=12 executeStatus=0", log);

            Control("busy on");
            try
            {
                var busy = Service.Post("park/gate/open", new { deviceID = 7 });
                Assert.Equal("操作员正在处理别的车辆，不允许开闸", (string)busy["message"]);
            }
            finally
            {
                // Runs even when an assertion fails, so no later test meets a busy stub.
                Control("busy off");
            }
        }

        /// <summary>
        /// Closing takes no plate; only the operator from openId goes with the command.
        /// </summary>
        [Fact]
        public void GateCloseSendsTheOperator()
        {
            var res = Post("park/gate/close", new { deviceID = 7, openId = "12" }, out var log);
            Assert.Equal(200, (int)res["code"]);
            Assert.Contains("lane close-gate deviceID=7 deviceType=1 operID=12", log);
        }

        /// <summary>
        /// peakMode reaches the lane command unchanged.
        /// </summary>
        [Fact]
        public void PeakModeIsSet()
        {
            var res = Post("park/gate/peakmode/set", new { deviceID = 7, peakMode = 1 }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane set-peak-mode deviceID=7 deviceType=1 peakMode=1", log);
        }

        /// <summary>
        /// One lane command carries both display lines, colour, time, gate opening and the voice
        /// hint; the request's lin1/lin2 appear as line1/line2 in the log.
        /// </summary>
        [Fact]
        public void AllinoneShowsPlaysAndOpens()
        {
            var res = Post("park/allinone", new { deviceID = 7, lin1 = "欢迎光临", lin2 = "粤B12345", color = 2, time = 10, openGate = 1, hintVoice = "请通行" }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane allinone deviceID=7 line1=欢迎光临 line2=粤B12345 color=2 time=10 openGate=1 voice=请通行", log);
        }

        [Fact]
        public void AllinoneStatusAnswersTheControllersStatusBytes()
        {
            // Presets the four status bytes the stub answers. The handler must map them in this
            // order to camStatus, gateStatus, gateLimitState and gateSensingState, which the
            // Select compares pairwise.
            Control("status 1 2 3 4");
            try
            {
                var res = Post("park/allinone/status", new { controllerNo = "C01" }, out var log);
                Assert.Contains("lane query-status controllerNo=C01", log);
                Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { "camStatus", "gateStatus", "gateLimitState", "gateSensingState" }.Select(k => (string)res["data"][k]));
            }
            finally
            {
                // Puts the status bytes back to all zero for later tests.
                Control("status 0 0 0 0");
            }
        }

        /// <summary>
        /// Addressed by controllerNo rather than deviceID, with the capture id passed through as
        /// given.
        /// </summary>
        [Fact]
        public void CaptureSendsTheId()
        {
            var res = Post("park/capture", new { controllerNo = "C01", id = "cap-20260101" }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane capture controllerNo=C01 id=cap-20260101", log);
        }

        /// <summary>
        /// The room is logged as roomID and also echoed back as roomId in data.
        /// </summary>
        [Fact]
        public void IntercomRequestCallsTheRoom()
        {
            var res = Post("park/intercom/request", new { controllerNo = "C01", roomId = "0302" }, out var log);
            Assert.Equal("成功", (string)res["message"]);
            Assert.Equal("0302", (string)res["data"]["roomId"]);
            Assert.Contains("lane intercom-start controllerNo=C01 roomID=0302", log);
        }

        [Fact]
        public void IntercomStopHangsUp()
        {
            var res = Post("park/intercom/stop", new { controllerNo = "C01" }, out var log);
            Assert.Equal(200, (int)res["code"]);
            Assert.Contains("lane intercom-stop controllerNo=C01", log);
        }

        [Fact]
        public void LedFixedShowsBothLines()
        {
            var res = Post("park/led/fixed", new { deviceID = 7, lin1 = "车位已满", lin2 = "请勿入场" }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane led-fixed deviceID=7 line1=车位已满 line2=请勿入场", log);
        }

        /// <summary>
        /// Colour 1 and time 300 reach the lane command unchanged.
        /// </summary>
        [Fact]
        public void LedTempShowsLinesInColourForATime()
        {
            var res = Post("park/led/temp", new { deviceID = 7, lin1 = "粤B12345", lin2 = "请缴费11元", color = 1, time = 300 }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane led-temp deviceID=7 line1=粤B12345 line2=请缴费11元 color=1 time=300", log);
        }

        [Fact]
        public void VoicePlaysTheHint()
        {
            var res = Post("park/voice", new { deviceID = 7, hintVoice = "一路顺风" }, out var log);
            Assert.True((bool)res["status"]);
            Assert.Contains("lane play-voice deviceID=7 voice=一路顺风", log);
        }

        /// <summary>
        /// An entry scan is logged with calcId=0, since no charge exists yet. indate must be the
        /// answer time, within five seconds before to one second after the test reads UtcNow.
        /// </summary>
        [Fact]
        public void ParkInScansAtTheEntryAndAnswersTheEntryTime()
        {
            var res = Post("park/in/notice", new { deviceID = 7, credentialType = 1, credential = "粤B12345", scanTool = 1, openId = "oid-in" }, out var log);
            Assert.Equal("允许入场", (string)res["message"]);
            Assert.Equal("0", (string)res["data"]["result"]);
            Assert.InRange(DateTime.Parse((string)res["data"]["indate"]), DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow.AddSeconds(1));
            Assert.Contains("lane scan-in controllerNo=C01 cardType=1 cardNo=粤B12345 scanTool=1 openId=oid-in calcId=0", log);
        }

        [Fact]
        public void ParkOutByQrcodeAnswersTheFeeOfTheStay()
        {
            // a car in 150 minutes ago under tariff 5 yuan the first hour, 3 yuan each hour after;
            // at the exit scan the booth PC computes the charge (the procedure) and answers its CalcId
            string inTime = DateTime.Now.AddMinutes(-150).ToString("yyyy-MM-dd HH:mm:ss");
            // Empties the entry, pending-post and tariff tables so the procedure sees only this
            // car. The seed is car type 1 with 15 free minutes, tariff 1 charging 5 for the first
            // 60 minutes and 3 for each further 60, and one entry at C01 150 minutes ago.
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_WaitPost", "delete from Park_TariffM", "delete from Park_ChargePeriod", "delete from Park_CarType",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 15)",
                "insert into Park_TariffM(TariffID, CarType, ChargeMode) values (1, 1, 2)",
                "insert into Park_ChargePeriod(TariffID, StTime, EndTime, FstSectTime, FstSectCharge, SectTime, SectCharge) values (1, '2000-01-01 00:00:00', '2000-01-01 00:00:00', 60, 5, 60, 3)",
                "insert into Park_InData(CardNo, CardID, LicensePlate, OpenID, CarType, InDateTime) values ('粤B12345', '粤B12345', '粤B12345', 'oid-out', 1, '" + inTime + "')",
                "insert into Park_InDataDetail(CardInID, InControllerNo, InDateTime) select CardInID, 'C01', InDateTime from Park_InData");
            // Runs the charge procedure for the plate at WS1 directly to get the AutoId of this
            // stay's charge.
            long calcId;
            using (var db = new DbContext(ConfigurationManager.AppSettings["DBConnection"]))
                calcId = Convert.ToInt64(db.QueryTable("exec Calc_ParkingChargeEx @CardId = '粤B12345', @WSNo = 'WS1'").Rows[0]["AutoId"]);
            // Tells the stub which calcId to report with this plate, so the exit scan can be
            // matched to the charge just computed.
            Control("calcid 粤B12345 " + calcId);

            // No credential is sent; the test expects the plate and that calcId in the logged scan
            // and the stay's fee in the answer.
            var res = Post("park/out/notice", new { deviceID = 7, credentialType = 4, scanTool = 2, openId = "oid-out" }, out var log);

            Assert.Contains("lane scan-out controllerNo=C01 cardType=4 cardNo=粤B12345 scanTool=2 openId=oid-out calcId=" + calcId, log);
            Assert.Equal("允许出场", (string)res["message"]);
            Assert.Equal("粤B12345", (string)res["data"]["carno"]);
            // 150 minutes cost 5 for the first hour, then the remaining 90 minutes count as two
            // started hours at 3 each: 5 + 6 = 11, answered with two decimals.
            Assert.Equal("11.00", (string)res["data"]["amount"]);
        }

        [Fact]
        public void UnregisteredControllerIsRefused()
        {
            // DeviceID 99 has no Park_Controller row, so the refusal comes with nothing logged and
            // the log slice is empty.
            var res = Post("park/gate/open", new { deviceID = 99 }, out var log);
            Assert.False((bool)res["status"]);
            Assert.Equal("此控制机未登记", (string)res["message"]);
            Assert.Equal("", log);
        }

        [Fact]
        public void SilentControllerFailsAfterTheTimeout()
        {
            // In silent mode the stub does not answer. The handler must fail with the send-failed
            // message, and only after waiting at least 2000 ms.
            Control("silent on");
            try
            {
                var watch = Stopwatch.StartNew();
                var res = Service.Post("park/voice", new { deviceID = 7, hintVoice = "一路顺风" });
                Assert.Equal("下发失败", (string)res["message"]);
                Assert.True(watch.ElapsedMilliseconds >= 2000);
            }
            finally
            {
                Control("silent off");
            }
        }

        /// <summary>
        /// Posts through the dispatch; log is what the stand-in logged meanwhile.
        /// </summary>
        static JObject Post(string name, object data, out string log)
        {
            // The log length before the call marks where this request's lines start. The file must
            // already exist, since FileInfo.Length throws FileNotFoundException otherwise.
            long start = new FileInfo(CommandLog).Length;
            var res = Service.Post(name, data);
            // FileShare.ReadWrite lets the read open the file while the stub keeps it open for
            // writing.
            using (var file = new FileStream(CommandLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Seek(start, SeekOrigin.Begin);
                // Only what was appended after the mark is read, so lines from earlier tests never
                // match.
                log = new StreamReader(file, Encoding.UTF8).ReadToEnd();
            }
            return res;
        }

        static void Control(string command)
        {
            using (var client = new TcpClient("127.0.0.1", ControlPort))
            {
                var stream = client.GetStream();
                // UTF-8 without a byte-order mark, so the stub's line does not start with BOM
                // bytes; AutoFlush sends the line at once.
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                writer.WriteLine(command);
                // The stub must acknowledge the command with the single line "ok"; any other reply
                // fails the test.
                Assert.Equal("ok", new StreamReader(stream, Encoding.UTF8).ReadLine());
            }
        }

        static int Port(string name, int defaultPort)
        {
            // A missing or non-numeric variable falls back to the default.
            return int.TryParse(Environment.GetEnvironmentVariable(name), out int port) ? port : defaultPort;
        }

        static string Root()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Climbs from the test binaries' folder to the nearest ancestor holding ALROREN.sln.
            while (!File.Exists(Path.Combine(dir.FullName, "ALROREN.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
