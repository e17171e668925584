/*
 * Presents three text settings held in the shared _config object as bool properties that a bound
 * view can read and set. Each property converts between the exact strings "true"/"false" and bool,
 * and raises OnPropertyChanged with its own name after a write.
 */
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    /// <summary>
    /// 运行配置视图模型
    /// </summary>
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 轮询支付结果状态
        /// </summary>
        public bool LoopPayResult
        {
            // The match is case-sensitive, so "True", null or any other text reads as false.
            get { return _config.LoopPayResult == "true"; }
            set
            {
                string newVal = value ? "true" : "false";
                // Compares text rather than bool, so a stored null or "True" is rewritten and
                // notified even when the getter's result stays the same.
                if (newVal != _config.LoopPayResult)
                {
                    _config.LoopPayResult = newVal;
                    OnPropertyChanged("LoopPayResult");
                }
            }
        }

        /// <summary>
        /// 保存通行数据
        /// </summary>
        public bool KeepTollData
        {
            get { return _config.KeepTollData == "true"; }
            set
            {
                string newVal = value ? "true" : "false";
                // Setting the value already stored skips both the write and the notification.
                if (newVal != _config.KeepTollData)
                {
                    _config.KeepTollData = newVal;
                    OnPropertyChanged("KeepTollData");
                }
            }
        }

        /// <summary>
        /// 禁止客人人脸通行
        /// </summary>
        public bool DisableGuestFace
        {
            // As above, only the exact text "true" reads as true.
            get { return _config.DisableGuestFace == "true"; }
            set
            {
                string newVal = value ? "true" : "false";
                if (newVal != _config.DisableGuestFace)
                {
                    _config.DisableGuestFace = newVal;
                    OnPropertyChanged("DisableGuestFace");
                }
            }
        }
    }
}
