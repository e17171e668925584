/*
 * Deletes one unit from the residential structure, together with its children, by id. Validation
 * and the lookup throw, and only the delete call is guarded, so its errors are logged and returned
 * as code 500.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;

using ALROREN.Center.Comm;
using ALROREN.Pub.Room;
using ALROREN.Pub;


namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 删除单元
    /// </summary>
    public class PubCellDeleteHandler : HandlerBase
    {
        public PubCellDeleteHandler(ServiceItemElement config)
            : base(config)
        {

        }
        /// <summary>
        /// 单元删除处理逻辑
        /// 请求参数示例：{"CellID":1123}
        /// </summary>
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            if (req.Data == null) throw new Exception("参数为空");

            int cellID = 0;
            if (req.Data["CellID"] == null || req.Data["CellID"].ToString() == "")
                throw new Exception("编号不能为空");

            // A non-numeric id is rejected here; "0" or "-5" parse but are rejected by the next
            // check with the same message.
            if (!int.TryParse(req.Data["CellID"].ToString(), out cellID))
                throw new Exception("编号必须是数字且大于0");

            if (cellID <= 0)
                throw new Exception("编号必须是数字且大于0");

            ResJsonPacket resJsonPacket = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            IRoomService roomService = pubFactory.GetService<IRoomService>();

            UptownStructModel model = roomService.GetUptownStructInfo(cellID);
            // Only a structure record whose CID is 4 is accepted; any other record, or none, is
            // reported as a missing unit.
            if (model == null || model.CID != 4)
            {
                throw new Exception("单元不存在");
            }

            try
            {
                // The returned count is 0 when nothing was deleted, for example when the unit
                // disappears between the lookup and this call.
                int count = roomService.DeleteUptownStructAndChildren(cellID);
                if (count > 0)
                {
                    resJsonPacket.Code = 200;
                    resJsonPacket.Status = true;
                }
                else
                {
                    resJsonPacket.Code = 500;
                    resJsonPacket.Message = "更新失败：单元已不存在";
                }

            }
            catch (Exception ex)
            {
                // Only exceptions from the delete reach this catch; earlier exceptions propagate
                // to the caller.
                resJsonPacket.Code = 500;
                resJsonPacket.Message = ex.Message;
                Logger.GetRoot().Error(String.Format("删除单元时出现错误:CellID={0}", cellID), ex);

            }


            return resJsonPacket;

        }
    }
}
