/*
 * Looks up a plate's monthly card through the card charger and answers with its lock status and
 * the start and end of its current paid period as timestamps. A failed lookup, whether it throws
 * or returns Success false, becomes Status 0 with the message; a successful one gives Status 1.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.MCardCharge;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using TordeNia.CardSystem.Server;
using ALROREN.Service.Packages;
using TordeNia.Common;


namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// Answers the monthly card of the plate: its lock status and the period last paid for.
    /// </summary>
    public class ZaltavoGetCarInfoHandler : HandlerBase
    {
        public ZaltavoGetCarInfoHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 处理MainService转发的请求数据
        /// </summary>
        /// <param name="req">请求数据包</param>
        /// <returns>要送的响应包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ZaltavoReqBaseJsonPacket reqPacket = new ZaltavoReqBaseJsonPacket();
            // These reads come before the try, so a missing request key throws out of Handle
            // instead of yielding Status 0.
            reqPacket.ParkNo = req.Data["smallarea_number"].ToString();
            reqPacket.PlateNo = req.Data["plate_number"].ToString();
            reqPacket.Data = new Newtonsoft.Json.Linq.JObject();
            reqPacket.Data["parking_place"] = req.Data["parking_place"].ToString();
            reqPacket.Data["identify_type"] = req.Data["identify_type"].ToString();
            ZaltavoResStuJsonPacket resPacket = new ZaltavoResStuJsonPacket();
            resPacket.Status = 0;

            InfoResult infoResult = null;          

            ChargeParameter para = new ChargeParameter();
            para.Credential = reqPacket.PlateNo;
            para.CredentialType = 1;
            para.PayType = (ALROREN.Center.WSModel.PayType)(-1);

            try
            {
                // Status is set to 1 before the lookup and reset to 0 in the catch, so its final
                // value shows whether the block finished.
                resPacket.Status = 1;
                resPacket.Msg = "成功";

                infoResult = new ParkFactory(Conn).CreateMCardCharger().GetCardInfo(para);
                if (!infoResult.Success) throw new Exception(infoResult.Message);

                Newtonsoft.Json.Linq.JObject o = new Newtonsoft.Json.Linq.JObject();
                // Only the text "1" maps to 1; any other lock status, null included, maps to 2.
                o["lock_status"] = infoResult.LockStatus == "1" ? 1 : 2;
                o["begin_time"] = DateUtil.GetTimestampFromUtc(infoResult.PreExpiry);
                o["end_time"] = DateUtil.GetTimestampFromUtc(infoResult.ExpiryDate);
                resPacket.Data = o;
            }
            catch (Exception e)
            {
                resPacket.Status = 0;
                resPacket.Msg = e.Message;
            }

            return resPacket;
        }
    }
}
