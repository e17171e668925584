/*
 * Loads the client UI's application config file from the folder of the executing assembly and
 * exposes parts of it as bindable properties for a settings screen: database connection fields,
 * branch and center endpoint attributes, and the heartbeat job switch. The constructor first
 * checks a fixed list of appSettings keys and jobs entries through ConfigUtil, and writes the file
 * back once, only if any check reported a change. Database properties read and write through
 * SqlConnectionStringBuilder objects parsed from the config's connection strings. Endpoint and job
 * properties edit XML attributes of one shared XDocument directly. Each setter raises change
 * notification through OnPropertyChanged.
 */
using System;
using TordeNia.Common.Configuration;
using System.Reflection;
using System.IO;
using System.Xml.Linq;
using System.ComponentModel;
using System.Linq;
using ALROREN.Pub;
using TordeNia.Common;
using System.Data.SqlClient;
using ALROREN.Center.Comm;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    /// <summary>
    /// ConfigViewModel
    /// </summary>
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region Private Fields
        string _catKeepLifeInterval = null;
        string _catKeepLifeUrl = null;
        #endregion

        /// <summary>
        /// Typed as dynamic, so members such as DBConnection, DB1, TgDB and Doc are bound at run
        /// time rather than checked at compile time.
        /// </summary>
        dynamic _config = null;
        //连接字符串构造对象
        SqlConnectionStringBuilder _sb;
        SqlConnectionStringBuilder _plsSb;
        SqlConnectionStringBuilder _acsSb;
        //当前目录
        string _dir;
        /// <summary>
        /// Taken once from the config object's Doc, so the endpoint and job properties below change
        /// this XDocument instance in place instead of re-reading it.
        /// </summary>
        XDocument _doc;

        #region Construte
        /// <summary>
        /// 构造方法
        /// </summary>
        public ConfigViewModel()
        {
            // The config path is built from the executing assembly's location, not the working
            // directory, so the file is found wherever the process was started from.
            Assembly assembly = Assembly.GetExecutingAssembly();
            //当前目录
            _dir = Path.GetDirectoryName(assembly.Location);
            //配置文件路径
            string configPath = Path.Combine(_dir, "ALROREN.Client.UI.exe.config");
            //应用程序配置对象
            _config = new AppConfigDynamic(configPath);
            //构造连接字符串构造对象
            _sb = new SqlConnectionStringBuilder(_config.DBConnection);
            // Each builder parses its connection string once here; a malformed string makes the
            // SqlConnectionStringBuilder constructor throw, and the view model is not created.
            _plsSb = new SqlConnectionStringBuilder(_config.DB1);
            _acsSb = new SqlConnectionStringBuilder(_config.TgDB);
            //文档对象
            _doc = _config.Doc;

            #region 配置项校验
            // The flag collects the results of every check below, so the file is saved at most
            // once, after all checks have run.
            bool isDirty = false;
            //appsettings
            XElement item = _doc.Descendants("appSettings").FirstOrDefault();
            // If the document has no appSettings element, FirstOrDefault gives null and this line
            // throws a NullReferenceException. addNodes is a lazy query, so each enumeration
            // rescans the element's current add nodes.
            var addNodes = item.Descendants("add");
            // Each check passes the parent element, its add nodes, a key, a default value and a
            // description text. A true result is taken to mean the document changed and needs
            // saving.
            if (ConfigUtil.ValidateItem(item, addNodes, "IsValidAtLastOnScanningBusinessFixedQrcode", "false", "扫描商家固定二维码时，仅最后一次有效：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "IsDiscountDeductedAfterBound", "false", "优惠卷与客户绑定后才扣除商家购买的折扣额：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "AllowChangeLPWhenCarIn", "false", "允许修改场内车车牌：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "OnlyAllowScanQrcodeWhenCarAtExit", "false", "仅允许出口有车辆时扫码：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "EnableABCharge", "false", "启用A/B车场收费：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "EnableCardSignNoJudgCarIn", "false", "卡注销不做在场判断：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "EnableUrlForPhotoAddress", "false", "图片地址使用URL方式：true or false，默认为false"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "ParkGateOpenProtocol", "1", "进出控制开关闸协议（通知进出控制需要开闸、通知进出控制需要关闸）：0（协议1）、1（协议2-增加操作员ID），默认为1"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "CheckRepeatParkPay", "false", "停车缴费时检查重复缴费：true or false，默认为false。"))
            {
                isDirty = true;
            }
            // This key is paired with CheckRepeatParkPay just above. Its default of 60 is the
            // search window in seconds that the description gives.
            if (ConfigUtil.ValidateItem(item, addNodes, "CheckRepeatParkPayTime", "60", "停车缴费检查重复缴费时，记录检索范围（秒）。长度限制：5；默认：60；当勾选“停车缴费时检查重复缴费”时，为必填项"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "EnablePushFaceComparison", "false", "推送人脸比对记录信息: true or false,默认为false"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "PartnerCode", "", "兼容系统（合作伙伴），默认为空。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "PartnerParkCode", "", "兼容系统（合作伙伴）停车场编号，默认为空。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "AutoRebootDateInterval", "7", "自动重启间隔天数，默认为7天。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "AutoRebootTime", "", "自动重启的时间点，为空表示不重启，建议为030000。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "AutoRebootNoticeMobile", "", "自动重启软件时接收短信通知的手机号，为空表示不发送手机短信。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "GetUnifiedReceivablesQrcodeFromOther", "false", "从第三方平台获取统一收款码：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "LoopPayResult", "false", "轮询订单的缴费结果：true or false，默认为false。"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "EInvoiceOpenAddress", "", "自定义的开具电子发票的地址，开票二维码地址"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "RedEnvelopeAddress", "", "自定义的获取红包的地址，获取红包地址"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "ParkLocationType", "0", "车位引导车辆定位方式"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "DownloadPictureTypeOnRegisterGuest", "0", "访客登记时下传到设备的照片类型：0：身份证照片（默认），1：人脸照片"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "FaceAsIdentityPhotoOnRegisterGuest", "false", "访客登记时把人脸照片做为身份证照片来使用：true or false"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "NeedApproveOnRegisterGuest", "false", "访客登记时转发审批：false:不需要转发，true:需要转发，默认为不需要转发"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "AcssDoorCtrlCmd", "0x2200", "门控制命令：0x2200、0x55AA"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "AcssDoorOpenCmd", "0x2201", "命令开门（PC连机单次开门）命令：0x2201、0xAA55"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "HasGroupDev", "0", "是否启用区域相机（0:无,1：有区域相机）"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "ValidTime4WaitChargeInfo", "5", "出口待缴费信息有效期（分钟），默认为5分钟"))
            {
                isDirty = true;
            }
            // Default 0, which the description defines as no retention limit. The face-image
            // cleanup job checked at the end of the constructor relies on this key.
            if (ConfigUtil.ValidateItem(item, addNodes, "FacePhotoExpireDaysInVIORecord", "0", "通行记录中人脸图片的保存期限（天），0表示不限制，默认为0"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateItem(item, addNodes, "DisableGuestFace", "false", "访客不启用人脸：true or false，默认为false。勾选时，访客登记不检查受访人人脸权限，不下发访客照片至人脸机"))
            {
                isDirty = true;
            }
            //jobs
            item = _doc.Descendants("jobs").FirstOrDefault();
            // addNodes is reassigned, so every ValidateJob call below sees the jobs entries and
            // not the appSettings entries.
            addNodes = item.Descendants("add");
            // ValidateJob takes a display name, a type given as "Namespace.Type,Assembly", a
            // default enable value, a default args object and a description. Interval units differ
            // between jobs, so each default is read with its own description: 5000 here is
            // milliseconds, which is 5 seconds.
            if (ConfigUtil.ValidateJob(item, addNodes, "上传停车位置到车安通", "ALROREN.Center.Jobs.CatParkLocationUploadJob,ALROREN.Center", "false", "{interval:5000}", "上传停车位置到车安通：true or false，默认为false。args:{interval:任务间隔时间,单位毫秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "上传人脸识别记录", "ALROREN.Center.Jobs.VIORecordUploadJob,ALROREN.Center", "false", "{interval:500}", "上传停车位置到车安通：true or false，默认为false。args:{interval:任务间隔时间,单位毫秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "删除过期未使用的二维码卡", "ALROREN.Center.Jobs.QrcodeCardCheckJob,ALROREN.Center", "false", "{interval:3600000}", "删除过期未使用的二维码卡。args:{interval:任务间隔时间,单位毫秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "卡有效期检测", "ALROREN.Center.Jobs.CardExpireCheckJob,ALROREN.Center", "false", "{time:'00:00:01'}", "卡有效期检测。args:{time:任务时间点}"))
            {
                isDirty = true;
            }
            // Here the interval is in seconds, so the default of 60 means one minute, and the
            // description sets a lower bound of 10.
            if (ConfigUtil.ValidateJob(item, addNodes, "统计缴费记录", "ALROREN.Center.Jobs.UpdateParkChargeTotalJob,ALROREN.Center", "false", "{interval:60}", "统计缴费记录。args:{interval:检查时间间隔,单位秒,不能小于10秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "统计进出场明细", "ALROREN.Center.Jobs.UpdateParkInOutDataJob,ALROREN.Center", "false", "{interval:60}", "统计进出场明细。args:{interval:检查时间间隔,单位秒,不能小于10秒}"))
            {
                isDirty = true;
            }

            if (ConfigUtil.ValidateJob(item, addNodes, "统计异常进出场", "ALROREN.Center.Jobs.UpdateParkInOutExceptionJob,ALROREN.Center", "false", "{interval:60}", "统计异常进出场。args:{interval:检查时间间隔,单位秒,不能小于10秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "统计工作站异常操作", "ALROREN.Center.Jobs.UpdateParkAbnormalDataJob,ALROREN.Center", "false", "{interval:60}", "统计工作站异常操作。args:{interval:检查时间间隔,单位秒,不能小于10秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "上传月卡缴费记录", "ALROREN.Center.Jobs.CatMCardChargeUploadJob,ALROREN.Center", "false", "{interval:5000}", "上传月卡缴费记录。args:{interval:任务间隔时间,单位毫秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "陌生人人脸数据同步", "ALROREN.Center.Jobs.StrangerFaceSyncJob,ALROREN.Center", "false", "{interval:500}", "陌生人人脸数据同步。args:{interval:任务间隔时间,单位毫秒}"))
            {
                isDirty = true;
            }
            // Unlike the neighbouring face sync job, whose 500 is milliseconds, this interval is
            // in seconds, so 300 means five minutes.
            if (ConfigUtil.ValidateJob(item, addNodes, "第三方人员人脸数据同步", "ALROREN.Center.Jobs.OtherUserFaceSyncJob,ALROREN.Center", "false", "{interval:300}", "第三方人员人脸数据同步。args:{interval:任务间隔时间,单位秒}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "自动重置商家优惠折扣值", "ALROREN.Center.Jobs.ResetMerchantCouponJob,ALROREN.Center", "false", "{time:'10:00'}", "自动重置商家优惠折扣值。args:{time:'10:00'}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "清理过期访客信息", "ALROREN.Center.Jobs.ExpireGuestCleanJob,ALROREN.Center", "false", "{interval:60000}", "清理过期访客信息。args:{interval:任务间隔时间,单位毫秒}"))
            {
                isDirty = true;
            }
            // The interval here is in minutes. The default of 0 is defined in the description as
            // not keeping the service alive at all.
            if (ConfigUtil.ValidateJob(item, addNodes, "保持车安通活性", "ALROREN.Center.Jobs.CatKeepLifeJob,ALROREN.Center", "false", "{interval:0,url:'http://app.vendor.example/error.aspx'}", "保持车安通活性。args:{interval:调用url的时间间隔，单位分钟，0表示不需要保持活性；url:用来保持车安通活性的车安通测试页面的地址，一般为车安通域名+error.aspx}"))
            {
                isDirty = true;
            }
            // The args hold three settings: a poll interval in seconds, a look-back in days, and a
            // 0/1 switch that limits the job to booked vehicles.
            if (ConfigUtil.ValidateJob(item, addNodes, "推送车辆进场信息", "ALROREN.Center.Jobs.ParkReport.ReportParkInDataJob,ALROREN.Center", "false", "{interval:10,lastDays:0,onlyBooking:0}", "推送车辆进场信息。args:{interval:检索间隔时间单位秒,lastDays:往前检索天数,onlyBooking:只推送预约车辆(0：否，1：是)}"))
            {
                isDirty = true;
            }
            if (ConfigUtil.ValidateJob(item, addNodes, "推送停车场手动开闸记录", "ALROREN.Center.Jobs.ParkReport.ReportParkManualOpenGateJob,ALROREN.Center", "false", "{interval:10,lastDays:0}", "推送停车场手动开闸记录。args:{interval:检索间隔时间单位秒,lastDays:往前检索天数}"))
            {
                isDirty = true;
            }
            // This is the only job in the list whose default enable value is "true". Its
            // description makes it rely on FacePhotoExpireDaysInVIORecord, checked above, to
            // decide whether it does any work.
            if (ConfigUtil.ValidateJob(item, addNodes, "定期删除人脸图片", "ALROREN.Center.Jobs.ParkReport.ExpireFaceCleanJob,ALROREN.Center", "true", "{time:'00:00:01'}", "定期删除人脸图片。args:{time:任务时间点}。注：此任务可保持为true，因为当参数【通行记录中人脸图片的保存期限】为0时会自动退出（相当于设置为false），大于0时才会一直循环处理"))
            {
                isDirty = true;
            }

            // If no check reported a change, the file on disk is left untouched. The as-cast gives
            // the call a static type, so Save is bound at compile time rather than through
            // dynamic.
            if (isDirty)
            {
                (_config as AppConfigDynamic).Save();
            }
            #endregion
        }
        #endregion

        #region Database
        /// <summary>
        /// 乘用车服务端（数据库）
        /// </summary>
        public string DataSource
        {
            // Getters read straight from the builder, so they always show its current parsed
            // value.
            get { return this._sb.DataSource; }
            set
            {
                // Equal values are ignored, so bindings that write back the same value raise no
                // change notification.
                if (value != this._sb.DataSource)
                {
                    this._sb.DataSource = value;
                    OnPropertyChanged("DataSource");
                }
            }
        }

        /// <summary>
        /// 乘用车数据库名
        /// </summary>
        public string Catalog
        {
            // Catalog maps to the builder's InitialCatalog, which is the database name within
            // DataSource.
            get { return this._sb.InitialCatalog; }
            set
            {
                if (value != this._sb.InitialCatalog)
                {
                    this._sb.InitialCatalog = value;
                    OnPropertyChanged("Catalog");
                }
            }
        }

        /// <summary>
        /// 乘用车登录名
        /// </summary>
        public string UserID
        {
            get { return this._sb.UserID; }
            set
            {
                if (value != this._sb.UserID)
                {
                    this._sb.UserID = value;
                    OnPropertyChanged("UserID");
                }
            }
        }

        /// <summary>
        /// 乘用车登录密码
        /// </summary>
        public string Password
        {
            // The password is kept in the builder in plain form, and this getter returns it as
            // stored.
            get { return this._sb.Password; }
            set
            {
                if (value != this._sb.Password)
                {
                    this._sb.Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// 平台服务端（数据库）
        /// </summary>
        public string PlsDataSource
        {
            // The Pls properties repeat the four above over the second builder, with the same
            // guard against equal values.
            get { return this._plsSb.DataSource; }
            set
            {
                if (value != this._plsSb.DataSource)
                {
                    this._plsSb.DataSource = value;
                    OnPropertyChanged("PlsDataSource");
                }
            }
        }

        /// <summary>
        /// 平台数据库名
        /// </summary>
        public string PlsCatalog
        {
            get { return this._plsSb.InitialCatalog; }
            set
            {
                if (value != this._plsSb.InitialCatalog)
                {
                    this._plsSb.InitialCatalog = value;
                    OnPropertyChanged("PlsCatalog");
                }
            }
        }

        /// <summary>
        /// 平台登录名
        /// </summary>
        public string PlsUserID
        {
            get { return this._plsSb.UserID; }
            set
            {
                if (value != this._plsSb.UserID)
                {
                    this._plsSb.UserID = value;
                    OnPropertyChanged("PlsUserID");
                }
            }
        }

        /// <summary>
        /// 平台登录密码
        /// </summary>
        public string PlsPassword
        {
            get { return this._plsSb.Password; }
            set
            {
                if (value != this._plsSb.Password)
                {
                    this._plsSb.Password = value;
                    OnPropertyChanged("PlsPassword");
                }
            }
        }
        #endregion

        #region Center端点
        /// <summary>
        /// 分支机构No
        /// </summary>
        public string BranchNo
        {
            // First throws InvalidOperationException if the document has no branch element. A
            // missing no attribute makes .Value throw NullReferenceException.
            get
            {
                return _doc.Descendants("branch").First().Attribute("no").Value;
            }
            // Unlike the Database setters, these setters do not compare values, so change
            // notification is raised on every assignment. Writing null to XAttribute.Value throws
            // ArgumentNullException.
            set
            {
                _doc.Descendants("branch").First().Attribute("no").Value = value;
                OnPropertyChanged("BranchNo");
            }
        }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string BranchName
        {
            get
            {
                return _doc.Descendants("branch").First().Attribute("name").Value;
            }
            set
            {
                _doc.Descendants("branch").First().Attribute("name").Value = value;
                OnPropertyChanged("BranchName");
            }
        }

        /// <summary>
        /// 服务端口
        /// </summary>
        public string Port
        {
            get
            {
                // The port is kept as text; nothing here checks that it is numeric or within
                // range.
                return _doc.Descendants("branch").First().Attribute("port").Value;
            }
            set
            {
                _doc.Descendants("branch").First().Attribute("port").Value = value;
                OnPropertyChanged("Port");
            }
        }

        /// <summary>
        /// RSA私钥
        /// </summary>
        public string PrivateKey
        {
            get
            {
                // This reads the branch element's privateKey attribute.
                return _doc.Descendants("branch").First().Attribute("privateKey").Value;
            }
            set
            {
                _doc.Descendants("branch").First().Attribute("privateKey").Value = value;
                OnPropertyChanged("PrivateKey");
            }
        }

        /// <summary>
        /// 连接中心IP
        /// </summary>
        public string CenterIP
        {
            get
            {
                // Center properties read the first center element only; other center elements in
                // the document are ignored.
                return _doc.Descendants("center").First().Attribute("ip").Value;
            }
            set
            {
                _doc.Descendants("center").First().Attribute("ip").Value = value;
                OnPropertyChanged("CenterIP");
            }
        }

        /// <summary>
        /// 连接中心端口
        /// </summary>
        public string CenterPort
        {
            get
            {
                return _doc.Descendants("center").First().Attribute("port").Value;
            }
            set
            {
                _doc.Descendants("center").First().Attribute("port").Value = value;
                OnPropertyChanged("CenterPort");
            }
        }

        /// <summary>
        /// 中心RSA公钥
        /// </summary>
        public string CenterPrivateKey
        {
            get
            {
                // Like PrivateKey, this reads an attribute named privateKey, here on the center
                // element.
                return _doc.Descendants("center").First().Attribute("privateKey").Value;
            }
            set
            {
                _doc.Descendants("center").First().Attribute("privateKey").Value = value;
                OnPropertyChanged("CenterPrivateKey");
            }
        }
        #endregion

        #region 定时任务
        /// <summary>
        /// 是否启用心跳包任务
        /// </summary>
        public bool EnableHeartbeat
        {
            // The heartbeat entry is not among the jobs the constructor checks, so it must already
            // exist in the file. If it is missing, First throws InvalidOperationException. An add
            // node without a name attribute throws NullReferenceException inside the lambda.
            get
            {
                // The comparison is exact and case-sensitive, so a stored "True" reads as
                // disabled.
                return
                    _doc.Descendants("jobs").Descendants("add").First((i) => i.Attribute("name").Value == "心跳包").Attribute("enable").Value == "true";
            }
            set
            {
                // Descendants("jobs").Descendants("add") searches add nodes under every jobs
                // element, and the first one with a matching name is used. The setter always
                // writes lowercase text, so a value written here reads back consistently through
                // the getter.
                _doc.Descendants("jobs").Descendants("add").First((i) => i.Attribute("name").Value == "心跳包").Attribute("enable").Value
                    = value ? "true" : "false";
                OnPropertyChanged("EnableHeartbeat");
            }
        }
        #endregion
    }
}
