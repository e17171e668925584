using System.ComponentModel;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region Jvms巡检

        /// <summary>
        /// 两次巡检之间的间隔
        /// </summary>
        public string PmCheckEndMininterval { get { return _config.PmCheckEndMininterval; } set { if (_config.PmCheckEndMininterval != value.Trim()) { _config.PmCheckEndMininterval = value.Trim(); OnPropertyChanged("PmCheckEndMininterval"); } } }
        /// <summary>
        /// 巡检 增强验证: 是否在第三遍验证增强身份认证
        /// </summary>
        public bool ThirdValidateRequest { get { return _config.ThirdValidateRequest == "true" ? true : false; } set { var item = value ? "true" : "false"; if (_config.ThirdValidateRequest != item) { _config.ThirdValidateRequest = item; OnPropertyChanged("ThirdValidateRequest"); } } }
        /// <summary>
        /// 第三遍增强验证链接
        /// </summary>
        public string ThirdValidateRequestUrl { get { return _config.ThirdValidateRequestUrl; } set { if (_config.ThirdValidateRequestUrl != value) { _config.ThirdValidateRequestUrl = value.Trim(); OnPropertyChanged("ThirdValidateRequestUrl"); } } }
        /// <summary>
        /// 第三遍增强验证结果上报链接
        /// </summary>
        public string FaceResultCallbackAddress { get { return _config.FaceResultCallbackAddress; } set { if (_config.FaceResultCallbackAddress != value) { _config.FaceResultCallbackAddress = value.Trim(); OnPropertyChanged("FaceResultCallbackAddress"); } } }

        #endregion
    }
}
