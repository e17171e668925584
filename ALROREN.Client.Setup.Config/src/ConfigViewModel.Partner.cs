/*
 * Exposes four string settings held in _config as bindable properties; each setter writes through
 * to _config only when the new value differs, then calls OnPropertyChanged with that property's
 * name.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System.ComponentModel;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel:INotifyPropertyChanged
    {
        public string ParkFeeDetail
        {
            get => _config.ParkFeeDetail;
            set
            {
                // String inequality compares contents, so assigning an equal string leaves _config
                // untouched and raises no notification, which keeps bound views from refreshing
                // for nothing.
                if (value != _config.ParkFeeDetail)
                {
                    _config.ParkFeeDetail = value;

                    // Notification comes after the store, so a handler reading the getter sees the
                    // new value.
                    OnPropertyChanged(nameof(ParkFeeDetail));
                }
            }
        }

        //合作方编码
        public string PartnerCode
        {
            get => _config.PartnerCode;
            set
            {
                if (value != _config.PartnerCode)
                {
                    _config.PartnerCode = value;

                    OnPropertyChanged(nameof(PartnerCode));
                }
            }
        }

        //合作方停车场编码
        public string PartnerParkCode
        {
            get => _config.PartnerParkCode;
            set
            {
                if (value != _config.PartnerParkCode)
                {
                    _config.PartnerParkCode = value;

                    OnPropertyChanged(nameof(PartnerParkCode));
                }
            }
        }

        /// <summary>
        /// Kept as raw text; nothing here parses or range-checks the interval.
        /// </summary>
        public string AutoRebootDateInterval
        {
            get => _config.AutoRebootDateInterval;
            set
            {
                if (value != _config.AutoRebootDateInterval)
                {
                    _config.AutoRebootDateInterval = value;

                    OnPropertyChanged(nameof(AutoRebootDateInterval));
                }
            }
        }
    }
}
