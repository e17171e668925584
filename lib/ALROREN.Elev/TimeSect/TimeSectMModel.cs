using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ALROREN.Elev.TimeSect
{
    /// <summary>
    /// 梯控时间段组
    /// </summary>
    public class TimeSectMModel
    {
        /// <summary>
        /// 时间段组ID
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// 时间段组名称
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 组内的时间段
        /// </summary>
        public List<TimeSectDModel> TimeSects { get; set; }

        public JObject ToJson()
        {
            return JObject.FromObject(this);
        }
    }
}
