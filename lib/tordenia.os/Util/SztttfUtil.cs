namespace tordenia.os.Util
{
    /// <summary>
    /// 苏州通停通付的编码
    /// </summary>
    public static class SztttfUtil
    {
        /// <summary>
        /// 车牌颜色编码: 蓝 1，黄 2，黑 3，白 4，绿 5，其他 9
        /// </summary>
        public static int GetPlateColor(string plateColor)
        {
            if (string.IsNullOrEmpty(plateColor))
                return 9;
            if (plateColor.Contains("蓝")) return 1;
            if (plateColor.Contains("黄")) return 2;
            if (plateColor.Contains("黑")) return 3;
            if (plateColor.Contains("白")) return 4;
            if (plateColor.Contains("绿")) return 5;
            return 9;
        }
    }
}
