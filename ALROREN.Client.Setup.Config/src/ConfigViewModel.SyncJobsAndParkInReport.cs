/*
 * Exposes entries of a job list as bindable view-model properties. Each getter finds the `add`
 * element under `jobs` in _doc whose name attribute matches a fixed job name, then reads its
 * `enable` flag or its JSON `args`. Each setter writes back into that same element and raises
 * PropertyChanged for the changed property. Because First is used, every lookup expects the named
 * job row to exist in the loaded document. The keep-alive values are read once into cached fields,
 * the three park-in report settings share one args object that any of their setters rewrites, and
 * the report server address comes from _config rather than _doc.
 */
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 是否允许推送月卡缴费记录
        /// </summary>
        public bool EnableCatMCardChargeUploadJob
        {
            // Matches only the exact lowercase text, so an enable attribute of "True" or "1" reads
            // as false.
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传月卡缴费记录");
                return row.Attribute("enable").Value == "true";
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传月卡缴费记录");
                // Changes the attribute in memory only; nothing in this setter saves _doc.
                row.Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableCatMCardChargeUploadJob");
            }
        }

        /// <summary>
        /// 上传月卡缴费记录的时间间隔（秒）
        /// </summary>
        public string CatMCardChargeUploadInterval
        {
            // Returns null when args is empty. Otherwise args must parse as a JSON object with an
            // interval key, whose value is returned as text.
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传月卡缴费记录");

                var args = row.Attribute("args").Value;

                string interval = null;

                if (!string.IsNullOrEmpty(args))
                {
                    var obj = JObject.Parse(args);
                    interval = obj["interval"].ToString();
                }

                return interval;
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传月卡缴费记录");

                if (row == null) return;

                int num;
                // Replaces the whole args value with a single interval key written without quotes,
                // which Json.NET's parser accepts when the getter reads it back. Any other keys
                // previously in args are dropped. A non-integer input falls back to 5000, so "abc"
                // is stored as {interval:5000} and "30" as {interval:30}.
                row.Attribute("args").Value = "{" + string.Format("interval:{0}", int.TryParse(value, out num) ? num.ToString() : "5000") + "}";
                OnPropertyChanged("CatMCardChargeUploadInterval");
            }
        }

        /// <summary>
        /// 是否允许进行陌生人人脸数据同步
        /// </summary>
        public bool EnableStrangerFaceSyncJob
        {
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "陌生人人脸数据同步");
                return row.Attribute("enable").Value == "true";
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "陌生人人脸数据同步");
                row.Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableStrangerFaceSyncJob");
            }
        }

        /// <summary>
        /// 陌生人人脸数据同步的时间间隔（秒）
        /// </summary>
        public string StrangerFaceSyncJobInterval
        {
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "陌生人人脸数据同步");

                var args = row.Attribute("args").Value;

                string interval = null;

                // An empty args gives null; a non-empty args lacking an interval key makes
                // ToString run on null.
                if (!string.IsNullOrEmpty(args))
                {
                    var obj = JObject.Parse(args);
                    interval = obj["interval"].ToString();
                }

                return interval;
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "陌生人人脸数据同步");

                if (row == null) return;

                int num;
                // Follows the same write rule as the charge upload interval, but a non-integer
                // input falls back to 500.
                row.Attribute("args").Value = "{" + string.Format("interval:{0}", int.TryParse(value, out num) ? num.ToString() : "500") + "}";
                OnPropertyChanged("StrangerFaceSyncJobInterval");
            }
        }

        /// <summary>
        /// 是否允许其他人员人脸数据同步
        /// </summary>
        public bool EnableOtherUserFaceSyncJob
        {
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "第三方人员人脸数据同步");
                return row.Attribute("enable").Value == "true";
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "第三方人员人脸数据同步");
                row.Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableOtherUserFaceSyncJob");
            }
        }

        /// <summary>
        /// 其他人员人脸数据同步的时间间隔（秒）
        /// </summary>
        public string OtherUserFaceSyncJobInterval
        {
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "第三方人员人脸数据同步");

                var args = row.Attribute("args").Value;

                string interval = null;

                if (!string.IsNullOrEmpty(args))
                {
                    var obj = JObject.Parse(args);
                    interval = obj["interval"].ToString();
                }

                return interval;
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "第三方人员人脸数据同步");

                if (row == null) return;

                int num;
                // The fallback for a non-integer input here is 300, so an empty box stores
                // {interval:300}.
                row.Attribute("args").Value = "{" + string.Format("interval:{0}", int.TryParse(value, out num) ? num.ToString() : "300") + "}";
                OnPropertyChanged("OtherUserFaceSyncJobInterval");
            }
        }

        /// <summary>
        /// “保持车安通活性”时间间隔
        /// </summary>
        public string CatKeepLifeInterval
        {
            // Loads lazily: null in _catKeepLifeInterval means the value has not been read yet, so
            // _doc is parsed on the first get only and later reads return the cached string.
            get
            {
                if (_catKeepLifeInterval == null)
                {
                    var row = _doc.Descendants("jobs").Descendants("add")
                        .First(i => i.Attribute("name").Value == "保持车安通活性");
                    var args = row.Attribute("args").Value;
                    // Set to empty before parsing so that a missing args value or a parse failure
                    // leaves "" rather than null. This also stops the document from being read
                    // again on the next get.
                    _catKeepLifeInterval = "";
                    if (!string.IsNullOrEmpty(args))
                    {
                        // Bad JSON or a missing interval key is swallowed here, since a null
                        // obj["interval"] makes ToString throw, and the empty string is kept.
                        try
                        {
                            var obj = JObject.Parse(args);
                            _catKeepLifeInterval = obj["interval"].ToString();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return _catKeepLifeInterval;
            }
            set
            {
                // Only updates the cached field and notifies; this setter does not change the job
                // row in _doc.
                _catKeepLifeInterval = value;
                OnPropertyChanged("CatKeepLifeInterval");
            }
        }

        /// <summary>
        /// “保持车安通活性”url地址
        /// </summary>
        public string CatKeepLifeUrl
        {
            get
            {
                // Uses the same lazy pattern as CatKeepLifeInterval with its own cache field,
                // reading the url key from the same job's args.
                if (_catKeepLifeUrl == null)
                {
                    var row = _doc.Descendants("jobs").Descendants("add")
                        .First(i => i.Attribute("name").Value == "保持车安通活性");
                    var args = row.Attribute("args").Value;
                    _catKeepLifeUrl = "";
                    if (!string.IsNullOrEmpty(args))
                    {
                        try
                        {
                            var obj = JObject.Parse(args);
                            _catKeepLifeUrl = obj["url"].ToString();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return _catKeepLifeUrl;
            }
            set
            {
                _catKeepLifeUrl = value;
                OnPropertyChanged("CatKeepLifeUrl");
            }
        }

        public string ReportParkServerUri
        {
            get
            {
                // An unset or empty value is shown as a fixed local address, so the view never
                // displays a blank field. The getter does not write that default back to _config.
                return _config.ReportParkServerUri == null || string.IsNullOrEmpty(_config.ReportParkServerUri) ? "http://localhost:9100" : _config.ReportParkServerUri;
            }
            set
            {
                // Compares and stores the trimmed text, so input differing only by surrounding
                // spaces neither writes nor raises a change notification.
                if ((string)_config.ReportParkServerUri != value.Trim())
                {
                    _config.ReportParkServerUri = value.Trim();
                    OnPropertyChanged("ReportParkServerUri");
                }
            }
        }

        /// <summary>
        /// 是否允许推送车辆进场信息
        /// </summary>
        public bool EnableReportParkInDataJob
        {
            // Same enable rule as the other jobs: only the exact text "true" reads as enabled.
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                return row.Attribute("enable").Value == "true";
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                row.Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkInDataJob");
            }
        }

        /// <summary>
        /// 推送车辆进场信息的时间间隔（小时）
        /// </summary>
        public string ReportParkInDataInterval
        {
            // Expects args on this row to hold a JSON object, since there is no empty check before
            // parsing. A missing interval key reads as "2".
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                var args = row.Attribute("args").Value;
                var obj = JObject.Parse(args);
                return obj["interval"] == null ? "2" : obj["interval"].ToString();
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                if (row == null) return;

                var num = 0;
                // TryParse sets num to 0 on failure, so the conditional restores the default 2:
                // "abc" gives 2 and "6" gives 6.
                num = int.TryParse(value, out num) ? num : 2;

                // Reparses the current args so that keys other than the three below survive the
                // rewrite.
                var args = row.Attribute("args").Value;
                var obj = JObject.Parse(args);
                obj["interval"] = num;
                // The other two keys are refreshed from their own getters, which reparse the
                // still-unchanged args, so the saved object always carries interval, lastDays and
                // onlyBooking. A non-numeric lastDays text would make Convert.ToInt32 throw.
                obj["lastDays"] = Convert.ToInt32(ReportParkInDataLastDays);
                obj["onlyBooking"] = OnlyReportParkBookingInData ? 1 : 0;

                // Formatting.None writes compact JSON. For example, interval 3, lastDays 7 and
                // booking-only on give {"interval":3,"lastDays":7,"onlyBooking":1}.
                row.Attribute("args").Value = obj.ToString(Newtonsoft.Json.Formatting.None);
                OnPropertyChanged("ReportParkInDataInterval");
            }
        }

        /// <summary>
        /// 推送车辆进场信息的最近天数
        /// </summary>
        public string ReportParkInDataLastDays
        {
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                var args = row.Attribute("args").Value;
                var obj = JObject.Parse(args);
                // A missing lastDays key reads as "0".
                return obj["lastDays"] == null ? "0" : obj["lastDays"].ToString();
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                if (row == null) return;

                var num = 0;
                // Non-integer input falls back to 0, so an empty box stores lastDays 0.
                num = int.TryParse(value, out num) ? num : 0;

                var args = row.Attribute("args").Value;
                var obj = JObject.Parse(args);
                // Writes interval from its getter, which returns "2" when the key is absent, so
                // setting lastDays on args that had no interval also adds interval 2.
                obj["interval"] = Convert.ToInt32(ReportParkInDataInterval);
                obj["lastDays"] = num;
                obj["onlyBooking"] = OnlyReportParkBookingInData ? 1 : 0;

                row.Attribute("args").Value = obj.ToString(Newtonsoft.Json.Formatting.None);
                OnPropertyChanged("ReportParkInDataLastDays");
            }
        }

        /// <summary>
        /// 是否只推送约车记录
        /// </summary>
        public bool OnlyReportParkBookingInData
        {
            get
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                var args = row.Attribute("args").Value;
                var obj = JObject.Parse(args);
                // Only the text "1" counts as on, so a stored JSON true, which prints as "True",
                // reads as off.
                return obj["onlyBooking"] != null && obj["onlyBooking"].ToString() == "1";
            }
            set
            {
                var row = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进场信息");
                if (row == null) return;

                // Convert.ToInt32 maps true to 1 and false to 0, matching what the getter checks
                // for.
                var num = Convert.ToInt32(value);

                var args = row.Attribute("args").Value;
                var obj = JObject.Parse(args);
                obj["interval"] = Convert.ToInt32(ReportParkInDataInterval);
                obj["lastDays"] = Convert.ToInt32(ReportParkInDataLastDays);
                obj["onlyBooking"] = num;

                row.Attribute("args").Value = obj.ToString(Newtonsoft.Json.Formatting.None);
                // Only this property's change is raised even though all three keys were written,
                // so bindings on the other two are not notified here.
                OnPropertyChanged("OnlyReportParkBookingInData");
            }
        }
    }
}
