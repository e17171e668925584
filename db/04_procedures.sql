-- Stored procedures called by the parking program (ALROREN.Park's Charge/ and Car/ DAOs, ALROREN.Service's LormeTo
-- handler), written for MariaDB from what their callers pass and read. Procedures named only by
-- ALROREN.Park's BLL/ are not here: BLL/ is not in the build.
--
-- Parameter names are the C# SqlParameter names without '@' (the SQL Server stand-in passes an
-- RPC's parameters to CALL by name, in the declared order; a parameter the caller does not send
-- arrives as NULL). Result columns carry the names and types the C# converts: INT where it assigns
-- to int, BIGINT where to long, DECIMAL(18,2) where to decimal, DATETIME where to DateTime.
--
-- Inside a routine a parameter or local variable hides a column of the same name, so every column
-- below is written with its table alias.
--
-- Money: results and the charge tables hold yuan. The tariff tables (Park_TariffM,
-- Park_ChargePeriod) and Park_DiscountSet.DiscountRate hold whole numbers in the tariff currency
-- unit Sys_InfoSet('Parking','TariffCur'), scaled as CalcResult.ToJObject scales DiscountRate:
-- '3' = 0.01 yuan, '2' = 0.1 yuan, anything else (or no row) = 1 yuan.

DELIMITER $$

-- ---------------------------------------------------------------------------------------------
-- Helpers of the fee calculation
-- ---------------------------------------------------------------------------------------------

-- First instant after p_t whose time of day is p_tod.
CREATE FUNCTION Fun_ParkNextTod(p_t DATETIME, p_tod TIME) RETURNS DATETIME
DETERMINISTIC
BEGIN
  DECLARE v_c DATETIME DEFAULT TIMESTAMP(DATE(p_t), p_tod);
  IF v_c <= p_t THEN
    SET v_c = v_c + INTERVAL 1 DAY;
  END IF;
  RETURN v_c;
END$$

-- Fee (tariff units) of one stay of p_min minutes inside one charge period (Park_ChargePeriod):
--   FixCharge > 0            : FixCharge for the stay, whatever its length (包时固定价格);
--   FstSectTime > 0          : FstSectCharge for the first FstSectTime minutes, then SectCharge per
--                              started SectTime minutes (首段 / 非首段单价);
--   FstSectTime = 0          : SectCharge per started SectTime minutes;
--   both times 0             : FstSectCharge once (0 makes the period free);
-- capped at the period's MaxCharge when that is > 0 (当天封顶价格).
CREATE FUNCTION Fun_ParkPeriodFee(p_FstSectTime INT, p_FstSectCharge INT, p_SectTime INT,
                                  p_SectCharge INT, p_FixCharge INT, p_MaxCharge INT, p_min INT)
RETURNS DECIMAL(18,4)
DETERMINISTIC
BEGIN
  DECLARE v_f DECIMAL(18,4) DEFAULT 0;
  IF p_min IS NULL OR p_min <= 0 THEN
    RETURN 0;
  END IF;
  IF IFNULL(p_FixCharge, 0) > 0 THEN
    SET v_f = p_FixCharge;
  ELSEIF IFNULL(p_FstSectTime, 0) > 0 THEN
    SET v_f = IFNULL(p_FstSectCharge, 0);
    IF p_min > p_FstSectTime AND IFNULL(p_SectTime, 0) > 0 THEN
      SET v_f = v_f + CEIL((p_min - p_FstSectTime) / p_SectTime) * IFNULL(p_SectCharge, 0);
    END IF;
  ELSEIF IFNULL(p_SectTime, 0) > 0 THEN
    SET v_f = CEIL(p_min / p_SectTime) * IFNULL(p_SectCharge, 0);
  ELSE
    SET v_f = IFNULL(p_FstSectCharge, 0);
  END IF;
  IF IFNULL(p_MaxCharge, 0) > 0 AND v_f > p_MaxCharge THEN
    SET v_f = p_MaxCharge;
  END IF;
  RETURN v_f;
END$$

-- Fee (tariff units) of a stay [p_In, p_Out) under temporary tariff p_TariffID, split into the
-- "day" part (the tariff's first period, lowest PeriodID) and the "night" part (its other periods
-- and the overnight fee), with the minutes spent in each.
--   * The stay is cut into 24-hour blocks counted from p_In; the fee of each block is capped at
--     Park_TariffM.MaxCharge when that is > 0 (每天最高收费; when a cap cuts, the day part is kept
--     first).
--   * ChargeMode 2 (时长计费): each block is charged as one stay in the first period.
--   * Any other ChargeMode: each block is cut where the time of day enters or leaves a period
--     (StTime..EndTime, time of day only, may wrap past midnight; StTime = EndTime is the whole
--     day); each piece is one stay in its period (Fun_ParkPeriodFee, minutes rounded up); time
--     that no period covers is free. Where periods overlap the lowest PeriodID wins.
--   * ChargeMode 1 (过夜收费): StayOver is added once for every time the stay passes the time of
--     day of Midnight (过夜点 / 过夜费), outside the daily cap.
CREATE PROCEDURE Park_TariffFee(IN p_TariffID INT, IN p_In DATETIME, IN p_Out DATETIME,
                                OUT o_Fee DECIMAL(18,4), OUT o_DayMin INT, OUT o_NightMin INT,
                                OUT o_DayFee DECIMAL(18,4), OUT o_NightFee DECIMAL(18,4))
BEGIN
  DECLARE v_Mode, v_Max, v_StayOver, v_DayPeriod, v_pid INT;
  DECLARE v_fst, v_fstc, v_sect, v_sectc, v_fix, v_pmax, v_min INT;
  DECLARE v_st, v_et TIME;
  DECLARE v_Midnight, v_bs, v_be, v_t, v_pe DATETIME;
  DECLARE v_f, v_bd, v_bn DECIMAL(18,4);

  SET o_Fee = 0, o_DayMin = 0, o_NightMin = 0, o_DayFee = 0, o_NightFee = 0;

  SELECT IFNULL(m.ChargeMode, 0), IFNULL(m.MaxCharge, 0), m.Midnight, IFNULL(m.StayOver, 0)
    INTO v_Mode, v_Max, v_Midnight, v_StayOver
    FROM Park_TariffM m WHERE m.TariffID = p_TariffID;
  SELECT MIN(cp.PeriodID) INTO v_DayPeriod FROM Park_ChargePeriod cp WHERE cp.TariffID = p_TariffID;

  IF p_In IS NOT NULL AND p_Out > p_In AND v_DayPeriod IS NOT NULL THEN
    SET v_bs = p_In;
    WHILE v_bs < p_Out DO
      SET v_be = LEAST(v_bs + INTERVAL 1 DAY, p_Out), v_bd = 0, v_bn = 0, v_t = v_bs;
      WHILE v_t < v_be DO
        SET v_pid = NULL;
        IF v_Mode = 2 THEN
          SELECT cp.PeriodID, cp.FstSectTime, cp.FstSectCharge, cp.SectTime, cp.SectCharge, cp.FixCharge, cp.MaxCharge
            INTO v_pid, v_fst, v_fstc, v_sect, v_sectc, v_fix, v_pmax
            FROM Park_ChargePeriod cp WHERE cp.PeriodID = v_DayPeriod;
          SET v_pe = v_be;
        ELSE
          SELECT cp.PeriodID, TIME(cp.StTime), TIME(cp.EndTime), cp.FstSectTime, cp.FstSectCharge,
                 cp.SectTime, cp.SectCharge, cp.FixCharge, cp.MaxCharge
            INTO v_pid, v_st, v_et, v_fst, v_fstc, v_sect, v_sectc, v_fix, v_pmax
            FROM Park_ChargePeriod cp
           WHERE cp.TariffID = p_TariffID
             AND (TIME(cp.StTime) = TIME(cp.EndTime)
                  OR (TIME(cp.StTime) < TIME(cp.EndTime) AND TIME(v_t) >= TIME(cp.StTime) AND TIME(v_t) < TIME(cp.EndTime))
                  OR (TIME(cp.StTime) > TIME(cp.EndTime) AND (TIME(v_t) >= TIME(cp.StTime) OR TIME(v_t) < TIME(cp.EndTime))))
           ORDER BY cp.PeriodID
           LIMIT 1;
          IF v_pid IS NULL THEN
            SELECT MIN(Fun_ParkNextTod(v_t, TIME(cp.StTime))) INTO v_pe
              FROM Park_ChargePeriod cp WHERE cp.TariffID = p_TariffID;
          ELSEIF v_st = v_et THEN
            SET v_pe = v_t + INTERVAL 1 DAY;
          ELSE
            SET v_pe = Fun_ParkNextTod(v_t, v_et);
          END IF;
          SET v_pe = LEAST(v_pe, v_be);
        END IF;
        IF v_pid IS NOT NULL THEN
          SET v_min = CEIL(TIMESTAMPDIFF(SECOND, v_t, v_pe) / 60);
          SET v_f = Fun_ParkPeriodFee(v_fst, v_fstc, v_sect, v_sectc, v_fix, v_pmax, v_min);
          IF v_pid = v_DayPeriod THEN
            SET o_DayMin = o_DayMin + v_min, v_bd = v_bd + v_f;
          ELSE
            SET o_NightMin = o_NightMin + v_min, v_bn = v_bn + v_f;
          END IF;
        END IF;
        SET v_t = v_pe;
      END WHILE;
      IF v_Max > 0 AND v_bd + v_bn > v_Max THEN
        SET v_bd = LEAST(v_bd, v_Max);
        SET v_bn = v_Max - v_bd;
      END IF;
      SET o_DayFee = o_DayFee + v_bd, o_NightFee = o_NightFee + v_bn;
      SET v_bs = v_be;
    END WHILE;

    IF v_Mode = 1 AND v_StayOver > 0 AND v_Midnight IS NOT NULL THEN
      SET v_t = Fun_ParkNextTod(p_In, TIME(v_Midnight));
      WHILE v_t <= p_Out DO
        SET o_NightFee = o_NightFee + v_StayOver;
        SET v_t = v_t + INTERVAL 1 DAY;
      END WHILE;
    END IF;
  END IF;
  SET o_Fee = o_DayFee + o_NightFee;
