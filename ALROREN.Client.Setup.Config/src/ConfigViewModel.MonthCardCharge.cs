/*
 * Exposes month-card and payment settings held in the shared _config object for data binding. Each
 * setter writes through to _config and calls OnPropertyChanged only when the stored value actually
 * changes, while the two flags are stored as the strings "true" or "false" and converted to bool
 * here.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization.Json;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// The value is stored as a raw string, with no parsing or range check.
        /// </summary>
        public string MaxMCardChargeMonths
        {
            get { return _config.MaxMCardChargeMonths; }
            set
            {
                if (_config.MaxMCardChargeMonths != value)
                {
                    _config.MaxMCardChargeMonths = value;
                    OnPropertyChanged("MaxMCardChargeMonths");
                }
            }

        }

        public bool ChargeTimeByCurrTimeAfterMCardExpire {
            // Only the exact lowercase "true" reads as true, so "True" or null read as false.
            get { return _config.ChargeTimeByCurrTimeAfterMCardExpire == "true"; }
            set
            {
                // Normalizing before comparing means setting false over a null stored value still
                // writes "false" and raises a change.
                var value_ = (value == true ? "true": "false");
                if (_config.ChargeTimeByCurrTimeAfterMCardExpire != value_)
                {
                    _config.ChargeTimeByCurrTimeAfterMCardExpire = value_;
                    OnPropertyChanged("ChargeTimeByCurrTimeAfterMCardExpire");
                }
            }

        }

        public bool GetUnifiedReceivablesQrcodeFromOther {
            get { return _config.GetUnifiedReceivablesQrcodeFromOther == "true"; }
            set
            {
                // Same string form as the flag above, so both read back through the same
                // exact-match rule.
                var value_ = (value == true ? "true" : "false");
                if (_config.GetUnifiedReceivablesQrcodeFromOther != value_)
                {
                    _config.GetUnifiedReceivablesQrcodeFromOther = value_;
                    OnPropertyChanged("GetUnifiedReceivablesQrcodeFromOther");
                }
            }

        }
    }
}
