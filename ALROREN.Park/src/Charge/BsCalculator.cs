/*
 * Computes, recomputes, commits and cancels parking charges through database stored procedures and
 * the Park_InChargeTemp table, filling in the template hooks of ProcCalcBase. Calc builds an
 * IOContext from the request and stores free minutes or amount in Park_OtherSysDiscount through
 * BeforeCalc. It then runs the calculation procedure with parameters from BuildParameters, maps
 * the first row through ConvertToResult and creates an order. ReCalc repeats the calculation for
 * an existing pay order after deleting its temporary charge record. Commit finds the temporary
 * row, writes payment fields into it and posts it through Post_ParkingCharge2Ex while holding
 * _dbLock, and Cancel posts the same kind of row with a cancel flag.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.WSModel;
using ALROREN.Park.Car;
using ALROREN.Park.Order;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park.TollData;
using TordeNia.Common.Data;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// DbBs版存储过程计算
    /// </summary>
    public class BsCalculator : ProcCalcBase
    {
        /// <summary>
        /// Sets which calculation procedure every later Calc and ReCalc call runs. The choice is
        /// fixed at construction from ReadDbSet.CalcChargeNoSearchTab.
        /// </summary>
        public BsCalculator(DbContext db)
            : base(db)
        {
            CalcName = "Calc_ParkingCharge2Ex";
            if (ReadDbSet.CalcChargeNoSearchTab)
            {
                CalcName = "Calc_ParkingChargeNoSearchTab";//无搜索表
            }
        }

        /// <summary>
        /// Runs a fresh charge calculation for the credential in p. A CenterException propagates to
        /// the caller. Any other exception is logged and becomes Success = false with its message,
        /// so callers must check Success rather than wait for an exception.
        /// </summary>
        public override CalcResult Calc(CalcParameter p)
        {
            CalcResult result = new CalcResult();
            try
            {
                ParkFactory factory = new ParkFactory(Db);
                ICarService CarService = factory.GetService<ICarService>();
                // Called before BuildIOContext, so the context is read after this update for the
                // credential.
                CarService.UpdateParkIndataFromDelete(p.Credential);

                IOContext context = BuildIOContext(p, false);
                context.WSNo = p.WSNo;

                result.WSNo = p.WSNo;
                result.CardInId = context.CardInId;
                result.InTime = context.OriginInTime;
                result.CardId = context.CardId;
                result.CardNo = context.CardNo;
                result.CarNo = context.LicensePlate;
                result.NumNo = context.NumNo;
                result.ParkPosition = context.Position;
                // When the caller left CalcEndTime at UnixOrigin, the end time is the context's
                // CalcEndTime passed through DeMiSecond. BuildParameters and BeforeCalc apply the
                // same rule, so the reported end time matches the @OutTime sent to the procedure.
                result.CalcEndTime = p.CalcEndTime == UnixOrigin ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime;
               
                // BeforeCalc converts FreeMinutes and FreeAmount with ToString and
                // Convert.ToDecimal, so nulls are replaced with "0" here first. A value of "0"
                // adds no discount row.
                if (p.FreeMinutes == null)
                {
                    p.FreeMinutes = "0";
                }
                if (p.FreeAmount == null)
                {
                    p.FreeAmount = "0";
                }
                // A positive car type from the context overrides the request's value. Zero or a
                // negative value keeps the caller's value, and whichever remains is sent as
                // @CarType.
                if (context.CarType > 0)
                {
                    p.CarType = context.CarType;
                }

                // Must run before the procedure call, so the discount table already holds this
                // request's free minutes or amount when the procedure is queried.
                BeforeCalc(p, context);

                SqlParameter[] pms = BuildParameters(p, context);
                IEnumerable<dynamic> qr = Db.Query(CalcName, pms);
                // Only the first row of the procedure's result is read. An empty result leaves
                // record null, and ConvertToResult throws.
                dynamic record = qr.FirstOrDefault();
                ConvertToResult(record, result);
                // A status of 200 returns immediately, with no order created and no SetCalcResult.
                // ConvertToResult has then set only Status and Message.
                if (result.Status == 200)
                {
                    return result;
                }
                // If CreateOrder returns null, the result carries no OrderNo but is still passed
                // to SetCalcResult.
                OrderModel order = CreateOrder(p, result);
                if (order != null)
                {
                    result.OrderNo = order.OrderNo;
                }
                SetCalcResult(result);
            }
            catch (CenterException cex)
            {
                throw cex;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                Logger.GetRoot().Error("停车查询时出现错误：", ex);
            }
            return result;
        }

        /// <summary>
        /// Recomputes the charge for an existing pay order. The end time is the order's OutDate and
        /// the car type comes from its temporary charge record. The method then updates the order
        /// and attaches toll discounts and shopping bills. Unlike Calc, it calls neither BeforeCalc
        /// nor the free-minute handling.
        /// </summary>
        public override CalcResult ReCalc(OrderModel payOrder)
        {
            CalcResult result = new CalcResult();
            ParkFactory factory = new ParkFactory(Db);
            ICarService CarService = factory.GetService<ICarService>();


            result.OrderNo = payOrder.OrderNo;
            
            try
            {
                ParkFactory f = new ParkFactory();
                IOrderService iOrderService = f.GetService<IOrderService>();
                // Read before it is deleted because its CarType feeds the recalculation further
                // down.
                OrderModel bsTempChargeInfo = iOrderService.GetBsTempChargeInfo(result.OrderNo);
                iOrderService.DeleteBsTempChargeInfo(result.OrderNo);//删除临时计费记录

                IOContext context = BuildIOContext(payOrder);
                context.WSNo = payOrder.WorkStationNo;

                result.CardInId = context.CardInId;
                result.InTime = context.OriginInTime;
                result.CardId = context.CardId;
                result.CardNo = context.CardNo;
                result.CarNo = context.LicensePlate;
                result.NumNo = context.NumNo;
                result.ParkPosition = context.Position;
                result.CalcEndTime = payOrder.OutDate;


                // Applies only when the EnableABCharge app setting is exactly "true". The plate's
                // car record flag "A" takes ChargeAreaNumber from NumParkA, and "B" takes it from
                // NumParkB. Any other flag, or an empty one, leaves it unset.
                if (System.Configuration.ConfigurationManager.AppSettings["EnableABCharge"] == "true")
                {
                    string flag = CarService.GetCarRecordFlag(context.LicensePlate);
                    if (!string.IsNullOrEmpty(flag))
                    {
                        switch (flag)
                        {
                            case "A": result.ChargeAreaNumber = System.Configuration.ConfigurationManager.AppSettings["NumParkA"]; break;
                            case "B": result.ChargeAreaNumber = System.Configuration.ConfigurationManager.AppSettings["NumParkB"]; break;
                        }
                    }
                }

                // A fresh CalcParameter is built rather than one from the caller, so only
                // CalcEndTime and CarType are set here before BuildParameters.
                CalcParameter p = new CalcParameter();
                p.CalcEndTime = result.CalcEndTime;
                p.CarType = bsTempChargeInfo.CarType;


                SqlParameter[] pms = BuildParameters(p, context);
                IEnumerable<dynamic> qr = Db.Query(CalcName, pms);
                dynamic record = qr.FirstOrDefault();
                ConvertToResult(record, result);
                // As in Calc, status 200 returns early, skipping UpdateOrder and the toll data and
                // shopping bill lookups.
                if (result.Status == 200)
                {
                    return result;
                }
                // The order is updated with the recalculated amounts before the discounts are
                // gathered. Toll data is looked up by the order's card id, and shopping bills by
                // the order number.
                UpdateOrder(payOrder, result);
                ITollDataService iTollDataService = f.GetService<ITollDataService>();
                result.BillDiscounts = iTollDataService.GetTollDataListByCardId(payOrder.CardID);

                IShoppingBillService iShoppingBillService = f.GetService<IShoppingBillService>();
                result.ShoppingBills = GetShoppingBillList(iShoppingBillService, result.OrderNo);
                // Called after ShoppingBills has been assigned on the same result.
                ResetShoppingMoney(iShoppingBillService, result);
            }
            catch (CenterException cex)
            {
                throw cex;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                Logger.GetRoot().Error("停车查询时出现错误：", ex);
            }
            return result;
        }

        /// <summary>
        /// Copies the procedure's result row onto ret. Each optional column is probed through the
        /// row's dictionary view, so a column the procedure omits leaves ret's existing value in
        /// place. Aeceivable and Amount are required, and their absence throws. Null numeric values
        /// fall back to zero.
        /// </summary>
        private void ConvertToResult(dynamic record, CalcResult ret)
        {
            // 查询失败
            if (record == null)
            {
                throw new Exception("计算费用失败,无结果返回");
            }
            // RtnCode is read without a presence check. It sets Message through ParseCalcStatus
            // and, at the end, decides Success.
            ret.Status = (int)record.RtnCode;

            ret.Message = ParseCalcStatus(ret.Status);

            if (ret.Status == 200)
            {
                return;
            }
            // Optional columns are tested through this dictionary view before their dynamic
            // members are read.
            IDictionary<string, object> kvs = record as IDictionary<string, object>;
            if (kvs.ContainsKey("AutoId"))
            {
                ret.CalcID = record.AutoId ?? 0L;
            }

            //应收，因为 UI 上，空表示不可用的意思。因此需要判断下。

            if (kvs.ContainsKey("TotalAeceivable"))
            {
                ret.TotalAeceivable = record.TotalAeceivable ?? 0M;
            }
            if (kvs.ContainsKey("TotalDiscount"))
            {
                ret.TotalDiscount = record.TotalDiscount ?? 0M;
            }
            if (kvs.ContainsKey("Aeceivable"))
            {
                ret.Aeceivable = record.Aeceivable ?? 0M;
            }
            else
            {
                throw new Exception("获取应收金额失败");
            }

            if (kvs.ContainsKey("Amount"))
            {
                ret.Amount = record.Amount ?? 0M;
            }
            else
            {
                throw new Exception("获取实收金额失败");
            }
            // Example: a row with a null ChargeInDateTime sets CalcStartTime to the InTime copied
            // from the context earlier in Calc or ReCalc.
            if (kvs.ContainsKey("ChargeInDateTime") && record.ChargeInDateTime != null)
            {
                ret.CalcStartTime = record.ChargeInDateTime;
            }
            else
            {
                ret.CalcStartTime = ret.InTime;
            }
            if (kvs.ContainsKey("CardInId"))
            {
                ret.CardInId = record.CardInId ?? 0L;
            }
            if (kvs.ContainsKey("ChargeSeqNo"))
            {
                ret.ChargeSeqNo = record.ChargeSeqNo ?? 0;
            }

            //有临时停车表数据的AutoId、CalcTime、
            if (kvs.ContainsKey("AutoId"))
            {
                ret.CalcID = record.AutoId ?? 0L;
            }

            //应收，因为 UI 上，空表示不可用的意思。因此需要判断下。

            if (kvs.ContainsKey("ScoreDiscount") && record.ScoreDiscount != null)
            {
                ret.ScoreMoney = record.ScoreDiscount;
            }
            if (kvs.ContainsKey("ShoppingBillDiscount") && record.ShoppingBillDiscount != null)
            {
                ret.ShoppingMoney = record.ShoppingBillDiscount;
            }

            // Discount, assigned right after this block, is read without a ContainsKey check,
            // unlike the fields around it.
            if (kvs.ContainsKey("DiscountMoney"))
            {
                ret.DiscountMoney = record.DiscountMoney ?? 0M;
            }
            //折扣金额
            ret.Discount = record.Discount;

            // Day and night times and charges have no zero fallback. Each is copied only when its
            // column is present and non-null; otherwise ret keeps its prior value.
            if (kvs.ContainsKey("DayTime") && record.DayTime != null)
            {
                ret.DayTime = record.DayTime;
            }

            if (kvs.ContainsKey("NightTime") && record.NightTime != null)
            {
                ret.NightTime = record.NightTime;
            }

            if (kvs.ContainsKey("DayCharge") && record.DayCharge != null)
            {
                ret.DayCharge = record.DayCharge;
            }
            if (kvs.ContainsKey("NightCharge") && record.NightCharge != null)
            {
                ret.NightCharge = record.NightCharge;
            }

            if (kvs.ContainsKey("DayChargeTime") && record.DayChargeTime != null)
            {
                ret.DayChargeTime = record.DayChargeTime;
            }

            if (kvs.ContainsKey("NightChargeTime") && record.NightChargeTime != null)
            {
                ret.NightChargeTime = record.NightChargeTime;
            }
            // 根据消息类型来处理返回消息的Success,不依赖状态码,因为存在多个消息类型.
            // 7 - 收费已完成
            ret.Success =
                ret.Status == 0 ||
                ret.Status == 7 ||
                ret.Status == 4 ||
                ret.Status == 12 ;

            // Runs last, after Success has been set from the status. Codes 0, 4, 7 and 12 count as
            // success, and any other code as failure.
            ResetAmount(ret);
        }

        /// <summary>
        /// Confirms payment of a calculated charge. The temporary row is found by OrderNo when
        /// given, else by CalcID when positive, else by the context's card id, and the UPDATE
        /// targets a row by the same priority. Exactly one row must match. When the page sent a
        /// CalcEndTime, the row's time must equal it. A repeat-payment check can reject the commit
        /// before anything is written.
        /// </summary>
        public override CommitResult Commit(CommitParameter p)
        {
            CommitResult result = new CommitResult();
            try
            {
                IOContext context = BuildIOContext(p, true);

                // This initial value is replaced in every branch below. The by-card-id branch also
                // fills in the escaped card id.
                string sql = SQL_SELECT_TEMP_CALCING_BY_CARDID;
                if (!string.IsNullOrEmpty(p.OrderNo))
                {
                    sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_ORDERNO, SqlEscape(p.OrderNo));
                }
                else if (p.CalcID > 0)
                {
                    sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_CALCID, p.CalcID);
                }
                else
                {
                    sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_CARDID, SqlEscape(context.CardId));
                }

                IEnumerable<dynamic> records = Db.Query(sql);

                // A count of 0 asks the user to recalculate. A count above 1 means several
                // temporary rows share the lookup key.
                if (records == null || records.Count() == 0)
                    throw new Exception("提交费用失败,未找到计费记录,请重新计算费用");
                if (records.Count() > 1)
                    throw new Exception("提交费用失败,物理卡号重复");
                // PostFlag for the post procedure is 2 by default, or 100 plus the page's
                // FreeType. For example, FreeType 3 gives 103.
                int freeType = 2;
                dynamic record = records.Single();
                // CalcTime is the row's ChargeDateTime. Both times are compared as yyyy-MM-dd
                // HH:mm:ss strings, so differences under one second pass and any larger difference
                // rejects the commit.
                DateTime calcTime = record.CalcTime;
                long calcId = record.AutoId;

                // 考虑到页面可能变更结算信息(减免收费权限)
                // 所以优惠类型使用页面传入的优先
                if (p.FreeType != null)
                {
                    freeType = 100 + p.FreeType.Value;
                }
                // 提交前确认 进入BS收费页面前计费信息
                if (!ALROREN.Center.Comm.DateUtil.IsEmpty(p.CalcEndTime) && calcTime.ToString("yyyy-MM-dd HH:mm:ss") != p.CalcEndTime.ToString("yyyy-MM-dd HH:mm:ss"))
                    throw new Exception("提交费用失败,计费截止时间不一致,请重新计算费用.");

                // Skipped for partial fees. Otherwise the row's CardInID and receivable are
                // checked against payments within ConfigUtil.CheckRepeatParkPayTime. A match
                // throws CenterException 511, which leaves Commit instead of becoming a failed
                // result.
                if (!p.OnlyPartialFee && ConfigUtil.CheckRepeatParkPay)
                {
                    ParkFactory f = new ParkFactory(Db);
                    IOrderService service = f.GetService<IOrderService>();
                    decimal aeceivable = record.Aeceivable;
                    long cardInID = record.CardInID;
                    if (service.CheckRepeatParkPay4BS(cardInID, ConfigUtil.CheckRepeatParkPayTime, aeceivable))
                    {
                        throw new CenterException(511, "重复缴费");
                    }
                }

                // 生成更新SQL语句
                string sqlSet = string.Empty;

                // The SET list is built clause by clause, each prefixed with a comma only when
                // earlier clauses exist. A full fee writes PayAmount into both Charge and Amount.
                // A partial fee leaves them unchanged here and passes PayAmount as @Amount
                // instead.
                if (!p.OnlyPartialFee)
                {
                    if (!string.IsNullOrEmpty(sqlSet))
                    {
                        sqlSet += ",";
                    }
                    sqlSet += string.Format("Charge='{0}',Amount='{0}'", SqlEscape(p.PayAmount.ToString()));
                }
                if (!string.IsNullOrEmpty(p.PayDateTime))
                {
                    if (!string.IsNullOrEmpty(sqlSet))
                    {
                        sqlSet += ",";
                    }
                    sqlSet += string.Format("PayDateTime='{0}'", SqlEscape(p.PayDateTime));
                }
                if (!string.IsNullOrEmpty(p.BillSN))
                {
                    if (!string.IsNullOrEmpty(sqlSet))
                    {
                        sqlSet += ",";
                    }
                    sqlSet += string.Format("BillSN='{0}'", SqlEscape(p.BillSN));
                }

                if (!string.IsNullOrEmpty(p.Remark))
                {
                    if (!string.IsNullOrEmpty(sqlSet))
                    {
                        sqlSet += ",";
                    }
                    // Appends to the existing remark after a space instead of replacing it, so
                    // repeated commits with a remark accumulate text.
                    sqlSet += string.Format("Remark=Remark + ' ' + '{0}'", SqlEscape(p.Remark));
                }

                if (p.SourceFlag != null)
                {
                    if (!string.IsNullOrEmpty(sqlSet))
                    {
                        sqlSet += ",";
                    }
                    // SourceFlag.Value is placed unquoted into CalcType.
                    sqlSet += string.Format("CalcType={0}", p.SourceFlag.Value);
                }

                // When nothing was added, for example a partial fee without PayDateTime, BillSN,
                // Remark or SourceFlag, no UPDATE runs and the row is posted as it stands.
                if (!string.IsNullOrEmpty(sqlSet))
                {
                    if (!string.IsNullOrEmpty(p.OrderNo))
                    {
                        // The order number is matched against BillSN, the same column the select
                        // by order number uses.
                        sql = string.Format("Update Park_InChargeTemp set {1} Where BillSN='{0}'", SqlEscape(p.OrderNo), sqlSet);
                    }
                    else if (p.CalcID > 0)
                    {
                        sql = string.Format("Update Park_InChargeTemp set {1} Where AutoID={0}", p.CalcID, sqlSet);
                    }
                    else
                    {
                        sql = string.Format("Update Park_InChargeTemp set {1} Where CardId='{0}'", SqlEscape(context.CardId), sqlSet);
                    }
                    Db.Excute(sql);
                }

                // 调用结算
                lock (_dbLock)
                {
                    // Posts made while holding _dbLock run one at a time.
                    dynamic postRecord;
                    if (!p.OnlyPartialFee)
                    {
                        SqlParameter[] pms = new SqlParameter[] {
                            new SqlParameter("@CardId", context.CardId),
                            new SqlParameter("@PostFlag", freeType),
                            new SqlParameter("@PayType", (int)context.PayType),
                            new SqlParameter("@CalcId", calcId),
                            new SqlParameter("@OrderNo", p.OrderNo),
                        };
                        postRecord =
                            Db.Query("Post_ParkingCharge2Ex", pms).
                                FirstOrDefault();
                    }
                    else
                    {
                        // A partial fee sends the same parameters plus @ChargeType 1 and @Amount
                        // set to the paid amount.
                        SqlParameter[] pms = new SqlParameter[] {
                            new SqlParameter("@CardId", context.CardId),
                            new SqlParameter("@PostFlag", freeType),
                            new SqlParameter("@PayType", (int)context.PayType),
                            new SqlParameter("@CalcId", calcId),
                            new SqlParameter("@OrderNo", p.OrderNo),
                            new SqlParameter("@ChargeType",1),
                            new SqlParameter("@Amount",p.PayAmount),
                        };
                        postRecord =
                            Db.Query("Post_ParkingCharge2Ex", pms).
                                FirstOrDefault();
                    }

                    // The payment time comes from the postdatetime column when it is present and
                    // non-null, otherwise from the local clock.
                    IDictionary<string, object> kvs = postRecord as IDictionary<string, object>;
                    if (kvs.ContainsKey("postdatetime"))
                    {
                        result.PayDateTime = postRecord.postdatetime ?? DateTime.Now;
                    }
                    else
                    {
                        result.PayDateTime = System.DateTime.Now;
                    }
                }
                result.Success = true;
            }
            catch (CenterException cex)
            {
                throw cex;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                Logger.GetRoot().Error("停车缴费时出现错误：", ex);
            }
            return result;
        }

        /// <summary>
        /// Cancels the pending charge for p.OrderNo by posting its temporary row. A missing row
        /// throws CenterException 622 to the caller. Other failures become Success = false with the
        /// message and, unlike in Calc and Commit, are not logged.
        /// </summary>
        public override CommitResult Cancel(Parameter p)
        {
            CommitResult result = new CommitResult();
            try
            {
                IOContext context = BuildIOContext(p, true);
                string sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_ORDERNO, SqlEscape(p.OrderNo));
                IEnumerable<dynamic> records = Db.Query(sql);

                // 查询失败
                if (records == null || records.Count() == 0)
                {
                    throw new CenterException(622, "取消失败,未找到计费记录");
                }
                // More than one matching row makes Single throw, which ends as a failed result.
                long calcId = records.Single().AutoId;
                SqlParameter[] pms = new SqlParameter[] {
                            new SqlParameter("@CardId", context.CardId),
                            new SqlParameter("@PostFlag", Convert.ToInt16(0)),   // 0 是 取消收费
                            new SqlParameter("@PayType", (int)context.PayType),
                            new SqlParameter("@CalcId", calcId),
                            new SqlParameter("@OrderNo", p.OrderNo),
                        };

                // Success reflects only that the query completed without an exception.
                dynamic r = Db.Query("Post_ParkingCharge2Ex", pms).FirstOrDefault();
                result.Success = true;
            }
            catch (CenterException cex)
            {
                throw cex;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Each lookup selects AutoId, ChargeDateTime aliased as CalcTime, Aeceivable and CardInID,
        /// the columns Commit reads from the matched row. The {0} slot takes an escaped quoted
        /// string for card id and order number, and a bare number for AutoID.
        /// </summary>
        private static readonly string SQL_SELECT_TEMP_CALCING_BY_CARDID = "select AutoId,ChargeDateTime CalcTime,Aeceivable,CardInID from Park_InChargeTemp Where CardId='{0}'";
        private static readonly string SQL_SELECT_TEMP_CALCING_BY_ORDERNO = "select AutoId,ChargeDateTime CalcTime,Aeceivable,CardInID from Park_InChargeTemp Where BillSN='{0}'";
        private static readonly string SQL_SELECT_TEMP_CALCING_BY_CALCID = "select AutoId,ChargeDateTime CalcTime,Aeceivable,CardInID from Park_InChargeTemp Where AutoID={0}";

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. Null returns
        /// null, which string.Format writes as an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 模板方法相关照实现
        /// <summary>
        /// Temporary charge table name handed to the base class; the raw SQL in this class refers
        /// to the same table as Park_InChargeTemp.
        /// </summary>
        protected override string ChargeTempTable
        {
            get { return "park_inchargetemp"; }
        }

        /// <summary>
        /// Links the temporary row for the calculation id to the pay order's number and pay type.
        /// </summary>
        protected override void UpdateTempChargeInfo(IOrderService iOrderService, OrderModel payOrder, CalcResult calcResult)
        {
            iOrderService.UpdateBsTempChargeInfo(calcResult.CalcID, payOrder.OrderNo, payOrder.PayType);
        }

        /// <summary>
        /// Looks up the temporary charge record by calculation id.
        /// </summary>
        public override OrderModel GetTempChargeInfo(IOrderService iOrderService, long calcId)
        {
            return iOrderService.GetBsTempChargeInfo(calcId);
        }

        /// <summary>
        /// Same lookup as the overload above, but by order number.
        /// </summary>
        public override OrderModel GetTempChargeInfo(IOrderService iOrderService, string orderNo)
        {
            return iOrderService.GetBsTempChargeInfo(orderNo);
        }

        /// <summary>
        /// Uses a ParkFactory built without this calculator's DbContext and copies its SystemType
        /// onto the service before asking for the fee paid for the plate.
        /// </summary>
        public override decimal GetPaidFee(string licenseplate)
        {
            ParkFactory factory = new ParkFactory();
            IOrderService iOrderService = factory.GetService<IOrderService>();
            iOrderService.SystemType = factory.SystemType;
            return iOrderService.GetBsPaidFee(licenseplate);

        }

        /// <summary>
        /// Builds the ten fixed procedure parameters in a set order, because values are assigned by
        /// index below. Two reserved flag parameters are appended as entries 10 and 11 only when
        /// ReservedFlag1 is non-empty.
        /// </summary>
        private SqlParameter[] BuildParameters(CalcParameter p, IOContext context)
        {
            // Same end-time rule as Calc: UnixOrigin means the context's CalcEndTime passed
            // through DeMiSecond.
            DateTime calcEndTime = p.CalcEndTime == UnixOrigin ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime;

            List<SqlParameter> pms = new List<SqlParameter>
            {
                new SqlParameter("@CardId", System.Data.SqlDbType.VarChar, 20),
                new SqlParameter("@CarType", System.Data.SqlDbType.SmallInt, 2),
                new SqlParameter("@CardMaterial", System.Data.SqlDbType.SmallInt, 2),
                new SqlParameter("@CtrlAddr", System.Data.SqlDbType.SmallInt, 2),
                new SqlParameter("@CtrlNo", System.Data.SqlDbType.VarChar, 30),
                new SqlParameter("@AreaID", System.Data.SqlDbType.SmallInt, 2),
                new SqlParameter("@OutTime", System.Data.SqlDbType.DateTime),
                new SqlParameter("@OperID", System.Data.SqlDbType.SmallInt, 2),
                new SqlParameter("@WSNo", System.Data.SqlDbType.VarChar, 20), 
                new SqlParameter("@StorageCardRepeat", System.Data.SqlDbType.SmallInt, 2)
            };

            pms[0].Value = context.CardId;
            // 车辆类型
            pms[1].Value = p.CarType;
            pms[2].Value = context.CardMaterial;
            pms[3].Value = context.CtrlAddr;
            // CtrlNo is always sent empty, AreaID as -1 and StorageCardRepeat as 0.
            pms[4].Value = "";
            pms[5].Value = -1;
            pms[6].Value = calcEndTime;
            pms[7].Value = context.OperID; // 操作人员AutoID
            pms[8].Value = context.WSNo;
            pms[9].Value = 0;

            if (!string.IsNullOrEmpty(p.ReservedFlag1))
            {
                pms.Add(new SqlParameter("@ReservedFlag1", System.Data.SqlDbType.VarChar, 20));
                pms.Add(new SqlParameter("@ReservedFlag2", System.Data.SqlDbType.VarChar, 20));

                // ReservedFlag2 is sent whenever ReservedFlag1 is non-empty, whatever its own
                // value.
                pms[10].Value = p.ReservedFlag1;
                pms[11].Value = p.ReservedFlag2;
            }

            return pms.ToArray();

        }

        /// <summary>
        /// Runs the base step, then replaces this entry's pending discounts. Unused
        /// Park_OtherSysDiscount rows for the CardInId are deleted. When free minutes or free
        /// amount is positive, one new row with Used=0 is inserted. Example: FreeMinutes "30" and
        /// FreeAmount "0" insert a row with DiscountTime 30 and DiscountMoney 0, while both "0"
        /// insert nothing.
        /// </summary>
        protected override void BeforeCalc(CalcParameter p, IOContext context)
        {
            base.BeforeCalc(p, context);


            // 清除未使用的减免优惠
            Db.Query("Delete From Park_OtherSysDiscount where CardInId=" + context.CardInId.ToString() + " and Used=0");

            DateTime calcEndTime = p.CalcEndTime == UnixOrigin ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime;

            // A null or non-numeric FreeMinutes or FreeAmount throws here. Calc first turns nulls
            // into "0", and a parse failure surfaces there as a failed result.
            decimal freeMinutes = Convert.ToDecimal(p.FreeMinutes.ToString());
            decimal freeAmount = Convert.ToDecimal(p.FreeAmount.ToString());
            if (freeMinutes > 0 || freeAmount > 0)
            {
                // Numbers are written in the invariant culture so the decimal separator is a dot.
                // The end time uses yyyy-MM-dd HH:mm:ss, and a null FreeRemark writes SQL null
                // instead of a quoted string.
                string sql1 = "Insert into Park_OtherSysDiscount(CardInId, CardNo,  CardId, DiscountTime, DiscountMoney, "
                             + " Used, ChargeDateTime, WorkstationNo, Remark) Values("
                             + context.CardInId.ToString() + ",'" + SqlEscape(context.CardNo) + "','" + SqlEscape(context.CardId) + "'," + freeMinutes.ToString(CultureInfo.InvariantCulture) + "," + freeAmount.ToString(CultureInfo.InvariantCulture) + ",0,'"
                             + calcEndTime.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlEscape(p.WSNo) + "'," + (p.FreeRemark == null ? "null" : string.Format("'{0}'", SqlEscape(p.FreeRemark))) + ")";
                Db.Query(sql1);
            }
        }

        /// <summary>
        /// Passes the plate, AfterTime and pay type from p straight to the order service.
        /// </summary>
        protected override OrderModel GetLastChargeInfo(IOrderService iOrderService, CheckParameter p)
        {
            return iOrderService.GetLastInChargeInfo(p.LicensePlate, p.AfterTime, p.PayType);
        }

        /// <summary>
        /// Reads invoice information for the order through GetOrderInvoiceInfo4BS, scoped by area
        /// id.
        /// </summary>
        protected override OrderInvoiceInfo GetOrderInvoiceInfo(IOrderService iOrderService, int areaId, string orderNo)
        {
            return iOrderService.GetOrderInvoiceInfo4BS(areaId, orderNo);
        }
        #endregion
    }
}
