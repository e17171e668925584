/*
 * Carries one points record: the card it belongs to, the points used, the amount or parking time
 * they were exchanged for, the workstation and operator, and the consumption order with its day
 * and night split. The class is marked [DataContract], so DataContractSerializer writes only the
 * eight auto-properties carrying [DataMember], CompanyNo through NightPayTime. The virtual
 * properties above them, each backed by a private field, are skipped by that serializer but remain
 * usable in code. No member checks or derives anything.
 */
using System;
using System.Runtime.Serialization;
namespace ALROREN.Park.ScoreCard
{
  /// <summary>
  /// Under [DataContract] serialization is opt-in, so any new property must also get [DataMember]
  /// to be sent.
  /// </summary>
  [DataContract]
   public class  ScoreDataModel
    {

    /// <summary>
    /// AutoId is read according to ScorecardType; for type 6 it holds the merchant recharge record
    /// ID rather than a sequence number.
    /// </summary>
    private int _AutoId;    /// <summary> 
        /// 积分信息的流水号码
        /// 1：小票，2：会员卡,5:积分规则,6:消费型积分
        /// 消费型积分,如果积分的类型为6，那么autoId=商户的充值记录userRechargeID
        /// </summary>
        public virtual Int32 AutoId { get { return _AutoId; } set { _AutoId = value; } }
        private string _CardID;    /// <summary>
        /// 卡ID
        /// </summary>
        public virtual String CardID { get { return _CardID; } set { _CardID = value; } }
        private string _CardNo;
        /// <summary>
        /// 卡number
        /// </summary>
        public virtual String CardNo { get { return _CardNo; } set { _CardNo = value; } }
        private string _ScoreCardId;    /// <summary>
        /// 计分卡ID
        /// </summary>
        public virtual String ScoreCardId { get { return _ScoreCardId; } set { _ScoreCardId = value; } }
        /// <summary>
        /// Int codes 1 to 6; nothing in this class limits the value to that range.
        /// </summary>
        private int _ScorecardType;    /// <summary>
        /// 积分卡类型 1.月卡  2.礼品卡  3.储值卡   4、为B卡    5：积分规则    6：消费型积分
        /// </summary>
        public virtual Int32 ScorecardType { get { return _ScorecardType; } set { _ScorecardType = value; } }
        private int _ChargeSeqNo;    /// <summary>
        /// 电脑计费流水号
        /// </summary>
        public virtual Int32 ChargeSeqNo { get { return _ChargeSeqNo; } set { _ChargeSeqNo = value; } }
        private int _UseScore;    /// <summary>
        /// 使用积分
        /// </summary>
        public virtual Int32 UseScore { get { return _UseScore; } set { _UseScore = value; } }
        /// <summary>
        /// ExchangeCharge and RealAmount are separate decimals; neither is computed from the other
        /// or from UseScore.
        /// </summary>
        private decimal _ExchangeCharge;    /// <summary>
        /// 兑换金额
        /// </summary>
        public virtual Decimal ExchangeCharge { get { return _ExchangeCharge; } set { _ExchangeCharge = value; } }
        /// <summary>
        /// Exchange time is stored alongside the exchange amount, and both may be set on one
        /// record.
        /// </summary>
        private int _ExchangeParktime;    /// <summary>
        /// 兑换停车时间
        /// </summary>
        public virtual Int32 ExchangeParktime { get { return _ExchangeParktime; } set { _ExchangeParktime = value; } }
        private decimal _RealAmount;    /// <summary>
        /// 实收金额(Y)
        /// </summary>
        public virtual Decimal RealAmount { get { return _RealAmount; } set { _RealAmount = value; } }
        private string _WorkStationNo;    /// <summary>
        /// 工作站点
        /// </summary>
        public virtual String WorkStationNo { get { return _WorkStationNo; } set { _WorkStationNo = value; } }
        private int _OperId;    /// <summary>
        /// 操作员
        /// </summary>
        public virtual Int32 OperId { get { return _OperId; } set { _OperId = value; } }
        /// <summary>
        /// Defaults to false, so a freshly created record counts as unused until set.
        /// </summary>
        private bool _Used;    /// <summary>
        /// 已经使用为True
        /// </summary>
        public virtual Boolean Used { get { return _Used; } set { _Used = value; } }
        /// <summary>
        /// Defaults to DateTime.MinValue when unset.
        /// </summary>
        private DateTime _UseDatetime;    /// <summary>
        /// 积分时间,日期,如果是兑换,就是兑换的日期
        /// </summary>
        public virtual DateTime UseDatetime { get { return _UseDatetime; } set { _UseDatetime = value; } }
        /// <summary>
        /// Defaults to 0, which the codes above read as a local or internal source.
        /// </summary>
        private int _SourceFlag;    /// <summary>
        /// 积分来源：0：来自本地或内部或消费型积分（按金额）,1为外部接口.2按照时间计算积分,其它详
        /// 见积分接口设计文档
        /// </summary>
        public virtual Int32 SourceFlag { get { return _SourceFlag; } set { _SourceFlag = value; } }

        /// <summary>
        /// Not marked [DataMember], so unlike the order fields below it is not serialized.
        /// </summary>
        private string _OrderNo;
        /// <summary>
        /// 当前消费订单号
        /// </summary>
        public virtual String OrderNo { get { return _OrderNo; } set { _OrderNo = value; } }

        /// <summary>
        /// 产权单位编号
        /// </summary>
        [DataMember]
        public String CompanyNo { get; set; }
        /// <summary>
        /// 输入串
        /// </summary>
        [DataMember]
        public String InputStr { get; set; }
        /// <summary>
        /// 订单信息
        /// </summary>
        [DataMember]
        public String OrderTime { get; set; }
        /// <summary>
        /// 消费类型
        /// </summary>
        [DataMember]
        public String PayNo { get; set; }
        /// <summary>
        /// 白天消费金额
        /// </summary>
        [DataMember]
        public Decimal DayPaySum { get; set; }
        /// <summary>
        /// 夜间消费金额
        /// </summary>
        [DataMember]
        public Decimal NightPaySum { get; set; }
        /// <summary>
        /// 白天消费时长
        /// </summary>
        [DataMember]
        public Int32 DayPayTime { get; set; }
        /// <summary>
        /// 夜间消费时长
        /// </summary>
        [DataMember]
        public Int32 NightPayTime { get; set; }
    }
}
