/*
 * Exposes electronic-invoice operations that all return a ResResult instead of throwing. Every
 * operation goes through DAOs or the order service, each created lazily from the DbContext passed
 * to the constructor. Read and update operations catch any exception, log it, and return an error
 * result built with code 1. AddEInvoice wraps the invoice insert, its goods rows and the order
 * links in one transaction on that DbContext. It commits only when no step has produced an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TordeNia.Common.Data;
using ALROREN.Center.WSModel;
using ALROREN.Center.Comm;
using ALROREN.Park.Entity;
using ALROREN.Park.Order;

using tordenia.os.Util;
using ResResult = ALROREN.Center.WSModel.ResResult;
using Logger = ALROREN.Center.Comm.Logger;

namespace ALROREN.Park.Invoice
{
    /// <summary>
    /// 电子发票服务类
    /// </summary>
    public class InvoiceService : IInvoiceService
    {
        /// <summary>
        /// 客户端类型
        /// </summary>
        private int _SysytemType;
        /// <summary>
        /// 客户端类型
        /// </summary>
        public int SystemType
        {
            // SystemType chooses which order-update method AddEInvoice calls. The value 1 selects
            // UpdateEInvoiceID4CS, and any other value selects UpdateEInvoiceID4BS.
            get { return this._SysytemType; }
            set { this._SysytemType = value; }
        }

        /// <summary>
        /// 数据库服务类
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// 获取数据库服务类
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return this._db;
            }
        }

        /// <summary>
        /// 电子发票DAO类
        /// </summary>
        private EInvoiceDao _einvoiceDao; 
        /// <summary>
        /// 获取电子发票DAO类
        /// </summary>
        private EInvoiceDao EInvoiceDao
        {
            get
            {
                // The DAO is created on first use from the same Db, so it and the other helpers
                // work on the constructor's DbContext.
                if (this._einvoiceDao == null)
                {
                    this._einvoiceDao = ParkFactory.GetDao<EInvoiceDao>(this.Db);
                }
                return this._einvoiceDao;
            }
        }

        /// <summary>
        /// 电子发票商品明细DAO类
        /// </summary>
        private EInvoiceGoodsDao _einvoiceGoodsDao; 
        /// <summary>
        /// 获取电子发票商品明细DAO类
        /// </summary>
        private EInvoiceGoodsDao EInvoiceGoodsDao
        {
            get
            {
                if (this._einvoiceGoodsDao == null)
                {
                    this._einvoiceGoodsDao = ParkFactory.GetDao<EInvoiceGoodsDao>(this.Db);
                }
                return this._einvoiceGoodsDao;
            }
        }
        /// <summary>
        /// 订单接口
        /// </summary>
        private IOrderService _orderDao; 
        /// <summary>
        /// 获取置订单接口
        /// </summary>
        private IOrderService OrderDao
        {
            get
            {
                if (this._orderDao == null)
                {
                    // The order service is obtained from ParkFactory with this service's Db, like
                    // the DAOs.
                    this._orderDao = ParkFactory.GetService<IOrderService>(this.Db);
                }
                return this._orderDao;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public InvoiceService(DbContext db)
        {
            this._db = db;
        }
        
        #region Get
        /// <summary>
        /// 获取电子发票
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns></returns>
        public ResResult GetEInvoice(long einvoiceId)
        {
            ResResult result = new ResResult();
            try
            {
                // When the lookup throws, result is replaced with an error result, so Data is not
                // set.
                result.Data = this.EInvoiceDao.GetEInvoice(einvoiceId);
            }
            catch (Exception ex)
            {
                result = new ResResult(1, "获取电子发票记录时出现错误");
                Logger.GetRoot().Error(string.Format("获取电子发票记录【{0}】时出现错误", einvoiceId), ex);
            }
            return result;
        }
        /// <summary>
        /// 获取电子发票
        /// </summary>
        /// <param name="einvoiceCode"></param>
        /// <param name="einvoiceNumber"></param>
        /// <returns></returns>
        public ResResult GetEInvoice(string einvoiceCode, string einvoiceNumber)
        {
            ResResult result = new ResResult();
            try
            {
                result.Data = this.EInvoiceDao.GetEInvoice(einvoiceCode,einvoiceNumber);
            }
            catch (Exception ex)
            {
                result = new ResResult(1, "获取电子发票记录时出现错误");
                Logger.GetRoot().Error(string.Format("获取电子发票记录【{0},{1}】时出现错误", einvoiceCode,einvoiceNumber), ex);
            }
            return result;
        }
        /// <summary>
        /// 获取电子发票
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public ResResult GetEInvoiceList(EInvoiceModel condition)
        {
            ResResult result = new ResResult();
            try
            {
                // A null or empty list leaves result.List unset rather than holding an empty
                // array.
                List<EInvoiceModel> resultList = this.EInvoiceDao.GetEInvoiceList(condition);
                if (resultList != null && resultList.Count > 0)
                {
                    result.List = resultList.ToArray();
                }
            }
            catch (Exception ex)
            {
                result = new ResResult(1, "获取电子发票记录列表时出现错误");
                Logger.GetRoot().Error("获取电子发票记录列表时出现错误", ex);
            }
            return result;
        }
        #endregion

        #region Add
        /// <summary>
        /// 添加电子发票
        /// </summary>
        /// <param name="einvoice">电子发票信息</param>
        /// <returns></returns>
        public ResResult AddEInvoice(EInvoiceModel einvoice)
        {
            ResResult result = new ResResult(); 
            // The transaction is opened before the try block, so every exit path below reaches the
            // Commit or Rollback decision.
            this.Db.BeginTransaction();
            try
            {
                // A false return makes result an error, and the goods and order steps below are
                // skipped.
                bool hasReslut = this.EInvoiceDao.AddEInvoice(einvoice);
                if (!hasReslut)
                {
                    result = new ResResult(1, "无法添加电子发票记录");
                }
                if (hasReslut && einvoice.GoodsList != null && einvoice.GoodsList.Length > 0)
                {
                    foreach (EInvoiceGoodsModel em in einvoice.GoodsList)
                    {
                        // Each goods row is stamped with einvoice.EInvoiceID as it stands after
                        // the insert call, which ties the rows to this invoice.
                        em.EInvoiceID = einvoice.EInvoiceID;
                        this.EInvoiceGoodsDao.AddEInvoiceGoods(em);
                    }
                }
                if (hasReslut && !string.IsNullOrEmpty(einvoice.OrderNos))
                { 
                    // Order numbers are comma-separated. For example, "A1,B2" gives two updates,
                    // and an empty piece between commas is passed on as an empty string.
                    string[] orderNos = einvoice.OrderNos.Split(',');
                    foreach (string orderNo in orderNos)
                    {
                        if (SystemType == 1)
                        {
                            OrderDao.UpdateEInvoiceID4CS(einvoice.AreaID, orderNo, einvoice.EInvoiceID);
                        }
                        else
                        {
                            OrderDao.UpdateEInvoiceID4BS(einvoice.AreaID, orderNo, einvoice.EInvoiceID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = new ResResult(1, "添加电子发票记录时出现错误");
                Logger.GetRoot().Error("添加电子发票记录时出现错误", ex);
            }
            // Success is judged only by ErrCode being 0. Every failure path above replaces result
            // with one built with code 1, which rolls back the insert, the goods rows and the
            // order links together.
            if (result.ErrCode == 0)
            {
                // On success the returned Data is the same einvoice object that was passed in, now
                // carrying EInvoiceID.
                result.Data = einvoice;
                this.Db.Commit();
            }
            else
            {
                this.Db.Rollback();
            }
            return result;
        }
        #endregion

        #region Update
        /// <summary>
        /// 更新电子发票号码
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <param name="einvoiceCode">电子发票代码</param>
        /// <param name="einvoiceNumber">电子发票号码</param>
        /// <param name="status">状态</param>
        /// <returns></returns>
        public ResResult UpdateEInvoiceNumber(long einvoiceId,string einvoiceCode, string einvoiceNumber,int status)
        {
            ResResult result = new ResResult();
            try
            {
                // This update runs without a transaction, and a false return from the DAO is
                // reported as an error result.
                bool hasReslut = this.EInvoiceDao.UpdateEInvoiceNumber(einvoiceId,einvoiceCode,einvoiceNumber,status);
                if (!hasReslut)
                {
                    result = new ResResult(1, "无法更新电子发票号码");
                }
            }
            catch (Exception ex)
            {
                result = new ResResult(1, "更新电子发票号码时出现错误");
                Logger.GetRoot().Error("更新电子发票号码时出现错误", ex);
            }
            return result;
        }
        #endregion
    }
}
