-- Start data, loaded by scripts/start.sh after the schema (the tests bring their own rows):
-- lane controller C01 (deviceID 1) of workstation WS1 on PC1 at 127.0.0.1, where stubs/Devices
-- answers on the lane port (Sys_InfoSet System/AppPort), and a car type with its temporary tariff
-- (15 free minutes, 5 for the first hour, 3 for each hour after) for the entry and exit notices.
insert into Pub_PCSet(PCNo, IPAddress) values ('PC1', '127.0.0.1');
insert into Park_WorkStation(WorkStationNo, PCNo) values ('WS1', 'PC1');
insert into Park_Controller(ControllerNO, DeviceID, WorkStationNo, FullName) values ('C01', 1, 'WS1', '1号出入口');
insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'AppPort', '13700');
insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 15);
insert into Park_TariffM(TariffID, CarType, ChargeMode) values (1, 1, 2);
insert into Park_ChargePeriod(TariffID, StTime, EndTime, FstSectTime, FstSectCharge, SectTime, SectCharge)
    values (1, '2000-01-01 00:00:00', '2000-01-01 00:00:00', 60, 5, 60, 3);
