/*
 * Exposes the enable flag and the interval and lastDays settings of several scheduled jobs as
 * bindable properties, reading and writing them directly in the XML configuration held in _doc.
 * Each job is an add element under jobs, found by its name attribute on every get and set, so
 * values are never cached and always reflect the current document. The enable flag is the
 * element's enable attribute, while interval and lastDays live together as a JSON object in its
 * args attribute. Setters parse the entered text, fall back to a default when it is not a whole
 * number, rewrite the JSON and call OnPropertyChanged with their own property name.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// Only the lastDays half of this job's args is defined here; its setter takes the interval
        /// from ReportParkInOutImageInterval so both keys are written back together.
        /// </summary>
        public string ReportParkInOutImageLastDays
        {
            get
            {
                // First throws InvalidOperationException when no add element under jobs carries
                // this name, so reading requires the job entry to exist in the loaded document.
                var value = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进出场图片信息").Attribute("args").Value;
                var qarg = JObject.Parse(value);
                // A missing lastDays key reads as "0"; otherwise the token's text is returned, so
                // args {"interval":30,"lastDays":3} yields "3".
                return qarg["lastDays"] == null ? "0" : qarg["lastDays"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送车辆进出场图片信息");
                if (ele == null)
                    return;
                int days;
                // Text that is not a whole number falls back to 0 days, e.g. "abc" stores lastDays
                // 0, while "-1" parses and is kept as given.
                days = int.TryParse(value, out days) ? days : 0;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // Reading the interval back and writing it again keeps both keys present in args;
                // Convert.ToInt32 needs that value to be an integer string or it throws
                // FormatException.
                oArgs["interval"] = Convert.ToInt32(ReportParkInOutImageInterval);
                oArgs["lastDays"] = days;
                // Formatting.None writes the object on one line, e.g.
                // {"interval":30,"lastDays":3}; other keys already in args survive because the
                // parsed object is edited in place.
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                // Only this property is announced, since the interval written alongside it is the
                // value just read back and has not changed.
                OnPropertyChanged("ReportParkInOutImageLastDays");
            }
        }

        /// <summary>
        /// The job counts as enabled only when its enable attribute is exactly the lowercase text
        /// true; values such as True or 1 read as false.
        /// </summary>
        public bool EnablePaymentRecordUploadJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传支付记录")
                    .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传支付记录")
                    .Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnablePaymentRecordUploadJob");
            }
        }

        /// <summary>
        /// Interval and lastDays of this job share one args attribute, so each of the two setters
        /// rewrites both keys.
        /// </summary>
        public string PaymentRecordUploadInterval
        {
            get
            {
                var args = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传支付记录")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(args);
                // A missing interval key reads as "10", the same value the setter stores for
                // unparsable text.
                return qarg["interval"] == null ? "10" : qarg["interval"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传支付记录");
                if (ele == null)
                    return;
                int interval;
                // Empty text or a decimal such as "5.5" fails int.TryParse and becomes 10.
                interval = int.TryParse(value, out interval) ? interval : 10;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                oArgs["interval"] = interval;
                // Writing lastDays here means a key absent before gets added: args {"interval":5}
                // with value "20" becomes {"interval":20,"lastDays":0}, because the getter reports
                // the missing key as "0".
                oArgs["lastDays"] = Convert.ToInt32(PaymentRecordUploadLastDays);
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("PaymentRecordUploadInterval");
            }
        }

        /// <summary>
        /// Pairs with PaymentRecordUploadInterval; each setter reads the other through its getter,
        /// which reparses args, and neither calls the other's setter.
        /// </summary>
        public string PaymentRecordUploadLastDays
        {
            get
            {
                var value = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传支付记录")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(value);
                return qarg["lastDays"] == null ? "0" : qarg["lastDays"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传支付记录");
                if (ele == null)
                    return;
                int days;
                // Unparsable text stores 0 days, matching the getter's default for a missing key.
                days = int.TryParse(value, out days) ? days : 0;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // Converting the interval string back to a number stores it as a JSON number even
                // if args held it as a string.
                oArgs["interval"] = Convert.ToInt32(PaymentRecordUploadInterval);
                oArgs["lastDays"] = days;
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("PaymentRecordUploadLastDays");
            }
        }

        /// <summary>
        /// The enable flag and the two related properties below all find their element by the same
        /// name literal, so renaming the job in the configuration means changing every occurrence
        /// of it.
        /// </summary>
        public bool EnableDodgingPayRecordUploadJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传储值卡缴费记录到车安通")
                    .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传储值卡缴费记录到车安通")
                    .Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableDodgingPayRecordUploadJob");
            }
        }

        public string DodgingPayRecordUploadInterval
        {
            get
            {
                var args = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传储值卡缴费记录到车安通")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(args);
                // A missing interval key reads as "10" here as for the other paired jobs.
                return qarg["interval"] == null ? "10" : qarg["interval"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传储值卡缴费记录到车安通");
                if (ele == null)
                    return;
                int interval;
                // Falls back to 10 when the text is not a whole number.
                interval = int.TryParse(value, out interval) ? interval : 10;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                oArgs["interval"] = interval;
                // Keeps lastDays in step by writing the current stored value back; with no
                // lastDays key it writes 0.
                oArgs["lastDays"] = Convert.ToInt32(DodgingPayRecordUploadLastDays);
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("DodgingPayRecordUploadInterval");
            }
        }

        public string DodgingPayRecordUploadLastDays
        {
            get
            {
                var value = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传储值卡缴费记录到车安通")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(value);
                // A missing lastDays key reads as "0".
                return qarg["lastDays"] == null ? "0" : qarg["lastDays"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传储值卡缴费记录到车安通");
                if (ele == null)
                    return;
                int days;
                // Unparsable text stores 0 days.
                days = int.TryParse(value, out days) ? days : 0;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // Writing the current interval back keeps both keys present, and the stored
                // interval must be an integer string for the conversion to succeed.
                oArgs["interval"] = Convert.ToInt32(DodgingPayRecordUploadInterval);
                oArgs["lastDays"] = days;
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("DodgingPayRecordUploadLastDays");
            }
        }

        /// <summary>
        /// Enabled only when the enable attribute is exactly true; the setter writes lowercase true
        /// or false.
        /// </summary>
        public bool EnableDodgingRecordUploadJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传逃费明细记录")
                    .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传逃费明细记录")
                    .Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableDodgingRecordUploadJob");
            }
        }

        public string DodgingRecordUploadInterval
        {
            get
            {
                var args = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传逃费明细记录")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(args);
                // A missing interval key reads as "10".
                return qarg["interval"] == null ? "10" : qarg["interval"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传逃费明细记录");
                if (ele == null)
                    return;
                int interval;
                // Text that does not parse as a whole number becomes 10.
                interval = int.TryParse(value, out interval) ? interval : 10;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                oArgs["interval"] = interval;
                // Rewriting lastDays with its current value means this setter changes only the
                // interval, apart from adding lastDays:0 when the key was absent.
                oArgs["lastDays"] = Convert.ToInt32(DodgingRecordUploadLastDays);
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("DodgingRecordUploadInterval");
            }
        }

        public string DodgingRecordUploadLastDays
        {
            get
            {
                var value = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传逃费明细记录")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(value);
                // A missing lastDays key reads as "0".
                return qarg["lastDays"] == null ? "0" : qarg["lastDays"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "上传逃费明细记录");
                if (ele == null)
                    return;
                int days;
                days = int.TryParse(value, out days) ? days : 0;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // The interval is read and written back unchanged so the single args attribute
                // keeps both settings after the lastDays edit.
                oArgs["interval"] = Convert.ToInt32(DodgingRecordUploadInterval);
                oArgs["lastDays"] = days;
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("DodgingRecordUploadLastDays");
            }
        }

        /// <summary>
        /// This job has only an enable flag and an interval; no lastDays property reads or writes
        /// its args.
        /// </summary>
        public bool EnablePushParklotInfoJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送停车场车位信息")
                    .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送停车场车位信息")
                    .Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnablePushParklotInfoJob");
            }
        }

        public string PushParklotInfoInterval
        {
            get
            {
                var args = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送停车场车位信息")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(args);
                // A missing interval key reads as "10".
                return qarg["interval"] == null ? "10" : qarg["interval"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送停车场车位信息");
                if (ele == null)
                    return;
                int interval;
                // Unparsable text becomes 10.
                interval = int.TryParse(value, out interval) ? interval : 10;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // Unlike the paired jobs, only interval is set; any lastDays or other key already
                // in args is left as it was.
                oArgs["interval"] = interval;
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("PushParklotInfoInterval");
            }
        }

        /// <summary>
        /// Enabled only when the enable attribute is exactly true; the setter writes lowercase true
        /// or false.
        /// </summary>
        public bool EnableReportFaceComparisonRecordMessageJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送人脸比对记录信息")
                    .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送人脸比对记录信息")
                    .Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportFaceComparisonRecordMessageJob");
            }
        }

        public string ReportFaceComparisonRecordInterval
        {
            get
            {
                var args = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送人脸比对记录信息")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(args);
                // A missing interval key reads as "10".
                return qarg["interval"] == null ? "10" : qarg["interval"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送人脸比对记录信息");
                if (ele == null)
                    return;
                int interval;
                interval = int.TryParse(value, out interval) ? interval : 10;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                oArgs["interval"] = interval;
                // Writes lastDays back with its current stored value, adding lastDays:0 when args
                // lacked the key.
                oArgs["lastDays"] = Convert.ToInt32(ReportFaceComparisonRecordLastDays);
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("ReportFaceComparisonRecordInterval");
            }
        }

        public string ReportFaceComparisonRecordLastDays
        {
            get
            {
                var value = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送人脸比对记录信息")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(value);
                // A missing lastDays key reads as "0".
                return qarg["lastDays"] == null ? "0" : qarg["lastDays"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送人脸比对记录信息");
                if (ele == null)
                    return;
                int days;
                // Unparsable text stores 0 days.
                days = int.TryParse(value, out days) ? days : 0;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // The interval is written back unchanged, so both keys stay present in args.
                oArgs["interval"] = Convert.ToInt32(ReportFaceComparisonRecordInterval);
                oArgs["lastDays"] = days;
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                OnPropertyChanged("ReportFaceComparisonRecordLastDays");
            }
        }

		/// <summary>
		/// Enabled only when the enable attribute is exactly true; the setter writes lowercase true
		/// or false.
		/// </summary>
		public bool EnableReportParkTempCarChargeRuleJob
        {
            get
            {
                return
                    _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送临停车辆收费标准信息")
                    .Attribute("enable").Value == "true";
            }
            set
            {
                _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送临停车辆收费标准信息")
                    .Attribute("enable").Value = value ? "true" : "false";
                OnPropertyChanged("EnableReportParkTempCarChargeRuleJob");
            }
        }

        public string ReportParkTempCarChargeRuleInterval
        {
            get
            {
                var args = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送临停车辆收费标准信息")
                    .Attribute("args").Value;
                var qarg = JObject.Parse(args);
                // This job's default interval is 600 rather than 10, both here for a missing key
                // and in the setter for text that does not parse.
                return qarg["interval"] == null ? 600.ToString() : qarg["interval"].ToString();
            }
            set
            {
                var ele = _doc.Descendants("jobs").Descendants("add")
                    .First(i => i.Attribute("name").Value == "推送临停车辆收费标准信息");
                if (ele == null)
                    return;
                int interval;
                // Text such as "" or "ten" stores 600.
                interval = int.TryParse(value, out interval) ? interval : 600;
                var args = ele.Attribute("args").Value;
                var oArgs = JObject.Parse(args);
                // Only interval is set; this job has no lastDays property, and any other keys in
                // args stay untouched.
                oArgs["interval"] = interval;
                ele.Attribute("args").Value = oArgs.ToString(Formatting.None);
                // Announces only this property, since no other value is written.
                OnPropertyChanged("ReportParkTempCarChargeRuleInterval");
            }
        }
		#endregion
    }
}
