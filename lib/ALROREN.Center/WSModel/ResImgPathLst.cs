/*
 * Response listing the returned images alongside the inherited result fields.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 图片列表 (取图片或图片地址的返回结果)
    /// </summary>
    [Serializable]
    public class ResImgPathLst : ResBaseModel
    {
        public ResImgPathData[] ImgPathDataLst { get; set; }
    }
}
