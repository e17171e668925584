using System.Runtime.Serialization;

namespace ALROREN.Park.Ralleren
{
    /// <summary>
    /// This is the reply envelope of the dynamic QR code query. The member names stay in lower
    /// camel case so they line up with the reply's field names.
    /// </summary>
    [DataContract]
    public class RallerenQueryDynamicQrcode
    {
        /// <summary>
        /// traceId	查询参数	是	String	请求序列号
        ///fail	查询参数	是	Boolean	如果请求发生客户端异常,该值将被置为true
        /// code	查询参数	是	Integer	请求返回码。与success属性二选一。
        /// success	查询参数	是	Boolean	请求是否成功。与code属性二选一。
        /// action	查询参数	是	String	请求方法名称,格式：客户端名称.model.method
        /// runTime	查询参数	是	Integer	请求执行时间
        /// message	查询参数	是	String	请求消息
        /// timestamp	查询参数	是	Long	请求服务器的时间戳
        /// </summary>
        [DataMember]
        public string traceId { get; set; }
        [DataMember]
        public bool fail { get; set; }
        [DataMember]
        public int code { get; set; }
        [DataMember]
        public bool success { get; set; }
        [DataMember]
        public string action { get; set; }
        [DataMember]
        public int runTime { get; set; }
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public long timestamp { get; set; }

        /// <summary>
        /// Carries the QR code URL. It stays null when the reply has no data part.
        /// </summary>
        [DataMember]
        public DynamicQrcode data { get; set; }
        public RallerenQueryDynamicQrcode() { }
        /// <summary>
        /// Builds a local reply with only success and message set. The other members keep their
        /// default values.
        /// </summary>
        public RallerenQueryDynamicQrcode(bool succes, string msg)
        {
            this.success = succes;
            this.message = msg;
        }
    }
    [DataContract]
    public class DynamicQrcode
    {
        [DataMember]
        public string url { get; set; }
        /// <summary>
        /// The parameterless constructor lets the type be created empty and filled in before its
        /// url is set.
        /// </summary>
        public DynamicQrcode()
        {
        }
    }
}
