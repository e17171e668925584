namespace ALROREN.Pub.Room
{
    /// <summary>
    /// 房间 (Pub_UptownStruct 中的房间节点，上级节点为单元)
    /// </summary>
    public class RoomModel
    {
        /// <summary>
        /// 房间ID
        /// </summary>
        public int RoomID { get; set; }

        /// <summary>
        /// 房间名称
        /// </summary>
        public string RoomName { get; set; }

        /// <summary>
        /// 所在单元ID
        /// </summary>
        public int CellID { get; set; }
    }
}
