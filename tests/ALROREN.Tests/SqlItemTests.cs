/*
 * Posts JSON requests to the service's car-type endpoints and checks each answer against three
 * seeded Park_CarType rows. Each test reads fields from the returned JSON: status, data, paging
 * and error values for the default shape, and errorCode or code, message and pager for the other
 * two shapes.
 */
using System.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Items of type Default, Norretec and Welvavel run their SQL with the request's args.
    /// </summary>
    public class SqlItemTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so the table is cleared and the same three
        /// rows are re-inserted before every test, keeping IDs and counts fixed.
        /// </summary>
        public SqlItemTests()
        {
            Db.Execute("delete from Park_CarType",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 15)",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (2, '大型车', 30)",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (3, '新能源小型车', 20)");
        }

        [Fact]
        public void DefaultItemReturnsTheRowsPagedByQueryFormat()
        {
            var all = Service.Post("park/cartype/list", new { });
            Assert.True((bool)all["status"]);
            Assert.Equal(new[] { "1", "2", "3" }, all["data"].Select(r => (string)r["CarTypeID"]));

            // The filter "小型" matches rows 1 and 3, so total is 2, and rowindex 1 with pagesize 1
            // returns the second match, 新能源小型车.
            var page = Service.Post("park/cartype/list", new { carTypeName = "小型" }, new { rowindex = 1, pagesize = 1 });
            Assert.Equal("新能源小型车", (string)page["data"].Single()["CarTypeName"]);
            Assert.Equal(1, (int)page["rowIndex"]);
            Assert.Equal(2, (int)page["total"]);
        }

        [Fact]
        public void DefaultItemWithoutArrayReturnsOneRowAndNeedsItsRequiredArg()
        {
            var one = Service.Post("park/cartype/get", new { carTypeId = 2 });
            Assert.Equal("30", (string)one["data"]["FreeMin"]);

            // Without carTypeId the call fails and the message names the missing arg.
            var missing = Service.Post("park/cartype/get", new { });
            Assert.False((bool)missing["status"]);
            Assert.Equal("缺少参数:carTypeId", (string)missing["message"]);
        }

        [Fact]
        public void NorretecAndWelvavelItemsAnswerInTheirOwnShapes()
        {
            var norretec = Service.Post("norretec/cartype/list", new { carTypeName = "大型" });
            Assert.Equal("200", (string)norretec["errorCode"]);
            Assert.Equal("大型车", (string)norretec["data"].Single()["CarTypeName"]);

            // With three rows, pageNo 2 at pageSize 2 holds only row 3, and totalPage is 3/2
            // rounded up, which is 2.
            var welvavel = Service.Post("welvavel/cartype/list", new { pageNo = 2, pageSize = 2 });
            Assert.Equal(0, (int)welvavel["code"]);
            Assert.Equal("成功", (string)welvavel["message"]);
            Assert.Equal("3", (string)welvavel["data"].Single()["CarTypeID"]);
            Assert.Equal(2, (int)welvavel["pager"]["pageNo"]);
            Assert.Equal(2, (int)welvavel["pager"]["totalPage"]);
        }
    }
}
