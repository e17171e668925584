/*
 * Service layer over stored shopping-receipt records: each public method hands its arguments to
 * ShoppingBillDao, while Add4LiensePlate first looks up a card through CardDao to fill in the card
 * fields. Both DAOs are created lazily by ParkFactory from the DbContext given to the constructor
 * and then cached, so all calls on one service instance share that context. Every method except
 * Add4LiensePlate follows one pattern: call the DAO, and on any exception log a message containing
 * the inputs through Logger.GetRoot(), then throw a new Exception wrapping the original. No
 * argument is checked before it reaches the DAO.
 */
using ALROREN.Pub;
using ALROREN.Pub.Card;

using TordeNia.Common.Data;

using ALROREN.Center.Comm;
using System;
using System.Collections.Generic;

namespace ALROREN.Park.ShoppingBill
{
    /// <summary>
    /// 购物小票记录表服务类
    /// </summary>
    public class ShoppingBillService : IShoppingBillService
    {
        #region 属性

        /// <summary>
        /// Assigned only in the constructor and exposed to subclasses through Db; both DAOs are
        /// built from it.
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// 数据库对象上下文
        /// </summary>
        protected DbContext Db { get { return _db; } }

        private ShoppingBillDao _shoppingBillDao;
        /// <summary>
        /// 获取或设置购物小票记录表Dao对象
        /// </summary>
        private ShoppingBillDao ShoppingBillDao
        {
            get
            {
                // Built on first access and reused for the rest of the instance's life.
                if (_shoppingBillDao == null)
                {
                    _shoppingBillDao = ParkFactory.GetDao<ShoppingBillDao>(Db);
                }

                return _shoppingBillDao;
            }
        }

      /// <summary>
      /// Caches the CardDao used by Add4LiensePlate; created on first use the same way as the
      /// receipt DAO.
      /// </summary>
      private CardDao _userDao;

      /// <summary>
      /// 获取或设置cardDao对象
      /// </summary>
      private CardDao CardDao
      {
        get
        {
          if (_userDao == null)
          {
            _userDao = ParkFactory.GetDao<CardDao>(Db);
          }

          return _userDao;
        }
      }


        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化类的实例
        /// </summary>
        /// <param name="db"> 数据库对象上下文 </param>
        public ShoppingBillService(DbContext db)
        {
            // The context is stored as given; no DAO exists until the first method call touches
            // one.
            this._db = db;
        }

        #endregion

        #region 方法实现

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public int Add4LiensePlate(string licensePlate, string barCode, DateTime shoppingDateTime, decimal shoppingMoney, int recordType, string workstationNo)
        {
          // Looks up the card by plate, copies its CardID and CardNo into a new record and inserts
          // that record. This method has no try/catch, so failures reach the caller as the
          // original exception type, unlogged.
          ShoppingBillModel tollData = new ShoppingBillModel();
          CardModel tollInfo = CardDao.GetCardInfoByNumNo(licensePlate);
          if (tollInfo == null)
          {
            // Thrown without logging and without an inner exception, unlike the wrapped errors
            // elsewhere in this class.
            throw new Exception("卡信息不存在");
          }
          tollData.CardID = tollInfo.CardID;
          tollData.CardNo = tollInfo.CardNo;
          tollData.BarCode = barCode;
          // The same barCode value fills both BarCode and ShoppingBillNumber.
          tollData.ShoppingBillNumber = barCode;
          tollData.ShoppingDateTime = shoppingDateTime;
          tollData.ShoppingMoney = shoppingMoney;
          tollData.RecordType = recordType;
          tollData.WorkStationNo = workstationNo;
          // Returns whatever the DAO insert returns; this class gives that int no meaning of its
          // own.
          int result = ShoppingBillDao.InsertShoppingBill(tollData);

          return result;
        }


