/*
 * Exposes job entries stored in the shared _doc XML tree as view-model properties with change
 * notification. Each job is an add element under a jobs element, found by its name attribute. Its
 * enable attribute holds "true" or "false", and its args attribute holds a compact JSON object
 * with interval and lastDays numbers. Getters query and parse the XML again on every read, and
 * fall back to a per-job default when a JSON key is absent. Setters edit the same tree in place
 * and then raise PropertyChanged. Every interval or lastDays setter rewrites both JSON keys,
 * reading the sibling value through its getter first.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 推送停车场出场信息
        /// </summary>
        public bool EnableReportParkOutDataJob
        {
            get
            {
                // Only the exact string "true" counts as enabled, so "True" or "1" reads as false.
                // First throws if no add element under jobs has this name, so the entry must
                // already exist in _doc before this property is read.
                return _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆出场信息").Attribute("enable").Value == "true";
            }
            set
            {
                // Writes lowercase "true" or "false", so the value round-trips through the
                // getter's exact comparison. The edit is made on the in-memory tree held in _doc.
                _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆出场信息").Attribute("enable").Value = value ? "true" : "false";
                // Raised on every assignment, even when the value did not change, so bound
                // controls refresh each time.
                OnPropertyChanged("EnableReportParkOutDataJob");
            }
        }
        /// <summary>
        /// Interval for this job, kept as text for the view but stored as a JSON number inside
        /// args. It reads as "2" when args has no interval key.
        /// </summary>
        public string ReportParkOutDataInterval
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆出场信息").Attribute("args").Value;
                // JObject.Parse throws if args is not a JSON object, so every job entry needs a
                // parseable args attribute, even if it is just {}.
                JObject jobConfig = JObject.Parse(jobConfigString);
                // The indexer returns null when the key is missing. The default is then only
                // reported and is not written back, so the XML lacks the key until one of the
                // setters runs.
                if (jobConfig["interval"] == null)
                {
                    return "2";
                }
                else
                {
                    // For a numeric value this gives the bare number, so {"interval":5} reads as
                    // "5".
                    return jobConfig["interval"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆出场信息");
                if (add == null) { return; }
                int intValue;
                // Text that cannot be parsed falls back to the same default the getter uses,
                // instead of throwing. So "abc" or "" becomes 2, "15" becomes 15, and "-3" or "0"
                // pass through unchanged.
                intValue = int.TryParse(value, out intValue) ? intValue :2;
                string jobConfigString = add.Attribute("args").Value;
                // The parsed object is edited rather than rebuilt, so any other keys already in
                // args are kept.
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = intValue;
                // The sibling getter reads args again before this setter writes it, so it sees the
                // stored lastDays and not the new interval. For example, args {"interval":5} with
                // input "abc" becomes {"interval":2,"lastDays":0}. A stored lastDays that is not
                // an integer, such as 1.5, makes Convert.ToInt32 throw here.
                jobConfig["lastDays"] = Convert.ToInt32(ReportParkOutDataLastDays);
                // Formatting.None writes the JSON with no whitespace or line breaks, so the
                // attribute stays a single compact line.
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkOutDataInterval");
            }
        }
        /// <summary>
        /// lastDays value for the same job entry, read as "0" when the key is absent.
        /// </summary>
        public string ReportParkOutDataLastDays
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆出场信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["lastDays"] == null)
                {
                    return "0";
                }
                else
                {
                    return jobConfig["lastDays"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆出场信息");
                if (add == null) { return; }
                int intValue;
                // The fallback is 0, matching the getter default, so input "x" stores 0.
                intValue = int.TryParse(value, out intValue) ? intValue :0;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                // This mirrors the interval setter. Interval is refreshed through its getter,
                // which reports 2 when the key is missing, so setting "7" on args {} yields
                // {"interval":2,"lastDays":7}.
                jobConfig["interval"] = Convert.ToInt32(ReportParkOutDataInterval);
                jobConfig["lastDays"] = intValue;
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkOutDataLastDays");
            }
        }
        
        /// <summary>
        /// 推送停车场临时停车收费信息
        /// </summary>
        public bool EnableReportParkTempCarChargeJob
        {
            get
            {
                // Uses the same exact-"true" rule as the other enable flags, here for the job
                // whose name literal matches this lookup.
                return _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送临时停车收费信息").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送临时停车收费信息").Attribute("enable").Value = value ? "true" : "false";
                // Notification names must match the property names exactly for bindings to pick up
                // the change.
                OnPropertyChanged("EnableReportParkTempCarChargeJob");
            }
        }

        /// <summary>
        /// Works like the ReportParkOutData pair, with its own name literal and the same default of
        /// 2.
        /// </summary>
        public string ReportParkTempCarChargeInterval
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送临时停车收费信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["interval"] == null)
                {
                    // This default and the setter's fallback of 2 must stay equal. Otherwise bad
                    // input would store one value while a missing key displays another.
                    return "2";
                }
                else
                {
                    return jobConfig["interval"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送临时停车收费信息");
                if (add == null) { return; }
                int intValue;
                intValue = int.TryParse(value, out intValue) ? intValue : 2;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = intValue;
                // Each setter must read its own job's sibling getter. Pointing this at another
                // job's LastDays would copy that job's value into this job's args.
                jobConfig["lastDays"] = Convert.ToInt32(ReportParkTempCarChargeLastDays);
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkTempCarChargeInterval");
            }
        }
        public string ReportParkTempCarChargeLastDays
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送临时停车收费信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["lastDays"] == null)
                {
                    return "0";
                }
                else
                {
                    return jobConfig["lastDays"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送临时停车收费信息");
                if (add == null) { return; }
                int intValue;
                intValue = int.TryParse(value, out intValue) ? intValue : 0;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                // Setting "5" on {"interval":4} yields {"interval":4,"lastDays":5}. Interval keeps
                // its stored value because the getter reads it before the write.
                jobConfig["interval"] = Convert.ToInt32(ReportParkTempCarChargeInterval);
                jobConfig["lastDays"] = intValue;
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkTempCarChargeLastDays");
            }
        }
        
        /// <summary>
        /// 推送停车场月租车续费信息
        /// </summary>
        public bool EnableReportParkMonthlyCarChargeJob
        {
            get
            {
                // The name literal must match the XML name attribute character for character. Any
                // mismatch makes First throw instead of returning false.
                return _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送月租车续费信息").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送月租车续费信息").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkMonthlyCarChargeJob");
            }
        }
        /// <summary>
        /// The interval default is 30 for this job, both here and in the setter fallback.
        /// </summary>
        public string ReportParkMonthlyCarChargeInterval
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送月租车续费信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["interval"] == null)
                {
                    // With args {}, the view shows "30" even though nothing is stored yet.
                    return "30";
                }
                else
                {
                    return jobConfig["interval"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送月租车续费信息");
                if (add == null) { return; }
                int intValue;
                // Input "" on args {} stores {"interval":30,"lastDays":0}, because the lastDays
                // getter supplies 0.
                intValue = int.TryParse(value, out intValue) ? intValue : 30;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = intValue;
                jobConfig["lastDays"] = Convert.ToInt32(ReportParkMonthlyCarChargeLastDays);
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkMonthlyCarChargeInterval");
            }
        }
        public string ReportParkMonthlyCarChargeLastDays
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送月租车续费信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["lastDays"] == null)
                {
                    return "0";
                }
                else
                {
                    return jobConfig["lastDays"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送月租车续费信息");
                if (add == null) { return; }
                int intValue;
                intValue = int.TryParse(value, out intValue) ? intValue : 0;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                // Here the interval getter fills in 30 when absent, so "2" on {} gives
                // {"interval":30,"lastDays":2}.
                jobConfig["interval"] = Convert.ToInt32(ReportParkMonthlyCarChargeInterval);
                jobConfig["lastDays"] = intValue;
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkMonthlyCarChargeLastDays");
            }
        }
        
        /// <summary>
        /// 推送停车场异常开闸信息
        /// </summary>
        public bool EnableReportParkAbnormalOpenGateJob
        {
            get
            {
                // Reads the enable flag of the job entry named by this literal. It throws like the
                // others when that entry is absent.
                return _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车场闸机异常开闸信息").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车场闸机异常开闸信息").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkAbnormalOpenGateJob");
            }
        }
        /// <summary>
        /// Interval for this job defaults to 10, both in the getter and in the setter fallback.
        /// </summary>
        public string ReportParkAbnormalOpenGateInterval
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送车场闸机异常开闸信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["interval"] == null)
                {
                    return "10";
                }
                else
                {
                    return jobConfig["interval"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车场闸机异常开闸信息");
                if (add == null) { return; }
                int intValue;
                // int.TryParse accepts only plain integers, so "1e3" or "1,000" fall back to 10,
                // while "+20" stores 20.
                intValue = int.TryParse(value, out intValue) ? intValue : 10;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = intValue;
                // Both keys are written together, so the stored JSON always ends up with interval
                // and lastDays after any change.
                jobConfig["lastDays"] = Convert.ToInt32(ReportParkAbnormalOpenGateLastDays);
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkAbnormalOpenGateInterval");
            }
        }
        public string ReportParkAbnormalOpenGateLastDays
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送车场闸机异常开闸信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["lastDays"] == null)
                {
                    return "0";
                }
                else
                {
                    return jobConfig["lastDays"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车场闸机异常开闸信息");
                if (add == null) { return; }
                int intValue;
                intValue = int.TryParse(value, out intValue) ? intValue : 0;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                // The interval getter returns "10" when absent, so lastDays "3" on {} becomes
                // {"interval":10,"lastDays":3}.
                jobConfig["interval"] = Convert.ToInt32(ReportParkAbnormalOpenGateInterval);
                jobConfig["lastDays"] = intValue;
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkAbnormalOpenGateLastDays");
            }
        }
        
        /// <summary>
        /// 推送停车场手动开闸信息
        /// </summary>
        public bool EnableReportParkManualOpenGateJob
        {
            get
            {
                // Throws if the add element lacks an enable attribute, since Value is read
                // directly on the attribute lookup.
                return _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送停车场手动开闸记录").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送停车场手动开闸记录").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkManualOpenGateJob");
            }
        }
        /// <summary>
        /// Interval for this job defaults to 10, the same as the preceding job.
        /// </summary>
        public string ReportParkManualOpenGateInterval
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送停车场手动开闸记录").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["interval"] == null)
                {
                    return "10";
                }
                else
                {
                    return jobConfig["interval"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送停车场手动开闸记录");
                if (add == null) { return; }
                int intValue;
                // The fallback of 10 keeps bad input consistent with what the getter shows for a
                // missing key.
                intValue = int.TryParse(value, out intValue) ? intValue : 10;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = intValue;
                // lastDays is carried over through ReportParkManualOpenGateLastDays, which
                // defaults to 0.
                jobConfig["lastDays"] = Convert.ToInt32(ReportParkManualOpenGateLastDays);
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkManualOpenGateInterval");
            }
        }
        public string ReportParkManualOpenGateLastDays
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送停车场手动开闸记录").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["lastDays"] == null)
                {
                    return "0";
                }
                else
                {
                    return jobConfig["lastDays"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送停车场手动开闸记录");
                if (add == null) { return; }
                int intValue;
                // Non-numeric input stores 0, and negative values are kept as typed.
                intValue = int.TryParse(value, out intValue) ? intValue : 0;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = Convert.ToInt32(ReportParkManualOpenGateInterval);
                jobConfig["lastDays"] = intValue;
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkManualOpenGateLastDays");
            }
        }
        
        /// <summary>
        /// 推送停车场进出场图片信息
        /// </summary>
        public bool EnableReportParkInOutImageJob
        {
            get
            {
                // Enable flag for the last job entry in this set. It uses the same lookup and
                // exact-"true" comparison.
                return _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆进出场图片信息").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆进出场图片信息").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkInOutImageJob");
            }
        }
        /// <summary>
        /// Interval for this job defaults to 10 when args lacks the key.
        /// </summary>
        public string ReportParkInOutImageInterval
        {
            get
            {
                string jobConfigString = _doc.Descendants("jobs")
                       .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆进出场图片信息").Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                if (jobConfig["interval"] == null)
                {
                    return "10";
                }
                else
                {
                    return jobConfig["interval"].ToString();
                }
            }
            set
            {
                XElement add = _doc.Descendants("jobs")
                    .Descendants("add").First(i => i.Attribute("name").Value == "推送车辆进出场图片信息");
                if (add == null) { return; }
                int intValue;
                // Input "20" stores interval 20, and "abc" stores 10.
                intValue = int.TryParse(value, out intValue) ? intValue : 10;
                string jobConfigString = add.Attribute("args").Value;
                JObject jobConfig = JObject.Parse(jobConfigString);
                jobConfig["interval"] = intValue;
                // lastDays is re-read through ReportParkInOutImageLastDays and written alongside
                // the new interval, as in the other jobs.
                jobConfig["lastDays"] = Convert.ToInt32(ReportParkInOutImageLastDays);
                add.Attribute("args").Value = jobConfig.ToString(Formatting.None);
                OnPropertyChanged("ReportParkInOutImageInterval");
            }
        }
    }
}
