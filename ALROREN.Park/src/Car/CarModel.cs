using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车基类
    /// </summary>
    [DataContract]
    public class CarBase
    {
        /// <summary>
        /// 同步标识
        /// </summary>
        [DataMember]
        public int SyncType { get; set; }

        /// <summary>
        /// 同步版本标识
        /// </summary>
        [DataMember]
        public int SyncVersion { get; set; }

        /// <summary>
        /// 用户自定义进出场车牌(默认婉转出场)
        /// </summary>
        [DataMember]
        public string LicensePlate { get; set; }

        /// <summary>
        /// 用户自定义进出场备选车牌(默认婉转出场)
        /// </summary>
        [DataMember]
        public string LicensePlate2 { get; set; }

        /// <summary>
        /// 车型ID
        /// </summary>
        [DataMember]
        public int CarTypeID { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        [DataMember]
        public int BrandID { get; set; }

        /// <summary>
        /// 车色ID
        /// </summary>
        [DataMember]
        public int ColorID { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [DataMember]
        public string CardNo { get; set; }


        /// <summary>
        /// 车组ID
        /// </summary>
        [DataMember]
        public int GroupID { get; set; }

        /// <summary>
        /// 车辆点
        /// </summary>
        [DataMember]
        public string CarDot { get; set; }
    }


    /// <summary>
    /// 客户车辆信息
    /// </summary>
    [DataContract]
    public class CarModel:CarBase
    {
        /// <summary>
        /// 车型
        /// </summary>
        [DataMember]
        public string CarType { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        [DataMember]
        public string BrandName { get; set; }

        /// <summary>
        /// 车色名称
        /// </summary>
        [DataMember]
        public string ColorName { get; set; }

        /// <summary>
        /// 是否保险
        /// </summary>
        [DataMember]
        public bool IsInsure { get; set; }

        /// <summary>
        /// 完整度
        /// </summary>
        [DataMember]
        public string IntactSituation { get; set; }

        /// <summary>
        /// 购买日期
        /// </summary>
        [DataMember]
        public DateTime BuyDate { get; set; }

        /// <summary>
        /// VIN码
        /// </summary>
        [DataMember]
        public string Vin { get; set; }

        /// <summary>
        /// 发动机号
        /// </summary>
        [DataMember]
        public string EngineNo { get; set; }

        /// <summary>
        /// 发动机容量
        /// </summary>
        [DataMember]
        public int EngineCapacity { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Description { get; set; }


        /// <summary>
        /// 车辆信息创建操作员ID
        /// </summary>
        [DataMember]
        public int CreateOperID { get; set; }

        /// <summary>
        /// 车辆信息创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 车辆信息修改操作员ID
        /// </summary>
        [DataMember]
        public int UpdateOperID { get; set; }

        /// <summary>
        /// 车辆信息修改时间
        /// </summary>
        [DataMember]
        public DateTime UpdateDate { get; set; }
    }
}
