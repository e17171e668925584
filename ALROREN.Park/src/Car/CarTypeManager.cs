/*
 * Data contracts for parking-space counts. ParkLotNumberModel holds a lot's total and remaining
 * spaces plus a list of per-area AreaParkLotInfo entries, each with its own total and remaining
 * count. The DataMember names set the lower-camel keys used when serialized.
 */
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Xml.Serialization;


using TordeNia.Common.Data;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    [DataContract(Name = "ParkLotNumberModel")]
    public class ParkLotNumberModel
    {
        [DataMember(Name = "total")]
        public int Total { get; set; }

        [DataMember(Name = "remain")]
        public int Remain { get; set; }

        /// <summary>
        /// Null unless assigned, since the class never creates the list itself.
        /// </summary>
        [DataMember(Name = "area")]
        public List<AreaParkLotInfo> Area { get; set; }
    }

    [DataContract(Name = "AreaParkLotInfo")]
    public class AreaParkLotInfo
    {
        [DataMember(Name = "areaID")]
        public string AreaID { get; set; }
        [DataMember(Name = "areaName")]
        public string AreaName { get; set; }
        [DataMember(Name = "areaTotal")]
        public int AreaTotal { get; set; }
        [DataMember(Name = "areaRemain")]
        public int AreaRemain { get; set; }
    }
}