END$$

-- ---------------------------------------------------------------------------------------------
-- Fee calculation, shared by Calc_ParkingChargeEx, Calc_ParkingCharge2Ex,
-- Calc_ParkingChargeNoSearchTab and ZALVETROCharge.
--
-- p_System 1 writes the pending charge to Park_WaitPost (CsCalculator), 2 to Park_InChargeTemp
-- (BsCalculator). The entry is the Park_InData row whose card (Pub_CardInfo.CardID, else
-- Park_InData.CardNo, or Park_InData.CardID) is p_CardId, or, when p_CardId is NULL, whose
-- LicensePlate is p_Plate. The stay ends at p_OutTime (NOW() when NULL), to the second.
--
-- RULE
--  1. No entry record: RtnCode 10, nothing written.
--  2. A pending charge of the same entry made at another workstation (its ChargeWorkStationNo is
--     not empty and not p_WSNo) within the last 10 minutes: RtnCode 200 (card being processed
--     elsewhere), nothing written. (Scan/VIP orders clear ChargeWorkStationNo, so they never lock.)
--  3. Car type: p_CarType when > 0, else Park_InData.CarType, else the Park_CarType marked
--     DefaultCharge. Tariff: the Park_TariffM of that car type, preferring the one whose AreaNo is
--     the entry's area, then the lowest TariffID. No tariff: the fee is 0.
--  4. TotalAeceivable = Park_TariffFee(entry time .. end), in yuan.
--     Settled = what earlier posts of this entry settled (SystemType 1: Park_InDataDetail.Aeceivable
--     of the entry; 2: Park_InChargeCenter.Aeceivable of the entry).
--     Aeceivable = TotalAeceivable - Settled, not below 0.
--  5. Free minutes = FreeMinutes of the period the car entered in (ChargeMode 2: the first
--     period), else Park_CarType.FreeMin. A stay not longer than that, with nothing settled, is
--     free: fee 0, RtnCode 7. Free minutes are a grace time, not deducted from longer stays.
--  6. Discounts recorded for the entry and not yet used, each taken from what is still due and
--     never beyond it, in this order:
--     a. coupons, Park_TollData (CardInID of the entry or CardID = the card) with their
--        Park_DiscountSet type: PresentType 0 waives the whole fee, 1 takes DiscountRate (tariff
--        units) off, 2 takes DiscountRate minutes off the end of the stay (worth the fee difference)
--        -> Discount;
--     b. Park_OtherSysDiscount of the entry (written by the calculator's BeforeCalc from the
--        request's FreeMinutes / FreeAmount): DiscountTime minutes off the end of the stay (after
--        the coupon minutes) and DiscountMoney yuan -> DiscountMoney (which also includes a.);
--     c. shopping bills, Park_ShoppingBill of the card: their ShoppingMoney -> ShoppingBillDiscount
--        (the bills used are marked CalcFlag 1);
--     d. score data, Park_ScoreData of the card: dayPaySum + nightPaySum -> ScoreDiscount.
--     TotalDiscount = DiscountMoney + ShoppingBillDiscount + ScoreDiscount;
--     Amount = Aeceivable - TotalDiscount.
--  7. RtnCode 7 as in 5, else 12 when Amount is 0 (nothing to pay), else 0.
--  8. The pending charge replaces this workstation's earlier pending charges of the entry.
--     Result row: RtnCode, AutoId (the pending row), CardInId, ChargeSeqNo (1 + charges already
--     posted for the entry), InDateTime, StDateTime / ChargeInDateTime (end of the last settled
--     charge, else the entry time), OutDateTime, ParkTime (minutes since entry, rounded up), the
--     amounts above, DayTime / NightTime (minutes in the first period / the others),
--     DayCharge / NightCharge (Aeceivable split: the night part first, up to the night fee),
--     DayChargeTime / NightChargeTime (DayTime / NightTime when that part is charged, else 0).
--     Every row carries every column (zeros when not calculated): BsCalculator reads them for
--     RtnCode 10 too.
-- ---------------------------------------------------------------------------------------------
CREATE PROCEDURE Park_CalcChargeCore(IN p_System INT, IN p_CardId VARCHAR(50), IN p_Plate VARCHAR(50),
                                     IN p_CarType INT, IN p_CtrlAddr INT, IN p_OutTime DATETIME,
                                     IN p_OperID INT, IN p_WSNo VARCHAR(50))
