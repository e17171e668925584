/*
 * Exposes configuration settings as bindable properties, mapping booleans to the text "true" or
 * "false". Three of them store their values on _config and raise change notifications only when
 * the stored text actually differs. The other two flip the enable attribute of a named add entry
 * under jobs in the XML document _doc.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        public bool CatUploadInOutData
        {
            // Any stored text other than exactly "true", such as null or "True", reads as false.
            get => _config.CatUploadInOutData == "true";
            set
            {
                string v = value ? "true" : "false";
                if (_config.CatUploadInOutData != v)
                {
                    _config.CatUploadInOutData = v;
                    OnPropertyChanged("CatUploadInOutData");
                }
            }
        }
        public bool CatUploadParkLocation
        {
            // First throws InvalidOperationException when no add entry under jobs carries this
            // name.
            get => _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "上传停车位置到车安通").Attribute("enable").Value == "true";
            set
            {
                // Unlike the _config-backed setters, this writes and notifies on every set, even
                // when the value is unchanged.
                _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "上传停车位置到车安通").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("CatUploadParkLocation");
            }
        }
        public bool UploadVIORecord
        {
            get => _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "上传人脸识别记录").Attribute("enable").Value == "true";
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "上传人脸识别记录").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("UploadVIORecord");
            }
        }
        public bool CheckLockCar
        {
            get => _config.CheckLockCar == "true";
            set
            {
                string v = value ? "true" : "false";
                if (_config.CheckLockCar != v)
                {
                    _config.CheckLockCar = v;
                    OnPropertyChanged("CheckLockCar");
                }
            }
        }
        public string ParkPriceRule
        {
            get => _config.ParkPriceRule;
            set
            {
                // This is ordinary string equality, so assigning null when the value is already
                // null raises no notification.
                if (_config.ParkPriceRule != value)
                {
                    _config.ParkPriceRule = value;
                    OnPropertyChanged("ParkPriceRule");
                }
            }
        }
    }
}
