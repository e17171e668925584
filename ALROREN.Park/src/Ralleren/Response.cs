/*
 * Data contracts for a discount call's reply: a DiscountResponse carrying status flags, code,
 * message, timing and trace values, and a DiscountData body holding an integer fee and order
 * status.
 */
using System.Runtime.Serialization;

namespace ALROREN.Park.Ralleren
{
    [DataContract]
    public class DiscountResponse
    {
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

        [DataMember]
        public DiscountData data { get; set; }

        /// <summary>
        /// The constructor sets only success and message. The other members keep their defaults, so
        /// fail is false, code is 0 and data is null until they are assigned.
        /// </summary>
        public DiscountResponse(bool success, string message)
        {
            this.success = success;
            this.message = message;
        }
    }

    [DataContract]
    public class DiscountData
    {
        /// <summary>
        /// The fee is an int, so it holds whole units only and carries no fractional part.
        /// </summary>
        [DataMember]
        public int fee { get; set; }

        [DataMember]
        public int order_status { get; set; }
    }
}