BEGIN
  DECLARE v_Rtn, v_CarType, v_TariffID, v_AreaID, v_FreeMin, v_SeqNo, v_ParkTime INT DEFAULT 0;
  DECLARE v_ChargeTime, v_DayMin, v_NightMin, v_DayChargeMin, v_NightChargeMin INT DEFAULT 0;
  DECLARE v_TollMin, v_OtherMin, v_FreeAll, v_x1, v_x2 INT DEFAULT 0;
  DECLARE v_CardInId, v_AutoId, v_DetailId BIGINT DEFAULT 0;
  DECLARE v_CardId, v_CardNo, v_Plate, v_AreaNo VARCHAR(50);
  DECLARE v_WSNo VARCHAR(50) DEFAULT IFNULL(p_WSNo, '');
  DECLARE v_In, v_Out, v_Start DATETIME;
  DECLARE v_Unit DECIMAL(18,4) DEFAULT 1;
  DECLARE v_Fee0, v_Fee1, v_Fee2, v_DayFee, v_NightFee, v_d1, v_d2 DECIMAL(18,4) DEFAULT 0;
  DECLARE v_TollMoney, v_OtherMoney, v_ShopSum, v_ScoreSum DECIMAL(18,4) DEFAULT 0;
  DECLARE v_Total, v_Settled, v_Due, v_Coupon, v_Other, v_DiscMoney, v_Shop, v_Score DECIMAL(18,2) DEFAULT 0;
  DECLARE v_TotalDisc, v_Amount, v_Rest, v_DayCharge, v_NightCharge, v_NightFeeY DECIMAL(18,2) DEFAULT 0;

  SET v_Out = CAST(IFNULL(p_OutTime, NOW()) AS DATETIME);

  -- 1. the entry record
  IF p_CardId IS NOT NULL THEN
    SELECT a.CardInID, IFNULL(b.CardID, a.CardNo), a.CardNo, a.LicensePlate, a.InDateTime, a.AreaID, a.CarType
      INTO v_CardInId, v_CardId, v_CardNo, v_Plate, v_In, v_AreaID, v_x1
      FROM Park_InData a LEFT JOIN Pub_CardInfo b ON b.CardNo = a.CardNo
     WHERE IFNULL(b.CardID, a.CardNo) = p_CardId OR a.CardID = p_CardId
     ORDER BY a.InDateTime DESC LIMIT 1;
  ELSE
    SELECT a.CardInID, IFNULL(b.CardID, a.CardNo), a.CardNo, a.LicensePlate, a.InDateTime, a.AreaID, a.CarType
      INTO v_CardInId, v_CardId, v_CardNo, v_Plate, v_In, v_AreaID, v_x1
      FROM Park_InData a LEFT JOIN Pub_CardInfo b ON b.CardNo = a.CardNo
     WHERE a.LicensePlate = p_Plate
     ORDER BY a.InDateTime DESC LIMIT 1;
  END IF;

  IF v_CardInId = 0 THEN
    SET v_Rtn = 10;
  -- 2. being processed at another workstation
  ELSEIF (p_System = 1 AND EXISTS(SELECT 1 FROM Park_WaitPost w
                                   WHERE w.CardInID = v_CardInId AND IFNULL(w.ChargeWorkStationNo, '') <> ''
                                     AND w.ChargeWorkStationNo <> v_WSNo
                                     AND w.ChargeDateTime >= NOW() - INTERVAL 10 MINUTE))
      OR (p_System = 2 AND EXISTS(SELECT 1 FROM Park_InChargeTemp w
                                   WHERE w.CardInID = v_CardInId AND IFNULL(w.ChargeWorkStationNo, '') <> ''
                                     AND w.ChargeWorkStationNo <> v_WSNo
                                     AND IFNULL(w.CreateDateTime, w.ChargeDateTime) >= NOW() - INTERVAL 10 MINUTE)) THEN
    SET v_Rtn = 200;
  END IF;

  IF v_Rtn = 0 THEN
    SELECT CASE s.ItemValue WHEN '3' THEN 0.01 WHEN '2' THEN 0.1 ELSE 1 END INTO v_Unit
      FROM Sys_InfoSet s WHERE s.SysType = 'Parking' AND s.ItemName = 'TariffCur';

    -- 3. car type and tariff
    SET v_CarType = IF(IFNULL(p_CarType, 0) > 0, p_CarType, IFNULL(v_x1, 0));
    IF v_CarType <= 0 THEN
      SELECT ct.CarTypeID INTO v_CarType FROM Park_CarType ct
       ORDER BY IFNULL(ct.DefaultCharge, 0) DESC, ct.CarTypeID LIMIT 1;
    END IF;
    SELECT ar.AreaNo INTO v_AreaNo FROM Park_AreaParams ar WHERE ar.AreaID = v_AreaID;
    SELECT m.TariffID INTO v_TariffID FROM Park_TariffM m
     WHERE m.CarType = v_CarType
     ORDER BY IF(m.AreaNo = v_AreaNo, 0, 1), m.TariffID LIMIT 1;

    -- earlier posts of this entry
    IF p_System = 1 THEN
      SELECT IFNULL(SUM(d.Aeceivable), 0), MAX(d.ChargeDateTime) INTO v_Settled, v_Start
        FROM Park_InDataDetail d WHERE d.CardInID = v_CardInId;
      SELECT COUNT(*) INTO v_SeqNo FROM Pay_Order o WHERE o.CardInId = v_CardInId AND o.Status = 1;
      SELECT d.AutoID INTO v_DetailId FROM Park_InDataDetail d
       WHERE d.CardInID = v_CardInId ORDER BY IF(d.InDateTime = v_In, 0, 1), d.AutoID LIMIT 1;
    ELSE
      SELECT IFNULL(SUM(c.Aeceivable), 0), MAX(c.ChargeDateTime), COUNT(*) INTO v_Settled, v_Start, v_SeqNo
        FROM Park_InChargeCenter c WHERE c.CardInID = v_CardInId;
      SELECT d.AutoID INTO v_DetailId FROM Park_InDataDetail d
       WHERE d.CardInID = v_CardInId ORDER BY IF(d.InDateTime = v_In, 0, 1), d.AutoID LIMIT 1;
    END IF;
    SET v_SeqNo = v_SeqNo + 1;
    SET v_Start = IFNULL(v_Start, v_In);
    SET v_ParkTime = GREATEST(CEIL(TIMESTAMPDIFF(SECOND, v_In, v_Out) / 60), 0);
    SET v_ChargeTime = GREATEST(CEIL(TIMESTAMPDIFF(SECOND, v_Start, v_Out) / 60), 0);

    -- 4. fee of the whole stay
    IF v_TariffID > 0 THEN
      CALL Park_TariffFee(v_TariffID, v_In, v_Out, v_Fee0, v_DayMin, v_NightMin, v_DayFee, v_NightFee);
      -- 5. free minutes
      SELECT IF(IFNULL(m.ChargeMode, 0) = 2,
                (SELECT cp.FreeMinutes FROM Park_ChargePeriod cp WHERE cp.TariffID = m.TariffID ORDER BY cp.PeriodID LIMIT 1),
                (SELECT cp.FreeMinutes FROM Park_ChargePeriod cp
                  WHERE cp.TariffID = m.TariffID
                    AND (TIME(cp.StTime) = TIME(cp.EndTime)
                         OR (TIME(cp.StTime) < TIME(cp.EndTime) AND TIME(v_In) >= TIME(cp.StTime) AND TIME(v_In) < TIME(cp.EndTime))
                         OR (TIME(cp.StTime) > TIME(cp.EndTime) AND (TIME(v_In) >= TIME(cp.StTime) OR TIME(v_In) < TIME(cp.EndTime))))
                  ORDER BY cp.PeriodID LIMIT 1))
        INTO v_FreeMin FROM Park_TariffM m WHERE m.TariffID = v_TariffID;
      IF IFNULL(v_FreeMin, 0) <= 0 THEN
        SELECT IFNULL(ct.FreeMin, 0) INTO v_FreeMin FROM Park_CarType ct WHERE ct.CarTypeID = v_CarType;
      END IF;
      SET v_FreeMin = IFNULL(v_FreeMin, 0);
    END IF;
    SET v_Total = ROUND(v_Fee0 * v_Unit, 2);
    SET v_NightFeeY = ROUND(v_NightFee * v_Unit, 2);

    IF v_Settled = 0 AND TIMESTAMPDIFF(SECOND, v_In, v_Out) <= v_FreeMin * 60 THEN
      SET v_Rtn = 7, v_Total = 0, v_NightFeeY = 0;
    END IF;
    SET v_Due = GREATEST(v_Total - v_Settled, 0);

    -- 6. discounts
    IF v_Due > 0 THEN
      -- a. coupons
      SELECT IFNULL(SUM(IF(ds.PresentType = 0, 1, 0)), 0),
             IFNULL(SUM(IF(ds.PresentType = 2, ds.DiscountRate, 0)), 0),
             IFNULL(SUM(IF(ds.PresentType = 1, ds.DiscountRate, 0)), 0) * v_Unit
        INTO v_FreeAll, v_TollMin, v_TollMoney
        FROM Park_TollData t
        JOIN Park_DiscountSet ds ON ds.BusinessID = t.BusinessID AND ds.DiscountID = t.DiscountID
       WHERE IFNULL(t.Used, 0) <> 1 AND (t.CardInID = v_CardInId OR t.CardID = v_CardId);
      -- b. other systems
      SELECT IFNULL(SUM(o.DiscountTime), 0), IFNULL(SUM(o.DiscountMoney), 0)
        INTO v_OtherMin, v_OtherMoney
        FROM Park_OtherSysDiscount o WHERE o.CardInID = v_CardInId AND IFNULL(o.Used, 0) = 0;
      SET v_Fee1 = v_Fee0, v_Fee2 = v_Fee0;
      IF v_TollMin > 0 THEN
        CALL Park_TariffFee(v_TariffID, v_In, GREATEST(v_Out - INTERVAL v_TollMin MINUTE, v_In),
                            v_Fee1, v_x1, v_x2, v_d1, v_d2);
        SET v_Fee2 = v_Fee1;
      END IF;
      IF v_OtherMin > 0 THEN
        CALL Park_TariffFee(v_TariffID, v_In, GREATEST(v_Out - INTERVAL (v_TollMin + v_OtherMin) MINUTE, v_In),
                            v_Fee2, v_x1, v_x2, v_d1, v_d2);
      END IF;
      IF v_FreeAll > 0 THEN
        SET v_Coupon = v_Due;
      ELSE
        SET v_Coupon = LEAST(v_Due, ROUND((v_Fee0 - v_Fee1) * v_Unit + v_TollMoney, 2));
      END IF;
      SET v_Rest = v_Due - v_Coupon;
      SET v_Other = LEAST(v_Rest, ROUND((v_Fee1 - v_Fee2) * v_Unit + v_OtherMoney, 2));
      SET v_Rest = v_Rest - v_Other;
      -- c. shopping bills
      SELECT IFNULL(SUM(sb.ShoppingMoney), 0) INTO v_ShopSum
        FROM Park_ShoppingBill sb WHERE sb.CardID = v_CardId AND IFNULL(sb.Used, 0) <> 1;
      SET v_Shop = LEAST(v_Rest, v_ShopSum);
      SET v_Rest = v_Rest - v_Shop;
      IF v_Shop > 0 THEN
        UPDATE Park_ShoppingBill sb SET sb.CalcFlag = 1, sb.CalcDateTime = v_Out
         WHERE sb.CardID = v_CardId AND IFNULL(sb.Used, 0) <> 1;
      END IF;
      -- d. score data
      SELECT IFNULL(SUM(IFNULL(sd.dayPaySum, 0) + IFNULL(sd.nightPaySum, 0)), 0) INTO v_ScoreSum
        FROM Park_ScoreData sd WHERE sd.CardID = v_CardId AND IFNULL(sd.Used, 0) = 0;
      SET v_Score = LEAST(v_Rest, v_ScoreSum);
      SET v_Rest = v_Rest - v_Score;
    END IF;
    SET v_DiscMoney = v_Coupon + v_Other;
    SET v_TotalDisc = v_DiscMoney + v_Shop + v_Score;
    SET v_Amount = v_Due - v_TotalDisc;
    IF v_Rtn = 0 AND v_Amount = 0 THEN
      SET v_Rtn = 12;
    END IF;
    SET v_NightCharge = LEAST(v_Due, v_NightFeeY);
    SET v_DayCharge = v_Due - v_NightCharge;
    SET v_DayChargeMin = IF(v_DayCharge > 0, v_DayMin, 0);
    SET v_NightChargeMin = IF(v_NightCharge > 0, v_NightMin, 0);

    -- 8. the pending charge
    IF p_System = 1 THEN
      DELETE w FROM Park_WaitPost w WHERE w.CardInID = v_CardInId AND IFNULL(w.ChargeWorkStationNo, '') = v_WSNo;
      INSERT INTO Park_WaitPost (Aeceivable, Amount, AreaID, CalcType, CardID, CardInID, CardNo, CarType,
             ChargeDateTime, Charger, ChargeSeqNo, ChargeTime, ChargeWorkStationNo, Discount, DiscountMoney,
             EndDateTime, InDateTime, InLicensePlate, OtherDiscount, OtherDiscountMoney, OutDateTime,
             ScoreDiscount, ScoreDiscountMoney, ShoppingBillDiscount, ShoppingBillDiscountMoney, StDateTime)
      VALUES (v_Due, v_Amount, v_AreaID, p_CtrlAddr, v_CardId, v_CardInId, v_CardNo, v_CarType,
             v_Out, p_OperID, v_SeqNo, v_ChargeTime, v_WSNo, v_DiscMoney, v_DiscMoney,
             v_Out, v_In, v_Plate, v_OtherMin, v_Other, v_Out,
             v_Score, v_Score, v_Shop, v_Shop, v_Start);
    ELSE
      DELETE w FROM Park_InChargeTemp w WHERE w.CardInID = v_CardInId AND IFNULL(w.ChargeWorkStationNo, '') = v_WSNo;
      INSERT INTO Park_InChargeTemp (Aeceivable, Amount, AreaID, CalcType, CardID, CardInDetailId, CardInID, CardNo,
             CarType, Charge, ChargeDateTime, ChargeInDateTime, ChargeOutDateTime, Charger, ChargeTime,
             ChargeWorkStationNo, CreateDateTime, DayCharge, DayChargeTime, Discount, DiscountMoney, DiscountParktime,
             InDateTime, IsCenterCharge, IsDeviceCharge, NightCharge, NightChargeTime, OutDateTime, ParkTime,
             ScoreDiscount, ScoreDiscountMoney, ShoppingBillDiscount, ShoppingBillDiscountMoney)
      VALUES (v_Due, v_Amount, v_AreaID, p_CtrlAddr, v_CardId, NULLIF(v_DetailId, 0), v_CardInId, v_CardNo,
             v_CarType, v_Due, v_Out, v_Start, v_Out, p_OperID, v_ChargeTime,
             v_WSNo, NOW(3), v_DayCharge, v_DayChargeMin, v_DiscMoney, v_DiscMoney, v_TollMin + v_OtherMin,
             v_In, 1, 0, v_NightCharge, v_NightChargeMin, v_Out, v_ParkTime,
             v_Score, v_Score, v_Shop, v_Shop);
    END IF;
    SET v_AutoId = LAST_INSERT_ID();
    UPDATE Park_TollData t SET t.CalcDateTime = v_Out, t.ChargeSeqNo = v_SeqNo
     WHERE IFNULL(t.Used, 0) <> 1 AND (t.CardInID = v_CardInId OR t.CardID = v_CardId);
  END IF;

  SELECT v_Rtn AS RtnCode, v_AutoId AS AutoId, v_CardInId AS CardInId, v_SeqNo AS ChargeSeqNo,
         v_CardId AS CardId, v_CardNo AS CardNo, v_Plate AS LicensePlate, v_WSNo AS WorkStationNo,
         v_In AS InDateTime, v_Start AS StDateTime, v_Start AS ChargeInDateTime, v_Out AS OutDateTime,
         v_ParkTime AS ParkTime, v_Total AS TotalAeceivable, v_TotalDisc AS TotalDiscount,
         v_Due AS Aeceivable, v_Coupon AS Discount, v_DiscMoney AS DiscountMoney,
         v_Score AS ScoreDiscount, v_Shop AS ShoppingBillDiscount, v_Amount AS Amount,
         v_DayMin AS DayTime, v_NightMin AS NightTime, v_DayCharge AS DayCharge, v_NightCharge AS NightCharge,
         v_DayChargeMin AS DayChargeTime, v_NightChargeMin AS NightChargeTime;
