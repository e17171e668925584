/*
 * Records one door opening for an access controller. It marks the door as open in Acss_DoorSet and
 * then appends an Acss_IORecord entry stamped with the database server's time.
 */
using System;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Acss.Controller
{
    /// <summary>
    /// 门禁控制器服务 (created by name through AcssFactory.GetService)
    /// </summary>
    public class ControllerService : IControllerService
    {
        private readonly DbContext _db;

        public ControllerService(DbContext db)
        {
            _db = db;
        }

        public void UpdateRecordState(string cardId, string controllerNo, int roomId, int doorNo, int openMode, string memo, int ioFlag)
        {
            // If no door row matches, nothing is updated and no error is raised; the record below
            // is still inserted.
            _db.Excute("update Acss_DoorSet set DoorState=1 where ControllerNo=@ControllerNo and DoorNo=@DoorNo",
                new SqlParameter("@ControllerNo", controllerNo), new SqlParameter("@DoorNo", doorNo));
            // getdate() takes the time from SQL Server, not from this machine. A null card ID or
            // memo is sent as DBNull so the column gets NULL, and the door number is passed as
            // text.
            _db.Excute(@"insert into Acss_IORecord(CardID,ControllerNo,DoorNo,RoomID,IODateTime,OpenMode,IOFlag,Memo)
                values(@CardID,@ControllerNo,@DoorNo,@RoomID,getdate(),@OpenMode,@IOFlag,@Memo)",
                new SqlParameter("@CardID", (object)cardId ?? DBNull.Value),
                new SqlParameter("@ControllerNo", controllerNo),
                new SqlParameter("@DoorNo", doorNo.ToString()),
                new SqlParameter("@RoomID", roomId),
                new SqlParameter("@OpenMode", openMode),
                new SqlParameter("@IOFlag", ioFlag),
                new SqlParameter("@Memo", (object)memo ?? DBNull.Value));
        }
    }
}
