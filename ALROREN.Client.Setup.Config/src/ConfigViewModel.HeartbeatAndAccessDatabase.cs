/*
 * Exposes configuration settings as bindable properties that raise change notifications. The job
 * toggles and the interval read and write entries under "jobs" in the XML document held in _doc:
 * the "enable" attribute holds the on/off flag, and the "args" attribute holds a JSON object. The
 * database fields pass through to the connection-string builder in _acsSb. The hour and minute
 * fields are stored trimmed in _config. All three objects are shared with the rest of this partial
 * class.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region Public Properties

        // JobInfo
        public bool EnableReportParkHeartbeatJob
        {
            get
            {
                // First throws if no "add" entry has this name. An entry without a name attribute
                // fails inside the lambda. Only the exact lowercase text "true" reads as enabled,
                // so "True" reads as false.
                return
                    _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "推送心跳信息")
                        .Attribute("enable").Value == "true";
            }
            set
            {
                // The setter writes lowercase text so that the getter's comparison round-trips. It
                // notifies even when the value is unchanged.
                _doc.Descendants("jobs")
                    .Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送心跳信息")
                    .Attribute("enable")
                    .Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkHeartbeatJob");
            }
        }

        public bool EnableAcessReportJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add").First(i => i.Attribute("name").Value == "门禁数据同步")
                        .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs")
                    .Descendants("add")
                    .First(i => i.Attribute("name").Value == "门禁数据同步")
                    .Attribute("enable")
                    .Value = value ? "true" : "false";
                OnPropertyChanged("EnableAcessReportJob");
            }
        }

        public string ReportParkHeartbeatInterval
        {
            get
            {
                var e =
                    _doc.Descendants("jobs")
                        .Descendants("add")
                        .First(i => i.Attribute("name").Value == "推送心跳信息")
                        .Attribute("args")
                        .Value;
                // "args" must parse as a JSON object. If it has no "interval" key, the getter
                // reports "10"; otherwise it returns the token's text, for example "30".
                JObject obj = JObject.Parse(e);
                return obj["interval"] == null ? "10" : obj["interval"].ToString();
            }
            set
            {
                // Unlike the getter, a missing entry here is ignored silently instead of throwing.
                var el =
                          _doc.Descendants("jobs")
                              .Descendants("add")
                              .FirstOrDefault(i => i.Attribute("name").Value == "推送心跳信息");
                if (el == null) return;

                int interval;
                // Text that is not an integer falls back to 10. For example, "abc" stores 10 and
                // "15" stores 15.
                interval = int.TryParse(value, out interval) ? interval : 10;

                var attrStr = el.Attribute("args").Value;
                var attrObj = JObject.Parse(attrStr);
                // Only the "interval" key is replaced and the other keys in args are kept. The
                // object is written back compactly, for example {"interval":15}.
                attrObj["interval"] = interval;
                el.Attribute("args").Value = attrObj.ToString(Newtonsoft.Json.Formatting.None);
                OnPropertyChanged("ReportParkHeartbeatInterval");
            }
        }


        //acs
        public string AcsDataSource
        {
            get { return _acsSb.DataSource; }
            set
            {
                // Skipping equal values avoids redundant change notifications to bound views.
                if (value == _acsSb.DataSource) return;
                _acsSb.DataSource = value;
                OnPropertyChanged("AcsDataSource");
            }
        }

        public string AcsCatalog
        {
            get { return _acsSb.InitialCatalog; }
            set
            {
                if (value == _acsSb.InitialCatalog) return;
                _acsSb.InitialCatalog = value;
                OnPropertyChanged("AcsCatalog");
            }
        }

        public string AcsUserID
        {
            get { return _acsSb.UserID; }
            set
            {
                if (value == _acsSb.UserID) return;
                _acsSb.UserID = value;
                OnPropertyChanged("AcsUserID");
            }
        }

        public string AcsPassword
        {
            get { return _acsSb.Password; }
            set
            {
                if (value == _acsSb.Password) return;
                _acsSb.Password = value;
                OnPropertyChanged("AcsPassword");
            }
        }

        public string AmCheckStartHourinterval
        {
            get { return _config.AmCheckStartHourinterval; }
            set
            {
                // The incoming text is trimmed before comparing. For example, " 8 " against a
                // stored "8" counts as unchanged and raises nothing. A null value throws at Trim.
                if (value.Trim() != _config.AmCheckStartHourinterval)
                {
                    _config.AmCheckStartHourinterval = value.Trim();
                    OnPropertyChanged("AmCheckStartHourinterval");
                }
            }
        }
        public string AmCheckStartMininterval
        {
            get { return _config.AmCheckStartMininterval; }
            set
            {
                // The same trim-then-compare rule applies to the minute field, so only real
                // changes are stored and announced.
                if (value.Trim() != _config.AmCheckStartMininterval)
                {
                    _config.AmCheckStartMininterval = value.Trim();
                    OnPropertyChanged("AmCheckStartMininterval");
                }
            }
        }
        public string AmCheckEndHourinterval
        {
            get { return _config.AmCheckEndHourinterval; }
            set
            {
                // As above, the end hour is stored trimmed and a notification is raised only when
                // the trimmed text differs.
                if (value.Trim() != _config.AmCheckEndHourinterval)
                {
                    _config.AmCheckEndHourinterval = value.Trim();
                    OnPropertyChanged("AmCheckEndHourinterval");
                }
            }
        }
        #endregion
    }
}
