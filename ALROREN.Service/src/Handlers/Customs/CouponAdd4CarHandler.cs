/*
 * Links one or more coupon barcodes to a car that is currently parked, identified by licence
 * plate. Handle validates the request, finds the car's current in-record and card id, and applies
 * the per-car coupon limit. It then passes each comma-separated barcode to AddCoupon. AddCoupon
 * checks the coupon's status, usage count, expiry and the same-discount rule, then inserts a toll
 * record unless one already exists for that barcode and card. Each barcode's outcome is collected
 * into one message, and a single response code summarises all of them.
 */
using System;
using System.Text;
using ALROREN.Center.Configurations;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;

using ALROREN.Pub;
using ALROREN.Pub.Card;
using ALROREN.Pub.SysInfoSet;

using ALROREN.Park;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.Car;
using ALROREN.Park.Coupon;
using ALROREN.Park.DiscountSet;
using ALROREN.Park.Order;
using ALROREN.Park.TollData;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 对车添加券的操作类
    /// </summary>
    class CouponAdd4CarHandler : HandlerBase
    {
        public CouponAdd4CarHandler(ServiceItemElement config)
            : base(config)
        {

        }

        #region 重载基类Handler的Handle方法
        /// <summary>
        /// 请求示例：
        /// {"operId":57,"credentialType":1,"credential":"京A00000","barcode":"1000000041","wsNo":"1001"}
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            // Every check before the barcode loop throws, so a failure there aborts the whole
            // request instead of being reported per barcode.
            if (req.Data == null)
                throw new Exception("参数为空");

            string credential = null;
            string barcode = null;
            string workStationNo = null;
            int operId = 0;
            int recordType = -1;
            // operId is optional: a missing or empty value leaves it at 0, but a non-numeric value
            // is rejected.
            if (req.Data["operId"] != null && req.Data["operId"].ToString() != "")
            {
                if (!int.TryParse(req.Data["operId"].ToString(), out operId))
                    throw new Exception("操作员ID参数有误");
            }
            if (req.Data["credentialType"] == null || req.Data["credentialType"].ToString() == "")
                throw new Exception("凭证类型为空");

            // The type is compared as a string, so only the exact text "1" passes.
            if (req.Data["credentialType"].ToString() != "1")
                throw new Exception("目前仅支持凭证类型(1:车牌)");

            if (req.Data["credential"] == null || req.Data["credential"].ToString() == "")
                throw new Exception("车牌号为空");
            credential = req.Data["credential"].ToString();

            if (req.Data["barcode"] == null || req.Data["barcode"].ToString() == "")
                throw new Exception("条码号为空");
            barcode = req.Data["barcode"].ToString();

            // recordType is optional; when absent, -1 is copied into every toll record this
            // request inserts.
            if (req.Data["recordType"] != null && req.Data["recordType"].ToString() != "")
            {
                if (!int.TryParse(req.Data["recordType"].ToString(), out recordType))
                    throw new Exception("优惠记录类型为空或无效");
            }

            if (req.Data["wsNo"] != null && req.Data["wsNo"].ToString() != "")
                workStationNo = req.Data["wsNo"].ToString();


            ResJsonPacket resJsonPacket = new ResJsonPacket();
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysInfoSetService = pubFactory.GetService<ISysInfoSetService>();

            ParkFactory parkFactory = new ParkFactory();
            IOrderService orderService = parkFactory.GetService<IOrderService>();
            ICarService carService = parkFactory.GetService<ICarService>();
            ICardService cardService = parkFactory.GetService<ICardService>();
            ITollDataService tollDataService = parkFactory.GetService<ITollDataService>();

            orderService.SystemType = parkFactory.SystemType;
            //判断车辆是否在场内
            CarInModel carIn = carService.GetCurrCarInByLicensePlate(credential);
            // This CenterException carries code 700 and propagates out of Handle unchanged.
            if (carIn == null)
                throw new CenterException(700, "车不在场内");
            // When the setting is on, the comparison is by calendar day against local time, so a
            // car that entered at 23:50 is refused at 00:10 the next day.
            if (sysInfoSetService.OnlyDiscountForCarOnEnterDay() && carIn.InDate.Date != DateTime.Now.Date)
                throw new Exception("只允许对当天入场的车辆发放优惠");

            //获取车卡号
            CardModel card = cardService.GetCardInfoByLicensePlate(credential);
            // If no card is registered to the plate, the in-record's card number is used instead;
            // AddCoupon compares this id against existing toll records.
            string cardId = card != null ? card.CardID : carIn.CardNo;
            //获取卡优惠券
            int sysCouponsNumber = tollDataService.GetSysCouponsNumberParam();
            int carUseCouponsNum = tollDataService.GetCarCouponsNumber(credential);
            // A limit of 0 or less disables the check; with a limit of 2 and 2 coupons already
            // counted, the request is refused before any barcode is tried.
            if (sysCouponsNumber > 0 && carUseCouponsNum >= sysCouponsNumber)
                throw new Exception(string.Format("优惠券只能使用{0}张！carUseConponsNum={1}sysConponsNumber={2} ", sysCouponsNumber, carUseCouponsNum, sysCouponsNumber));
            bool hadFailed = false;
            bool hadExists = false;

            //解析条码号
            StringBuilder sb = new StringBuilder();
            // Empty pieces are dropped, so "1,,2," yields "1" and "2"; surrounding spaces are not
            // trimmed.
            string[] aryBarCode = barcode.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in aryBarCode)
            {
                try
                {
                    // The count is read again before each barcode instead of reusing the first
                    // value, and a limit hit here fails only this barcode.
                    carUseCouponsNum = tollDataService.GetCarCouponsNumber(credential);
                    if (sysCouponsNumber > 0 && carUseCouponsNum >= sysCouponsNumber)
                        throw new Exception(string.Format("优惠券只能使用{0}张！carUseConponsNum={1}sysConponsNumber={2} ", sysCouponsNumber, carUseCouponsNum, sysCouponsNumber));
                    //增加优惠记录
                    int rst = AddCoupon(carIn, cardId, item, workStationNo, recordType, operId);
                    // AddCoupon returns 0 when it inserted a record and -1 when this barcode is
                    // already recorded for the same card.
                    if (rst == 0)
                    {
                        sb.AppendFormat("[{0}]添加成功。", item);
                    }
                    else
                    {
                        sb.AppendFormat("[{0}]已存在优惠记录。", item);
                        hadExists = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from one barcode is logged, its message is added to the
                    // output, and the loop moves on to the next barcode.
                    sb.AppendFormat("[{0}]{1}", item, ex.Message);
                    Logger.GetRoot().Error(String.Format("为车辆添加优惠券时出现错误[{0}]。", item), ex);
                    hadFailed = true;
                }

            }

            // Any duplicate takes priority over failures: for "A,B" with A added and B already
            // recorded, the code is -1 and the message reads "[A]添加成功。[B]已存在优惠记录。". Status is set
            // true only when every barcode succeeded.
            if (hadExists)
                resJsonPacket.Code = -1;
            else if (hadFailed)
                resJsonPacket.Code = 500;
            else
            {
                resJsonPacket.Code = 200;
                resJsonPacket.Status = true;
            }
            resJsonPacket.Message = sb.ToString();

            // The pay URL is attached whenever it is configured, whatever the result code.
            if (!string.IsNullOrEmpty(tordenia.os.Util.Config.Get("CatParkPayUrl")))
            {
                JObject parkPayUrl = new JObject();

                parkPayUrl["parkPayUrl"] = tordenia.os.Util.Config.Get("CatParkPayUrl");

                resJsonPacket.Data = parkPayUrl;
            }
            return resJsonPacket;
        }
        #endregion


        /// <summary>
        /// 为车辆增加指定条码号的优惠券，如果已添加返回-1，如果添加成功返回0
        /// </summary>
        /// <param name="carIn">车辆信息</param>
        /// <param name="cardID">卡号，用于给云对讲修改优惠臻时的更新。</param>
        /// <param name="barcode">条码号</param>
        public int AddCoupon(CarInModel carIn, string cardID, string barcode, string workStationNo, int recordType, int operId)
        {
            #region 返回值变量
            // This stays 0 on insert and becomes -1 when a matching record already exists; every
            // other problem is raised as an exception.
            int result = 0;
            #endregion

            #region 工厂新建
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysInfoSetService = pubFactory.GetService<ISysInfoSetService>();


            ParkFactory parkFactory = new ParkFactory();
            IOrderService orderService = parkFactory.GetService<IOrderService>();
            ITollDataService tollDataService = parkFactory.GetService<ITollDataService>();

            orderService.SystemType = parkFactory.SystemType;
            #endregion

            //获取优惠券
            CouponInfoModel model = orderService.GetCouponInfoByBarCode(barcode);
            if (model == null)
                throw new Exception("优惠券条码不存在。");

            // Only status 0 is accepted.
            if (model.Status != 0)
                throw new Exception("该券已被注销或停用，不能再使用。");

            int num = tollDataService.GetCouponUsagedNumByBarCode(barcode);
            // UsageCount above 0 allows that many uses, and 0 means a single use. With UsageCount
            // 3 and 3 recorded uses the coupon is refused, and with UsageCount 0 one recorded use
            // is already enough to refuse it.
            if ((model.UsageCount > 0 && num >= model.UsageCount)
                || (model.UsageCount == 0 && num >= 1))
                throw new Exception(string.Format("该券已被使用{0}次,不能再次使用。", num));

            // An empty expiry date means the coupon never expires.
            if (!DateUtil.IsEmpty(model.ExpiryDate) && model.ExpiryDate < DateTime.Now)
                throw new Exception(string.Format("该券已于{0}过期。", DateUtil.Format(model.ExpiryDate)));


            // When the system setting is on, any earlier record for this card with the same
            // business and coupon type blocks the coupon.
            if (sysInfoSetService.IsSamDiscountUseOnce() && tollDataService.GetDiscountTypeNumber(cardID, model.BusinessId, model.CouponType) > 0)
                throw new Exception("同一折扣类型只能用一次。");

            TollDataModel tollData = tollDataService.GetTollDataByBarCode(barcode);
            // A new record is written when the barcode has no record yet, or when its record
            // belongs to a different card id. Only a record for this same card counts as already
            // added.
            if (tollData == null || tollData.CardID != cardID)
            {
                #region 是否绑定后扣减优惠券优惠金额开关
                // The balance is deducted only on this insert path, before the record is written,
                // and only when the global switch is on.
                if (PubFactory.IsDiscountDeductedAfterBound)
                {
                    IBusinessSetService business = parkFactory.GetService<IBusinessSetService>();
                    BusinessSetModel businessSetModel = business.GetBusinessSet(model.BusinessId);

                    IDiscountSetService discountSetService = parkFactory.GetService<IDiscountSetService>();
                    DiscountSetModel discount = discountSetService.GetDiscountSet(model.BusinessId, model.CouponType);

                    ICouponService couponService = parkFactory.GetService<ICouponService>();
                    couponService.UpdateDiscountBalance(businessSetModel, discount);
                }
                #endregion

                tollData = new TollDataModel();
                tollData.CardID = cardID;
                tollData.CardNo = carIn.CardNo;
                // SeqNo ties the toll record to the car's current in-record.
                tollData.CardInId = carIn.SeqNo;
                tollData.BarCode = barcode;
                tollData.BusinessID = model.BusinessId;
                tollData.DiscountID = model.CouponType;
                tollData.RecordType = recordType;
                tollData.TollDateTime = System.DateTime.Now;
                tollData.LicensePlate = carIn.LicensePlate;
                tollData.WorkStationNo = workStationNo;
                tollData.OperId = operId;
                tollDataService.InsertTollData(tollData);
                result = 0;
            }
            else
            {
                result = -1;
            }


            return result;
        }



    }
}
