/*
 * Exposes three settings of the shared _config object as bindable properties, storing the two
 * flags as the strings "true" and "false". Each setter writes through to _config and raises a
 * change notification only when the stored text differs.
 */
using System.ComponentModel;
using ALROREN.Pub;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        public bool EnableUrlForPhotoAddress
        {
            get
            {
                // The match is exact and case-sensitive, so "True", null or any other text reads
                // as false.
                return _config.EnableUrlForPhotoAddress == "true";
            }
            set
            {
                string pg = value ? "true" : "false";
                // Because text is compared rather than booleans, a stored "TRUE" that reads as
                // false is still rewritten when false is set.
                if (pg != _config.EnableUrlForPhotoAddress)
                {
                    _config.EnableUrlForPhotoAddress = pg;
                    this.OnPropertyChanged("EnableUrlForPhotoAddress");
                }
            }
        }
        public string ParkGateOpenProtocol
        {
            get
            {
                return _config.ParkGateOpenProtocol;
            }
            set
            {
                // The protocol text is stored exactly as given, with no checks on its content.
                if (value != _config.ParkGateOpenProtocol)
                {
                    _config.ParkGateOpenProtocol = value;
                    this.OnPropertyChanged("ParkGateOpenProtocol");
                }
            }
        }

        public bool EnablePushFaceComparison
        {
            get
            {
                return _config.EnablePushFaceComparison == "true";
            }
            set
            {
                string pg = value ? "true" : "false";
                // This is the same string round-trip as the photo address flag, kept in step with
                // its own _config field.
                if (pg != _config.EnablePushFaceComparison)
                {
                    _config.EnablePushFaceComparison = pg;
                    this.OnPropertyChanged("EnablePushFaceComparison");
                }
            }
        }
    }
}
