using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;

namespace ALROREN.Service.Handlers.Customs
{
    public class CheckOrderReq
    {
        public string plate_number
        {
            get;
            set;
        }
        public int type
        {
            get;
            set;
        }
        public string app_id
        {
            get;
            set;
        }
        public string key
        {
            get;
            set;
        }
        //生成key
        public void GeneratKey(string appSecret)
        {
            string originStr = appSecret + plate_number + type.ToString() + app_id;
            using (MD5 md5Hash = MD5.Create())
            {
                string hash = GetMd5Hash(md5Hash, originStr);
                key = hash.ToUpper();
            }
        }

        private static string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        public CheckOrderReq() { }
    }
};
