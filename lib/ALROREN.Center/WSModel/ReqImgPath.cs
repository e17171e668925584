/*
 * One image path inside an image request.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 图片路径
    /// </summary>
    [Serializable]
    public class ReqImgPath
    {
        public string ImgPath { get; set; }
    }
}
