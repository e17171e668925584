using System.Security.Cryptography;
using System.Text;

namespace tordenia.os.Util
{
    /// <summary>
    /// 摘要计算
    /// </summary>
    public static class SecurityUtil
    {
        /// <summary>
        /// UTF-8 文本的 MD5 摘要，32 位小写十六进制
        /// </summary>
        public static string MD5Encrypt32(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// UTF-8 文本的 MD5 摘要 (同 MD5Encrypt32)
        /// </summary>
        public static string Md5Hash(string text)
        {
            return MD5Encrypt32(text);
        }
    }
}
