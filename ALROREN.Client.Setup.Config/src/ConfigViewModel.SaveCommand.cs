/*
 * Exposes one stored setting as a bindable string property that writes straight through to
 * _config, and offers a command that runs Save.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Input;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        public string FacePhotoExpireDaysInVIORecord
        {
            get { return _config.FacePhotoExpireDaysInVIORecord; }
            set
            {
                // Equal values leave the setting untouched and raise no PropertyChanged event.
                if (value != _config.FacePhotoExpireDaysInVIORecord)
                {
                    _config.FacePhotoExpireDaysInVIORecord = value;
                    OnPropertyChanged("FacePhotoExpireDaysInVIORecord");
                }
            }
        }
        public ICommand SaveCommand
        {
            get
            {
                // Each read of this property builds a new command object.
                return new RelayCommand(Save);
            }
        }
    }
}
