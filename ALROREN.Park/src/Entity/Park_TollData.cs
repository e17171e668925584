using System;
using System.Data.SqlClient;
using ALROREN.Park.Entity;

namespace ALROREN.Park.Entity
{
	/// <summary>
	/// 实体类Park_TollData。(属性说明自动提取数据库字段的描述信息)
	/// </summary>
	[Serializable]
	public class Park_TollData:EntityBase<Park_TollData>
	{
		/// <summary>
		/// Properties are virtual so a derived type can override them. Serializable copies these
		/// private fields, so renaming a field changes the serialized form.
		/// </summary>
		private long _tollid;
		/// <summary>
		/// 自动编号
		/// </summary>
		public virtual  long TollID
		{
			set{ _tollid=value;}
			get{return _tollid;}
		}
		/// <summary>
		/// CardID holds the plate number and CardNo the card number, whatever the names suggest;
		/// keep them apart when mapping columns.
		/// </summary>
		private string _cardid;
		/// <summary>
		/// 车牌号码
		/// </summary>
		public virtual  string CardID
		{
			set{ _cardid=value;}
			get{return _cardid;}
		}
		private string _cardno;
		/// <summary>
		/// 卡号
		/// </summary>
		public virtual  string CardNo
		{
			set{ _cardno=value;}
			get{return _cardno;}
		}
		private int _businessid;
		/// <summary>
		/// 业务编号
		/// </summary>
		public virtual  int BusinessID
		{
			set{ _businessid=value;}
			get{return _businessid;}
		}
		private int _discountid;
		/// <summary>
		/// 折扣编号
		/// </summary>
		public virtual  int DiscountID
		{
			set{ _discountid=value;}
			get{return _discountid;}
		}
		/// <summary>
		/// The listed RecordType codes are 0, 2, 3 and 4; no meaning is given for 1.
		/// </summary>
		private int _recordtype;
		/// <summary>
		/// 记录类别:0,0正常停车  2,现金找补(退款)记录  3,优惠扣减记录 4、代扣记录
		/// </summary>
		public virtual  int RecordType
		{
			set{ _recordtype=value;}
			get{return _recordtype;}
		}
		private DateTime _tolldatetime;
		/// <summary>
		/// 收费时间
		/// </summary>
		public virtual  DateTime TollDateTime
		{
			set{ _tolldatetime=value;}
			get{return _tolldatetime;}
		}
		private decimal _calcamount;
		/// <summary>
		/// 计算金额
		/// </summary>
		public virtual  decimal CalcAmount
		{
			set{ _calcamount=value;}
			get{return _calcamount;}
		}
		/// <summary>
		/// CalcAmount is the computed charge and RealAmount the amount actually taken, so the two
		/// can differ.
		/// </summary>
		private decimal _realamount;
		/// <summary>
		/// 实收金额
		/// </summary>
		public virtual  decimal RealAmount
		{
			set{ _realamount=value;}
			get{return _realamount;}
		}
		private int _usedtype;
		/// <summary>
		/// 使用方式：0收费机收费  1管理软件补做  2远程收费  3管理中心收费  4导入数据
		/// </summary>
		public virtual  int UsedType
		{
			set{ _usedtype=value;}
			get{return _usedtype;}
		}
		private int _tolldevid;
		/// <summary>
		/// 发生收费的输入单元编号
		/// </summary>
		public virtual  int TollDevID
		{
			set{ _tolldevid=value;}
			get{return _tolldevid;}
		}
		private string _barcode;
		/// <summary>
		/// 二维码串
		/// </summary>
		public virtual  string BarCode
		{
			set{ _barcode=value;}
			get{return _barcode;}
		}
		private DateTime _calcdatetime;
		/// <summary>
		/// 计算收费的时间
		/// </summary>
		public virtual  DateTime CalcDatetime
		{
			set{ _calcdatetime=value;}
			get{return _calcdatetime;}
		}
		private string _workstationno;
		/// <summary>
		/// 收费机编号
		/// </summary>
		public virtual  string WorkstationNo
		{
			set{ _workstationno=value;}
			get{return _workstationno;}
		}
		private DateTime _writecardtime;
		/// <summary>
		/// 计费开始时间
		/// </summary>
		public virtual  DateTime WritecardTime
		{
			set{ _writecardtime=value;}
			get{return _writecardtime;}
		}
		/// <summary>
		/// A positive ChargeSeqNo marks an annual-rental toll; zero or a negative value marks an
		/// ordinary one.
		/// </summary>
		private int _chargeseqno;
		/// <summary>
		/// 年租服务器编号：当年租编号为正整数时，该收费类别为年租的收费记录
		/// </summary>
		public virtual  int ChargeSeqNo
		{
			set{ _chargeseqno=value;}
			get{return _chargeseqno;}
		}
		private bool _used;
		/// <summary>
		/// 0、未使用 1、已使用
		/// </summary>
		public virtual  bool Used
		{
			set{ _used=value;}
			get{return _used;}
		}
		#region Model

		/// <summary>
		/// Fields start at their type defaults: 0, null, false and DateTime.MinValue.
		/// </summary>
		public Park_TollData()
		{
		}
        #endregion Model

    }
}
