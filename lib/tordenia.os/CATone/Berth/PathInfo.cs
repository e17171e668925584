namespace tordenia.os.CATone.Berth
{
    /// <summary>
    /// 寻车路线的一页: 场图编号与其上的路线
    /// </summary>
    public class PathInfo
    {
        /// <summary>
        /// 场图编号
        /// </summary>
        public string MapNo { get; set; }

        /// <summary>
        /// 路线 (以空格分隔的 "x,y" 坐标点)
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 路线说明
        /// </summary>
        public string PathDesc { get; set; }

        /// <summary>
        /// 页码说明
        /// </summary>
        public string PageDesc { get; set; }
    }
}
