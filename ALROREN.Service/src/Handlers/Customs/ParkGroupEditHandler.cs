/*
 * Updates an existing user group's name, berth count, monthly charge limit and remark by id. A
 * missing required field (name, berthNumber, id) or a malformed maxMonthCharge is reported by
 * returning a 500 packet rather than by throwing. The existence check and the update run in a try
 * that converts exceptions into 500 responses.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Pub;
using ALROREN.Pub.Card;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkGroupEditHandler : HandlerBase
    {
        public ParkGroupEditHandler(ServiceItemElement config) : base(config) { }

        #region Override Handle Method

        /// <summary>
        /// 处理业务请求
        /// </summary>
        /// <param name="req">请求上下文</param>
        /// <returns>返回</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();
            int iBerth;
            int iMaxMonthCharge = 0;
            string sRemark = "";
            string sName = "";

            if (req.Data["name"] != null && req.Data["name"].ToString() != "")
            {
                sName = req.Data["name"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "组名称不能为空");
            }
            if (req.Data["berthNumber"] == null || !int.TryParse(req.Data["berthNumber"].ToString(),out iBerth))
            {
                return new ResJsonPacket(false, 500, "团体车位数输入参数无效");
            }
            int iId;
            if (req.Data["id"] == null || !int.TryParse(req.Data["id"].ToString(), out iId))
            {
                return new ResJsonPacket(false, 500, "组号输入参数无效");
            }
            // This field is optional, but an absent value leaves 0, and 0 is written to
            // MaxChargeOfMonth below. An absent remark likewise writes an empty string, so every
            // call overwrites all four fields.
            if (req.Data["maxMonthCharge"] != null && req.Data["maxMonthCharge"].ToString() != "")
            {
                if (!int.TryParse(req.Data["maxMonthCharge"].ToString(),out iMaxMonthCharge))
                {
                    return new ResJsonPacket(false, 500, "团体卡月最高扣费限额参数输入无效");
                }
            }
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                sRemark = req.Data["remark"].ToString();
            }
            try
            {
                PubFactory pubFactory = new PubFactory();
                ICardService cardService = pubFactory.GetService<ICardService>();
                
                ParkUserGroupMModel parkUserGroupMModel = new ParkUserGroupMModel();
                // Existence is checked first, so a missing id reports a clear message instead of a
                // zero-row update.
                if (!cardService.ExistsGroupId(iId))
                {
                    throw new Exception("不存在该组号，请重新输入");
                }
                parkUserGroupMModel.GroupName = sName;
                parkUserGroupMModel.GroupBerth = iBerth;
                parkUserGroupMModel.Remark = sRemark;
                parkUserGroupMModel.MaxChargeOfMonth = iMaxMonthCharge;
                int result = cardService.UpdateByGroupId(iId, parkUserGroupMModel);

                // Only a positive result fills Data with the id and sets Code 200. A result of 0
                // sets nothing here, so the packet goes back with ResJsonPacket's default field
                // values.
                if (result > 0)
                {
                    resp.Data = new Newtonsoft.Json.Linq.JObject();
                    resp.Data["id"] = iId;
                    resp.Code = 200;
                    resp.Status =true;
                }

            }
            catch (System.Exception oEx)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = oEx.Message;
            }
            return resp;
        }               
        #endregion
    }
}