END$$

-- CsCalculator / CsCalculatorZendaVio (SystemType 1). Rule: Park_CalcChargeCore above, writing
-- Park_WaitPost. The stay is the entry record's; InTime1/OutTime1 carry the same entry time and the
-- calculation end (OutTime1 is the end used); the other area/segment parameters are passed as 0 by
-- the caller and not used.
CREATE PROCEDURE Calc_ParkingChargeEx(
  IN CardId VARCHAR(50), IN CarType SMALLINT, IN CardMaterial SMALLINT, IN CtrlAddr SMALLINT,
  IN AreaID1 SMALLINT, IN InTime1 DATETIME, IN OutTime1 DATETIME, IN StayTime1 SMALLINT, IN FreeTime1 SMALLINT, IN ChargeFlag1 SMALLINT,
  IN AreaID2 INT, IN InTime2 DATETIME, IN OutTime2 DATETIME, IN StayTime2 SMALLINT, IN FreeTime2 SMALLINT, IN ChargeFlag2 SMALLINT,
  IN AreaID3 INT, IN InTime3 DATETIME, IN OutTime3 DATETIME, IN StayTime3 SMALLINT, IN FreeTime3 SMALLINT, IN ChargeFlag3 SMALLINT,
  IN TollerNo SMALLINT, IN OperID SMALLINT, IN WSNo VARCHAR(50), IN RtnCode SMALLINT,
  IN ControllerNo VARCHAR(50), IN ManualChange TINYINT)
