/*
 * Inserts and removes rows of Pub_CloudAsyncNotice through the DbContext given at construction:
 * one call adds a notice stamped with the database server's clock, another removes every notice
 * under a key and type pair.
 */
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.CloudAsyncNotice
{
    /// <summary>
    /// 云盒异步通知服务 (Pub_CloudAsyncNotice)
    /// </summary>
    public class CloudAsyncNoticeService : ICloudAsyncNoticeService
    {
        private readonly DbContext _db;

        public CloudAsyncNoticeService(DbContext db)
        {
            _db = db;
        }

        public void AddCloudAsyncNotice(CloudAsyncNoticeModel model)
        {
            // A null NoticeContent is sent as DBNull so the column stores SQL NULL; CDateTime
            // comes from getdate() on the server, not from the caller's clock.
            _db.Excute("insert into Pub_CloudAsyncNotice(NoticeKey,NoticeType,NoticeContent,CDateTime) values(@NoticeKey,@NoticeType,@NoticeContent,getdate())",
                new SqlParameter("@NoticeKey", model.NoticeKey),
                new SqlParameter("@NoticeType", model.NoticeType),
                new SqlParameter("@NoticeContent", (object)model.NoticeContent ?? System.DBNull.Value));
        }

        public void DeleteCloudAsyncNotice(string noticeKey, int noticeType)
        {
            _db.Excute("delete from Pub_CloudAsyncNotice where NoticeKey=@NoticeKey and NoticeType=@NoticeType",
                new SqlParameter("@NoticeKey", noticeKey), new SqlParameter("@NoticeType", noticeType));
        }
    }
}
