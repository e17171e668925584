/*
 * Builds a JSON reply for one parking record from query rows: the first row's image path is sent
 * to the file web service, the returned image bytes are Base64-encoded, and the row's license
 * plate and parking lot name are added.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.FileWebServices;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkingImgGetHandler : SqlHandlerBase
    {
        public ParkingImgGetHandler(ServiceItemElement config)
            : base(config)
        {
        }

        protected override JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            var res = new ResJsonPacket();
            res.Status = true;
            res.Code = 200;
            // An empty result is not treated as an error: the reply keeps Status true and Code 200
            // and carries only a message, with no Data.
            if (list.Count() == 0)
            {
                res.Message = "未找到记录";
                return res;
            }

            var mod = list.First();
            ReqImgPathLst rpl = new ReqImgPathLst();
            // The request holds exactly one path, so only index 0 of the reply is read.
            rpl.ImgPathLst = new ReqImgPath[1];
            rpl.ImgPathLst[0] = new ReqImgPath();
            rpl.ImgPathLst[0].ImgPath = mod.ImgDataPath;
            IFileWebServices fileServ = WSProxyFactory.GetFileWebService();
            var resultRpl = fileServ.GetImg(rpl);
            JObject data = new JObject();
            // A missing photo sets Status false and Code 500 without returning early, so Data
            // still carries the plate and lot name, just without an img key.
            if (resultRpl == null || resultRpl.ImgPathDataLst == null || resultRpl.ImgPathDataLst.Count() == 0)
            {
                res.Status = false;
                res.Code = 500;
                res.Message = "未找到相片";
            }
            else
            {
                data["img"] = Convert.ToBase64String(resultRpl.ImgPathDataLst[0].ImgPathData);
            }
            // Null fields become empty strings so both keys are present in Data.
            if (mod.LicensePlate != null)
            {
                data["licensePlate"] = mod.LicensePlate;
            }
            else
            {
                data["licensePlate"] = "";
            }
            if (mod.ParkLotName != null)
            {
                data["parkLotName"] = mod.ParkLotName;
            }
            else
            {
                data["parkLotName"] = "";
            }
            res.Data = data;
            return res;
        }
    }
}
