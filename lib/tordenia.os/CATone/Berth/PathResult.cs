using System.Collections.Generic;

namespace tordenia.os.CATone.Berth
{
    /// <summary>
    /// 寻车路线结果
    /// </summary>
    public class PathResult
    {
        /// <summary>
        /// 路线类型
        /// </summary>
        public PathTypeEnum Type { get; set; }

        /// <summary>
        /// 各页路线，没有找到路线时为 null
        /// </summary>
        public List<PathInfo> Paths { get; set; }
    }
}
