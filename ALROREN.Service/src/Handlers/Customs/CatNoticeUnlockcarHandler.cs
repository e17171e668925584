/*
 * Checks an area number and a licence plate from the request, then forwards them to a web service
 * that asks the car wallet to release a vehicle lock. A failed check returns an error packet at
 * once. A null reply, a non-zero remote error code or any exception is mapped onto the packet's
 * Code, Status and Message.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 通知车钱包进行车辆锁定解除处理器
    /// </summary>
    public class CatNoticeUnlockcarHandler : HandlerBase
    {

        public CatNoticeUnlockcarHandler(ServiceItemElement config) : base(config)
        {

        }
        public override JsonPacket Handle(JsonPacket req)
        {
            int areaId = 0;
            if (req.Data == null)
            {
                return new ResJsonPacket(false, (int)RestCode.ERROR, "参数为空");
            }
            else if (req.Data["areaId"] == null || !int.TryParse(req.Data["areaId"].ToString(), out areaId))
            {
                return new ResJsonPacket(false, (int)RestCode.ERROR, "车场分区编号为空或非整型数字");
            }
            else if (req.Data["licensePlate"] == null || string.IsNullOrEmpty(req.Data["licensePlate"].ToString()))
            {
                return new ResJsonPacket(false, (int)RestCode.ERROR, "车牌号为空");
            }

            // The packet starts as success and changes only when the service reports a non-zero
            // ErrCode or the call fails.
            ResJsonPacket packet = new ResJsonPacket();
            packet.Code = (int)RestCode.SUCCESS;
            packet.Status = true;

            try
            {
                CAToneParkWebService toneService = WSProxyFactory.GetCAToneParkWebService();
                ResResult res = toneService.NoticeUnlockCar(areaId, req.Data["licensePlate"].ToString());
                if (res == null)
                {
                    // A null reply is thrown so that the catch below turns it into an error
                    // packet.
                    throw new Exception("无法通知用户解除车辆锁定");
                }
                if (res.ErrCode != 0)
                {
                    // A remote ErrCode of 200 is replaced by RestCode.ERROR, while any other
                    // non-zero code, for example 5, is returned as Code 5. In both cases the
                    // service's ErrMsg becomes the message.
                    if (res.ErrCode == 200)
                    {
                        packet.Code = (int)RestCode.ERROR;
                    }
                    else
                    {
                        packet.Code = res.ErrCode;
                    }
                    packet.Status = false;
                    packet.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                packet.Code = (int)RestCode.ERROR;
                packet.Status = false;
                packet.Message = ex.Message;
            }

            return packet;
        }
    }
}
