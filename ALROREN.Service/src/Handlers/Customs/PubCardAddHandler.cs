/*
 * Issues a new card from a JSON request. Handle parses the request Data into a card model, with
 * optional park, access and elevator sections, and into a user model. It checks both against
 * stored records and fills in derived names and numbers. It then writes the car, user, card and an
 * operation log inside two transactions. Parsing and validation throw before any transaction
 * opens, so those errors leave Handle as exceptions; failures during the writes are rolled back
 * and returned as a code 500 response. After the commit it fetches a QR code for the physical card
 * ID and returns it with the card and user numbers.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.User;
using ALROREN.Pub.Card;
using ALROREN.Pub.SysOperLog;
using ALROREN.Pub.SysTypeList;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 添加卡片处理者
    /// </summary>
    public class PubCardAddHandler : HandlerBase
    {
        public PubCardAddHandler(Configurations.ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 处理方法
        /// </summary>
        /// <param name="req">请求参数</param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null) throw new Exception("参数为空");

            CardModel cardInfo = new CardModel();
            // GetCardInfo must run before GetUserModel: it rejects a missing or empty NumNo, and
            // GetUserModel falls back to NumNo as the first name.
            GetCardInfo(req, cardInfo);

            UserModel userInfo = new UserModel();
            // The user model is parsed, and its fields checked, even when UserNo names an existing
            // user. It is only saved when UserNo is empty.
            GetUserModel(req, userInfo);

            ResJsonPacket res = new ResJsonPacket();
            // ParkFactory supplies the car service and PubFactory the user, card, log and
            // type-list services. Each factory holds its own transaction, which is opened further
            // down.
            ParkFactory pFactory = new ParkFactory();
            ICarService carService = pFactory.GetService<ICarService>(); 
            PubFactory factory = new PubFactory();
            IUserService userService = factory.GetService<IUserService>();            
            ICardService cardService = factory.GetService<ICardService>();
            ISysOperLogService sysOperLogService = factory.GetService<ISysOperLogService>();
            var typeService = factory.GetService<ISysTypeListService>();

            bool updateCar = false;
            // Validation runs before the copying below because it also resolves RelateNumNo into
            // RelateCardID and RelateCardNo on the park model, which are then copied onto the
            // card.
            ValidateData(userService, cardService, cardInfo);
            // With a plate, an existing plate means the car is updated and a new plate means it is
            // added. With material 4 and no plate, the surface number NumNo becomes the plate
            // while updateCar stays false, so the add branch inserts a car under NumNo.
            if (cardInfo.ParkCardInfo != null && !string.IsNullOrEmpty(cardInfo.ParkCardInfo.LicensePlate))
            {
                updateCar = carService.ExistsLicensePlate(cardInfo.ParkCardInfo.LicensePlate);
            }
            else if (cardInfo.ParkCardInfo != null && cardInfo.CardMaterialID == 4)
            {
                cardInfo.ParkCardInfo.LicensePlate = cardInfo.NumNo;
            }
            // A card number is generated only after ValidateData has run, so only a CardNo
            // supplied by the caller is checked for duplicates.
            if (string.IsNullOrEmpty(cardInfo.CardNo))
            {
                cardInfo.CardNo = cardService.GetNewCardNo();
            }
            // The display names of the type IDs are looked up from the type list and stored beside
            // the IDs only when SystemType is 1.
            if (SystemType == 1) // CS系统
            {
                cardInfo.CardMaterial = typeService.GetItemValue("CardMaterial", cardInfo.CardMaterialID);
            }
            if (cardInfo.ParkCardInfo != null)
            {
                cardInfo.RelateCardID = cardInfo.ParkCardInfo.RelateCardID;
                cardInfo.RelateCardNo = cardInfo.ParkCardInfo.RelateCardNo;
                if (SystemType == 1) // CS系统
                {
                    cardInfo.ParkCardInfo.ParkCardType = typeService.GetItemValue("FuncCardType", cardInfo.ParkCardInfo.ParkCardTypeID);
                    // Group type and month tariff IDs of zero mean not set, so they are left
                    // without a name.
                    if (cardInfo.ParkCardInfo.CardGroupTypeID > 0)
                    {
                        cardInfo.ParkCardInfo.CardGroupType = typeService.GetItemValue("CardGroupType", cardInfo.ParkCardInfo.CardGroupTypeID);
                    }
                    if (cardInfo.ParkCardInfo.MonthTariffID > 0)
                    {
                        cardInfo.ParkCardInfo.MonthTariff = cardService.GetMonthTariffName(cardInfo.ParkCardInfo.MonthTariffID);
                    }
                }
                // The grant lookup happens for every system type. A positive grant ID must resolve
                // to a non-empty name, otherwise the call aborts before any write.
                if (cardInfo.ParkCardInfo.GrantID > 0)
                {
                    cardInfo.ParkCardInfo.GrantName = cardService.GetParkGrantName(cardInfo.ParkCardInfo.GrantID);
                    if (string.IsNullOrEmpty(cardInfo.ParkCardInfo.GrantName)) throw new Exception("停车场卡片权限不存在");
                }
            }
            // The access section follows the same pattern: its type name is resolved only for
            // system 1, and a positive grant ID must resolve to a name.
            if (cardInfo.AcssCardInfo != null)
            {
                if (SystemType == 1) // CS系统
                {
                    cardInfo.AcssCardInfo.CardType = typeService.GetItemValue("AcessCardType", cardInfo.AcssCardInfo.CardTypeID);
                }
                if (cardInfo.AcssCardInfo.GrantID > 0)
                {
                    cardInfo.AcssCardInfo.GrantName = cardService.GetAcssGrantName(cardInfo.AcssCardInfo.GrantID);
                    if (string.IsNullOrEmpty(cardInfo.AcssCardInfo.GrantName)) throw new Exception("门禁卡片权限不存在");
                }
            }

            // Both transactions open only after all reads and checks are done. Any exception from
            // here to the commits is caught below and both transactions are rolled back.
            factory.BeginTransaction();
            pFactory.BeginTransaction();
            try
            {
                if (updateCar)
                {
                    carService.UpdateCar(cardInfo.CardNo, cardInfo.ParkCardInfo.LicensePlate, cardInfo.ParkCardInfo.CarBrandID, (short)0);
                }
                else if (cardInfo.ParkCardInfo != null && !string.IsNullOrEmpty(cardInfo.ParkCardInfo.LicensePlate))
                {
                    carService.AddCar(cardInfo.CardNo, cardInfo.ParkCardInfo.LicensePlate, cardInfo.ParkCardInfo.CarBrandID, (short)0);
                }
                // An existing user only has the mobile number updated, and only when Mobile is
                // non-empty. The other user fields in the request are not written for an existing
                // user.
                if (!string.IsNullOrEmpty(cardInfo.UserNo) && !string.IsNullOrEmpty(cardInfo.Mobile))
                {
                    userService.UpdateUserMobile(cardInfo.UserNo, cardInfo.Mobile);
                }
                // When no user is named, the new user is added before the card so that the card is
                // stored with the number read back from userInfo.
                if(string.IsNullOrEmpty(cardInfo.UserNo)) 
                {
                    userService.AddUser(userInfo);
                    cardInfo.UserNo = userInfo.UserNo; // 读取返回编号
                }
                cardService.AddCardInfo(cardInfo);
                sysOperLogService.AddOperLog(new SysOperLogModel(0, "数据服务", "10030102", 5, 1, "增加 卡,表面号为:" + cardInfo.NumNo, 0, 0, ""));
                // The two transactions are separate and are committed in sequence, the pub one
                // first and then the park one.
                factory.CommitTransaction();
                pFactory.CommitTransaction();

                res.Code = 200;
                res.Status = true;
                JObject data = new JObject();
                data["CardNo"] = cardInfo.CardNo;
                data["UserNo"] = cardInfo.UserNo;
                // The QR code is requested after the commit and keyed by the physical CardID.
                // GenerateQRCode swallows its own failures, so an empty QRCode still comes with
                // code 200.
                data["QRCode"] = GenerateQRCode(cardInfo.CardID);
                res.Data = data;
            }
            catch(Exception ex)
            {
                // Any exception in the writes or commits becomes code 500 with the exception
                // message, and Status is not set to true.
                factory.RollbackTransaction();
                pFactory.RollbackTransaction();
                res.Code = 500;
                res.Message = ex.Message;
            }
            return res;
        }

        /// <summary>
        /// Checks uniqueness and references before any write, throwing at the first failure. Data
        /// conflicts throw a plain Exception, while invalid combinations of sections throw
        /// CenterException with codes 621, 701 or 800.
        /// </summary>
        protected virtual void ValidateData(IUserService userService, ICardService cardService, CardModel cardInfo)
        {
            // A CardNo is checked only when the request supplied one; an empty one is generated
            // later in Handle.
            if (!string.IsNullOrEmpty(cardInfo.CardNo) && cardService.Exists(cardInfo.CardNo))
            {
                throw new Exception("卡编号已存在");
            }
            if (string.IsNullOrEmpty(cardInfo.NumNo))
            {
                throw new Exception("车牌或卡表面号为空");
            }
            if (cardService.ExistsNumNo(cardInfo.NumNo))
            {
                throw new Exception("车牌或卡表面号已存在");
            }
            // CardID is never empty when it comes from GetCardInfo, because it defaults to NumNo
            // there; that NumNo value must then be unused both as a surface number and as a
            // physical ID.
            if (string.IsNullOrEmpty(cardInfo.CardID))
            {
                throw new Exception("物理卡号为空");
            }
            if (cardService.ExistsCardID(cardInfo.CardID))
            {
                throw new Exception("物理卡号已存在");
            }
            // A named user must already exist; an empty UserNo is accepted because Handle then
            // creates a new user.
            if (!string.IsNullOrEmpty(cardInfo.UserNo))
            {
                var userModel = userService.GetUser(cardInfo.UserNo);
                if (userModel == null)
                {
                    throw new Exception("用户不存在");
                }
            }
            // At least one of the park, access or elevator sections must be present. GetCardInfo
            // leaves a section null when its key is missing.
            if(cardInfo.ParkCardInfo == null && cardInfo.AcssCardInfo == null && cardInfo.ElevCardInfo == null) 
            {
                throw new CenterException(621, "车场参数或门禁参数、梯控参数必须指定一个");
            }
            if(cardInfo.ParkCardInfo == null && cardInfo.CardMaterialID == 4 && (cardInfo.AcssCardInfo != null || cardInfo.ElevCardInfo != null)) 
            {
                throw new CenterException(701, "车牌识别卡只能用于车场");
            }
            // Elevator sections are refused when ConfigUtil.SystemType is 1, the CS system.
            if (ConfigUtil.SystemType == 1 && cardInfo.ElevCardInfo != null) // CS系统
            {
                throw new CenterException(800, "CS系统不支持梯控");
            }
            if (cardInfo.ParkCardInfo != null)
            {
                ValidateParkCardInfo(userService, cardService, cardInfo.ParkCardInfo);
            }
        }

        /// <summary>
        /// Checks the park section's references against stored data. As a side effect it fills
        /// RelateCardID and RelateCardNo from the related card.
        /// </summary>
        protected virtual void ValidateParkCardInfo(IUserService userService, ICardService cardService, ParkCardModel cardInfo)
        {           
            // For types 26 and 27 the MonthTariffID must exist. For type 26, GetParkCardInfo has
            // already supplied either the request value or the configured default.
            if (cardInfo.ParkCardTypeID == 26 || cardInfo.ParkCardTypeID == 27)
            {
                if (!cardService.ExistsTariffID(cardInfo.MonthTariffID)) throw new Exception("月卡缴费类型不存在");
            }
            if (!string.IsNullOrEmpty(cardInfo.ParkingArea))
            {
                if (!cardService.ExistsParkingArea(cardInfo.ParkingArea)) throw new Exception("必停区域不存在");
            }
            if (!string.IsNullOrEmpty(cardInfo.RelateNumNo))
            {
                var relateCard = cardService.GetCardInfoByNumNo(cardInfo.RelateNumNo);
                // The related card, given by its surface number, must exist and must not have
                // status 6. Its physical ID and card number are copied onto this park model, and
                // Handle later copies them to the card.
                if (relateCard == null || relateCard.Status == 6) throw new Exception("关联卡表面号不存在或已注销");

                cardInfo.RelateCardID = relateCard.CardID;
                cardInfo.RelateCardNo = relateCard.CardNo;
            }
            // Type 20 is checked against StoredLtdCarTypeID and type 27 against TimeLtdCarTypeID,
            // matching where GetParkCardInfo stored ChargeCarType.
            if (cardInfo.ParkCardTypeID == 20 && !cardService.ExistsStoredLtdCarTypeID(cardInfo.StoredLtdCarTypeID))
            {
                throw new Exception("收费车型不存在");
            }
            if (cardInfo.ParkCardTypeID == 27 && !cardService.ExistsTimeLtdCarTypeID(cardInfo.TimeLtdCarTypeID))
            {
                throw new Exception("收费车型不存在");
            }
            // A discount set is checked only for type 27 and only when its ID is positive, so it
            // stays optional.
            if (cardInfo.ParkCardTypeID == 27 && cardInfo.DiscountSetID > 0 && !cardService.ExistsDiscountSet(cardInfo.DiscountSetID))
            {
                throw new Exception("优惠类型不存在");
            }
        }

        protected virtual void GetCardInfo(JsonPacket req, CardModel model)
        {
            // A missing or empty CardMaterial becomes 4. Any other value must be in the whitelist,
            // or the call throws before anything else is read.
            if (req.Data["CardMaterial"] == null || req.Data["CardMaterial"].ToString() == "")
            {
                model.CardMaterialID = 4;
            }
            else
            {
                string cardMaterial = req.Data["CardMaterial"].ToString();
                if (cardMaterial == "1" || cardMaterial == "3" || cardMaterial == "4" || cardMaterial == "6" || cardMaterial == "7" || cardMaterial == "49" || cardMaterial == "57")
                {
                    model.CardMaterialID = int.Parse(cardMaterial);
                }
                else
                {
                    throw new Exception("参数CardMaterial值无效");
                }
            }           
            // The park section is required when the material is 4, including the default 4. The
            // card's dates come from the first section present, in the order park, access,
            // elevator; for example, access plus elevator takes its dates from access.
            if(req.Data["Park"] != null && req.Data["Park"].ToString() != "")
            {
                model.ParkCardInfo = GetParkCardInfo(req.Data["Park"]);
                model.IssueDate = model.ParkCardInfo.IssueDate;
                model.StartDate = model.ParkCardInfo.StartDate;
                model.ExpiryDate = model.ParkCardInfo.ExpiryDate;
            }
            else if (model.CardMaterialID == 4)
            {
                throw new Exception("车场参数Park为空");
            }
            if (req.Data["Acss"] != null)
            {
                model.AcssCardInfo = GetAcssCardInfo(req.Data["Acss"]);
                if (model.ParkCardInfo == null)
                {
                    model.IssueDate = model.AcssCardInfo.IssueDate;
                    model.StartDate = model.AcssCardInfo.StartDate;
                    model.ExpiryDate = model.AcssCardInfo.ExpiryDate;
                }
            }

            if (req.Data["Elev"] != null)
            {
                model.ElevCardInfo = GetElevCardInfo(req.Data["Elev"]);
                if (model.ParkCardInfo == null && model.AcssCardInfo == null)
                {
                    model.IssueDate = model.ElevCardInfo.IssueDate;
                    model.StartDate = model.ElevCardInfo.StartDate;
                    model.ExpiryDate = model.ElevCardInfo.ExpiryDate;
                }
            }

            // CardNo is copied as given and may be empty; Handle generates one in that case.
            if (req.Data["CardNo"] != null)
            {
                model.CardNo = req.Data["CardNo"].ToString();
            }
            if (req.Data["NumNo"] == null || req.Data["NumNo"].ToString() == "")
            {
                throw new Exception("参数NumNo值为空");
            }
            model.NumNo = req.Data["NumNo"].ToString();
            // Without a CardID the physical card ID defaults to NumNo.
            if (req.Data["CardID"] == null || req.Data["CardID"].ToString() == "")
            {
                model.CardID = model.NumNo;
            }
            else
            {
                model.CardID = req.Data["CardID"].ToString();
            }
            if (req.Data["UserNo"] != null)
            {
                model.UserNo = req.Data["UserNo"].ToString();
            }
            if (req.Data["Mobile"] != null)
            {
                model.Mobile = req.Data["Mobile"].ToString();
            }
        }

        /// <summary>
        /// Builds the park section from its token, using defaults, whitelists and lookups through
        /// its own PubFactory; these lookups run before Handle opens its transactions. Integer
        /// fields go through int.Parse, so a non-numeric value throws FormatException rather than a
        /// message naming the parameter.
        /// </summary>
        protected virtual ParkCardModel GetParkCardInfo(JToken req)
        {
            if (req == null) return null;
            ParkCardModel model = new ParkCardModel();           
            PubFactory factory = new PubFactory();
            ICardService cardService = factory.GetService<ICardService>();
            // FuncType defaults to 26; any given value must be 3, 6, 20, 26, 27, 28 or 29.
            if (req["FuncType"] == null || req["FuncType"].ToString() == "")
            {
                model.ParkCardTypeID = 26;
            }
            else
            {
                string parkCardType = req["FuncType"].ToString();
                if (parkCardType == "3" || parkCardType == "6" || parkCardType == "20" || parkCardType == "26" || parkCardType == "27" || parkCardType == "28" || parkCardType == "29")
                {
                    model.ParkCardTypeID = int.Parse(parkCardType);
                }
                else
                {
                    throw new Exception("参数FuncType值无效");
                }
            }
            // A given CardGroupType must be 1 to 5. When it is absent, only type 26 gets 4, and
            // other types keep the model's initial value.
            if (req["CardGroupType"] != null && req["CardGroupType"].ToString() != "")
            {
                string cardGroupType = req["CardGroupType"].ToString();
                if (cardGroupType == "1" || cardGroupType == "2" || cardGroupType == "3" || cardGroupType == "4" || cardGroupType == "5")
                {
                    model.CardGroupTypeID = int.Parse(cardGroupType);
                }
                else
                {
                    throw new Exception("参数CardGroupType值无效");
                }
            }
            else if (model.ParkCardTypeID == 26)
            {
                model.CardGroupTypeID = 4;
            }
            // A GroupID is kept only if the card service reports that it exists; otherwise the
            // call throws.
            if(req["GroupID"] != null && req["GroupID"].ToString() != "")
            {
                int groupCode = int.Parse(req["GroupID"].ToString());
                if (cardService.ExistsGroupId(groupCode))
                {
                    model.GroupID = groupCode;
                }
                else
                {
                    throw new Exception("该组号不存在");
                }
            }
            // Type 27 always gets group type 5. This overrides any CardGroupType in the request
            // because it runs after the parse above.
            if (model.ParkCardTypeID == 27)
            {
                model.CardGroupTypeID = 5;
            }
            // An explicit TariffID must be positive. When it is absent, type 26 takes the
            // configured default, and a default of 0 means none is configured, which throws.
            if(req["TariffID"] != null && req["TariffID"].ToString() != "")
            {
                model.MonthTariffID = int.Parse(req["TariffID"].ToString());
                if (model.MonthTariffID <= 0)
                {
                    throw new Exception("参数TariffID值无效");
                }
            }
            else if (model.ParkCardTypeID == 26)
            {
                model.MonthTariffID = cardService.GetDefaultMonthTariffID();
                if (model.MonthTariffID == 0)
                {
                    throw new Exception("未指定默认月卡缴费类型");
                }
            }
            // Types 20 and 27 require ChargeCarType. The same value goes into StoredLtdCarTypeID
            // for type 20 and into TimeLtdCarTypeID for type 27.
            if (model.ParkCardTypeID == 20 || model.ParkCardTypeID == 27)
            {
                if (req["ChargeCarType"] == null || req["ChargeCarType"].ToString() == "")
                {
                    throw new Exception("参数ChargeCarType值为空");
                }
                if (model.ParkCardTypeID == 20)
                {
                    model.StoredLtdCarTypeID = int.Parse(req["ChargeCarType"].ToString());
                }
                else
                {
                    model.TimeLtdCarTypeID = int.Parse(req["ChargeCarType"].ToString());
                }
            }
            if (model.ParkCardTypeID == 27 && req["DiscountSetID"] != null && req["DiscountSetID"].ToString() != "")
            {
                model.DiscountSetID = int.Parse(req["DiscountSetID"].ToString());
            }
            if (req["ParkingArea"] != null && req["ParkingArea"].ToString() != "")
            {
                model.ParkingArea = req["ParkingArea"].ToString();
            }
            if (req["RelateNumNo"] != null && req["RelateNumNo"].ToString() != "")
            {
                model.RelateNumNo = req["RelateNumNo"].ToString();
            }
            if (req["LicensePlate"] != null && req["LicensePlate"].ToString() != "")
            {
                model.LicensePlate = req["LicensePlate"].ToString();
            }
            if (req["CarBrandID"] != null && req["CarBrandID"].ToString() != "")
            {
                model.CarBrandID = int.Parse(req["CarBrandID"].ToString());
            }
            // IssueDate defaults to now. StartDate and ExpiryDate are required and are converted
            // with Json.NET's ToObject.
            if (req["IssueDate"] == null || req["IssueDate"].ToString() == "")
            {
                model.IssueDate = DateTime.Now;
            }
            else
            {
                model.IssueDate = req["IssueDate"].ToObject<DateTime>();
            }
            if (req["StartDate"] == null || req["StartDate"].ToString() == "")
            {
                throw new Exception("参数StartDate值为空");
            }
            model.StartDate = req["StartDate"].ToObject<DateTime>();
            if (req["ExpiryDate"] == null || req["ExpiryDate"].ToString() == "")
            {
                throw new Exception("参数ExpiryDate值为空");
            }            
            model.ExpiryDate = req["ExpiryDate"].ToObject<DateTime>();
            // The expiry is moved to the last second of its day: a day D at 14:00 becomes D at
            // 23:59:59. The check below compares dates only, so a start and an expiry on the same
            // day pass.
            model.ExpiryDate = model.ExpiryDate.Date.AddDays(1).AddSeconds(-1);
            if (model.ExpiryDate.Date < model.StartDate.Date)
            {
                throw new Exception("截止日期小于启用日期");
            }
            if (req["AllGrant"] != null && req["AllGrant"].ToString() != "")
            {
                model.AllGrant = bool.Parse(req["AllGrant"].ToString());
            }
            if (req["GrantID"] != null && req["GrantID"].ToString() != "")
            {
                model.GrantID = int.Parse(req["GrantID"].ToString());
            }
            // Unless AllGrant is explicitly true or GrantID is positive, AllGrant is forced to
            // true. For example, AllGrant false with no GrantID ends as true, while AllGrant false
            // with GrantID 3 stays false.
            if ((!model.AllGrant.HasValue || !model.AllGrant.Value) && model.GrantID <= 0) model.AllGrant = true;
            return model;
        }

        /// <summary>
        /// Builds the access section with the same date and grant rules as the park section.
        /// FuncType defaults to 9 and must otherwise be 6, 8, 9, 10, 11 or 12.
        /// </summary>
        protected virtual AcssCardModel GetAcssCardInfo(JToken req)
        {
            if (req == null) return null;
            AcssCardModel model = new AcssCardModel();

            if (req["FuncType"] == null || req["FuncType"].ToString() == "")
            {
                model.CardTypeID = 9;
            }
            else
            {
                string acssCardType = req["FuncType"].ToString();
                if (acssCardType == "6" || acssCardType == "8" || acssCardType == "9" || acssCardType == "10" || acssCardType == "11" || acssCardType == "12")
                {
                    model.CardTypeID = int.Parse(acssCardType);
                }
                else
                {
                    throw new Exception("参数FuncType值无效");
                }
            }
            if (req["IssueDate"] == null || req["IssueDate"].ToString() == "")
            {
                model.IssueDate = DateTime.Now;
            }
            else
            {
                model.IssueDate = req["IssueDate"].ToObject<DateTime>();
            }
            if (req["StartDate"] == null || req["StartDate"].ToString() == "")
            {
                throw new Exception("参数StartDate值为空");
            }
            model.StartDate = req["StartDate"].ToObject<DateTime>();
            if (req["ExpiryDate"] == null || req["ExpiryDate"].ToString() == "")
            {
                throw new Exception("参数ExpiryDate值为空");
            }
            model.ExpiryDate = req["ExpiryDate"].ToObject<DateTime>();
            // The expiry is extended to the end of its day before the date-only comparison, as in
            // the park section.
            model.ExpiryDate = model.ExpiryDate.Date.AddDays(1).AddSeconds(-1);
            if (model.ExpiryDate.Date < model.StartDate.Date)
            {
                throw new Exception("截止日期小于启用日期");
            }
            if (req["AllGrant"] != null && req["AllGrant"].ToString() != "")
            {
                model.AllGrant = bool.Parse(req["AllGrant"].ToString());
            }
            // GrantID is kept both as the raw string and as its parsed integer. A non-numeric
            // value is stored in GrantStr and then makes int.Parse throw.
            if (req["GrantID"] != null && req["GrantID"].ToString() != "")
            {
                model.GrantStr = req["GrantID"].ToString();
                model.GrantID = int.Parse(model.GrantStr);
            }
            // Same grant rule as the park section: with no positive GrantID and AllGrant not
            // explicitly true, the card gets all grants.
            if ((!model.AllGrant.HasValue || !model.AllGrant.Value) && model.GrantID <= 0) model.AllGrant = true;            
            return model;
        }

        /// <summary>
        /// Builds the elevator section. Unlike the other sections, its dates must match exactly
        /// yyyy-MM-dd HH:mm:ss in the invariant culture, a failed parse throws CenterException 622,
        /// 623 or 624, and GrantID is a required comma-separated list.
        /// </summary>
        protected virtual ElevCardModel GetElevCardInfo(JToken req)
        {
            if (req == null) return null;
            ElevCardModel model = new ElevCardModel();
            // Every elevator section is created with CardStatus 1 and nothing here changes it.
            model.CardStatus = 1;
            // FuncType defaults to 6; any given value must be 6, 8 or 10.
            if (req["FuncType"] == null || req["FuncType"].ToString() == "")
            {
                model.CardTypeID = 6;
            }
            else
            {
                string elevCardType = req["FuncType"].ToString();
                if (elevCardType == "6" || elevCardType == "8" || elevCardType == "10")
                {
                    model.CardTypeID = int.Parse(elevCardType);
                }
                else
                {
                    throw new Exception("参数FuncType值无效");
                }
            }
            // When IssueDate is absent, the initial value of now is kept as the issue date.
            DateTime date = DateTime.Now;
            if (req["IssueDate"] != null && req["IssueDate"].ToString() != "")
            {
                string value = req["IssueDate"].ToString();
                if(!DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
                {
                    throw new CenterException(622, "非法的发行日期");
                }
            }
            model.IssueDate = date;
            if (req["StartDate"] == null || req["StartDate"].ToString() == "")
            {
                throw new Exception("参数StartDate值为空");
            }
            DateTime start = DateTime.Now;
            if (!DateTime.TryParseExact(req["StartDate"].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out start))
            {
                throw new CenterException(623, "非法的启用日期");
            }
            model.StartDate = start;
            if (req["ExpiryDate"] == null || req["ExpiryDate"].ToString() == "")
            {
                throw new Exception("参数ExpiryDate值为空");
            }
            DateTime expire = DateTime.Now;
            if (!DateTime.TryParseExact(req["ExpiryDate"].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out expire))
            {
                throw new CenterException(624, "非法的截止日期");
            }
            model.ExpiryDate = expire;
            // The expiry moves to 23:59:59 of its day, so the time part of the parsed ExpiryDate
            // is discarded.
            model.ExpiryDate = model.ExpiryDate.Date.AddDays(1).AddSeconds(-1);
            if (model.ExpiryDate.Date < model.StartDate.Date)
            {
                throw new Exception("截止日期小于启用日期");
            }
            if (req["GrantID"] == null || req["GrantID"].ToString() == "")
            {
                throw new Exception("参数GrantID值为空");
            }
            // The list is split with empty entries dropped. For example, "3,5,,7" gives
            // GrantID1=3, GrantID2=5 and GrantID3=7 and leaves slots 4 to 8 unset. More than 8
            // entries throw.
            string[] grants = req["GrantID"].ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (grants.Length > 8) throw new Exception("梯控通行权限组最多只能8个");
            for(int i = 0; i < grants.Length; i++)
            {
                // Each entry fills the slot matching its position. Any entry that is not an
                // integer, including one with spaces such as "3, 5" giving " 5", is reported as an
                // invalid grant group.
                try
                {
                    switch(i)
                    {
                        case 0: 
                            model.GrantID1 = int.Parse(grants[i]);
                            break;
                        case 1:
                            model.GrantID2 = int.Parse(grants[i]);
                            break;
                        case 2:
                            model.GrantID3 = int.Parse(grants[i]);
                            break;
                        case 3:
                            model.GrantID4 = int.Parse(grants[i]);
                            break;
                        case 4:
                            model.GrantID5 = int.Parse(grants[i]);
                            break;
                        case 5:
                            model.GrantID6 = int.Parse(grants[i]);
                            break;
                        case 6:
                            model.GrantID7 = int.Parse(grants[i]);
                            break;
                        case 7:
                            model.GrantID8 = int.Parse(grants[i]);
                            break;
                    }
                }
                catch(Exception ex)
                {
                    throw new Exception("梯控通行权限组无效");
                }
            }
            return model;
        }

        /// <summary>
        /// Fills the user model from the top-level Data. String fields are copied whenever their
        /// key is present. Numeric fields wrap int.Parse so that a bad value throws a message
        /// naming the parameter.
        /// </summary>
        protected virtual void GetUserModel(JsonPacket req, UserModel model)
        {
            if (req.Data["UserNo"] != null)
            {
                model.UserNo = req.Data["UserNo"].ToString();
            }
            // A missing FstName falls back to NumNo, which GetCardInfo has already required when
            // Handle calls the two in order.
            if (req.Data["FstName"] == null)
            {
                model.FstName = req.Data["NumNo"].ToString();
            }
            else
            {
                model.FstName = req.Data["FstName"].ToString();
            }
            if (req.Data["SndName"] != null)
            {
                model.SndName = req.Data["SndName"].ToString();
            }
            // Gender defaults to 1 when absent; a given value must be 1 or 2.
            if (req.Data["Gender"] == null)
            {
                model.Gender = 1;
            }
            else
            {
                string genter = req.Data["Gender"].ToString();
                if (genter == "1" || genter == "2")
                {
                    model.Gender = int.Parse(genter);
                }
                else
                {
                    throw new Exception("参数Gender值无效");
                }
            }
            if (req.Data["Birthday"] != null && req.Data["Birthday"].ToString() != "")
            {
                try
                {
                    model.Birthday = req.Data["Birthday"].ToObject<DateTime>();
                }
                catch (Exception ex)
                {
                    throw new Exception("参数Birthday值无效");
                }
            }
            if (req.Data["IdentityTypeID"] != null)
            {
                try
                {
                    model.IdentityTypeID = int.Parse(req.Data["IdentityTypeID"].ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("参数IdentityTypeID值无效");
                }
            }
            // IdentityNo needs a non-zero IdentityTypeID, so IdentityTypeID must be parsed first;
            // the order of these two blocks matters.
            if (req.Data["IdentityNo"] != null)
            {
                if (model.IdentityTypeID == 0) throw new Exception("未设置证件类型");
                model.IdentityNo = req.Data["IdentityNo"].ToString();
            }
            if (req.Data["CompanyName"] != null)
            {
                model.CompanyName = req.Data["CompanyName"].ToString();
            }
            if (req.Data["OfficePhone"] != null)
            {
                model.OfficePhone = req.Data["OfficePhone"].ToString();
            }
            if (req.Data["CompanyAddr"] != null)
            {
                model.CompanyAddr = req.Data["CompanyAddr"].ToString();
            }
            if (req.Data["CompanyPCode"] != null)
            {
                model.CompanyPCode = req.Data["CompanyPCode"].ToString();
            }
            if (req.Data["DeptID"] != null)
            {
                try
                {
                    model.DeptID = int.Parse(req.Data["DeptID"].ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("参数DeptID值无效");
                }
            }
            if (req.Data["DutyID"] != null)
            {
                try
                {
                    model.DutyID = int.Parse(req.Data["DutyID"].ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("参数DutyID值无效");
                }
            }
            if (req.Data["PositionID"] != null)
            {
                try
                {
                    model.PositionID = int.Parse(req.Data["PositionID"].ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("参数PositionID值无效");
                }
            }
            if (req.Data["HomePhone"] != null)
            {
                model.HomePhone = req.Data["HomePhone"].ToString();
            }
            if (req.Data["Mobile"] != null)
            {
                model.Mobile = req.Data["Mobile"].ToString();
            }
            if (req.Data["HomeAddr"] != null)
            {
                model.HomeAddr = req.Data["HomeAddr"].ToString();
            }
            if (req.Data["HomePCode"] != null)
            {
                model.HomePCode = req.Data["HomePCode"].ToString();
            }
            if (req.Data["RoomID"] != null)
            {
                try
                {
                    model.RoomID = int.Parse(req.Data["RoomID"].ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("参数RoomID值无效");
                }
            }
            if (req.Data["Email"] != null)
            {
                model.Email = req.Data["Email"].ToString();
            }
            if (req.Data["SOSName"] != null)
            {
                model.SOSName = req.Data["SOSName"].ToString();
            }
            if (req.Data["SOSPhone"] != null)
            {
                model.SOSPhone = req.Data["SOSPhone"].ToString();
            }
            if (req.Data["SOSAddr"] != null)
            {
                model.SOSAddr = req.Data["SOSAddr"].ToString();
            }
        }

        /// <summary>
        /// Asks the web service for a static QR code for the physical card ID and parses the reply
        /// as JSON. Result "1" returns Data, and any other result is logged with Desc. Any
        /// exception, including a malformed reply, is logged as well. In every failure case the
        /// method returns an empty string, so it never fails the caller.
        /// </summary>
        private string GenerateQRCode(string cardId)
        {
            try
            {
                var ws = ALROREN.Center.WSProxy.WSProxyFactory.GetShakeWebService();
                var result = ws.GetStaticQRCodeByCardID(cardId);
                var json = Newtonsoft.Json.Linq.JObject.Parse(result);
                if(json["Result"].ToString() == "1")
                {
                    return json["Data"].ToString();
                }
                Logger.GetRoot().Warn(string.Format("无法为卡片【{0}】生成二维码：{1}", cardId, json["Desc"].ToString()));
            }
            catch(Exception ex)
            {
                Logger.GetRoot().Warn(string.Format("为卡片【{0}】生成二维码时出现错误：", cardId), ex);               
            }
            return String.Empty;
        }
    }
}
