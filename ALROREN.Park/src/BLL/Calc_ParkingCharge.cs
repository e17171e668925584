/*
 * Works out parking fees through SQL Server stored procedures and keeps the matching payment
 * orders in step with them. CalcParkingCharge first turns a barcode into card and entry data with
 * GetCardID. It then runs one of two fee procedures in ExecCalcParkingCharge, chosen by the
 * ParkingCharge mode the constructor reads from configuration, and maps the returned row onto the
 * result entity. Finally it adds a new Pay_Order or updates an existing one. ComitInCharge and
 * CancelOrder both check an MD5 signature built from InTime and the configured Key before loading
 * the order. They then call PostParkingCharge to notify the backend and write the new order
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TordeNia.CardSystem.Function;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Security.Cryptography;

namespace ALROREN.Park.BLL
{
    /// <summary>
    /// 停车费计算
    /// </summary>
    public class Calc_ParkingCharge
    {
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static Calc_ParkingCharge Instance()
        {
            // Builds a new object on every call instead of sharing one, so each caller's
            // constructor reads the ParkingCharge mode from configuration again.
            return new Calc_ParkingCharge();
        }

        /// <summary>
        /// 计费模式
        ///  ParkingCharge==2 时使用 Calc_ParkingCharge2 / Post_ParkingCharge2
        /// </summary>
        public int ParkingCharge = 0;

        public Calc_ParkingCharge()
        {
            try
            {
                // If the ParkingCharge setting is missing, ToString on the null value throws; a
                // non-numeric value also throws. Either exception is swallowed and the field keeps
                // 0, which selects the non-2 procedures in ExecCalcParkingCharge and
                // PostParkingCharge.
                ParkingCharge = Convert.ToInt32(ConfigurationManager.AppSettings["ParkingCharge"].ToString());


            }
            catch
            {

            }
        }


        /// <summary>
        /// 返回返回码说明
        /// RtnCode=-1 CardID为空,0 正常计费返回，1、2、10、11、12调用方出错，
        /// 3、4、5、6、7、8、9收费成功，200 卡正在其它手机处理中
        /// </summary>
        /// <param name="RtnCode"></param>
        /// <returns></returns>
        public string GetRtnCodeDesc(int RtnCode, string workstationno = "")
        {
            // Codes without a case, including -1 and anything above 17 except 200, reach the
            // default and return an empty string, as code 1 does.
            switch (RtnCode)
            {
                case 0:
                    return "正常计费返回";
                case 1:
                    return "";
                case 2:
                    return "车道地址没有对应控制器信息存在";
                case 3:
                    return "出口车道如果免费";
                case 4:
                    return "月卡，没有进必停区域，或没有超过必停时间";
                case 5:
                    return "月卡有效期内";
                case 6:
                    return "月卡过期，但在延期时间内";
                case 7:
                    return "免费停车时长内";
                case 8:
                    return "收过费（有车牌识别或手工输车牌），如果收过费不重新收费";
                case 9:
                    return "收过费且在免费离场时间内";
                case 10:
                    return "没找到入场记录";
                case 11:
                    return "控制机地址重复";
                case 12:
                    return "收费为0";
                case 13:
                    return "入场时间非法";
                case 14:
                    return "入场时间大于当前时间";
                case 15:
                    return "进入费用全免区";
                case 16:
                    return "时限卡免费离场时间内（不收费)";
                case 17:
                    return "月卡过期，且不按临时卡计费";
               case 200:
                    // For code 200 the text depends only on length: a station number exactly 20
                    // characters long gives the generic text with no station named, and any other
                    // value, including "", is inserted into the message.
                    if (workstationno.Length == 20) return "卡正在其它手机处理,未取消";
                    else return string.Format("卡正在 {0} 处理,未取消", workstationno);
                default:
                    break;
            }
            return "";
        }


        /// <summary>
        /// 执行计算停车费
        /// </summary>
        /// <returns>结果信息</returns>
        private void ExecCalcParkingCharge(ref Entity.Calc_ParkingCharge calcParkingCharge, string CardID, int CardMaterial, DateTime? InTime1, DateTime dt, string WSNo, int CtrlAddr, int OperID)
        {

            // Cuts WSNo to 20 characters so it fits the VarChar(20) @WSNo parameter of either
            // procedure.
            if (WSNo.Length > 20) WSNo = WSNo.Substring(0, 20);
            
            DataSet ds = null;
            // Mode 2 sends only the card, controller address, out time, operator and station to
            // Calc_ParkingCharge2; InTime1 is not passed in this branch, and the entry time comes
            // back in the result row.
            if (ParkingCharge == 2)
            {
                SqlParameter[] parameters = {
				    new SqlParameter("@CardId",SqlDbType.VarChar,20),
					new SqlParameter("@CarType",SqlDbType.SmallInt,2),//1、 固定卡 2、临时卡、4、VIP卡 ，5、储值卡，6、记之卡，-1、全部类型  
					new SqlParameter("@CardMaterial",SqlDbType.SmallInt,2),//卡材质 1、条码纸卡，2、IC接触卡,3、磁卡，4、声音卡 5、ID卡
					new SqlParameter("@CtrlAddr",SqlDbType.SmallInt,2),
                    new SqlParameter("@CtrlNo", SqlDbType.VarChar,30),
					new SqlParameter("@AreaID",SqlDbType.SmallInt,2),
					new SqlParameter("@OutTime",SqlDbType.DateTime),
                    new SqlParameter("@OperID", SqlDbType.SmallInt, 2),
					new SqlParameter("@WSNo",SqlDbType.VarChar,20),
                    new SqlParameter("@StorageCardRepeat",SqlDbType.SmallInt,2)};//0、不重复收 1、可重复收(储值卡使用)

                // Values are assigned by position with j, so their order must match the parameters
                // array exactly; inserting a parameter means inserting its value at the same
                // index. -1 is sent for @CarType, which the comment above lists as all types, and
                // 0 for @StorageCardRepeat, which it lists as no repeat charge.
                int j = 0;
                parameters[j++].Value = CardID;
                parameters[j++].Value = -1;
                parameters[j++].Value = CardMaterial;
                parameters[j++].Value = CtrlAddr;
                parameters[j++].Value = "";
                parameters[j++].Value = -1;
                parameters[j++].Value = dt;
                parameters[j++].Value = OperID;
                parameters[j++].Value = WSNo;
                parameters[j++].Value = 0;
                // Whatever the procedure returns is parsed below; only the first row of its first
                // table is read.
                ds = DbHelperMSSQL.RunProcedure("Calc_ParkingCharge2", parameters, "ds");

            }
            else
            {
                // The other mode's procedure takes three area segments. Only the first carries
                // real data: area 2, entry time InTime1 and out time dt. Segments two and three
                // get area 0, dt as both their in and out time, and zeros for stay, free time and
                // charge flag.
                SqlParameter[] parameters = {
                new SqlParameter("@CardId",SqlDbType.VarChar,20),//{有IC卡，条码打印机卡}结合入场和入场时填充；与{车牌和卡号}相比，必须要传卡号，
				new SqlParameter("@CarType",SqlDbType.SmallInt,2),//1、月卡（固定卡） 2、临时卡、4、VIP卡 ，5、储值卡，6、记之卡，-1、全部类型和卡号为空时通过车牌  
				new SqlParameter("@CardMaterial",SqlDbType.SmallInt,2),//卡材质 1、条码纸卡，2、IC接触卡,3、磁卡，4、声音卡  
				new SqlParameter("@CtrlAddr",SqlDbType.SmallInt,2),
                new SqlParameter("@AreaID1", SqlDbType.SmallInt,2),
                new SqlParameter("@InTime1", SqlDbType.DateTime),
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
                new SqlParameter("@OperID", SqlDbType.SmallInt,2),
					new SqlParameter("@WSNo",SqlDbType.VarChar,20),
                    new SqlParameter("@RtnCode",SqlDbType.SmallInt,2),//RtnCode=-1 CardID为空,0 正常计费返回，1、2、10、11、12调用方出错，3、4、5、6、7、8、9收费成功，200 卡正在其它手机处理中
                    new SqlParameter("@ControllerNo",SqlDbType.VarChar,20),//控制器编号
                    new SqlParameter("@ManualChange",SqlDbType.Bit)//手工更改金额标识  
					};

                // Positional assignment again: the 28 values below map one-to-one onto the 28
                // parameters above, so an added or removed parameter shifts every later value
                // unless both lists change together.
                int j = 0;
                parameters[j++].Value = CardID;
                parameters[j++].Value = -1;
                parameters[j++].Value = CardMaterial;
                parameters[j++].Value = CtrlAddr;
                parameters[j++].Value = 2;
                parameters[j++].Value = InTime1;
                parameters[j++].Value = dt;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = dt;
                parameters[j++].Value = dt;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = dt;
                parameters[j++].Value = dt;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;
                parameters[j++].Value = 0;//TollerNo
                parameters[j++].Value = 0;//收费员编号
                if (WSNo.Length > 20) WSNo = WSNo.Substring(0, 20);
                parameters[j++].Value = WSNo;
                parameters[j++].Value = 0;
                parameters[j++].Value = "";
                parameters[j++].Value = 0;
                ds = DbHelperMSSQL.RunProcedure("Calc_ParkingCharge", parameters, "ds");
            }
            // The procedure reports its outcome in the first row of its first table: RtnCode
            // always, and entry time, fees and discounts when a charge was worked out.
            if (ds != null)
            {
                if (ds.Tables[0]!=null)
                {
                    try
                    {
                        // If there is no row, or RtnCode is missing or not numeric, control jumps
                        // to the outer catch, which sets Result 10 and its message instead.
                        int RtnCode = Convert.ToInt32(ds.Tables[0].Rows[0]["RtnCode"].ToString());
                        string workstationno = "";
                        try
                        {
                            // The workstationno column is optional; when it is absent the value
                            // stays "" and only matters for the code 200 message.
                            workstationno = ds.Tables[0].Rows[0]["workstationno"].ToString();
                        }
                        catch
                        {
                        }
                        
                        calcParkingCharge.Result = RtnCode;
                        // Result and Msg are set before the fee fields, so they hold the
                        // procedure's code even if reading the fields below fails.
                        calcParkingCharge.Msg = GetRtnCodeDesc(calcParkingCharge.Result, workstationno);

                        // InDateTime, ParkTime, aeceivable, CardInId, ChargeSeqNo and Amount share
                        // this single try. A failure on any one, such as a DBNull InDateTime
                        // failing the cast, leaves that field and every later field in the block
                        // at the entity's defaults. Each discount column has its own catch, so a
                        // missing discount column leaves only that one field unset.
                        try
                        {
                            calcParkingCharge.InTime = (DateTime)ds.Tables[0].Rows[0]["InDateTime"];
                            calcParkingCharge.GiveParkTime = Convert.ToInt32( ds.Tables[0].Rows[0]["ParkTime"].ToString());
                            calcParkingCharge.Aeceivable = Convert.ToSingle(ds.Tables[0].Rows[0]["aeceivable"].ToString());

                            try
                            {
                                calcParkingCharge.ScoreMoney = Convert.ToSingle(ds.Tables[0].Rows[0]["ScoreDiscount"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                // ShoppingMoney is the sum of the two columns; for example, 5 and
                                // 2 give 7. If either column is missing or not numeric, the field
                                // is left unset rather than holding one part.
                                calcParkingCharge.ShoppingMoney = Convert.ToSingle(ds.Tables[0].Rows[0]["ShoppingBillDiscount"].ToString()) + Convert.ToSingle(ds.Tables[0].Rows[0]["OtherDisCount"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                calcParkingCharge.DiscountMoney = Convert.ToSingle(ds.Tables[0].Rows[0]["Discount"].ToString());
                            }
                            catch
                            {
                            }
                            
                            try
                            {
                                calcParkingCharge.OtherDiscount = Convert.ToSingle(ds.Tables[0].Rows[0]["OtherDiscount"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                calcParkingCharge.OtherDiscountMoney = Convert.ToSingle(ds.Tables[0].Rows[0]["OtherDiscountMoney"].ToString());
                            }
                            catch
                            {
                            }

                            calcParkingCharge.CardInId = Convert.ToInt32(ds.Tables[0].Rows[0]["CardInId"].ToString());
                            calcParkingCharge.ChargeSeqNo = Convert.ToInt32(ds.Tables[0].Rows[0]["ChargeSeqNo"].ToString());
                            calcParkingCharge.Amount = Convert.ToSingle(ds.Tables[0].Rows[0]["Amount"].ToString());

                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                        calcParkingCharge.Result = 10;//入场记录
                        calcParkingCharge.Msg = GetRtnCodeDesc(calcParkingCharge.Result, "");
                    }
                    // Negative amounts are clamped to zero; for example, -3.5 becomes 0. This also
                    // runs after the outer catch, on whatever Amount already holds.
                    if (calcParkingCharge.Amount < 0) calcParkingCharge.Amount = 0;
                }
            }
            
        }

        /// <summary>
        /// Looks up the card and entry record for a barcode through Pay_Get_CardID and copies the
        /// first row into ParkInData. When no row comes back, ParkInData is left as the caller
        /// passed it; CalcParkingCharge tests for that with an empty CardID.
        /// </summary>
        public void GetCardID(string BarCode,int VoucherType,ref Entity.Park_InData  ParkInData)
        {
            SqlParameter[] parameters = {
			    new SqlParameter("@BarCode", SqlDbType.VarChar,30),
					new SqlParameter("@VoucherType",SqlDbType.SmallInt,VoucherType)};
            // @VoucherType's size argument in the array above is the VoucherType value itself; its
            // value is set here by index like @BarCode.
            parameters[0].Value = BarCode;
            parameters[1].Value = VoucherType;


            IDataReader reader = DbHelperMSSQL.RunProcedure("Pay_Get_CardID", parameters);
            try
            {
                if (reader.Read())
                {
                    try
                    {
                        // The CardID column is cast straight to string. If that fails, for example
                        // on a missing column or DBNull, CardNo is used as the card id. If that
                        // read also throws, the exception leaves the method after the finally
                        // block disposes the reader.
                        ParkInData.CardID = (string)reader["CardID"];
                    }
                    catch  
                    {
                        ParkInData.CardID = (string)reader["CardNo"];
                    }
                    
                   try
                    {
                        // These reads share one try, so a failure on one field, such as an empty
                        // InDateTime that Convert cannot parse, leaves it and every later field
                        // unset. CardID is already filled by then.
                        ParkInData.CardMaterial =Convert.ToInt32( reader["CardMaterial"].ToString());
                        ParkInData.InTime1 = Convert.ToDateTime(reader["InDateTime"].ToString());
                        ParkInData.AreaID1 = Convert.ToInt32(reader["AreaID"].ToString());
                        ParkInData.CardInID = Convert.ToInt64(reader["CardInID"].ToString());
                        ParkInData.CardNo = reader["CardNo"].ToString();
                        ParkInData.LicensePlate = reader["LicensePlate"].ToString();
                        ParkInData.NumNo = reader["NumNo"].ToString();
                    }
                    catch
                    {
                    }               

                }
            }
            finally
            {
                // Disposing in finally runs even when the CardID fallback throws.
                if(reader!=null) reader.Dispose();

            }
        }

        /// <summary>
        /// 计算停车费
        /// </summary>
        /// <param name="BarCode">卡片[条码]</param>
        /// <param name="VoucherType">票据类型</param>
        /// <returns></returns>
        public Entity.Calc_ParkingCharge CalcParkingCharge(string BarCode, int VoucherType,string WSNo,bool IsFirst,int CtrlAddr,DateTime dt,int OperID,string OrderNo="")
        {
            // The entity's defaults are what callers see for any field this method or
            // ExecCalcParkingCharge does not fill.
            Entity.Calc_ParkingCharge calcParkingCharge = new Entity.Calc_ParkingCharge();
            Entity.Park_InData ParkInData = new Entity.Park_InData();

            //1、检查卡片状态数据
            GetCardID(BarCode, VoucherType, ref ParkInData);
            // With no card for the barcode, Result is 10 and no order is added or updated; the
            // discount-rate step at the end still runs.
            if(string.IsNullOrWhiteSpace(ParkInData.CardID))
            {
                calcParkingCharge.Result = 10;//入场记录
                calcParkingCharge.Msg = GetRtnCodeDesc(calcParkingCharge.Result,"");
            }
            else
            {
                // The existing order is loaded before the fee is worked out; only the update
                // branch below writes to it.
                Entity.Pay_Order payOrder = Pay_Order.Instance().Get(OrderNo);

                //2、计算停车费
                ExecCalcParkingCharge(ref calcParkingCharge, ParkInData.CardID, ParkInData.CardMaterial, ParkInData.InTime1, dt, WSNo, CtrlAddr, OperID);
                calcParkingCharge.LicensePlate =ParkInData.LicensePlate;
                calcParkingCharge.CardNo = ParkInData.CardNo;
                calcParkingCharge.NumNo = ParkInData.NumNo;
                calcParkingCharge.VoucherType = VoucherType;
                // For card material 3, which the parameter comments list as a magnetic card, NumNo
                // is replaced by the card number.
                if (ParkInData.CardMaterial == 3)
                    calcParkingCharge.NumNo = ParkInData.CardNo;

                //3、添加或修改订单记录
                if (IsFirst)
                {
                    //新增调用，产生新订单
                    calcParkingCharge.OrderNo =Pay_Order.Instance().Add(ParkInData.CardMaterial, calcParkingCharge.CardInId, BarCode, VoucherType, CtrlAddr, ParkInData.CardID, ParkInData.CardNo, calcParkingCharge.InTime, WSNo, 0);

                }
                else
                {
                    //修改订单
                    calcParkingCharge.OrderNo = OrderNo;
                    // The update writes the latest calculation's out time, charge sequence, card
                    // identity and three discount amounts onto the stored order.
                    payOrder.OutDate = dt;
                    payOrder.ChargeSeqNo = calcParkingCharge.ChargeSeqNo;
                    payOrder.CardID = ParkInData.CardID;
                    payOrder.CardMaterial = ParkInData.CardMaterial;
                    payOrder.CardNo = ParkInData.CardNo;

                    payOrder.ScoreMoney = calcParkingCharge.ScoreMoney;
                    payOrder.ShoppingMoney = calcParkingCharge.ShoppingMoney;
                    payOrder.DiscountMoney = calcParkingCharge.DiscountMoney;

                    // When the procedure returned no entry time, ChargeStartTime is set to
                    // DateTime's default value, which is DateTime.MinValue.
                    payOrder.ChargeStartTime = calcParkingCharge.InTime ?? new DateTime();
                    Pay_Order.Instance().Update(payOrder);
                }
            }

          // The discount rate is copied only when a discount set is returned and its rate is
          // positive; otherwise the entity keeps its default.
          Entity.Park_DiscountSet dr= Park_DiscountSet.Instance().Check();
            if (dr != null && dr.DiscountRate > 0)
            {
                calcParkingCharge.DiscountRate = dr.DiscountRate;
            }

            return calcParkingCharge;
        }


        public Entity.Calc_ParkingCharge CalcParkingChargeByOrderNo(string OrderNo, DateTime dt, int OperID)
        {
            // Recalculates an existing order by replaying its stored barcode, voucher type and
            // station with IsFirst false, so the order is updated rather than added again.
            Entity.Pay_Order payOrder = Pay_Order.Instance().Get(OrderNo);
            if (payOrder != null && !string.IsNullOrWhiteSpace(payOrder.OrderNo))
            {
                // SourceFlag is passed as the controller address and the order's InDate as the
                // calculation time.
                return this.CalcParkingCharge(payOrder.BarCode, payOrder.VoucherType, payOrder.WorkstationNo, false, payOrder.SourceFlag, payOrder.InDate, OperID, OrderNo);
            }
            else
            {
                // An unknown or blank order gives a result entity holding only its defaults, with
                // no query run.
                return new Entity.Calc_ParkingCharge();
            }
        }

        /// <summary>
        /// 通知后台后订单情况
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="PayType"></param>
        /// <returns></returns>
        private bool PostParkingCharge(string CardId, int PostFlag, int PayType)
        {

            // Mode 2 notifies the backend through Post_ParkingCharge2 and also sends empty
            // @BusinessNumber and @POSNumber. Other modes use Post_ParkingCharge with card, flag
            // and pay type only.
            if (ParkingCharge == 2)
            {
                try
                {
                    int result = 0;
                    SqlParameter[] parameters = {
				    new SqlParameter("@CardId",SqlDbType.VarChar,20),
					new SqlParameter("@PostFlag",SqlDbType.SmallInt),
					new SqlParameter("@PayType",SqlDbType.SmallInt),
					new SqlParameter("@BusinessNumber",SqlDbType.VarChar,20),
                    new SqlParameter("@POSNumber", SqlDbType.VarChar,20)
					};

                    int j = 0;
                    parameters[j++].Value = CardId;
                    parameters[j++].Value = PostFlag;
                    parameters[j++].Value = PayType;
                    parameters[j++].Value = "";
                    parameters[j++].Value = "";

                    // true here means only that the procedure call returned without an exception;
                    // any exception in either branch falls through to return false.
                    DbHelperMSSQL.RunProcedure("Post_ParkingCharge2", parameters, out result);

                    return true;
                }
                catch 
                {
                }
            }
            else
            {
                try
                {
                    int result = 0;
                    SqlParameter[] parameters = {
				    new SqlParameter("@CardId",SqlDbType.VarChar,20),
					new SqlParameter("@PostFlag",SqlDbType.SmallInt),
					new SqlParameter("@PayType",SqlDbType.SmallInt)};

                    int j = 0;
                    parameters[j++].Value = CardId;
                    parameters[j++].Value = PostFlag;
                    parameters[j++].Value = PayType;
                    DbHelperMSSQL.RunProcedure("Post_ParkingCharge", parameters, out result);

                    return true;
                }
                catch 
                {
                   
                }
                
            }
            // ComitInCharge passes PostFlag 2 in mode 2 and 1 otherwise; CancelOrder passes 0.
            return false;
        }

        /// <summary>
        /// 手机客户端支付后提交订单并通知后台
        /// </summary>
        /// <param name="payOrder">订单实体</param>
        /// <param name="OrderNo">订单号</param>
        public Entity.ResultInfo ComitInCharge(ref Entity.Pay_Order payOrder, string OrderNo, int PayType, double Aeceivable, double Amount, string Sign, string InTime, DateTime dt, string Trade_No = "", DateTime? Trade_Time = null, string Alipay = "")
        {
            Entity.ResultInfo resultInfo = new Entity.ResultInfo();
            // Result starts at 1 and stays 1 if the backend post fails or an exception is caught;
            // in the exception case Msg holds the exception message.
            resultInfo.Result = 1;
            // Sign must equal the lowercase or uppercase hex MD5 of InTime followed by the trimmed
            // Key setting. For example, InTime "T" with Key "K" must come with MD5("TK"). On a
            // mismatch, Result is 3 and no order is read.
            if (!verifyMd5Hash(InTime + ConfigurationManager.AppSettings["Key"].ToString().Trim(), Sign))
            {
                resultInfo.Result = 3;
                resultInfo.Msg = "密钥错误";
                return resultInfo;
            }

            try
            {
                payOrder = Pay_Order.Instance().Get(OrderNo);

                Entity.Pay_Log plog = new Entity.Pay_Log();
                // A status above 1 is returned as Result, and the order is neither posted nor
                // changed; a log entry records the attempt.
                if (payOrder.Status > 1)
                {
                    resultInfo.Result = payOrder.Status;
                    resultInfo.Msg = "处理失败请重试";
                    plog.Msg = string.Format("<Msg>该订单已处理过</Msg><OrderNo>{0}</OrderNo><Status>{1}</Status>", OrderNo, payOrder.Status);

                    Pay_Log.Instance().Add(plog);
                    return resultInfo;
                }
                // An order already at status 1 returns 0 at once, so a repeated commit for a paid
                // order posts nothing more to the backend.
                if (payOrder.Status == 1)
                {
                    resultInfo.Result = 0;
                    return resultInfo;
                }

                Entity.Park_InData ParkInData = new Entity.Park_InData();
                GetCardID(payOrder.BarCode, payOrder.VoucherType, ref ParkInData);
                
                // When the order already has an out time from a previous fee calculation, that
                // time is kept instead of the dt argument.
                if (payOrder.OutDate >= new DateTime(2000, 1, 1))//如果停车费已计算出场时 支付的入场时间不变
                {
                    dt = payOrder.OutDate;
                }
                // When ShoppingMoney is below 1, Park_ShoppingBill.Del runs with the order's
                // barcode before the backend is notified.
                if (payOrder.ShoppingMoney < 1) Park_ShoppingBill.Instance().Del(payOrder.BarCode);
                // Chooses the PostFlag sent to PostParkingCharge: 2 in mode 2, otherwise 1.
                int db = ParkingCharge == 2?2:1;
               
                try
                {
                    if (ParkInData == null)
                    {
                        plog.Msg = string.Format("<Msg>GetCardID:找不到记录</Msg><OrderNo>{0}</OrderNo><BarCode>{1}</BarCode><VoucherType>{2}</VoucherType><CardID>{3}</CardID><CardNo>{4}</CardNo>",
                            OrderNo, payOrder.BarCode, payOrder.VoucherType, payOrder.CardID, payOrder.CardNo);
                         Pay_Log.Instance().Add(plog);
                    }
                    else
                    {
                        // Card data from GetCardID replaces the order's stored values only when
                        // present: a non-blank CardID or CardNo, or a positive material. Each
                        // missing value keeps what the order had and adds a log entry; the one
                        // plog object is reused, so each Add writes its current Msg.
                        if (!string.IsNullOrWhiteSpace(ParkInData.CardID))
                        {

                            payOrder.CardID= ParkInData.CardID;
                        }
                        else
                        {
                            plog.Msg = string.Format("<Msg>GetCardID:CardID为空</Msg><OrderNo>{0}</OrderNo><BarCode>{1}</BarCode><VoucherType>{2}</VoucherType>",
                          OrderNo, payOrder.BarCode, payOrder.VoucherType);
                            Pay_Log.Instance().Add(plog);

                        }
                        if (!string.IsNullOrWhiteSpace(ParkInData.CardNo))
                        {
                            payOrder.CardNo = ParkInData.CardNo; ;
                        }
                        else
                        {
                            plog.Msg = string.Format("<Msg>GetCardID:CardNo为空</Msg><OrderNo>{0}</OrderNo><BarCode>{1}</BarCode><VoucherType>{2}</VoucherType>",
                          OrderNo, payOrder.BarCode, payOrder.VoucherType);
                            Pay_Log.Instance().Add(plog);
                        }
                        if (ParkInData.CardMaterial > 0)
                        {
                            payOrder.CardMaterial = ParkInData.CardMaterial;
                        }
                    }
                }
                catch
                { 
                
                }
                

               

                // The order is marked paid only after the backend post succeeds; it then gets
                // status 1, the amounts, trade data and out time. If the post fails, the order is
                // left untouched and Result stays 1.
                if (PostParkingCharge(payOrder.CardID, db, PayType))
                {
                    plog.Msg = string.Format("<Msg>PostParkingCharge</Msg><CardID>{0}</CardID><PostFlag>{1}</PostFlag><PayType>{2}</PayType><OrderNo>{3}</OrderNo>",
                          payOrder.CardID, db, PayType, payOrder.OrderNo);
                     Pay_Log.Instance().Add(plog);

                    resultInfo.Result = 0;
                    payOrder.PayType = PayType;
                    payOrder.Aeceivable = Aeceivable;
                    payOrder.Amount = Amount;
                    payOrder.Status = 1;
                    payOrder.OutDate = dt;
                    payOrder.Trade_No = Trade_No;
                    payOrder.Trade_Time = Trade_Time;
                    // Alipay is stored only when it is longer than 4 characters; otherwise the
                    // order keeps its previous value.
                    if (!string.IsNullOrWhiteSpace(Alipay) && Alipay.Length>4)
                    payOrder.Alipay = Alipay;
                    Pay_Order.Instance().Update(payOrder);

                }//PostparkingCharge
            }
            catch (Exception err)
            {
                resultInfo.Msg = err.Message;
            }
            return resultInfo;
        }
        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="OrderNo">订单号</param>
        public Entity.ResultInfo CancelOrder(string OrderNo,string Sign,string InTime, DateTime dt,bool IsAutoCancel,ref Entity.Pay_Order payOrder)
        {
            Entity.ResultInfo resultInfo = new Entity.ResultInfo();
            resultInfo.Result = 1;
            // The same signature check as in ComitInCharge; a mismatch returns 3 before the order
            // is read.
            if (!verifyMd5Hash(InTime + ConfigurationManager.AppSettings["Key"].ToString().Trim(), Sign))
            {
                resultInfo.Result = 3;
                resultInfo.Msg = "密钥错误";
                return resultInfo;
            }
            try
            {
                payOrder = Pay_Order.Instance().Get(OrderNo);

           
                Entity.Park_InData ParkInData = new Entity.Park_InData();
                GetCardID(payOrder.BarCode, payOrder.VoucherType, ref ParkInData);
                // Checks for a calculation-in-progress row under the order's stored CardID and
                // station; the later post uses the CardID from GetCardID instead.
                bool exist = Park_ChargeCalcIng.Instance().IsExists(payOrder.CardID, payOrder.WorkstationNo);
                int count = 0;
                // Counts orders with the same CardInId, a later InDate and a different order
                // number; single quotes in OrderNo are doubled before it enters the filter, and
                // only count is used afterwards.
                IList<Entity.Pay_Order> orderList= Pay_Order.Instance().GetListVW(1, 1, string.Format(" where CardInId={0} and indate>'{1}' and  OrderNo!='{2}' ", payOrder.CardInId, payOrder.InDate, (OrderNo ?? "").Replace("'", "''")), "", ref count);

                if (count>0)
                {//如果有之后入场计费停车数据，不发出场通知给后台
                    // Status 4 is written without any backend post, because a later order for the
                    // same entry exists.
                    payOrder.Status = 4;
                    payOrder.OutDate = dt;
                    Pay_Order.Instance().Update(payOrder);
                    resultInfo.Result = 0;
                }
                else
                {
                    //IsAutoCancel 为ture时，防止手机退出存在车牌重复，反正出场通知后台
                    //IsAutoCancel 为false 时  如果支付方式是 选择现金支付的出场不给后台发出场通知
                    if (IsAutoCancel || payOrder.SourceFlag != -2 || payOrder.PayType != 5)
                    {
                        // The backend is notified with PostFlag 0 only when a
                        // calculation-in-progress row exists; otherwise only a log entry is
                        // written.
                        if (exist)
                        {                          
                            PostParkingCharge(ParkInData.CardID, 0, payOrder.PayType);
                        }
                        else {
                            Entity.Pay_Log plog = new Entity.Pay_Log();
                            plog.Msg = string.Format("<Msg>Park_ChargeCalcIng找不到CardID记录</Msg><OrderNo>{0}</OrderNo><BarCode>{1}</BarCode><VoucherType>{2}</VoucherType><CardID>{3}</CardID><CardNo>{4}</CardNo>",
                                    OrderNo, payOrder.BarCode, payOrder.VoucherType, payOrder.CardID, payOrder.CardNo);
                            Pay_Log.Instance().Add(plog);
                        }
                        // Result is 0 whether or not a post happened. An automatic cancel sets
                        // status 3 and a manual one sets 2. When the enclosing condition is false,
                        // none of this runs, the order is unchanged and Result stays 1.
                        resultInfo.Result = 0;
                        if (IsAutoCancel)
                            payOrder.Status = 3;
                        else
                            payOrder.Status = 2;
                        payOrder.OutDate = dt;
                        payOrder.Trade_Time = dt;
                        Pay_Order.Instance().Update(payOrder);
                    }
                }
            }
            catch (Exception err)
            {
                resultInfo.Msg = err.Message;
            }
            return resultInfo;
        }


        /// <summary>
        /// MD5加密验证
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string getMd5Hash(string input)
        {
            // Create a new MD5 instance.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Each of MD5's 16 bytes becomes two lowercase hex digits, giving 32 characters.
                // Encoding.Default is the system ANSI code page on .NET Framework, so non-ASCII
                // input hashes only match when the signing side encodes the same way.
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        // Verify a hash against a string.
        public static bool verifyMd5Hash(string input, string hash)
        {
            // Hash the input.
            string hashOfInput = getMd5Hash(input);

            // Create a StringComparer an comare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The ordinal, case-insensitive compare lets an uppercase hex Sign match too; a null
            // hash never compares equal.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取车位占有数
        /// </summary>
        /// <returns></returns>
        public int GetUseLot()
        {
            // Pay_UseLot_Get takes no parameters, so an empty array is passed.
            SqlParameter[] parameters = { };
           try
            {
                using (IDataReader reader = DbHelperMSSQL.RunProcedure("Pay_UseLot_Get", parameters))
                {
                    if (reader.Read())
                    {
                        // Only the UseLot column of the first row is read.
                        return Convert.ToInt32(reader["UseLot"].ToString());
                    }
                }
           
            }
           catch
           {
           }
            // No row, or any exception such as a non-numeric UseLot, gives 0, the same value as an
            // empty car park.
            return 0;
        }
    }
}
