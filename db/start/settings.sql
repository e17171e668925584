-- Start settings, loaded by scripts/start.sh after the schema (the tests bring their own rows):
-- the access controllers' door-open command (hexadecimal, acss/door/open), the most orders one e-invoice
-- may cover (cat/einvoice/open) and the minutes a paid car has to leave.
insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Acss', 'AcssDoorOpenCmd', '0x2100');
insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxOrderQtyInEveryEInvoince', '10');
insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'FreeLeaveMinute', '15');
