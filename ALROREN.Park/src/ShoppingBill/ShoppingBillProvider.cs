/*
 * Exposes receipt lookup, validation and commit as virtual methods over an IShoppingBillService
 * held in a protected property. As written, these methods return fixed values without calling the
 * service: the lookups return null, and validation and commit return true.
 */
using System.Collections.Generic;

namespace ALROREN.Park.ShoppingBill
{
    #region 对外提供

    /// <summary>
    /// 收费小票对外
    /// </summary>
	public class ShoppingBillProvider 
	{
	    #region 属性定义

	    private IShoppingBillService _shoppingBillService;

        /// <summary>
        /// 收费小票服务
        /// </summary>
        protected IShoppingBillService ShoppingBillService
        {
            get { return this._shoppingBillService; }
            set { this._shoppingBillService = value; }
        }
 
	    #endregion 属性定义

        #region 构造根据

        /// <summary>
        /// Leaves ShoppingBillService null. Only a subclass can set it afterwards, through the
        /// protected setter.
        /// </summary>
        public ShoppingBillProvider()
        {

        }

        /// <summary>
        /// 收费小票构造根据
        /// </summary>
        /// <param name="shoppingBillService">收费小票服务</param>
        public ShoppingBillProvider(IShoppingBillService shoppingBillService)
        {
            this.ShoppingBillService = shoppingBillService;
        }
            
        #endregion 构造根据

        

        #region 获取指定收费小票

        /// <summary>
        /// 获取指定收费小票
        /// </summary>
        /// <param name="p">获取参数</param>
        /// <returns>收费小票</returns>
        public virtual ShoppingBillModel GetShoppingBill(ShoppingBillGetParameter p)
        {
            // Returns null for any p, so callers of this base method must handle a null result.
            return null;
        }

        /// <summary>
        /// 获取指定收费小票列表
        /// </summary>
        /// <param name="p">获取参数</param>
        /// <returns>收费小票</returns>
        public virtual List<ShoppingBillModel> GetShoppingBills(ShoppingBillGetParameter p)
        {
            // Likewise returns null, not an empty list, for any p.
            return null;
        }

        #endregion 获取指定收费小票

        #region 收费小票验证

        /// <summary>
        /// 收费小票验证
        /// </summary>
        /// <param name="p">校验收费小票</param>
        /// <returns>校验成功返回真，失败返回假</returns>
        public virtual bool ValidateShoppingBill(ShoppingBillModel p)
        {
            // Returns true for any input, including a null p.
            return true;
        }
        #endregion 收费小票验证

        #region 收费小票提交

        #region 收费小票提交
        /// <summary>
        /// 收费小票提交
        /// </summary>
        /// <param name="p">收费小票</param>
        public virtual bool CommitShoppingBill(ShoppingBillModel p)
        {
            // Also returns true for any input, and writes nothing.
            return true;

        } 
	    #endregion

        #endregion 收费小票提交
    }
	#endregion
}
