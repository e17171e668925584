/*
 * Tests the generic SQL query, token update, workstation listing and log download handlers by
 * posting request packets through Service.Post and checking the JObject replies. Each test seeds
 * with SQL the rows it reads and checks stored values with SQL. The log test builds its own
 * temporary folder and registers it as a workstation's mapped directory. It removes the folder in
 * a finally block. The log download is followed end to end: the first request builds a zip of the
 * day's files and returns its first chunk, later requests fetch the remaining chunks by file name,
 * and the rejoined bytes must open as a zip archive.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Generic SQL, system and maintenance handlers (area K).
    /// </summary>
    public class SystemHandlerTests
    {
        [Fact]
        public void SystemQueryRunsTheSqlOfTheRequest()
        {
            // The delete runs first, so a rerun does not add a second pair of rows. Only rows A
            // and B of type 'Test' match the query below.
            Db.Execute("delete from Sys_InfoSet where SysType = 'Test'",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Test', 'A', '1'), ('Test', 'B', '2')");

            var res = Service.Post("system/query", new { data = new { sql = "select ItemName, ItemValue from Sys_InfoSet where SysType = 'Test' order by ItemName" } },
                new { rowindex = 1, pagesize = 1 });
            Assert.True((bool)res["status"]);
            // With rowindex 1 and pagesize 1, total still counts both rows while data holds one
            // row. Paging is zero-based here: index 1 of the ordered list A, B is B.
            Assert.Equal(2, (int)res["total"]);
            Assert.Equal("B", (string)res["data"].Single()["ItemName"]);

            // An empty sql value gives status false and the message checked below.
            var empty = Service.Post("system/query", new { data = new { sql = "" } });
            Assert.False((bool)empty["status"]);
            Assert.Equal("sql参数为空", (string)empty["message"]);
        }

        [Fact]
        public void TokenUpdateStoresTheToken()
        {
            // Two updates in a row, so the read-back must give the later token, tk-2.
            Assert.True((bool)Service.Post("system/token/update", new { token = "tk-1" })["status"]);
            Assert.True((bool)Service.Post("system/token/update", new { token = "tk-2" })["status"]);
            Assert.Equal("tk-2", Db.Single<string>("select ItemValue from Sys_InfoSet where SysType = 'System' and ItemName = 'Token'"));

            // An empty token is refused with status false and its own message.
            var res = Service.Post("system/token/update", new { token = "" });
            Assert.False((bool)res["status"]);
            Assert.Equal("token为空", (string)res["message"]);
        }

        [Fact]
        public void WorkstationGetListsTheWorkstationsAndThisService()
        {
            // WS1's PC1 has an IP row and a mapped directory. WS2 points at PC9, which has no
            // Pub_PCSet row, and has a null directory.
            Db.Execute("delete from Pub_PCSet", "delete from Park_WorkStation",
                "insert into Pub_PCSet(PCNo, IPAddress) values ('PC1', '10.0.0.8')",
                "insert into Park_WorkStation(WorkStationNo, PCNo, FullName, MappedDirectory) values ('WS1', 'PC1', '1号岗亭', 'D:\\Log'), ('WS2', 'PC9', '2号岗亭', null)");

            var list = (JArray)Service.Post("pub/workstation/get", new { })["data"];
            // Two seeded stations give three entries. The third is the machine running the
            // service, with LogType Y, the machine name as its number and the log folder under the
            // output directory.
            Assert.Equal(3, list.Count);
            Assert.Equal("10.0.0.8", (string)list[0]["WorkstationIP"]);
            Assert.Equal("1号岗亭", (string)list[0]["WorkstationName"]);
            Assert.Equal("D:\\Log", (string)list[0]["LogDirectory"]);
            // WS2's null MappedDirectory comes back as an empty string.
            Assert.Equal("", (string)list[1]["LogDirectory"]);
            Assert.Equal("Y", (string)list[2]["LogType"]);
            Assert.Equal(Environment.MachineName, (string)list[2]["WorkstationNo"]);
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "log"), (string)list[2]["LogDirectory"]);

            Db.Execute("delete from Park_WorkStation");
            var none = Service.Post("pub/workstation/get", new { });
            // With the workstation table empty, the reply carries code 500 and a message.
            Assert.Equal(500, (int)none["code"]);
            Assert.Equal("无工作站参数", (string)none["message"]);
        }

        [Fact]
        public void SystemLogGetZipsTheDaysLogsAndSendsThemInChunks()
        {
            // The "N" format gives 32 hex digits without dashes, so each run gets a folder of its
            // own.
            string dir = Path.Combine(Path.GetTempPath(), "alroren-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Registering the folder as WS1's MappedDirectory is what lets the handler read it.
            // The unlisted-folder check at the end relies on this.
            Db.Execute("delete from Park_WorkStation", "insert into Park_WorkStation(WorkStationNo, MappedDirectory) values ('WS1', '" + dir + "')");
            try
            {
                File.WriteAllText(Path.Combine(dir, "today.log"), "今天的日志");
                File.WriteAllText(Path.Combine(dir, "old.log"), "old");
                // Both times are set back to 2020, so only today.log matches today's date, and the
                // archive must hold that file alone.
                File.SetCreationTime(Path.Combine(dir, "old.log"), new DateTime(2020, 1, 1));
                File.SetLastWriteTime(Path.Combine(dir, "old.log"), new DateTime(2020, 1, 1));
                string today = DateTime.Now.ToString("yyyy-MM-dd");

                // The first request names type, station, folder and date at rowindex 0. The
                // returned FileName must start with the type and station joined by underscores.
                var first = Service.Post("pub/systemlog/get", new { LogType = "P", WorkstationNo = "WS1", LogDirectory = dir, LogDate = today },
                    new { rowindex = 0, pagesize = 64 });
                Assert.True((bool)first["status"]);
                string fileName = (string)first["data"]["FileName"];
                Assert.StartsWith("P_WS1_", fileName);
                int chunks = (int)first["total"];
                // total is the chunk count. With pagesize 64 the archive must span more than one
                // chunk, so the follow-up path is exercised.
                Assert.True(chunks > 1);

                var zip = new MemoryStream();
                // Each chunk arrives as hex text and is decoded and appended in order.
                zip.Write(Convert.FromHexString((string)first["data"]["PageData"]));
                for (int i = 1; i < chunks; i++)
                {
                    // Follow-up requests name only the FileName from the first reply, with
                    // rowindex from 1 up.
                    var next = Service.Post("pub/systemlog/get", new { FileName = fileName }, new { rowindex = i, pagesize = 64 });
                    zip.Write(Convert.FromHexString((string)next["data"]["PageData"]));
                }
                using (var archive = new ZipArchive(new MemoryStream(zip.ToArray())))
                {
                    // The rejoined bytes must open as a zip archive with one entry, whose text
                    // matches what was written. This confirms chunk order and the date filter.
                    Assert.Equal("today.log", archive.Entries.Single().FullName);
                    using (var reader = new StreamReader(archive.Entries.Single().Open()))
                        Assert.Equal("今天的日志", reader.ReadToEnd());
                }

                // the last chunk removed the file
                var gone = Service.Post("pub/systemlog/get", new { FileName = fileName }, new { rowindex = 1, pagesize = 64 });
                // After the last chunk, asking again gives FileExists "2" and a not-found message.
                Assert.Equal("2", (string)gone["data"]["FileExists"]);
                Assert.Equal("文件不存在", (string)gone["message"]);

                // A date with no log files gives its own message.
                var noLogs = Service.Post("pub/systemlog/get", new { LogType = "P", LogDirectory = dir, LogDate = "2019-01-01" }, new { rowindex = 0, pagesize = 64 });
                Assert.Equal("请求的日志不存在", (string)noLogs["message"]);
                // A folder that does not exist gives FileExists "1".
                var noDir = Service.Post("pub/systemlog/get", new { LogType = "P", LogDirectory = dir + "-x", LogDate = today }, new { rowindex = 0, pagesize = 64 });
                Assert.Equal("1", (string)noDir["data"]["FileExists"]);
                // a folder that no workstation lists is not read
                var unlisted = Service.Post("pub/systemlog/get", new { LogType = "P", LogDirectory = Path.GetDirectoryName(dir), LogDate = today }, new { rowindex = 0, pagesize = 64 });
                Assert.Equal("1", (string)unlisted["data"]["FileExists"]);
            }
            finally
            {
                // The recursive delete removes the folder and its files even when an assertion
                // fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
