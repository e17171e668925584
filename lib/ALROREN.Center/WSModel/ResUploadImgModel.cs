/*
 * Response to an image upload, giving the path where the stored image can be found.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 抓拍图片的返回结果
    /// </summary>
    [Serializable]
    public class ResUploadImgModel : ResBaseModel
    {
        public string ImgPath { get; set; }
    }
}
