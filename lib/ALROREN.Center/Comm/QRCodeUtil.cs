/*
 * Turns text into a QR code with medium error correction and returns the PNG bytes as Base64 text.
 * Null content is encoded as empty text. Each QR module is drawn as a square of pixelsPerModule
 * pixels, so the image grows with that value.
 */
using System;
using QRCoder;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 二维码图片
    /// </summary>
    public static class QRCodeUtil
    {
        /// <summary>
        /// 把文本编成二维码，返回 PNG 图片的 Base64 文本
        /// </summary>
        /// <param name="content">二维码内容</param>
        /// <param name="pixelsPerModule">每个模块的像素数</param>
        public static string GetBase64QRCodeImg(string content, int pixelsPerModule = 5)
        {
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content ?? string.Empty, QRCodeGenerator.ECCLevel.M))
            using (var png = new PngByteQRCode(data))
            {
                return Convert.ToBase64String(png.GetGraphic(pixelsPerModule));
            }
        }
    }
}
