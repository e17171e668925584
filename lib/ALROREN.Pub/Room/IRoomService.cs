namespace ALROREN.Pub.Room
{
    /// <summary>
    /// 小区结构服务 (Pub_UptownStruct)
    /// </summary>
    public interface IRoomService
    {
        /// <summary>
        /// 取节点；没有时为 null
        /// </summary>
        UptownStructModel GetUptownStructInfo(int id);

        /// <summary>
        /// 取房间及其所在单元；没有时为 null
        /// </summary>
        RoomModel GetRoomInfo(int roomId);

        /// <summary>
        /// 删除节点及其全部下级节点，返回删除的行数
        /// </summary>
        int DeleteUptownStructAndChildren(int id);
    }
}
