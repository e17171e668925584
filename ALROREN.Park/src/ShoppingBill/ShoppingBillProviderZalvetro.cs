/*
 * Reads shopping receipts from a SOAP web service and confirms them. Each method builds compact
 * JSON, sends it through a client that WSProxyFactory makes from the ReadDbSet.ParkWebService
 * setting, and parses the JSON reply with JObject. GetShoppingBill looks up one receipt by counter
 * and record number. It rejects the receipt if the amount differs from the caller's, or if the
 * order already holds a receipt of the same type with the same barcode and amount.
 * GetShoppingBills looks up by plate number and returns null on failure. CommitShoppingBill splits
 * the hyphenated barcode that GetShoppingBill builds to decide which kind of confirmation to send.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.WSProxy;
using ALROREN.Center.Comm;
using Newtonsoft.Json.Linq;

namespace ALROREN.Park.ShoppingBill
{
    /// <summary>
    /// Blc零售企业购物小票（车场停车计费系统3.0接口WebServer）
    /// </summary>
    public class ShoppingBillProviderZalvetro : ShoppingBillProvider
    {
        /// <summary>
        /// 零售企业购物小票构造函数
        /// </summary>
        public ShoppingBillProviderZalvetro()
            : base()
        {

        }

        /// <summary>
        /// 零售企业购物小票构造函数
        /// </summary>
        /// <param name="shoppingBillService">购物小票服务</param>
        public ShoppingBillProviderZalvetro(IShoppingBillService shoppingBillService)
            : base(shoppingBillService)
        {

        }

        /// <summary>
        /// 获取购物小票
        /// </summary>
        /// <param name="p">购物小票获取参数</param>
        /// <returns>购物小票信息</returns>
        public override ShoppingBillModel GetShoppingBill(ShoppingBillGetParameter p)
        {
            // A new client is made on each call, so a change to the ParkWebService setting applies
            // to the next lookup.
            IoWebServiceSoapClient client = WSProxyFactory.GetZalvetroIoWebService(ReadDbSet.ParkWebService);

            JObject jo = new JObject();
            jo["sktno"] = p.Counter;
            jo["jlbh"] = p.Barcode;
            // Formatting.None yields single-line JSON, which is both the request sent and the text
            // written to the log below.
            string strRequestParam = jo.ToString(Newtonsoft.Json.Formatting.None);
            string strResult = null;
            
            ShoppingBillModel shoppingBill = null;

            #region 查询购物小票信息

            Logger.GetRoot().Info(string.Format("购物小票[{0},{1}]扫描参数：{2}.", p.Counter, p.Barcode, strRequestParam));
            // A false return from the service counts as a failed lookup and raises an error. This
            // is unlike GetShoppingBills, which returns null.
            if (!client.queryBillInfo(strRequestParam, ref strResult))
            {
                Logger.GetRoot().Error(string.Format("购物小票[{0},{1}]扫描结果：查询失败", p.Counter, p.Barcode));
                throw new Exception("购物小票查询失败");
            }
            Logger.GetRoot().Info(string.Format("购物小票[{0},{1}]扫描结果：{2}", p.Counter, p.Barcode, strResult));

            #endregion

            #region 获取购物小票的相关信息

            // Text that is not a JSON object makes Parse throw, and that exception reaches the
            // caller unhandled.
            JObject returnJson = JObject.Parse(strResult);
            if (returnJson != null)
            {
                // BarCode joins counter and number with one hyphen, for example "12" and "345"
                // give "12-345". CommitShoppingBill splits on that hyphen to recover both parts.
                shoppingBill = new ShoppingBillModel();
                //二维码
                shoppingBill.BarCode = string.Concat(p.Counter, "-", p.Barcode);
                //购物小票号=休闲类门店ID＋门店POS机机号＋收银交易流水号，核验码只是校验使用；核验码字段对消费小票流水号无影响
                shoppingBill.ShoppingBillNumber = shoppingBill.BarCode;
                //取小票日期
                shoppingBill.ShoppingDateTime = Convert.ToDateTime(returnJson["ConDateTime"].ToString());
                //取消费金额
                shoppingBill.ShoppingMoney = Convert.ToDecimal(returnJson["ConAmount"].ToString());
                //优惠券类型：0 现金小票 1 餐饮小票 2 餐饮品卡小票 3 用品服装小票 4 品卡小票 5 礼品小票 6 礼品卡小票
                //  7 休闲小票 8 休闲卡小票,9 超市，10 超市卡, 11 汽车美容小票, 12 汽车美容卡小票
                shoppingBill.RecordType = Convert.ToInt32(returnJson["SktType"].ToString());
                //账单金额是否一致
                if (shoppingBill.ShoppingMoney != p.Money)
                {
                    // The check uses decimal equality, so 10.0 and 10.00 match. A mismatch throws
                    // before the order's existing bills are read.
                    Logger.GetRoot().Error(string.Format("购物小票[{0},{1}]金额不一致：{2}<>{3}", new object[] { p.Counter, p.Barcode, p.Money, shoppingBill.ShoppingMoney }));
                    throw new Exception("购物小票金额不一致");
                }

                //取出结账单中已经兑换但是没有扣次的小票
                List<ShoppingBillModel> shoppingBills = ShoppingBillService.GetShoppingBillByRecordType(p.OrderNo, shoppingBill.RecordType);
                // A null or empty list means nothing has been redeemed yet for this type. A
                // receipt counts as already used only when both its barcode and its amount match.
                if (shoppingBills != null && shoppingBills.Count > 0)
                {
                    foreach (ShoppingBillModel tempShoppingBill in shoppingBills)
                    {
                        //判断是否存在已经兑换过的小票
                        if (tempShoppingBill.BarCode == shoppingBill.BarCode && tempShoppingBill.ShoppingMoney == shoppingBill.ShoppingMoney)
                        {
                            throw new Exception("小票已绑定车牌，不能重复使用");
                        }
                    }
                }
            }

            #endregion

            // On success the model carries the counter-number barcode, the reply's date, amount
            // and type.
            return shoppingBill;
        }

        /// <summary>
        /// 通过车牌号获取购物小票
        /// </summary>
        /// <param name="p">购物小票获取参数</param>
        /// <returns>购物小票信息</returns>
        public override List<ShoppingBillModel> GetShoppingBills(ShoppingBillGetParameter p)
        {
            // The plate number arrives in p.Barcode and is sent under the key CarNo.
            IoWebServiceSoapClient client = WSProxyFactory.GetZalvetroIoWebService(ReadDbSet.ParkWebService);

            JObject jo = new JObject();
            jo["CarNo"] = p.Barcode;
            string strRequestParam = jo.ToString(Newtonsoft.Json.Formatting.None);
            string strResult = null;
            List<ShoppingBillModel> ShoppingBillModelList = null;

            #region 查询购物小票信息

            Logger.GetRoot().Info(string.Format("车牌{0}扫描参数：{1}", p.Barcode, strRequestParam));
            // Both a false return and any exception from the service end with null rather than an
            // error, so a failed plate lookup does not stop the caller.
            try
            {
                if (!client.queryCarNoInfo(strRequestParam, ref strResult))
                {
                    //不抛出异常，因为优惠券直接通行
                    Logger.GetRoot().Warn(string.Format("车牌{0}扫描结果：查询失败，无法获取相关信息", p.Barcode));
                    return null;
                }
            }
            catch (Exception ex)
            {
                //不抛出异常，因为优惠券直接通行
                Logger.GetRoot().Warn(string.Format("车牌{0}扫描结果：查询失败，无法获取相关信息", p.Barcode), ex);
                return null;
            }

            Logger.GetRoot().Info(string.Format("车牌{0}扫描结果：{1}", p.Barcode, strResult));

            #endregion

            #region 获取购物小票的相关信息

            JObject returnJson = JObject.Parse(strResult);
            // Amount1 equal to the exact text "-1.00" is treated as no data, and null is returned.
            // Otherwise the list may still be empty when every amount is 0 or less.
            if (returnJson != null && returnJson["Amount1"] != null && returnJson["Amount1"].ToString() != "-1.00")
            {
                // The list exists only when Amount1 passes the check above, so callers must treat
                // null and empty differently.
                ShoppingBillModelList = new List<ShoppingBillModel>();
                //优惠券类型：0 现金小票 1 餐饮小票 2 餐饮品卡小票 3 用品服装小票 4 品卡小票 5 礼品小票 6 礼品卡小票
                //  7 休闲小票 8 休闲卡小票,9 超市，10 超市卡, 11 汽车美容小票, 12 汽车美容卡小票
                if (Convert.ToDecimal(returnJson["Amount1"].ToString()) > 0)
                {
                    // The position of each AmountN field becomes the record type. For example, an
                    // Amount3 of "25.50" gives a bill of type 3 worth 25.50, while an amount of 0
                    // or less adds nothing.
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 1, Convert.ToDecimal(returnJson["Amount1"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount2"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 2, Convert.ToDecimal(returnJson["Amount2"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount3"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 3, Convert.ToDecimal(returnJson["Amount3"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount4"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 4, Convert.ToDecimal(returnJson["Amount4"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount5"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 5, Convert.ToDecimal(returnJson["Amount5"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount6"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 6, Convert.ToDecimal(returnJson["Amount6"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount7"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 7, Convert.ToDecimal(returnJson["Amount7"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount8"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 8, Convert.ToDecimal(returnJson["Amount8"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount9"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 9, Convert.ToDecimal(returnJson["Amount9"].ToString())));
                }
                if (Convert.ToDecimal(returnJson["Amount10"].ToString()) > 0)
                {
                    ShoppingBillModelList.Add(CreateShoppingBill(p, 10, Convert.ToDecimal(returnJson["Amount10"].ToString())));
                }
            }

            #endregion

            // Null, empty, or up to ten bills, one for each positive amount field.
            return ShoppingBillModelList;
        }

        /// <summary>
        /// 零售企业计条机确认将小票数据插入到休闲类系统的相关表中
        /// </summary>
        /// <param name="p">购物小票获取实体</param>
        /// <returns>true or false</returns>
        public override bool CommitShoppingBill(ShoppingBillModel p)
        {
            // Only a barcode with exactly one hyphen, such as "12-345", splits into two parts. Any
            // other barcode, including the plate text that CreateShoppingBill stores, takes the
            // else branch.
            string[] aryBarcode = p.BarCode.Split('-');

            IoWebServiceSoapClient client = WSProxyFactory.GetZalvetroIoWebService(ReadDbSet.ParkWebService);

            JObject jo = new JObject();
            if (aryBarcode.Length == 2)
            {
                // InfoType "11" confirms a single receipt by counter and number along with the
                // plate.
                jo["InfoType"] = "11";
                jo["CardCode"] = "";
                jo["sktno"] = aryBarcode[0];
                jo["jlbh"] = aryBarcode[1];
                jo["CardType"] = "";
                jo["Car"] = p.NumNo;
            }
            else
            {
                // InfoType "15" confirms by record type and plate only, with the receipt fields
                // left empty.
                jo["InfoType"] = "15";
                jo["CardCode"] = "";
                jo["sktno"] = "";
                jo["jlbh"] = "";
                jo["CardType"] = Convert.ToString(p.RecordType);
                jo["Car"] = p.NumNo;
            }
            string strRequestParam = jo.ToString(Newtonsoft.Json.Formatting.None);
            string strResult = null;

            // A false transport result throws. A ReStatus other than "11" throws with the
            // service's ReMsg text. Success returns true.
            if (client.SetUseInfo(strRequestParam, ref strResult))
            {
                Logger.GetRoot().Debug(string.Format("[{0},{1}]消费信息确认结果：{2}", p.NumNo, p.BarCode, strResult));
                // The reply is logged at debug level before parsing, so it is recorded even when
                // parsing or the status check fails.
                JObject returnJson = JObject.Parse(strResult);

                if (returnJson != null)
                {
                    // The status is compared as text, so "11" matches but a numeric 11 serialized
                    // differently would not.
                    if (returnJson["ReStatus"].ToString() == "11")
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception(returnJson["ReMsg"].ToString());
                    }
                }
            }
            else
                throw new Exception("消费信息确认失败");

            // Reached only when returnJson is null after a successful call.
            return false;
        }

        /// <summary>
        /// 通过付款金额和小票类型创建购物小票实体
        /// </summary>
        /// <param name="p">购物小票获取参数</param>
        /// <param name="recordType">购物小票类型</param>
        /// <param name="amount">购物小票金额</param>
        /// <returns>小票实体</returns>
        private ShoppingBillModel CreateShoppingBill(ShoppingBillGetParameter p, int recordType, decimal amount)
        {
            // Bills built from the plate reply take the current time as their date, and use the
            // plate text as both barcode and bill number.
            ShoppingBillModel shoppingBill = new ShoppingBillModel();
            shoppingBill.BarCode = p.Barcode;
            shoppingBill.ShoppingBillNumber = p.Barcode;
            shoppingBill.ShoppingDateTime = DateTime.Now;
            shoppingBill.ShoppingMoney = amount;
            shoppingBill.RecordType = recordType;
            return shoppingBill;
        }
    }
}
