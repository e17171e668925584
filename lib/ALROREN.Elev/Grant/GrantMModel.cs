using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ALROREN.Elev.Grant
{
    /// <summary>
    /// 梯控权限组
    /// </summary>
    public class GrantMModel
    {
        /// <summary>
        /// 权限组ID
        /// </summary>
        public int GrantID { get; set; }

        /// <summary>
        /// 权限组名称
        /// </summary>
        public string GrantName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 权限明细 (控制器、楼层、时间段组)
        /// </summary>
        public List<GrantDModel> Grants { get; set; }

        public JObject ToJson()
        {
            return JObject.FromObject(this);
        }
    }
}
