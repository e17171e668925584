/*
 * Part of a configuration view model that tests three SQL Server connection strings and a remote
 * parking web service, checks user-entered settings, and updates a keep-alive job entry in an XML
 * document held in _doc. The test methods are bound through ICommand properties, and each one ends
 * in a single MessageBox. TestConn(string, string) is shared by all three database tests. It works
 * on a copy of the connection string, so the builders _sb, _plsSb and _acsSb are never changed.
 * Each Check/Validate method shows an error box and returns false at the first failed rule, so the
 * order of the checks decides which message the user sees.
 */
using System;
using System.Linq;
using System.Windows.Input;
using TordeNia.Common.Data;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Windows;
using TordeNia.Common;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
using ALROREN.Center.WSProxy;//这个库中引用了 ALROREN.Center.Comm,调用实时交易服务的测试方法test时，要用到该类库

namespace ALROREN.Client.Setup.Config.ViewModels
{
    /// <summary>
    /// 配置页面的ViewModel
    /// </summary>
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 一遍系统设置中的计划任务的配置写到站点根目录下的app.config中
        /// </summary>
        private void SaveToConfig()
        {
            //修改计划任务中保持车安通活性的配置
            var jobNode = _doc.Descendants("jobs").Descendants("add").FirstOrDefault(i => i.Attribute("name").Value == "保持车安通活性");
            if (jobNode != null)
            {
                // For interval "5" and a URL u, args becomes {interval:5,url:'u'}. An empty
                // interval is written as 0. The URL text is inserted between single quotes as it
                // stands. The interval is also written unparsed, so it only holds a plain number
                // if CatKeepLifeInterval has passed CheckCatConfig.
                jobNode.Attribute("args").Value = "{" + string.Format("interval:{0},url:'{1}'",
                    string.IsNullOrEmpty(CatKeepLifeInterval) ? "0" : CatKeepLifeInterval, CatKeepLifeUrl) + "}";
                // An interval of empty or "0" turns the job off. Any other text, for example "5",
                // turns it on.
                if (string.IsNullOrEmpty(CatKeepLifeInterval) || CatKeepLifeInterval == "0")
                    jobNode.Attribute("enable").Value = "false";
                else
                    jobNode.Attribute("enable").Value = "true";

            }
        }

        /// <summary>
        /// 测试平台库的释放
        /// </summary>
        public ICommand TestCommand
        {
            // Each read of the property builds a new RelayCommand around the same handler.
            get { return new RelayCommand(TestConn); }
        }
        /// <summary>
        /// 测试平台数据库的释放
        /// </summary>
        public ICommand TestPlsCommand
        {
            get { return new RelayCommand(TestPlsConn); }
        }

        /// <summary>
        /// 测试通道服务器数据库的释放
        /// </summary>
        public ICommand TestTgCommand
        {
            get { return new RelayCommand(TestTgConn); }
        }

        /// <summary>
        /// 测试车安通连接
        /// </summary>
        public ICommand TestCatCommand
        {
            get { return new RelayCommand(TestCatConn); }
        }





        /// <summary>
        /// 测试平台库的释放
        /// </summary>
        public void TestConn()
        {
            // The first probe uses the connection string unchanged, including any catalog already
            // in it. The second probe sets Catalog explicitly. This lets the user see "cannot
            // connect" separately from "database not found".
            var cn = _sb.ConnectionString;
            var flag = TestConn(null, cn);
            if (!flag)
                MessageBox.Show("与数据库连接失败");
            else
            {
                // This runs only when the first probe succeeded, so a failure here is reported as
                // the named database being missing.
                flag = TestConn(Catalog, cn);
                if (!flag)
                    MessageBox.Show(string.Format("找不到数据库{0}", Catalog));
                else
                    MessageBox.Show("数据库连接成功");
            }
        }
        /// <summary>
        /// 测试平台数据库的释放
        /// </summary>
        public void TestPlsConn()
        {
            // Same two-step probe as TestConn(), using _plsSb and PlsCatalog.
            var cn = _plsSb.ConnectionString;
            var flag = TestConn(null, cn);
            if (!flag)
                MessageBox.Show("与数据库连接失败");
            else
            {
                flag = TestConn(PlsCatalog, cn);
                if (!flag)
                    MessageBox.Show(string.Format("找不到数据库{0}", PlsCatalog));
                else
                    MessageBox.Show("数据库连接成功");
            }
        }


