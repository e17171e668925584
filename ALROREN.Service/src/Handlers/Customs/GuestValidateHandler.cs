/*
 * Checks whether a guest may be registered. It reads an identity number with its type, a mobile
 * number, or both from the request, requires at least one, and asks the guest service whether the
 * guest is valid. A valid guest gets a 200 success packet. Otherwise a 532 failure packet reports
 * the guest as blacklisted.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Pub.Guest;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 访客信息校验处理器
    /// </summary>
    public class GuestValidateHandler : HandlerBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config">配置对象</param>
        public GuestValidateHandler(Configurations.ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>返回的Json对象</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            string mobile = null; //手机
            int identityType = 0; //证件类型
            string identityNo = null; //证件号

            // The identity type is required, and must parse as an integer, only when an identity
            // number is given; otherwise identityType stays 0 and identityNo stays null.
            if (req.Data["identityNo"] != null && req.Data["identityNo"].ToString() != "")
            {
                if (req.Data["identityType"] == null || req.Data["identityType"].ToString() == "")
                {
                    throw new Exception("证件类型为空");
                }
                if (!int.TryParse(req.Data["identityType"].ToString(), out identityType))
                {
                    throw new Exception("证件类型无效");
                }
                identityNo = req.Data["identityNo"].ToString();
            }
            // A mobile value is taken as it is, so an empty string passes here and fails only the
            // check below, when no identity number was given either.
            if (req.Data["mobile"] != null)
            {
                mobile = req.Data["mobile"].ToString();
            }
            if (string.IsNullOrEmpty(identityNo) && string.IsNullOrEmpty(mobile))
            {
                throw new Exception("访客证件号、手机号必须录入一项");
            }

            ResJsonPacket resJson = new ResJsonPacket();
            PubFactory factory = new PubFactory();
            var guestService = factory.GetService<IGuestService>();
            // The service gets the raw values, so it may receive identityType 0 with a null
            // identityNo, or a null mobile.
            bool isValid = guestService.ValidateGuestInfo(identityType, identityNo, mobile);
            if (isValid)
            {
                resJson.Code = 200;
                resJson.Status = true;
                resJson.Message = "有效的访客";
            }
            else
            {
                resJson.Code = 532;
                resJson.Status = false;
                resJson.Message = "该用户在黑名单中,如需继续登记,请到访客信息中启用该用户";
            }
            return resJson;
        }
    }
}
