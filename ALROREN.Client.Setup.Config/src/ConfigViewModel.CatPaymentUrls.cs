/*
 * Exposes four address settings held on the shared _config object as bindable properties. Each
 * getter reads straight from _config and each setter writes to it. PropertyChanged is raised only
 * when the new text differs, so bound views refresh without redundant notifications.
 */
using TordeNia.Common;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// CAT停车缴费地址
        /// </summary>
        public string CatParkPayUrl
        {
            get
            {
                return _config.CatParkPayUrl;
            }
            set
            {
                // String != compares by value, so assigning identical text, or null over null,
                // skips both the write and the notification.
                if (value != _config.CatParkPayUrl)
                {
                    _config.CatParkPayUrl = value;
                    // This literal must match the property name exactly, or bound controls never
                    // refresh; renaming the property means updating it.
                    OnPropertyChanged("CatParkPayUrl");
                }
            }
        }

        /// <summary>
        ///  CAT统一收款下单地址
        /// </summary>
        public string CatUnifiedReceivablesQrcodeUrl
        {
            get
            {
                return _config.CatUnifiedReceivablesQrcodeUrl;
            }
            set
            {
                if (value != _config.CatUnifiedReceivablesQrcodeUrl)
                {
                    _config.CatUnifiedReceivablesQrcodeUrl = value;
                    OnPropertyChanged("CatUnifiedReceivablesQrcodeUrl");
                }
            }
        }

        /// <summary>
        /// E发票开票地址
        /// </summary>
        public string EInvoiceOpenAddress
        {
            get
            {
                // Nothing is cached here, so changes made to _config directly are read but never
                // announced.
                return _config.EInvoiceOpenAddress;
            }
            set
            {
                if (value != _config.EInvoiceOpenAddress)
                {
                    _config.EInvoiceOpenAddress = value;
                    OnPropertyChanged("EInvoiceOpenAddress");
                }
            }
        }

        /// <summary>
        /// 红包地址
        /// </summary>
        public string RedEnvelopeAddress
        {
            get
            {
                return _config.RedEnvelopeAddress;
            }
            set
            {
                if (value != _config.RedEnvelopeAddress)
                {
                    _config.RedEnvelopeAddress = value;
                    OnPropertyChanged("RedEnvelopeAddress");
                }
            }
        }
    }
}
