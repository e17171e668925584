/*
 * Exposes the Cat-prefixed settings for data binding, keeping some on the _config object and
 * others inside the XML document _doc, where each is located by an attribute match. Every setter
 * raises PropertyChanged so bound views refresh. Turning the TCP protocol setting on or off also
 * rewrites the enable flag of a job entry in the same document.
 */
using ALROREN.Pub;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        public string CatAppKey
        {
            get
            {
                return _config.CatAppKey;
            }
            set
            {
                // Comparing first means an unchanged value causes no write and no PropertyChanged
                // event.
                if (value != this._config.CatAppKey)
                {
                    this._config.CatAppKey = value;
                    OnPropertyChanged("CatAppKey");
                }
            }
        }

        public string CatAppScrect
        {
            get
            {
                return _config.CatAppScrect;
            }
            set
            {
                if (value != this._config.CatAppScrect)
                {
                    this._config.CatAppScrect = value;
                    OnPropertyChanged("CatAppScrect");
                }
            }
        }

        public string CatWebServiceUrl
        {
            get
            {
                // First matches on the contract attribute; it throws InvalidOperationException
                // when no endpoint matches, and an earlier endpoint without that attribute throws
                // NullReferenceException.
                var arr = _doc.Descendants("system.serviceModel").Descendants("client").Descendants("endpoint").ToList().First(i => i.Attribute("contract").Value == "CAToneParkWebService.ParkService");
                return arr.Attribute("address").Value;
            }
            set
            {
                // Unlike the _config-backed setters, this one has no equality check, so it raises
                // PropertyChanged even when the address is unchanged.
                var arr = _doc.Descendants("system.serviceModel").Descendants("client").Descendants("endpoint").First(i => i.Attribute("contract").Value == "CAToneParkWebService.ParkService");
                arr.Attribute("address").Value = value;
                OnPropertyChanged("CatWebServiceUrl");
            }
        }

        public string CatPayBackUrl
        {
            get
            {
                return _config.CatPayBackUrl;
            }
            set
            {
                if (value != this._config.CatPayBackUrl)
                {
                    this._config.CatPayBackUrl = value;
                    OnPropertyChanged("CatPayBackUrl");
                }
            }
        }

        /// <summary>
        /// Toggles the TCP server protocol. Turning it on also disables the heartbeat job, so the
        /// old heartbeat route and the TCP protocol are never both on; turning it off enables the
        /// job only while reporting (CatEnabled) is on.
        /// </summary>
        public bool CatTcpServiceEnabled
        {
            get
            {
                var protocol = _doc.Descendants("appSettings").Descendants("add").ToList().First(i => i.Attribute("key").Value == "config.server.protocol").Attribute("value").Value;

                // Only the exact string "1" reads as enabled; "0", "2" or an empty value all read
                // as false.
                return protocol == "1";
            }
            set
            {
                var protocol = _doc.Descendants("appSettings").Descendants("add").First(i => i.Attribute("key").Value == "config.server.protocol").Attribute("value");
                // The protocol flag is stored as the text "1" or "0", which matches what the
                // getter expects.
                protocol.Value = value ? "1" : "0";

                var arr = _doc.Descendants("jobs").Descendants("add").ToList().First(i => i.Attribute("name").Value == "上报停车场心跳到车安通");
                // The same rule as the CatEnabled setter: on only with reporting on and the protocol off.
                arr.Attribute("enable").Value = !value && CatEnabled ? "true" : "false";

                OnPropertyChanged("CatTcpServiceEnabled");
            }
        }
    }
}
