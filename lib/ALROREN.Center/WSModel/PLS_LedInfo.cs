/*
 * Guidance display update: the remaining space count plus arrow direction, animation, and color,
 * each given as an int code.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 车位引导屏的余位及箭头
    /// </summary>
    [Serializable]
    public class PLS_LedInfo
    {
        public string LedNo { get; set; }
        public int RemainCarNum { get; set; }
        public int ArrowAspect { get; set; }
        public int ArrowAction { get; set; }
        public int ArrowColor { get; set; }
    }
}
