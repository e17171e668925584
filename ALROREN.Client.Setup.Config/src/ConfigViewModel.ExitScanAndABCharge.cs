/*
 * Presents three text-valued settings held in the shared _config object as checkbox-style bool
 * properties for WPF binding. Each getter reads the stored text as a flag. Each setter writes
 * "true" or "false" back and raises a change notification only when the stored text actually
 * changes.
 */
using System.ComponentModel;
using System.Windows;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    /// <summary>
    /// 配置视图模型
    /// </summary>
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 仅允许车辆出场时扫描二维码
        /// </summary>
        public bool OnlyAllowScanQrcodeWhenCarAtExit
        {
            get
            {
                // Only the exact lowercase text "true" reads as checked; null, empty or "True" all
                // read as false.
                return _config.OnlyAllowScanQrcodeWhenCarAtExit == "true";
            }
            set
            {
                string isChecked = value ? "true" : "false";
                // A stored null or "True" never equals the new text, so it is overwritten with the
                // normalized form and notified.
                if (_config.OnlyAllowScanQrcodeWhenCarAtExit == isChecked)
                {
                    return;
                }
                _config.OnlyAllowScanQrcodeWhenCarAtExit = isChecked;
                OnPropertyChanged("OnlyAllowScanQrcodeWhenCarAtExit");
            }
        }

        /// <summary>
        /// 启用AB扇区现金收费
        /// </summary>
        public bool EnableABCharge
        {
            get
            {
                return _config.EnableABCharge == "true";
            }
            set
            {
                string isChecked = value ? "true" : "false";
                if (_config.EnableABCharge == isChecked)
                {
                    return;
                }
                _config.EnableABCharge = isChecked;
                OnPropertyChanged("EnableABCharge");
            }
        }

        /// <summary>
        /// 启用刷卡签到（不判断车辆入场）
        /// </summary>
        public bool EnableCardSignNoJudgCarIn
        {
            get
            {
                return _config.EnableCardSignNoJudgCarIn == "true";
            }
            set
            {
                string isChecked = value ? "true" : "false";
                if (_config.EnableCardSignNoJudgCarIn == isChecked)
                {
                    return;
                }
                _config.EnableCardSignNoJudgCarIn = isChecked;
                // As in the other setters, the name passed must match the property name exactly,
                // or bound controls will not refresh.
                OnPropertyChanged("EnableCardSignNoJudgCarIn");
            }
        }
    }
}
