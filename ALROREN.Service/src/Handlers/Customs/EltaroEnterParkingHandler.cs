/*
 * Forwards a vehicle-entry record to an external enterParking HTTP endpoint. Handle copies
 * carPlate, inTime, orderId, laneId and ID from the request and adds the branch number as parkId.
 * It serialises the object as compact JSON, encrypts it with Triple DES in ECB mode keyed by the
 * UTF-8 bytes of EltaroKey, and sends the Base64 text. WorkMode "0" selects the EltaroUse base URL
 * with a send timeout of 4000; any other value, including a missing one, selects EltaroTest with
 * 3000. The reply is parsed as a JSON object and returned with code 200, and a failure inside the
 * try becomes code 500.
 */
using System;
using System.Text;

using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;

using log4net;
using ALROREN.Center.Configurations;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Service.Packages;
using ALROREN.Park.Controller;
using tordenia.os.Custom;
using TordeNia.Common;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSModel;

using System.Configuration;
using System.Security.Cryptography;
using Newtonsoft;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class EltaroEnterParkingHandler : HandlerBase
    {
        public EltaroEnterParkingHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Fields are read before the try block, so a missing field or a non-numeric laneId or
            // ID throws out of Handle instead of producing the 500 reply.
            ResJsonPacket reData = new ResJsonPacket();//调用返回
            JObject body = new JObject();
            body["carPlate"] = req.Data["carPlate"].ToString();
            body["inTime"] = req.Data["inTime"].ToString();
            body["orderId"] = req.Data["orderId"].ToString();
            body["laneId"] = Convert.ToInt32(req.Data["laneId"].ToString());
            body["ID"] = Convert.ToInt32(req.Data["ID"].ToString());//机构编码
            try
            {
                string WorkMode = ConfigurationManager.AppSettings["WorkMode"];
                CenterSection section = ConfigurationManager.GetSection("c") as CenterSection;
                body["parkId"] = section.Branch.No;//车场编号
                // Only the exact string "0" selects the production address.
                if (WorkMode == "0")//正式环境
                {
                    DefaultHttpCommunicate httpcomm = new DefaultHttpCommunicate(section.Branch.EltaroUse + "/EltaRo/client/enterParking");
                    // Setting Key requires 16 or 24 bytes, so an EltaroKey of any other UTF-8
                    // length throws here and ends in the 500 reply. Padding is left at the
                    // provider default.
                    TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider()
                    {
                        Key = System.Text.Encoding.UTF8.GetBytes(section.Branch.EltaroKey),
                        Mode = CipherMode.ECB
                    };
                    ICryptoTransform crypto = tdsp.CreateEncryptor();
                    string body1 = body.ToString(Newtonsoft.Json.Formatting.None);
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(body1);
                    // The whole compact JSON is encrypted in one TransformFinalBlock call and
                    // Base64-encoded, and that text is the entire request body.
                    body1 = Convert.ToBase64String(crypto.TransformFinalBlock(buffer, 0, buffer.Length));

                    var retData = httpcomm.Send(body1, 4000);
                    // The reply must be a JSON object, because non-object text makes JObject.Parse
                    // throw, which is reported as code 500.
                    JObject post = JObject.Parse(retData.ToString());
                    reData.Data = post;
                    reData.Code = 200;
                    reData.Status = true;
                }
                else //测试环境
                {
                    // The test branch repeats the production steps with a different base address
                    // and a shorter timeout.
                    DefaultHttpCommunicate httpcomm = new DefaultHttpCommunicate(section.Branch.EltaroTest + "/EltaRo/client/enterParking");
                    TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider()
                    {
                        Key = System.Text.Encoding.UTF8.GetBytes(section.Branch.EltaroKey),
                        Mode = CipherMode.ECB
                    };
                    ICryptoTransform crypto = tdsp.CreateEncryptor();
                    string body1 = body.ToString(Newtonsoft.Json.Formatting.None);
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(body1);
                    body1 = Convert.ToBase64String(crypto.TransformFinalBlock(buffer, 0, buffer.Length));

                    var retData = httpcomm.Send(body1, 3000);
                    JObject post = JObject.Parse(retData.ToString());
                    reData.Data = post;
                    reData.Code = 200;
                    reData.Status = true;
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended to the fixed prefix, so the caller sees the cause
                // in Message.
                reData.Code = 500;
                reData.Status = false;
                reData.Message = "上传失败，失败原因：" + ex.Message;
            }
            return reData;
        }

    }
}
