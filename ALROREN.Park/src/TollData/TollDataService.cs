/*
 * Grants and queries parking discount records for vehicles currently in the lot. DiscountByCardID
 * and DiscountByLicensePlate find the vehicle's current entry record and apply the enter-day
 * setting. They then call the private Discount method. Discount checks the per-visit discount
 * limit, each discount type's existence and validity window, and duplicate use. Inside one
 * transaction on the shared DbContext it optionally clears earlier records, deducts the business's
 * prepaid balance through UpdateDiscountBalance, and inserts one record per discount ID or a
 * single free-time record. The DAOs are created lazily and cached for the life of the service. The
 * other public methods wrap one DAO call each, logging and rethrowing failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeNia.Common.Data;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.Car;
using ALROREN.Park.DiscountSet;
using ALROREN.Pub;
using ALROREN.Pub.Card;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Center.Comm;

namespace ALROREN.Park.TollData
{
    public class TollDataService : ITollDataService
    {
        /// <summary>
        /// Every lazily created DAO below is built on this context, and Discount begins, commits
        /// and rolls back its transaction on it.
        /// </summary>
        private DbContext _db;

        //构造函数
        public TollDataService(DbContext db)
        {
            this._db = db;
	    }

        protected DbContext Db
        {
            get { return _db; }
        }

        private TollDataDao _tollDataDao;
        /// <summary>
        /// Created on first access and then reused for this service instance; the other DAO
        /// properties follow the same pattern.
        /// </summary>
        private TollDataDao TollDataDao
        {
            get
            {
                if (_tollDataDao == null)
                {
                    _tollDataDao = ParkFactory.GetDao<TollDataDao>(Db);
                }
                return _tollDataDao;
            }
        }

        private CardDao _cardDao;
        private CardDao CardDao
        {
            get
            {
                if (_cardDao == null)
                {
                    _cardDao = ParkFactory.GetDao<CardDao>(Db);
                }
                return _cardDao;
            }
        }

        private CarInDao _carInDao;
        private CarInDao CarInDao
        {
            get
            {
                if (_carInDao == null)
                {
                    _carInDao = ParkFactory.GetDao<CarInDao>(Db);
                }
                return _carInDao;
            }
        }

        private BusinessSetDao _businessSetDao;
        private BusinessSetDao BusinessSetDao
        {
            get
            {
                if (_businessSetDao == null)
                {
                    _businessSetDao = ParkFactory.GetDao<BusinessSetDao>(Db);
                }
                return _businessSetDao;
            }
        }

        private DiscountSetDao _discountSetDao = null;
        private DiscountSetDao DiscountSetDao
        {
            get
            {
                if (_discountSetDao == null)
                {
                    _discountSetDao = ParkFactory.GetDao<DiscountSetDao>(Db);
                }
                return _discountSetDao;
            }
        }


        #region ITollDataService成员
        /// <summary>
        /// 根据卡号进行折扣操作
        /// </summary>
        /// <param name="userID">商家编号</param>
        /// <param name="tollDevID">收费设备编号</param>
        /// <param name="cardID">卡编号</param>
        /// <param name="discountID">折扣类型编号，多个折扣用","间隔</param>
        /// <param name="freeTimeStart">免费开始时间</param>
        /// <param name="freeTimeEnd">免费结束时间</param>
        /// <returns>成功：添加的优惠记录数。卡不存在:-998，车辆不在场内:-999</returns>
        public int DiscountByCardID(int userID, int tollDevID, string cardID, string discountID,
            string freeTimeStart, string freeTimeEnd, int operId = 0, int recordType = 0)
        {
            // The incoming cardID is looked up as a short number. The card's full CardNo is then
            // used to find the current entry, and both IDs are passed on to Discount.
            CardModel cardModel = CardDao.GetCardInfoByShortNumNo(cardID);
            // Missing data is reported by return code rather than exception: -998 means no card
            // and -999 means the vehicle has no current entry.
            if (cardModel == null)
                return -998;

            CarInModel cim = CarInDao.GetCurrCarInByCardNo(cardModel.CardNo);
            if (cim == null)
                return -999;

            PubFactory pubFactory = new PubFactory();
            var set = pubFactory.GetService<ISysInfoSetService>();
            // The entry date and the current date are compared by local calendar day. A car that
            // entered at 23:50 is refused at 00:10 the next day. This rule throws instead of
            // returning a code.
            if (set.OnlyDiscountForCarOnEnterDay())
            {
                if (cim.InDate.Date != DateTime.Now.Date)
                    throw new Exception("只允许对当天入场的车辆发放优惠");
            }

            // For a card with CardMaterialID 4, the card number is also passed as the licence
            // plate; otherwise the plate is null. The entry's SeqNo becomes the record's CardInId.
            int k = this.Discount(userID, tollDevID, cardModel.CardID, cardModel.CardNo, discountID,
                freeTimeStart, freeTimeEnd, cardModel.CardMaterialID == 4 ? cardModel.CardNo : null, cim.SeqNo,
                operId: operId, recordType: recordType);

            return k;
        }

        public int DiscountByLicensePlate(int userID, int tollDevID, string licensePlate, string discountID,
            string freeTimeStart, string freeTimeEnd, int operId = 0, int recordType = 0)
        {
            CarInModel cim = CarInDao.GetCurrCarInByLicensePlate(licensePlate);
            // The plate path has no -998 case; the only return code is -999, for no current entry.
            if (cim == null)
                return -999;

            PubFactory pubFactory = new PubFactory();
            var set = pubFactory.GetService<ISysInfoSetService>();
            if (set.OnlyDiscountForCarOnEnterDay())
            {
                if (cim.InDate.Date != DateTime.Now.Date)
                    throw new Exception("只允许对当天入场的车辆发放优惠");
            }

            // A card is optional here. When the entry's CardNo matches no card, the plate itself
            // is used as both CardID and CardNo.
            CardModel cardModel = CardDao.GetCardInfo(cim.CardNo);

            int k = this.Discount(userID, tollDevID, cardModel == null ? licensePlate : cardModel.CardID, 
                cardModel == null ? licensePlate : cardModel.CardNo, discountID,
                freeTimeStart, freeTimeEnd, licensePlate, cim.SeqNo, 
                operId: operId, recordType: recordType);

            return k;
        }

        /// <summary>
        /// Every wrapper below logs the failure and throws a plain Exception with the original as
        /// InnerException. Callers therefore see a generic type and must inspect the inner
        /// exception for the cause.
        /// </summary>
        public int InsertTollData(TollDataModel tollData)
        {
            try
            {
                return TollDataDao.InsertTollData(tollData);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("添加优惠记录时出现错误。"), ex);
                throw new Exception(string.Format("添加优惠记录时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 根据条码删除优惠记录
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public int DeleteTollDataByBarCode(string barcode)
        {
            try
            {
                return TollDataDao.DeleteTollDataByBarCode(barcode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据条码【{0}】删除优惠记录时出现错误。", barcode), ex);
                throw new Exception(string.Format("根据条码【{0}】删除优惠记录时出现错误。", barcode), ex);
            }
        }

        /// <summary>
        /// 根据卡原始编号删除优惠记录
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public int DeleteTollDataByCardId(string cardId)
        {
            try
            {
                return TollDataDao.DeleteTollDataByCardId(cardId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据卡原始编号【{0}】删除优惠记录时出现错误。", cardId), ex);
                throw new Exception(string.Format("根据卡原始编号【{0}】删除优惠记录时出现错误。", cardId), ex);
            }
        }

        /// <summary>
        /// 删除该车辆指定的优惠券
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public int DeleteCoupon4LicensePlate(string licensePlate, string barcode)
        {
            try
            {
                return TollDataDao.DeleteCoupon4LicensePlate(licensePlate, barcode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("为车辆【{0}】删除优惠券记录【{1}】时出现错误。", licensePlate, barcode), ex);
                throw new Exception(string.Format("为车辆【{0}】删除优惠券记录【{1}】时出现错误。", licensePlate, barcode), ex);
            }
        }

        /// <summary>
        /// 获取优惠记录列表
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public List<TollDataModel> GetTollDataList(string userID)
        {
            try
            {
                return TollDataDao.GetTollDataList(userID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取优惠记录列表{0}时出现错误。", userID), ex);
                throw new Exception(string.Format("获取优惠记录列表{0}时出现错误。", userID), ex);
            }
        }

        public List<TollDataModel> GetTollDataListByCardInId(long cardInId)
        {
            try
            {
                return TollDataDao.GetTollDataListByCardInId(cardInId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取优惠记录列表【入场序号={0}】时出现错误。", cardInId), ex);
                throw new Exception(string.Format("获取优惠记录列表【入场序号={0}】时出现错误。", cardInId), ex);
            }
        }

        /// <summary>
        /// 根据卡原始编号获取优惠记录列表
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public List<TollDataModel> GetTollDataListByCardId(string cardId)
        {
            try
            {
                return TollDataDao.GetTollDataListByCardId(cardId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据卡原始编号【{0}】获取优惠记录列表时出现错误。", cardId), ex);
                throw new Exception(string.Format("根据卡原始编号【{0}】获取优惠记录列表时出现错误。", cardId), ex);
            }
        }

        /// <summary>
        /// 根据条码获取优惠记录
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public TollDataModel GetTollDataByBarCode(string barcode)
        {
            try
            {
                return TollDataDao.GetTollDataByBarCode(barcode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据条码【{0}】获取优惠记录时出现错误。", barcode), ex);
                throw new Exception(string.Format("根据条码【{0}】获取优惠记录时出现错误。", barcode), ex);
            }
        }
        #endregion


        #region private function

        /// <summary>
        /// Shared worker for both public discount paths. It returns the summed result of the
        /// toll-record inserts. It throws on any validation or balance failure, and no write is
        /// kept when it does.
        /// </summary>
        private int Discount(int userID, int tollDevID, string cardID, string cardNo, string discountID,
            string freeTimeStart, string freeTimeEnd, string licensePlate = null, long cardInId = 0, int operId = 0,
            int recordType = 0)
        {
            TollDataModel dataModel = new TollDataModel();
            dataModel.CardInId = cardInId;
            //车牌折扣卡号为车牌号
            dataModel.CardID = cardID;
            dataModel.CardNo = cardNo;
            dataModel.BusinessID = userID;
            dataModel.TollDevID = tollDevID;
            dataModel.RecordType = recordType;
            dataModel.OperId = operId;
            dataModel.TollDateTime = DateTime.Now;
            dataModel.LicensePlate = licensePlate;
            string[] discountIdArray = null;//优惠类型数组
            if (!string.IsNullOrEmpty(discountID))
            {
                // Empty pieces are dropped, so "3,,5," becomes ["3","5"]. A non-numeric piece
                // makes int.Parse throw later, during validation or insertion.
                discountIdArray = discountID.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            int successTimes = 0;

            BusinessSetModel businessSet = null;
            // Maps each validated DiscountID (int) to its DiscountSetModel. It lets repeated IDs
            // skip validation and supplies the discount's type and rate to UpdateDiscountBalance.
            Hashtable discountSets = new Hashtable();
            // A BusinessID of 0 or less skips the business lookup. businessSet then stays null, so
            // type validation and balance deduction are both skipped, but records are still
            // inserted.
            if (dataModel.BusinessID > 0)
            {
                businessSet = BusinessSetDao.GetBusinessSet(dataModel.BusinessID);
                if (businessSet == null)
                {
                    throw new Exception(string.Format("商家【{0}】不存在", userID));
                }
            }

            PubFactory pubFactory = new PubFactory(Db);
            ParkFactory parkFactory = new ParkFactory(Db);
            var service = pubFactory.GetService<ISysInfoSetService>();
            var carService = parkFactory.GetService<ICarService>();

            bool bNeedCheckSameDiscountType = service.IsSamDiscountUseOnce();

            //判断打折次数是否已达到上限
            try
            {
                // An empty or "0" value means no limit. With a limit of 3 and 3 discounts already
                // counted since this entry's InDate, the request is refused.
                var times = service.GetItemValue("Parking", "DiscountTimes");
                if (!string.IsNullOrEmpty(times) && times != "0")
                {
                    var max = int.Parse(times);
                    // The lookup uses cardID as the plate. On the plate path without a card this
                    // is the plate; otherwise it is the card ID. If no current entry is found,
                    // CenterException 700 is thrown.
                    var carModel = carService.GetCurrCarInByLicensePlate(cardID);
                    if (carModel == null)
                    {
                        throw new CenterException(700, "车不在场内");
                    }
                    var cur = GetDiscountTimes(cardID, carModel.InDate);
                    if (cur >= max)
                    {
                        throw new Exception("该车已达打折最大次数");
                    }
                }

                //同一类型的优惠券只能用一次
                //校验优惠类型的合法性
                if (businessSet != null && !string.IsNullOrEmpty(discountID) && discountIdArray != null)
                {
                    for (int i = 0; i < discountIdArray.Length; i++)
                    {
                        string tempDiscountId = discountIdArray[i];
                        //重复的优惠类型跳过
                        if (discountSets[int.Parse(tempDiscountId)] != null)
                            continue;

                        if (bNeedCheckSameDiscountType)
                        {
                            // A positive count means this card already holds a record of this
                            // discount type from this business. The inner loop then rejects the
                            // same ID appearing again later in the request, so "3,3" fails at its
                            // first occurrence.
                            if (GetDiscountTypeNumber(cardID, businessSet.BusinessID, int.Parse(tempDiscountId)) > 0)
                            {
                                throw new Exception("同一折扣类型只能用一次");
                            }
                            for (int j = i + 1; j < discountIdArray.Length; j++)
                            {
                                if (discountIdArray[i] == discountIdArray[j])
                                {
                                    throw new Exception("同一折扣类型只能用一次");
                                }
                            }
                        }



                        // The discount must exist for this particular business; otherwise the
                        // whole request fails before any write.
                        DiscountSetModel discountSet = DiscountSetDao.GetDiscountSet(businessSet.BusinessID,
                                                                                     int.Parse(tempDiscountId));
                        if (discountSet == null)
                        {
                            throw new Exception(string.Format("优惠不存在【{0}】", tempDiscountId));
                        }
                        // The validity window is checked only for dates DateUtil does not treat as
                        // empty. Both bounds are inclusive, so a Now exactly equal to the start or
                        // end date passes.
                        if (!DateUtil.IsEmpty(discountSet.AlipayStartDate) && DateTime.Now < discountSet.AlipayStartDate)
                        {
                            throw new Exception(string.Format("优惠时间未到【{0}】", tempDiscountId));
                        }
                        if (!DateUtil.IsEmpty(discountSet.AlipayEndDate) && DateTime.Now > discountSet.AlipayEndDate)
                        {
                            throw new Exception(string.Format("优惠已过期【{0}】", tempDiscountId));
                        }
                        discountSets.Add(discountSet.DiscountID, discountSet);
                    }
                }
            }
            catch (Exception ex)
            {
                // Validation runs before the transaction opens, so a failure here has nothing to
                // roll back. It is logged and propagated.
                Logger.GetRoot().Error("获取消费优惠类型时出现错误", ex);
                throw ex;
            }


            // The optional deletion, all balance deductions and all inserts commit together. Any
            // exception rolls them all back.
            Db.BeginTransaction();
            try
            {
                //删除该卡号的所有优惠记录
                if (ALROREN.Pub.PubFactory.IsValidAtLastOnScanningBusinessFixedQrcode)
                    TollDataDao.DeleteTollDataByCardId(cardID);

                // Discount IDs take precedence; the free-time range is used only when no ID is
                // given. If both are empty, nothing is written and the method returns 0.
                if (!string.IsNullOrEmpty(discountID) && discountIdArray != null)
                {
                        foreach (string tempDiscountId in discountIdArray)
                        {
                            // The same dataModel instance is reused, with only DiscountID changed
                            // before each insert. successTimes adds up what each InsertTollData
                            // returns.
                            dataModel.DiscountID = int.Parse(tempDiscountId);
                            // The balance is deducted before the insert. A shortfall on a later ID
                            // therefore throws and rolls back the earlier IDs' deductions and
                            // inserts too.
                            UpdateDiscountBalance(businessSet, dataModel.DiscountID, discountSets);
                                successTimes += TollDataDao.InsertTollData(dataModel);
                        }
                    
                   
                }
                else if (!string.IsNullOrEmpty(freeTimeStart))
                {
                        // The result of this insert is not added to successTimes, so a successful
                        // free-time discount returns 0.
                        TollDataDao.InsertParkYCDiscount(dataModel, freeTimeStart, freeTimeEnd);
                    
                }
                Db.Commit();
            }
            catch (Exception ex)
            {
                Db.Rollback();
                throw ex;
            }

            return successTimes;
        }

        /// <summary>
        /// 当前商家有效，并且系统对应需要购买优惠的启用
        /// </summary>
        /// <param name="businessSet"></param>
        /// <param name="discountID"></param>
        /// <param name="discountSets"></param>
        private void UpdateDiscountBalance(BusinessSetModel businessSet, int discountID, Hashtable discountSets)
        {
            // Deduction applies only when a business was loaded and it has NeedPurchaseDiscount
            // set; otherwise discounts are granted without touching any balance.
            if (businessSet == null || !businessSet.NeedPurchaseDiscount)
            {
                return;
            }
            // The discount must already be in discountSets from validation; the table is the only
            // source of its type and rate here.
            DiscountSetModel discountSet = discountSets[discountID] as DiscountSetModel;
            if (discountSet == null)
            {
                throw new Exception(string.Format("优惠类型【{0}】不存在", discountID));
            }
            int k;
            // PresentType 1 draws on the amount balance and 2 on the time balance; any other type
            // deducts nothing. The in-memory balance is reduced first, so several IDs in one call
            // are checked cumulatively. For example, with a balance of 10 and a rate of 4, it goes
            // 10 → 6 → 2, and a third use gives -2 and throws.
            if (discountSet.PresentType == 1)
            {
                businessSet.DiscountAmountBalance = businessSet.DiscountAmountBalance - discountSet.DiscountRate;
                if (businessSet.DiscountAmountBalance < 0)
                {
                    throw new Exception("赠送金额余额不足");
                }
                // The DAO is given the negated rate. A result of 0 or less is treated as
                // insufficient balance even when the in-memory check passed.
                k = BusinessSetDao.AddDiscountAmount(businessSet.BusinessID, 0 - discountSet.DiscountRate);
                if (k <= 0)
                {
                    throw new Exception("赠送金额余额不足");
                }
            }
            else if (discountSet.PresentType == 2)
            {
                businessSet.DiscountTimeBalance = businessSet.DiscountTimeBalance - discountSet.DiscountRate;
                if (businessSet.DiscountTimeBalance < 0)
                {
                    throw new Exception("赠送时间余额不足");
                }
                // Same pattern as the amount branch, applied to the time balance: the negated rate
                // is sent and a non-positive result counts as insufficient.
                k = BusinessSetDao.AddDiscountTime(businessSet.BusinessID, 0 - discountSet.DiscountRate);
                if (k <= 0)
                {
                    throw new Exception("赠送时间余额不足");
                }
            }
        }

        #endregion




        #region 原SPHelper

        public int GetCouponUsagedNumByBarCode(string barcode)
        {
            try
            {
                return TollDataDao.GetCouponUsagedNumByBarCode(barcode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据条码【{0}】获取优惠券使用次数时出现错误。", barcode), ex);
                throw new Exception(string.Format("根据条码【{0}】获取优惠券使用次数时出现错误。", barcode), ex);
            }
        }

        /// <summary>
        /// 获取车辆优惠记录数量
        /// </summary>
        /// <param name="cardID">卡编号</param>
        /// <returns></returns>
        public int GetCarCouponsNumber(string cardID)
        {
            try
            {
                return TollDataDao.GetCarCouponsNumber(cardID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取车辆{0}优惠记录数量时出现错误。", cardID), ex);
                throw new Exception(string.Format("获取车辆{0}优惠记录数量时出现错误。", cardID), ex);
            }
        }

        /// <summary>
        /// 获取系统设置的优惠券使用数量
        /// </summary>
        /// <returns></returns>
        public int GetSysCouponsNumberParam()
        {
            try
            {
                return TollDataDao.GetSysCouponsNumberParam();
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取系统设置的优惠券使用数量时出现错误。"), ex);
                throw new Exception(string.Format("获取系统设置的优惠券使用数量时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 获取指定卡指定折扣类型的优惠记录数量
        /// </summary>
        /// <param name="cardID"></param>
        /// <param name="userID"></param>
        /// <param name="discountID"></param>
        /// <returns></returns>
        public int GetDiscountTypeNumber(string cardID, int userID, int discountID)
        {
            try
            {
                return TollDataDao.GetDiscountTypeNumber(cardID, userID, discountID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取指定卡指定折扣类型的优惠记录数量时出现错误。"), ex);
                throw new Exception(string.Format("获取指定卡指定折扣类型的优惠记录数量时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 根据条码获取优惠券的使用状态
        /// </summary>
        /// <param name="barCode"></param>
        /// <returns></returns>
        public int GetCouponStatus(string barCode)
        {
            try
            {
                return TollDataDao.GetCouponStatus(barCode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据条码获取优惠券的使用状态时出现错误。"), ex);
                throw new Exception(string.Format("根据条码获取优惠券的使用状态时出现错误。"), ex);
            }
        }

        #endregion

        #region ITollData 接口实现
        /// <summary>
        /// 添加车牌折扣设置
        /// </summary>
        /// <param name="licensePlate">车牌号码</param>
        /// <param name="businessId">商家编号</param>
        /// <param name="discountId">消费优惠类型（-1：表示楼层免费）</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="name">姓名</param>
        /// <param name="mobile">手机</param>
        /// <param name="comment">备注</param>
        /// <returns>成功返回插入记录ID,否则为-1</returns>
        public long InsertLicensePlateDiscount(string licensePlate, int businessId, int discountId, DateTime startTime, DateTime endTime, string name, string mobile, string comment)
        {
            try
            {
                return TollDataDao.InsertLicensePlateDiscount(licensePlate, businessId, discountId, startTime, endTime, name, mobile, comment);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("添加车牌折扣设置时出现错误。{0}", ex.Message));
                throw new Exception(string.Format("添加车牌折扣设置时出现错误。{0}", ex.Message));
            }
        }

        /// <summary>
        /// 根据自动编号获取车牌折扣设置
        /// </summary>
        /// <param name="autoId">自动编号</param>
        /// <returns></returns>
        public ParkYCDiscountModel GetParkYcDiscount(int autoId)
        {
            try
            {
                return TollDataDao.GetParkYcDiscount(autoId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据自动编号获取车牌折扣设置时出现错误。{0}", ex.Message));
                throw new Exception(string.Format("根据自动编号获取车牌折扣设置时出现错误。{0}", ex.Message));
            }
        }

        /// <summary>
        /// 更新车牌折扣设置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int UpdateParkYcDiscount(ParkYCDiscountModel model)
        {
            try
            {
                return TollDataDao.UpdateParkYcDiscount(model);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("更新车牌折扣设置时出现错误。{0}", ex.Message));
                throw new Exception(string.Format("更新车牌折扣设置时出现错误。{0}", ex.Message));
            }
        }

        /// <summary>
        /// 删除车牌折扣设置
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        public int DeleteParkYcDiscount(int autoId)
        {
            try
            {
                return TollDataDao.DeleteParkYcDiscount(autoId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("删除车牌折扣设置时出现错误。{0}", ex.Message));
                throw new Exception(string.Format("删除车牌折扣设置时出现错误。{0}", ex.Message));
            }
        }

        /// <summary>
        /// 根据车牌和入场时间获取打折次数
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public int GetDiscountTimes(string plate, DateTime time)
        {
            try
            {
                return TollDataDao.GetDiscountTimes(plate, time);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据车牌和入场时间获取打折次数时出现错误。{0}", ex.Message));
                throw new Exception(string.Format("根据车牌和入场时间获取打折次数时出现错误。{0}", ex.Message));
            }
        }

        #endregion

    }
}
