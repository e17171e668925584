/*
 * Takes a JSON array of vehicles removed from the in-lot list and forwards it to
 * ReportDataService.PushParkingDeleteInfos. It reports 200 on success and 500 when the list is
 * empty or malformed, when the service returns a nonzero ErrCode, or when any step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Center;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.ReportData;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Car;
using tordenia.os.Util;
using ResResult = ALROREN.Center.WSModel.ResResult;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 场内车列表删除信息
    /// </summary>
    public class PushParkingDeleteInfoHandler : HandlerBase
    {
        /// <summary>
        /// 初始化场内车列表删除信息的新实例
        /// </summary>
        /// <param name="config">配置信息</param>
        public PushParkingDeleteInfoHandler(Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 处理请求信息
        /// </summary>
        /// <param name="req">请求数据包</param>
        /// <returns>响应数据包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResResult r = new ResResult(1, "");
            ResJsonPacket resPack = new ResJsonPacket();
            resPack.Code = 200;
            resPack.Status = true;
            // Null Data throws out of Handle; every failure after this point becomes a 500
            // response instead.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            try
            {
                if (req.Data == null || req.Data["car"] == null || string.IsNullOrWhiteSpace(req.Data["car"].ToString()))
                {
                    throw new Exception("场内车列表删除信息为空");
                }

                // "car" holds a JSON string that is deserialized into the list; malformed JSON
                // throws and is caught below.
                List<ParkingDeleteInfo> parkingDeleteInfos = ObjectFactory.JsonDeserialize<List<ParkingDeleteInfo>>(req.Data["car"].ToString());
                // An empty array such as "[]" is rejected.
                if (!parkingDeleteInfos.Any())
                {
                    throw new Exception("场内车列表删除信息为空");
                }
                var service = CenterFactory.GetService<ReportDataService>();
                r = service.PushParkingDeleteInfos(parkingDeleteInfos);
                // ErrCode 0 means success; a nonzero code only marks the response as a 500, and
                // the message stays empty.
                if (r.ErrCode != 0)
                {
                    resPack.Code = 500;
                    resPack.Status = false;
                }
            }
            catch (Exception exp)
            {
                resPack.Code = 500;
                resPack.Status = false;
                resPack.Message = exp.Message;
            }
            return resPack;
        }
    }
}
