/*
 * Exposes four settings held on the shared _config object as bindable string properties. Each
 * getter reads its field straight from _config and each setter writes back to it. A setter stores
 * a value and raises PropertyChanged only when the value differs from the current one, so
 * assigning the same text again sends no notice. No parsing or range check happens in these
 * setters.
 */
using System.Windows;
using System.ComponentModel;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        public string FileServerAddress
        {
            get { return _config.FileServerAddress; }
            set
            {
                // String inequality compares by value, and null equals null, so assigning null
                // twice notifies only once.
                if (_config.FileServerAddress != value)
                {
                    _config.FileServerAddress = value;
                    // The name passed must match the property name exactly, or bound views will
                    // not refresh.
                    OnPropertyChanged("FileServerAddress");
                }
            }
        }

        public string RetrievalInterval
        {
            get { return _config.RetrievalInterval; }
            set
            {
                if (_config.RetrievalInterval != value)
                {
                    _config.RetrievalInterval = value;
                    OnPropertyChanged("RetrievalInterval");
                }
            }
        }

        public string ForwardSearchDays
        {
            get { return _config.ForwardSearchDays; }
            set
            {
                if (_config.ForwardSearchDays != value)
                {
                    _config.ForwardSearchDays = value;
                    OnPropertyChanged("ForwardSearchDays");
                }
            }
        }

        public string NumParkA
        {
            get { return _config.NumParkA; }
            set
            {
                if (_config.NumParkA != value)
                {
                    _config.NumParkA = value;
                    OnPropertyChanged("NumParkA");
                }
            }
        }

    }
}
