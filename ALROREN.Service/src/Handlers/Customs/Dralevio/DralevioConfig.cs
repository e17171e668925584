/*
 * Holds the connection settings for the Dralevio interface as plain get/set properties with no
 * validation, and every value is null until assigned.
 */
namespace ALROREN.Service.Handlers.Customs.Dralevio
{
    /// <summary>
    /// 接口配置
    /// </summary>
    public class DralevioConfig
    {
        /// <summary>
        /// Backing fields, read and written only through the matching properties below.
        /// </summary>
        private string _ipAddr;
        private string _suffix;
        private string _UserName;
        private string _PassWord;
        private string _methodname;

        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddr
        {
            get { return _ipAddr; }
            set { _ipAddr = value; }
        }

        /// <summary>
        /// Web接口URI地址
        /// </summary>
        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }
    
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord
        {
            get { return _PassWord; }
            set { _PassWord = value; }
        }

        /// <summary>
        /// 方法名（使用时大写）
        /// </summary>
        public string MethodName
        {
            // The value is returned exactly as stored. No upper-casing happens here, so callers
            // must apply it themselves.
            get { return _methodname; }
            set { _methodname = value; }
        }

    }
}
