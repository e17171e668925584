/*
 * Forwards a parking auto-order to an external HTTP endpoint. It copies the order fields from the
 * request into a new JSON object and adds the park number from the "c" configuration section. It
 * then encrypts the compact JSON with TripleDES under a configured key and sends it as Base64. The
 * WorkMode setting picks the base URL and the timeout argument, and the reply JSON becomes the
 * data of a 200 packet. Failures along the send path become a 500 packet with a prefixed message.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Text;
namespace ALROREN.Service.Handlers.Customs
{
    public class EltaroGeneParkAutoOrderHandler : HandlerBase
    {
        public EltaroGeneParkAutoOrderHandler(ServiceItemElement config)
            : base(config)
        { }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket ret = new ResJsonPacket();
            JObject jsonobj = new JObject();
            // Each field is read through ToString, so a missing key throws here, before the try
            // block, and the exception leaves Handle rather than producing a 500 packet.
            jsonobj["carPlate"] = req.Data["carPlate"].ToString();
            jsonobj["inTime"] = req.Data["inTime"].ToString();
            jsonobj["outTime"] = req.Data["outTime"].ToString();
            jsonobj["payAmt"] = req.Data["payAmt"].ToString();
            jsonobj["orderId"] = req.Data["orderId"].ToString();
            // laneId and ID must be integer text; Convert.ToInt32 throws a FormatException on
            // anything else, also outside the try.
            jsonobj["laneId"] = Convert.ToInt32(req.Data["laneId"].ToString());
            jsonobj["ID"] = Convert.ToInt32(req.Data["ID"].ToString());
            try
            {
                string mode = ConfigurationManager.AppSettings["WorkMode"];
                CenterSection section = ConfigurationManager.GetSection("c") as CenterSection;
                jsonobj["parkId"] = section.Branch.No;
                // WorkMode "0" sends to the EltaroUse base URL with a timeout argument of 4000.
                // Any other value, including a missing setting (null), goes to EltaroTest with
                // 3000.
                if (mode == "0")
                {
                    DefaultHttpCommunicate http = new DefaultHttpCommunicate(section.Branch.EltaroUse + "/EltaRo/client/geneParkAutoOrder");
                    TripleDESCryptoServiceProvider des3 = new TripleDESCryptoServiceProvider();
                    // The key is the UTF-8 bytes of EltaroKey, and TripleDES accepts only 16 or 24
                    // bytes. ECB mode needs no IV, and the default PKCS7 padding fills the last
                    // block.
                    des3.Key = Encoding.UTF8.GetBytes(section.Branch.EltaroKey);
                    des3.Mode = CipherMode.ECB;
                    ICryptoTransform encryptor = des3.CreateEncryptor();
                    string json = jsonobj.ToString(Formatting.None);
                    byte[] bytesData = Encoding.UTF8.GetBytes(json);
                    json = System.Convert.ToBase64String(encryptor.TransformFinalBlock(bytesData, 0, bytesData.Length));
                    JObject send = http.Send(json, 4000);
                    JObject send2 = JObject.Parse(send.ToString());
                    ret.Data = send2;
                    ret.Code = 200;
                    ret.Status = true;
                }
                else
                {
                    DefaultHttpCommunicate http = new DefaultHttpCommunicate(section.Branch.EltaroTest + "/EltaRo/client/geneParkAutoOrder");
                    TripleDESCryptoServiceProvider des3 = new TripleDESCryptoServiceProvider();
                    des3.Key = Encoding.UTF8.GetBytes(section.Branch.EltaroKey);
                    des3.Mode = CipherMode.ECB;
                    ICryptoTransform encryptor = des3.CreateEncryptor();
                    string json = jsonobj.ToString(Formatting.None);
                    byte[] bytesData = Encoding.UTF8.GetBytes(json);
                    json = System.Convert.ToBase64String(encryptor.TransformFinalBlock(bytesData, 0, bytesData.Length));
                    JObject send = http.Send(json, 3000);
                    JObject send2 = JObject.Parse(send.ToString());
                    ret.Data = send2;
                    ret.Code = 200;
                    ret.Status = true;
                }
            }
            catch (Exception e)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = "上传失败，失败原因：" + e.Message;
                return ret;
            }
            return ret;
        }
    }
}
