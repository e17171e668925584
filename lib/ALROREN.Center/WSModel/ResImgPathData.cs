/*
 * One returned image: its path, optionally its raw bytes, and its access URL.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 一张图片: 路径、数据、访问地址
    /// </summary>
    [Serializable]
    public class ResImgPathData
    {
        public string ImgPath { get; set; }
        public byte[] ImgPathData { get; set; }
        public string ImgPathUrl { get; set; }
    }
}
