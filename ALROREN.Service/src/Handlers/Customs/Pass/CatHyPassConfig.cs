/*
 * Static read-only accessors over appSettings keys with the "hypt." prefix. Each property reads
 * the setting again on every access and returns a built-in default only when the key is absent. A
 * key that is present but empty is returned as it stands. Timeout defaults to 10, From to "UT" and
 * BranchNo to "1".
 */
using System.Configuration;

namespace ALROREN.Service.Handlers.Customs.Pass
{
    public class CatHyPassConfig
    {
        /// <summary>
        /// The fallback applies only when the key is missing, not when it is present but blank.
        /// </summary>
        public static string CenterUrl
        {
            get
            {
                if (ConfigurationManager.AppSettings["hypt.centerUrl"] == null)
                {
                    return "http://10.11.6.129:12345/hy/park/UploadData";
                }
                return ConfigurationManager.AppSettings["hypt.centerUrl"];
            }
        }

        public static string HeartUrl
        {
            get
            {
                if (ConfigurationManager.AppSettings["hypt.heartUrl"] == null)
                {
                    return "http://10.11.6.129:12345/hy/park/Heart";
                }
                return ConfigurationManager.AppSettings["hypt.heartUrl"];
            }
        }

        public static string PrivateKey
        {
            get
            {
                if (ConfigurationManager.AppSettings["hypt.privateKey"] == null)
                {
                    return "";
                }
                return ConfigurationManager.AppSettings["hypt.privateKey"];
            }
        }

        /// <summary>
        /// This reads the key "hypt.timout". A present value that is not an integer makes int.Parse
        /// throw a FormatException on every read.
        /// </summary>
        public static int Timeout
        {
            get
            {
                if (ConfigurationManager.AppSettings["hypt.timout"] == null)
                {
                    return 10;
                }
                return int.Parse(ConfigurationManager.AppSettings["hypt.timout"]);
            }
        }

        public static string From
        {
            get
            {
                if (ConfigurationManager.AppSettings["hypt.from"] == null)
                {
                    return "UT";
                }
                return ConfigurationManager.AppSettings["hypt.from"];
            }
        }

        public static string BranchNo
        {
            get
            {
                if (ConfigurationManager.AppSettings["hypt.branchNo"] == null)
                {
                    return "1";
                }
                return ConfigurationManager.AppSettings["hypt.branchNo"];
            }
        }
    }
}