BEGIN
  CALL Park_CalcChargeCore(1, IFNULL(CardId, ''), NULL, CarType, CtrlAddr, OutTime1, OperID, WSNo);
END$$

-- BsCalculator (SystemType 2). Rule: Park_CalcChargeCore above, writing Park_InChargeTemp.
-- CtrlNo, AreaID (-1), StorageCardRepeat and the optional ReservedFlag1/2 are not used.
CREATE PROCEDURE Calc_ParkingCharge2Ex(
  IN CardId VARCHAR(50), IN CarType SMALLINT, IN CardMaterial SMALLINT, IN CtrlAddr SMALLINT,
  IN CtrlNo VARCHAR(50), IN AreaID SMALLINT, IN OutTime DATETIME, IN OperID SMALLINT, IN WSNo VARCHAR(50),
  IN StorageCardRepeat SMALLINT, IN ReservedFlag1 VARCHAR(50), IN ReservedFlag2 VARCHAR(50))
BEGIN
  CALL Park_CalcChargeCore(2, IFNULL(CardId, ''), NULL, CarType, CtrlAddr, OutTime, OperID, WSNo);
END$$

-- BsCalculator when ReadDbSet.CalcChargeNoSearchTab is set: the same calculation as
-- Calc_ParkingCharge2Ex (this schema has no search table to skip).
CREATE PROCEDURE Calc_ParkingChargeNoSearchTab(
  IN CardId VARCHAR(50), IN CarType SMALLINT, IN CardMaterial SMALLINT, IN CtrlAddr SMALLINT,
  IN CtrlNo VARCHAR(50), IN AreaID SMALLINT, IN OutTime DATETIME, IN OperID SMALLINT, IN WSNo VARCHAR(50),
  IN StorageCardRepeat SMALLINT, IN ReservedFlag1 VARCHAR(50), IN ReservedFlag2 VARCHAR(50))
BEGIN
  CALL Park_CalcChargeCore(2, IFNULL(CardId, ''), NULL, CarType, CtrlAddr, OutTime, OperID, WSNo);
END$$

-- CsCalculatorZalvetro (SystemType 1). Rule: Park_CalcChargeCore above, the entry found by its
-- licence plate sPlate, the car type from the entry record, the stay ending at ChargeTime; the
-- receipts the calculator imported into Park_ShoppingBill are the shopping-bill discount.
CREATE PROCEDURE ZALVETROCharge(IN sPlate VARCHAR(50), IN ChargeTime DATETIME, IN WSNo VARCHAR(50), IN RtnCode SMALLINT)
BEGIN
  CALL Park_CalcChargeCore(1, NULL, IFNULL(sPlate, ''), 0, -1, ChargeTime, 0, WSNo);
END$$

-- ---------------------------------------------------------------------------------------------
-- Posting, shared by Post_ParkingChargeEx, Post_ParkingCharge2Ex and Post_PayFeeInfo.
--
-- The pending charge is the row of the system's table (1 Park_WaitPost, 2 Park_InChargeTemp) with
-- AutoID p_CalcId; when p_CalcId is not > 0, the one with order number p_OrderNo (OrderNo / BillSN);
-- else the newest of card p_CardId. None: error '未找到计费记录'.
-- RULE
--  * PostFlag 0 cancels: the pending row is deleted; discounts stay unused.
--  * Any other PostFlag posts (1 / 2 paid, 100 + FreeType free):
--      paid cash   = 0 when free; p_Amount (at most the row's Amount) when p_ChargeType = 1 (partial
--                    fee) or p_CashGiven = 1 (Post_PayFeeInfo); else the row's Amount;
--      settled     = the row's Aeceivable when free, else its discounts + the cash (at most
--                    Aeceivable);
--    SystemType 1: the entry's Park_InDataDetail row (the one of the entry time; written from
--      Park_InData when the entry has none) gets
--      Aeceivable += settled and ChargeDateTime = the row's ChargeDateTime (charged up to) - where
--      GetCsPaidFee and CheckRepeatParkPay4CS read payments;
--    SystemType 2: a Park_InChargeCenter row (Aeceivable = settled, Amount = cash, the row's
--      discounts and times, BillSN = order number or p_BillSN, PostDateTime = now) - where
--      GetBsPaidFee, GetLastChargeInfo and the LormeTo reversal read payments;
--    the coupons, other-system discounts, shopping bills and score data of the entry / card are
--    marked used; every pending row of the entry is deleted.
--  * o_PostDateTime = the time of posting (the wrappers return it as column postdatetime).
-- ---------------------------------------------------------------------------------------------
CREATE PROCEDURE Park_PostChargeCore(IN p_System INT, IN p_CardId VARCHAR(50), IN p_PostFlag INT,
                                     IN p_PayType INT, IN p_CalcId BIGINT, IN p_OrderNo VARCHAR(50),
                                     IN p_ChargeType INT, IN p_Amount DECIMAL(18,2), IN p_BillSN VARCHAR(50),
                                     IN p_ChargeDateTime DATETIME, IN p_DayTime INT, IN p_NightTime INT,
                                     IN p_DayCharge DECIMAL(18,2), IN p_NightCharge DECIMAL(18,2),
                                     IN p_Remark VARCHAR(255), IN p_CashGiven INT,
                                     OUT o_PostDateTime DATETIME)
