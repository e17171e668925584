/*
 * Checks the dispatcher's answer to an unknown route and the log routes that list and return
 * service.log. The listing and fetch tests first post the unknown route, so the log holds a known
 * line to search for.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace ALROREN.Tests
{
    public class LogHandlerTests
    {
        [Fact]
        public void UnknownRouteAnswersAnErrorPacket()
        {
            var res = Service.Post("no/such/route", new { });

            Assert.False((bool)res["status"]);
            Assert.Equal(500, (int)res["code"]);
            // The error text is the route appended to a fixed prefix.
            Assert.Equal("路径不存在no/such/route", (string)res["message"]);
        }

        [Fact]
        public void LogFilesListsTheServiceLog()
        {
            Service.Post("no/such/route", new { });

            var res = Service.Post("log/files", new { });

            Assert.True((bool)res["status"]);
            Assert.Contains(res["data"]["files"], f => (string)f["filename"] == "service.log");
        }

        [Fact]
        public void FetchReturnsTheLogAsTextOrZip()
        {
            Service.Post("no/such/route", new { });

            var txt = Service.Post("log/fetch", new { file = "service.log", type = "txt" });
            var text = Encoding.UTF8.GetString(Convert.FromBase64String((string)txt["data"]["content"]));
            Assert.Contains("路径不存在no/such/route", text);

            // type is accepted in upper case and answered as zip. The content is base64 of a gzip
            // stream, so it is read with GZipStream and not as a zip archive.
            var zip = Service.Post("log/fetch", new { file = "service.log", type = "ZIP" });
            Assert.Equal("zip", (string)zip["data"]["type"]);
            using (var gz = new GZipStream(new MemoryStream(Convert.FromBase64String((string)zip["data"]["content"])), CompressionMode.Decompress))
            using (var reader = new StreamReader(gz))
            {
                Assert.Contains("路径不存在no/such/route", reader.ReadToEnd());
            }
        }

        [Fact]
        public void FetchRefusesAFileOutsideTheLogFolder()
        {
            // A relative path out of the log folder gets the same answer as a missing file.
            var res = Service.Post("log/fetch", new { file = "../ALROREN.Service.dll", type = "txt" });

            Assert.False((bool)res["status"]);
            Assert.Equal("文件不存在", (string)res["message"]);
        }
    }
}
