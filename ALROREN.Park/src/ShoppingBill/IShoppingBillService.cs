using System;
using System.Collections.Generic;

namespace ALROREN.Park.ShoppingBill
{
    /// <summary>
    /// Shopping receipts are found by cardId, by workstation plus cardId, or by orderNo. The
    /// "WithoutLP" methods return the third-party payment records.
    /// </summary>
    public interface IShoppingBillService
    {
        /// <summary>
        /// Adds a receipt tied to a plate; recordType sorts receipts for
        /// GetShoppingBillByRecordType, and the name is kept as written.
        /// </summary>
        int Add4LiensePlate(string licensePlate, string barCode, DateTime shoppingDateTime, decimal shoppingMoney, int recordType, string workstationNo);
        /// <summary>
        /// 添加购物小票
        /// </summary>
        /// <param name="tollData"></param>
        /// <returns></returns>
        int InsertShoppingBill(ShoppingBillModel tollData);

        /// <summary>
        /// 根据二维码删除购物小票记录 
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        int DeleteShoppingBillByBarCode(string barcode);
        /// <summary>
        /// 根据受理号删除购物小票记录 
        /// </summary>
        /// <param name="workStationNo"> </param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        int DeleteUnusedShoppingBillByCardId(string workStationNo, string cardId);

        /// <summary>
        /// Removes the unused receipts attached to an order.
        /// </summary>
        int DeleteUnusedShoppingBillByOrderNo(string orderNo);

        /// <summary>
        /// 更新购物信息
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <param name="orderNo"></param>
        int UpdateUnusedOrderNoByCardId(string workStationNo, string cardId, string orderNo);

        /// <summary>
        /// 更新购物信息
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="orderNo"></param>
        int UpdateUnusedOrderNoByCardId(string cardId, string orderNo);

        /// <summary>
        /// 取支付宝、微信付款的记录
        /// </summary>
        /// <param name="cardId">受理号</param>
        /// <returns></returns>
        List<ShoppingBillModel> GetShoppingBillListByCardId(string cardId);
        /// <summary>
        /// 根据受理号获取购物小票列表
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string cardId);

        /// <summary>
        /// 取关键字参数获取支付宝、微信付款的记录
        /// </summary>
        /// <param name="orderNo">关键字参数</param>
        /// <returns></returns>
        List<ShoppingBillModel> GetShoppingBillListWithoutLPByOrderNo(string orderNo);
        /// <summary>
        /// 根据受理号获取购物小票列表
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string workStationNo, string cardId);
        /// <summary>
        /// 取三方支付（支付宝和微信）的购物小票记录
        /// </summary>
        /// <param name="cardId"></param>
        List<ShoppingBillModel> GetShoppingBillListWithoutLP(string cardId);
        /// <summary>
        /// 取三方支付的未用购物小票
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        List<ShoppingBillModel> GetUnusedShoppingBillListWithoutLP(string workStationNo, string cardId);
        /// <summary>
        /// 获取已用三方支付小票
        /// </summary>
        /// <returns></returns>
        List<ShoppingBillModel> GetCalcedShoppingBillListByCardId(string workStationNo, string cardId);

        /// <summary>
        /// 判断是否存在已用的购物小票
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        bool ExistCalcedShoppingBill(string workStationNo, string cardId);
        /// <summary>
        /// 判断是否存在已用的购物小票
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        bool ExistCalcedShoppingBill(string orderNo);

        /// <summary>
        /// 根据二维码获取购物小票信息
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        ShoppingBillModel GetShoppingBillByBarCode(string barcode);

        /// <summary>
        /// Returns an order's receipts that have the given recordType.
        /// </summary>
        List<ShoppingBillModel> GetShoppingBillByRecordType(string orderNo, int recordType);
    }
}
