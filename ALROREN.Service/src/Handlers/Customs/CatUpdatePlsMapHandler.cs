/*
 * Validates an area id, a map number and a base64 image from the request, then sends them to the
 * park web service's UpdateBerthMap and turns its result into a response packet. A failed
 * validation returns an error packet at once. Service and decoding failures are caught and
 * reported as code 500.
 */
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class CatUpdatePlsMapHandler : HandlerBase
    {
        public CatUpdatePlsMapHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }
        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            int areaId = 0;
            // The checks run in order and the first one that fails decides the message. areaId
            // must parse as an int, so "12" passes and "12a" fails.
            if (req.Data == null)
            {
                return new Center.Comm.Packets.ResJsonPacket(false, 500, "参数为空");
            }
            else if (req.Data["areaId"] == null || !int.TryParse(req.Data["areaId"].ToString(), out areaId))
            {
                return new Center.Comm.Packets.ResJsonPacket(false, 500, "车场分区编号为空或非整型数字");
            }
            else if (req.Data["mapNo"] == null || string.IsNullOrEmpty(req.Data["mapNo"].ToString()))
            {
                return new Center.Comm.Packets.ResJsonPacket(false, 500, "地图编号为空");
            }
            else if (req.Data["imgData"] == null || string.IsNullOrEmpty(req.Data["imgData"].ToString()))
            {
                return new Center.Comm.Packets.ResJsonPacket(false, 500, "车位地图数据为空");
            }

            Center.Comm.Packets.ResJsonPacket jPacket = new Center.Comm.Packets.ResJsonPacket();
            jPacket.Code = 200;
            jPacket.Status = true;

            try
            {
                Center.WSProxy.CAToneParkWebService client = Center.WSProxy.WSProxyFactory.GetCAToneParkWebService();
                // mapName is optional and is passed as null when absent. Convert.FromBase64String
                // throws on malformed image data, which the catch below reports.
                var result = client.UpdateBerthMap(areaId, 
                    req.Data["mapNo"].ToString(), 
                    req.Data["mapName"]==null?null:req.Data["mapName"].ToString(), 
                    Convert.FromBase64String(req.Data["imgData"].ToString()));
                if (result == null)
                {
                    throw new Exception("更新失败");
                }

                if (result.ErrCode != 0)
                {
                    // A service ErrCode of 200 is rewritten to 500, so a nonzero service error
                    // never leaves with the success code. Status stays true in this branch.
                    if (result.ErrCode == 200) { jPacket.Code = 500; }
                    else { jPacket.Code = result.ErrCode; }
                    jPacket.Message = result.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                jPacket.Code = 500;
                jPacket.Status = false;
                jPacket.Message = ex.Message;
            }

            return jPacket;
        }
    }
}
