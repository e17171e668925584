/*
 * Validates an outdoor parking detector record from a JSON request, copies it into an
 * OutdoorDetectionDevModel and uploads it through a web service proxy, then maps the proxy's error
 * code onto the response packet. Each validation failure returns a 500 packet with a message
 * before any remote call is made. When syncType is 3, the name, mac, type and date checks are
 * skipped, so the model sent carries only AreaID, SyncType and DevNo.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using System;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm;
using tordenia.os.Util;
using System.Globalization;
using ALROREN.Center.WSModel;

namespace ALROREN.Service.Handlers.Customs
{
    public class CatUploadOutdoorDetectorHandler : HandlerBase
    {
        public CatUploadOutdoorDetectorHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// The checks run in a fixed order: data present, integration enabled, syncType parses as
        /// an integer, devNo not empty. The first check that fails decides the message returned.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            int areaID = ConfigUtil.CatAreaID;
            int syncType = 0;
            // iTemp defaults to 1, so a missing or empty devType gives DevType 1. It is replaced
            // only when devType is present and parses as an integer.
            int iTemp = 1;

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            if (!ConfigUtil.CatEnabled)
            {
                return new ResJsonPacket(false, 500, "未接入车安通");
            }
            // The value is parsed from its text form. For example, "2" gives 2, while "abc" or
            // "2.5" fails and returns 500. No range check is made, so 0 or negative values pass.
            if (req.Data["syncType"] == null ||
                !int.TryParse(req.Data["syncType"].ToString(), out syncType))
            {
                return new ResJsonPacket(false, 500, "同步类型为空或非整型数字");
            }
            if (req.Data["devNo"] == null ||
                req.Data["devNo"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "编号为空");
            }

            var dev = new OutdoorDetectionDevModel();
            dev.AreaID = areaID;
            dev.SyncType = syncType;
            dev.DevNo = req.Data["devNo"].ToString();
            // Every syncType other than 3 takes the full validation path below.
            if(syncType != 3) //非删除的情况下
            {
                if (req.Data["fullName"] == null ||
                    req.Data["fullName"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "名称为空");
                }
                if (req.Data["mac"] == null ||
                    req.Data["mac"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "Mac地址为空");
                }
                // devType is optional, but a present, non-empty value that fails to parse rejects
                // the whole request rather than falling back to 1.
                if (req.Data["devType"] != null &&
                    req.Data["devType"].ToString() != "")
                {
                    if (!int.TryParse(req.Data["devType"].ToString(), out iTemp))
                    {
                        return new ResJsonPacket(false, 500, "设备类型无效");
                    }
                }
                dev.FullName = req.Data["fullName"].ToString();
                dev.Mac = req.Data["mac"].ToString();
                dev.DevType = iTemp;
                DateTime dealTime;
                // mapNo, areaNo and remark are copied whenever the key exists, even as empty
                // strings. Unlike fullName and mac, they are never required.
                if (req.Data["mapNo"] != null)
                {
                    dev.MapNo = req.Data["mapNo"].ToString();
                }
                if (req.Data["areaNo"] != null)
                {
                    dev.AreaNo = req.Data["areaNo"].ToString();
                }
                if (req.Data["remark"] != null)
                {
                    dev.Remark = req.Data["remark"].ToString();
                }
                // createDate must match the pattern with milliseconds exactly; surrounding
                // whitespace is allowed. A value without the ".fff" part fails and returns 500. A
                // missing or empty value uses the local current time.
                if (req.Data["createDate"] != null &&
                    req.Data["createDate"].ToString() != "")
                {
                    if (DateTime.TryParseExact(req.Data["createDate"].ToString(),
                    "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture,
                    DateTimeStyles.AllowWhiteSpaces, out dealTime))
                    {
                        dev.CreateDate = dealTime;
                    }
                    else
                    {
                        return new ResJsonPacket(false, 500, "非法的创建时间");
                    }
                }
                else
                {
                    dev.CreateDate = DateTime.Now;
                }
                // updateDate follows the same rules as createDate: exact pattern or a 500
                // response, and the local current time when missing or empty.
                if (req.Data["updateDate"] != null &&
                    req.Data["updateDate"].ToString() != "")
                {
                    if (DateTime.TryParseExact(req.Data["updateDate"].ToString(),
                    "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture,
                    DateTimeStyles.AllowWhiteSpaces, out dealTime))
                    {
                        dev.UpdateDate = dealTime;
                    }
                    else
                    {
                        return new ResJsonPacket(false, 500, "非法的更新时间");
                    }
                }
                else
                {
                    dev.UpdateDate = DateTime.Now;
                }
            }

            // The response starts as success. It is downgraded only by a non-zero ErrCode or by an
            // exception in the block below.
            var resRet = new ResJsonPacket();
            resRet.Code = 200;
            resRet.Status = true;
            try
            {
                var api = ALROREN.Center.WSProxy.WSProxyFactory.GetCAToneParkWebService();
                var result = api.UploadOutdoorDetectionDev(dev);
                // A null result is thrown so that the catch below produces the 500 packet and
                // writes the log entry.
                if (result == null)
                {
                    throw new Exception("上传失败");
                }
                if (result.ErrCode != 0)
                {
                    // Mapping 200 to 500 keeps a remote failure from carrying the success code.
                    // Other non-zero codes pass through unchanged; for example, ErrCode 3 yields
                    // Code 3 with Status false and the remote message.
                    if (result.ErrCode == 200)//200代表接口执行错误
                    {
                        resRet.Code = 500;
                    }
                    else
                    {
                        resRet.Code = result.ErrCode;
                    }
                    resRet.Status = false;
                    resRet.Message = result.ErrMsg;
                    tordenia.os.Util.Logger.GetRoot().Error(string.Format("上传室外车位检测器到车安通时出现错误：{0}", result.ErrMsg));
                }
            }
            catch (Exception ex)
            {
                // Failures in creating the proxy, in the call itself and in the null-result case
                // all end here as Code 500 with the exception message.
                resRet.Code = 500;
                resRet.Status = false;
                resRet.Message = ex.Message;
                tordenia.os.Util.Logger.GetRoot().Error("上传室外车位检测器到车安通时出现错误：", ex);
            }

            return resRet;
        }

    }
}
