/*
 * Helpers for building request signatures. ObjectToMap turns an object's DataMember-annotated
 * public properties into a name-to-string dictionary. GetAsciiSort joins the usable entries of
 * such a dictionary as key=value pairs in ordinal key order. Md5Encrypt32 hashes a string to a
 * 32-character uppercase hex MD5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;



namespace ALROREN.Park.IxveTra
{
    public class IxveTraUtil
    {

        /// <summary>
        /// 对给定的字符串进行MD5(32位)加密
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string Md5Encrypt32(string text)
        {
            string cl = "";
            // The text is encoded as UTF-8 and hashed to a 16-byte digest. BitConverter renders
            // the digest as "AB-CD-…", so removing the dashes leaves 32 hex characters. A null
            // text makes GetBytes throw ArgumentNullException.
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] s = Encoding.UTF8.GetBytes(text);

            s = md5.ComputeHash(s);
            md5.Clear();

            cl = BitConverter.ToString(s);

            cl = cl.Replace("-", "");
            return cl.ToUpper();
        }

        /// <summary>
        /// ASCII升序排序
        /// </summary>
        /// <param name="dataDictionary"></param>
        /// <returns></returns>
        public static string GetAsciiSort(Dictionary<string, string> dataDictionary)
        {
            if (dataDictionary == null)
                return "";

            var keys = dataDictionary.Keys.ToArray();
            // An ordinal comparison orders by character code, so "Zeta" sorts before "alpha" and
            // "a10" sorts before "a2". This differs from a culture-aware sort.
            Array.Sort(keys, string.CompareOrdinal);

            var sb = new StringBuilder();
            bool bFirst = true;
            foreach (var key in keys)
            {
                var val = dataDictionary[key];

                //属性没有值或等于下面的不参与签名
                if (!string.IsNullOrWhiteSpace(val) && key != "appId" && key != "appSercert")
                {
                    // bFirst keeps a '&' off the front, so the separator appears only between
                    // pairs.
                    if (bFirst)
                    {
                        sb.Append(string.Format("{0}={1}", key, val));
                        bFirst = false;
                    }
                    else
                    {
                        sb.Append(string.Format("&{0}={1}", key, val));
                    }
                }
            }

            return sb.ToString();
        }

        public static Dictionary<string, string> ObjectToMap(Object obj)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            Type t = obj.GetType();
            PropertyInfo[] pis = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var pi in pis)
            {
                // Only properties carrying DataMemberAttribute add entries, keyed by the
                // attribute's Name. If Name is unset, the key is null and Add throws. Two
                // properties with the same Name also make Add throw. A null property value is
                // stored as null, which GetAsciiSort then skips.
                var attributes = pi.GetCustomAttributes(typeof(DataMemberAttribute), true);
                var method = pi.GetGetMethod();
                if (method != null && method.IsPublic)
                {
                    foreach (var attribute in attributes)
                    {
                        var rattribute = (DataMemberAttribute)attribute;
                        if (method.Invoke(obj, new object[] { }) != null)
                        {
                            map.Add(rattribute.Name, method.Invoke(obj, new object[] { }).ToString());
                        }
                        else
                        {
                            map.Add(rattribute.Name, null);
                        }
                    }
                }
            }
            return map;
        }
    }
}
