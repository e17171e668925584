/*
 * Exposes three settings from the shared _config object to data binding; each setter writes and
 * raises PropertyChanged only when the value differs. CatEnabled keeps its flag as a
 * "true"/"false" string and also sets the enable attributes of two named job entries in the XML
 * document _doc.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region BCA
        public string NumParkB
        {
            get { return _config.NumParkB; }
            set {
                if (value != _config.NumParkB)
                {
                    _config.NumParkB = value;
                    OnPropertyChanged("NumParkB");
                }
            }
        }
        public bool CatEnabled
        {
            // Only the exact lowercase string "true" counts as enabled; "True" or null read as
            // false.
            get { return _config.CatEnabled == "true"; }
            set
            {
                var enable = value ? "true" :"false";
                if (enable != _config.CatEnabled)
                {
                    _config.CatEnabled = enable;
                    // This job is enabled only when value is true and CatTcpServiceEnabled is
                    // false. First throws if no matching entry exists, after _config has already
                    // changed.
                    _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "上报停车场心跳到车安通").Attribute("enable").Value = value && !CatTcpServiceEnabled ? "true" : "false";
                    _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "上报蓝牙与门关系到车安通").Attribute("enable").Value = enable;
                    OnPropertyChanged("CatEnabled");
                }
            }
        }
        public string CatAreaID
        {
            get { return _config.CatAreaID; }
            set {
                if (value != _config.CatAreaID)
                {
                    // The check compares the untrimmed value, so " 12" against a stored "12" still
                    // writes and notifies.
                    _config.CatAreaID = value.Trim();
                    OnPropertyChanged("CatAreaID");
                }
            }
        }
        #endregion
    }

}
