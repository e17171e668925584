using System;

namespace ALROREN.Pub.Room
{
    /// <summary>
    /// 小区结构节点 (Pub_UptownStruct)：小区、楼栋、单元 (CID 4)、房间，按 ParentID 成树
    /// </summary>
    [Serializable]
    public class UptownStructModel
    {
        public int AutoID { get; set; }
        /// <summary>
        /// 上级节点
        /// </summary>
        public int ParentID { get; set; }
        /// <summary>
        /// 节点层级 (4 单元)
        /// </summary>
        public int CID { get; set; }
        public string FullName { get; set; }
    }
}
