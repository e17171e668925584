/*
 * Data contract carrying a token, a lane ID and an integer type for a dynamic QR code query
 * request.
 */
using System.Runtime.Serialization;

namespace ALROREN.Park.Ralleren
{
    [DataContract]
    public class RallerenQueryDynamicQrcodeRequset
    {
          [DataMember]
          public string token { get; set; }


         [DataMember]
         public string laneId { get; set; }


         [DataMember]
         public int type { get; set; }  
    }
}
