/*
 * Reads face-capture settings from appSettings and writes a Base64 capture to disk under one
 * folder per day. SaveCapturedPicture takes the root folder from config, or a CapturedPicture
 * folder beside the application when that is empty. It returns the day folder and file name, which
 * the caller can store.
 */
using System;
using System.Configuration;
using System.IO;

namespace ALROREN.Service.Utils
{
    /// <summary>
    /// 人脸抓拍的设置与图片保存
    /// </summary>
    public static class FaceUtil
    {
        /// <summary>
        /// 抓拍全景图 (appSettings SnapFaceOverall 为 true/1)，否则只抓人脸
        /// </summary>
        public static bool SnapFaceOverall
        {
            get
            {
                string value = ConfigurationManager.AppSettings["SnapFaceOverall"];
                // Only "1" or a case-insensitive "true" turns this on; a missing key gives null
                // and therefore false.
                return "1".Equals(value) || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 把抓拍图片 (Base64) 存到 appSettings CapturedPicturePath (默认 CapturedPicture) 下的
        /// yyyyMMdd 目录，文件名 控制器编号_卡号_HHmmssfff + suffix；返回相对该目录的路径
        /// </summary>
        public static string SaveCapturedPicture(string controllerNo, string cardNo, string picture, DateTime time, string suffix)
        {
            string root = ConfigurationManager.AppSettings["CapturedPicturePath"];
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CapturedPicture");
            }
            string day = time.ToString("yyyyMMdd");
            // Example: controller C01, card A12, time 14:03:05.123 and suffix .jpg give
            // C01_A12_140305123.jpg.
            string name = string.Format("{0}_{1}_{2}{3}", controllerNo, cardNo, time.ToString("HHmmssfff"), suffix);
            // CreateDirectory does nothing when the folder already exists, so later saves on the
            // same day reuse it.
            Directory.CreateDirectory(Path.Combine(root, day));
            // Convert.FromBase64String throws FormatException on malformed input after the day
            // folder has been created; WriteAllBytes replaces a file of the same name.
            File.WriteAllBytes(Path.Combine(root, day, name), Convert.FromBase64String(picture));
            return day + "/" + name;
        }
    }
}