BEGIN
  DECLARE v_AutoId, v_CardInId BIGINT DEFAULT 0;
  DECLARE v_CardId, v_CardNo, v_OrderNo VARCHAR(50);
  DECLARE v_Aeceivable, v_Amount, v_Cash, v_Settled DECIMAL(18,2) DEFAULT 0;
  DECLARE v_ChargeDT, v_Now DATETIME;
  DECLARE v_Free INT DEFAULT 0;

  SET v_Now = NOW();
  IF p_System = 1 THEN
    SELECT w.AutoID, w.CardInID, w.CardID, w.CardNo, w.OrderNo, IFNULL(w.Aeceivable, 0), IFNULL(w.Amount, 0), w.ChargeDateTime
      INTO v_AutoId, v_CardInId, v_CardId, v_CardNo, v_OrderNo, v_Aeceivable, v_Amount, v_ChargeDT
      FROM Park_WaitPost w
     WHERE (IFNULL(p_CalcId, 0) > 0 AND w.AutoID = p_CalcId)
        OR (IFNULL(p_CalcId, 0) <= 0 AND IFNULL(p_OrderNo, '') <> '' AND w.OrderNo = p_OrderNo)
        OR (IFNULL(p_CalcId, 0) <= 0 AND IFNULL(p_OrderNo, '') = '' AND w.CardID = p_CardId)
     ORDER BY w.AutoID DESC LIMIT 1;
  ELSE
    SELECT w.AutoID, w.CardInID, w.CardID, w.CardNo, w.BillSN, IFNULL(w.Aeceivable, 0), IFNULL(w.Amount, 0), w.ChargeDateTime
      INTO v_AutoId, v_CardInId, v_CardId, v_CardNo, v_OrderNo, v_Aeceivable, v_Amount, v_ChargeDT
      FROM Park_InChargeTemp w
     WHERE (IFNULL(p_CalcId, 0) > 0 AND w.AutoID = p_CalcId)
        OR (IFNULL(p_CalcId, 0) <= 0 AND IFNULL(p_OrderNo, '') <> '' AND w.BillSN = p_OrderNo)
        OR (IFNULL(p_CalcId, 0) <= 0 AND IFNULL(p_OrderNo, '') = '' AND w.CardID = p_CardId)
     ORDER BY w.AutoID DESC LIMIT 1;
  END IF;
  IF v_AutoId = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '未找到计费记录';
  END IF;

  IF IFNULL(p_PostFlag, 0) = 0 THEN
    IF p_System = 1 THEN
      DELETE w FROM Park_WaitPost w WHERE w.AutoID = v_AutoId;
    ELSE
      DELETE w FROM Park_InChargeTemp w WHERE w.AutoID = v_AutoId;
    END IF;
  ELSE
    SET v_Free = IF(p_PostFlag >= 100, 1, 0);
    IF v_Free = 1 THEN
      SET v_Cash = 0, v_Settled = v_Aeceivable;
    ELSE
      SET v_Cash = IF(p_Amount IS NOT NULL AND (p_ChargeType = 1 OR p_CashGiven = 1), LEAST(p_Amount, v_Amount), v_Amount);
      SET v_Settled = LEAST(v_Aeceivable, v_Aeceivable - v_Amount + v_Cash);
    END IF;
    SET v_OrderNo = IFNULL(NULLIF(p_OrderNo, ''), IFNULL(v_OrderNo, p_BillSN));

    IF p_System = 1 THEN
      IF NOT EXISTS(SELECT 1 FROM Park_InDataDetail d WHERE d.CardInID = v_CardInId) THEN
        INSERT INTO Park_InDataDetail (AreaID, CardInID, InDateTime, InLicensePlate)
        SELECT a.AreaID, a.CardInID, a.InDateTime, a.LicensePlate FROM Park_InData a WHERE a.CardInID = v_CardInId;
      END IF;
      UPDATE Park_InDataDetail d
        JOIN (SELECT d2.AutoID FROM Park_InDataDetail d2 JOIN Park_InData a ON a.CardInID = d2.CardInID
               WHERE d2.CardInID = v_CardInId
               ORDER BY IF(d2.InDateTime = a.InDateTime, 0, 1), d2.AutoID LIMIT 1) x ON x.AutoID = d.AutoID
         SET d.Aeceivable = IFNULL(d.Aeceivable, 0) + v_Settled, d.ChargeDateTime = v_ChargeDT;
      DELETE w FROM Park_WaitPost w WHERE w.CardInID = v_CardInId;
    ELSE
      INSERT INTO Park_InChargeCenter (Aeceivable, Amount, BillSN, CalcChargeType, CardID, CardInID, CardNo, CarType,
             CenterCharge, Charge, ChargeDateTime, ChargeInDateTime, ChargeOutDateTime, Charger, ChargeTime, ChargeType,
             ChargeWorkStationNo, DayCharge, DayChargeTime, DeviceCharge, Discount, DiscountMoney, DiscountParktime,
             IsFree, AdjustFreeType, LicensePlate, MobileChargeType, NightCharge, NightChargeTime, ParkTime, PayDateTime,
             PayType, PostDateTime, Remark, ScoreDiscount, ScoreDiscountMoney, ShoppingBillDiscount,
             ShoppingBillDiscountMoney, UpLoaded, UploadStatus)
      SELECT v_Settled, v_Cash, v_OrderNo, w.CalcType, w.CardID, w.CardInID, w.CardNo, w.CarType,
             IFNULL(w.IsCenterCharge, 1), w.Charge, IFNULL(p_ChargeDateTime, w.ChargeDateTime), w.ChargeInDateTime,
             w.ChargeOutDateTime, w.Charger, w.ChargeTime, p_ChargeType,
             w.ChargeWorkStationNo, IFNULL(p_DayCharge, w.DayCharge), IFNULL(p_DayTime, w.DayChargeTime),
             IFNULL(w.IsDeviceCharge, 0), w.Discount, w.DiscountMoney, w.DiscountParktime,
             v_Free, IF(v_Free = 1, p_PostFlag - 100, NULL), IFNULL(a.LicensePlate, w.CardNo), w.MobileChargeType,
             IFNULL(p_NightCharge, w.NightCharge), IFNULL(p_NightTime, w.NightChargeTime), w.ParkTime,
             IFNULL(w.PayDateTime, v_Now), IFNULL(p_PayType, w.PayType), v_Now, IFNULL(p_Remark, w.Remark),
             w.ScoreDiscount, w.ScoreDiscountMoney, w.ShoppingBillDiscount, w.ShoppingBillDiscountMoney, 0, 0
        FROM Park_InChargeTemp w LEFT JOIN Park_InData a ON a.CardInID = w.CardInID
       WHERE w.AutoID = v_AutoId;
      DELETE w FROM Park_InChargeTemp w WHERE w.CardInID = v_CardInId;
    END IF;

    UPDATE Park_TollData t SET t.Used = 1, t.WritecardTime = v_Now
     WHERE IFNULL(t.Used, 0) <> 1 AND (t.CardInID = v_CardInId OR t.CardID = v_CardId);
    UPDATE Park_OtherSysDiscount o SET o.Used = 1 WHERE o.CardInID = v_CardInId AND IFNULL(o.Used, 0) = 0;
    UPDATE Park_ShoppingBill sb SET sb.Used = 1, sb.UseDatetime = v_Now, sb.OrderNo = IFNULL(sb.OrderNo, v_OrderNo)
     WHERE sb.CardID = v_CardId AND IFNULL(sb.Used, 0) <> 1;
    UPDATE Park_ScoreData sd SET sd.Used = 1 WHERE sd.CardID = v_CardId AND IFNULL(sd.Used, 0) = 0;
  END IF;

  SET o_PostDateTime = v_Now;
END$$

