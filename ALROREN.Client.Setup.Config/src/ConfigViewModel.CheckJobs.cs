/*
 * Exposes the enable flag and arguments of scheduled jobs as bindable view-model properties by
 * reading and writing attributes of the add entries under jobs in the XML tree held in _doc. Each
 * get or set finds its entry again by matching the name attribute against a literal, so nothing is
 * cached between calls and the first matching entry wins. Boolean properties map the enable
 * attribute to the strings "true" and "false". String properties read one key from the JSON-like
 * args attribute and replace the whole attribute on set, using a default for empty or unusable
 * input. Setters raise PropertyChanged with their own property name after changing the tree, and
 * some jobs are edited through two properties that share one element.
 */
using TordeNia.Common;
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
        /// Pattern shared by every boolean job flag below: the getter reports the entry's enable
        /// attribute and the setter writes it back, both against the live tree, so a change made
        /// elsewhere in _doc shows up on the next read.
        /// </summary>
        public bool EnableParkBookingOrderCheck
        {
            // Descendants matches at any depth, so an add element nested anywhere under any jobs
            // element counts; First throws InvalidOperationException when no entry carries this
            // name, and a missing name or enable attribute on the entries scanned causes a
            // NullReferenceException.
            get
            {
                // The comparison is exact and case-sensitive, so "True", "1" or "yes" in the XML
                // all read as false.
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "停车预约检查").Attribute("enable").Value == "true";
            }

            // The setter always writes lowercase "true" or "false", so a value that was stored as
            // "True" is normalised the first time the flag is assigned.
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "停车预约检查").Attribute("enable").Value = value ? "true" : "false";
                // The string must equal the property name for bound controls to refresh, and the
                // call comes after the write so listeners that re-read the property see the new
                // value.
                OnPropertyChanged("EnableParkBookingOrderCheck");
            }
        }
        /// <summary>
        /// Same lookup and rules as EnableParkBookingOrderCheck, but for a different job name.
        /// </summary>
        public bool EnableParkOrderCheck
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "停车缴费订单检查").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "停车缴费订单检查").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableParkOrderCheck");
            }
        }

        /// <summary>
        /// Same enable-flag pattern; renaming the job in the XML without changing this literal
        /// makes both accessors throw.
        /// </summary>
        public bool EnableExpireGuestClean
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "清理过期访客信息").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "清理过期访客信息").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableExpireGuestClean");
            }
        }

        /// <summary>
        /// Same enable-flag pattern as the properties above.
        /// </summary>
        public bool EnableSelfStateCheck
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自助机状态检查").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自助机状态检查").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableSelfStateCheck");
            }
        }

        /// <summary>
        /// Same enable-flag pattern, bound under its own property name.
        /// </summary>
        public bool TimeingCheckUnattendedStatus
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "无人值守设备状态检查").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "无人值守设备状态检查").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("TimeingCheckUnattendedStatus");
            }
        }

        /// <summary>
        /// Same enable-flag pattern as the properties above.
        /// </summary>
        public bool EnableQrcodeCardCheck
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "删除过期未使用的二维码卡").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "删除过期未使用的二维码卡").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableQrcodeCardCheck");
            }
        }
        /// <summary>
        /// 会员卡有效期检测
        /// </summary>
        public bool MCardExpireCheck
        {
            // Same enable-flag pattern; the literal must match the name attribute exactly,
            // including every character.
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "卡有效期检测").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "卡有效期检测").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("MCardExpireCheck");
            }
        }




        /// <summary>
        /// 是否启用统计缴费记录
        /// </summary>
        public bool EnableUpdateParkChargeTotalJob
        {
            // Flag for the same entry whose args UpdateParkChargeTotalInterval edits, so both
            // properties change one XML element.
            get {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计缴费记录").Attribute("enable").Value == "true";
            }
            set {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计缴费记录").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableUpdateParkChargeTotalJob");
            }
        }

        /// <summary>
        /// 设置统计缴费记录的更新频率
        /// </summary>
        public string UpdateParkChargeTotalInterval
        {
            // Returns the interval key of args as text, for example "{interval:60}" yields "60";
            // it returns null only when args is empty.
            get
            {
                // A missing args attribute throws here rather than returning null, because .Value
                // is read straight from the result of Attribute.
                string args = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计缴费记录").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    // Newtonsoft's parser accepts the unquoted key that the setter writes, so
                    // values this class stores can be read back; args that are not parseable throw
                    // a JsonReaderException.
                    JObject argObj = JObject.Parse(args);
                    // If args parses but has no interval key, the indexer yields null and ToString
                    // throws.
                    jsonObjStr = argObj["interval"].ToString();
                }
                return jsonObjStr;
            }

            // Normalises the input to a whole number and stores it as the only key of args.
            set
            {

                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计缴费记录");
                if (element == null) { return; }
                // An empty or null value becomes the default of 60 before parsing.
                string interval = string.IsNullOrEmpty(value) ? "60" : value;
                long result = 60;
                // TryParse sets result to 0 when it fails, so the reassignment keeps the default
                // at 60 instead of 0. Example: "abc" gives 60, " 30 " gives 30 because surrounding
                // whitespace is allowed, and "-5" is kept as -5 because nothing checks the range.
                if (!long.TryParse(interval, out result))
                {
                    result = 60;
                }

                // The whole attribute is replaced, so any other keys in args are dropped; 30 is
                // written as {interval:30}, with the key unquoted.
                element.Attribute("args").Value = "{" + string.Format("interval:{0}", result) + "}";

                // Raised even when the input was rejected and replaced by the default, so the view
                // re-reads and shows the stored value.
                OnPropertyChanged("UpdateParkChargeTotalInterval");
            }
        }



        /// <summary>
        /// 是否启用进出场统计明细
        /// </summary>
        public bool EnableUpdateParkInOutDataJob
        {
            // Enable flag for the entry that UpdateParkInOutDataInterval also edits.
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计进出场明细").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计进出场明细").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableUpdateParkInOutDataJob");
            }
        }

        /// <summary>
        /// 设置进出场统计明细更新频率
        /// </summary>
        public string UpdateParkInOutDataInterval
        {
            // Same read path as UpdateParkChargeTotalInterval: null for empty args, and an
            // exception for a missing attribute, bad JSON or a missing interval key.
            get
            {
                string args = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计进出场明细").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    JObject argObj = JObject.Parse(args);
                    jsonObjStr = argObj["interval"].ToString();
                }
                return jsonObjStr;
            }

            // Same normalisation as UpdateParkChargeTotalInterval: empty or non-numeric input
            // becomes 60.
            set
            {
                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计进出场明细");
                if (element == null) { return; }
                string interval = string.IsNullOrEmpty(value) ? "60" : value;
                long result = 60;
                if (!long.TryParse(interval, out result))
                {
                    result = 60;
                }
                // Overwrites the entire args attribute with the single interval key.
                element.Attribute("args").Value = "{" + string.Format("interval:{0}", result) + "}";
                OnPropertyChanged("UpdateParkInOutDataInterval");
            }
        }

        /// <summary>
        /// 是否启用工作站异常统计
        /// </summary>
        public bool EnableUpdateParkAbnormalDataJob
        {
            // Enable flag for the entry that UpdateParkAbnormalDataInterval also edits.
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计工作站异常操作").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计工作站异常操作").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableUpdateParkAbnormalDataJob");
            }
        }

        /// <summary>
        /// 设置工作站异常统计数据的更新频率
        /// </summary>
        public string UpdateParkAbnormalDataInterval
        {
            // Reads interval from this entry's args in the same way as the other interval getters.
            get
            {
                string args = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计工作站异常操作").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    JObject argObj = JObject.Parse(args);
                    jsonObjStr = argObj["interval"].ToString();
                }
                return jsonObjStr;
            }

            // Empty or non-numeric input falls back to 60, and any other whole number, including 0
            // or a negative value, is stored as given.
            set
            {
                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计工作站异常操作");
                if (element == null) { return; }
                string interval = string.IsNullOrEmpty(value) ? "60" : value;
                long result = 60;
                if (!long.TryParse(interval, out result))
                {
                    result = 60;
                }
                element.Attribute("args").Value = "{" + string.Format("interval:{0}", result) + "}";
                OnPropertyChanged("UpdateParkAbnormalDataInterval");
            }
        }

        /// <summary>
        /// 是否启用异常出入场统计
        /// </summary>
        public bool EnableUpdateParkInOutExceptionJob
        {
            // Enable flag for the entry that UpdateParkInOutExceptionInterval also edits.
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计异常进出场").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计异常进出场").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableUpdateParkInOutExceptionJob");
            }
        }


        /// <summary>
        /// 设置异常出入场统计数据的更新频率
        /// </summary>
        public string UpdateParkInOutExceptionInterval
        {
            // Same interval read path as the other interval getters, against this job's args.
            get
            {
                string args = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计异常进出场").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    JObject argObj = JObject.Parse(args);
                    jsonObjStr = argObj["interval"].ToString();
                }
                return jsonObjStr;
            }

            // Same normalisation as the other interval setters, with 60 as the default.
            set
            {
                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "统计异常进出场");
                if (element == null) { return; }
                string interval = string.IsNullOrEmpty(value) ? "60" : value;
                long result = 60;
                if (!long.TryParse(interval, out result))
                {
                    result = 60;
                }
                element.Attribute("args").Value = "{" + string.Format("interval:{0}", result) + "}";

                OnPropertyChanged("UpdateParkInOutExceptionInterval");
            }
        }


        /// <summary>
        /// 是否启用重置储值卡余额
        /// </summary>
        public bool EnableResetStoredAmountJob
        {
            // Enable flag for the entry whose args ResettStoredAmountTime edits.
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自动重置储值卡余额").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自动重置储值卡余额").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableResetStoredAmountJob");
            }
        }

        /// <summary>
        /// 设置重置储值卡余额触发时间
        /// </summary>
        public string ResettStoredAmountTime
        {
            // Returns the time key of args; for a string value Newtonsoft's ToString gives the
            // bare text, so {time:'00:00'} yields 00:00 without quotes.
            get
            {
                string args = _doc.Descendants("jobs").Descendants("add").First(
                   i => i.Attribute("name").Value == "自动重置储值卡余额").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    JObject argObj = JObject.Parse(args);
                    jsonObjStr = argObj["time"].ToString();
                }
                return jsonObjStr;
            }

            // Checks the input with DateTime.TryParse but stores the original text, not a
            // reformatted time. Example: "7:5" parses and is written as given, while "25:00" fails
            // and becomes "00:00".
            set
            {
                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自动重置储值卡余额");
                if (element == null) { return; }
                // This job's default for empty input is 00:00, which differs from the 10:00
                // default used by ResetMerchantCouponTime.
                string time = string.IsNullOrEmpty(value) ? "00:00" : value;
                DateTime timeVal;


                // TryParse uses the current culture and accepts full dates as well as times, so
                // any text it understands passes the check unchanged.
                if (!DateTime.TryParse(time, out timeVal))
                {
                    time = "00:00";
                }
                // The value is wrapped in single quotes, which Newtonsoft accepts when the getter
                // parses it, and every other key in args is removed.
                element.Attribute("args").Value = "{" + string.Format("time:'{0}'", time) + "}";
                OnPropertyChanged("ResettStoredAmountTime");
            }
        }

        /// <summary>
        /// 是否启用重置商家优惠折扣值
        /// </summary>
        public bool EnableResetMerchantCouponJob
        {
            // Enable flag for the entry whose args ResetMerchantCouponTime edits.
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自动重置商家优惠折扣值").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自动重置商家优惠折扣值").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableResetMerchantCouponJob");
            }
        }


        /// <summary>
        /// 设置重置商家优惠折扣值触发时间
        /// </summary>
        public string ResetMerchantCouponTime
        {
            // Reads the time key in the same way as ResettStoredAmountTime.
            get
            {
                string args = _doc.Descendants("jobs").Descendants("add").First(
                   i => i.Attribute("name").Value == "自动重置商家优惠折扣值").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    JObject argObj = JObject.Parse(args);
                    jsonObjStr = argObj["time"].ToString();
                }
                return jsonObjStr;
            }

            // Same validate-then-store-original logic as ResettStoredAmountTime, but with its own
            // default.
            set
            {
                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "自动重置商家优惠折扣值");
                if (element == null) { return; }
                // Empty input and input that fails to parse both fall back to 10:00 for this job.
                string time = string.IsNullOrEmpty(value) ? "10:00" : value;
                DateTime timeVal;
                if (!DateTime.TryParse(time, out timeVal))
                {
                    time = "10:00";
                }
                element.Attribute("args").Value = "{" + string.Format("time:'{0}'", time) + "}";
                OnPropertyChanged("ResetMerchantCouponTime");
            }
        }


        /// <summary>
        /// 发送异常设备
        /// </summary>
        public string SendAbnormalDeviceEmailInterval
        {
            // Shares its entry with EnableSendAbnormalDeviceEmailJob; this property reads and
            // writes only args, and the other reads and writes only enable.
            get
            {
                string args = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "推送异常设备邮件通知").Attribute("args").Value;
                string jsonObjStr = null;
                if (!string.IsNullOrEmpty(args))
                {
                    JObject argObj = JObject.Parse(args);
                    jsonObjStr = argObj["interval"].ToString();
                }
                return jsonObjStr;
            }

            // Same normalisation as the other interval setters: 60 for empty or non-numeric input.
            set
            {
                XElement element = _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "推送异常设备邮件通知");
                if (element == null) { return; }
                string interval = string.IsNullOrEmpty(value) ? "60" : value;
                long result = 60;
                if (!long.TryParse(interval, out result))
                {
                    result = 60;
                }
                element.Attribute("args").Value = "{" + string.Format("interval:{0}", result) + "}";
                OnPropertyChanged("SendAbnormalDeviceEmailInterval");
            }
        }

        /// <summary>
        /// Enable flag for the same entry whose interval SendAbnormalDeviceEmailInterval edits.
        /// </summary>
        public bool EnableSendAbnormalDeviceEmailJob
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "推送异常设备邮件通知").Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "推送异常设备邮件通知").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableSendAbnormalDeviceEmailJob");
            }
        }

        /// <summary>
        /// Same enable-flag pattern; the name literal must match the XML entry exactly or both
        /// accessors throw.
        /// </summary>
        public bool TimeingCheckBusinessAllFreeStatus
        {
            get
            {
                return _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "定时检查商户发放全免卷的使用").Attribute("enable").Value == "true";
            }

            set
            {
                _doc.Descendants("jobs").Descendants("add").First(
                    i => i.Attribute("name").Value == "定时检查商户发放全免卷的使用").Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("TimeingCheckBusinessAllFreeStatus");
            }
        }
    }
}