        /// <summary>
        /// 测试通道服务器数据库的释放
        /// </summary>
        public void TestTgConn()
        {
            // Same two-step probe using _acsSb and AcsCatalog.
            var cn = _acsSb.ConnectionString;
            var flag = TestConn(null, cn);
            if (!flag)
                MessageBox.Show("与数据库连接失败");
            else
            {
                flag = TestConn(AcsCatalog, cn);
                if (!flag)
                    MessageBox.Show(string.Format("找不到数据库{0}", AcsCatalog));
                else
                    MessageBox.Show("数据库连接成功");
            }
        }
        /// <summary>
        /// 测试一个数据库能否连上（）
        /// </summary>
        /// <param name="catalog"></param>
        /// <param name="cn"></param>
        /// <returns></returns>
        protected bool TestConn(string catalog, string cn)
        {
            // A fresh builder is used so that setting InitialCatalog does not change the caller's
            // builder.
            var sb = new SqlConnectionStringBuilder();
            // This assignment is outside the try block, so a malformed connection string throws to
            // the caller instead of returning false.
            sb.ConnectionString = cn;
            // A null, empty or whitespace catalog keeps whatever catalog cn already names.
            if (!string.IsNullOrWhiteSpace(catalog))
                sb.InitialCatalog = catalog;

            try
            {
                // Opening a context and running a trivial query proves both that the server is
                // reachable and that the catalog is usable with these credentials.
                using (var dbContext = new DbContext(sb.ConnectionString))
                {
                    dbContext.Excute("select 1");//Excute方法名有误，应为Execute
                }
                return true;
            }
            catch
            {
                // Any exception from constructing, connecting or querying is reported only as
                // false. The exception detail is dropped.
                return false;
            }
        }

