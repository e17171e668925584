/*
 * Presents three string-valued settings on _config as bool properties. Each getter returns true
 * only for the exact text "true", so null or other casing reads false. Each setter stores "true"
 * or "false" and raises a change notification only when the stored text differs.
 */
namespace ALROREN.Client.Setup.Config.ViewModels {
    using System.ComponentModel;
    using System.Windows.Controls;

    using ALROREN.Pub;

    using TordeNia.Common;

    public partial class ConfigViewModel : INotifyPropertyChanged {
        #region Public Properties

        public bool IsFixedRemoteIp {
            get { return _config.IsFixedRemoteIp == "true"; }

            set {
                var val = value ? "true" : "false";
                // The comparison is on stored text, not the bool result. For example, stored
                // "True" reads false, but setting false still rewrites it to "false" and notifies.
                if (_config.IsFixedRemoteIp != val) {
                    _config.IsFixedRemoteIp = val;
                    OnPropertyChanged("IsFixedRemoteIp");
                }
            }
        } 

        public bool DirectlyOutOnScanOutQrcode {
            get { return _config.DirectlyOutOnScanOutQrcode == "true"; }

            set {
                var val = value ? "true" : "false";
                if (_config.DirectlyOutOnScanOutQrcode != val) {
                    _config.DirectlyOutOnScanOutQrcode = val;
                    OnPropertyChanged("DirectlyOutOnScanOutQrcode");
                }
            }
        } 

        public bool ScanQrCode {
            get { return _config.ScanQrCode == "true"; }

            set {
                var val = value ? "true" : "false";
                if (_config.ScanQrCode != val) {
                    // The write comes before the notification, so listeners that read ScanQrCode
                    // see the new value.
                    _config.ScanQrCode = val;
                    OnPropertyChanged("ScanQrCode");
                }
            }
        }

        #endregion
    }
}
