/*
 * Serialises a list of parking-space states into the response JSON, together with the resCode and
 * resMsg values taken from the base packet.
 */
using System.Collections.Generic;

using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.Car;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 实时泊车状态应答
    /// </summary>
    public class AlvebexGetSpaceInfoResJsonPacket : Handlers.Customs.AlvebexResJsonPacket
    {
        private List<ParkLotStatusInfo> parkLotStatusInfos;

        /// <summary>
        /// 车位状态列表
        /// </summary>
        public List<ParkLotStatusInfo> ParkLotStatusInfos
        {
            get { return parkLotStatusInfos; }
            set { parkLotStatusInfos = value; }
        }

        #region 实现父类方法

        /// <summary>
        /// 转换数据包数据为json对象
        /// </summary>
        /// <returns></returns>
        public override JObject ToJObject()
        {
            JObject jTransferPacket = new JObject();

            // A null or empty list omits the "data" key entirely rather than writing an empty
            // array.
            if (this.ParkLotStatusInfos != null && this.ParkLotStatusInfos.Count > 0)
            {
                JArray jParkSpaceStatus = new JArray();
                // The array is attached before it is filled; because it has no parent yet,
                // Newtonsoft stores that same instance, so the later Add calls appear in the
                // output.
                jTransferPacket["data"] = jParkSpaceStatus;

                foreach (var info in ParkLotStatusInfos)
                {
                    JObject jPayemntInfo = new JObject();
                    // parkId and parkName come from the packet itself and are repeated on every
                    // space entry.
                    jPayemntInfo["parkId"] = ParkId;
                    jPayemntInfo["parkName"] = ParkName;
                    jPayemntInfo["area"] = info.AreaName;
                    jPayemntInfo["spaceNo"] = info.ParkLotName;
                    jPayemntInfo["floorName"] = info.FloorName;
                    jPayemntInfo["status"] = info.Status;

                    jParkSpaceStatus.Add(jPayemntInfo);
                }
            }

            // resCode and resMsg are written in every case, even when there is no data.
            jTransferPacket["resCode"] = this.ResCode;
            jTransferPacket["resMsg"] = this.ResMsg;
            return jTransferPacket;
        }

        #endregion
    }
}
