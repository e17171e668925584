/*
 * Queries and updates visitor orders in Pub_GuestOrder by order number and checks visitor details
 * against blacklisted rows in Pub_GuestInfo, each method issuing one statement on the shared
 * DbContext.
 */
using System;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Guest
{
    /// <summary>
    /// 访客服务 (表 Pub_GuestOrder 访客订单, Pub_GuestInfo 访客信息)
    /// </summary>
    public class GuestService : IGuestService
    {
        /// <summary>
        /// 订单状态: 已注销
        /// </summary>
        public const int StatusLogout = 2;

        private readonly DbContext _db;

        public GuestService(DbContext db)
        {
            _db = db;
        }

        public bool ExistsOrder(string orderNo)
        {
            return _db.GetSingle<int>("select count(1) from Pub_GuestOrder where OrderNo=@OrderNo", new SqlParameter("@OrderNo", orderNo)) > 0;
        }

        public int GetExamineUserId(string orderNo)
        {
            return _db.GetSingle<int>("select UserID from Pub_GuestOrder where OrderNo=@OrderNo", new SqlParameter("@OrderNo", orderNo));
        }

        public int GetCallBackStatus(string orderNo)
        {
            return _db.GetSingle<int>("select CallBackStatus from Pub_GuestOrder where OrderNo=@OrderNo", new SqlParameter("@OrderNo", orderNo));
        }

        public void ExamineLogOut(string orderNo)
        {
            // Sets Status to StatusLogout (2) and stamps LogoutTime from the database server
            // clock; the row is kept, unlike CancelVistor which deletes it.
            _db.Excute("update Pub_GuestOrder set Status=@Status,LogoutTime=getdate() where OrderNo=@OrderNo",
                new SqlParameter("@Status", StatusLogout), new SqlParameter("@OrderNo", orderNo));
        }

        public int CancelVistor(string orderNo)
        {
            return _db.Excute("delete from Pub_GuestOrder where OrderNo=@OrderNo", new SqlParameter("@OrderNo", orderNo));
        }

        public bool ValidateGuestInfo(int identityType, string identityNo, string mobile)
        {
            // Each branch counts only when its input is non-empty: nulls become '' so
            // @IdentityNo<>'' or @Mobile<>'' switches that branch off, e.g. a null identityNo with
            // a mobile set checks the mobile alone; with both empty nothing matches and the guest
            // is valid.
            int black = _db.GetSingle<int>(@"select count(1) from Pub_GuestInfo where IsBlack=1
                and ((@IdentityNo<>'' and IdentityType=@IdentityType and IdentityNo=@IdentityNo) or (@Mobile<>'' and Mobile=@Mobile))",
                new SqlParameter("@IdentityType", identityType),
                new SqlParameter("@IdentityNo", identityNo ?? string.Empty),
                new SqlParameter("@Mobile", mobile ?? string.Empty));
            return black == 0;
        }
    }
}
