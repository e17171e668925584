/*
 * Exercises the service in its center role by calling Program.Dispatch directly with a branch
 * number and a data payload. It then checks that the rows and pictures branches push are kept in
 * Center_Sample under that branch. The constructor creates the table if it is absent and empties
 * it, so each test starts with no rows.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// The service as a center: rows and pictures that branches push, kept per branch (section c,
    /// center branchField BranchNo, imgPath CenterImages).
    /// </summary>
    public class CloudHandlerTests
    {
        public CloudHandlerTests()
        {
            Db.Execute("create table if not exists Center_Sample(Id int, Name varchar(50), BranchNo varchar(20), Pic varchar(255))",
                "delete from Center_Sample");
        }

        static JObject Post(string name, string branchNo, object data)
        {
            // The body wraps the payload as { branchNo, data }, and the handler name is passed
            // separately to Dispatch.
            return ALROREN.Service.Program.Dispatch(name, JsonConvert.SerializeObject(new { branchNo, data }));
        }

        [Fact]
        public void BranchRowsAreInsertedOncePerBranch()
        {
            var meta = new { type = "1", tb = "Center_Sample", keys = "Id", method = "I" };
            Assert.True((bool)Post("center/data/receive", "B1", new { meta, data = new[] { new { Id = 1, Name = "甲" }, new { Id = 2, Name = "乙" } } })["status"]);
            // The same key again from B1 is not inserted twice; from B2 it is that branch's own row.
            Post("center/data/receive", "B1", new { meta, data = new[] { new { Id = 1, Name = "丙" } } });
            Post("center/data/receive", "B2", new { meta, data = new[] { new { Id = 1, Name = "丁" } } });

            // Three rows exist: B1's Ids 1 and 2 and B2's Id 1. B1's repeated Id 1 was skipped, so
            // its name stays 甲.
            Assert.Equal(3, Db.Single<int>("select count(1) from Center_Sample"));
            Assert.Equal("甲", Db.Single<string>("select Name from Center_Sample where Id=1 and BranchNo='B1'"));
            Assert.Equal("丁", Db.Single<string>("select Name from Center_Sample where Id=1 and BranchNo='B2'"));
            // IU updates the branch's row by its keys, and inserts the row that is not there yet
            Post("center/data/receive", "B1", new { meta = new { type = "1", tb = "Center_Sample", keys = "Id", method = "IU" }, data = new[] { new { Id = 1, Name = "戊" }, new { Id = 4, Name = "己" } } });
            // After IU, B1's Id 1 is updated to 戊, B2's Id 1 stays 丁, and B1's new Id 4 is
            // inserted as 己; the three are joined to compare in one assertion.
            Assert.Equal("戊|丁|己", Db.Single<string>("select concat((select Name from Center_Sample where Id=1 and BranchNo='B1'), '|', (select Name from Center_Sample where Id=1 and BranchNo='B2'), '|', (select Name from Center_Sample where Id=4 and BranchNo='B1'))"));

            var reply = Post("center/data/receive", "B1", new { meta = new { type = "1", tb = "Center_Sample", keys = "Id" }, data = new[] { new { Id = 3 } } });
            // A meta without a method is refused.
            Assert.Equal("req.data.meta is illegal", (string)reply["message"]);
        }

        [Fact]
        public void BranchPicturesAreSavedAndTheRowPointsAtThem()
        {
            // The picture is written under CenterImages in the base directory, which must exist
            // first.
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "CenterImages"));
            Db.Execute("insert into Center_Sample(Id,Name,BranchNo) values(5,'图','B1'),(5,'图','B2')");
            var meta = new { type = "1", tb = "Center_Sample", keys = "Id", method = "U" };
            var ok = Post("center/data/image/receive", "B1", new { meta, data = new { Id = 5 }, imgs = new[] { new { ext = ".jpg", mapfield = "Pic", imgdata = "/9j/4AAQ" } } });
            Assert.True((bool)ok["status"]);

            string pic = Db.Single<string>("select Pic from Center_Sample where Id=5 and BranchNo='B1'");
            // Pic holds a path relative to the base directory, and the file there holds the
            // decoded base64 bytes.
            Assert.Equal(Convert.FromBase64String("/9j/4AAQ"), File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, pic)));
            // Only B1's row is updated; B2's row with the same Id keeps a null Pic.
            Assert.Null(Db.Single<string>("select Pic from Center_Sample where Id=5 and BranchNo='B2'"));

            Post("center/data/image/receive", "B2", new { meta, data = new { Id = 5 }, imgs = new[] { new { ext = ".jpg", mapfield = "Pic", imgdata = "" } } });
            // An empty imgdata stores the text No Picture in the mapped column.
            Assert.Equal("No Picture", Db.Single<string>("select Pic from Center_Sample where Id=5 and BranchNo='B2'"));

            var bad = Post("center/data/image/receive", "B1", new { meta = new { type = "1", tb = "Center_Sample;drop", keys = "Id", method = "U" }, data = new { Id = 5 }, imgs = new[] { new { ext = ".jpg", mapfield = "Pic", imgdata = "" } } });
            // A table name containing a semicolon is refused, and the message is prefixed with the
            // branch.
            Assert.Equal("分点B1:req.meta.tb is illegal", (string)bad["message"]);
        }
    }
}
