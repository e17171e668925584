namespace tordenia.os.Custom.Yg
{
    /// <summary>
    /// Yg 平台的代码转换
    /// </summary>
    public static class YgUtil
    {
        /// <summary>
        /// 车牌颜色转为平台代码: 蓝 0，黄 1，白 2，黑 3，绿 4；其它 (含空) 为 0
        /// </summary>
        public static string GetPlateColorCode(string plateColor)
        {
            switch ((plateColor ?? "").Trim())
            {
                case "黄":
                case "黄色":
                    return "1";
                case "白":
                case "白色":
                    return "2";
                case "黑":
                case "黑色":
                    return "3";
                case "绿":
                case "绿色":
                    return "4";
                default:
                    return "0";
            }
        }
    }
}
