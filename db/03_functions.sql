-- Functions called from the program's SQL text: dbo.Fun_GetMonthReserveConfig() (scalar) and the
-- table-valued functions Fun_GetParkCarNumber(int) and Fun_GetParkCarNumber2(int).
-- Their SQL Server bodies are not in the repository; the results below follow what the callers
-- read (CarInDaoSqlServer SQL_GET_PARKLOT_SURPLUSINFO, EltaroGetParkInfoHandler,
-- TelneViaetParkingSpacesByGroupNoHandler).
--
-- HOW THE TABLE-VALUED FUNCTIONS ARE CALLED
-- MariaDB has no table-valued functions. Their only argument is the "month reserve" switch
-- (callers pass Fun_GetMonthReserveConfig(), 0 or 1). The views tvf_Fun_GetParkCarNumber and
-- tvf_Fun_GetParkCarNumber2 hold the rows for both switch values, told apart by the column
-- MonthReserve (0 or 1). The SQL Server stand-in runs `FROM F(args) A` as `CALL F(args)` first and
-- then reads the temporary table F, so each function is a procedure that fills that table from
-- its view.
-- The scalar function is a real MariaDB function: dbo.Fun_GetMonthReserveConfig() ->
-- Fun_GetMonthReserveConfig().
--
-- Columns of tvf_Fun_GetParkCarNumber (one row per Park_AreaParams area and MonthReserve value;
-- the counts are whole numbers, typed BIGINT by MariaDB; every caller converts them with
-- Convert.ToInt32 or sums them):
--   AreaID, AreaNo, Total        from Park_AreaParams
--   used           vehicles now in the area (Park_InData rows)
--   ReservUse      MonthReserve=1: monthly-card vehicles in the park that occupy reserved lots
--                  (at most Reserve); 0 otherwise
--   MonthNumber    monthly-card vehicles in the area not counted in ReservUse
--   TempNumber     other vehicles in the area (used - monthly-card vehicles)
--   Reserve, MonthReserved
--                  MonthReserve=1: lots reserved for monthly cards = valid monthly cards
--                  (Park_CardInfo ParkCardTypeID 26/27, status not 3, ExpiryDate >= now);
--                  0 otherwise
--   ReviseNumber   manual correction, always 0 (no table holds it)
--   UseLot         free lots: Total - Reserve - TempNumber - MonthNumber, not below 0
-- A monthly-card vehicle is a Park_InData row whose CardNo is in Park_CardInfo with
-- ParkCardTypeID 26 or 27. tvf_Fun_GetParkCarNumber2 has the same rows and columns.

DELIMITER $$

CREATE FUNCTION Fun_GetMonthReserveConfig() RETURNS INT
READS SQL DATA
BEGIN
  -- 1 when Sys_InfoSet has ItemName 'MonthReserve' with ItemValue '1' (as EltaroGetParkInfoHandler
  -- reads it), else 0.
  RETURN IF(EXISTS(SELECT 1 FROM Sys_InfoSet WHERE ItemName = 'MonthReserve' AND ItemValue = '1'), 1, 0);
END$$

DELIMITER ;

CREATE VIEW tvf_Fun_GetParkCarNumber AS
SELECT s.MonthReserve, s.AreaID, s.AreaNo, s.Total, s.Reserve, s.ReviseNumber,
       s.MonthIn - s.ReservUse AS MonthNumber,
       s.TempNumber,
       s.Reserve AS MonthReserved,
       GREATEST(s.Total - s.Reserve - s.TempNumber - (s.MonthIn - s.ReservUse), 0) AS UseLot,
       s.used, s.ReservUse
  FROM (SELECT p.MonthReserve, a.AreaID, a.AreaNo, IFNULL(a.Total, 0) AS Total,
               IF(p.MonthReserve = 1, m.Cards, 0) AS Reserve,
               0 AS ReviseNumber,
               IFNULL(i.MonthIn, 0) AS MonthIn,
               IFNULL(i.Used, 0) - IFNULL(i.MonthIn, 0) AS TempNumber,
               IFNULL(i.Used, 0) AS used,
               IF(p.MonthReserve = 1, LEAST(IFNULL(i.MonthIn, 0), m.Cards), 0) AS ReservUse
          FROM Park_AreaParams a
          CROSS JOIN (SELECT 0 AS MonthReserve UNION ALL SELECT 1) p
          CROSS JOIN (SELECT COUNT(*) AS Cards FROM Park_CardInfo
                       WHERE ParkCardTypeID IN (26, 27) AND IFNULL(ParkCardStatusID, 1) <> 3
                         AND ExpiryDate >= NOW()) m
          LEFT JOIN (SELECT d.AreaID, COUNT(*) AS Used,
                            SUM(IF(c.CardNo IS NULL, 0, 1)) AS MonthIn
                       FROM Park_InData d
                       LEFT JOIN Park_CardInfo c ON c.CardNo = d.CardNo AND c.ParkCardTypeID IN (26, 27)
                      GROUP BY d.AreaID) i ON i.AreaID = a.AreaID) s;

CREATE VIEW tvf_Fun_GetParkCarNumber2 AS
SELECT * FROM tvf_Fun_GetParkCarNumber;

DELIMITER $$

CREATE PROCEDURE Fun_GetParkCarNumber(IN ReserveSwitch INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS Fun_GetParkCarNumber;
  CREATE TEMPORARY TABLE Fun_GetParkCarNumber AS
    SELECT * FROM tvf_Fun_GetParkCarNumber WHERE MonthReserve = (IFNULL(ReserveSwitch, 0) <> 0);
END$$

CREATE PROCEDURE Fun_GetParkCarNumber2(IN ReserveSwitch INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS Fun_GetParkCarNumber2;
  CREATE TEMPORARY TABLE Fun_GetParkCarNumber2 AS
    SELECT * FROM tvf_Fun_GetParkCarNumber2 WHERE MonthReserve = (IFNULL(ReserveSwitch, 0) <> 0);
END$$

DELIMITER ;
