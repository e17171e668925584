/*
 * Request carrying the list of image paths to fetch.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 图片路径列表 (取图片地址的请求)
    /// </summary>
    [Serializable]
    public class ReqImgPathLst
    {
        public ReqImgPath[] ImgPathLst { get; set; }
    }
}