-- CsCalculator.Commit / Cancel (SystemType 1). Rule: Park_PostChargeCore above on Park_WaitPost.
-- PostFlag 1 (PostSuccess) or 100 + FreeType posts, 0 cancels; ChargeType 1 with Amount is a
-- partial fee. OtherMsg (the commit's BillSN) is not stored: the in-park charge of SystemType 1 is
-- kept on Park_InDataDetail, which has no column for it.
CREATE PROCEDURE Post_ParkingChargeEx(IN CardId VARCHAR(50), IN PostFlag INT, IN PayType INT, IN CalcId BIGINT,
                                      IN OrderNo VARCHAR(50), IN OtherMsg VARCHAR(255), IN ChargeType INT,
                                      IN Amount DECIMAL(18,2))
BEGIN
  DECLARE v_PostDateTime DATETIME;
  CALL Park_PostChargeCore(1, CardId, PostFlag, PayType, CalcId, OrderNo, ChargeType, Amount, NULL,
                           NULL, NULL, NULL, NULL, NULL, NULL, 0, v_PostDateTime);
  SELECT v_PostDateTime AS postdatetime;
END$$

-- BsCalculator.Commit / Cancel (SystemType 2). Rule: Park_PostChargeCore above on
-- Park_InChargeTemp. PostFlag 2 or 100 + FreeType posts, 0 cancels; ChargeType 1 with Amount is a
-- partial fee.
CREATE PROCEDURE Post_ParkingCharge2Ex(IN CardId VARCHAR(50), IN PostFlag INT, IN PayType INT, IN CalcId BIGINT,
                                       IN OrderNo VARCHAR(50), IN ChargeType INT, IN Amount DECIMAL(18,2))
BEGIN
  DECLARE v_PostDateTime DATETIME;
  CALL Park_PostChargeCore(2, CardId, PostFlag, PayType, CalcId, OrderNo, ChargeType, Amount, NULL,
                           NULL, NULL, NULL, NULL, NULL, NULL, 0, v_PostDateTime);
  SELECT v_PostDateTime AS postdatetime;
END$$

-- LormeToPayFeeInfoHandler (command 7002): the platform reports the payment of the pending charge
-- CalcId of Park_InChargeTemp. Rule: that row is posted as by Post_ParkingCharge2Ex with the cash
-- DayPaySum + NightPaySum (at most its Amount), BillSN = GlideNo (LormeToReversePayHandler finds
-- the payment by it), the day/night times and sums as reported, ChargeDateTime = ChargeDateTime
-- when given, Remark 'LormeTo PayNo=.. CompanyNo=..'. Result: RtnCode 0 / RtnMsg 'OK', or
-- RtnCode 1 with the reason when CalcId has no pending row.
CREATE PROCEDURE Post_PayFeeInfo(IN PayNo VARCHAR(50), IN CarNo VARCHAR(50), IN CompanyNo VARCHAR(50),
                                 IN GlideNo VARCHAR(50), IN DayPayTime INT, IN NightPayTime INT,
                                 IN DayPaySum DECIMAL(18,2), IN NightPaySum DECIMAL(18,2), IN CalcId BIGINT,
                                 IN ChargeDateTime DATETIME)
BEGIN
  DECLARE v_PayType INT;
  DECLARE v_PostDateTime DATETIME;
  IF NOT EXISTS(SELECT 1 FROM Park_InChargeTemp w WHERE w.AutoID = CalcId) THEN
    SELECT 1 AS RtnCode, '未找到计费记录' AS RtnMsg;
  ELSE
    SELECT w.PayType INTO v_PayType FROM Park_InChargeTemp w WHERE w.AutoID = CalcId;
    CALL Park_PostChargeCore(2, CarNo, 2, v_PayType, CalcId, GlideNo, NULL,
                             IFNULL(DayPaySum, 0) + IFNULL(NightPaySum, 0), GlideNo, ChargeDateTime,
                             DayPayTime, NightPayTime, DayPaySum, NightPaySum,
                             CONCAT('LormeTo PayNo=', IFNULL(PayNo, ''), ' CompanyNo=', IFNULL(CompanyNo, '')),
                             1, v_PostDateTime);
    SELECT 0 AS RtnCode, 'OK' AS RtnMsg;
  END IF;
END$$

-- ---------------------------------------------------------------------------------------------
-- Other procedures the jobs call
-- ---------------------------------------------------------------------------------------------

-- ProcCalcBase.CloneTempChargeInfo(calcId): a copy of the pending charge AutoId of
-- Park_InChargeTemp as a new pending row without an order (BillSN empty, created now), so a new
-- order can be bound to it while the original stays as it is. Result: AutoId (BIGINT) of the copy;
-- no row when AutoId has no pending row (the caller then keeps its id).
CREATE PROCEDURE spReinsertParkInChargeTemp(IN AutoId BIGINT)
BEGIN
  IF EXISTS(SELECT 1 FROM Park_InChargeTemp w WHERE w.AutoID = AutoId) THEN
    INSERT INTO Park_InChargeTemp (Aeceivable, Amount, AreaID, BillSN, CalcType, CardID, CardInDetailId, CardInID,
           CardNo, CarType, Charge, ChargeDateTime, ChargeInDateTime, ChargeOutDateTime, Charger, ChargeTime,
           ChargeWorkStationNo, CreateDateTime, DayCharge, DayChargeTime, Discount, DiscountMoney, DiscountParktime,
           InDateTime, IsCenterCharge, IsDeviceCharge, MobileChargeType, NightCharge, NightChargeTime, OutDateTime,
           ParkTime, PayType, ScoreDiscount, ScoreDiscountMoney, ShoppingBillDiscount, ShoppingBillDiscountMoney)
    SELECT w.Aeceivable, w.Amount, w.AreaID, NULL, w.CalcType, w.CardID, w.CardInDetailId, w.CardInID,
           w.CardNo, w.CarType, w.Charge, w.ChargeDateTime, w.ChargeInDateTime, w.ChargeOutDateTime, w.Charger, w.ChargeTime,
           w.ChargeWorkStationNo, NOW(3), w.DayCharge, w.DayChargeTime, w.Discount, w.DiscountMoney, w.DiscountParktime,
           w.InDateTime, w.IsCenterCharge, w.IsDeviceCharge, w.MobileChargeType, w.NightCharge, w.NightChargeTime, w.OutDateTime,
           w.ParkTime, w.PayType, w.ScoreDiscount, w.ScoreDiscountMoney, w.ShoppingBillDiscount, w.ShoppingBillDiscountMoney
      FROM Park_InChargeTemp w WHERE w.AutoID = AutoId;
    SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS AutoId;
  END IF;
END$$

-- Number of character positions in which two plates differ, plus the difference of their lengths.
CREATE FUNCTION Fun_PlateDiff(p_a VARCHAR(50), p_b VARCHAR(50)) RETURNS INT
DETERMINISTIC
BEGIN
  DECLARE v_i INT DEFAULT 1;
  DECLARE v_n INT DEFAULT LEAST(CHAR_LENGTH(IFNULL(p_a, '')), CHAR_LENGTH(IFNULL(p_b, '')));
  DECLARE v_d INT DEFAULT ABS(CHAR_LENGTH(IFNULL(p_a, '')) - CHAR_LENGTH(IFNULL(p_b, '')));
  WHILE v_i <= v_n DO
    IF SUBSTRING(p_a, v_i, 1) <> SUBSTRING(p_b, v_i, 1) THEN
      SET v_d = v_d + 1;
    END IF;
    SET v_i = v_i + 1;
  END WHILE;
  RETURN v_d;
END$$

-- CarInDaoSqlServer.GetCurrCarInListByLike: fuzzy plate search among the cars in the park.
-- Rule: Park_InData rows whose entry hour (0-23) lies from StartTime to EndTime (both "HH"; a
-- start after the end wraps past midnight), whose PlateColor is PlateColor when that is not empty,
-- and, when IncludeMonthCard is 0, that are not monthly cards (Park_CardInfo ParkCardTypeID 26/27);
-- with PlateNo not empty, only plates that contain it or differ from it in at most 2 characters
-- (Fun_PlateDiff), closest first, then newest entry first; at most PagePhone rows (12 when not > 0).
-- VehicleColor, VehicleSize, FullName and Reserved have no column to match and are not used.
-- Columns: CardInID, CardNo, LicensePlate, InDateTime, CarPlace, Photo_In (entry detail).
CREATE PROCEDURE GetSimPlate(IN PlateNo VARCHAR(50), IN VehicleColor VARCHAR(50), IN VehicleSize VARCHAR(50),
                             IN PlateColor VARCHAR(50), IN FullName VARCHAR(50), IN StartTime VARCHAR(10),
                             IN EndTime VARCHAR(10), IN Reserved VARCHAR(50), IN PagePhone SMALLINT,
                             IN IncludeMonthCard TINYINT)
BEGIN
  DECLARE v_Plate VARCHAR(50) DEFAULT TRIM(IFNULL(PlateNo, ''));
  DECLARE v_From INT DEFAULT IFNULL(CAST(NULLIF(TRIM(StartTime), '') AS SIGNED), 0);
  DECLARE v_To INT DEFAULT IFNULL(CAST(NULLIF(TRIM(EndTime), '') AS SIGNED), 23);
  DECLARE v_Rows INT DEFAULT IF(IFNULL(PagePhone, 0) > 0, PagePhone, 12);

  SELECT a.CardInID, a.CardNo, a.LicensePlate, a.InDateTime, a.CarPlace,
         (SELECT d.Photo_In FROM Park_InDataDetail d WHERE d.CardInID = a.CardInID
           ORDER BY IF(d.InDateTime = a.InDateTime, 0, 1), d.AutoID LIMIT 1) AS Photo_In
    FROM Park_InData a
   WHERE (IF(v_From <= v_To, HOUR(a.InDateTime) BETWEEN v_From AND v_To,
             HOUR(a.InDateTime) >= v_From OR HOUR(a.InDateTime) <= v_To))
     AND (IFNULL(PlateColor, '') = '' OR a.PlateColor = PlateColor)
     AND (IFNULL(IncludeMonthCard, 1) <> 0
          OR NOT EXISTS(SELECT 1 FROM Park_CardInfo c WHERE c.CardNo = a.CardNo AND c.ParkCardTypeID IN (26, 27)))
     AND (v_Plate = '' OR INSTR(a.LicensePlate, v_Plate) > 0 OR Fun_PlateDiff(a.LicensePlate, v_Plate) <= 2)
   ORDER BY IF(v_Plate = '', 0, Fun_PlateDiff(a.LicensePlate, v_Plate)), a.InDateTime DESC
   LIMIT v_Rows;
END$$

-- CarInDaoSqlServer.GetParkLotSurplusInfos ("Exec spGetParkLot"): lots per area. Rule: the rows
-- of Fun_GetParkCarNumber(Fun_GetMonthReserveConfig()) (view tvf_Fun_GetParkCarNumber) with the
-- counter corrections of Park_CounterRecord, as CarInDaoSqlServer's own surplus query computes
-- them: ParkCountNumber = counted in - counted out + ReviseNumber, UseLotNow = UseLot -
-- ParkCountNumber, at most Total. Columns: AreaId, AreaNo, Total, Reserve, ReviseNumber,
-- MonthNumber, TempNumber, MonthReserved, UseLot, used, ReservUse, LastIn, LastOut,
-- ParkCountNumber, UseLotNow.
CREATE PROCEDURE spGetParkLot()
BEGIN
  SELECT x.AreaId, x.AreaNo, x.Total, x.Reserve, x.ReviseNumber, x.MonthNumber, x.TempNumber, x.MonthReserved,
         x.UseLot, x.used, x.ReservUse, x.LastIn, x.LastOut,
         x.LastIn - x.LastOut + x.ReviseNumber AS ParkCountNumber,
         LEAST(x.UseLot - (x.LastIn - x.LastOut + x.ReviseNumber), x.Total) AS UseLotNow
    FROM (SELECT A.AreaID AS AreaId, A.AreaNo, A.Total, A.Reserve, A.ReviseNumber, A.MonthNumber, A.TempNumber,
                 A.MonthReserved, A.UseLot, A.used, A.ReservUse,
                 IFNULL((SELECT SUM(r.LastIn) FROM Park_CounterRecord r WHERE r.InAreaID = A.AreaID AND r.InAreaID <> 0), 0)
               + IFNULL((SELECT SUM(r.LastOut) FROM Park_CounterRecord r WHERE r.OutAreaID = A.AreaID AND r.OutAreaID <> 0), 0) AS LastIn,
                 IFNULL((SELECT SUM(r.LastIn) FROM Park_CounterRecord r WHERE r.OutAreaID = A.AreaID AND r.OutAreaID <> 0), 0)
               + IFNULL((SELECT SUM(r.LastOut) FROM Park_CounterRecord r WHERE r.InAreaID = A.AreaID AND r.InAreaID <> 0), 0) AS LastOut
            FROM tvf_Fun_GetParkCarNumber A
           WHERE A.MonthReserve = (Fun_GetMonthReserveConfig() <> 0)) x
   ORDER BY x.AreaId;
END$$

-- CarInDaoSqlServer.UpdateParkIndataFromPls (the parking-space guidance system, 车位引导, reports a
-- car on a space). Rule: a plate CardNo with no entry record gets one from the guidance data
-- (Park_InData and its Park_InDataDetail: entry time InDate, entry photo ImgDataPath, plate
-- material 4, RecordFlag 'PLS') so the car can be found and charged; a plate already in the park
-- only gets ImgDataPath as its entry photo when its entry detail has none. The caller then writes
-- CarPlace itself.
CREATE PROCEDURE GetDateFromCWYD(IN CardNo VARCHAR(50), IN ImgDataPath VARCHAR(255), IN InDate DATETIME)
BEGIN
  DECLARE v_CardInId BIGINT DEFAULT 0;
  IF IFNULL(CardNo, '') <> '' THEN
    SELECT a.CardInID INTO v_CardInId FROM Park_InData a WHERE a.LicensePlate = CardNo
     ORDER BY a.InDateTime DESC LIMIT 1;
    IF v_CardInId = 0 THEN
      INSERT INTO Park_InData (CardID, CardNo, LicensePlate, InDateTime, CardMaterial, RecordFlag)
      VALUES (CardNo, CardNo, CardNo, IFNULL(InDate, NOW()), 4, 'PLS');
      SET v_CardInId = LAST_INSERT_ID();
      INSERT INTO Park_InDataDetail (CardInID, InDateTime, InLicensePlate, Photo_In)
      SELECT a.CardInID, a.InDateTime, a.LicensePlate, ImgDataPath FROM Park_InData a WHERE a.CardInID = v_CardInId;
    ELSE
      UPDATE Park_InDataDetail d SET d.Photo_In = ImgDataPath
       WHERE d.CardInID = v_CardInId AND IFNULL(d.Photo_In, '') = '' AND IFNULL(ImgDataPath, '') <> '';
    END IF;
  END IF;
END$$

-- CarInDaoSqlServer.UpdateParkIndataFromDelete (run before every BsCalculator calculation with the
-- credential). Rule: when plate CardNo has no entry record left (it has gone out), its
-- parking-space group records are closed the way the group-status job closes them: its
-- PLS_ParkLotGroupStatus rows are deleted and its open PLS_ParkLotGroupHisStatus rows get Status 0
-- and OutDate now. A car still in the park is left alone. Rows affected > 0 tells the caller
-- something was closed.
CREATE PROCEDURE GetDateFromOutData(IN CardNo VARCHAR(50))
BEGIN
  IF IFNULL(CardNo, '') <> '' AND NOT EXISTS(SELECT 1 FROM Park_InData a WHERE a.LicensePlate = CardNo) THEN
    DELETE g FROM PLS_ParkLotGroupStatus g WHERE g.LicensePlateNo = CardNo;
    UPDATE PLS_ParkLotGroupHisStatus h SET h.Status = 0, h.OutDate = NOW()
     WHERE h.LicensePlateNo = CardNo AND h.Status = 1;
  END IF;
END$$

-- CarInDaoSqlServer.UpdateParkLotStatus: the current state of one parking space. Rule: the
-- space's row of PLS_ParkLotStatus (status, read by the LED boards) and of PLS_ParkLotStatus_Fix
-- (status, plate, time, photo, read by the position queries) are written, inserted when missing.
-- The picture bytes ImgData / ImgThumsData are not kept (the caller passes NULL); the change
-- history is the caller's AddParkLotStatusChange.
CREATE PROCEDURE PLS_ParkLotStatus_Update(IN ParkLotNo VARCHAR(50), IN Status INT, IN LicensePlateNo VARCHAR(50),
                                          IN InDate DATETIME, IN ImgData LONGBLOB, IN ImgThumsData LONGBLOB,
                                          IN ImgDataPath VARCHAR(255))
BEGIN
  IF EXISTS(SELECT 1 FROM PLS_ParkLotStatus s WHERE s.ParkLotNo = ParkLotNo) THEN
    UPDATE PLS_ParkLotStatus s SET s.Status = Status WHERE s.ParkLotNo = ParkLotNo;
  ELSE
    INSERT INTO PLS_ParkLotStatus (ParkLotNo, Status) VALUES (ParkLotNo, Status);
  END IF;
  IF EXISTS(SELECT 1 FROM PLS_ParkLotStatus_Fix f WHERE f.ParkLotNo = ParkLotNo) THEN
    UPDATE PLS_ParkLotStatus_Fix f
       SET f.Status = Status, f.LicensePlateNo = LicensePlateNo, f.InDate = InDate, f.ImgDataPath = ImgDataPath
     WHERE f.ParkLotNo = ParkLotNo;
  ELSE
    INSERT INTO PLS_ParkLotStatus_Fix (ParkLotNo, Status, LicensePlateNo, InDate, ImgDataPath)
    VALUES (ParkLotNo, Status, LicensePlateNo, InDate, ImgDataPath);
  END IF;
END$$

DELIMITER ;
