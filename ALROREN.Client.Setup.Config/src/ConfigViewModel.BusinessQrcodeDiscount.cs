/*
 * Presents three on/off settings held as strings in _config as bool properties for binding. Each
 * getter treats only the exact text "true" as on. Each setter writes "true" or "false" and raises
 * a change notice only when the stored text differs.
 */
using System.ComponentModel;
using System.Dynamic;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        public bool IsValidAtLastOnScanningBusinessFixedQrcode
        {
            // Any other stored text reads as false, including null or "True".
            get { return _config.IsValidAtLastOnScanningBusinessFixedQrcode == "true"; }
            set
            {
                var newValue = value ? "true" : "false";
                // The check compares text rather than bools, so setting true over a stored "True"
                // rewrites it as "true" and still notifies.
                if (newValue != _config.IsValidAtLastOnScanningBusinessFixedQrcode)
                {
                    _config.IsValidAtLastOnScanningBusinessFixedQrcode = newValue;
                    OnPropertyChanged("IsValidAtLastOnScanningBusinessFixedQrcode");
                }
            }
        }

        public bool IsDiscountDeductedAfterBound
        {
            get { return _config.IsDiscountDeductedAfterBound == "true"; }
            set
            {
                var newValue = value ? "true" : "false";
                if (newValue != _config.IsDiscountDeductedAfterBound)
                {
                    _config.IsDiscountDeductedAfterBound = newValue;
                    OnPropertyChanged("IsDiscountDeductedAfterBound");
                }
            }
        }

        public bool AllowChangeLPWhenCarIn
        {
            get { return _config.AllowChangeLPWhenCarIn == "true"; }
            set
            {
                var newValue = value ? "true" : "false";
                // Unchanged text skips both the write and the notice.
                if (newValue != _config.AllowChangeLPWhenCarIn)
                {
                    _config.AllowChangeLPWhenCarIn = newValue;
                    OnPropertyChanged("AllowChangeLPWhenCarIn");
                }
            }
        }
    }
}
