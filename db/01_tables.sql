-- Tables read or written by the parking program (ALROREN.Park, ALROREN.Service), in the
-- types SQL Server would have, for MariaDB 10.11 (lower_case_table_names=1, utf8mb4).
-- Types follow how the C# converts each column: INT/BIGINT/SMALLINT as the code reads them,
-- DECIMAL(18,2) for money, TINYINT(1) for bit flags (reaches C# as bool), DATETIME(3) for
-- datetime (milliseconds kept: some WHERE clauses match values written back as yyyy-MM-dd HH:mm:ss.fff),
-- VARCHAR for nvarchar. Columns are NULL-able; flags, money and upload/send markers default to 0,
-- creation times to the current time. Identity columns are AUTO_INCREMENT primary keys.
-- MaxValue (Park_DiscountSet) is a reserved word in MariaDB and must be quoted `MaxValue` in SQL.
SET NAMES utf8mb4;

CREATE TABLE Acss_CardDoor (
  CardNo VARCHAR(50) NULL,
  ControllerNo VARCHAR(50) NULL,
  DoorNo INT NULL
);

CREATE TABLE Acss_CardInfo (
  AllGrant TINYINT(1) NULL DEFAULT 0,
  CardNo VARCHAR(50) NULL,
  ExpiryDate DATETIME(3) NULL,
  CardTypeID INT NULL,
  GrantID INT NULL,
  IssueDate DATETIME(3) NULL,
  StartDate DATETIME(3) NULL
);

CREATE TABLE Acss_Controller (
  Address INT NULL,
  Channel VARCHAR(50) NULL,
  CompanyName VARCHAR(50) NULL,
  ControllerNo VARCHAR(50) NULL,
  MainCtrlNo VARCHAR(50) NULL,
  OpenDelay INT NULL,
  Remark VARCHAR(255) NULL
);

CREATE TABLE Acss_DoorSet (
  bdid INT NULL,
  ControllerNo VARCHAR(50) NULL,
  DoorName VARCHAR(50) NULL,
  DoorNo INT NULL,
  DoorState INT NULL DEFAULT 0,
  EnableIBMS TINYINT(1) NULL DEFAULT 0,
  IOFlag INT NULL,
  RoomID INT NULL,
  VideoControllerNo VARCHAR(50) NULL
);

CREATE TABLE Acss_GrantM (
  AutoID INT NOT NULL AUTO_INCREMENT,
  GrantName VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Acss_IORecord (
  CardID VARCHAR(50) NULL,
  ControllerNo VARCHAR(50) NULL,
  DoorNo VARCHAR(50) NULL,
  IODateTime DATETIME(3) NULL,
  IOFlag INT NULL,
  Memo VARCHAR(255) NULL,
  OpenMode INT NULL,
  RoomID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Acss_MainCtrl (
  Address INT NULL,
  MainCtrlNo VARCHAR(50) NULL
);

CREATE TABLE Coupon (
  BusinessID INT NULL,
  CouponNumber VARCHAR(50) NULL,
  CouponType INT NULL,
  EveryDayMaxNo INT NULL,
  ExpiryDate DATETIME(3) NULL,
  FooterText VARCHAR(255) NULL,
  HeadText VARCHAR(255) NULL,
  ID INT NOT NULL AUTO_INCREMENT,
  MainId BIGINT NULL,
  MaxNo INT NULL,
  OperID INT NULL,
  PrintPCName VARCHAR(50) NULL,
  PrintTime DATETIME(3) NULL,
  Status INT NULL,
  UsageCount INT NULL,
  Used TINYINT(1) NULL DEFAULT 0,
  UsedTime DATETIME(3) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE Elev_GrantD (
  ControllerNo VARCHAR(50) NULL,
  FloorNo INT NULL,
  GrantID INT NULL,
  TimeGroupID INT NULL
);

CREATE TABLE Elev_GrantM (
  GrantID INT NOT NULL AUTO_INCREMENT,
  GrantName VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  PRIMARY KEY (GrantID)
);

CREATE TABLE Elev_TimeSectD (
  EndTime VARCHAR(10) NULL,
  GroupID INT NULL,
  SectNo INT NULL,
  StartTime VARCHAR(10) NULL,
  WeekDays VARCHAR(7) NULL
);

CREATE TABLE Elev_TimeSectM (
  GroupID INT NOT NULL AUTO_INCREMENT,
  GroupName VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  PRIMARY KEY (GroupID)
);

CREATE TABLE Elev_CardInfo (
  CardNo VARCHAR(50) NULL,
  CardStatus INT NULL,
  CardTypeID INT NULL,
  ExpiryDate DATETIME(3) NULL,
  GrantID1 INT NULL,
  GrantID2 INT NULL,
  GrantID3 INT NULL,
  GrantID4 INT NULL,
  GrantID5 INT NULL,
  GrantID6 INT NULL,
  GrantID7 INT NULL,
  GrantID8 INT NULL,
  IssueDate DATETIME(3) NULL,
  StartDate DATETIME(3) NULL,
  PRIMARY KEY (CardNo)
);

CREATE TABLE Park_AbnormalData (
  AbnormalType INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  ControlAddr INT NULL,
  ControllerNo VARCHAR(50) NULL,
  LicensePlate VARCHAR(50) NULL,
  OccurDateTime DATETIME(3) NULL,
  OperID INT NULL,
  OperName VARCHAR(50) NULL,
  Photo VARCHAR(255) NULL,
  Photo2 VARCHAR(255) NULL,
  Remark VARCHAR(255) NULL,
  UploadStatus INT NULL DEFAULT 0,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_ActualDiscount (
  AutoID INT NOT NULL AUTO_INCREMENT,
  BusinessID INT NULL,
  CardId VARCHAR(50) NULL,
  CardInOutId BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  DiscountID INT NULL,
  MDateTime DATETIME(3) NULL,
  RealAmount DECIMAL(18,2) NULL DEFAULT 0,
  RealParktime INT NULL,
  RecordTpe INT NULL,
  TollId INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_AreaParams (
  AreaID INT NULL,
  AreaNo VARCHAR(50) NULL,
  ChargeSeparate TINYINT(1) NULL DEFAULT 0,
  Remark VARCHAR(255) NULL,
  Total INT NULL,
  PRIMARY KEY (AreaID)
);

CREATE TABLE Park_BlackHint (
  BlackHintID INT NULL,
  PRIMARY KEY (BlackHintID)
);

CREATE TABLE Park_BlackRemark (
  BlackRemID INT NULL
);

CREATE TABLE Park_BookingOrder (
  ApplyCausation VARCHAR(255) NULL,
  ApplyComp VARCHAR(50) NULL,
  ApplyDate DATETIME(3) NULL,
  ApplyNo VARCHAR(50) NULL,
  ApplyPerson VARCHAR(50) NULL,
  BookingDeptName VARCHAR(50) NULL,
  BookingPerson VARCHAR(50) NULL,
  BookingPersonTel VARCHAR(50) NULL,
  Buffer INT NULL,
  CardInID BIGINT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  CertificateNo VARCHAR(50) NULL,
  CertificateType VARCHAR(50) NULL,
  COperID INT NULL,
  Credential VARCHAR(50) NULL,
  CredentialType INT NULL,
  EndTime DATETIME(3) NULL,
  InControllerNoGroup VARCHAR(50) NULL,
  InOutCount INT NULL,
  InTime DATETIME(3) NULL,
  IsFree TINYINT(1) NULL DEFAULT 0,
  LMDateTime DATETIME(3) NULL,
  MOperId INT NULL,
  OrderClose TINYINT(1) NULL DEFAULT 0,
  OrderNo VARCHAR(50) NULL,
  Period INT NULL,
  Remark VARCHAR(255) NULL,
  StartTime DATETIME(3) NULL,
  Status INT NULL,
  StoreNo VARCHAR(50) NULL,
  Telphone VARCHAR(50) NULL,
  Type INT NULL,
  VisitReason VARCHAR(255) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_BusinessSet (
  AllowSetFreePeriodOnDiscount TINYINT(1) NULL DEFAULT 0,
  BusinessID INT NULL,
  BusinessName VARCHAR(50) NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  COperID INT NULL,
  DiscountAmountBalance INT NULL,
  DiscountPeriodBegin DATETIME(3) NULL,
  DiscountPeriodEnd DATETIME(3) NULL,
  DiscountTimeBalance INT NULL,
  IfConsume TINYINT(1) NULL DEFAULT 0,
  IfScore TINYINT(1) NULL DEFAULT 0,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  LoginFailNum INT NULL,
  NeedPurchaseDiscount TINYINT(1) NULL DEFAULT 0,
  Psw VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  Status INT NULL,
  PRIMARY KEY (BusinessID)
);

CREATE TABLE Park_CarBrand (
  BrandID INT NULL,
  BrandName VARCHAR(50) NULL,
  PRIMARY KEY (BrandID)
);

CREATE TABLE Park_CarColor (
  ColorID INT NULL,
  ColorName VARCHAR(50) NULL,
  PRIMARY KEY (ColorID)
);

CREATE TABLE Park_CardInfo (
  AllGrant TINYINT(1) NULL DEFAULT 0,
  BasementExpiry DATETIME(3) NULL,
  CardGroupType INT NULL,
  CardNo VARCHAR(50) NULL,
  DiscountSetID INT NULL,
  ExpiryDate DATETIME(3) NULL,
  GrantID INT NULL,
  HasBasement TINYINT(1) NULL DEFAULT 0,
  IssueDate DATETIME(3) NULL,
  MonthTariff INT NULL,
  ParkCardStatusID INT NULL,
  ParkCardTypeID INT NULL,
  ParkingArea VARCHAR(50) NULL,
  RelateCardID VARCHAR(50) NULL,
  RelateCardNo VARCHAR(50) NULL,
  Reserved VARCHAR(50) NULL,
  StartDate DATETIME(3) NULL,
  StoredLtdCarTypeID INT NULL,
  SuspendDateTime DATETIME(3) NULL,
  TimeLtdCarTypeID INT NULL,
  UserGroupID INT NULL,
  PRIMARY KEY (CardNo)
);

CREATE TABLE Park_CarInfo (
  BrandID INT NULL,
  CardNo VARCHAR(50) NULL,
  CarDot VARCHAR(50) NULL,
  CarID INT NOT NULL AUTO_INCREMENT,
  CarType INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  ColorID INT NULL,
  COperID INT NULL,
  Description VARCHAR(255) NULL,
  GroupID INT NULL,
  LicensePlateNo VARCHAR(50) NULL,
  LicensePlateNo2 VARCHAR(50) NULL,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  PRIMARY KEY (CarID)
);

CREATE TABLE Park_CarType (
  AuoIdentify INT NULL,
  CarTariffID INT NULL,
  CarType INT NULL,
  CarTypeID SMALLINT NOT NULL AUTO_INCREMENT,
  CarTypeName VARCHAR(50) NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  DefaultCharge TINYINT(1) NULL DEFAULT 0,
  Description VARCHAR(255) NULL,
  ETCCarType INT NULL,
  FreeMin INT NULL,
  Height DECIMAL(18,2) NULL DEFAULT 0,
  NotInCenterCharge TINYINT(1) NULL DEFAULT 0,
  PlateColor VARCHAR(50) NULL,
  StoredLtd TINYINT(1) NULL DEFAULT 0,
  TimeLtd TINYINT(1) NULL DEFAULT 0,
  UploadStatus INT NULL DEFAULT 0,
  Weight DECIMAL(18,2) NULL DEFAULT 0,
  PRIMARY KEY (CarTypeID)
);

CREATE TABLE Park_ChargeCalcIng (
  CalcTime DATETIME(3) NULL,
  CardId VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_ChargePeriod (
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  EndTime DATETIME(3) NULL,
  FixCharge INT NULL,
  FixMin INT NULL,
  FreeMinutes INT NULL,
  FstSectCharge INT NULL,
  FstSectTime INT NULL,
  LMDateTime DATETIME(3) NULL,
  MaxCharge INT NULL,
  PeriodName VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  SectCharge INT NULL,
  SectTime INT NULL,
  StTime DATETIME(3) NULL,
  TariffID INT NULL,
  PeriodID INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (PeriodID)
);

CREATE TABLE Park_ChargingLog (
  CardInId BIGINT NULL,
  CharingTime BIGINT NULL,
  DiscountName VARCHAR(50) NULL,
  ElecMoney DECIMAL(18,2) NULL DEFAULT 0,
  EndTime DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  OrderNo VARCHAR(50) NULL,
  ParkOverTime VARCHAR(50) NULL,
  Power DECIMAL(18,2) NULL DEFAULT 0,
  ServiceMoney DECIMAL(18,2) NULL DEFAULT 0,
  SpotInOutID BIGINT NULL,
  StartTime DATETIME(3) NULL,
  StationId VARCHAR(50) NULL,
  StationName VARCHAR(50) NULL,
  StationNo VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_Controller (
  Address INT NULL,
  ControllerNO VARCHAR(50) NULL,
  DeviceID INT NULL,
  FullName VARCHAR(50) NULL,
  InOutFlag INT NULL,
  Remark VARCHAR(255) NULL,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (ControllerNO)
);

CREATE TABLE Park_CounterRecord (
  InAreaID INT NULL,
  LastIn INT NULL,
  LastOut INT NULL,
  OutAreaID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_DiscountSet (
  AlipayEndDt DATETIME(3) NULL,
  AlipayStartDt DATETIME(3) NULL,
  AutoID INT NOT NULL AUTO_INCREMENT,
  BusinessID INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  COperID INT NULL,
  CouponName VARCHAR(50) NULL,
  DefaultType TINYINT(1) NULL DEFAULT 0,
  DiscountID INT NULL,
  DiscountName VARCHAR(50) NULL,
  DiscountRate INT NULL,
  IssueCoupon TINYINT(1) NULL DEFAULT 0,
  LicenseCardNo VARCHAR(50) NULL,
  Licensed TINYINT(1) NULL DEFAULT 0,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  `MaxValue` INT NULL,
  PresentType INT NULL,
  Remark VARCHAR(255) NULL,
  Alipay TINYINT(1) NULL DEFAULT 0,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_DodgingToll (
  CardInOutId BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  DodgingTollAmount DECIMAL(18,2) NULL DEFAULT 0,
  InControllerNo VARCHAR(50) NULL,
  InDateTime DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  OutControllerNo VARCHAR(50) NULL,
  OutDateTime DATETIME(3) NULL,
  PaidAmount DECIMAL(18,2) NULL DEFAULT 0,
  ParkTime INT NULL,
  PayAmount DECIMAL(18,2) NULL DEFAULT 0,
  PayDateTime DATETIME(3) NULL,
  PayOrder VARCHAR(50) NULL,
  PayStatus SMALLINT NULL,
  PayType INT NULL,
  Photo_In VARCHAR(255) NULL,
  Photo_Out VARCHAR(255) NULL,
  TotalAmount DECIMAL(18,2) NULL DEFAULT 0,
  UploadStatus INT NULL DEFAULT 0,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_EVChargingSpotInOutData (
  AutoId INT NOT NULL AUTO_INCREMENT,
  CalcDateTime DATETIME(3) NULL,
  CardInId BIGINT NULL,
  CreateDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  InSpotPhoto VARCHAR(255) NULL,
  InSpotTime DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  OutSpotTime DATETIME(3) NULL,
  PlaceholderFee DECIMAL(18,2) NULL DEFAULT 0,
  PlaceholderTime INT NULL,
  PlateColor VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  SpotNumber VARCHAR(50) NULL,
  StationNo VARCHAR(50) NULL,
  UpdateDateTime DATETIME(3) NULL,
  PRIMARY KEY (AutoId)
);

CREATE TABLE Park_GrantM (
  AutoID INT NOT NULL AUTO_INCREMENT,
  GrantName VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_InChargeCenter (
  AdjustDiscount TINYINT(1) NULL DEFAULT 0,
  AdjustFact DECIMAL(18,2) NULL DEFAULT 0,
  AdjustFreeType INT NULL,
  AdjustGap DECIMAL(18,2) NULL DEFAULT 0,
  AdjustRcv DECIMAL(18,2) NULL DEFAULT 0,
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  BillSN VARCHAR(50) NULL,
  BusinessNumber VARCHAR(50) NULL,
  CalcChargeType INT NULL,
  CardID VARCHAR(50) NULL,
  CardInID BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  CarType INT NULL,
  CenterCharge TINYINT(1) NULL DEFAULT 0,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  ChargeDateTime DATETIME(3) NULL,
  ChargeInDateTime DATETIME(3) NULL,
  ChargeOutDateTime DATETIME(3) NULL,
  Charger INT NULL,
  ChargeTime BIGINT NULL,
  ChargeType INT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  CustPayType VARCHAR(50) NULL,
  DayCharge DECIMAL(18,2) NULL DEFAULT 0,
  DayChargeTime INT NULL,
  DeviceCharge TINYINT(1) NULL DEFAULT 0,
  Discount DECIMAL(18,2) NULL DEFAULT 0,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  DiscountParktime INT NULL,
  EInvoiceID BIGINT NULL,
  ExchangeId VARCHAR(50) NULL,
  FeiFanCalcCharge TINYINT(1) NULL DEFAULT 0,
  IsFree TINYINT(1) NULL DEFAULT 0,
  LicensePlate VARCHAR(50) NULL,
  MobileChargeType INT NULL,
  NightCharge DECIMAL(18,2) NULL DEFAULT 0,
  NightChargeTime INT NULL,
  OutRemarkID INT NULL,
  ParkTime BIGINT NULL,
  PayDateTime DATETIME(3) NULL,
  PayType INT NULL,
  POSNumber VARCHAR(50) NULL,
  PostDateTime DATETIME(3) NULL,
  PrintBill TINYINT(1) NULL DEFAULT 0,
  Remark VARCHAR(255) NULL,
  ScoreDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ScoreDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  ThirdBusinessId VARCHAR(50) NULL,
  UpLoaded INT NULL DEFAULT 0,
  UploadStatus INT NULL DEFAULT 0,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_InChargeTemp (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  BillSN VARCHAR(50) NULL,
  CalcType INT NULL,
  CardID VARCHAR(50) NULL,
  CardInDetailId BIGINT NULL,
  CardInID BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  CarType INT NULL,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  ChargeDateTime DATETIME(3) NULL,
  ChargeInDateTime DATETIME(3) NULL,
  ChargeOutDateTime DATETIME(3) NULL,
  Charger INT NULL,
  ChargeTime BIGINT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  CreateDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  DayCharge DECIMAL(18,2) NULL DEFAULT 0,
  DayChargeTime INT NULL,
  Discount DECIMAL(18,2) NULL DEFAULT 0,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  DiscountParktime INT NULL,
  InDateTime DATETIME(3) NULL,
  IsCenterCharge TINYINT(1) NULL DEFAULT 0,
  IsDeviceCharge TINYINT(1) NULL DEFAULT 0,
  MobileChargeType INT NULL,
  NightCharge DECIMAL(18,2) NULL DEFAULT 0,
  NightChargeTime INT NULL,
  OutDateTime DATETIME(3) NULL,
  ParkTime BIGINT NULL,
  PayType INT NULL,
  ScoreDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ScoreDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  -- PayDateTime, Remark: written by BsCalculator.Commit before Post_ParkingCharge2Ex, which copies
  -- them to Park_InChargeCenter; ShoppingBill*: the receipt part of the discount, kept like Park_WaitPost's.
  PayDateTime DATETIME(3) NULL,
  Remark VARCHAR(255) NULL,
  ShoppingBillDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_InData (
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  CardID VARCHAR(50) NULL,
  CardInID BIGINT NOT NULL AUTO_INCREMENT,
  CardMaterial INT NULL,
  CardNo VARCHAR(50) NULL,
  CarPlace VARCHAR(50) NULL,
  CarType INT NULL,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  Checked TINYINT(1) NULL DEFAULT 0,
  Confirmed TINYINT(1) NULL DEFAULT 0,
  CounterAct DECIMAL(18,2) NULL DEFAULT 0,
  HasEdit TINYINT(1) NULL DEFAULT 0,
  HWPlate VARCHAR(50) NULL,
  InCarType INT NULL,
  InDateTime DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  MaxPicUploadStatus INT NULL,
  MinPicUploadStatus INT NULL,
  OpenID VARCHAR(50) NULL,
  ParkTime BIGINT NULL,
  PlateColor VARCHAR(50) NULL,
  PlateEditDateTIme DATETIME(3) NULL,
  PlateEditOperID INT NULL,
  PlateNil TINYINT(1) NULL DEFAULT 0,
  PlateOperLog VARCHAR(255) NULL,
  PresentTime BIGINT NULL,
  RecordFlag VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  TariffID INT NULL,
  ThirdBusinessId VARCHAR(50) NULL,
  UpLoaded INT NULL DEFAULT 0,
  PRIMARY KEY (CardInID)
);

CREATE TABLE Park_InDataDetail (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  CardInID BIGINT NULL,
  ChargeDateTime DATETIME(3) NULL,
  HasSend INT NULL DEFAULT 0,
  InCanvas_In VARCHAR(255) NULL,
  InCanvas_Out VARCHAR(255) NULL,
  InControllerNo VARCHAR(50) NULL,
  InDateTime DATETIME(3) NULL,
  InLicensePlate VARCHAR(50) NULL,
  OutControllerNo VARCHAR(50) NULL,
  Photo_In VARCHAR(255) NULL,
  Photo_Out VARCHAR(255) NULL,
  UpLoaded INT NULL DEFAULT 0,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_InOutBlackList (
  AUTOID BIGINT NOT NULL AUTO_INCREMENT,
  BlackHintID INT NULL,
  BlackType INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  COperID INT NULL,
  DelDateTime DATETIME(3) NULL,
  DelOperID INT NULL,
  EndDateTime DATETIME(3) NULL,
  IsDelete TINYINT(1) NULL DEFAULT 0,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  PlateNo VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  StartDateTime DATETIME(3) NULL,
  PRIMARY KEY (AUTOID)
);

CREATE TABLE Park_InOutChargeCenter (
  AdjustDiscount TINYINT(1) NULL DEFAULT 0,
  AdjustFact DECIMAL(18,2) NULL DEFAULT 0,
  AdjustFreeType INT NULL,
  AdjustGap DECIMAL(18,2) NULL DEFAULT 0,
  AdjustRcv DECIMAL(18,2) NULL DEFAULT 0,
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  BillSN VARCHAR(50) NULL,
  BusinessNumber VARCHAR(50) NULL,
  CalcChargeType INT NULL,
  CardID VARCHAR(50) NULL,
  CardInId BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  CarType INT NULL,
  CenterCharge TINYINT(1) NULL DEFAULT 0,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  ChargeDateTime DATETIME(3) NULL,
  ChargeInDateTime DATETIME(3) NULL,
  ChargeOutDateTime DATETIME(3) NULL,
  Charger INT NULL,
  ChargeTime BIGINT NULL,
  ChargeType INT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  CustPayType VARCHAR(50) NULL,
  DayCharge DECIMAL(18,2) NULL DEFAULT 0,
  DayChargeTime INT NULL,
  DeviceCharge TINYINT(1) NULL DEFAULT 0,
  Discount DECIMAL(18,2) NULL DEFAULT 0,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  DiscountParktime INT NULL,
  EInvoiceID INT NULL,
  ExchangeId VARCHAR(50) NULL,
  FeiFanCalcCharge TINYINT(1) NULL DEFAULT 0,
  IsFree TINYINT(1) NULL DEFAULT 0,
  MobileChargeType INT NULL,
  NightCharge DECIMAL(18,2) NULL DEFAULT 0,
  NightChargeTime INT NULL,
  OutRemarkID INT NULL,
  ParkTime BIGINT NULL,
  PayDateTime DATETIME(3) NULL,
  PayType INT NULL,
  POSNumber VARCHAR(50) NULL,
  PrintBill TINYINT(1) NULL DEFAULT 0,
  Remark VARCHAR(255) NULL,
  ScoreDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ScoreDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  UpLoaded INT NULL DEFAULT 0,
  UploadStatus INT NULL DEFAULT 0,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_InOutData (
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  CalcChargeType INT NULL,
  CardInOutID BIGINT NULL,
  CardItemId VARCHAR(50) NULL,
  CardMaterial INT NULL,
  CardNo VARCHAR(50) NULL,
  CardTypeItemId VARCHAR(50) NULL,
  CarPlace VARCHAR(50) NULL,
  CarType INT NULL,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  Checked TINYINT(1) NULL DEFAULT 0,
  CounterAct DECIMAL(18,2) NULL DEFAULT 0,
  CustomerCode VARCHAR(50) NULL,
  GroupCardCharge INT NULL,
  HasEdit TINYINT(1) NULL DEFAULT 0,
  HasSend INT NULL DEFAULT 0,
  HWPlate VARCHAR(50) NULL,
  InCarType INT NULL,
  InDateTime DATETIME(3) NULL,
  InDeviceID VARCHAR(50) NULL,
  InOperID VARCHAR(50) NULL,
  InOperName VARCHAR(50) NULL,
  InTypeEvent VARCHAR(50) NULL,
  InTypeID INT NULL,
  InTypeName VARCHAR(50) NULL,
  LeaveDateTime DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  MaxPicUploadStatus INT NULL,
  OpenID VARCHAR(50) NULL,
  OperMemo VARCHAR(255) NULL,
  OutInsert INT NULL,
  OutOperID VARCHAR(50) NULL,
  OutOperName VARCHAR(50) NULL,
  OutTypeEvent VARCHAR(50) NULL,
  OutTypeID INT NULL,
  OutTypeName VARCHAR(50) NULL,
  Park_InDataID BIGINT NULL,
  ParkTime BIGINT NULL,
  PlateColor VARCHAR(50) NULL,
  PlateEditDateTIme DATETIME(3) NULL,
  PlateEditOperID INT NULL,
  PlateNil TINYINT(1) NULL DEFAULT 0,
  PlateOperLog VARCHAR(255) NULL,
  PresentTime BIGINT NULL,
  RecordFlag VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  SecondaryDev INT NULL,
  SecondaryPlate VARCHAR(50) NULL,
  SecondaryRecordCardInId INT NULL,
  SecondaryRecordOut INT NULL,
  SendFlag INT NULL DEFAULT 0,
  TariffID INT NULL,
  ThirdBusinessId VARCHAR(50) NULL,
  UpLoaded INT NULL DEFAULT 0,
  VehicleColor VARCHAR(50) NULL,
  VehicleSize VARCHAR(50) NULL,
  PRIMARY KEY (CardInOutID)
);

CREATE TABLE Park_InOutData2 (
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  CalcChargeType INT NULL,
  CardInOutID BIGINT NULL,
  CardItemId VARCHAR(50) NULL,
  CardMaterial INT NULL,
  CardNo VARCHAR(50) NULL,
  CardTypeItemId VARCHAR(50) NULL,
  CarPlace VARCHAR(50) NULL,
  CarType INT NULL,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  Checked TINYINT(1) NULL DEFAULT 0,
  CounterAct DECIMAL(18,2) NULL DEFAULT 0,
  CustomerCode VARCHAR(50) NULL,
  GroupCardCharge INT NULL,
  HasEdit TINYINT(1) NULL DEFAULT 0,
  HasSend INT NULL DEFAULT 0,
  HWPlate VARCHAR(50) NULL,
  InCarType INT NULL,
  InDateTime DATETIME(3) NULL,
  InDeviceID VARCHAR(50) NULL,
  InOperID VARCHAR(50) NULL,
  InOperName VARCHAR(50) NULL,
  InTypeEvent VARCHAR(50) NULL,
  InTypeID INT NULL,
  InTypeName VARCHAR(50) NULL,
  LeaveDateTime DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  MaxPicUploadStatus INT NULL,
  OpenID VARCHAR(50) NULL,
  OperMemo VARCHAR(255) NULL,
  OutInsert INT NULL,
  OutOperID VARCHAR(50) NULL,
  OutOperName VARCHAR(50) NULL,
  OutTypeEvent VARCHAR(50) NULL,
  OutTypeID INT NULL,
  OutTypeName VARCHAR(50) NULL,
  Park_InDataID BIGINT NULL,
  ParkTime BIGINT NULL,
  PlateColor VARCHAR(50) NULL,
  PlateEditDateTIme DATETIME(3) NULL,
  PlateEditOperID INT NULL,
  PlateNil TINYINT(1) NULL DEFAULT 0,
  PlateOperLog VARCHAR(255) NULL,
  PresentTime BIGINT NULL,
  RecordFlag VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  SecondaryDev INT NULL,
  SecondaryPlate VARCHAR(50) NULL,
  SecondaryRecordCardInId INT NULL,
  SecondaryRecordOut INT NULL,
  SendFlag INT NULL DEFAULT 0,
  TariffID INT NULL,
  ThirdBusinessId VARCHAR(50) NULL,
  UpLoaded INT NULL DEFAULT 0,
  VehicleColor VARCHAR(50) NULL,
  VehicleSize VARCHAR(50) NULL,
  PRIMARY KEY (CardInOutID)
);

CREATE TABLE Park_InOutDataDetail (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  BillSN VARCHAR(50) NULL,
  CardInID BIGINT NULL,
  CardInOutID BIGINT NULL,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  ChargeDateTime DATETIME(3) NULL,
  Charger INT NULL,
  ChargeSeqNo INT NULL,
  ChargeTime BIGINT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  CurrencyID INT NULL,
  Discount DECIMAL(18,2) NULL DEFAULT 0,
  EInvoiceID INT NULL,
  EndDateTime DATETIME(3) NULL,
  ExchangeID VARCHAR(50) NULL,
  HasSend INT NULL DEFAULT 0,
  InCanvas_In VARCHAR(255) NULL,
  InCanvas_Out VARCHAR(255) NULL,
  InControlAddr INT NULL,
  InControllerNo VARCHAR(50) NULL,
  InDateTime DATETIME(3) NULL,
  InLicensePlate VARCHAR(50) NULL,
  InOutFlag INT NULL,
  InOutPLCType INT NULL,
  InPLCType INT NULL,
  InRemark VARCHAR(255) NULL,
  IsCenterCharge TINYINT(1) NULL DEFAULT 0,
  IsFree TINYINT(1) NULL DEFAULT 0,
  IsHandIn TINYINT(1) NULL DEFAULT 0,
  IsHandOut TINYINT(1) NULL DEFAULT 0,
  IsOffLineIn TINYINT(1) NULL DEFAULT 0,
  IsOffLineOut TINYINT(1) NULL DEFAULT 0,
  IsOwner TINYINT(1) NULL DEFAULT 0,
  IsRecgPlateIn TINYINT(1) NULL DEFAULT 0,
  IsRecgPlateOut TINYINT(1) NULL DEFAULT 0,
  OrderNo VARCHAR(50) NULL,
  OutControlAddr INT NULL,
  OutControllerNo VARCHAR(50) NULL,
  OutDateTime DATETIME(3) NULL,
  OutLicensePlate VARCHAR(50) NULL,
  OutRemark VARCHAR(255) NULL,
  OutRemarkID INT NULL,
  Park_InDataDetailID BIGINT NULL,
  ParkTime BIGINT NULL,
  PAutoID BIGINT NULL,
  PayCardNo VARCHAR(50) NULL,
  PayStatus INT NULL,
  PayType INT NULL,
  Photo_Certificate VARCHAR(255) NULL,
  Photo_In VARCHAR(255) NULL,
  Photo_Out VARCHAR(255) NULL,
  PhotoIsDel TINYINT(1) NULL DEFAULT 0,
  PhotoIsSaveLocal TINYINT(1) NULL DEFAULT 0,
  PlatePhoto_In VARCHAR(255) NULL,
  PlatePhoto_Out VARCHAR(255) NULL,
  PresentTime BIGINT NULL,
  PsamCardNo VARCHAR(50) NULL,
  RecordType INT NULL,
  Remark VARCHAR(255) NULL,
  SendFlag INT NULL DEFAULT 0,
  StDateTime DATETIME(3) NULL,
  TollID BIGINT NULL,
  UpLoaded INT NULL DEFAULT 0,
  Watch_In INT NULL,
  Watch_Out INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_InOutDataDetail2 (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  BillSN VARCHAR(50) NULL,
  CardInID BIGINT NULL,
  CardInOutID BIGINT NULL,
  Charge DECIMAL(18,2) NULL DEFAULT 0,
  ChargeDateTime DATETIME(3) NULL,
  Charger INT NULL,
  ChargeSeqNo INT NULL,
  ChargeTime BIGINT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  CurrencyID INT NULL,
  Discount DECIMAL(18,2) NULL DEFAULT 0,
  EInvoiceID INT NULL,
  EndDateTime DATETIME(3) NULL,
  ExchangeID VARCHAR(50) NULL,
  HasSend INT NULL DEFAULT 0,
  InCanvas_In VARCHAR(255) NULL,
  InCanvas_Out VARCHAR(255) NULL,
  InControlAddr INT NULL,
  InControllerNo VARCHAR(50) NULL,
  InDateTime DATETIME(3) NULL,
  InLicensePlate VARCHAR(50) NULL,
  InOutFlag INT NULL,
  InOutPLCType INT NULL,
  InPLCType INT NULL,
  InRemark VARCHAR(255) NULL,
  IsCenterCharge TINYINT(1) NULL DEFAULT 0,
  IsFree TINYINT(1) NULL DEFAULT 0,
  IsHandIn TINYINT(1) NULL DEFAULT 0,
  IsHandOut TINYINT(1) NULL DEFAULT 0,
  IsOffLineIn TINYINT(1) NULL DEFAULT 0,
  IsOffLineOut TINYINT(1) NULL DEFAULT 0,
  IsOwner TINYINT(1) NULL DEFAULT 0,
  IsRecgPlateIn TINYINT(1) NULL DEFAULT 0,
  IsRecgPlateOut TINYINT(1) NULL DEFAULT 0,
  OrderNo VARCHAR(50) NULL,
  OutControlAddr INT NULL,
  OutControllerNo VARCHAR(50) NULL,
  OutDateTime DATETIME(3) NULL,
  OutLicensePlate VARCHAR(50) NULL,
  OutRemark VARCHAR(255) NULL,
  OutRemarkID INT NULL,
  Park_InDataDetailID BIGINT NULL,
  ParkTime BIGINT NULL,
  PAutoID BIGINT NULL,
  PayCardNo VARCHAR(50) NULL,
  PayStatus INT NULL,
  PayType INT NULL,
  Photo_Certificate VARCHAR(255) NULL,
  Photo_In VARCHAR(255) NULL,
  Photo_Out VARCHAR(255) NULL,
  PhotoIsDel TINYINT(1) NULL DEFAULT 0,
  PhotoIsSaveLocal TINYINT(1) NULL DEFAULT 0,
  PlatePhoto_In VARCHAR(255) NULL,
  PlatePhoto_Out VARCHAR(255) NULL,
  PresentTime BIGINT NULL,
  PsamCardNo VARCHAR(50) NULL,
  RecordType INT NULL,
  Remark VARCHAR(255) NULL,
  SendFlag INT NULL DEFAULT 0,
  StDateTime DATETIME(3) NULL,
  TollID BIGINT NULL,
  UpLoaded INT NULL DEFAULT 0,
  Watch_In INT NULL,
  Watch_Out INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_LastWaitPay (
  CalcId BIGINT NULL,
  CalcTime DATETIME(3) NULL,
  CardInID BIGINT NULL,
  ControllerNo VARCHAR(50) NULL,
  DeviceID INT NULL,
  LicensePlate VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_LcdRedEnvelope (
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  BillNo VARCHAR(50) NULL,
  CalcId BIGINT NULL,
  CardInOutId BIGINT NULL,
  ControllerNo VARCHAR(50) NULL,
  CreateDate DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  LicensePlate VARCHAR(50) NULL,
  OrderNo VARCHAR(50) NULL,
  ReceiveDate DATETIME(3) NULL,
  RecordType INT NULL,
  RedEnvelopeUrl VARCHAR(255) NULL,
  UrlCreateDate DATETIME(3) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_LcdStatusInfo (
  AutoID INT NOT NULL AUTO_INCREMENT,
  ComNo VARCHAR(50) NULL,
  ControllerNo VARCHAR(50) NULL,
  CreateDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  CurrentState INT NULL,
  DevType SMALLINT NULL,
  Event SMALLINT NULL,
  EventResult SMALLINT NULL,
  OperTime DATETIME(3) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_LockCar (
  ConfirmDate DATETIME(3) NULL,
  LicensePlate VARCHAR(50) NULL,
  LockDate DATETIME(3) NULL,
  Status INT NULL,
  UnlockDate DATETIME(3) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_ManualOpen (
  AutoID INT NOT NULL AUTO_INCREMENT,
  ControllerNo VARCHAR(50) NULL,
  NearLicensePlate VARCHAR(50) NULL,
  NearPhoto_Out VARCHAR(255) NULL,
  OccurDateTime DATETIME(3) NULL,
  OperName VARCHAR(50) NULL,
  OperType INT NULL,
  Photo VARCHAR(255) NULL,
  Remark VARCHAR(255) NULL,
  UploadStatus INT NULL DEFAULT 0,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_MonthlyCardOnlinePay (
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  Mobile VARCHAR(50) NULL,
  Name VARCHAR(50) NULL,
  UploadStatus INT NULL DEFAULT 0,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_MonthlyCharge (
  Account VARCHAR(50) NULL,
  BankID INT NULL,
  Berth INT NULL,
  BillSN VARCHAR(50) NULL,
  CardNo VARCHAR(50) NULL,
  CardSiteID INT NULL,
  Charger INT NULL,
  ChargeSiteID INT NULL,
  ChargeType INT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  CurBasementExpiry DATETIME(3) NULL,
  CurExpiry DATETIME(3) NULL,
  CurrencyID INT NULL,
  EffectiveTimes VARCHAR(50) NULL,
  EInvoiceID INT NULL,
  GiftMonth INT NULL,
  HasSend INT NULL DEFAULT 0,
  Invoice INT NULL,
  IsBack TINYINT(1) NULL DEFAULT 0,
  LicensePlateNo VARCHAR(50) NULL,
  MonthlyChargeID BIGINT NOT NULL AUTO_INCREMENT,
  OperName VARCHAR(50) NULL,
  Paicl DECIMAL(18,2) NULL DEFAULT 0,
  ParkCardTypeID INT NULL,
  PayDateTime DATETIME(3) NULL,
  PayDay DECIMAL(18,2) NULL DEFAULT 0,
  Payer VARCHAR(50) NULL,
  PayerDeptID INT NULL,
  PayerDeptName VARCHAR(50) NULL,
  PayerID INT NULL,
  PayerPerNo VARCHAR(50) NULL,
  PaymentType INT NULL,
  PayMonth INT NULL,
  PayType INT NULL,
  PayTypeId INT NULL,
  PreExpiry DATETIME(3) NULL,
  Preferential INT NULL,
  PrvBasementExpiry DATETIME(3) NULL,
  Receivable DECIMAL(18,2) NULL DEFAULT 0,
  Remark VARCHAR(255) NULL,
  Source VARCHAR(50) NULL,
  UploadStatus INT NULL DEFAULT 0,
  WorkStationName VARCHAR(50) NULL,
  PRIMARY KEY (MonthlyChargeID)
);

CREATE TABLE Park_MonthTariff (
  CarTypeID INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  Charge INT NULL,
  Remark VARCHAR(255) NULL,
  TariffID SMALLINT NOT NULL AUTO_INCREMENT,
  TariffName VARCHAR(50) NULL,
  PRIMARY KEY (TariffID)
);

CREATE TABLE Park_NopswPayCar (
  CrateDateTime DATETIME(3) NULL,
  EditDateTime DATETIME(3) NULL,
  payMethod INT NULL,
  PayStatus INT NULL,
  PlateColor VARCHAR(50) NULL,
  PlateNo VARCHAR(50) NULL,
  SignStatus INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_OtherSysDiscount (
  CardId VARCHAR(50) NULL,
  CardInID BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  ChargeDateTime DATETIME(3) NULL,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  DiscountTime INT NULL,
  Remark VARCHAR(255) NULL,
  Used TINYINT(1) NULL DEFAULT 0,
  WorkstationNo VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_OutRemark (
  OutRemark VARCHAR(255) NULL,
  Remark VARCHAR(255) NULL
);

CREATE TABLE Park_OutTollData (
  BarCode VARCHAR(50) NULL
);

CREATE TABLE Park_PrintBarcodeDiscount (
  BusinessId INT NULL,
  DiscountId INT NULL,
  EveryDayMaxNo INT NULL,
  ExpiryDate DATETIME(3) NULL,
  OperId INT NULL,
  PrintDate DATETIME(3) NULL,
  PrintTotalPage INT NULL,
  SpaceDay INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_Recharge (
  ActualMoney DECIMAL(18,2) NULL DEFAULT 0,
  AfterMoney DECIMAL(18,2) NULL DEFAULT 0,
  BeforeMoney DECIMAL(18,2) NULL DEFAULT 0,
  BuildDateTime DATETIME(3) NULL,
  BuildMoney DECIMAL(18,2) NULL DEFAULT 0,
  BuildType INT NULL,
  CardNo VARCHAR(50) NULL,
  Charger INT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  PaymentType INT NULL,
  PresentMoney DECIMAL(18,2) NULL DEFAULT 0,
  RechargeMemo VARCHAR(255) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_RechargeBalance (
  Balance DECIMAL(18,2) NULL DEFAULT 0,
  BalanceDatetime DATETIME(3) NULL,
  CardNo VARCHAR(50) NULL,
  CarTypeId INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_ScoreData (
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  CardID VARCHAR(50) NULL,
  CardNo VARCHAR(50) NULL,
  companyNo VARCHAR(50) NULL,
  dayPaySum DECIMAL(18,2) NULL DEFAULT 0,
  dayPayTime INT NULL,
  ExchangeCharge DECIMAL(18,2) NULL DEFAULT 0,
  ExchangeParktime INT NULL,
  inputStr VARCHAR(255) NULL,
  nightPaySum DECIMAL(18,2) NULL DEFAULT 0,
  nightPayTime INT NULL,
  OperId INT NULL,
  OrderNo VARCHAR(50) NULL,
  orderTime VARCHAR(50) NULL,
  payNo VARCHAR(50) NULL,
  RealAmount DECIMAL(18,2) NULL DEFAULT 0,
  ScoreCardId VARCHAR(50) NULL,
  ScorecardType INT NULL,
  Used TINYINT(1) NULL DEFAULT 0,
  UseScore INT NULL,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_SelfChargeRecord (
  CardId VARCHAR(50) NULL,
  CardNo VARCHAR(50) NULL,
  Memo VARCHAR(255) NULL,
  Park_InDatadetailAutoID BIGINT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_SelfServiceWorkStation (
  Addr INT NULL,
  ATMID INT NULL,
  AudioIP VARCHAR(50) NULL,
  AudioPort INT NULL,
  CardTimeOut INT NULL,
  Cash_In_05 INT NULL,
  Cash_In_1 INT NULL,
  Cash_In_10 INT NULL,
  Cash_In_100 INT NULL,
  Cash_In_2 INT NULL,
  Cash_In_20 INT NULL,
  Cash_In_5 INT NULL,
  Cash_In_50 INT NULL,
  Cash_In_U INT NULL,
  Cash_Out_05 INT NULL,
  Cash_Out_1 INT NULL,
  Cash_Out_10 INT NULL,
  Cash_Out_100 INT NULL,
  Cash_Out_2 INT NULL,
  Cash_Out_20 INT NULL,
  Cash_Out_5 INT NULL,
  Cash_Out_50 INT NULL,
  Cash_Out_L_1 INT NULL,
  Cash_Out_L_10 INT NULL,
  Cash_Out_L_20 INT NULL,
  Cash_Out_L_5 INT NULL,
  Cash_Out_L_50 INT NULL,
  Cash_Out_U_1 INT NULL,
  Cash_Out_U_10 INT NULL,
  Cash_Out_U_20 INT NULL,
  Cash_Out_U_5 INT NULL,
  Cash_Out_U_50 INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  ChargeWorkStationNo VARCHAR(50) NULL,
  Coin_In_05 INT NULL,
  Coin_In_1 INT NULL,
  Coin_Out_05 INT NULL,
  Coin_Out_1 INT NULL,
  Coin_Out_1_Box1 INT NULL,
  Coin_Out_1_Box2 INT NULL,
  Coin_Out_L_05 INT NULL,
  Coin_Out_L_1 INT NULL,
  Coin_Out_U_05 INT NULL,
  Coin_Out_U_1 INT NULL,
  COperID INT NULL,
  CurrentState INT NULL,
  DeviceID INT NULL,
  Footer VARCHAR(255) NULL,
  Header VARCHAR(255) NULL,
  IP VARCHAR(50) NULL,
  IsToll TINYINT(1) NULL DEFAULT 0,
  LMCheckStatusDateTime DATETIME(3) NULL,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  MaxAlertValue_05 INT NULL,
  MaxAlertValue_1 INT NULL,
  MinAlertValue_05 INT NULL,
  MinAlertValue_1 INT NULL,
  PlatePrefix VARCHAR(50) NULL,
  ReaderType INT NULL,
  Remark VARCHAR(255) NULL,
  ReserveMoneyFiveAngle DECIMAL(18,2) NULL DEFAULT 0,
  ReserveMoneyOne DECIMAL(18,2) NULL DEFAULT 0,
  SiteID INT NULL,
  TollOperID INT NULL,
  VerNumber VARCHAR(50) NULL,
  WorkName VARCHAR(50) NULL,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (WorkStationNo)
);

CREATE TABLE Park_ShoppingBill (
  BarCode VARCHAR(50) NULL,
  BusinessID INT NULL,
  CalcAmount DECIMAL(18,2) NULL DEFAULT 0,
  CalcDateTime DATETIME(3) NULL,
  CalcFlag INT NULL,
  CardID VARCHAR(50) NULL,
  CardNo VARCHAR(50) NULL,
  ChargeSeqNo INT NULL,
  DiscountID INT NULL,
  OrderNo VARCHAR(50) NULL,
  RealAmount DECIMAL(18,2) NULL DEFAULT 0,
  RecordType INT NULL,
  ShoppingBillID BIGINT NOT NULL AUTO_INCREMENT,
  ShoppingBillNumber VARCHAR(50) NULL,
  ShoppingDateTime DATETIME(3) NULL,
  ShoppingDevID INT NULL,
  ShoppingMoney DECIMAL(18,2) NULL DEFAULT 0,
  SourceFlag INT NULL,
  Used TINYINT(1) NULL DEFAULT 0,
  UseDatetime DATETIME(3) NULL,
  UsedType INT NULL,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (ShoppingBillID)
);

CREATE TABLE Park_TariffM (
  AreaNo VARCHAR(50) NULL,
  CarType INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  ChargeMode INT NULL,
  Generated TINYINT(1) NULL DEFAULT 0,
  IsOverDay INT NULL,
  LMDateTime DATETIME(3) NULL,
  MaxCharge INT NULL,
  Midnight DATETIME(3) NULL,
  Remark VARCHAR(255) NULL,
  StayOver INT NULL,
  TariffID SMALLINT NOT NULL AUTO_INCREMENT,
  TimeJumpMode INT NULL,
  PRIMARY KEY (TariffID)
);

CREATE TABLE Park_TollData (
  BarCode VARCHAR(50) NULL,
  BusinessID INT NULL,
  CalcAmount DECIMAL(18,2) NULL DEFAULT 0,
  CalcDateTime DATETIME(3) NULL,
  CardID VARCHAR(50) NULL,
  CardInID BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  ChargeSeqNo INT NULL,
  DiscountID INT NULL,
  LicensePlate VARCHAR(50) NULL,
  operId INT NULL,
  RealAmount DECIMAL(18,2) NULL DEFAULT 0,
  RecordType INT NULL,
  TollDateTime DATETIME(3) NULL,
  TollDevID INT NULL,
  TollID BIGINT NOT NULL AUTO_INCREMENT,
  Used TINYINT(1) NULL DEFAULT 0,
  UsedType INT NULL,
  WorkStationNo VARCHAR(50) NULL,
  WritecardTime DATETIME(3) NULL,
  PRIMARY KEY (TollID)
);

CREATE TABLE Park_TollDevice (
  Address INT NULL,
  BusinessID INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  Channel VARCHAR(50) NULL,
  CommType INT NULL,
  COperID INT NULL,
  DeviceID INT NULL,
  DeviceName VARCHAR(50) NULL,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  Remark VARCHAR(255) NULL,
  SiteID INT NULL,
  TollDevID INT NULL,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (TollDevID)
);

CREATE TABLE Park_UserGroupM (
  GroupBerth INT NULL,
  GroupID INT NULL,
  GroupName VARCHAR(50) NULL,
  GroupTypeID INT NULL,
  MaxChargeOfMonth INT NULL,
  Remark VARCHAR(255) NULL,
  PRIMARY KEY (GroupID)
);

CREATE TABLE Park_WaitPost (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  CalcType INT NULL,
  CardID VARCHAR(50) NULL,
  CardInID BIGINT NULL,
  CardNo VARCHAR(50) NULL,
  CarType INT NULL,
  ChargeDateTime DATETIME(3) NULL,
  Charger INT NULL,
  ChargeSeqNo INT NULL,
  ChargeTime INT NULL,
  ChargeWorkStationNo VARCHAR(50) NULL,
  Discount DECIMAL(18,2) NULL DEFAULT 0,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  EndDateTime DATETIME(3) NULL,
  InDateTime DATETIME(3) NULL,
  InLicensePlate VARCHAR(50) NULL,
  OrderNo VARCHAR(50) NULL,
  OtherDiscount DECIMAL(18,2) NULL DEFAULT 0,
  OtherDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  OutDateTime DATETIME(3) NULL,
  PayType INT NULL,
  ScoreDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ScoreDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscount DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingBillDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  StDateTime DATETIME(3) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Park_WorkStation (
  AutoRecognise INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  CentralAddr VARCHAR(50) NULL,
  COperID INT NULL,
  DeviceID INT NULL,
  FileServer VARCHAR(255) NULL,
  FullName VARCHAR(50) NULL,
  GPSCOM VARCHAR(50) NULL,
  HasGPS TINYINT(1) NULL DEFAULT 0,
  KioskNo VARCHAR(50) NULL,
  LMDateTime DATETIME(3) NULL,
  LMOperID INT NULL,
  LoginName VARCHAR(50) NULL,
  LoginPassword VARCHAR(50) NULL,
  MajorRServer VARCHAR(50) NULL,
  MappedDirectory VARCHAR(255) NULL,
  MCEntranceCompare INT NULL,
  MCExitCompare INT NULL,
  MinorRServer VARCHAR(50) NULL,
  PayTerm INT NULL,
  PCNo VARCHAR(50) NULL,
  PhotoNetSave INT NULL,
  PhotoPCIP VARCHAR(50) NULL,
  RecogniseCount INT NULL,
  RecogniseMode INT NULL,
  RecogniseSever TINYINT(1) NULL DEFAULT 0,
  Remark VARCHAR(255) NULL,
  StartDate DATETIME(3) NULL,
  StartUI INT NULL,
  Status INT NULL,
  VideoReserveDay INT NULL,
  WorkStationNo VARCHAR(50) NULL,
  WorkStationType INT NULL,
  WSWorkMode INT NULL,
  PRIMARY KEY (WorkStationNo)
);

CREATE TABLE Park_YC_Discount (
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  BusinessID INT NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  Comment VARCHAR(255) NULL,
  COperID INT NULL,
  DiscountID INT NULL,
  EndTime DATETIME(3) NULL,
  InOutID BIGINT NULL,
  LicensePlate VARCHAR(50) NULL,
  MDateTime DATETIME(3) NULL,
  Mobile VARCHAR(50) NULL,
  MOperID INT NULL,
  Name VARCHAR(50) NULL,
  OnlyOne TINYINT(1) NULL DEFAULT 0,
  StartTime DATETIME(3) NULL,
  Status INT NULL,
  UsedTime DATETIME(3) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pay_EInvoice (
  Account VARCHAR(50) NULL,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  CreateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  EInvoiceCode VARCHAR(50) NULL,
  EInvoiceID BIGINT NOT NULL AUTO_INCREMENT,
  EInvoiceNumber VARCHAR(50) NULL,
  EInvoiceType VARCHAR(50) NULL,
  Email VARCHAR(255) NULL,
  Gfdzdh VARCHAR(255) NULL,
  Gfmc VARCHAR(50) NULL,
  Gfnsrsbh VARCHAR(50) NULL,
  Gfyhmczh VARCHAR(255) NULL,
  OtherEInvoiceID VARCHAR(50) NULL,
  Phone VARCHAR(50) NULL,
  PlatformType INT NULL,
  Remark VARCHAR(255) NULL,
  Status INT NULL,
  TaxDiskType INT NULL,
  TaxType INT NULL,
  UpdateTime DATETIME(3) NULL,
  URL VARCHAR(255) NULL,
  UserID INT NULL,
  Xfmc VARCHAR(50) NULL,
  Xfnsrsbh VARCHAR(50) NULL,
  PRIMARY KEY (EInvoiceID)
);

CREATE TABLE Pay_EInvoiceGoods (
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  Code VARCHAR(50) NULL,
  EInvoiceID BIGINT NULL,
  Model VARCHAR(50) NULL,
  Name VARCHAR(50) NULL,
  TaxAmount DECIMAL(18,2) NULL DEFAULT 0,
  TaxRate DECIMAL(18,2) NULL DEFAULT 0,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pay_Order (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  AfterAmount DECIMAL(18,2) NULL DEFAULT 0,
  Alipay VARCHAR(128) NULL,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  BarCode VARCHAR(50) NULL,
  BeforeAmount DECIMAL(18,2) NULL DEFAULT 0,
  CardID VARCHAR(50) NULL,
  CardInId BIGINT NULL,
  CardMaterial INT NULL,
  CardNo VARCHAR(50) NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  ChargeSeqNo INT NULL,
  ChargeStartTime DATETIME(3) NULL,
  ChargeType INT NULL,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  EInvoiceID INT NULL,
  GroupID INT NULL,
  InDate DATETIME(3) NULL,
  IsGroupCharge TINYINT(1) NULL DEFAULT 0,
  LicensePlate VARCHAR(50) NULL,
  NoticeParkResult INT NULL,
  NoticeParkTime DATETIME(3) NULL,
  OperID INT NULL,
  OrderNo VARCHAR(32) NULL,
  OutDate DATETIME(3) NULL,
  PayDateTime DATETIME(3) NULL,
  PaymentPlatformDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  PayMonth INT NULL,
  PayRequestNum INT NULL,
  PayRequestSource INT NULL,
  PayType INT NULL,
  PresentAmount DECIMAL(18,2) NULL DEFAULT 0,
  PurposeType INT NULL,
  Remark VARCHAR(255) NULL,
  ScoreMoney DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingMoney DECIMAL(18,2) NULL DEFAULT 0,
  SourceFlag INT NULL,
  Status INT NULL,
  Trade_No VARCHAR(64) NULL,
  Trade_Time DATETIME(3) NULL,
  UploadStatus INT NULL DEFAULT 0,
  VoucherType INT NULL,
  WorkStationNo VARCHAR(50) NULL,
  PRIMARY KEY (OrderNo)
);

CREATE TABLE Pay_OrderHistory (
  Aeceivable DECIMAL(18,2) NULL DEFAULT 0,
  AfterAmount DECIMAL(18,2) NULL DEFAULT 0,
  Alipay VARCHAR(128) NULL,
  Amount DECIMAL(18,2) NULL DEFAULT 0,
  AreaID INT NULL,
  BarCode VARCHAR(50) NULL,
  BeforeAmount DECIMAL(18,2) NULL DEFAULT 0,
  CardID VARCHAR(50) NULL,
  CardInId BIGINT NULL,
  CardMaterial INT NULL,
  CardNo VARCHAR(50) NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  ChargeSeqNo INT NULL,
  ChargeStartTime DATETIME(3) NULL,
  ChargeType INT NULL,
  DiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  EInvoiceID INT NULL,
  GroupID INT NULL,
  InDate DATETIME(3) NULL,
  IsGroupCharge TINYINT(1) NULL DEFAULT 0,
  LicensePlate VARCHAR(50) NULL,
  NoticeParkResult INT NULL,
  NoticeParkTime DATETIME(3) NULL,
  OperID INT NULL,
  OrderNo VARCHAR(32) NULL,
  OutDate DATETIME(3) NULL,
  PaymentPlatformDiscountMoney DECIMAL(18,2) NULL DEFAULT 0,
  PayMonth INT NULL,
  PayRequestNum INT NULL,
  PayRequestSource INT NULL,
  PayType INT NULL,
  PresentAmount DECIMAL(18,2) NULL DEFAULT 0,
  PurposeType INT NULL,
  Remark VARCHAR(255) NULL,
  ScoreMoney DECIMAL(18,2) NULL DEFAULT 0,
  ShoppingMoney DECIMAL(18,2) NULL DEFAULT 0,
  SourceFlag INT NULL,
  Status INT NULL,
  Trade_No VARCHAR(64) NULL,
  Trade_Time DATETIME(3) NULL,
  UploadStatus INT NULL DEFAULT 0,
  VoucherType INT NULL,
  WorkStationNo VARCHAR(50) NULL
);

CREATE TABLE Pay_RedEInvoice (
  eInvoiceID INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_AreaInfo (
  AreaName VARCHAR(50) NULL,
  AreaNo VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  MapNo VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_BarcodeToElevator (
  BarcodeNo VARCHAR(50) NULL,
  Elevatorno VARCHAR(50) NULL,
  LinePath VARCHAR(255) NULL
);

CREATE TABLE PLS_BarcodeToGroup (
  barcodeno VARCHAR(50) NULL,
  GroupNo VARCHAR(50) NULL,
  LinePath VARCHAR(255) NULL
);

CREATE TABLE PLS_BarcodeToParkLot (
  barcodeno VARCHAR(50) NULL,
  LinePath VARCHAR(255) NULL,
  lotnoid VARCHAR(50) NULL
);

CREATE TABLE PLS_Category (
  AUTOID BIGINT NOT NULL AUTO_INCREMENT,
  Code VARCHAR(50) NULL,
  FullName VARCHAR(50) NULL,
  PID INT NULL,
  PRIMARY KEY (AUTOID)
);

CREATE TABLE PLS_Elevator (
  Elevatorno VARCHAR(50) NULL,
  EndOpenTime VARCHAR(50) NULL,
  FullName VARCHAR(50) NULL,
  StartOpenTime VARCHAR(50) NULL
);

CREATE TABLE PLS_ElevatorToGroup (
  Elevatorno VARCHAR(50) NULL,
  GroupNo VARCHAR(50) NULL,
  LinePath VARCHAR(255) NULL,
  mapno VARCHAR(50) NULL
);

CREATE TABLE PLS_ElevatorToParkLot (
  Elevatorno VARCHAR(50) NULL,
  LinePath VARCHAR(255) NULL,
  LotNoID VARCHAR(50) NULL,
  mapno VARCHAR(50) NULL
);

CREATE TABLE PLS_LEDINFO (
  Angle INT NULL,
  ArrowAction INT NULL,
  ArrowAspect INT NULL,
  ArrowColor INT NULL,
  ArrowToLeft INT NULL,
  LEDNAME VARCHAR(50) NULL,
  LEDNO VARCHAR(50) NULL,
  LedType INT NULL,
  LedX INT NULL,
  LedY INT NULL,
  leftShow VARCHAR(255) NULL,
  MoveSpeed INT NULL,
  NodeNo VARCHAR(50) NULL,
  NodePlace INT NULL,
  RemainCarNum INT NULL,
  rightShow VARCHAR(255) NULL,
  AutoId INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoId)
);

CREATE TABLE PLS_List (
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  CID INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_MapInfo (
  MapNo VARCHAR(50) NULL,
  PID INT NULL
);

CREATE TABLE PLS_NetMapObject (
  MapNo VARCHAR(50) NULL,
  NetMapObjectNo VARCHAR(50) NULL
);

CREATE TABLE PLS_ParkingLightInfo (
  ParkingLightName VARCHAR(50) NULL,
  ParkingLightNo VARCHAR(50) NULL
);

CREATE TABLE PLS_ParkLotGroupHisStatus (
  GroupNo VARCHAR(50) NULL,
  InDate DATETIME(3) NULL,
  InImgDataPath VARCHAR(255) NULL,
  LicensePlateNo VARCHAR(50) NULL,
  OutDate DATETIME(3) NULL,
  OutImgDataPath VARCHAR(255) NULL,
  Status INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_ParkLotGroupInfo (
  AreaNo VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  GroupName VARCHAR(50) NULL,
  GroupNo VARCHAR(50) NULL,
  MapNo VARCHAR(50) NULL,
  RelationParkLot VARCHAR(255) NULL,
  X INT NULL,
  Y INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_ParkLotGroupStatus (
  GroupNo VARCHAR(50) NULL,
  ImgDataPath VARCHAR(255) NULL,
  InDate DATETIME(3) NULL,
  LicensePlateNo VARCHAR(50) NULL,
  Status INT NULL
);

CREATE TABLE PLS_ParkLotInfo (
  AreaNo VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  MapNo VARCHAR(50) NULL,
  ParkLotAngle INT NULL,
  ParkLotHeight INT NULL,
  ParkLotName VARCHAR(50) NULL,
  ParkLotNo VARCHAR(50) NULL,
  ParkLotWidth INT NULL,
  ParkLotX INT NULL,
  ParkLotY INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_ParkLotLed (
  LedNo VARCHAR(50) NULL,
  ParkLotNo VARCHAR(50) NULL
);

CREATE TABLE PLS_ParkLotStatus (
  ParkLotNo VARCHAR(50) NULL,
  Status INT NULL
);

CREATE TABLE PLS_ParkLotStatus_Change (
  ImgDataPath VARCHAR(255) NULL,
  InDate DATETIME(3) NULL,
  LicensePlateNo VARCHAR(50) NULL,
  ParkLotNo VARCHAR(50) NULL,
  PrevInDate DATETIME(3) NULL,
  PrevStatus INT NULL,
  SendStatus INT NULL DEFAULT 0,
  Status INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_ParkLotStatus_ChangeEx (
  ChangeDate DATETIME(3) NULL,
  CreateDate DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  ImageUrl VARCHAR(255) NULL,
  ParkLotNo VARCHAR(50) NULL,
  PlateNo VARCHAR(50) NULL,
  PrevInDate DATETIME(3) NULL,
  PrevOutDate DATETIME(3) NULL,
  SendStatus INT NULL DEFAULT 0,
  Status INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE PLS_ParkLotStatus_Fix (
  ImgDataPath VARCHAR(255) NULL,
  InDate DATETIME(3) NULL,
  LicensePlateNo VARCHAR(50) NULL,
  ParkLotNo VARCHAR(50) NULL,
  Status INT NULL
);

CREATE TABLE PLS_ReportLog (
  InDate DATETIME(3) NULL,
  ParkLotNo VARCHAR(50) NULL,
  Status INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pub_CardInfo (
  CardID VARCHAR(50) NULL,
  CardMaterial INT NULL,
  CardNo VARCHAR(50) NULL,
  CardStatus INT NULL,
  ExpiryDateTime DATETIME(3) NULL,
  IssueDateTime DATETIME(3) NULL,
  NumNo VARCHAR(50) NULL,
  RelateCardID VARCHAR(50) NULL,
  RelateCardNo VARCHAR(50) NULL,
  StartDateTime DATETIME(3) NULL,
  UserNo VARCHAR(50) NULL,
  PRIMARY KEY (CardNo)
);

CREATE TABLE Pub_ExamineCompany (
  AutoID INT NOT NULL AUTO_INCREMENT,
  FullName VARCHAR(50) NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pub_FaceEnroll (
  CardID VARCHAR(50) NULL,
  CardType SMALLINT NULL,
  CertificationType SMALLINT NULL,
  FaceFeature LONGTEXT NULL,
  FaceImgData LONGTEXT NULL,
  Gender SMALLINT NULL,
  IDCard VARCHAR(50) NULL,
  IsBlack TINYINT(1) NULL DEFAULT 0,
  MobileNo VARCHAR(50) NULL,
  RegisterTime DATETIME(3) NULL,
  Remark VARCHAR(255) NULL,
  Status SMALLINT NULL,
  UserName VARCHAR(50) NULL,
  UserNo VARCHAR(50) NULL,
  UUID VARCHAR(50) NULL
);

CREATE TABLE Pub_FaceGrant (
  AllGrant TINYINT(1) NULL DEFAULT 0,
  ExpiryTime DATETIME(3) NULL,
  GrantID INT NULL,
  GrantStr VARCHAR(255) NULL,
  IsDeliverToFace VARCHAR(10) NULL,
  ModuleType VARCHAR(10) NULL,
  StartTime DATETIME(3) NULL,
  UUID VARCHAR(50) NULL
);

CREATE TABLE Pub_GuestInfo (
  GuestName VARCHAR(50) NULL,
  IdentityNo VARCHAR(50) NULL,
  IdentityType INT NULL,
  IsBlack TINYINT(1) NULL DEFAULT 0,
  Mobile VARCHAR(50) NULL,
  AutoID INT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pub_GuestOrder (
  CallBackStatus INT NULL DEFAULT 0,
  CreateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  LogoutTime DATETIME(3) NULL,
  OrderNo VARCHAR(50) NOT NULL,
  Status INT NULL DEFAULT 0,
  UserID INT NULL,
  PRIMARY KEY (OrderNo)
);

CREATE TABLE Pub_HR_Dept (
  deptid INT NULL,
  deptname VARCHAR(50) NULL
);

CREATE TABLE Pub_HR_User (
  Birthday DATETIME(3) NULL,
  CompanyAddr VARCHAR(255) NULL,
  CompanyName VARCHAR(50) NULL,
  CompanyPCode VARCHAR(50) NULL,
  CreateDate DATETIME(3) NULL,
  deptid INT NULL,
  DutyID INT NULL,
  Email VARCHAR(50) NULL,
  FstName VARCHAR(50) NULL,
  Gender INT NULL,
  HomeAddr VARCHAR(255) NULL,
  HomePCode VARCHAR(50) NULL,
  HomePhone VARCHAR(50) NULL,
  IdentityNo VARCHAR(50) NULL,
  IdentityType VARCHAR(50) NULL,
  IdentityTypeID INT NULL,
  Mobile VARCHAR(50) NULL,
  OfficePhone VARCHAR(50) NULL,
  PositionID INT NULL,
  Remark VARCHAR(255) NULL,
  RoomID INT NULL,
  SndName VARCHAR(50) NULL,
  SOSAddr VARCHAR(255) NULL,
  SOSName VARCHAR(50) NULL,
  SOSPhone VARCHAR(50) NULL,
  Status INT NULL,
  UpdateDate DATETIME(3) NULL,
  UserNo VARCHAR(50) NULL
);

CREATE TABLE Pub_CloudAsyncNotice (
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  NoticeKey VARCHAR(50) NOT NULL,
  NoticeType INT NOT NULL,
  NoticeContent VARCHAR(255) NULL,
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pub_Device (
  DeviceID INT NOT NULL AUTO_INCREMENT,
  DeviceName VARCHAR(50) NULL,
  DeviceType INT NULL,
  IpAddress VARCHAR(50) NULL,
  Remark VARCHAR(255) NULL,
  IsDeleted BIT NOT NULL DEFAULT 0,
  PRIMARY KEY (DeviceID)
);

CREATE TABLE Pub_MonNotice (
  CDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  Description VARCHAR(255) NULL,
  DevNo VARCHAR(50) NULL,
  Flag INT NULL,
  Type INT NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pub_Operator (
  CardID VARCHAR(50) NULL,
  OperID INT NULL,
  OperName VARCHAR(50) NULL,
  OperNo VARCHAR(50) NULL,
  PRIMARY KEY (OperID)
);

CREATE TABLE Pub_PCSet (
  IPAddress VARCHAR(50) NULL,
  PCNo VARCHAR(50) NULL
);

CREATE TABLE Pub_UptownStruct (
  AutoID INT NOT NULL AUTO_INCREMENT,
  CID INT NULL,
  FullName VARCHAR(50) NULL,
  ParentID INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Pub_VideoCtrl (
  Address VARCHAR(50) NULL,
  ControllerNo VARCHAR(50) NULL,
  DeviceID VARCHAR(50) NULL,
  IOFlag INT NULL,
  Password VARCHAR(50) NULL,
  PortNo INT NULL,
  Vendor VARCHAR(50) NULL
);

CREATE TABLE Pub_VIORecord (
  capturedimg LONGTEXT NULL,
  comparedatetime DATETIME(3) NULL,
  compareimg LONGTEXT NULL,
  comparetype VARCHAR(50) NULL,
  controllerNo VARCHAR(50) NULL,
  facecontrast VARCHAR(50) NULL,
  moduletype VARCHAR(50) NULL,
  recordid BIGINT NOT NULL AUTO_INCREMENT,
  similarity DECIMAL(18,2) NULL,
  threshold DECIMAL(18,2) NULL,
  username VARCHAR(50) NULL,
  UUID VARCHAR(50) NULL,
  PRIMARY KEY (recordid)
);

CREATE TABLE RalleRen_PreCarOut (
  Color VARCHAR(50) NULL,
  Plate VARCHAR(50) NULL,
  RallerenExit VARCHAR(50) NULL,
  RallerenTimestamp VARCHAR(50) NULL,
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Sys_InfoSet (
  ItemName VARCHAR(50) NULL,
  ItemValue VARCHAR(500) NULL,
  SysType VARCHAR(50) NULL,
  PRIMARY KEY (SysType, ItemName)
);

CREATE TABLE Sys_OperLog (
  AutoID BIGINT NOT NULL AUTO_INCREMENT,
  Content VARCHAR(500) NULL,
  FuncNo VARCHAR(50) NULL,
  OperDateTime DATETIME(3) NULL DEFAULT CURRENT_TIMESTAMP(3),
  OperID INT NULL,
  OperName VARCHAR(50) NULL,
  OperType INT NULL,
  Remark VARCHAR(255) NULL,
  Result INT NULL,
  SubSystemID INT NULL,
  WorkStationID INT NULL,
  PRIMARY KEY (AutoID)
);

CREATE TABLE Sys_TypeList (
  ItemID INT NULL,
  ItemName VARCHAR(50) NULL,
  ItemValue VARCHAR(50) NULL,
  LangID INT NULL,
  SysType VARCHAR(50) NULL
);
