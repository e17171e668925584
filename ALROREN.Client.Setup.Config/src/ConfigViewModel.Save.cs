/*
 * Validates the configuration form and then saves it to the application config and to the sysinfo
 * store. Each field is held as a string on the view model and is checked in a fixed order. At the
 * first failure an error dialog is shown and the method returns, or the else-if chain ends. One
 * sysinfo flag is written early, before most of the checks. Once every enabled check passes, the
 * method runs SaveToConfig, copies connection strings from the builders _sb, _plsSb and _acsSb
 * into _config, saves it, writes sysinfo items through ISysInfoSetService, refreshes the static
 * ReadDbSet values and reports success.
 */
using System;
using TordeNia.Common;
using System.Windows;
using ALROREN.Center.Comm;
using System.ComponentModel;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using TordeNia.Common.Configuration;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 保存配置
        /// </summary>
       public void Save()
        {
            // Platform-related checks run first. When CheckCatConfig reports false, Save stops
            // here, before any field below is validated or anything is written.
            if (!CheckCatConfig())
            {
                return;
            }
          
            // The park number checks apply only while EnableABCharge is set. With it off, NumParkA
            // and NumParkB are not examined, whatever text they hold.
            if (this.EnableABCharge)
            {
                // These are out targets for TryParse. Their values only decide validity and are
                // not stored anywhere.
                int numParkA;
                int numParkB;
                // Null or empty text on either side fails here, before any parsing. The user
                // therefore sees the "cannot be empty" message rather than the "digits only" one.
                if (string.IsNullOrEmpty(this.NumParkA) || string.IsNullOrEmpty(this.NumParkB))
                {
                    MessageBox.Show("A或者B车场场区编号不能为空", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                else if (!int.TryParse(this.NumParkA, out numParkA) || !int.TryParse(this.NumParkB, out numParkB))
                {
                    // Reached when either string is not a valid Int32, such as "12a", "1.5" or a
                    // number above 2147483647. The || short-circuits, so NumParkB is parsed only
                    // when NumParkA parsed.
                    MessageBox.Show("A或者B车场场区编号只能输入数字", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                else if (Convert.ToInt32(this.NumParkA) < 0 || Convert.ToInt32(this.NumParkB) < 0)
                {
                    // Both strings already passed TryParse, so Convert.ToInt32 cannot throw here.
                    // A value such as "-3" lands here, while "0" passes this test.
                    MessageBox.Show("A或者B车场场区编号必须为正整数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            // int.Parse on SystemType sits outside the try further down, so a non-numeric
            // SystemType throws out of Save instead of showing a dialog. The factory is disposed
            // as soon as the single write inside finishes.
            using (PubFactory pf = new PubFactory(_sb.ConnectionString, int.Parse(this.SystemType)))
            {
                //save info to sysinfo
                ISysInfoSetService svc = pf.GetService<ISysInfoSetService>();
                // This flag goes to sysinfo under the Parking section as "1" or "0". It is written
                // ahead of every check that follows, so it stays saved even when a later check
                // returns early.
                if (this.EnableCardSignNoJudgCarIn)
                    svc.SaveItemValue(
                   "Parking", "EnableCardSignNoJudgCarIn", "1");
                else
                    svc.SaveItemValue(
                  "Parking", "EnableCardSignNoJudgCarIn", "0");                
            }

            //校验人脸比对变量是否为数字,且存在负数情况
            if (this.EnablePushFaceComparison)
            {
                // A blank RetrievalInterval skips its check entirely. Blank is therefore accepted
                // even while the face comparison push is enabled.
                if (!string.IsNullOrEmpty(this.RetrievalInterval))
                {
                    // This variable is local to the block. The day check below declares its own,
                    // and the later blocks use the shared interval and tempInt.
                    int i;
                    if (!int.TryParse(this.RetrievalInterval, out i))
                    {
                        // Non-digit text and values beyond the Int32 range both end here.
                        MessageBox.Show("检索时间间隔只能输入数字", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (i < 10 || i > 120)
                    {
                        // Both bounds are inclusive: 10 and 120 pass, while 9 and 121 are
                        // rejected.
                        MessageBox.Show("检索时间间隔只能支持输入10-120之间的正整数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // As with the interval above, a blank ForwardSearchDays is allowed. Only non-empty
                // text is parsed and range-checked.
                if (!string.IsNullOrEmpty(this.ForwardSearchDays))
                {
                    int i;
                    if (!int.TryParse(this.ForwardSearchDays, out i))
                    {
                        MessageBox.Show("往前检索天数只能输入数字", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (i < 0 || i > 30)
                    {
                        // Zero is accepted, so 0 through 30 pass, while -1 or 31 are rejected.
                        MessageBox.Show("往前检索天数只能支持输入0-30之间的整数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
            }

            // This address is optional: only non-empty text is handed to CheckUrl.
            if (!string.IsNullOrEmpty(this.MidevelReginAddress))
            {
                if (!CheckUrl(this.MidevelReginAddress))
                {
                    // An invalid optional address stops Save before the mandatory addresses below
                    // are looked at.
                    MessageBox.Show("非预约车辆请求入场接口的请求地址无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }


            // SystemBaseAddress and FileServerAddress go to CheckUrl whether or not they are
            // empty. These branches form one if/else-if chain. A failed URL shows its message, and
            // the method then ends with no explicit return, skipping every remaining check and the
            // whole save.
            if (!CheckUrl(SystemBaseAddress))
            {
                // Because of the chain, FileServerAddress is not checked when this message
                // appears. Only one address error is reported per call.
                MessageBox.Show("一卡通系统基地址无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (!CheckUrl(FileServerAddress))
            {
                // Reached only when the base address passed. From here on, everything else runs
                // only if ValidateCheckRepeatParkPayTime returns true.
                MessageBox.Show("文件服务器地址无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (ValidateCheckRepeatParkPayTime())
            {
                //验证自动重启时间点
                DateTime d;
                // Filled by TryParse below. Only its range matters; the value is not kept.
                int autoRebootDateInterval;
                // The whole auto-reboot group runs only when a reboot time is entered: the time
                // format, the day interval and the notice mobile. Leaving the time blank skips all
                // three checks.
                if (!string.IsNullOrEmpty(this.AutoRebootTime))
                {
                    // The length test requires exactly six characters before parsing. A fixed date
                    // prefix is prepended so the HHmmss text can be parsed with the full
                    // yyyyMMddHHmmss pattern under the invariant culture. For example, "030000"
                    // parses, "250000" fails on the hour and "0300" fails on length.
                    if (this.AutoRebootTime.Length != 6 || !DateTime.TryParseExact("20190427" + this.AutoRebootTime, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
                    {
                        // Both a wrong length and an unparsable time end here with the same format
                        // hint.
                        MessageBox.Show("请输入有效的自动重启的时间点，格式为HHMMSS，如030000", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // Once a reboot time is given, the day interval becomes mandatory.
                    if (string.IsNullOrEmpty(this.AutoRebootDateInterval))
                    {
                        MessageBox.Show("请输入自动重启间隔天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.AutoRebootDateInterval, out autoRebootDateInterval)
                        || autoRebootDateInterval <= 0)
                    {
                        // Zero and negative counts fail the <= 0 test, so the smallest accepted
                        // interval is 1. Text that is not an Int32 also ends here.
                        MessageBox.Show("自动重启间隔天数为大于0的整数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // The notice mobile is optional. Only non-empty text is handed to CheckMobile.
                    if (string.IsNullOrEmpty(this.AutoRebootNoticeMobile) == false)
                    {
                        if (!CheckMobile(this.AutoRebootNoticeMobile))
                        {
                            MessageBox.Show("请输入有效的通知手机号", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                }

								//验证是否进入入口出口统计数据停车场总缴费记录
								int interval;
								// From here on, the out variable interval is shared by many
								// blocks. Each block overwrites it and uses it only for its own
								// range test, so no value carries from one block to the next.
								if (this.EnableUpdateParkChargeTotalJob)
								{
									// Each statistics job needs its interval only while the job is
									// enabled. A disabled job skips the check, so its text may be
									// blank or invalid.
									if (string.IsNullOrEmpty(this.UpdateParkChargeTotalInterval))
									{
										MessageBox.Show("请输入统计缴费记录的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
										return;
									}
									else if (!int.TryParse(this.UpdateParkChargeTotalInterval, out interval))
									{
										// TryParse fails both for non-numeric text and for values
										// above int.MaxValue, which the message interpolates to
										// show the ceiling.
										MessageBox.Show($"请输入有效的统计缴费记录的时间间隔,不能大于{int.MaxValue}", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
										return;
									}
									else if (interval <10 )
									{
										// This check has only a lower bound: 10 passes, 9 fails,
										// and any larger Int32 is accepted.
										MessageBox.Show("统计缴费记录的时间间隔不能小于10。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
										return;
									}
								}

								//验证是否进入车场进出明细统计
								if (this.EnableUpdateParkInOutDataJob)
								{
										// This check follows the same three steps as the charge
										// total check: empty, then not an Int32, then below 10.
										if (string.IsNullOrEmpty(this.UpdateParkInOutDataInterval))
										{
												MessageBox.Show("请输入统计进出场明细的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
										else if (!int.TryParse(this.UpdateParkInOutDataInterval, out interval))
										{
												MessageBox.Show($"请输入有效的统计进出场明细的时间间隔,不能大于{int.MaxValue}", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
										else if (interval < 10)
										{
												// Minimum 10 with no upper limit, like the other
												// statistics jobs.
												MessageBox.Show("统计进出场明细的时间间隔不能小于10。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
								}

								//验证是否进入工作站异常操作统计
								if (this.EnableUpdateParkAbnormalDataJob)
								{
										// The abnormal operation statistics interval follows the
										// same rules: required when enabled, an Int32, at least
										// 10.
										if (string.IsNullOrEmpty(this.UpdateParkAbnormalDataInterval))
										{
												MessageBox.Show("请输入统计工作站异常操作的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
										else if (!int.TryParse(this.UpdateParkAbnormalDataInterval, out interval))
										{
												MessageBox.Show($"请输入有效的统计工作站异常操作的时间间隔,不能大于{int.MaxValue}", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
										else if (interval < 10)
										{
												// 10 passes, and any larger Int32 is accepted.
												MessageBox.Show("统计工作站异常操作的时间间隔不能小于10。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
								}

								//验证是否统计异常进出场
								if (this.EnableUpdateParkInOutExceptionJob)
								{
										// The in/out exception statistics interval uses the same
										// pattern and minimum as the three jobs above.
										if (string.IsNullOrEmpty(this.UpdateParkInOutExceptionInterval))
										{
												MessageBox.Show("请输入统计异常进出场的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
										else if (!int.TryParse(this.UpdateParkInOutExceptionInterval, out interval))
										{
												MessageBox.Show($"请输入有效的统计异常进出场的时间间隔,不能大于{int.MaxValue}", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
										else if (interval < 10)
										{
												// The last of the four statistics jobs with the
												// minimum of 10.
												MessageBox.Show("统计异常进出场的时间间隔不能小于10。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
												return;
										}
								}

								//验证是否上传月卡缴费记录的总时间间隔参数 
								if (this.EnableCatMCardChargeUploadJob)
                {
                    // The card charge upload and the stranger face sync use the same pattern, but
                    // with a minimum of 50 instead of 10.
                    if (string.IsNullOrEmpty(this.CatMCardChargeUploadInterval))
                    {
                        MessageBox.Show("请输入上传月卡缴费记录的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.CatMCardChargeUploadInterval, out interval))
                    {
                        // Concatenating int.MaxValue here yields the same text as the
                        // interpolation used in the blocks above.
                        MessageBox.Show("请输入有效的上传月卡缴费记录的时间间隔,不能大于" + int.MaxValue, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 50)
                    {
                        // 50 passes and 49 fails. There is no upper bound.
                        MessageBox.Show("上传月卡缴费记录的时间间隔不能小于50。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否进入陌生人人脸数据同步任务的总时间间隔参数 
                if (this.EnableStrangerFaceSyncJob)
                {
                    // Required only while the stranger face sync job is enabled.
                    if (string.IsNullOrEmpty(this.StrangerFaceSyncJobInterval))
                    {
                        MessageBox.Show("请输入陌生人人脸数据同步的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.StrangerFaceSyncJobInterval, out interval))
                    {
                        MessageBox.Show("请输入有效的陌生人人脸数据同步的时间间隔,不能大于" + int.MaxValue, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 50)
                    {
                        // Same minimum of 50 as the card charge upload.
                        MessageBox.Show("陌生人人脸数据同步的时间间隔不能小于50。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否进入第三方人员人脸数据同步任务的总时间间隔参数 
                if (this.EnableOtherUserFaceSyncJob)
                {
                    // Required only while the third-party face sync job is enabled.
                    if (string.IsNullOrEmpty(this.OtherUserFaceSyncJobInterval))
                    {
                        MessageBox.Show("请输入第三方人员人脸数据同步的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // A plain if here behaves the same as else-if, because the empty case above
                    // has already returned.
                    if (!int.TryParse(this.OtherUserFaceSyncJobInterval, out interval))
                    {
                        MessageBox.Show("请输入有效的第三方人员人脸数据同步的时间间隔,不能大于" + int.MaxValue, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 30)
                    {
                        // The third-party sync minimum is 30, lower than the 50 of the two jobs
                        // before it. 30 passes and 29 fails.
                        MessageBox.Show("第三方人员人脸数据同步的时间间隔不能小于30。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // The value is parsed only to prove the text is a time and is then discarded.
                DateTime resetMerchantCouponTime;
                //验证是否启动重置商家折扣值任务以及启动重置重置商家折扣值的时间.
                if (this.EnableResetMerchantCouponJob)
                {
                    // Required only while the merchant coupon reset job is enabled.
                    if (string.IsNullOrEmpty(this.ResetMerchantCouponTime))
                    {
                        MessageBox.Show("请输入启动重置商家折扣值的时间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // DateTime.TryParse uses the current culture and accepts any date or time that
                    // culture can read, not only the HH:mm shown in the message. "25:00" fails.
                    if (!DateTime.TryParse(this.ResetMerchantCouponTime, out resetMerchantCouponTime))
                    {
                        MessageBox.Show("请输入有效的启动重置商家折扣值的时间。格式为:HH:mm", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // Same discard pattern as resetMerchantCouponTime. The check below reads the
                // property ResettStoredAmountTime.
                DateTime resetStoredAmountTime;
                //验证是否启动储值卡金额重置的开始时间格式.
                if (this.EnableResetStoredAmountJob)
                {
                    // Required only while the stored-amount reset job is enabled.
                    if (string.IsNullOrEmpty(this.ResettStoredAmountTime))
                    {
                        MessageBox.Show("请输入启动重置储值卡余额的时间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Same culture-dependent parsing as the merchant coupon time above.
                    if (!DateTime.TryParse(this.ResettStoredAmountTime, out resetStoredAmountTime))
                    {
                        MessageBox.Show("请输入有效的启动重置储值卡余额的时间。格式为:HH:mm", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动推送异常设备邮件提醒任务的总时间间隔参数
                if (this.EnableSendAbnormalDeviceEmailJob)
                {
                    // The message text gives this interval in seconds. It has a minimum of 60 and
                    // no maximum.
                    if (string.IsNullOrEmpty(this.SendAbnormalDeviceEmailInterval))
                    {
                        MessageBox.Show("请输入推送异常设备邮件通知时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.SendAbnormalDeviceEmailInterval, out interval))
                    {
                        MessageBox.Show("请输入推送异常设备邮件通知时间间隔（秒）,且值不能大于" + int.MaxValue, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 60)
                    {
                        // 60 passes and 59 fails.
                        MessageBox.Show("请输入推送异常设备邮件通知时间间隔（秒）,且值不能小于60", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证调用方验证请求地址是否有效
                if (this.ThirdValidateRequest)
                {
                    // With ThirdValidateRequest on, the URL becomes mandatory and must also pass
                    // CheckUrl. With it off, the URL is not looked at.
                    if (string.IsNullOrEmpty(this.ThirdValidateRequestUrl))
                    {
                        MessageBox.Show("请输入调用方验证请求地址", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!CheckUrl(this.ThirdValidateRequestUrl))
                    {
                        MessageBox.Show("调用方验证请求地址无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动推送心跳信息任务的总时间间隔参数
                if (this.EnableReportParkHeartbeatJob)
                {
                    // The heartbeat interval must be present, an Int32, and between 10 and 120.
                    if (string.IsNullOrEmpty(this.ReportParkHeartbeatInterval))
                    {
                        MessageBox.Show("请输入推送心跳信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkHeartbeatInterval, out interval))
                    {
                        // Any text that fails TryParse, including letters, shows this message.
                        MessageBox.Show("推送心跳信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        // Both bounds are inclusive: 10 and 120 are accepted, 9 and 121 are not.
                        MessageBox.Show("请输入推送心跳信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //门禁对接检查项目
                int amStartHourint, amStartMinint, amEndHourint, amEndMinint, pmStartHourint, pmStartMinint, pmEndHourint, pmEndMinint;
                // For access reporting, four database fields must be non-empty. Eight hour or
                // minute fields are then each checked for presence, Int32 form and range, in a
                // fixed order that stops at the first failure. The eight out variables declared
                // above are assigned only inside this block.
                if (this.EnableAcessReportJob)
                {
                    // The database fields are checked only for emptiness, not for content or
                    // reachability.
                    if (string.IsNullOrEmpty(this.AcsDataSource))
                    {
                        MessageBox.Show("数据库地址不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    if (string.IsNullOrEmpty(this.AcsCatalog))
                    {
                        MessageBox.Show("数据库名不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    if (string.IsNullOrEmpty(this.AcsUserID))
                    {
                        MessageBox.Show("用户名不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // The password is required but is only tested for emptiness here.
                    if (string.IsNullOrEmpty(this.AcsPassword))
                    {
                        MessageBox.Show("密码不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //上午打卡时段开始时间（时）
                    if (string.IsNullOrEmpty(this.AmCheckStartHourinterval))
                    {
                        MessageBox.Show("上午打卡时段开始时间（时）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Hours accept 0 through 23 and minutes 0 through 59. For example, "24" fails
                    // the range test below, while "7" passes.
                    if (!int.TryParse(this.AmCheckStartHourinterval, out amStartHourint))
                    {
                        MessageBox.Show("上午打卡时段开始时间（时）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (amStartHourint < 0 || amStartHourint > 23)
                    {
                        // 0 and 23 are both valid hours.
                        MessageBox.Show("上午打卡时段开始时间（时）只能输入0~23", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //上午打卡时段开始时间（分）
                    if (string.IsNullOrEmpty(this.AmCheckStartMininterval))
                    {
                        MessageBox.Show("上午打卡时段开始时间（分）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.AmCheckStartMininterval, out amStartMinint))
                    {
                        MessageBox.Show("上午打卡时段开始时间（分）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (amStartMinint < 0 || amStartMinint > 59)
                    {
                        // 0 and 59 are both valid minutes.
                        MessageBox.Show("上午打卡时段开始时间（分）只能输入0~59", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //上午打卡时段结束时间（时）
                    if (string.IsNullOrEmpty(this.AmCheckEndHourinterval))
                    {
                        MessageBox.Show("上午打卡时段结束时间（时）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.AmCheckEndHourinterval, out amEndHourint))
                    {
                        MessageBox.Show("上午打卡时段结束时间（时）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Start and end are validated separately. Nothing here requires the end to
                    // come after the start, so a morning window from 11:00 to 08:00 passes.
                    if (amEndHourint < 0 || amEndHourint > 23)
                    {
                        MessageBox.Show("上午打卡时段结束时间（时）只能输入0~23", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //上午打卡时段结束时间（分）
                    if (string.IsNullOrEmpty(this.AmCheckEndMininterval))
                    {
                        MessageBox.Show("上午打卡时段结束时间（分）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.AmCheckEndMininterval, out amEndMinint))
                    {
                        MessageBox.Show("上午打卡时段结束时间（分）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (amEndMinint < 0 || amEndMinint > 59)
                    {
                        MessageBox.Show("上午打卡时段结束时间（分）只能输入0~59", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //下午打卡时段开始时间（时）
                    if (string.IsNullOrEmpty(this.PmCheckStartHourinterval))
                    {
                        MessageBox.Show("下午打卡时段开始时间（时）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // The afternoon fields follow the same rules as the morning ones. No ordering
                    // between the morning and afternoon times is checked.
                    if (!int.TryParse(this.PmCheckStartHourinterval, out pmStartHourint))
                    {
                        MessageBox.Show("下午打卡时段开始时间（时）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (pmStartHourint < 0 || pmStartHourint > 23)
                    {
                        MessageBox.Show("下午打卡时段开始时间（时）只能输入0~23", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //下午打卡时段开始时间（分）
                    if (string.IsNullOrEmpty(this.PmCheckStartMininterval))
                    {
                        MessageBox.Show("下午打卡时段开始时间（分）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.PmCheckStartMininterval, out pmStartMinint))
                    {
                        MessageBox.Show("下午打卡时段开始时间（分）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (pmStartMinint < 0 || pmStartMinint > 59)
                    {
                        MessageBox.Show("下午打卡时段开始时间（分）只能输入0~59", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //下午打卡时段结束时间（时）
                    if (string.IsNullOrEmpty(this.PmCheckEndHourinterval))
                    {
                        MessageBox.Show("下午打卡时段结束时间（时）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.PmCheckEndHourinterval, out pmEndHourint))
                    {
                        MessageBox.Show("下午打卡时段结束时间（时）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (pmEndHourint < 0 || pmEndHourint > 23)
                    {
                        MessageBox.Show("下午打卡时段结束时间（时）只能输入0~23", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    //下午打卡时段结束时间（分）
                    if (string.IsNullOrEmpty(this.PmCheckEndMininterval))
                    {
                        MessageBox.Show("下午打卡时段结束时间（分）不能为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.PmCheckEndMininterval, out pmEndMinint))
                    {
                        MessageBox.Show("下午打卡时段结束时间（分）输入无效", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // This is the last of the eight time fields; once it passes, the access block
                    // is complete.
                    if (pmEndMinint < 0 || pmEndMinint > 59)
                    {
                        MessageBox.Show("下午打卡时段结束时间（分）只能输入0~59", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                //验证是否启动推送车场闸机异常开闸信息任务
                int tempInt;
                // tempInt holds the look-back day counts for the report jobs below, while interval
                // holds their polling intervals.
                if (this.EnableReportParkAbnormalOpenGateJob)
                {
                    // Each enabled report job below checks two values in order: an interval, then
                    // a look-back day count. For this job those are 10 to 120 and 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportParkAbnormalOpenGateInterval))
                    {
                        MessageBox.Show("请输入推送车场闸机异常开闸信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkAbnormalOpenGateInterval, out interval))
                    {
                        MessageBox.Show("请输入推送车场闸机异常开闸信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送车场闸机异常开闸信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // The day count is examined only after the interval has passed all its checks.
                    if (string.IsNullOrEmpty(this.ReportParkAbnormalOpenGateLastDays))
                    {
                        MessageBox.Show("请输入推送车场闸机异常开闸信息的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkAbnormalOpenGateLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送车场闸机异常开闸信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        // 0 and 30 pass, while 31 fails.
                        MessageBox.Show("请输入推送车场闸机异常开闸信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

								//验证是否启动推送车场人工开闸信息
								if (!this.CheckReportParkManualOpenGateJob())
								{
										return;
								}

								//验证是否启动推送车辆进场信息任务
								if (this.EnableReportParkInDataJob)
                {
                    // The park-in report uses the same limits as the abnormal open-gate job:
                    // interval 10 to 120, days 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportParkInDataInterval))
                    {
                        MessageBox.Show("请输入推送车辆进场信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkInDataInterval, out interval))
                    {
                        MessageBox.Show("请输入推送车辆进场信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送车辆进场信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Checked only after the interval has passed.
                    if (string.IsNullOrEmpty(this.ReportParkInDataLastDays))
                    {
                        MessageBox.Show("请输入推送车辆进场信息的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkInDataLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送车辆进场信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入推送车辆进场信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }


                //验证是否启动推送车辆进出场图片信息任务
                if (this.EnableReportParkInOutImageJob)
                {
                    // The in/out image report uses the same limits again: interval 10 to 120, days
                    // 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportParkInOutImageInterval))
                    {
                        MessageBox.Show("请输入推送车辆进出场图片信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkInOutImageInterval, out interval))
                    {
                        MessageBox.Show("请输入推送车辆进出场图片信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送车辆进出场图片信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Checked only after the image interval has passed.
                    if (string.IsNullOrEmpty(this.ReportParkInOutImageLastDays))
                    {
                        MessageBox.Show("请输入推送车辆进出场图片信息的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkInOutImageLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送车辆进出场图片信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入推送车辆进出场图片信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动支付记录上传任务
                if (this.EnablePaymentRecordUploadJob)
                {
                    // The payment upload interval has a much wider range, 10 to 99999999, with the
                    // usual 0 to 30 day look-back.
                    if (string.IsNullOrEmpty(this.PaymentRecordUploadInterval))
                    {
                        MessageBox.Show("请输入上传支付记录的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.PaymentRecordUploadInterval, out interval))
                    {
                        MessageBox.Show("请输入正确的上传支付记录的时间间隔,必须为数字！", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 99999999)
                    {
                        // 99999999 passes, while 100000000 fails even though it is a valid Int32.
                        MessageBox.Show("上传支付记录的时间间隔，数值应在10至99999999之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (string.IsNullOrEmpty(this.PaymentRecordUploadLastDays))
                    {
                        MessageBox.Show("请输入上传支付记录的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.PaymentRecordUploadLastDays, out tempInt))
                    {
                        MessageBox.Show("上传支付记录的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入上传支付记录的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动逃费明细记录上传任务
                if (this.EnableDodgingRecordUploadJob)
                {
                    // The dodging record upload uses the wide interval range but allows up to 120
                    // look-back days.
                    if (string.IsNullOrEmpty(this.DodgingRecordUploadInterval))
                    {
                        MessageBox.Show("请输入上传逃费明细记录的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.DodgingRecordUploadInterval, out interval))
                    {
                        MessageBox.Show("请输入正确的上传逃费明细记录的时间间隔,必须为数字！", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 99999999)
                    {
                        MessageBox.Show("上传逃费明细记录的时间间隔，数值应在10至99999999之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (string.IsNullOrEmpty(this.DodgingRecordUploadLastDays))
                    {
                        MessageBox.Show("请输入上传逃费明细记录的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.DodgingRecordUploadLastDays, out tempInt))
                    {
                        MessageBox.Show("上传逃费明细记录的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 120)
                    {
                        // 0 through 120 inclusive, so 121 ends here.
                        MessageBox.Show("请输入上传逃费明细记录的往前检索天数,数值应在0至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动上传储值卡缴费记录到平台任务
                if (this.EnableDodgingPayRecordUploadJob)
                {
                    // Same limits as the dodging record upload: interval 10 to 99999999, days 0 to
                    // 120.
                    if (string.IsNullOrEmpty(this.DodgingPayRecordUploadInterval))
                    {
                        MessageBox.Show("请输入上传储值卡缴费记录到示例平台的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.DodgingPayRecordUploadInterval, out interval))
                    {
                        MessageBox.Show("请输入正确的上传储值卡缴费记录到示例平台的时间间隔,必须为数字！", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 99999999)
                    {
                        MessageBox.Show("上传储值卡缴费记录到示例平台的时间间隔，数值应在10至99999999之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (string.IsNullOrEmpty(this.DodgingPayRecordUploadLastDays))
                    {
                        MessageBox.Show("请输入上传储值卡缴费记录到示例平台的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.DodgingPayRecordUploadLastDays, out tempInt))
                    {
                        MessageBox.Show("上传储值卡缴费记录到示例平台的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 120)
                    {
                        MessageBox.Show("请输入上传储值卡缴费记录到示例平台的往前检索天数,数值应在0至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动推送人脸比对记录信息任务
                if (this.EnableReportFaceComparisonRecordMessageJob)
                {
                    // The face comparison record report goes back to the narrow limits: interval
                    // 10 to 120, days 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportFaceComparisonRecordInterval))
                    {
                        MessageBox.Show("请输入推送人脸比对记录信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportFaceComparisonRecordInterval, out interval))
                    {
                        MessageBox.Show("请输入推送人脸比对记录信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送人脸比对记录信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (string.IsNullOrEmpty(this.ReportFaceComparisonRecordLastDays))
                    {
                        MessageBox.Show("请输入推送人脸比对记录信息的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportFaceComparisonRecordLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送人脸比对记录信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入推送人脸比对记录信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动上传月租卡缴费记录信息任务
                if (this.EnableReportParkMonthlyCarChargeJob)
                {
                    // The monthly car charge report uses interval 10 to 120 and days 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportParkMonthlyCarChargeInterval))
                    {
                        MessageBox.Show("请输入推送月租车续费信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkMonthlyCarChargeInterval, out interval))
                    {
                        MessageBox.Show("请输入推送月租车续费信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送月租车续费信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (string.IsNullOrEmpty(this.ReportParkMonthlyCarChargeLastDays))
                    {
                        MessageBox.Show("请输入推送月租车续费信息的往前检索天数", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkMonthlyCarChargeLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送月租车续费信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入推送月租车续费信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动上传车辆出场信息任务
                if (this.EnableReportParkOutDataJob)
                {
                    // The park-out report uses interval 10 to 120 and days 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportParkOutDataInterval))
                    {
                        MessageBox.Show("请输入推送车辆出场信息的时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkOutDataInterval, out interval))
                    {
                        MessageBox.Show("请输入推送车辆出场信息的时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送车辆出场信息的时间间隔，数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (string.IsNullOrEmpty(this.ReportParkOutDataLastDays))
                    {
                        MessageBox.Show("请输入推送车辆出场信息的往前检索天数。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkOutDataLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送车辆出场信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入推送车辆出场信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动上传临停车辆收费信息任务
                if (this.EnableReportParkTempCarChargeJob)
                {
                    // The temporary car charge report uses interval 10 to 120 and days 0 to 30.
                    if (string.IsNullOrEmpty(this.ReportParkTempCarChargeInterval))
                    {
                        MessageBox.Show("请输入推送临停车辆收费信息信息的检索时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkTempCarChargeInterval, out interval))
                    {
                        MessageBox.Show("请输入推送临停车辆收费信息信息的检索时间间隔,不能大于120", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (interval < 10 || interval > 120)
                    {
                        MessageBox.Show("推送临停车辆收费信息信息的检索时间间隔,数值应在10至120之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // The day count is required once the interval has passed.
                    if (string.IsNullOrEmpty(this.ReportParkTempCarChargeLastDays))
                    {
                        MessageBox.Show("请输入推送临停车辆收费信息的往前检索天数。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (!int.TryParse(this.ReportParkTempCarChargeLastDays, out tempInt))
                    {
                        MessageBox.Show("请输入推送临停车辆收费信息的往前检索天数.请输入数值", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    else if (tempInt < 0 || tempInt > 30)
                    {
                        MessageBox.Show("请输入推送临停车辆收费信息的往前检索天数,数值应在0至30之间。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //验证是否启动上传临停车辆收费标准任务
                if (this.EnableReportParkTempCarChargeRuleJob)
                {
                    // The charge rule report differs from the other report jobs. It has no
                    // look-back days, and its interval range is 30 to 1200.
                    if (string.IsNullOrEmpty(this.ReportParkTempCarChargeRuleInterval))
                    {
                        MessageBox.Show("请输入推送临停车辆收费标准信息的检索时间间隔。", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (!int.TryParse(this.ReportParkTempCarChargeRuleInterval, out interval))
                    {
                        // The upper bound 1200 is concatenated into the message text.
                        MessageBox.Show("请输入推送临停车辆收费标准信息的检索时间间隔,请输入整数,不能大于" + 1200, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // 30 and 1200 pass, while 29 and 1201 fail.
                    if (interval < 30
                        || interval > 1200)
                    {
                        MessageBox.Show("推送临停车辆收费标准信息的检索时间间隔,数值应在30至1200之间。",
                            "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                //检查等待入场信息的有效时间参数
                if (!this.CheckValidTime4WaitChargeInfo())
                {
                    // Stops when CheckValidTime4WaitChargeInfo reports false. Like the other
                    // helper checks, it shows nothing from this method.
                    return;
                }
								//检查最后两次人脸识别记录检索图片的上限天数。
								if (!this.CheckFacePhotoExpireDaysInVIORecord())
								{
										// This is the last validation step; past it, every enabled
										// check has passed and the write phase begins.
										return;
								}

								// Everything inside writes state. An exception shows its message,
								// and the catch does not undo writes that already completed.
								try
                {

                    // Runs before the connection strings are copied and before the config object
                    // is saved.
                    SaveToConfig();

                    // The three connection strings come from the builders _sb, _plsSb and _acsSb.
                    // They must be assigned before the Save call below so that the saved config
                    // carries the current values.
                    _config.DBConnection = _sb.ConnectionString;
                    _config.DB1 = _plsSb.ConnectionString;
                    // The access database string is saved whether or not EnableAcessReportJob is
                    // on.
                    _config.TgDB = _acsSb.ConnectionString;

                    (_config as AppConfigDynamic).Save();

                    // SystemType already parsed once at the top of Save, so parsing the same text
                    // here succeeds again. This factory is disposed after the whole group of
                    // writes.
                    using (PubFactory pf = new PubFactory(_sb.ConnectionString, int.Parse(this.SystemType)))
                    {
                        // Every sysinfo write below goes through this one service instance.
                        ISysInfoSetService svc = pf.GetService<ISysInfoSetService>();

                        //save info to sysinfo
                        string ipPort = HttpHelper.GetLocalHostAddress() + ":" + this.Port;
                        // BaseServerIpPort joins the local host address from HttpHelper with the
                        // configured Port. For example, Port "8080" gives "<local address>:8080".
                        svc.SaveItemValue("System", "BaseServerIpPort", ipPort);
                        svc.SaveItemValue("System", "PrivateKey", this.PrivateKey);
                        // Booleans in this block are stored as the strings "1" or "0".
                        svc.SaveItemValue("System", "UseCATong", this.CatEnabled ? "1" : "0");
                        // These three platform settings are written only when CatEnabled is true.
                        // When it is false, whatever sysinfo already holds for them stays in
                        // place; only UseCATong changes.
                        if (CatEnabled)
                        {
                            svc.SaveItemValue("System", "CATAreaId", this.CatAreaID);
                            svc.SaveItemValue("System", "ScanQrCode", this.ScanQrCode ? "1" : "0");
                            svc.SaveItemValue("System", "CheckLockCar", this.CheckLockCar ? "1" : "0");
                        }                      
                        // ParkLocationType is written under the PLS section, and the rest under
                        // System or Access.
                        svc.SaveItemValue("PLS", "ParkLocationType", this.ParkLocationType);
                        svc.SaveItemValue("System", "PartnerCode", this.PartnerCode);
                        svc.SaveItemValue("System", "PartnerParkCode", this.PartnerParkCode);

                        // The two access commands are written unconditionally, regardless of
                        // EnableAcessReportJob.
                        svc.SaveItemValue("Access", "AcssDoorCtrlCmd", this.AcssDoorCtrlCmd);
                        svc.SaveItemValue("Access", "AcssDoorOpenCmd", this.AcssDoorOpenCmd);
                    }
										
										//同时把sysinfo的值更新到可读的值，方便调用
										ReadDbSet.PartnerCode = this.PartnerCode;
										// ReadDbSet is updated only after the sysinfo writes
										// succeed, so an exception earlier in the try leaves it
										// holding its old values.
										ReadDbSet.PartnerParkCode = this.PartnerParkCode;
										// Reached only when every write above finished without
										// throwing.
										MessageBox.Show("保存成功");
                }
                catch (Exception ex)
                {
                    // Shows only the exception text, with no title or icon, unlike the validation
                    // dialogs.
                    MessageBox.Show(ex.Message);
                }
            }

        }
    }
}
