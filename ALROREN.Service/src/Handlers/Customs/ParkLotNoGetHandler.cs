/*
 * Turns the first row of a SQL query result into a response packet describing one parked car's
 * position: image URL, image path, plate, lot name, floor name and entry/exit times. HandleCore
 * builds a JObject from the row and sets it as the packet's Data. Status stays true with code 200
 * even when no row or image is found; only Message signals those cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using ALROREN.Park.Car;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkLotNoGetHandler : SqlHandlerBase
    {
        public ParkLotNoGetHandler(ServiceItemElement config)
            : base(config)
        {

        }

        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            ResJsonPacket packet = new ResJsonPacket();
            packet.Status = true;
            packet.Code = 200;

            // An empty result returns early with no Data set.
            if (list.Count() == 0)
            {
                packet.Message = "未找到记录";
                return packet;
            }

            JObject jo = new JObject();

            // Only the first row is used. Dynamic member access means a missing column fails only
            // at runtime.
            dynamic p = list.First();

            string imgUrl = CarUtil.GetCarPostionImgUrl(p.ImgDataPath);
            jo["ImgUrl"] = imgUrl;

            if (String.IsNullOrEmpty(imgUrl))
            {
                packet.Message = "未找到图片";
            }

            // ImgPath and both dates are left out when null, while the three text fields fall back
            // to "".
            if (p.ImgDataPath != null)
            {
                jo["ImgPath"] = p.ImgDataPath;
            }

            if (p.LicensePlate != null)
            {
                jo["LicensePlate"] = p.LicensePlate;
            }
            else
            {
                jo["LicensePlate"] = "";
            }

            if (p.ParkLotName != null)
            {
                jo["ParkLotName"] = p.ParkLotName;
            }
            else
            {
                jo["ParkLotName"] = "";
            }

            if (p.FloorName != null)
            {
                jo["FloorName"] = p.FloorName;
            }
            else
            {
                jo["FloorName"] = "";
            }

            if (p.InDate != null)
            {
                // Assigning to DateTime converts the dynamic value before formatting.
                DateTime InDate = p.InDate;
                jo["InDate"] = DateUtil.Format(InDate);
            }

            if (p.OutDate != null)
            {
                DateTime OutDate = p.OutDate;
                jo["OutDate"] = DateUtil.Format(OutDate);
            }

            packet.Data = jo;

            return packet;
        } 
    }
}
