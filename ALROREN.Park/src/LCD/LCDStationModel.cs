/*
 * Carries one station record as a data contract: identifiers, device type, port, an event code
 * with its result, and two timestamps. Every property is marked [DataMember], so all eight travel
 * when the object is serialized with DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;
namespace ALROREN.Park.LCD
{
    [DataContract]
    public class LCDStationModel
    {
        private int autoId = default(int);

        [DataMember]
        public int AutoID
        {
            get { return autoId; }
            set { autoId = value; }
        }

        private string controllerNo = default(string);

        [DataMember]
        public string ControllerNo
        {
            get { return controllerNo; }
            set { controllerNo = value; }
        }

        /// <summary>
        /// OperTime and CreateDateTime both default to DateTime.MinValue when not assigned.
        /// </summary>
        private System.DateTime operTime = default(System.DateTime);

        [DataMember]
        public System.DateTime OperTime
        {
            get { return operTime; }
            set { operTime = value; }
        }

        private int devType = default(int);

        [DataMember]
        public int DevType
        {
            get { return devType; }
            set { devType = value; }
        }

        private string comNo = default(string);

        [DataMember]
        public string ComNo
        {
            get { return comNo; }
            set { comNo = value; }
        }

        /// <summary>
        /// The backing field is eventValue, but no Name is given on the attribute, so the contract
        /// member takes the property name Event. Renaming the property changes the serialized name.
        /// </summary>
        private int eventValue = default(int);

        [DataMember]
        public int Event
        {
            get { return eventValue; }
            set { eventValue = value; }
        }

        private int eventResult = default(int);

        [DataMember]
        public int EventResult
        {
            get { return eventResult; }
            set { eventResult = value; }
        }

        private System.DateTime createDateTime = default(System.DateTime);

        [DataMember]
        public System.DateTime CreateDateTime
        {
            get { return createDateTime; }
            set { createDateTime = value; }
        }
    }
}
