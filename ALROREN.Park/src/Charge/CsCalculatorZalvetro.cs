/*
 * Charge calculator that adds a shopping-receipt flow to parking fee calculation. BuildParameters
 * fills the SQL call with plate, charge time, workstation and a return-code slot. For barcode
 * credentials only, BeforeCalc loads receipts from ShoppingBillProviderZalvetro, replaces the
 * card's unused receipts with them and sets _hasCarShoppingBill. SetCalcResult reads the flag that
 * BeforeCalc last set on this same instance, binds the receipts to the order number and marks
 * ShoppingMoney -1 when calculated receipts exist. BeforeCommit sends each calculated receipt for
 * the card back through the provider.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using TordeNia.Common.Data;

namespace ALROREN.Park.Charge
{
    public class CsCalculatorZalvetro : CsCalculator
    {
        /// <summary>
        /// 车辆是否有开了出库单的购物小票的标志
        /// </summary>
        private bool _hasCarShoppingBill = false;

        /// <summary>
        /// 默认构造方法
        /// </summary>
        /// <param name="db"></param>
        public CsCalculatorZalvetro(DbContext db) : base(db)
        {
            // CalcName identifies this calculator to the base class.
            CalcName = "ZALVETROCharge";
        }

        protected override SqlParameter[] BuildParameters(CalcParameter p, IOContext context)
        {
            SqlParameter[] ps = new SqlParameter[]
            {
                new SqlParameter("@sPlate", SqlDbType.VarChar, 20),
                new SqlParameter("@ChargeTime", SqlDbType.DateTime),
                new SqlParameter("@WSNo", SqlDbType.VarChar, 20),
                new SqlParameter("@RtnCode", SqlDbType.SmallInt, 2)
            };

            // CalcEndTime equal to CalcBase.UnixOrigin counts as not set, so the context's end
            // time, passed through DeMiSecond, is used instead. Any other value is used as given.
            DateTime calcEndTime = ((p.CalcEndTime == CalcBase.UnixOrigin) ? DeMiSecond(context.CalcEndTime) : p.CalcEndTime);

            // The values are assigned by array index, so these four lines must follow the order of
            // the array above.
            ps[0].Value = context.LicensePlate;
            ps[1].Value = calcEndTime;
            ps[2].Value = context.WSNo;
            // RtnCode is always sent as 0.
            ps[3].Value = 0;

            return ps;
        }

        /// <summary>
        /// 计费前执行
        /// </summary>
        /// <param name="p"></param>
        /// <param name="context"></param>
        protected override void BeforeCalc(CalcParameter p, IOContext context)
        {
            // Only barcode credentials carry a shopping receipt. For other credentials the method
            // clears _hasCarShoppingBill and returns early.
            if (p.CredentialType != (int)Center.WSModel.CredentialType.Barcode)
            {
                // Clearing the flag here stops a result from an earlier barcode calculation on
                // this instance from carrying over.
                _hasCarShoppingBill = false;
                return;
            }
            // Reset before the lookup, so a barcode that finds no receipts leaves the flag false.
            _hasCarShoppingBill = false;
            ShoppingBill.ShoppingBillProvider shoppingBillProvider = new ShoppingBill.ShoppingBillProviderZalvetro();
            ShoppingBill.ShoppingBillGetParameter getPara = new ShoppingBill.ShoppingBillGetParameter();
            getPara.Barcode = p.Credential;
            getPara.CredentialType = (int)Center.WSModel.CredentialType.Barcode;
            
            List<ShoppingBill.ShoppingBillModel> shoppingBillModels = shoppingBillProvider.GetShoppingBills(getPara);
            if (shoppingBillModels != null && shoppingBillModels.Count > 0)
            {
                ParkFactory myFactory = new ParkFactory();
                ShoppingBill.IShoppingBillService shoppingBillService = myFactory.GetService<ShoppingBill.IShoppingBillService>();
                // Removes the card's unused receipts (with an empty workstation argument) before
                // inserting, so the stored unused set matches this lookup.
                shoppingBillService.DeleteUnusedShoppingBillByCardId(string.Empty, context.CardId);
                foreach (ShoppingBill.ShoppingBillModel shoppingBillModel in shoppingBillModels)
                {
                    // Each receipt returned by the provider is changed in place to carry the
                    // current card ID, card number and workstation before it is stored.
                    shoppingBillModel.CardID = context.CardId;
                    shoppingBillModel.CardNo = context.CardNo;
                    shoppingBillModel.WorkStationNo = context.WSNo;
                    shoppingBillService.InsertShoppingBill(shoppingBillModel);
                }
                // Set only when at least one receipt was found and stored.
                _hasCarShoppingBill = true;
            }
        }

        /// <summary>
        /// 结算前执行
        /// </summary>
        /// <param name="p"></param>
        /// <param name="context"></param>
        protected override void BeforeCommit(CommitParameter p, IOContext context)
        {
            ParkFactory myFactory = new ParkFactory();
            ShoppingBill.IShoppingBillService service = myFactory.GetService<ShoppingBill.IShoppingBillService>();
            // Only the card's calculated receipts are committed; an empty workstation string is
            // passed.
            List<ShoppingBill.ShoppingBillModel> shoppingBillModels = service.GetCalcedShoppingBillListByCardId(string.Empty, context.CardId);
            if (shoppingBillModels != null && shoppingBillModels.Count > 0)
            {
                ShoppingBill.ShoppingBillProvider shoppingBillProvider = new ShoppingBill.ShoppingBillProviderZalvetro();
                foreach (ShoppingBill.ShoppingBillModel shoppingBillModel in shoppingBillModels)
                {
                    // Each receipt is committed one by one, and no result is checked.
                    shoppingBillProvider.CommitShoppingBill(shoppingBillModel);
                }
            }
        }

        /// <summary>
        /// 获取购物小票列表
        /// </summary>
        /// <param name="shoppingBillService"></param>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        protected override List<ShoppingBill.ShoppingBillModel> GetShoppingBillList(ShoppingBill.IShoppingBillService shoppingBillService, string workStationNo, string cardId)
        {
            // Overrides the base lookup to use the WithoutLP variant of the unused-receipt query.
            return shoppingBillService.GetUnusedShoppingBillListWithoutLP(workStationNo, cardId);
        }

        protected override void SetCalcResult(CalcResult calcResult)
        {
            // The policy is set to 1 on every result, even when there is no order number.
            calcResult.ShoppingBillPolicy = 1;
            // With a null or empty OrderNo, nothing else happens.
            if (!string.IsNullOrEmpty(calcResult.OrderNo))
            {
                if (_hasCarShoppingBill)
                {
                    ParkFactory parkFactory = new ParkFactory();
                    ShoppingBill.IShoppingBillService shoppingBillService = parkFactory.GetService<ShoppingBill.IShoppingBillService>();
                    // Binds the card's unused receipts to this order number before checking for
                    // calculated receipts under it.
                    shoppingBillService.UpdateUnusedOrderNoByCardId(calcResult.CardId, calcResult.OrderNo);
                    if (shoppingBillService.ExistCalcedShoppingBill(calcResult.OrderNo))
                    {
                        // -1 marks that calculated receipts exist for the order; otherwise
                        // ShoppingMoney keeps the value already computed.
                        calcResult.ShoppingMoney = -1;
                    }
                }
            }
        }

        protected override void ResetShoppingMoney(ShoppingBill.IShoppingBillService shoppingBillService, CalcResult calcResult)
        {
            // Applies the same -1 rule as SetCalcResult, but without checking the flag or binding
            // receipts.
            if (shoppingBillService.ExistCalcedShoppingBill(calcResult.OrderNo))
            {
                calcResult.ShoppingMoney = -1;
            }
        }
    }

    /// <summary>
    /// 获取电子发票二维码所需参数
    /// </summary>
    public class GetUnifiedReceivablesQrcodeParameter : Parameter
    {
        public long CalcId { get; set; }
        public string WorkStationNo { get; set; }
        /// <summary>
        /// 1：手机平台；2：PC收费平台
        /// </summary>
        public int SourceFlag { get; set; }
        /// <summary>
        /// 1：入场卷；2：收据
        /// </summary>
        public int SpecifyRule { get; set; }
    }
}
