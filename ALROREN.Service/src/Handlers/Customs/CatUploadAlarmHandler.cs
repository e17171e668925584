/*
 * Validates an alarm report (time, content, and a type code or description) and, for one
 * configured customer code, forwards it to an outside service. Handle throws on any invalid field
 * rather than returning an error packet. Once the input passes, it starts from a 200 packet that
 * AfterHandle may downgrade. AfterHandle picks the upload by ReadDbSet.CustomerCode, and
 * FenvelorUploadAlarm writes the upload outcome back into that same packet.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using tordenia.os.Custom.Fenvelor;
using tordenia.os.Util;
using System;
using Logger = tordenia.os.Util.Logger;

namespace ALROREN.Service.Handlers.Customs
{
    public class CatUploadAlarmHandler : HandlerBase
    {
        public CatUploadAlarmHandler(ServiceItemElement config)
            : base(config)
        { }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket ret = new ResJsonPacket();
            ret.Code = 200;
            ret.Status = true;

            DateTime time = DateTime.MinValue;
            string content = "";
            int type = 0;
            string typeDesc = "";

            if (req.Data["time"] != null && req.Data["time"].ToString() != "")
            {
                // The time arrives as text and is converted by DateUtil.FromLong; a missing or
                // empty value throws instead.
                time = ALROREN.Center.Comm.DateUtil.FromLong(req.Data["time"].ToString());
            }
            else
            {
                throw new Exception("报警时间为空");
            }

            if (req.Data["content"] != null && req.Data["content"].ToString() != "")
            {
                content = req.Data["content"].ToString();
            }
            else
            {
                throw new Exception("报警内容为空");
            }

            // type is optional, but a value that is given must parse as an int: a failed TryParse
            // throws, while a missing or empty value leaves type at 0.
            if (req.Data["type"] != null && req.Data["type"].ToString() != "" 
                && !int.TryParse(req.Data["type"].ToString(), out type))
            {
                throw new Exception("报警类型代码无效");
            }

            if (req.Data["typeDesc"] != null && req.Data["typeDesc"].ToString() != "")
            {
                typeDesc = req.Data["typeDesc"].ToString();
            }

            // A type of 0 counts as absent, so a non-zero code or a description must be present;
            // type "0" with no typeDesc is rejected here.
            if (type == 0 && string.IsNullOrEmpty(typeDesc))
            {
                throw new Exception("报警类型代码与描述都为空");
            }

            if (ret.Status)
            {
                AfterHandle(time, type, typeDesc, content, ret);
            }
            return ret;
        }

        private void AfterHandle(DateTime time, int type, string typeDesc, string content, ResJsonPacket ret)
        {
            // Any customer code other than "fenvelor" returns without uploading, leaving the 200
            // packet unchanged.
            switch (ReadDbSet.CustomerCode)
            {
                case "fenvelor":
                    // The description is sent when present, otherwise the code as text: type 3
                    // with an empty typeDesc sends "3".
                    FenvelorUploadAlarm(time, string.IsNullOrEmpty(typeDesc) ? type.ToString() : typeDesc, content, ret);
                    return;
                default:
                    return;
            }
        }

        public static void FenvelorUploadAlarm(DateTime time, string typeDesc, string content, ResJsonPacket ret)
        {
            try
            {
                FenvelorService svc = ObjectFactory.GetService<FenvelorService>();
                ResResult s = svc.UploadAlarmData(time, content, typeDesc);
                if (s.Success)
                {
                    ret.Message = "实时报警信息推送成功";
                }
                else
                {
                    // A failed result and a thrown exception both set code 521 and status false,
                    // carrying the service's error text or the exception message.
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = s.ErrMsg;
                }
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error("实时报警信息推送时出现错误", e);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = e.Message;
            }
        }
    }
}