        /// <summary>
        /// 测试车安通连接
        /// </summary>
        public void TestCatConn()
        {
            // Validation failures have already shown their own error box, so the method returns
            // without a second message.
            if (!CheckCatConfig())
            {
                return;
            }

            string msg = "车安通连接成功";

            try
            {
                CatHealthCheckReqPackage reqPackage = new CatHealthCheckReqPackage();
                // 15 is the fallback value. It stays in place if the system setting is empty or
                // cannot be read.
                reqPackage.FreeLeaveMinutes = 15;
                // If CatEnabled is false, CheckCatConfig does not check CatAreaID. An empty value
                // then makes int.Parse throw, and the outer catch shows that exception's message.
                // A long string of digits that overflows int ends the same way.
                reqPackage.ParkID = int.Parse(CatAreaID);
                try
                {
                    // The free-leave minutes come from the platform database reached through _sb.
                    // Any failure here, including a non-numeric stored value, is swallowed and
                    // leaves the default.
                    var factory = new PubFactory(_sb.ConnectionString);
                    var sysInfoService = factory.GetService<ISysInfoSetService>();
                    var fmStr = sysInfoService.GetItemValue("Parking", "FreeLeaveMinute");
                    if (!string.IsNullOrEmpty(fmStr))
                        reqPackage.FreeLeaveMinutes = int.Parse(fmStr);

                }
                catch (Exception ex) { }

                if (IsFixedRemoteIp)
                {
                    // -1 is sent as the check interval when the remote IP is fixed. Otherwise the
                    // package keeps its own default.
                    reqPackage.CurrentCheckInterval = -1;
                }

                CAToneParkWebService service = WSProxyFactory.GetCAToneParkWebService(CatWebServiceUrl,CatAppKey,CatAppScrect);
                var restul = service.HeartBeat2(reqPackage);
                // Any non-zero ErrCode replaces the success text with the service's error message.
                if (restul.ErrCode != 0)
                {
                    msg = restul.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }

            // Exactly one box is shown per test after validation: the success text, the service
            // error, or an exception message.
            MessageBox.Show(msg);
        }

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 在Set的时候调用该方法报告属性变化
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region 数据验证

        /// <summary>
        /// 检查url
        /// </summary>
        /// <param name="urlStr"></param>
        /// <returns></returns>
        private static bool CheckUrl(string urlStr)
        {
            // Requires an http or https scheme, then dot-separated host labels of word characters
            // or hyphens, then an optional run of colons and digits for a port, then an optional
            // path drawn from a limited set of characters. For example, a path containing '#'
            // fails, and so does an ftp scheme.
            string regexStr = @"^http(s)?://([\w-]+\.)*[\w-]+[:0-9]*(/[\w- ./?%&=]*)?$";
            var regex = new System.Text.RegularExpressions.Regex(regexStr);
            // Regex.Match throws on null, so callers check for null or empty first.
            var urlMatch = regex.Match(urlStr);
            return urlMatch.Success;
        }

        /// <summary>
        /// 验证手机号码
        /// </summary>
        /// <param name="urlStr"></param>
        /// <returns></returns>
        private static bool CheckMobile(string urlStr)
        {
            // An eleven-digit string such as 13800000000 matches: "138" fits the 1xx group and is
            // followed by eight digits. Strings not starting with 1 fail.
            string regexStr = @"^(((1[0-9]{1}[0-9]{1})|159|153)+\d{8})$";
            var regex = new System.Text.RegularExpressions.Regex(regexStr);
            var urlMatch = regex.Match(urlStr);
            return urlMatch.Success;
        }

        /// <summary>
        /// 验证车安通配置信息
        /// </summary>
        /// <returns></returns>
        private bool CheckCatConfig()
        {
            // The service fields below are checked only when the service is enabled. The
            // keep-alive job settings after this block are checked either way.
            if (CatEnabled)
            {
                if (string.IsNullOrEmpty(CatAreaID))
                {
                    MessageBox.Show("请输入分区ID", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // A character passes only if its text followed by a comma occurs in NUMBERS. With
                // "12a", the "a" fails.
                foreach (var item in CatAreaID)
                {
                    var itemStr = item.ToString();
                    if (NUMBERS.IndexOf(itemStr + ",") < 0)
                    {
                        MessageBox.Show("分区ID存在非数字字符", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }

                if (string.IsNullOrEmpty(CatAppKey))
                {
                    MessageBox.Show("请输入应用标识", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (string.IsNullOrEmpty(CatAppScrect))
                {
                    MessageBox.Show("请输入应用密码", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (string.IsNullOrEmpty(CatWebServiceUrl))
                {
                    MessageBox.Show("请输入Web服务地址", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The empty case was rejected just above, so this only tests the format.
                if (!string.IsNullOrEmpty(CatWebServiceUrl) && !CheckUrl(CatWebServiceUrl))
                {
                    MessageBox.Show("Web服务地址无效", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (string.IsNullOrEmpty(CatPayBackUrl))
                {
                    MessageBox.Show("请输入车安通支付回调地址", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (!string.IsNullOrEmpty(CatPayBackUrl) && !CheckUrl(CatPayBackUrl))
                {
                    MessageBox.Show("车安通支付回调地址无效", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            //系统设置中的计划任务
            if (!string.IsNullOrEmpty(CatKeepLifeInterval))
            {
                // An interval of "75" parses but fails the 0–60 range. An interval of "0" passes,
                // but still requires a valid test URL.
                int interval = 0;
                if (!int.TryParse(CatKeepLifeInterval, out interval))
                {
                    MessageBox.Show("保持车安通活性的时间间隔无效", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (interval < 0 || interval > 60)
                {
                    MessageBox.Show("保持车安通活性的时间间隔只允许输入0-60的整数", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (string.IsNullOrEmpty(CatKeepLifeUrl))
                {
                    MessageBox.Show("请输入保持车安通活性的车安通测试页面", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (!CheckUrl(CatKeepLifeUrl))
                {
                    MessageBox.Show("保持车安通活性的车安通测试页面无效", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            else if (!string.IsNullOrEmpty(CatKeepLifeUrl) && !CheckUrl(CatKeepLifeUrl))
            {
                MessageBox.Show("保持车安通活性的车安通测试页面无效", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }



            return true;
        }

        /// <summary>
        /// 检查[出口待缴费信息有效期]
        /// </summary>
        /// <returns></returns>
        private bool CheckValidTime4WaitChargeInfo()
        {
            // This value is required: empty, non-numeric, zero or negative values are each
            // rejected with a different message.
            if (string.IsNullOrEmpty(ValidTime4WaitChargeInfo))
            {
                MessageBox.Show("请输入【出口待缴费信息有效期】", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            int validTime4WaitChargeInfo = 0;
            if (!int.TryParse(ValidTime4WaitChargeInfo, out validTime4WaitChargeInfo))
            {
                MessageBox.Show("请输入有效的【出口待缴费信息有效期】", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (validTime4WaitChargeInfo <= 0)
            {
                MessageBox.Show("请输入大于0的【出口待缴费信息有效期】", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查[通行记录中，人脸图片保存的截止日期]
        /// </summary>
        /// <returns></returns>
        private bool CheckFacePhotoExpireDaysInVIORecord()
        {
            // Empty text is accepted. Otherwise the value must be an integer of 0 or more, so "0"
            // passes and "-1" fails.
            if (!string.IsNullOrEmpty(FacePhotoExpireDaysInVIORecord))
            {
                int facePhotoExpireDaysInVIORecord = 0;
                if (!int.TryParse(FacePhotoExpireDaysInVIORecord, out facePhotoExpireDaysInVIORecord))
                {
                    MessageBox.Show("请输入有效的【通行记录中人脸图片的保存期限】", "错误",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (facePhotoExpireDaysInVIORecord < 0)
                {
                    MessageBox.Show("请输入大于或等于0的【通行记录中人脸图片的保存期限】", "错误",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 检测重复缴费检测时间配置的合法性
        /// </summary>
        /// <returns></returns>
        private bool ValidateCheckRepeatParkPayTime()
        {
            // When repeat-payment checking is off, the time field is not examined at all.
            if (!CheckRepeatParkPay)
                //不检查重复缴费
                return true;

            if (string.IsNullOrEmpty(CheckRepeatParkPayTime))
            {
                MessageBox.Show("请输入基础数据服务选项【记录检索范围】", "错误",
                         MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            int time = 0;
            // int.TryParse with default styles accepts surrounding whitespace, a sign and leading
            // zeros. A parsed value of 0 or less is rejected.
            if (!int.TryParse(CheckRepeatParkPayTime, out time)
                || time <= 0)
            {
                MessageBox.Show("基础数据服务选项【记录检索范围】必须为正整数", "错误",
                         MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Accepted text is written back in canonical form, so " 007" is stored as "7".
            CheckRepeatParkPayTime = time.ToString();
            return true;
        }

        /// <summary>
        /// 检测推送停车场手动开闸记录配置的合法性
        /// </summary>
        /// <returns></returns>
        private bool CheckReportParkManualOpenGateJob()
        {
            // Both fields are checked only when the job is enabled. Otherwise any text passes.
            if (EnableReportParkManualOpenGateJob)
            {
                if (string.IsNullOrEmpty(ReportParkManualOpenGateInterval))
                {
                    MessageBox.Show("请输入推送停车场手动开闸记录的时间间隔。",
                       "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                int interval = 0;
                if (!int.TryParse(ReportParkManualOpenGateInterval, out interval))
                {
                    MessageBox.Show("请输入推送停车场手动开闸记录的时间间隔,不能大于120",
                       "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The bounds are inclusive: 10 and 120 pass, while 9 and 121 fail.
                if (interval < 10 || interval > 120)
                {
                    MessageBox.Show("推送停车场手动开闸记录的时间间隔，数值应在10至120之间。",
                                       "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (string.IsNullOrEmpty(ReportParkManualOpenGateLastDays))
                {
                    MessageBox.Show("请输入推送停车场手动开闸记录的往前检索天数",
                      "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                int days = 0;
                if (!int.TryParse(ReportParkManualOpenGateLastDays, out days))
                {
                    MessageBox.Show("请输入推送停车场手动开闸记录的往前检索天数.请输入数值",
                      "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Days are inclusive from 0 to 30, so 0 is allowed and 31 fails.
                if (days < 0 || days > 30)
                {
                    MessageBox.Show("请输入推送停车场手动开闸记录的往前检索天数,数值应在0至30之间。",
                                       "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

            }

            return true;
        }

        #endregion
    }
}
