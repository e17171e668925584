/*
 * Issues parking discount coupons for a business and exposes the per-day serial counter that
 * numbering depends on. IssueCoupon validates the business and discount, then under a process-wide
 * lock reads the day's serial and the configured barcode counter. It refuses to proceed while
 * another issue for the same business is recent, and it writes every coupon, balance deduction and
 * counter update inside one database transaction. Each coupon number combines the days since
 * 2010-1-1, the daily serial and two hex check characters. UpdateDiscountBalance deducts a prepaid
 * balance once per coupon, and NextSecureInt supplies the random seeds for the check characters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TordeNia.Common.Data;
using ALROREN.Center.Comm;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.DiscountSet;

namespace ALROREN.Park.Coupon
{
    /// <summary>
    /// 优惠券服务类
    /// </summary>
    public class CouponService : ICouponService
    {
        /// <summary>
        /// 数据库访问对象
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// 发行优惠券时的同步对象
        /// </summary>
        private static readonly object IssueLock = new object();
        /// <summary>
        /// 获取数据库访问对象
        /// </summary>
        protected DbContext Db
        {
            // Every lazily created DAO below is built with this same context, so the DAOs all work
            // against the connection the constructor received.
            get { return _db; }
        }

        /// <summary>
        /// 优惠券数据访问对象
        /// </summary>
        private CouponDao _couponDao = null;
        /// <summary>
        /// 优惠券数据访问对象
        /// </summary>
        private CouponDao CouponDao
        {
            get
            {
                if (_couponDao == null)
                {
                    // Created on first use and cached, so one service instance reuses a single
                    // CouponDao.
                    _couponDao = ParkFactory.GetDao<CouponDao>(Db);
                }
                return _couponDao;
            }
        }

        /// <summary>
        /// 商家数据访问对象
        /// </summary>
        private BusinessSetDao _businessSetDao = null;
        /// <summary>
        /// 商家数据访问对象
        /// </summary>
        private BusinessSetDao BusinessSetDao
        {
            get
            {
                if (_businessSetDao == null)
                {
                    _businessSetDao = ParkFactory.GetDao<BusinessSet.BusinessSetDao>(Db);
                }
                return _businessSetDao;
            }
        }

        /// <summary>
        /// 优惠数据数据访问对象
        /// </summary>
        private DiscountSetDao _discountSetDao = null;
        /// <summary>
        /// 优惠数据数据访问对象
        /// </summary>
        private DiscountSetDao DiscountSetDao
        {
            get
            {
                if (_discountSetDao == null)
                {
                    _discountSetDao = ParkFactory.GetDao<DiscountSet.DiscountSetDao>(Db);
                }
                return _discountSetDao;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="db">数据库访问对象</param>
        public CouponService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 获取某天的打印最大流水
        /// </summary>
        /// <param name="spaceDay">距2010-1-1的天数</param>
        /// <returns>某天的打印最大流水</returns>
        public int GetEveryDayMaxNo(int spaceDay)
        {
            // Delegates to the DAO and converts any failure into CenterException code 600 after
            // logging it; IssueCoupon reads the same counter itself under its lock.
            try
            {
                return CouponDao.GetEveryDayMaxNo(spaceDay);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取某天的打印最大流水时出现错误。"), ex);
                throw new CenterException(600, string.Format("获取某天的打印最大流水时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 更新某天的打印最大流水
        /// </summary>
        /// <param name="spaceDay">距2010-1-1的天数</param>
        /// <param name="printDate">要更新的某天</param>
        /// <param name="everyDayMaxNo">某天的打印最大流水</param>
        /// <returns>受影响的记录数</returns>
        public int UpdateEveryDayMaxNo(int spaceDay, string printDate, int everyDayMaxNo)
        {
            // Same wrapping pattern as GetEveryDayMaxNo, reporting code 601; returns the DAO's
            // affected-row count unchanged.
            try
            {
                return CouponDao.UpdateEveryDayMaxNo(spaceDay, printDate, everyDayMaxNo);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("更新某天的打印最大流水时出现错误。"), ex);
                throw new CenterException(601, string.Format("更新某天的打印最大流水时出现错误。"), ex);
            }
        }
        /// <summary>
        /// 发行优惠券
        /// </summary>
        /// <param name="businessID">商家ID</param>
        /// <param name="discountID">优惠ID</param>
        /// <param name="header">页头</param>
        /// <param name="remark">页尾</param>
        /// <param name="discountName">优惠名称</param>
        /// <param name="expireDate">优惠券有效期</param>
        /// <param name="issueNum">优惠券发行数量</param>
        /// <param name="usageCount">优惠券可使用次数</param>
        /// <returns>优惠券发行结果</returns>
        public CouponIssueResult IssueCoupon(int businessID, int discountID, string header, string remark, string discountName, DateTime expireDate, int issueNum, int usageCount)
        {
            PubFactory pubFactory = new PubFactory(Db);
            ISysInfoSetService sysInfoSetService = pubFactory.GetService<ISysInfoSetService>();

            #region 变量定义

            //当天最大流水
            int everyDayMaxNo = 0;
            //条码最大流水
            int barcodeMaxNo = 0;
            //当前时间
            DateTime dtNow = DateTime.Now;
            //打印时间
            string printTime = ALROREN.Center.Comm.DateUtil.Format(dtNow);
            //系统配置中保存的优惠券打印时间
            string printTimeForPrint = null;
            //优惠券编码
            string couponNumber = null;
            //商家ID
            string businessIdStr = businessID.ToString();
            //校验位
            string calcChk1 = null;
            //券号前4位
            byte[] bcAry = new byte[5];
            //返回结果
            CouponIssueResult couponIssueResult = null;
            //随机数
            int r1 = NextSecureInt(100, 999);
            // Both seeds are drawn once per call, so every coupon in one issue shares them and
            // their check characters differ only through the serial bytes. r1 lies in 100..998 and
            // r2 in 1000..9998 because the upper bound is exclusive.
            int r2 = NextSecureInt(1000, 9999);
            //打印日期截止到当天（距2010-1-1已过的天数）
            int spaceDay = (dtNow - new DateTime(2010, 1, 1)).Days;
            //将打印日期截止到当天（距2010-1-1已过的天数）的天从int转为4位字符串格式
            string spaceDayStr = spaceDay.ToString().PadLeft(4, '0');
            //将打印日期截止到当天（距2010-1-1已过的天数）的天重新设置。（当软件日期大于10000的时候， spaceDay.ToString().PadLeft(4, '0');会发生截取的错误）
            spaceDay = int.Parse(spaceDayStr);
            //取天的值转换成byte格式
            bcAry[0] = byte.Parse(spaceDayStr.Substring(0, 2));
            // bcAry[0..1] hold the day count as two 2-digit numbers; for day 5000 they are 50 and
            // 0.
            bcAry[1] = byte.Parse(spaceDayStr.Substring(2, 2));
            //商家
            BusinessSetModel businessSet = BusinessSetDao.GetBusinessSet(businessID);
            if (businessSet == null) throw new CenterException(602, string.Format("商家不存在【{0}】", businessID));
            DiscountSetModel discountSet = DiscountSetDao.GetDiscountSet(businessID, discountID);
            if (discountSet == null) throw new CenterException(603, string.Format("优惠不存在【{0},{1}】", businessID, discountID));
            // These checks run before the lock and the transaction, so an unknown business (602),
            // an unknown discount (603), or a date outside the discount's window (604/605) fails
            // without touching any counter.
            if (!DateUtil.IsEmpty(discountSet.AlipayStartDate) && DateTime.Now < discountSet.AlipayStartDate)
                throw new CenterException(604, string.Format("优惠时间未到【{0},{1}】", businessID, discountID));
            if (!DateUtil.IsEmpty(discountSet.AlipayEndDate) && DateTime.Now > discountSet.AlipayEndDate)
                throw new CenterException(605, string.Format("优惠已过期【{0},{1}】", businessID, discountID));

            #endregion

            // The lock object is static, so all service instances in this process issue coupons
            // one at a time and do not read the same daily serial or barcode counter concurrently.
            lock (IssueLock)
            {
            #region 获取当天最大流水

            try
            {
                everyDayMaxNo = CouponDao.GetEveryDayMaxNo(spaceDay);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取当天的打印最大流水时出现错误。[{0}]", businessID), ex);
                throw new CenterException(600, string.Format("获取当天的打印最大流水时出现错误。"), ex);
            }

            #endregion

            #region 判断今天的优惠券是否已经打印完毕

            // Serials must fit in five digits; a stored maximum of 99999 or more means no numbers
            // are left today.
            if (everyDayMaxNo >= 100000)
            {
                Logger.GetRoot().Error(string.Format("今天的号源已用完，请明天再打印。[{0}]", businessID));
                throw new CenterException(606, "今天的号源已用完，请明天再打印。");
            }
            // The first coupon takes the stored maximum plus one; the loop keeps incrementing from
            // here.
            everyDayMaxNo++;

            #endregion

            #region 获取车场优惠券的最大序号

            try
            {
                string jsonStr = sysInfoSetService.GetItemValue("Parking", "BarCodeMaxNo");
                // An empty config value leaves the counter at 0, so the first barcode number
                // becomes 1.
                if (!string.IsNullOrEmpty(jsonStr)) barcodeMaxNo = int.Parse(jsonStr);
                barcodeMaxNo++;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取车场优惠券的最大序号时出现错误。[{0}]", businessID), ex);
                throw new CenterException(607, string.Format("获取车场优惠券的最大序号时出现错误。"), ex);
            }

            #endregion

            #region 系统配置中保存优惠券打印的时间

            try
            {
                printTimeForPrint = sysInfoSetService.GetPrintTime4Discount(businessIdStr);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取系统配置中保存的优惠券打印的时间时出现错误。[{0}]", businessID), ex);
                throw new CenterException(608, string.Format("获取系统配置中保存的优惠券打印的时间时出现错误。"), ex);
            }
            // A stored print time for this business that is under 300 minutes old blocks a new
            // issue with code 609; an older marker is ignored, so a marker that was never deleted
            // stops blocking after that window.
            if (!string.IsNullOrEmpty(printTimeForPrint) && (dtNow - DateUtil.FromLong(printTimeForPrint)).TotalMinutes < 300)
            {
                Logger.GetRoot().Error(string.Format("其它用户正在打印，请稍后打印。[{0}]", businessID));
                throw new CenterException(609, "其它用户正在打印，请稍后打印。");
            }

            #endregion

            #region 保存 (保存打印优惠券信息、同时保存生成的优惠券)

            // Everything from the print marker through the per-coupon writes is committed or
            // rolled back together; both catch blocks below roll back.
            Db.BeginTransaction();
            StringBuilder couponNumbers = new StringBuilder();
            try
            {
                #region 在系统配置中保存优惠券打印的时间

                try
                {
                    // This marker is what the 300-minute check reads for the next caller; it is
                    // removed after the loop finishes.
                    sysInfoSetService.SavePrintTime4Discount(businessIdStr, dtNow);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error(string.Format("在系统配置中保存优惠券打印的时间时出现错误。[{0}]", businessID), ex);
                    throw new CenterException(610, string.Format("在系统配置中保存优惠券打印的时间时出现错误。"), ex);
                }

                #endregion

                #region 添加优惠券打印记录

                CouponPrintModel couponPrintModel = new CouponPrintModel();
                couponPrintModel.BusinessID = businessID;
                couponPrintModel.DiscountID = discountID;
                couponPrintModel.SpaceDay = spaceDay;
                couponPrintModel.EveryDayMaxNo = 0;
                couponPrintModel.ExpiryDate = expireDate;
                couponPrintModel.PrintTotalPage = 1;
                couponPrintModel.PrintDate = dtNow;
                couponPrintModel.OperID = 0;

                try
                {
                    // The id returned for the print record is copied into every coupon as MainID,
                    // linking the batch to this record.
                    couponPrintModel.MainID = CouponDao.AddCouponPrint(couponPrintModel);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error(string.Format("添加优惠券打印记录时出现错误。[{0},{1}]", businessID, discountID), ex);
                    throw new CenterException(611, string.Format("添加优惠券打印记录时出现错误。"), ex);
                }

                #endregion

                #region 保存优惠券

                // Each pass creates one coupon and then advances both the daily serial and the
                // barcode counter, so a batch of 3 starting at serial 124 uses 124, 125 and 126.
                for (int i = 0; i < issueNum; i++, everyDayMaxNo++, barcodeMaxNo++)
                {
                    #region 规划4-5,每日最大不能超过10万

                    // Reaching 100000 in the middle of a batch throws 612 and rolls back the whole
                    // transaction, so none of that batch's coupons are kept.
                    if (everyDayMaxNo >= 100000)
                    {
                        Logger.GetRoot().Error(string.Format("今天的号源已用完，请明天再打印。[{0}]", businessID));
                        throw new CenterException(612, "今天的号源已用完，请明天再打印。");
                    }
                    // The padded serial is split 2+2+1 into bytes; serial 123 gives "00123" and
                    // bytes 0, 12, 3.
                    string everyDayMaxNoStr = everyDayMaxNo.ToString().PadLeft(5, '0');
                    bcAry[2] = byte.Parse(everyDayMaxNoStr.Substring(0, 2));   //取券号
                    bcAry[3] = byte.Parse(everyDayMaxNoStr.Substring(2, 2));
                    bcAry[4] = byte.Parse(everyDayMaxNoStr.Substring(4, 1));

                    #endregion

                    #region 生成校验位

                    // Each check value XORs its seed with all five bytes. With r1 = 100 and bytes
                    // 50, 0, 0, 12, 3 the steps give 86, 86, 86, 90, 89, and 89 formats as hex
                    // "59". Substring(0, 2) keeps only the first two hex characters, because
                    // values of 256 or more format to three or four digits.
                    int tmpv = r1;
                    tmpv = tmpv ^ bcAry[0];
                    tmpv = tmpv ^ bcAry[1];
                    tmpv = tmpv ^ bcAry[2];
                    tmpv = tmpv ^ bcAry[3];
                    tmpv = tmpv ^ bcAry[4];
                    int tmpv2 = r2;
                    tmpv2 = tmpv2 ^ bcAry[0];
                    tmpv2 = tmpv2 ^ bcAry[1];
                    tmpv2 = tmpv2 ^ bcAry[2];
                    tmpv2 = tmpv2 ^ bcAry[3];
                    tmpv2 = tmpv2 ^ bcAry[4];

                    #endregion

                    #region 生成优惠券二维码

                    //优惠券编码规则：第1校验位（2位）+ 2010-1-1到打印日的天数（4位）+ 每天的打印序列（5位）+ 第2校验位（2位）
                    couponNumber = tmpv.ToString("X2").Substring(0, 2) + spaceDayStr + everyDayMaxNoStr + tmpv2.ToString("X2").Substring(0, 2);

                    #endregion

                    #region 添加优惠券

                    // A new result object is built per coupon, and the one from the last pass is
                    // what the method finally returns.
                    couponIssueResult = new CouponIssueResult();
                    couponIssueResult.MainID = couponPrintModel.MainID;
                    couponIssueResult.CouponNumber = couponNumber;
                    couponIssueResult.CouponType = discountID;
                    couponIssueResult.Used = false;
                    couponIssueResult.ExpiryDate = expireDate;
                    couponIssueResult.BusinessID = businessID;
                    couponIssueResult.EveryDayMaxNo = everyDayMaxNo;
                    couponIssueResult.MaxNo = barcodeMaxNo;
                    couponIssueResult.PrintTime = dtNow;
                    couponIssueResult.HeadText = header;
                    couponIssueResult.FooterText = remark;
                    couponIssueResult.PrintPCName = businessIdStr;
                    couponIssueResult.OperID = 0;
                    couponIssueResult.UsageCount = usageCount;

                    // After each insert the balance is deducted, and then the barcode counter and
                    // the day's maximum serial are written back. The stored counters therefore
                    // track the last coupon created inside this transaction.
                    CouponDao.AddCoupon(couponIssueResult);

                    #endregion

                    // The deduction happens per coupon, so issuing 5 coupons of a discount worth
                    // 10 removes 50 from the balance. It is skipped when the factory flag defers
                    // deduction.
                    if (!PubFactory.IsDiscountDeductedAfterBound) UpdateDiscountBalance(businessSet, discountSet);

                    //修改配置中保存的最大
                    sysInfoSetService.SaveItemValue("Parking", "BarCodeMaxNo", barcodeMaxNo.ToString());
                    //修改某天的最大流水;
                    CouponDao.UpdateEveryDayMaxNo(spaceDay, printTime, everyDayMaxNo);
                    // The comma goes in only before the second and later numbers, giving a list
                    // such as "59500000123A1,...".
                    if (couponNumbers.Length > 0) couponNumbers.Append(",");
                    couponNumbers.Append(couponNumber);
                }

                #endregion

                // Clearing the marker before commit lets the next issue for this business proceed
                // without waiting out the 300-minute window.
                sysInfoSetService.DeletePrintTime4Discount(businessIdStr);

                // Batch-level fields are set on the last coupon's result. The balances come from
                // the in-memory model that UpdateDiscountBalance reduced on each pass.
                couponIssueResult.IssueNum = issueNum;
                couponIssueResult.DiscountName = discountName;
                couponIssueResult.CouponNumbers = couponNumbers.ToString();
                couponIssueResult.DiscountAmountBalance = businessSet.DiscountAmountBalance;
                couponIssueResult.DiscountTimeBalance = businessSet.DiscountTimeBalance;

                Db.Commit();
            }
            catch (CenterException ex)
            {
                // Business errors keep their own code after the rollback; any other exception is
                // logged and wrapped as code 615.
                Db.Rollback();
                throw ex;
            }
            catch (Exception ex)
            {
                Db.Rollback();
                Logger.GetRoot().Error(string.Format("发行优惠券时出现错误。[{0},{1}]", businessID, discountID), ex);
                throw new CenterException(615, string.Format("发行优惠券时出现错误。"), ex);
            }

            #endregion

            // The return is inside the lock, so the lock is released only after commit or rollback
            // has finished.
            return couponIssueResult;
            }
        }

        /// <summary>
        /// 更新优惠余额
        /// </summary>
        /// <param name="businessSet"></param>
        /// <param name="discountSet"></param>
        public void UpdateDiscountBalance(BusinessSetModel businessSet, DiscountSetModel discountSet)
        {
            #region 更新优惠余额

            // Businesses that do not buy discounts, or a missing business, return with no balance
            // change. A PresentType other than 1 or 2 also changes nothing.
            if (businessSet == null || businessSet.NeedPurchaseDiscount == false) return;
            int effectiveRows;

            //赠送类型:0 免费 1 赠送金额 2 赠送时间；
            //优惠类型 0 赠送 1 消费折扣 2 消费折免
            if(discountSet.PresentType==1)
            {
                // The in-memory balance is reduced first so a shortfall is detected before the
                // database is touched. For a balance of 15 and a rate of 10, two calls leave 5 and
                // then -5, and the second call throws 613.
                businessSet.DiscountAmountBalance -= discountSet.DiscountRate;

                if (businessSet.DiscountAmountBalance < 0) throw new CenterException(613, "赠送金额余额不足");

                // The database update must report at least one affected row; zero rows is treated
                // as an insufficient balance with the same code 613.
                effectiveRows = BusinessSetDao.AddDiscountAmount(businessSet.BusinessID, -discountSet.DiscountRate);
                if (effectiveRows <= 0) throw new CenterException(613, "赠送金额余额不足");
            }
            else if (discountSet.PresentType == 2)
            {
                // Same two-step check as the amount branch, applied to the time balance and
                // reported with code 614.
                businessSet.DiscountTimeBalance -= discountSet.DiscountRate;

                if (businessSet.DiscountTimeBalance < 0) throw new CenterException(614, "赠送时间余额不足");

                effectiveRows = BusinessSetDao.AddDiscountTime(businessSet.BusinessID, -discountSet.DiscountRate);
                if (effectiveRows <= 0) throw new CenterException(614, "赠送时间余额不足");
            }

            #endregion
        }

        /// <summary>
        /// 生成指定范围内的安全随机数
        /// </summary>
        /// <param name="minValue">下限（包含）</param>
        /// <param name="maxValue">上限（不包含）</param>
        /// <returns>随机数</returns>
        private static int NextSecureInt(int minValue, int maxValue)
        {
            // Four random bytes form an unsigned 32-bit value, which is reduced modulo the range
            // width and then offset by minValue. For (100, 999) the width is 899, giving 100..998,
            // so maxValue itself is never returned.
            byte[] buffer = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            uint value = BitConverter.ToUInt32(buffer, 0);
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }
    }
}
