using System;
using System.Runtime.Serialization;
using ALROREN.Park.Entity;
using System.Xml.Serialization;

namespace ALROREN.Park.Car {
    /// <summary>
    /// 区域参数实体（由于接口传输过多的代码导致服务停止，因此实体对象减少属性）
    /// </summary>
    [Serializable]
	[DataContract]
	public class AreaParamsModel 
	{
		#region 属性
        /// <summary>
		/// 区域ID
		/// </summary>
        [DataMember]
		public int AreaID { get; set; }
		/// <summary>
		/// 区域编号
		/// </summary>
		[DataMember]
		public string AreaNo { get; set; }
		/// <summary>
		/// 分开费用标识（0:不分开:1:分开）
		/// </summary>
        [DataMember]
		public bool ChargeSeparate { get; set; }
        #endregion
	}
}
