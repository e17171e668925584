using System;
using System.IO;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// 图片文件的内容转为 Base64 文本 (文件不存在时抛出 FileNotFoundException)
        /// </summary>
        public static string ImageToBase64String(string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }
    }
}
