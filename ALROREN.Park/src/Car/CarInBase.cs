using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// Shared vehicle entry fields; ResultData supplies the result fields.
    /// </summary>
    [DataContract]
    public class CarInBase : ResultData
    {
        /// <summary>
        /// 入场卡序列号
        /// </summary>
        [DataMember]
        public long SeqNo { get; set; }

        /// <summary>
        /// 入场卡ID号
        /// </summary>
        [DataMember]
        public string CardNo { get; set; }

        /// <summary>
        /// 入场卡材质类型
        /// </summary>
        [DataMember]
        public int CardMaterialID { get; set; }

        /// <summary>
        /// 车牌号码
        /// </summary>
        [DataMember]
        public string LicensePlate { get; set; }

        /// <summary>
        /// 车牌颜色
        /// </summary>
        [DataMember]
        public string PlateColor { get; set; }

        /// <summary>
        /// 出、入场通道
        /// </summary>
        [DataMember]
        public int AreaID { get; set; }
        /// <summary>
        /// 刷卡人员代码
        /// </summary>
        [DataMember]
        public string OpenID { get; set; }
        /// <summary>
        /// 进场车类型
        /// </summary>
        [DataMember]
        public int InCarType { get; set; }
    }
}
