/*
 * Calculates parking fees with the stored procedure named in CalcName and posts or cancels
 * payments through Post_ParkingChargeEx, with pending calculations held in Park_WaitPost. Calc
 * builds an IOContext from the request and runs BeforeCalc, which records discounts sent with the
 * request in Park_OtherSysDiscount. It then runs the procedure with the fixed parameter array from
 * BuildParameters, maps the first returned row with ConvertToResult and creates an order. ReCalc
 * runs the same procedure for an existing order, then loads coupons and shopping bills onto the
 * result. Commit needs an earlier calculation: it finds exactly one Park_WaitPost row, checks the
 * calc end time and posts under _dbLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ALROREN.Center.WSModel;
using System.Configuration;
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy;
using System.Data.SqlClient;
using TordeNia.Common.Data;
using ALROREN.Park.Order;
using ALROREN.Park.TollData;
using ALROREN.Park.ShoppingBill;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 常熟计费结算
    /// </summary>
    public class CsCalculator : ProcCalcBase
    {
        /// <summary>
        /// 获取计费时是否保存工作站编号
        /// </summary>
        protected bool SaveWorkStationOnCalc
        {
            // Read again on every access. A missing or empty setting gives false, and so does any
            // text bool.Parse rejects, because the exception is swallowed; "True" and "true" both
            // parse.
            get
            {
                bool b = false;
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SaveWorkStationOnCalc"]))
                {
                    try
                    {
                        b = bool.Parse(ConfigurationManager.AppSettings["SaveWorkStationOnCalc"]);
                    }
                    catch { }
                }
                return b;
            }
        }

        /// <summary>
        /// 获取或设置临时数据表
        /// </summary>
        protected override string ChargeTempTable
        {
            // The same table is named literally in the SQL_SELECT_TEMP_CALCING_* queries and in
            // Commit's CalcType update.
            get { return @"Park_WaitPost"; }
        }

        /// <summary>
        /// 表示常熟计费结算
        /// </summary>
        /// <param name="db"></param>
        public CsCalculator(DbContext db)
            : base(db)
        {
            // Both Calc and ReCalc run this procedure name through Db.Query.
            this.CalcName = "Calc_ParkingChargeEx";
        }

        /// <summary>
        /// 计费查询
        /// </summary>
        /// <param name="p">查询参数</param>
        /// <returns>计费结果</returns>
        public override CalcResult Calc(CalcParameter p)
        {
            CalcResult ret = new CalcResult();
            try
            {               
                IOContext context = BuildIOContext(p, false);
                context.WSNo = p.WSNo;

                ret.WSNo = p.WSNo;
                ret.CardInId = context.CardInId;
                ret.InTime = context.OriginInTime;
                ret.CardId = context.CardId;
                ret.CardNo = context.CardNo;
                ret.CarNo = context.LicensePlate;
                ret.NumNo = context.NumNo;
                ret.ParkPosition = context.Position;
                // With CalcEndTime left at CalcBase.UnixOrigin, the context's end time with
                // milliseconds removed by DeMiSecond is used. BuildParameters and BeforeCalc make
                // the same choice, so the end time reported here matches the one sent to the
                // procedure.
                ret.CalcEndTime = (p.CalcEndTime == CalcBase.UnixOrigin) ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime;

                //如果保存了车型，则采用保存的车型
                if (context.CarType > 0)
                {
                    // A car type saved with the entry record replaces the requested one before
                    // BeforeCalc runs, so an override of BeforeCalc can still set its own.
                    p.CarType = context.CarType;
                }

                // Runs before the parameters are built, so any CarType it sets and the discount
                // rows it writes are already in place when the procedure runs.
                BeforeCalc(p, context);     

                SqlParameter[] parameters = BuildParameters(p, context);               

                // Only the first row of the result is used.
                var rst = Db.Query(CalcName, parameters);

                //获取返回结果                
                var record = rst.FirstOrDefault();

                // Throws when no row came back; the general catch below turns that into Success
                // false with the message.
                ConvertToResult(record, ret);

                // After status 200, ConvertToResult has set only Status and Message, so no order
                // is created. Status 10 also skips the amount mapping but still continues to order
                // creation here.
                if (ret.Status == 200)  //如果计费失败，直接退出
                {
                    return ret;
                }

                // CreateOrder may return null, leaving OrderNo unset on the result.
                OrderModel order = CreateOrder(p, ret);
                if (order != null)
                {
                    ret.OrderNo = order.OrderNo;
                }

                SetCalcResult(ret);
            }
            catch (CenterException ex)
            {
                // CenterException goes to the caller; every other exception is logged and reported
                // through Success and Message instead.
                throw ex;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;

                Logger.GetRoot().Error("停车查询时出现错误：", ex);      
            }
            return ret;
        }

        /// <summary>
        /// 重新计算
        /// </summary>
        /// <param name="payOrder"></param>
        /// <returns></returns>
        public override CalcResult ReCalc(OrderModel payOrder)
        {
            CalcResult ret = new CalcResult();
            // Set before the try, so the order number is on the result even when recalculation
            // fails.
            ret.OrderNo = payOrder.OrderNo;
            try
            {
                ParkFactory factory = new ParkFactory();
                IOrderService  iOrderService = factory.GetService<IOrderService>();

                // Read before the delete below, because its CarType feeds the new calculation.
                // When no row is found, reading order.CarType throws and lands in the general
                // catch.
                OrderModel order = iOrderService.GetCsTempChargeInfo(ret.OrderNo);

                //删除计费临时信息
                iOrderService.DeleteCsTempChargeInfo(ret.OrderNo);

                IOContext context = BuildIOContext(payOrder);
                context.WSNo = payOrder.WorkStationNo;

                ret.WSNo = payOrder.WorkStationNo;
                ret.InTime = context.OriginInTime;
                ret.CardId = context.CardId;
                ret.CardNo = context.CardNo;
                ret.CarNo = context.LicensePlate;
                ret.NumNo = context.NumNo;             
                ret.ParkPosition = context.Position;
                // The calculation ends at the order's out date, not at the current time.
                ret.CalcEndTime = payOrder.OutDate;

                // Only CalcEndTime and CarType are set, and BeforeCalc is not called here, so
                // Park_OtherSysDiscount rows are neither cleared nor added during a recalculation.
                CalcParameter parameter = new CalcParameter();
                parameter.CalcEndTime = ret.CalcEndTime;          
                parameter.CarType = order.CarType;

                SqlParameter[] parameters = BuildParameters(parameter, context);

                var rst = Db.Query(CalcName, parameters);

                //获取返回结果                
                var record = rst.FirstOrDefault();

                ConvertToResult(record, ret);

                if (ret.Status == 200)  //如果计费失败，直接退出
                {
                    return ret;
                }

                // The order is updated only when the status is not 200.
                UpdateOrder(payOrder, ret);

                //临时加载所有优惠券,为后续重新计算做准备
                ITollDataService iTollDataService = factory.GetService<ITollDataService>();
                //优惠券
                ret.BillDiscounts = iTollDataService.GetTollDataListByCardId(payOrder.CardID);
                //添加购物单
                IShoppingBillService iShoppingBillService = factory.GetService<IShoppingBillService>();
                // Coupons by card and shopping bills by order are attached to the result so a
                // later recalculation can use them.
                ret.ShoppingBills = GetShoppingBillList(iShoppingBillService, payOrder.OrderNo);

                //临时加载购物单优惠总额，后续重算使用
                ResetShoppingMoney(iShoppingBillService, ret);

            }
            catch (CenterException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;

                Logger.GetRoot().Error("停车查询时出现错误：", ex);
            }
            return ret;
        }

        /// <summary>
        /// Maps the procedure's row onto ret. Aeceivable and Amount must exist as columns or an
        /// exception is thrown. Other columns are read only when present, and a null numeric value
        /// becomes 0 through ??. The row is treated as an IDictionary to test which columns exist.
        /// </summary>
        private void ConvertToResult(dynamic record, CalcResult ret)
        {
            if (record == null)
            {
                throw new Exception("计算费用失败,无结果返回");
            }

            // ParseCalcStatus turns the return code into the message text.
            ret.Status = (int)record.RtnCode;
            ret.Message = ParseCalcStatus(ret.Status);

            // For 200 and 10 only Status and Message are filled; Success, amounts and CalcID keep
            // their defaults.
            if (ret.Status == 200 || ret.Status == 10) //如果计费失败，直接退出
            {
                return;
            }

            IDictionary<string, object> nameValues = record as IDictionary<string, object>;

            if (nameValues.ContainsKey("AutoId"))
            {
                ret.CalcID = record.AutoId ?? 0;
            }
            if (nameValues.ContainsKey("TotalAeceivable")) //该字段不存在
            {
                ret.TotalAeceivable = record.TotalAeceivable ?? 0;
            }
            if (nameValues.ContainsKey("TotalDiscount")) //该字段不存在
            {
                ret.TotalDiscount = record.TotalDiscount ?? 0;
            }
            if (nameValues.ContainsKey("Aeceivable"))
            {
                ret.Aeceivable = record.Aeceivable ?? 0;
            }
            else
            {
                throw new Exception("获取应收金额失败");
            }

            //积分抵扣
            if (nameValues.ContainsKey("ScoreDiscount") && record.ScoreDiscount != null)
            {
                // ScoreMoney and ShoppingMoney are assigned only when their column exists and is
                // not null; otherwise ret keeps whatever it already held.
                ret.ScoreMoney = record.ScoreDiscount;
            }

            //添加购物单抵扣
            if (nameValues.ContainsKey("ShoppingBillDiscount") && record.ShoppingBillDiscount != null)
            {
                ret.ShoppingMoney = record.ShoppingBillDiscount;
            }

            if (nameValues.ContainsKey("DiscountMoney"))
            {
                ret.DiscountMoney = record.DiscountMoney ?? 0;               
            }

            // Discount, CardInId and ChargeSeqNo are read without a ContainsKey check, unlike the
            // columns around them.
            ret.Discount = record.Discount;

            if (nameValues.ContainsKey("Amount"))
            {
                ret.Amount = record.Amount ?? 0;             
            }
            else
            {
                throw new Exception("获取实收金额失败");
            }

            if (nameValues.ContainsKey("StDateTime") && record.StDateTime != null)
            {
                // Falls back to ret.InTime, which Calc and ReCalc set from the context before
                // calling here.
                ret.CalcStartTime = record.StDateTime;
            }
            else
            {
                ret.CalcStartTime = ret.InTime;
            }

            if (nameValues.ContainsKey("AutoId"))
            {
                ret.CalcID = record.AutoId ?? 0;
            }

            if (nameValues.ContainsKey("ParkTime"))
            {
                ret.ParkTime = record.ParkTime ?? 0;
            }

            ret.CardInId = record.CardInId; //默认表输出             
            ret.ChargeSeqNo = record.ChargeSeqNo;
            // Only codes 0, 4, 7 and 12 count as success; any other code keeps the mapped amounts
            // but reports failure. For example, RtnCode 7 gives Success true, RtnCode 5 gives
            // false.
            ret.Success = ret.Status == 0 || ret.Status == 7 || ret.Status == 12 || ret.Status == 4;

            // Runs last so it sees every amount mapped above.
            ResetAmount(ret);
        }

        /// <summary>
        /// 缴费提交
        /// </summary>
        /// <param name="p">缴费提交参数</param>
        /// <returns>缴费提交结果</returns>
        public override CommitResult Commit(CommitParameter p)
        {
            CommitResult ret = new CommitResult();

            // Replaced below when FreeType is given: FreeType 3 gives postFlag 103.
            short postFlag = (short)PostResultType.PostSuccess;
            try
            {
                IOContext context = BuildIOContext(p, true);                
       
                //查询临时计费表中的记录                
                string sql = string.Empty;

                // The pending row is found by order number first, then by CalcID when it is above
                // 0, and otherwise by the context's card id.
                if (!string.IsNullOrEmpty(p.OrderNo))
                {
                    sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_ORDERNO, EscapeSql(p.OrderNo));
                }
                else if (p.CalcID > 0)
                {
                    sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_CALCID, p.CalcID);
                }
                else
                {
                    sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_CARDID, EscapeSql(context.CardId));
                }

                var ds = Db.Query(sql);

                // The post needs exactly one pending row: none means no calculation was stored,
                // more than one means the key matched several rows.
                if (ds == null || ds.Count() == 0)//计算费用后未存储 报错
                {
                    throw new Exception("提交费用失败,未找到计费记录,请重新计算费用");
                }
                else if (ds.Count() > 1)  //不太可能发生
                {
                    throw new Exception("提交费用失败,物理卡号重复");
                }

                // Times are compared as text to whole seconds, so 10:00:00.400 matches
                // 10:00:00.900 but 10:00:00 does not match 10:00:01. The check is skipped when
                // CalcEndTime is empty by DateUtil.IsEmpty.
                if (!DateUtil.IsEmpty(p.CalcEndTime) && ds.Single().CalcTime.ToString("yyyy-MM-dd HH:mm:ss") != p.CalcEndTime.ToString("yyyy-MM-dd HH:mm:ss"))
                {
                    throw new Exception("提交费用失败,计费截止时间不一致,请重新计算费用");
                }

                var temp = ds.Single();
                long calcId = temp.AutoId;

                // SourceFlag is written only when the lookup used an order number; with the CalcID
                // or card id lookups it is ignored.
                if (p.SourceFlag.HasValue)
                {
                    if (!string.IsNullOrEmpty(p.OrderNo))
                    {
                        sql = string.Format("Update Park_WaitPost set CalcType={0} Where OrderNo='{1}'", p.SourceFlag.Value, EscapeSql(p.OrderNo));
                        Db.Excute(sql);
                    }
                }

                if (p.FreeType.HasValue)
                {                    
                    postFlag = (short)(100 + p.FreeType.Value);
                }

                // Skipped for partial payments and when the configuration turns it off. Otherwise
                // the pending row's CardInID and Aeceivable are checked over the configured time
                // window, and a match raises CenterException 511, which reaches the caller.
                if (!p.OnlyPartialFee && ConfigUtil.CheckRepeatParkPay)
                {
                    var factory = new ParkFactory(Db);
                    var orderService = factory.GetService<IOrderService>();

                    decimal aeceivable = temp.Aeceivable;
                    long cardInID = temp.CardInID;

                    if (orderService.CheckRepeatParkPay4CS(cardInID, ConfigUtil.CheckRepeatParkPayTime, aeceivable))
                    {
                        throw new CenterException(511, "重复缴费");
                    }
                }

                // Runs after all checks pass and before anything is posted.
                BeforeCommit(p, context);

                // The post and the reading of its timestamp happen inside _dbLock, so post calls
                // that take this lock do not overlap.
                lock (_dbLock)
                {
                    dynamic postRst = null;
                    // A full payment posts the pending calculation; a partial one adds ChargeType
                    // 1 and p.PayAmount as Amount.
                    if (!p.OnlyPartialFee)
                    {
                        SqlParameter[] parameters = new SqlParameter[]
                        {
                            new SqlParameter("@CardId",context.CardId),
                            new SqlParameter("@PostFlag",postFlag),
                            new SqlParameter("@PayType",(int)context.PayType),
                            new SqlParameter("@CalcId",calcId),
                            new SqlParameter("@OrderNo",p.OrderNo),
                            new SqlParameter("@OtherMsg",p.BillSN)
                        };

                        postRst = Db.Query("Post_ParkingChargeEx", parameters).FirstOrDefault();
                    }
                    else
                    {
                        SqlParameter[] parameters = new SqlParameter[]
                        {
                            new SqlParameter("@CardId",context.CardId),
                            new SqlParameter("@PostFlag",postFlag),
                            new SqlParameter("@PayType",(int)context.PayType),
                            new SqlParameter("@CalcId",calcId),
                            new SqlParameter("@OrderNo",p.OrderNo),
                            new SqlParameter("@OtherMsg",p.BillSN),
                            new SqlParameter("@ChargeType",1),
                            new SqlParameter("@Amount",p.PayAmount)
                        };

                        postRst = Db.Query("Post_ParkingChargeEx", parameters).FirstOrDefault();
                    }

                    //获取记录时间 
                    IDictionary<string, object> nameValues = postRst as IDictionary<string, object>;
                    // The pay time is the procedure's postdatetime when that column is present and
                    // not null, otherwise the current local time.
                    if (nameValues.ContainsKey("postdatetime"))
                    {
                        ret.PayDateTime = postRst.postdatetime ?? DateTime.Now;
                    }
                    else
                    {
                        ret.PayDateTime = DateTime.Now; //当前时间
                    }
                }

                // Set once the post call returns without an exception.
                ret.Success = true;
            }
            catch (CenterException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;

                Logger.GetRoot().Error("停车缴费时出现错误：", ex);
            }

            return ret;
        }

        /// <summary>
        /// 缴费取消
        /// </summary>
        /// <param name="p">缴费取消参数</param>
        /// <returns>缴费取消结果</returns>
        public override CommitResult Cancel(Parameter p)
        {
            CommitResult ret = new CommitResult();
            try
            {
                IOContext context = BuildIOContext(p, true);

                //不能根据卡内流水号进行取消计费

                string sql = string.Format(SQL_SELECT_TEMP_CALCING_BY_ORDERNO, EscapeSql(p.OrderNo));
                // Cancel looks up the pending row by order number only. No row raises
                // CenterException 622, which reaches the caller; several rows make Single throw,
                // which the general catch reports as Success false.
                var ds = Db.Query(sql);

                if (ds == null || ds.Count() == 0)//计算费用后未存储 报错
                {
                    throw new CenterException(622, "取消失败,未找到计费记录");

                }
                long calcId = ds.Single().AutoId;

                // Posts with the Cancel flag and without OtherMsg, and unlike Commit it takes no
                // lock.
                short postFlag = (short)PostResultType.Cancel;

                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@CardId",context.CardId),
                    new SqlParameter("@PostFlag",postFlag),
                    new SqlParameter("@PayType",(int)context.PayType),
                    new SqlParameter("@CalcId",calcId),
                    new SqlParameter("@OrderNo",p.OrderNo)
                };

                var postRst = Db.Query("Post_ParkingChargeEx", parameters).FirstOrDefault();

                ret.Success = true;
            }
            catch (CenterException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                // Unlike Calc and Commit, failures here are returned without being logged.
                ret.Message = ex.Message;
            }
            return ret;
        }

        protected override void UpdateTempChargeInfo(IOrderService iOrderService, OrderModel payOrder, CalcResult calcResult)
        {
            // Workstation and operator numbers are cleared only when SaveWorkStationOnCalc is
            // false and the pay type is Scan or VIP. For example, false with PayType.Scan clears
            // them, while true keeps them for every pay type.
            if (!SaveWorkStationOnCalc && (payOrder.PayType == PayType.Scan || payOrder.PayType == PayType.VIP))
            {
                Logger.GetRoot().Debug(string.Format("更新临时计费信息【{0}】，清除工作站编号、操作员编号", calcResult.CalcID));
                iOrderService.UpdateAndClearCsTempChargeInfo(calcResult.CalcID, payOrder.OrderNo, payOrder.PayType);
            }
            else
            {
                Logger.GetRoot().Debug(string.Format("更新临时计费信息【{0}】，不清除工作站编号、操作员编号", calcResult.CalcID));
                iOrderService.UpdateCsTempChargeInfo(calcResult.CalcID, payOrder.OrderNo, payOrder.PayType);
            }
        }


        /// <summary>
        /// 获取临时缴费信息
        /// </summary>
        /// <param name="iOrderService"></param>
        /// <param name="calcId"></param>
        /// <returns></returns>
        public override OrderModel GetTempChargeInfo(IOrderService iOrderService, long calcId)
        {
            // Looks up the pending calculation through the order service's CS-specific method by
            // calc id; the overload below does the same by order number.
            return iOrderService.GetCsTempChargeInfo(calcId);
        }

        /// <summary>
        /// 获取临时缴费信息
        /// </summary>
        /// <param name="iOrderService"></param>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public override OrderModel GetTempChargeInfo(IOrderService iOrderService, string orderNo)
        {
            return iOrderService.GetCsTempChargeInfo(orderNo);
        }
        
        /// <summary>
        /// 获取在场已缴费金额
        /// </summary>
        /// <returns></returns>
        public override decimal GetPaidFee(string licenseplate)
        {
            var factory = new ParkFactory();         
            IOrderService iOrderService = factory.GetService<IOrderService>();
            // SystemType is copied from the factory to the service before the query.
            iOrderService.SystemType = factory.SystemType;
            return iOrderService.GetCsPaidFee(licenseplate);
        }

        /// <summary>
        /// Builds the 28 procedure parameters in fixed positions and fills them by index, so adding
        /// or reordering a parameter means shifting every index below in step. Only the first area
        /// carries a stay, from the original entry time to the calc end time. The second and third
        /// areas get id 0 and a zero-length span at the calc end time.
        /// </summary>
        protected virtual SqlParameter[] BuildParameters(CalcParameter p, IOContext context)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@CardId",SqlDbType.VarChar,20), 
			    new SqlParameter("@CarType",SqlDbType.SmallInt,2), 
			    new SqlParameter("@CardMaterial",SqlDbType.SmallInt,2), 
			    new SqlParameter("@CtrlAddr",SqlDbType.SmallInt,2), 

			    new SqlParameter("@AreaID1",SqlDbType.SmallInt,2),
			    new SqlParameter("@InTime1",SqlDbType.DateTime),
			    new SqlParameter("@OutTime1",SqlDbType.DateTime),
			    new SqlParameter("@StayTime1",SqlDbType.SmallInt,2),
			    new SqlParameter("@FreeTime1",SqlDbType.SmallInt,2),
			    new SqlParameter("@ChargeFlag1",SqlDbType.SmallInt,2),

			    new SqlParameter("@AreaID2",SqlDbType.Int,4),
			    new SqlParameter("@InTime2",SqlDbType.DateTime),
			    new SqlParameter("@OutTime2",SqlDbType.DateTime),
			    new SqlParameter("@StayTime2",SqlDbType.SmallInt,2),
			    new SqlParameter("@FreeTime2",SqlDbType.SmallInt,2),
			    new SqlParameter("@ChargeFlag2",SqlDbType.SmallInt,2),

			    new SqlParameter("@AreaID3",SqlDbType.Int,4),
			    new SqlParameter("@InTime3",SqlDbType.DateTime),
			    new SqlParameter("@OutTime3",SqlDbType.DateTime),
			    new SqlParameter("@StayTime3",SqlDbType.SmallInt,2),
			    new SqlParameter("@FreeTime3",SqlDbType.SmallInt,2),
			    new SqlParameter("@ChargeFlag3",SqlDbType.SmallInt,2),
			    
			    new SqlParameter("@TollerNo",SqlDbType.SmallInt,2),
			    new SqlParameter("@OperID",SqlDbType.SmallInt,2),
			    new SqlParameter("@WSNo",SqlDbType.VarChar,20),
                new SqlParameter("@RtnCode",SqlDbType.SmallInt,2),
                new SqlParameter("@ControllerNo",SqlDbType.VarChar,20),
                new SqlParameter("@ManualChange",SqlDbType.Bit)
            };

            // The same end-time choice as in Calc and BeforeCalc.
            DateTime calcTime = (p.CalcEndTime == CalcBase.UnixOrigin) ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime;

            // Sent as AreaID1 at index 4.
            int areaId = 2;

            parameters[0].Value = context.CardId;
            parameters[1].Value = p.CarType;
            parameters[2].Value = context.CardMaterial;
            parameters[3].Value = context.CtrlAddr;
            parameters[4].Value = areaId;
            // Area 1 spans from the original entry time to calcTime, with stay, free time and
            // charge flag all 0.
            parameters[5].Value = context.OriginInTime;
            parameters[6].Value = calcTime;
            parameters[7].Value = 0;
            parameters[8].Value = 0;
            parameters[9].Value = 0;
            parameters[10].Value = 0;
            // Index 10 is AreaID2 and index 16 is AreaID3, both 0; their in and out times are both
            // calcTime.
            parameters[11].Value = calcTime;
            parameters[12].Value = calcTime;
            parameters[13].Value = 0;
            parameters[14].Value = 0;
            parameters[15].Value = 0;
            parameters[16].Value = 0;
            parameters[17].Value = calcTime;
            parameters[18].Value = calcTime;
            parameters[19].Value = 0;
            parameters[20].Value = 0;
            parameters[21].Value = 0;
            parameters[22].Value = 0;
            // Index 22 (TollerNo) is 0 and index 23 takes the operator id.
            parameters[23].Value = context.OperID;
            parameters[24].Value = context.WSNo;
            // RtnCode, ControllerNo and ManualChange are passed as 0, "0" and 0; the return code
            // is read from the result row, not from this parameter.
            parameters[25].Value = 0;
            parameters[26].Value = "0";
            parameters[27].Value = 0;

            return parameters;
        }

        /// <summary>
        /// 查询最近一次缴费记录
        /// </summary>
        /// <param name="iOrderService"></param>
        /// <param name="p"></param>
        /// <returns></returns>   
        protected override OrderModel GetLastChargeInfo(IOrderService iOrderService, CheckParameter p)
        {
            //无需查询，直接返回
            return null;
        }

        protected override OrderInvoiceInfo GetOrderInvoiceInfo(IOrderService iOrderService, int areaId, string orderNo)
        {
            // Delegates to the order service's CS-specific invoice lookup.
            return iOrderService.GetOrderInvoiceInfo4CS(areaId, orderNo);
        }

        protected override void BeforeCalc(CalcParameter p, IOContext context)
        {
            // First deletes this entry's discount rows still marked Used=0, so a new calculation
            // does not pick up discounts left from an earlier query. It then inserts the discount
            // sent with this request.
            base.BeforeCalc(p, context);
      
            //清除没有匹配使用的网脸优惠完成数据
            Db.Query(@"Delete From Park_OtherSysDiscount where CardInId=" + context.CardInId.ToString() + " and Used=0");

            
            //记录网脸
            DateTime calcEndTime = (p.CalcEndTime == CalcBase.UnixOrigin) ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime;
            string sql;
            // The row is written only when minutes or amount are positive; a null value converts
            // to 0. For example, FreeMinutes 30 with FreeAmount 0 inserts DiscountTime 30,
            // DiscountMoney 0, Used 0 and ChargeDateTime set to the calc end time.
            if (Convert.ToDecimal(p.FreeMinutes) > 0 || Convert.ToDecimal(p.FreeAmount) > 0)
            {
                sql = "Insert into Park_OtherSysDiscount(CardInId, CardNo,  CardId, DiscountTime, DiscountMoney,  Used, ChargeDateTime, WorkstationNo, Remark) Values(" +
                                    context.CardInId.ToString() + ",'" + EscapeSql(context.CardNo) + "','" + EscapeSql(context.CardId) + "'" +
                                    "," + p.FreeMinutes.ToString() + "," + p.FreeAmount + ",0,'" + calcEndTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                                    ",'" + EscapeSql(p.WSNo) + "'," + (p.FreeRemark == null ? "null" : string.Format("'{0}'", EscapeSql(p.FreeRemark))) + ")";
                // A null FreeRemark is written as SQL null rather than as text.
                Db.Query(sql);
            }

        }

        private static string EscapeSql(object value)
        {
            // Doubles each single quote, so A'B becomes A''B; null input returns null.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// The three queries differ only in their WHERE key and return the same four columns.
        /// Commit reads AutoId, CalcTime, Aeceivable and CardInID by name; Cancel reads only
        /// AutoId.
        /// </summary>
        private static readonly string SQL_SELECT_TEMP_CALCING_BY_CARDID = "select AutoId,ChargeDateTime CalcTime,Aeceivable,CardInID from Park_WaitPost Where CardId='{0}'";

        private static readonly string SQL_SELECT_TEMP_CALCING_BY_ORDERNO = "select AutoId,ChargeDateTime CalcTime,Aeceivable,CardInID from Park_WaitPost Where OrderNo='{0}'";

        private static readonly string SQL_SELECT_TEMP_CALCING_BY_CALCID = "select AutoId,ChargeDateTime CalcTime,Aeceivable,CardInID from Park_WaitPost Where AutoId={0}";
    }
}
