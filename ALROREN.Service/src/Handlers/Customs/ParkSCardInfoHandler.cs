/*
 * Reads a stored-value card's holder name, balance and licence plate for the credential and
 * credential type in the request. It uses a card charger from a ParkFactory built on the handler's
 * connection.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.SCardCharge;
using log4net;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取储值卡余额处理器
    /// </summary>
    public class ParkSCardInfoHandler : HandlerBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config"></param>
        public ParkSCardInfoHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            var param = new Parameter();

            param.Credential = req.Data["credential"].ToString();
            // credentialtype must convert to int, so a missing or non-numeric value throws before
            // any lookup.
            param.CredentialType = req.Data["credentialtype"].ToObject<int>();

            InfoResult result = null;

            // The factory is disposed as soon as the card info has been read.
            using (var parkFactory = new ParkFactory(Conn))
            {
                var sCardCharge = parkFactory.CreateSCardCharger();

                result = sCardCharge.GetCardInfo(param);
            }

            // A null result, or one with Success false, throws instead of building a failure
            // packet.
            if (result == null)
                throw new Exception("未找到卡片信息");

            if (!result.Success)
                throw new Exception(result.Message);

            var res = new ResJsonPacket();
            res.Data = new JObject();
            res.Data["name"] = result.Name;
            res.Data["balance"] = result.Balance;
            res.Data["carno"] = result.LicensePlate;
            res.Code = 200;
            res.Status = true;

            return res;
        }
    }
}
