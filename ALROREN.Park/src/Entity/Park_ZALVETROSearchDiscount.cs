using System;

namespace ALROREN.Park.Entity
{
    /// <summary>
	/// FME实体类
	/// </summary>
	[Serializable]
	public class Park_ZALVETROSearchDiscount : EntityBase<Park_ZALVETROSearchDiscount>
	{
		#region 构造函数
		public Park_ZALVETROSearchDiscount() { }
		#endregion

		#region 属性
        /// <summary>
        /// 订单
        /// </summary>
		public virtual string OrderNo { get; set; }

        /// <summary>
        /// 车辆卡Id
        /// </summary>
        public virtual string CardId { get; set; }

        /// <summary>
        /// 车辆卡号
        /// </summary>
        public virtual string CardNo { get; set; }

        /// <summary>
        /// 车主号
        /// </summary>
        public virtual string CustomerNo { get; set; }

        /// <summary>
        /// 电话号
        /// </summary>
        public virtual string Tele { get; set; }

        /// <summary>
        /// 白名单车卡号
        /// </summary>
        public virtual string ZALVETROCardNo { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public virtual string CustomerName { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public virtual decimal PayMoney { get; set; }

        /// <summary>
        /// 已抵用金额
        /// </summary>
        public virtual decimal DisMoney { get; set; }

        /// <summary>
        /// 优惠券名
        /// </summary>
        public virtual string Coupon { get; set; }

        /// <summary>
        /// 优惠券金额
        /// </summary>
        public virtual decimal CouponMoney { get; set; }

        /// <summary>
        /// 账户充值金额
        /// </summary>
        public virtual decimal AccountMoney { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public virtual decimal Score { get; set; }

        /// <summary>
        /// 积分抵用金额
        /// </summary>
        public virtual decimal ScoreMoney { get; set; }

        /// <summary>
        /// 未缴费金额
        /// </summary>
        public virtual decimal UnPayMoney { get; set; }

        /// <summary>
        /// now
        /// </summary>
        public virtual DateTime QusNow { get; set; }

        /// <summary>
        /// createTime
        /// </summary>
        public virtual DateTime CreateDateTime { get; set; }
		#endregion

	}

}
