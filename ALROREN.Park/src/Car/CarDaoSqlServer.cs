/*
 * Reads and writes a parking system's SQL Server tables through one shared DbContext. The tables
 * hold car bindings, car types, in/out blacklist entries, no-password-pay cars, monthly online-pay
 * records, area parameters and a parking-lot status change log. Every statement is built as
 * literal T-SQL text with string.Format or StringBuilder and run through Excute, QueryTable or
 * GetSingle. Reads pass each DataRow to a static mapper that copies columns into a model, skipping
 * DBNull for most optional columns. Existence checks run a COUNT query and compare it with zero.
 * One method wraps two lookups and an insert in a transaction on the shared context and then
 * commits or rolls back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.WSModel;
using TordeNia.Common.Data;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// Implements CarDao for SQL Server. No method in this class passes SQL parameters; every value
    /// is written into the statement text, with caller strings routed through
    /// TSqlBuilder.GetValue4SqlServer first.
    /// </summary>
    public class CarDaoSqlServer : CarDao
    {
        #region Sql

        /// <summary>
        /// The trailing WHERE 1 = 1 lets callers add conditions by appending " AND ...", as
        /// GetCarByLicensePlate does. The raw CarType id comes back as CarTypeID, while the alias
        /// CarType carries the type name from the subselect. GetCarInfo reads these two columns
        /// separately.
        /// </summary>
        const string SQL_GET_CAR = @"
            SELECT a.CarID,a.LicensePlateNo,a.LicensePlateNo2,a.CarType AS CarTypeID,a.BrandID
                  ,a.ColorID,a.CardNo,a.GroupID,a.Description,a.COperID
                  ,a.CDateTime,a.LMOperID,a.LMDateTime,a.CarDot
                  ,(SELECT CarTypeName FROM Park_CarType WHERE CarTypeID = a.CarType) AS CarType
                  ,(SELECT BrandName FROM Park_CarBrand WHERE BrandID = a.BrandID) AS BrandName
                  ,(SELECT ColorName FROM Park_CarColor WHERE ColorID = a.ColorID) AS ColorName
              FROM Park_CarInfo a
             WHERE 1 = 1";

        /// <summary>
        /// {0} takes the comma-joined value list that AddCar builds. That list must follow this
        /// column order: plate, brand, card, type, creator id, create time, modifier id, modify
        /// time. Columns not listed, such as LicensePlateNo2, ColorID and GroupID, get whatever the
        /// table supplies.
        /// </summary>
        const string SQL_INSERT_CAR = @"
            INSERT INTO Park_CarInfo
                       (LicensePlateNo
                       ,BrandID
                       ,CardNo
                       ,CarType
                       ,COperID
                       ,CDateTime
                       ,LMOperID
                       ,LMDateTime)
                 VALUES
                       ({0})";
        /// <summary>
        /// Filled by AddCarType(string, int) with the quoted name followed by the numeric tariff
        /// id.
        /// </summary>
        const string SQL_INSERT_CARTYPE = @"
            INSERT INTO Park_CarType
                        (CarTypeName
                         ,CarTariffID)
                 VALUES
                        ({0})";

        /// <summary>
        /// Filled by AddCarTyPe. Its value list must supply these fourteen columns in exactly this
        /// order.
        /// </summary>
        const string SQL_INSERT_CARTYPEMODEL = @"
            INSERT INTO Park_CarType
                        (CarTypeName,Height,Weight,DefaultCharge,ETCCarType,AuoIdentify,TimeLtd,FreeMin,StoredLtd
                        ,PlateColor,NotInCenterCharge,Description,CarTariffID,CDateTime)
                 VALUES
                        ({0})";

        /// <summary>
        /// Filled by AddRalleRenPreCarOut with four quoted values in column order.
        /// </summary>
        const string SQL_INSERT_CMPARKPREOUT = @"
            INSERT INTO RalleRen_PreCarOut
                        (Plate,Color,RallerenTimestamp,RallerenExit)
                 VALUES
                        ({0})";

        const string SQL_INSERT_BLACKLIST = @"
            INSERT INTO Park_InOutBlackList
                        (PlateNo
                         ,BlackType
                         ,StartDateTime
                         ,EndDateTime
                         ,BlackHintID
                         ,Remark)
                  VALUES
                        ({0})";
        #endregion
        /// <summary>
        /// Assigned once in the constructor and used by every method. Because of that, the
        /// BeginTransaction, Commit and Rollback calls in AddParkLotStatusChange act on the same
        /// context every other call here uses.
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// Gives subclasses the same context. Methods use _db and Db interchangeably, and both
        /// refer to one object.
        /// </summary>
        protected DbContext Db
        {
            get { return _db; }
        }

        public CarDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Returns every Park_AreaParams row as a model. The result is an empty list, never null,
        /// when the table is empty or QueryTable returns null.
        /// </summary>
        public List<AreaParamsModel> GetAreaInfo()
        {
            const string sql = @"select * from Park_AreaParams ";
            var dt = _db.QueryTable(sql);
            var plList = new List<AreaParamsModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var pl = new AreaParamsModel();

                    // Calls the private static overload of the same name, which copies the row
                    // into the new model.
                    GetAreaInfo(row, pl);
                    plList.Add(pl);
                }
            }
            return plList;
        }

        /// <summary>
        /// 添加白名单
        /// </summary>
        /// <returns></returns>
        public int AddParkBlackList(ParkBlackList parkBlackList)
        {

            // BlackType and BlackHintID are written unquoted as numbers. The three DateTime values
            // are written inside quotes using string.Format's default current-culture text, so the
            // server must be able to parse that form. The two user strings go through
            // GetValue4SqlServer before being quoted.
            return Db.Excute(string.Format(@"INSERT INTO Park_InOutBlackList
                        (PlateNo
                         ,BlackType
                         ,StartDateTime
                         ,EndDateTime
                         ,BlackHintID
                         ,Remark
                         ,CDateTime)
                  VALUES('{0}',{1},'{2}','{3}',{4},'{5}','{6}')",
                    TSqlBuilder.GetValue4SqlServer(parkBlackList.PlateNo), parkBlackList.BlackType,
                    parkBlackList.StartDateTime,
                    parkBlackList.EndDateTime,
                    parkBlackList.BlackHintID, TSqlBuilder.GetValue4SqlServer(parkBlackList.Remark),
                    parkBlackList.CDateTime));
        }

        /// <summary>
        /// 删除白名单
        /// </summary>
        /// <returns></returns>
        public int DeleteParkBlackList(int autoId)
        {
            // Removes the row outright, unlike DelSetStatus, which only flags it as deleted.
            return Db.Excute(string.Format(@"DELETE FROM Park_InOutBlackList WHERE autoId = {0}", autoId));
        }

        /// <summary>
        /// 设置删除状态
        /// </summary>
        /// <returns></returns>
        public int DelSetStatus(DateTime delDateTime, int autoId)
        {
            // Soft delete: sets IsDelete = 1 and records delDateTime, and the row stays in place.
            // GetBlackList later maps both columns back. The plate and id lookups in this class do
            // not filter on IsDelete, so flagged rows still match them.
            return Db.Excute(string.Format("update Park_InOutBlackList set IsDelete=1,delDateTime='{0}' where autoId = {1}", delDateTime, autoId));

        }

        /// <summary>
        /// 根据车牌获取对象的实体
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        public ParkBlackList GetBlackListByPlateNo(string plateNo, long autoId)
        {
            ParkBlackList plList = null;
            // The autoId <> condition excludes one row, so this finds another entry with the same
            // plate than the one identified by autoId. Only the first returned row is mapped, and
            // the method returns null when none match.
            string sql = string.Format(@"SELECT * FROM Park_InOutBlackList WHERE PlateNo = '{0}' and autoId <> {1}", TSqlBuilder.GetValue4SqlServer(plateNo), autoId);
            DataTable dt = _db.QueryTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                plList = new ParkBlackList();
                GetBlackList(dt.Rows[0], plList);
            }
            return plList;
        }

        /// <summary>
        /// 根据autoID 查实体
        /// </summary>
        /// <param name="autoID"></param>
        /// <returns></returns>
        public ParkBlackList GetBlackListByAutoID(int autoID)
        {
            ParkBlackList plList = null;
            // Looks up a single entry by its key. Returns null when no row matches.
            string sql = string.Format(@"SELECT * FROM Park_InOutBlackList WHERE AutoID = {0}", autoID);
            DataTable dt = _db.QueryTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                plList = new ParkBlackList();
                GetBlackList(dt.Rows[0], plList);
            }
            return plList;
        }
        /// <summary>
        /// 判断服务端类型的ID字段是否存在
        /// </summary>
        /// <param name="blackRemarkId"></param>
        /// <returns></returns>
        public bool ExistsBlackRemark(int blackRemarkId)
        {
            // Returns true when at least one Park_BlackRemark row carries this id.
            string sql = string.Format(@"SELECT Count(*) from Park_BlackRemark where BlackRemID = {0}", blackRemarkId);
            return (Db.GetSingle<int>(sql) > 0);
        }

        /// <summary>
        /// 判断服务端类型的ID字段是否存在
        /// </summary>
        /// <param name="blackHintId"></param>
        /// <returns></returns>
        public bool ExistsBlackHint(int blackHintId)
        {
            // Returns true when at least one Park_BlackHint row carries this id.
            string sql = string.Format(@"SELECT Count(*) from Park_BlackHint where BlackHintID = {0}", blackHintId);
            return (Db.GetSingle<int>(sql) > 0);
        }
        /// <summary>
        /// 修改黑白名单
        /// </summary>
        /// <param name="parkBlackList"></param>
        /// <returns></returns>
        public int UpdateParkBlackList(ParkBlackList parkBlackList)
        {
            // The placeholders are used out of order: {6} (AutoID) goes into the WHERE clause and
            // {7} (PlateNo) into SET. Any change to the argument list must keep these indexes in
            // step. LMDateTime is taken from the model as given, not stamped here.
            return Db.Excute(string.Format(@"UPDATE Park_InOutBlackList SET BlackType = {0},StartDateTime = '{1}',EndDateTime = '{2}', BlackHintID = {3},Remark = '{4}',LMDateTime = '{5}',PlateNo = '{7}' WHERE AutoId = {6}",
                 parkBlackList.BlackType, parkBlackList.StartDateTime, parkBlackList.EndDateTime, parkBlackList.BlackHintID, TSqlBuilder.GetValue4SqlServer(parkBlackList.Remark)
                 , parkBlackList.LMDateTime, parkBlackList.AutoID, TSqlBuilder.GetValue4SqlServer(parkBlackList.PlateNo)));
        }

        public bool ExistsAutoId(int autoId)
        {
            // Counts rows with this key; a positive count means the entry exists.
            string sql = string.Format(@"SELECT COUNT(*) FROM Park_InOutBlackList WHERE AUTOID = {0}", autoId);
            return (Db.GetSingle<int>(sql) > 0);
        }

        /// <summary>
        /// 判断车牌是否存在
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns>存在返回true,不存在返回false</returns>
        public bool ExistsPlateNo(string plateNo, long autoId)
        {
            // Counts rows with the same plate other than the row autoId, which tells whether
            // saving that row's plate would duplicate another entry.
            string sql = string.Format(@"SELECT COUNT(*) FROM Park_InOutBlackList WHERE PlateNo = '{0}' and AutoId <> {1}", TSqlBuilder.GetValue4SqlServer(plateNo), autoId);
            return (Db.GetSingle<int>(sql) > 0);
        }

        /// <summary>
        /// 判断车牌是否存在
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns>存在返回true,不存在返回false</returns>
        public bool ExistsPlateNo(string plateNo)
        {
            // Counts every row with the plate, including rows flagged by DelSetStatus.
            string sql = string.Format(@"SELECT COUNT(*) FROM Park_InOutBlackList WHERE PlateNo = '{0}'", TSqlBuilder.GetValue4SqlServer(plateNo));
            return (Db.GetSingle<int>(sql) > 0);
        }
        /// <summary>
        /// 获取AutoId 唯一ID
        /// </summary>
        /// <param name="stTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns></returns>
        public long GetAutoId(DateTime stTime, DateTime endTime, string plateNo)
        {
            // Matches on exact start time, end time and plate. The dates are formatted with the
            // current culture, so the text must parse to the stored values for the row to be
            // found.
            string sql = String.Format(@"SELECT AutoId FROM Park_InOutBlackList WHERE StartDateTime = '{0}' and EndDateTime = '{1}' and PlateNo = '{2}'", stTime, endTime, TSqlBuilder.GetValue4SqlServer(plateNo));
            return Db.GetSingle<long>(sql);
        }
        /// <summary>
        /// AutoID, StartDateTime and EndDateTime are read unconditionally, so a NULL in any of them
        /// makes Convert throw InvalidCastException. A NULL PlateNo becomes an empty string through
        /// Convert.ToString. The remaining fields keep the model's defaults when NULL. The row must
        /// contain every column named here, including DelOperID and DelDateTime, or the DataRow
        /// indexer throws.
        /// </summary>
        public static void GetBlackList(DataRow row, ParkBlackList plList)
        {
            plList.AutoID = Convert.ToInt64(row["AutoID"]);
            plList.StartDateTime = Convert.ToDateTime(row["StartDateTime"]);
            plList.EndDateTime = Convert.ToDateTime(row["EndDateTime"]);
            plList.PlateNo = Convert.ToString(row["PlateNo"]);
            if (DBNull.Value != row["BlackType"])
            {
                plList.BlackType = Convert.ToInt32(row["BlackType"]);
            }
            if (DBNull.Value != row["BlackHintID"])
            {
                plList.BlackHintID = Convert.ToInt32(row["BlackHintID"]);
            }
            if (DBNull.Value != row["Remark"])
            {
                plList.Remark = Convert.ToString(row["Remark"]);
            }
            if (DBNull.Value != row["IsDelete"])
            {
                plList.IsDelete = Convert.ToBoolean(row["IsDelete"]);
            }
            if (DBNull.Value != row["COperID"])
            {
                plList.COperID = Convert.ToInt32(row["COperID"]);
            }
            if (DBNull.Value != row["CDateTime"])
            {
                plList.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            }
            if (DBNull.Value != row["LMOperID"])
            {
                plList.LMOperID = Convert.ToInt32(row["LMOperID"]);
            }
            if (DBNull.Value != row["LMDateTime"])
            {
                plList.LMDateTime = Convert.ToDateTime(row["LMDateTime"]);
            }
            if (DBNull.Value != row["DelOperID"])
            {
                plList.DelOperID = Convert.ToInt32(row["DelOperID"]);
            }
            if (DBNull.Value != row["DelDateTime"])
            {
                plList.DelDateTime = Convert.ToDateTime(row["DelDateTime"]);
            }
        }

        /// <summary>
        /// Fills the area number, id and separate-charge flag, leaving any NULL column at the
        /// model's default.
        /// </summary>
        private static void GetAreaInfo(DataRow row, AreaParamsModel model)
        {
            if (DBNull.Value != row["AreaNo"])
            {
                model.AreaNo = Convert.ToString(row["AreaNo"]);
            }
            if (DBNull.Value != row["AreaID"])
            {
                model.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (DBNull.Value != row["ChargeSeparate"])
            {
                model.ChargeSeparate = Convert.ToBoolean(row["ChargeSeparate"]);
            }
        }

        private static void GetCarTypeInfo(DataRow row, CarTypeModel model)
        {
            // CarTypeName uses ToString, so a NULL there becomes an empty string instead of
            // throwing. Every other column is copied only when it is not NULL.
            model.CarTypeName = row["CarTypeName"].ToString();
            if (DBNull.Value != row["Height"])
            {
                model.Height = Convert.ToDecimal(row["Height"]);
            }
            if (DBNull.Value != row["Weight"])
            {
                model.Weight = Convert.ToDecimal(row["Weight"]);
            }
            if (DBNull.Value != row["DefaultCharge"])
            {
                model.DefaultCharge = Convert.ToBoolean(row["DefaultCharge"]);
            }
            if (DBNull.Value != row["ETCCarType"])
            {
                model.ETCCarType = Convert.ToInt32(row["ETCCarType"]);
            }
            if (DBNull.Value != row["AuoIdentify"])
            {
                model.AuoIdentify = Convert.ToInt32(row["AuoIdentify"]);
            }
            if (DBNull.Value != row["TimeLtd"])
            {
                model.TimeLtd = Convert.ToBoolean(row["TimeLtd"]);
            }
            if (DBNull.Value != row["FreeMin"])
            {
                model.FreeMin = Convert.ToInt32(row["FreeMin"]);
            }
            if (DBNull.Value != row["StoredLtd"])
            {
                model.StoredLtd = Convert.ToBoolean(row["StoredLtd"]);
            }
            if (DBNull.Value != row["PlateColor"])
            {
                model.PlateColor = Convert.ToString(row["PlateColor"]);
            }
            if (DBNull.Value != row["NotInCenterCharge"])
            {
                model.NotInCenterCharge = Convert.ToBoolean(row["NotInCenterCharge"]);
            }
            if (DBNull.Value != row["Description"])
            {
                model.Description = Convert.ToString(row["Description"]);
            }
            if (DBNull.Value != row["CarTariffID"])
            {
                model.CarTariffID = Convert.ToInt32(row["CarTariffID"]);
            }
            if (DBNull.Value != row["CarTypeID"])
            {
                model.CarTypeID = Convert.ToInt32(row["CarTypeID"]);
            }

        }

        public bool IsCartypeBind(int carTypeId)
        {
            // UNION ALL stacks the car type ids used by Park_TariffM and Park_MonthTariff, then
            // counts matches. For example, type 3 referenced once in each table gives a count of
            // 2, so the method returns true; a type referenced by neither gives 0 and false.
            string sql = string.Format(@"select COUNT(*) from (select CarType as CarType from Park_TariffM union all select CarTypeID as CarType from Park_MonthTariff) a where CarType = {0}", carTypeId);
            var count = Db.GetSingle<int>(sql);
            return count > 0;
        }

        public int UpdateCarType(CarTypeModel carType)
        {
            // Stamps the caller's model with the current local time.
            carType.LMDateTime = DateTime.Now;

            // Only fields that carry a value are added, and each piece ends with a comma. The
            // fixed UploadStatus = 0 assignment always closes the SET list, so the statement stays
            // well formed even when no optional field is set. Example: with only Height = 1.8 and
            // FreeMin = 15 set, the text becomes "UPDATE Park_CarType SET Height=1.8,FreeMin=15,
            // UploadStatus = 0 where CarTypeName ='…'".
            StringBuilder builder = new StringBuilder("UPDATE Park_CarType SET ");
            if (carType.Height.HasValue)
            {
                // StringBuilder.Append writes a decimal in the current culture's format, so the
                // decimal separator must be one the server accepts.
                builder.Append("Height=").Append(carType.Height).Append(",");
            }
            if (carType.Weight.HasValue)
            {
                builder.Append("Weight=").Append(carType.Weight).Append(",");
            }
            if (carType.DefaultCharge.HasValue)
            {
                // The boolean flags are written as 1 or 0 through Convert.ToInt32.
                builder.Append("DefaultCharge=").Append(Convert.ToInt32(carType.DefaultCharge)).Append(",");
            }
            if (carType.ETCCarType.HasValue)
            {
                builder.Append("ETCCarType=").Append(carType.ETCCarType).Append(",");
            }
            if (carType.AuoIdentify.HasValue)
            {
                builder.Append("AuoIdentify=").Append(carType.AuoIdentify).Append(",");
            }
            if (carType.TimeLtd != null)
            {
                builder.Append("TimeLtd=").Append(Convert.ToInt32(carType.TimeLtd)).Append(",");
            }
            if (carType.FreeMin.HasValue)
            {
                builder.Append("FreeMin=").Append(carType.FreeMin).Append(",");
            }
            if (carType.StoredLtd.HasValue)
            {
                builder.Append("StoredLtd=").Append(Convert.ToInt32(carType.StoredLtd)).Append(",");
            }
            // A null or empty PlateColor or Description is skipped entirely, so this method cannot
            // clear either column to empty.
            if (!string.IsNullOrEmpty(carType.PlateColor))
            {
                builder.Append("PlateColor='").Append(TSqlBuilder.GetValue4SqlServer(carType.PlateColor)).Append("',");
            }
            if (carType.NotInCenterCharge.HasValue)
            {
                builder.Append("NotInCenterCharge=").Append(Convert.ToInt32(carType.NotInCenterCharge)).Append(",");
            }
            if (!string.IsNullOrEmpty(carType.Description))
            {
                builder.Append("Description='").Append(TSqlBuilder.GetValue4SqlServer(carType.Description)).Append("',");
            }
            // The target row is chosen by CarTypeName, not by CarTypeID. Every update resets
            // UploadStatus to 0.
            builder.Append(" UploadStatus = 0 where CarTypeName ='").Append(TSqlBuilder.GetValue4SqlServer(carType.CarTypeName)).Append("'");
            return Db.Excute(builder.ToString());
        }

        /// <summary>
        /// Builds the fourteen values in SQL_INSERT_CARTYPEMODEL's column order. Flags are turned
        /// into 1/0, and a null flag boxed into Convert.ToInt32 becomes 0. CarTariffID is inserted
        /// as 0 and replaced after the insert. The method returns the new CarTypeID, or -1 when
        /// Excute reports no rows.
        /// </summary>
        public int AddCarTyPe(CarTypeModel carType)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("'{0}'", TSqlBuilder.GetValue4SqlServer(carType.CarTypeName));
            builder.AppendFormat(",{0}", carType.Height);
            builder.AppendFormat(",{0}", carType.Weight);
            builder.AppendFormat(",{0}", Convert.ToInt32(carType.DefaultCharge));
            builder.AppendFormat(",{0}", carType.ETCCarType);
            builder.AppendFormat(",{0}", carType.AuoIdentify);
            builder.AppendFormat(",{0}", Convert.ToInt32(carType.TimeLtd));
            builder.AppendFormat(",{0}", carType.FreeMin);
            builder.AppendFormat(",{0}", Convert.ToInt32(carType.StoredLtd));
            builder.AppendFormat(",'{0}'", TSqlBuilder.GetValue4SqlServer(carType.PlateColor));
            builder.AppendFormat(",{0}", Convert.ToInt32(carType.NotInCenterCharge));
            builder.AppendFormat(",'{0}'", TSqlBuilder.GetValue4SqlServer(carType.Description));
            builder.AppendFormat(",{0}", 0);
            // CDateTime is the current local time in its default current-culture text.
            builder.AppendFormat(",'{0}'", DateTime.Now);
            if (Db.Excute(string.Format(SQL_INSERT_CARTYPEMODEL, builder)) > 0)
            {
                // Finds the new row by name, so this relies on CarTypeName identifying a single
                // row; ExistsCarType can be used to check that beforehand. The Int16 result widens
                // to the int return value.
                var cartypeId = Db.GetSingle<Int16>(string.Format("SELECT CarTypeID FROM Park_CarType WHERE CarTypeName = '{0}'", TSqlBuilder.GetValue4SqlServer(carType.CarTypeName)));
                // The same {0} fills both the new value and the WHERE id, so each newly added
                // type's CarTariffID equals its own CarTypeID.
                Db.Excute(string.Format("update Park_CarType set CarTariffID = {0} where CarTypeId = {0} ", cartypeId));
                return cartypeId;
            }
            else
                return -1;
        }

        /// <summary>
        /// Color, Timestamp and Exit are boxed and passed to Convert.ToString, so any value type
        /// becomes text and a null becomes an empty string. All four values are quoted in the
        /// statement.
        /// </summary>
        public int AddRalleRenPreCarOut(RallerenPreCarOutModel preCarOutModel)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("'{0}'", TSqlBuilder.GetValue4SqlServer(preCarOutModel.Plate)); //车牌
            builder.AppendFormat(",'{0}'", TSqlBuilder.GetValue4SqlServer(Convert.ToString((object)preCarOutModel.Color))); //车牌颜色
            builder.AppendFormat(",'{0}'", TSqlBuilder.GetValue4SqlServer(Convert.ToString((object)preCarOutModel.Timestamp))); //出场时间
            builder.AppendFormat(",'{0}'", TSqlBuilder.GetValue4SqlServer(Convert.ToString((object)preCarOutModel.Exit))); //出口编号
            string sql = string.Format(SQL_INSERT_CMPARKPREOUT, builder);
            return Db.Excute(sql);
        }

        /// <summary>
        /// Returns true when at least one car type has DefaultCharge = 1.
        /// </summary>
        public bool ExistsDefaultCarType()
        {
            string sql = string.Format("select COUNT(*) from Park_CarType where DefaultCharge = 1");
            var count = Db.GetSingle<int>(sql);
            return count > 0;
        }

        /// <summary>
        /// Loads one car type by id, mapping only the first row. Returns null when the id is not
        /// found.
        /// </summary>
        public CarTypeModel GetCartype(int carTypeId)
        {
            CarTypeModel plList = null;
            string sql = string.Format("select * from Park_CarType where CarTypeID = {0}", carTypeId);
            DataTable dt = _db.QueryTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                plList = new CarTypeModel();
                GetCarTypeInfo(dt.Rows[0], plList);
            }
            return plList;
        }

        /// <summary>
        /// Returns all car types; the list is empty, not null, when the table has no rows.
        /// </summary>
        public List<CarTypeModel> GetCartype()
        {
            const string sql = @"select * from Park_CarType ";
            var dt = _db.QueryTable(sql);
            var plList = new List<CarTypeModel>();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var pl = new CarTypeModel();

                    GetCarTypeInfo(row, pl);
                    plList.Add(pl);
                }
            }
            return plList;
        }

        /// <summary>
        /// Minimal insert that sets only the name and tariff id; every other column gets what the
        /// table supplies.
        /// </summary>
        public int AddCarType(string carTypeName, int carTariffID)
        {
            var sql = new StringBuilder();
            sql.AppendFormat("'{0}'", TSqlBuilder.GetValue4SqlServer(carTypeName));
            sql.AppendFormat(",{0}", carTariffID);

            return Db.Excute(string.Format(SQL_INSERT_CARTYPE, sql));
        }

        /// <summary>
        /// Returns the id of the type with this name as an Int16.
        /// </summary>
        public short GetCartypeIdFromCarType(string carTypeName)
        {
            string sql = string.Format("select CarTypeID from Park_CarType where CarTypeName='{0}'", TSqlBuilder.GetValue4SqlServer(carTypeName));
            var cartypeid = Db.GetSingle<Int16>(sql);
            return cartypeid;
        }

        public bool ExistsCarType(string cartypename)
        {
            // COUNT(CarTypeName) counts matching rows whose name is not NULL; a positive count
            // means the name is taken.
            string sql = string.Format("SELECT COUNT(CarTypeName) FROM Park_CarType WHERE CarTypeName='{0}'", TSqlBuilder.GetValue4SqlServer(cartypename));
            int count = Db.GetSingle<int>(sql);
            return count > 0;
        }

        public int DeleteCarType(string carTypeName)
        {
            // Deletes every type with this name. It does not call IsCartypeBind, so tariff
            // references are not checked here.
            string sqlText = string.Format(@"DELETE FROM Park_CarType WHERE carTypeName='{0}'", TSqlBuilder.GetValue4SqlServer(carTypeName));
            return Db.Excute(sqlText);
        }

        /// <summary>
        /// 检查是否有绑定指定车牌
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns>是否有绑定车牌</returns>
        public bool ExistsLicensePlate(string licensePlate)
        {
            // A plate counts as bound if it appears in either plate column.
            string sql = string.Format(@"SELECT COUNT(CarID) FROM Park_CarInfo WHERE LicensePlateNo='{0}' or LicensePlateNo2='{0}'", TSqlBuilder.GetValue4SqlServer(licensePlate));
            var count = Db.GetSingle<int>(sql);
            return count > 0;
        }

        public int AddCar(string cardNo, string licensePlate, int carBrandID, Int16 carType = 0)
        {
            // nowTime is placed into the value list without quotes below, so the statement relies
            // on GetValue4SqlServer's DateTime form standing as a literal by itself.
            string nowTime = TSqlBuilder.GetValue4SqlServer(DateTime.Now);

            var sql = new StringBuilder();
            sql.AppendFormat("'{0}'", TSqlBuilder.GetValue4SqlServer(licensePlate));
            sql.AppendFormat(",{0}", carBrandID);
            sql.AppendFormat(",'{0}'", TSqlBuilder.GetValue4SqlServer(cardNo));
            sql.AppendFormat(",{0}", carType);
            // The creator and modifier ids are written as 0; the optional carType argument
            // defaults to 0 as well.
            sql.AppendFormat(",{0}", 0);
            sql.AppendFormat(",{0}", nowTime);
            sql.AppendFormat(",{0}", 0);
            sql.AppendFormat(",{0}", nowTime);

            return Db.Excute(string.Format(SQL_INSERT_CAR, sql.ToString()));
        }

        /// <summary>
        /// Updates every row whose primary or secondary plate matches. BrandID is changed only when
        /// carBrandID &gt; 0: passing 0 keeps the stored brand. sInsU carries its own trailing
        /// comma, so the SET list is well formed either way.
        /// </summary>
        public int UpdateCar(string cardNo, string licensePlate, int carBrandID, Int16 carType = 0)
        {
            string nowTime = TSqlBuilder.GetValue4SqlServer(DateTime.Now);

            var sInsU = "";
            if (carBrandID > 0)
                sInsU = string.Format("BrandID={0},", carBrandID);

            var sql = string.Format(@"
		        UPDATE Park_CarInfo SET CardNo='{1}',{2} LMDateTime={3},CarType = {4}
                  WHERE LicensePlateNo='{0}' or LicensePlateNo2='{0}'",
                        TSqlBuilder.GetValue4SqlServer(licensePlate), TSqlBuilder.GetValue4SqlServer(cardNo), sInsU, nowTime, carType);
            return Db.Excute(sql);
        }

        /// <summary>
        /// 更换绑定的车牌
        /// </summary>
        /// <param name="oldLicensePlate">旧车牌</param>
        /// <param name="newLicensePlate">新车牌</param>
        /// <returns>影响行数</returns>
        public int ChangeCar(string oldLicensePlate, string newLicensePlate)
        {
            // Runs two statements in one batch. The first renames the primary plate and the second
            // the secondary plate. A row holding the old plate in both columns gets both renamed.
            var sql = string.Format(@"
		        UPDATE Park_CarInfo SET LicensePlateNo='{1}', LMDateTime={2}
                  WHERE LicensePlateNo='{0}';
		        UPDATE Park_CarInfo SET LicensePlateNo2='{1}', LMDateTime={2}
                  WHERE LicensePlateNo2='{0}';",
                        TSqlBuilder.GetValue4SqlServer(oldLicensePlate), TSqlBuilder.GetValue4SqlServer(newLicensePlate), TSqlBuilder.GetValue4SqlServer(DateTime.Now));
            return Db.Excute(sql);
        }

        /// <summary>
        /// Same two-column rename, but every renamed row is also rebound to cardNo.
        /// </summary>
        public int ChangeCar(string oldLicensePlate, string newLicensePlate, string cardNo)
        {
            var sql = string.Format(@"
		        UPDATE Park_CarInfo SET LicensePlateNo='{1}', LMDateTime={2},CardNo='{3}'
                  WHERE LicensePlateNo='{0}';
		        UPDATE Park_CarInfo SET LicensePlateNo2='{1}', LMDateTime={2},CardNo='{3}'
                  WHERE LicensePlateNo2='{0}';",
                TSqlBuilder.GetValue4SqlServer(oldLicensePlate), TSqlBuilder.GetValue4SqlServer(newLicensePlate), TSqlBuilder.GetValue4SqlServer(DateTime.Now), TSqlBuilder.GetValue4SqlServer(cardNo));
            return Db.Excute(sql);
        }

        /// <summary>
        /// 删除绑定车牌
        /// </summary>
        /// <param name="licensePlate">车牌</param>
        /// <returns>影响行数</returns>
        public int DeleteCar(string licensePlate)
        {
            // Deletes every row whose primary or secondary plate matches.
            string sql = string.Format("DELETE FROM Park_CarInfo WHERE LicensePlateNo='{0}' OR LicensePlateNo2='{0}';", TSqlBuilder.GetValue4SqlServer(licensePlate));
            return Db.Excute(sql);
        }

        /// <summary>
        /// 清空车牌绑定
        /// </summary>
        /// <param name="licensePlate">车牌</param>
        /// <returns>影响行数</returns>
        public int ClearLicensePlate(string licensePlate)
        {
            // Blanks only the column that holds the plate and keeps the row. The other plate
            // column and the card binding are left untouched.
            var sql = string.Format(@"
		        UPDATE Park_CarInfo SET LicensePlateNo='', LMDateTime={1}
                  WHERE LicensePlateNo='{0}';
		        UPDATE Park_CarInfo SET LicensePlateNo2='', LMDateTime={1}
                  WHERE LicensePlateNo2='{0}';",
                        TSqlBuilder.GetValue4SqlServer(licensePlate), TSqlBuilder.GetValue4SqlServer(DateTime.Now));
            return Db.Excute(sql);
        }

        public int UpdateCardNo(string oldCardNo, string newCardNo)
        {
            // Moves every car bound to oldCardNo onto newCardNo and stamps the modify time.
            string sql = string.Format("UPDATE Park_CarInfo SET CardNo='{1}', LMDateTime={2} WHERE CardNo='{0}'", TSqlBuilder.GetValue4SqlServer(oldCardNo), TSqlBuilder.GetValue4SqlServer(newCardNo), TSqlBuilder.GetValue4SqlServer(DateTime.Now));
            return Db.Excute(sql);
        }

        public int UpdateCardNoByLicensePlate(string licensePlate, string newCardNo)
        {
            // Rebinds every row with the plate in either column to newCardNo.
            string sql = string.Format("UPDATE Park_CarInfo SET CardNo='{1}', LMDateTime={2} WHERE LicensePlateNo='{0}' or LicensePlateNo2='{0}'", TSqlBuilder.GetValue4SqlServer(licensePlate), TSqlBuilder.GetValue4SqlServer(newCardNo), TSqlBuilder.GetValue4SqlServer(DateTime.Now));
            return Db.Excute(sql);
        }

        /// <summary>
        /// 检查是否有绑定指定车牌
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns>车牌</returns>
        public CarModel GetCarByLicensePlate(string licensePlate)
        {
            CarModel carModel = null;
            // Appends the plate filter to SQL_GET_CAR's WHERE 1 = 1. Only the first row is mapped,
            // and the method returns null when no car matches.
            string sql = string.Format("{0} AND (a.LicensePlateNo = '{1}' OR a.LicensePlateNo2 = '{1}')", SQL_GET_CAR, TSqlBuilder.GetValue4SqlServer(licensePlate));
            DataTable dt = _db.QueryTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                carModel = new CarModel();
                GetCarInfo(dt.Rows[0], carModel);
            }
            return carModel;
        }

        /// <summary>
        /// 根据用户所在的车辆组编号对应的所有车牌
        /// </summary>
        /// <param name="groupId">车辆组编号</param>
        /// <returns></returns>
        public string[] GetCarListByGroupID(int groupId)
        {
            string[] plateNos = null;
            // Walks from the group to its cards and on to any bound car. For each row it uses the
            // car's plate when non-empty, otherwise the card's NumNo. Because the joins are LEFT,
            // a group with no cards still yields one row whose value is NULL. ToString turns that
            // into "", so the result is a one-element array holding "".
            string sql = String.Format(@"SELECT (case when isnull(d.LicensePlateNo,'')<>'' then d.LicensePlateNo else c.NumNo end) as LicensePlateNo
              FROM Park_UserGroupM a
	     left join Park_CardInfo b on b.UserGroupID=a.GroupID
	     left join Pub_CardInfo c on c.CardNo = b.CardNo
	     left join Park_CarInfo d on d.CardNo = b.CardNo
             where a.GroupID={0}", groupId);
            DataTable dt = Db.QueryTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The method returns null, not an empty array, when the query yields no rows, for
                // example for a group id that does not exist.
                plateNos = new string[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    plateNos[i] = dt.Rows[i]["LicensePlateNo"].ToString();
                }
            }
            return plateNos;
        }

        /// <summary>
        /// 根据卡号更新车辆
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="carBrandId">品牌id</param>
        /// <param name="carType">车型编号</param>
        /// <returns>影响行数</returns>
        public int UpdateCarByCardNo(string cardNo, string licensePlate, int carBrandId, Int16 carType)
        {
            // Updates every row bound to the card. Only LicensePlateNo is overwritten;
            // LicensePlateNo2 and LMDateTime are left as they are.
            string sql = string.Format("UPDATE Park_CarInfo Set LicensePlateNo = '{1}',BrandID = {2},CarType = {3} WHERE CardNo='{0}'", TSqlBuilder.GetValue4SqlServer(cardNo), TSqlBuilder.GetValue4SqlServer(licensePlate), carBrandId, carType);
            return Db.Excute(sql);
        }

        public bool ExistsCar()
        {
            // Returns true when the car table has any row at all.
            string sql = String.Format(@"SELECT COUNT(Carid) FROM Park_Carinfo");
            var count = Db.GetSingle<int>(sql);
            return count > 0;
        }

        /// <summary>
        /// Order of work: open a transaction on the shared Db, then look up the latest earlier
        /// entry and exit times for the lot, then build the insert. If either lookup throws, the
        /// catch builds the same insert with empty previous times. The insert then runs, and the
        /// transaction is committed, or rolled back on failure. Example: log entries with Status 0
        /// at 08:00 and 09:30, Status 1 at 09:00, and updateDate 09:15 give a previous entry time
        /// of 08:00 and a previous exit time of 09:00.
        /// </summary>
        public Boolean AddParkLotStatusChange(string parkLotNo, string plateNo, string imageUrl, Int32 status, DateTime updateDate)
        {
            String result = string.Empty;
            Db.BeginTransaction();
            try
            {
                //获取上一次的状态时间
                result =
                    string.Format(@"select top 1 InDate from PLS_ReportLog
where ParkLotNo='{0}' and Status=0 and InDate<'{1}'
order by InDate desc", TSqlBuilder.GetValue4SqlServer(parkLotNo), updateDate.ToString(@"yyyy-MM-dd HH:mm:ss"));

                // Status = 0 rows supply the previous entry time; the comparison text uses the
                // fixed yyyy-MM-dd HH:mm:ss form.
                DateTime prevInDate = Db.GetSingle<DateTime>(result);
                result =
                    string.Format(@"select top 1 InDate from PLS_ReportLog
where ParkLotNo='{0}' and Status=1 and InDate<'{1}'
order by InDate desc", TSqlBuilder.GetValue4SqlServer(parkLotNo), updateDate.ToString(@"yyyy-MM-dd HH:mm:ss"));

                // Status = 1 rows supply the previous exit time, again limited to times strictly
                // before updateDate.
                DateTime prevOutDate = Db.GetSingle<DateTime>(result);


                // Insert template despite the variable name. Status is written unquoted as a
                // number and SendStatus always starts at 0. updateDate and the two previous times
                // are formatted with the current culture, while CreateDate uses the fixed
                // yyyy-MM-dd HH:mm:ss form.
                String sUpdate = @"INSERT INTO [dbo].[PLS_ParkLotStatus_ChangeEx]
                   ([ParkLotNo]
                   ,[PlateNo]
                   ,[Status]
                   ,[ImageUrl]
                   ,[ChangeDate]
                   ,[PrevInDate]
                   ,[PrevOutDate]
                   ,[CreateDate]
                   ,[SendStatus])
             VALUES
                   ('{0}'
                   ,'{1}'
                   ,{2}
                   ,'{3}'
                   ,'{4}'
                   ,'{5}'
                   ,'{6}'
                   ,'{7}'
                   ,0)";
                result =
                    string.Format(sUpdate, TSqlBuilder.GetValue4SqlServer(parkLotNo), TSqlBuilder.GetValue4SqlServer(plateNo), status, TSqlBuilder.GetValue4SqlServer(imageUrl), updateDate, prevInDate, prevOutDate, DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss"));


            }
            catch (Exception ex)
            {
                // Identical template used when a lookup failed; PrevInDate and PrevOutDate receive
                // empty strings.
                String sUpdate = @"INSERT INTO [dbo].[PLS_ParkLotStatus_ChangeEx]
                   ([ParkLotNo]
                   ,[PlateNo]
                   ,[Status]
                   ,[ImageUrl]
                   ,[ChangeDate]
                   ,[PrevInDate]
                   ,[PrevOutDate]
                   ,[CreateDate]
                   ,[SendStatus])
             VALUES
                   ('{0}'
                   ,'{1}'
                   ,{2}
                   ,'{3}'
                   ,'{4}'
                   ,'{5}'
                   ,'{6}'
                   ,'{7}'
                   ,0)";
                result =
                    string.Format(sUpdate, TSqlBuilder.GetValue4SqlServer(parkLotNo), TSqlBuilder.GetValue4SqlServer(plateNo), status, TSqlBuilder.GetValue4SqlServer(imageUrl), updateDate, "", "", DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss"));
            }


            // Runs the INSERT built in the try block, or the fallback INSERT from the catch block
            // when a lookup threw. A failure here rolls back the transaction opened above and
            // rethrows.
            bool ret;
            try
            {
                ret = (Db.Excute(result) > 0);
            }
            catch
            {
                Db.Rollback();
                throw;
            }

            // Reached only when the insert did not throw. A result of zero rows still commits and
            // returns false.
            Db.Commit();

            return ret;
        }

        /// <summary>
        /// Returns true when Park_InData holds at least one row with the plate. Declared virtual,
        /// so subclasses can replace the check.
        /// </summary>
        public virtual bool HasInPark(string licensePlate)
        {
            string sql = string.Format("select count(LicensePlate) from Park_InData where LicensePlate='{0}'",TSqlBuilder.GetValue4SqlServer(licensePlate));
            int count = Db.GetSingle<int>(sql);
            return count > 0;
        }

        public string GetCarRecordFlag(string lincensePlate)
        {
            string sql = string.Format("select RecordFlag from park_indata where LicensePlate = '{0}'",TSqlBuilder.GetValue4SqlServer(lincensePlate));
            // Returns the RecordFlag from Park_InData for the plate.
            return Db.GetSingle<string>(sql);
        }

        public string GetNopswPayPlateColor(string plateNo)
        {
            String sql = String.Format("select PlateColor from Park_NopswPayCar where PlateNo= '{0}'", TSqlBuilder.GetValue4SqlServer(plateNo));
            // Returns the stored plate color for the plate from Park_NopswPayCar.
            return Db.GetSingle<string>(sql);
        }

        public int AddNopswPayCar(string plateNo, int payStatus, DateTime crateDateTime,string plateColor="",int payMethod = 1)
        {
            // New rows always start with SignStatus 0. plateColor defaults to an empty string and
            // payMethod to 1. The creation time is written in quotes as the text returned by
            // DateUtil.Format.
            String sql =
                String.Format(
                    "insert into Park_NopswPayCar(PlateNo,SignStatus,PayStatus,PlateColor,CrateDateTime,payMethod) values('{0}',0,{1},'{2}','{3}',{4})",
                    TSqlBuilder.GetValue4SqlServer(plateNo), payStatus,TSqlBuilder.GetValue4SqlServer(plateColor),
                                    DateUtil.Format(crateDateTime),payMethod);
            return Db.Excute(sql);
        }

        public int UpdateNopswPayCar(string plateNo, int payStatus,int signStatus,String plateColor,int payMethod = 1)
        {
            // EditDateTime is stamped with the current local time in yyyy-MM-dd HH:mm:ss form.
            String now = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // PlateColor is always overwritten, even with an empty string, unlike UpdateCarType,
            // which skips empty values.
            string sql = String.Format("update Park_NopswPayCar set PayStatus={1}, EditDateTime='{2}',SignStatus={3},payMethod = {4},PlateColor='{5}' where PlateNo='{0}'", TSqlBuilder.GetValue4SqlServer(plateNo), payStatus, now ,signStatus,payMethod,TSqlBuilder.GetValue4SqlServer(plateColor));
            return Db.Excute(sql);
        }

        public int DeleteNopswPayCar(string plateNo)
        {
            // Deletes every Park_NopswPayCar row for the plate.
            return Db.Excute(String.Format("delete from Park_NopswPayCar where PlateNo='{0}'", TSqlBuilder.GetValue4SqlServer(plateNo)));
        }


        public int GetNopswPayCarPayStatus(string plateNo)
        {
            // Reads PayStatus for the plate and returns the first row's value. A NULL PayStatus
            // makes Convert.ToInt32 throw InvalidCastException.
            string sql = String.Format("select PayStatus from Park_NopswPayCar where PlateNo='{0}'", TSqlBuilder.GetValue4SqlServer(plateNo));
            DataTable dt = Db.QueryTable(sql);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["PayStatus"]);
            }
            else
            {
                // -1 signals that no row exists for the plate.
                return -1;
            }
        }



        public bool ExistsNopswPayCar(string plateNo)
        {
            // Returns true when Park_NopswPayCar has at least one row for the plate.
            string sql = string.Format(@"SELECT COUNT(*) FROM Park_NopswPayCar where PlateNo='{0}'", TSqlBuilder.GetValue4SqlServer(plateNo));
            return (Db.GetSingle<int>(sql) > 0);
        }

        /// <summary>
        /// 获取表Park_MonthlyCardOnlinePay中未上传的月卡在线缴费记录
        /// </summary>
        /// <returns></returns>
        public  List<MonthlyCardOnlinePayModel> GetMonthlyCardOnlinePays()
        {
            // isnull treats a NULL UploadStatus as 0, so both NULL and 0 rows are returned. After
            // UpdateMonthlyCardOnlinePayUploadStatus sets a record to a nonzero value such as 1,
            // it no longer appears here. The list is empty, not null, when nothing is pending.
            const string sql = @"select * from Park_MonthlyCardOnlinePay where isnull(UploadStatus,0) = 0 ";
            var dt = _db.QueryTable(sql);
            var entityList = new List<MonthlyCardOnlinePayModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var model = new MonthlyCardOnlinePayModel();

                    GetMonthlyCardOnlinePayModel(row, model);
                    entityList.Add(model);
                }
            }
            return entityList;
        }

        public int UpdateMonthlyCardOnlinePayUploadStatus(int autoId, int uploadStatus)
        {
            // Sets the upload flag on one record by AutoId; a nonzero value takes it out of
            // GetMonthlyCardOnlinePays.
            String sql = String.Format(@"UPDATE Park_MonthlyCardOnlinePay Set UploadStatus = {1} WHERE AutoId={0}", autoId, uploadStatus);
            return Db.Excute(sql);
        }

        private static void GetMonthlyCardOnlinePayModel(DataRow row, MonthlyCardOnlinePayModel model)
        {
            // AutoID is read unconditionally, so a NULL there makes Convert throw. The other
            // columns keep the model's defaults when NULL.
            model.AutoId = Convert.ToInt32(row["AutoID"]);
            if (DBNull.Value != row["Name"])
            {
                model.Name = Convert.ToString(row["Name"]);
            }
            if (DBNull.Value != row["TariffID"])
            {
                model.TariffID = Convert.ToInt32(row["TariffID"]);
            }
            if (DBNull.Value != row["TariffName"])
            {
                model.TariffName = Convert.ToString(row["TariffName"]);
            }
            if (DBNull.Value != row["Mobile"])
            {
                model.Mobile = Convert.ToString(row["Mobile"]);
            }
            if (DBNull.Value != row["Status"])
            {
                model.Status = Convert.ToInt32(row["Status"]);
            }
            if (DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            if (DBNull.Value != row["CDateTime"])
            {
                model.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            }
        }

        /// <summary>
        /// Columns read with Convert.ToString turn NULL into an empty string; numeric and date
        /// columns are copied only when not NULL. COperID, CDateTime, LMOperID and LMDateTime map
        /// to the model's Create/Update properties. CarTypeID holds the numeric id, while CarType
        /// receives the name from SQL_GET_CAR's subselect.
        /// </summary>
        private static void GetCarInfo(DataRow row, CarModel model)
        {
            model.LicensePlate = Convert.ToString(row["LicensePlateNo"]);
            model.LicensePlate2 = Convert.ToString(row["LicensePlateNo2"]);
            if (DBNull.Value != row["CarTypeID"])
            {
                model.CarTypeID = Convert.ToInt32(row["CarTypeID"]);
            }
            model.CarType = Convert.ToString(row["CarType"]);
            if (DBNull.Value != row["BrandID"])
            {
                model.BrandID = Convert.ToInt32(row["BrandID"]);
            }
            model.BrandName = Convert.ToString(row["BrandName"]);
            if (DBNull.Value != row["ColorID"])
            {
                model.ColorID = Convert.ToInt32(row["ColorID"]);
            }
            model.ColorName = Convert.ToString(row["ColorName"]);
            model.Description = Convert.ToString(row["Description"]);
            model.CardNo = Convert.ToString(row["CardNo"]);
            if (DBNull.Value != row["GroupID"])
            {
                model.GroupID = Convert.ToInt32(row["GroupID"]);
            }
            model.CarDot = Convert.ToString(row["CarDot"]);
            if (DBNull.Value != row["COperID"])
            {
                model.CreateOperID = Convert.ToInt32(row["COperID"]);
            }
            if (DBNull.Value != row["CDateTime"])
            {
                model.CreateDate = Convert.ToDateTime(row["CDateTime"]);
            }
            if (DBNull.Value != row["LMOperID"])
            {
                model.UpdateOperID = Convert.ToInt32(row["LMOperID"]);
            }
            if (DBNull.Value != row["LMDateTime"])
            {
                model.UpdateDate = Convert.ToDateTime(row["LMDateTime"]);
            }
        }
    }
}
