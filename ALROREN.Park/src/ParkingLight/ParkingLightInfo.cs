/*
 * Carries one parking light's number, status and colour as a data contract, on top of whatever
 * ResultData provides.
 */
using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.ParkingLight
{
    [DataContract]
    public class ParkingLightInfo : ResultData 
    {
        private string _ParkingLightNo;
        /// <summary>
        /// Status and colour are free strings; nothing here limits them to a fixed set of values.
        /// </summary>
        private string _LightStatus;
        private string _LightColor;

        [DataMember]
        public string ParkingLightNo
        {
            get { return _ParkingLightNo; }
            set { _ParkingLightNo = value; }
        }

        [DataMember]
        public string LightStatus
        {
            get { return _LightStatus; }
            set { _LightStatus = value; }
        }

        [DataMember]
        public string LightColor
        {
            get { return _LightColor; }
            set { _LightColor = value; }
        }
    }
}
