using System;
using System.Runtime.Serialization;
namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// 月卡缴费(临时补缴)数据模型
    /// </summary>
    [DataContract]
    public partial class MonthlyPaymentModel : MonthlyPaymentBase
    {
        #region 属性
        /// <summary>
        /// 缴费场ID
        /// </summary>
        [DataMember]
        public int ChargeSiteID { get; set; }

        /// <summary>
        /// 作业站名称
        /// </summary>
        [DataMember]
        public string WorkStationName { get; set; }

        /// <summary>
        /// 缴费人警号
        /// </summary>
        [DataMember]
        public string PayerPerNo { get; set; }

        /// <summary>
        /// 缴费人部门ID
        /// </summary>
        [DataMember]
        public int PayerDeptID { get; set; }

        /// <summary>
        /// 缴费人部门名称
        /// </summary>
        [DataMember]
        public string PayerDeptName { get; set; }

        /// <summary>
        /// 卡场ID
        /// </summary>
        [DataMember]
        public int CardSiteID { get; set; }

        /// <summary>
        /// 月卡ID
        /// </summary>
        [DataMember]
        public int ParkCardTypeID { get; set; }

        /// <summary>
        /// 缴费类型（1-首次月卡，2-月卡续月，3-车位延期，4-月卡续月优惠）
        /// </summary>
        [DataMember]
        public string ChargeType{ get; set; }

        /// <summary>
        /// 办理时间（实际缴费日期）
        /// </summary>
        [DataMember]
        public DateTime PayDate { get; set; }

        /// <summary>
        /// 优惠金额 
        /// </summary>
        [DataMember]
        public int Discount { get; set; }

        /// <summary>
        /// 应收金额 
        /// </summary>
        [DataMember]
        public int ReceivableAmount { get; set; }

        /// <summary>
        /// 实收金额 
        /// </summary>
        [DataMember]
        public int RealAmount { get; set; }

        /// <summary>
        /// 月数
        /// </summary>
        [DataMember]
        public decimal PayMonth { get; set; }

        /// <summary>
        /// 开始时间(续月、车位延期为空)
        /// </summary>
        [DataMember]
        public DateTime? StartDateTime { get; set; }

        /// <summary>
        /// 本次到期时间
        /// </summary>
        [DataMember]
        public DateTime CurExpiry { get; set; }

        /// <summary>
        /// 优惠方案(核减时填写)
        /// </summary>
        [DataMember]
        public int Preferential { get; set; }

        /// <summary>
        /// 上次到期时间
        /// </summary>
        [DataMember]
        public DateTime PreExpiry { get; set; }

        /// <summary>
        /// 有效时段
        /// </summary>
        [DataMember]
        public string EffectiveTimes { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        [DataMember]
        public int CurrencyID { get; set; }

        /// <summary>
        /// 付款行
        /// </summary>
        [DataMember]
        public int BankID { get; set; }

        /// <summary>
        /// 本次月数（1表示一月）(实际缴纳月数)
        /// </summary>
        [DataMember]
        public int PresentMonth { get; set; }

        /// <summary>
        /// 本次到期时间（车位）(停车场月卡的临时下属车位变化为长租车较办理)
        /// </summary>
        [DataMember]
        public DateTime CurBasementExpiry { get; set; }

        /// <summary>
        /// 停车场月卡的临时下属车位变化为长租车较办理的客户编码
        /// </summary>
        [DataMember]
        public string CustCode { get; set; }

        /// <summary>
        /// 停车场月卡的临时下属车位变化为长租车较办理的客户名称
        /// </summary>
        [DataMember]
        public string CustName { get; set; }
        /// <summary>
        /// 月卡类型id
        /// </summary>
        [DataMember]
        public string MonthTypeId { get; set; }
        /// <summary>
        /// 月卡类型名称
        /// </summary>
        [DataMember]
        public string MonthTypeName { get; set; }

        /// <summary>
        /// 应收
        /// </summary>
        [DataMember]
        public decimal Receivable { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        [DataMember]
        public decimal Paicl { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [DataMember]
        public decimal Price { get; set; }

        /// <summary>
        /// 缴费时间
        /// </summary>
        [DataMember]
        public DateTime PayDateTime { get; set; }

        /// <summary>
        /// 办理月数
        /// </summary>
        [DataMember]
        public int MonthCount { get; set; }

        /// <summary>
        /// 物业编号
        /// </summary>
        [DataMember]
        public string PropertyCode { get; set; }

        /// <summary>
        /// 物业名称
        /// </summary>
        [DataMember]
        public string PropertyName { get; set; }

        /// <summary>
        /// 地下车位到期时间
        /// </summary>
        [DataMember]
        public DateTime PrvBasementExpiry { get; set; }

        /// <summary>
        /// 赠送月数
        /// </summary>
        [DataMember]
        public int GiftMonth { get; set; }

        /// <summary>
        /// 发票
        /// </summary>
        [DataMember]
        public int Invoice { get; set; }

        /// <summary>
        /// 推送状态
        /// </summary>
        [DataMember]
        public int HasSend { get; set; }

        /// <summary>
        /// 月卡缴费日单价
        /// </summary>
        [DataMember]
        public decimal PayDay { get; set; }

        /// <summary>
        /// 车位数
        /// </summary>
        [DataMember]
        public int Berth { get; set; }

        /// <summary>
        /// 集团ID
        /// </summary>
        [DataMember]
        public int GroupID { get; set; }

        /// <summary>
        /// 集团名称
        /// </summary>
        [DataMember]
        public string GroupName { get; set; }

        /// <summary>
        /// 办理来源
        /// </summary>
        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// 缴费类型
        /// </summary>
        [DataMember]
        public int PayTypeId { get; set; }

        /// <summary>
        /// 单据流水号
        /// </summary>
        [DataMember]
        public string BillSN { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        [DataMember]
        public string CompanyID { get; set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        [DataMember]
        public string CompanyName { get; set; }

        /// <summary>
        /// Nullable, so a record that never set this flag serializes it as absent rather than
        /// false.
        /// </summary>
        [DataMember]
        public bool? IsBack { get; set; }
        #endregion
    }
}
