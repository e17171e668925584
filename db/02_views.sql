-- Views read by the parking program (their SQL Server definitions are not in the repository;
-- these are derived from the readers: CarInDaoSqlServer.GetTraffic, CarInDaoCsSqlServer.GetTraffic,
-- EltaroSetMCardInfoHandler).

-- Every entry through a lane: vehicles still in the park and vehicles that have left.
-- Read: Count(CardInId) ... where InDateTime between .. and InControllerNo <> ''.
CREATE VIEW VW_Park_InDataRecord AS
SELECT a.CardInID, b.InDateTime, b.InControllerNo, a.CardNo, a.LicensePlate, a.AreaID
  FROM Park_InData a
  JOIN Park_InDataDetail b ON b.CardInID = a.CardInID
UNION ALL
SELECT c.CardInOutID, d.InDateTime, d.InControllerNo, c.CardNo, c.LicensePlate, c.AreaID
  FROM Park_InOutData c
  JOIN Park_InOutDataDetail d ON d.CardInOutID = c.CardInOutID;

-- Finished visits with the exit lane. Read: Count(CardinOutId) ... where LeaveDateTime between ..
-- and OutControllerNo <> ''.
CREATE VIEW VW_Park_InOutData AS
SELECT a.CardInOutID, a.CardNo, a.LicensePlate, a.AreaID, a.InDateTime, a.LeaveDateTime,
       b.InControllerNo, b.OutControllerNo
  FROM Park_InOutData a
  LEFT JOIN Park_InOutDataDetail b ON b.CardInOutID = a.CardInOutID;

-- Card register. Read: a.CardNo, a.Cardstatus, a.CardId (joined to Park_CardInfo on CardNo).
-- TEMPTABLE: MariaDB then names the result columns as the reader writes them (a.Cardstatus), as SQL Server does.
CREATE ALGORITHM=TEMPTABLE VIEW vw_Pub_CardInfo AS
SELECT CardID, CardNo, NumNo, CardMaterial, CardStatus, UserNo, StartDateTime, IssueDateTime
  FROM Pub_CardInfo;
