/*
 * Exposes three settings of the wrapped _config object for binding, turning two string flags into
 * booleans and passing one string through. Each setter writes to _config and raises
 * PropertyChanged only when the stored text actually changes.
 */
namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public bool NeedApproveOnRegisterGuest
        { 
            // Only the exact, case-sensitive text "true" reads as true; "True" or null read as
            // false.
            get { return this._config.NeedApproveOnRegisterGuest == "true"; }
            set
            {
                var newValue = value ? "true" : "false";

                if (!(this._config.NeedApproveOnRegisterGuest == newValue))
                {
                    this._config.NeedApproveOnRegisterGuest = newValue;
                    this.OnPropertyChanged("NeedApproveOnRegisterGuest");
                }
            }
        }

        public bool HasGroupDev
        {
            // This flag is stored as "1" or "0", so a stored "true" reads as false.
            get { return this._config.HasGroupDev == "1"; }
            set
            {
                var newValue = value ? "1" : "0";

                if (this._config.HasGroupDev != newValue)
                {
                    this._config.HasGroupDev = newValue;
                    this.OnPropertyChanged("HasGroupDev");
                }
            }
        }

        public string ValidTime4WaitChargeInfo
        {
            get { return this._config.ValidTime4WaitChargeInfo; }
            set
            {
                // Strings are compared by exact text, so "30" and " 30" differ and raise a
                // notification.
                if (this._config.ValidTime4WaitChargeInfo != value)
                {
                    this._config.ValidTime4WaitChargeInfo = value;
                    this.OnPropertyChanged("ValidTime4WaitChargeInfo");
                }
            }
        }
    }
}
