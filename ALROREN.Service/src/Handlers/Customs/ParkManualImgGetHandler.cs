/*
 * Builds a JSON parking-record reply from the first row of a SQL result, adding a snapshot image
 * path that a file web service returns for that row's ParkLotNo. An empty result gives a
 * successful packet with a message and no Data. Null text columns become empty strings, while null
 * dates are left out. Any failure in the image lookup is logged and rethrown as a generic
 * exception.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs {
    public class ParkManualImgGetHandler : SqlHandlerBase {
        public ParkManualImgGetHandler(ServiceItemElement config) : base(config) { }

        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null) {
            var res = new ResJsonPacket();

            res.Status = true;
            res.Code = 200;

            // Status stays true and Code 200 even here, so callers can only tell this case by the
            // Message and the missing Data.
            if(list.Count() == 0) {
                res.Message = "未找到记录";
                return res;
            }

            var obj = new JObject();
            // Only the first row is read, and any further rows are ignored.
            dynamic sqlResult = list.First();

            try {
                var fileWs = WSProxyFactory.GetFileWebService();
                var ret = (ResUploadImgModel)fileWs.GetSnap(sqlResult.ParkLotNo);
                // A null reply, an empty path and ResStatus 0 all count as no image: ImgPath is
                // set to "", the service's ResStatusDesc is used as the message when present, and
                // Status stays true.
                if(ret == null || string.IsNullOrEmpty(ret.ImgPath) || ret.ResStatus == 0) {
                    obj["ImgPath"] = "";
                    res.Message = (ret != null && !string.IsNullOrEmpty(ret.ResStatusDesc)) ? ret.ResStatusDesc : "未找到图片";
                } else {
                    obj["ImgPath"] = ret.ImgPath;
                }
            } catch(Exception ex) {
                Logger.GetRoot().Error("查找停车图片路径时出现错误。", ex);
                // The new exception does not carry the caught one, so its details are only in the
                // log.
                throw new Exception("查找停车图片路径时出现错误。");
            }

            // Null text columns are written as "", so these keys are always present.
            if(sqlResult.LicensePlate != null) {
                obj["LicensePlate"] = sqlResult.LicensePlate;
            } else {
                obj["LicensePlate"] = "";
            }

            if(sqlResult.ParkLotNo != null) {
                obj["ParkLotNo"] = sqlResult.ParkLotNo;
            } else {
                obj["ParkLotNo"] = "";
            }

            if(sqlResult.ParkLotName != null) {
                obj["ParkLotName"] = sqlResult.ParkLotName;
            } else {
                obj["ParkLotName"] = "";
            }

            if(sqlResult.FloorName != null) {
                obj["FloorName"] = sqlResult.FloorName;
            } else {
                obj["FloorName"] = "";
            }

            // Unlike the text fields, a null date leaves its key out entirely; for example, a row
            // with a null OutDate yields no OutDate key.
            if(sqlResult.InDate != null) {
                DateTime date = sqlResult.InDate;
                obj["InDate"] = DateUtil.Format(date);
            }

            if(sqlResult.OutDate != null) {
                DateTime date = sqlResult.OutDate;
                obj["OutDate"] = DateUtil.Format(date);
            }

            res.Data = obj;

            return res;
        }
    }
}