        /// <summary>
        /// 添加购物小票记录
        /// </summary>
        /// <param name="tollData"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public int InsertShoppingBill(ShoppingBillModel tollData)
        {
            // Example of the pattern: if the DAO throws a SqlException, the caller receives a
            // plain System.Exception whose InnerException is that SqlException, so catch blocks
            // keyed on the original type must look at InnerException.
            try
            {
                return ShoppingBillDao.InsertShoppingBill(tollData);
            }
            catch (Exception ex)
            {
                // string.Format with no placeholders returns the text unchanged.
                Logger.GetRoot().Error(string.Format("添加购物小票记录时出现错误。"), ex);

                throw new Exception(string.Format("添加购物小票记录时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 根据条码删除购物小票记录
        /// </summary>
        /// <param name="barcode"> 条码 </param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public int DeleteShoppingBillByBarCode(string barcode)
        {
            try
            {
                return ShoppingBillDao.DeleteShoppingBillByBarCode(barcode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据条码【{0}】删除购物小票记录时出现错误。", barcode), ex);

                throw new Exception(string.Format("根据条码【{0}】删除购物小票记录时出现错误。", barcode), ex);
            }
        }

      /// <summary>
      /// 删除一张卡所有未使用的的购物记录
      /// </summary>
      /// <param name="cardId">卡id</param>
      /// <param name="workStationNo">出口序列号</param>
      /// <returns></returns>
      public int DeleteUnusedShoppingBillByCardId(string workStationNo, string cardId)
      {
        try
        {
          // Arguments go to the DAO in the same order, workstation first; the logged message names
          // only the card.
          return ShoppingBillDao.DeleteUnusedShoppingBillByCardId(workStationNo, cardId);
        }
        catch (Exception ex)
        {
          Logger.GetRoot().Error(string.Format("根据卡号【{0}】删除购物小票记录时出现错误。", cardId), ex);

          throw new Exception(string.Format("根据卡号【{0}】删除购物小票记录时出现错误。", cardId), ex);
        }
      }

      public int DeleteUnusedShoppingBillByOrderNo(string orderNo)
      {
        try
        {
          // Removes unused records matched by order number, without any card or workstation
          // filter.
          return ShoppingBillDao.DeleteUnusedShoppingBillByOrderNo(orderNo);
        }
        catch (Exception ex)
        {
          Logger.GetRoot().Error(string.Format("根据订单号【{0}】删除购物小票记录时出现错误。", orderNo), ex);

          throw new Exception(string.Format("根据订单号【{0}】删除购物小票记录时出现错误。", orderNo), ex);
        }
      }
      /// <summary>
      /// 更新某张卡未使用的购物小票记录的订单编号
      /// </summary>
      /// <param name="workStationNo"> 工作站点 </param>
      /// <param name="cardId"> 卡原始编号 </param>
      /// <param name="orderNo"> 订单编号 </param>
      /// <returns></returns>
      public int UpdateUnusedOrderNoByCardId(string workStationNo ,string cardId, string orderNo)
        {
            try
            {
                // Overload that restricts the update to one workstation's records; the overload
                // below matches by card alone.
                return ShoppingBillDao.UpdateUnusedOrderNoByCardId(workStationNo, cardId, orderNo);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("更新指定卡原始编号【{0},{1}】的购物小票记录的订单编号【{2}】时出现错误。", workStationNo, cardId, orderNo), ex);

                throw new Exception(string.Format("更新指定卡原始编号【{0},{1}】的购物小票记录的订单编号【{2}】时出现错误。", workStationNo, cardId, orderNo), ex);
            }
        }

      /// <summary>
      /// 更新某张卡未使用的购物小票记录的订单编号
      /// </summary>
      /// <param name="cardId"> 卡原始编号 </param>
      /// <param name="orderNo"> 订单编号 </param>
      /// <returns></returns>
      public int UpdateUnusedOrderNoByCardId(string cardId, string orderNo)
      {
        try
        {
          return ShoppingBillDao.UpdateUnusedOrderNoByCardId(cardId, orderNo);
        }
        catch (Exception ex)
        {
          Logger.GetRoot().Error(string.Format("更新指定卡原始编号【{0}】的购物小票记录的订单编号【{1}】时出现错误。", cardId, orderNo), ex);

          throw new Exception(string.Format("更新指定卡原始编号【{0}】的购物小票记录的订单编号【{1}】时出现错误。", cardId, orderNo), ex);
        }
      }

      /// <summary>
      /// 根据卡原始编号获取购物小票记录列表
      /// </summary>
      /// <param name="cardId"> 卡原始编号 </param>
      /// <returns></returns>
      public List<ShoppingBillModel> GetShoppingBillListByCardId(string cardId)
      {
        try
        {
          // Returns every record for the card, used or not; the next two methods return only
          // unused ones.
          return ShoppingBillDao.GetShoppingBillListByCardId(cardId);
        }
        catch (Exception ex)
        {
          Logger.GetRoot().Error(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);

          throw new Exception(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);
        }
      }


        /// <summary>
        /// 根据卡原始编号获取未使用的购物小票记录列表
        /// </summary>
        /// <param name="cardId"> 卡原始编号 </param>
        /// <returns></returns>
        public List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string cardId)
        {
            try
            {
                return ShoppingBillDao.GetUnusedShoppingBillListByCardId(cardId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);

                throw new Exception(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);
            }
        }

      /// <summary>
      /// 根据卡原始编号获取未使用的购物小票记录列表
      /// </summary>
      /// <param name="workStationNo">工作站点</param>
      /// <param name="cardId"> 卡原始编号 </param>
      /// <returns></returns>
      public List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string workStationNo,string cardId)
      {
        try
        {
          // Workstation-scoped version of the unused lookup above.
          return ShoppingBillDao.GetUnusedShoppingBillListByCardId(workStationNo,cardId);
        }
        catch (Exception ex)
        {
          Logger.GetRoot().Error(string.Format("根据卡原始编号【{0},{1}】获取购物小票记录列表时出现错误。", workStationNo, cardId), ex);

          throw new Exception(string.Format("根据卡原始编号【{0},{1}】获取购物小票记录列表时出现错误。", workStationNo, cardId), ex);
        }
      }

      /// <summary>
        /// 根据订单号获取购物小票列表，排除车牌流水类型
        /// </summary>
        /// <param name="orderNo"> 订单号 </param>
        /// <returns></returns>
        public List<ShoppingBillModel> GetShoppingBillListWithoutLPByOrderNo(string orderNo)
        {
            try
            {
                // Same exclusion of plate-sourced records as GetShoppingBillListWithoutLP, but
                // matched by order number.
                return ShoppingBillDao.GetShoppingBillListWithoutLPByOrderNo(orderNo);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据订单号【{0}】获取购物小票记录列表时出现错误。", orderNo), ex);

                throw new Exception(string.Format("根据订单号【{0}】获取购物小票记录列表时出现错误。", orderNo), ex);
            }
        }

        /// <summary>
        /// 根据卡原始编号获取购物小票记录列表，排除车牌流水类型
        /// </summary>
        /// <param name="cardId"> 卡原始编号 </param>
        /// <returns></returns>
        public List<ShoppingBillModel> GetShoppingBillListWithoutLP(string cardId)
        {
            try
            {
                return ShoppingBillDao.GetShoppingBillListWithoutLP(cardId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);

                throw new Exception(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);
            }
        }

        /// <summary>
        /// 根据卡原始编号获取未使用的购物小票记录列表，排除车牌流水类型
        /// </summary>
        /// <param name="workStationNo"> 工作站 </param>
        /// <param name="cardId"> 卡原始编号 </param>
        /// <returns></returns>
        public List<ShoppingBillModel> GetUnusedShoppingBillListWithoutLP(string workStationNo,string cardId)
        {
            try
            {
                return ShoppingBillDao.GetUnusedShoppingBillListWithoutLP(workStationNo,cardId);
            }
            catch (Exception ex)
            {
                // The workstation is passed to the DAO but left out of the logged text.
                Logger.GetRoot().Error(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);

                throw new Exception(string.Format("根据卡原始编号【{0}】获取购物小票记录列表时出现错误。", cardId), ex);
            }
        }

        /// <summary>
        /// 根据卡原始编号获取参与计费的购物小票记录列表
        /// </summary>
        /// <param name="workStationNo"> 工作站 </param>
        /// <param name="cardId"> 卡原始编号 </param>
        /// <returns></returns>
        public List<ShoppingBillModel> GetCalcedShoppingBillListByCardId(string workStationNo, string cardId)
        {
            try
            {
                // Lists the card's records that take part in fee calculation, scoped to one
                // workstation.
                return ShoppingBillDao.GetCalcedShoppingBillListByCardId(workStationNo, cardId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据卡原始编号【{0},{1}】获取参与计费的购物小票记录列表时出现错误。", workStationNo, cardId), ex);

                throw new Exception(string.Format("根据卡原始编号【{0},{1}】获取参与计费的购物小票记录列表时出现错误。", workStationNo, cardId), ex);
            }
        }

        /// <summary>
        /// 判断某卡是否存在参与计费且未使用的购物小票记录
        /// </summary>
        /// <param name="workStationNo"> 工作站 </param>
        /// <param name="cardId"> 卡原始编号 </param>
        /// <returns></returns>
        public bool ExistCalcedShoppingBill(string workStationNo, string cardId)
        {
            try
            {
                // True or false comes straight from the DAO; an error becomes a wrapped exception,
                // never false.
                return ShoppingBillDao.ExistCalcedShoppingBill(workStationNo, cardId);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("判断【{0},{1}】是否存在参与计费且未使用的购物小票记录时出现错误。", workStationNo, cardId), ex);

                throw new Exception(string.Format("判断【{0},{1}】是否存在参与计费且未使用的购物小票记录时出现错误。", workStationNo, cardId), ex);
            }
        }

        /// <summary>
        /// 判断某订单是否存在参与计费且未使用的购物小票记录
        /// </summary>
        /// <param name="orderNo"> 订单号 </param>
        /// <returns></returns>
        public bool ExistCalcedShoppingBill(string orderNo)
        {
            try
            {
                // Order-based variant of the check above, with no workstation filter.
                return ShoppingBillDao.ExistCalcedShoppingBill(orderNo);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("判断【{0}】是否存在参与计费且未使用的购物小票记录时出现错误。", orderNo), ex);

                throw new Exception(string.Format("判断【{0}】是否存在参与计费且未使用的购物小票记录时出现错误。", orderNo), ex);
            }
        }

        /// <summary>
        /// 根据条码获取购物小票记录
        /// </summary>
        /// <param name="barcode"> 条码 </param>
        /// <returns></returns>
        public ShoppingBillModel GetShoppingBillByBarCode(string barcode)
        {
            try
            {
                // Returns the DAO result as is; this class does not handle a missing barcode.
                return ShoppingBillDao.GetShoppingBillByBarCode(barcode);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据条码【{0}】获取购物小票记录时出现错误。", barcode), ex);

                throw new Exception(string.Format("根据条码【{0}】获取购物小票记录时出现错误。", barcode), ex);
            }
        }

        /// <summary>
        /// Despite the singular name it returns a list, filtered by both order number and the int
        /// record type.
        /// </summary>
        public List<ShoppingBillModel> GetShoppingBillByRecordType(string orderNo,int recordType)
        {
            try
            {
                return ShoppingBillDao.GetShoppingBillByRecordType(orderNo, recordType);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据记录类型【{0},{1}】获取购物小票记录列表时出现错误。", orderNo, recordType ), ex);

                throw new Exception(string.Format("根据记录类型【{0},{1}】获取购物小票记录列表时出现错误。",orderNo, recordType ), ex);
            }
        }

        #endregion
    }
}
