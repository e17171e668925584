/*
 * Builds the JSON bodies of park-facing replies: a base packet that merges resCode and resMsg into
 * its Data object, and a derived packet that instead lists free-space counts per park area.
 * Callers fill ResCode, ResMsg and either Data or ParkLotSurplusInfos, then call ToJObject to get
 * the object to send; the derived class ignores Data entirely.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TordeNia.CardSystem.Server;
using TordeNia.Common;
using tordenia.os.CATone;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Service.Packages;
using ALROREN.Park.MCardCharge;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Center.WSModel;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 车场接口响应包基类JsonPacket
    /// </summary>
    public class AlvebexResJsonPacket : JsonPacket
    {
        int parkId;
        string parkName;
        int resCode;
        string resMsg;
        JToken data;

        public int ParkId
        {
            get { return parkId; }
            set { parkId = value; }
        }

        public string ParkName
        {
            get { return parkName; }
            set { parkName = value; }
        }

        public int ResCode
        {
            get { return resCode; }
            set { resCode = value; }
        }

        public string ResMsg
        {
            get { return resMsg; }
            set { resMsg = value; }
        }

        public override JToken Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 父类转换为常见的JObject ，使用前一定把此类KEY定义要规范大小写，所以用JSON转成JObject数据时大小写同意
        /// </summary>
        /// <returns></returns>
        public override JObject ToJObject()
        {
            JObject jo = null;
            if (Data == null)
            {
                // With no Data, the reply carries only resCode and resMsg.
                jo = new JObject();
            }
            else
            {
                // Data is cast rather than copied, so the returned object is the same instance as
                // Data and resCode and resMsg are written into it; a Data that is not a JObject,
                // such as a JArray, makes the cast throw InvalidCastException.
                jo = (JObject)Data;
            }
            jo["resCode"] = ResCode;
            jo["resMsg"] = ResMsg;
            return jo;
        }
    }

    /// <summary>
    /// 获取车场剩余车位数响应包
    /// </summary>
    public class AlvebexGetFreeSpaceNumResJsonPacket : AlvebexResJsonPacket
    {
        List<ParkLotSurplusInfo> freeSpaces;

        public List<ParkLotSurplusInfo> ParkLotSurplusInfos
        {
            get { return freeSpaces; }
            set { freeSpaces = value; }
        }

        /// <summary>
        /// 父类转换为常见的JObject ，使用前一定把此类KEY定义要规范大小写，所以用JSON转成JObject数据时大小写同意
        /// </summary>
        /// <returns></returns>
        public override JObject ToJObject()
        {

            // Starts from an empty object, so anything held in Data is not sent by this packet.
            JObject jo = new JObject();

            // The data key is only added when the list has entries; a null or empty list yields
            // just resCode and resMsg. With two areas, data becomes an array of two items, each
            // carrying the area id, the area number and UseLotNow.
            if (ParkLotSurplusInfos != null && ParkLotSurplusInfos.Count > 0)
            {
                JArray datas = new JArray();
                jo["data"] = datas;
                JObject item;
                foreach (ParkLotSurplusInfo p in ParkLotSurplusInfos)
                {
                    item = new JObject();
                    item["parkId"] = p.AreaId;
                    item["parkName"] = p.AreaNo;  //车位分区名称使用车场分区编号
                    item["freeSpaceNum"] = p.UseLotNow;
                    datas.Add(item);
                }
            }

            jo["resCode"] = ResCode;
            jo["resMsg"] = ResMsg;

            return jo;
        }
    }

}
