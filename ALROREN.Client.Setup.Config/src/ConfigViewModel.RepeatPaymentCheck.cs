/*
 * Exposes three settings held in _config as bindable properties: two flags kept as the strings
 * "true"/"false" and one string passed through unchanged. Each setter writes to _config and raises
 * a change notification only when the stored text actually changes.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy;
using Newtonsoft.Json;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region 担保车辆

        /// <summary>
        /// 是否保存站端信息
        /// </summary>
        public bool SaveWorkStationOnCalc
        {
            // Only the exact lowercase "true" reads as true; null, "True" or any other text reads
            // as false.
            get { return _config.SaveWorkStationOnCalc == "true"; }
            set
            {
                var a = value ? "true" : "false";
                // Compares the stored text, so a stored "True" set to true is rewritten as "true"
                // and notifies.
                if (_config.SaveWorkStationOnCalc != a)
                {
                    _config.SaveWorkStationOnCalc = a;
                    OnPropertyChanged("SaveWorkStationOnCalc");
                }
            }

        }

        /// <summary>
        /// 是否启用重复停车支付的验证超时
        /// </summary>
        public bool CheckRepeatParkPay
        {
            // Same exact-text rule as above.
            get { return _config.CheckRepeatParkPay == "true"; }
            set
            {
                var a = value ? "true" : "false";
                if (_config.CheckRepeatParkPay != a)
                {
                    _config.CheckRepeatParkPay = a;
                    OnPropertyChanged("CheckRepeatParkPay");
                }
            }

        }

        /// <summary>
        /// 重复停车支付离岗时间
        /// </summary>
        public string CheckRepeatParkPayTime
        {
            get { return _config.CheckRepeatParkPayTime; }
            set
            {
               
                // Plain string comparison with no trimming or validation, so null and "" count as
                // different values.
                if (_config.CheckRepeatParkPayTime != value)
                {
                    _config.CheckRepeatParkPayTime = value;
                    OnPropertyChanged("CheckRepeatParkPayTime");
                }
            }

        }

        #endregion
    }
}
