/*
 * Carries one discount request as a data contract; every property is a DataMember with no Name, so
 * its lower-case property name is the serialized key and renaming one changes the wire format.
 */
using System.Runtime.Serialization;

namespace ALROREN.Park.Ralleren
{
    /// <summary>
    /// 优惠
    /// </summary>
    [DataContract]
    public class DiscountRequest
    {
        private string _token;
        private string _plate;
        /// <summary>
        /// The numeric fields are unsigned, so negative values cannot be stored; an int cast to
        /// uint in an unchecked context wraps instead of failing, e.g. -1 becomes 4294967295.
        /// </summary>
        private ulong _timestamp;
        private uint _duration;
        private uint _fee;

        /// <summary>
        /// 创建请求网址时的加密码 
        /// </summary>
        [DataMember]
        public string token {
            get {
                return this._token;
            }
            set {
                this._token = value;
            }
        }

        /// <summary>
        /// 车牌号 
        /// </summary>
        [DataMember]
        public string plate {
            get {
                return this._plate;
            }
            set {
                this._plate = value;
            }
        }

        /// <summary>
        /// 时间戳：创建请求网址的毫秒数 
        /// </summary>
        [DataMember]
        public ulong timestamp {
            get {
                return this._timestamp;
            }
            set {
                this._timestamp = value;
            }
        }

        /// <summary>
        /// 停车的分钟数 
        /// </summary>
        [DataMember]
        public uint duration {
            get {
                return this._duration;
            }
            set {
                this._duration = value;
            }
        }

        /// <summary>
        /// 未优惠前，停车实际需要支付的金额，单位：分 
        /// </summary>
        [DataMember]
        public uint fee 
        {
            // The fee is an integer count of the smallest unit, so an amount of 12.50 is sent as
            // 1250.
            get {
                return this._fee;
            }
            set {
                this._fee = value;
            }
        }
    }
}
