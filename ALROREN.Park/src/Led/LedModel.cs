/*
 * Describes one LED display as a flat set of values: device identifiers and placement, arrow
 * direction, colour and action codes with their display-text counterparts, and two rows of show
 * text split into segments. It also holds network connection details and a remaining car count.
 * The class derives from ResultData and is marked both [Serializable] and [DataContract]: binary
 * serialization writes its private fields, while DataContractSerializer writes only [DataMember]
 * members. Every property here carries [DataMember] with no explicit Name, so the contract names
 * are the property names. All members are plain get/set pairs with no validation and no
 * cross-field logic.
 */
using System;
using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.Led
{
    [Serializable]
    [DataContract]
    public class LedModel : ResultData
    {
        /// <summary>
        /// Renaming a property changes its contract name, and renaming a private field changes the
        /// binary-serialized form. Either change stops data written before the rename from being
        /// read back into the same members.
        /// </summary>
        private int autoId = default(int);

        [DataMember]
        public int AutoId
        {
            get { return autoId; }
            set { autoId = value; }
        }

        private string ledNo = default(string);

        [DataMember]
        public string LedNo
        {
            get { return ledNo; }
            set { ledNo = value; }
        }

        private string nodeNo = default(string);

        [DataMember]
        public string NodeNo
        {
            get { return nodeNo; }
            set { nodeNo = value; }
        }

        private int nodePlace = default(int);

        [DataMember]
        public int NodePlace
        {
            get { return nodePlace; }
            set { nodePlace = value; }
        }

        private string ledName = default(string);

        [DataMember]
        public string LedName
        {
            get { return ledName; }
            set { ledName = value; }
        }

        /// <summary>
        /// ArrowAspect, ArrowColor and ArrowAction are numeric codes, while ArrowAspectShow,
        /// ArrowColorShow and ArrowActionShow hold text. The two sets are stored independently, and
        /// nothing here keeps a code and its text in step.
        /// </summary>
        private int arrowAspect = default(int);

        [DataMember]
        public int ArrowAspect
        {
            get { return arrowAspect; }
            set { arrowAspect = value; }
        }

        private int arrowColor = default(int);

        [DataMember]
        public int ArrowColor
        {
            get { return arrowColor; }
            set { arrowColor = value; }
        }

        private int arrowAction = default(int);

        [DataMember]
        public int ArrowAction
        {
            get { return arrowAction; }
            set { arrowAction = value; }
        }

        /// <summary>
        /// LedX, LedY and Angle are plain integers with no range checks, so any bounds must be
        /// enforced by whoever sets them.
        /// </summary>
        private int ledX = default(int);

        [DataMember]
        public int LedX
        {
            get { return ledX; }
            set { ledX = value; }
        }

        private int ledY = default(int);

        [DataMember]
        public int LedY
        {
            get { return ledY; }
            set { ledY = value; }
        }

        private int angle = default(int);

        [DataMember]
        public int Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        private int ledType = default(int);

        [DataMember]
        public int LedType
        {
            get { return ledType; }
            set { ledType = value; }
        }

        /// <summary>
        /// LedCom, LedComAddr and LedCommAddr2 are separate integers with differing spellings.
        /// Those spellings are also their contract names, so bind to them exactly as written.
        /// </summary>
        private int ledCom = default(int);

        [DataMember]
        public int LedCom
        {
            get { return ledCom; }
            set { ledCom = value; }
        }

        private string showInfo = default(string);

        [DataMember]
        public string ShowInfo
        {
            get { return showInfo; }
            set { showInfo = value; }
        }

        private int ledComAddr = default(int);

        [DataMember]
        public int LedComAddr
        {
            get { return ledComAddr; }
            set { ledComAddr = value; }
        }

        private int ledReserve = default(int);

        [DataMember]
        public int LedReserve
        {
            get { return ledReserve; }
            set { ledReserve = value; }
        }

        private int ledAlarm = default(int);

        [DataMember]
        public int LedAlarm
        {
            get { return ledAlarm; }
            set { ledAlarm = value; }
        }

        private int connectDevType = default(int);

        [DataMember]
        public int ConnectDevType
        {
            get { return connectDevType; }
            set { connectDevType = value; }
        }

        private int pid = default(int);

        [DataMember]
        public int PID
        {
            get { return pid; }
            set { pid = value; }
        }

        private string arrowColorShow = default(string);

        [DataMember]
        public string ArrowColorShow
        {
            get { return arrowColorShow; }
            set { arrowColorShow = value; }
        }

        private string arrowAspectShow = default(string);

        [DataMember]
        public string ArrowAspectShow
        {
            get { return arrowAspectShow; }
            set { arrowAspectShow = value; }
        }

        private string arrowActionShow = default(string);

        [DataMember]
        public string ArrowActionShow
        {
            get { return arrowActionShow; }
            set { arrowActionShow = value; }
        }

        private string leftShow = default(string);

        [DataMember]
        public string LeftShow
        {
            get { return leftShow; }
            set { leftShow = value; }
        }

        private string rightShow = default(string);

        [DataMember]
        public string RightShow
        {
            get { return rightShow; }
            set { rightShow = value; }
        }

        /// <summary>
        /// ArrowToLeft is an int rather than a bool. Values other than 0 and 1 are therefore
        /// representable, and the class does not restrict them.
        /// </summary>
        private int arrowToLeft = default(int);

        [DataMember]
        public int ArrowToLeft
        {
            get { return arrowToLeft; }
            set { arrowToLeft = value; }
        }

        private int setLedType = default(int);

        [DataMember]
        public int SetLedType
        {
            get { return setLedType; }
            set { setLedType = value; }
        }

        private int ledCommAddr2 = default(int);

        [DataMember]
        public int LedCommAddr2
        {
            get { return ledCommAddr2; }
            set { ledCommAddr2 = value; }
        }

        private int showType = default(int);

        [DataMember]
        public int ShowType
        {
            get { return showType; }
            set { showType = value; }
        }

        /// <summary>
        /// StopSenonds keeps this spelling in both the field and the property, so its contract name
        /// is StopSenonds as written. Like ShowType and MoveSpeed, it defaults to 0.
        /// </summary>
        private int stopSenonds = default(int);

        [DataMember]
        public int StopSenonds
        {
            get { return stopSenonds; }
            set { stopSenonds = value; }
        }

        private int moveSpeed = default(int);

        [DataMember]
        public int MoveSpeed
        {
            get { return moveSpeed; }
            set { moveSpeed = value; }
        }

        /// <summary>
        /// Each display row has a fixed text (FirstRowFixShow, SecondRowFixShow) plus three show
        /// segments. Segments 1 and 2 each carry a SpaceTag string and a SpaceSelect integer, while
        /// segment 3 has text only. The second-row members mirror the first row name for name, with
        /// First replaced by Second.
        /// </summary>
        private string firstRowFixShow = default(string);

        [DataMember]
        public string FirstRowFixShow
        {
            get { return firstRowFixShow; }
            set { firstRowFixShow = value; }
        }

        private string secondRowFixShow = default(string);

        [DataMember]
        public string SecondRowFixShow
        {
            get { return secondRowFixShow; }
            set { secondRowFixShow = value; }
        }

        private string firstShow1 = default(string);

        [DataMember]
        public string FirstShow1
        {
            get { return firstShow1; }
            set { firstShow1 = value; }
        }

        private string firstSpaceTag1 = default(string);

        [DataMember]
        public string FirstSpaceTag1
        {
            get { return firstSpaceTag1; }
            set { firstSpaceTag1 = value; }
        }

        /// <summary>
        /// SpaceSelect members default to 0 and SpaceTag members default to null when not assigned.
        /// </summary>
        private int firstSpaceSelect1 = default(int);

        [DataMember]
        public int FirstSpaceSelect1
        {
            get { return firstSpaceSelect1; }
            set { firstSpaceSelect1 = value; }
        }

        private string firstShow2 = default(string);

        [DataMember]
        public string FirstShow2
        {
            get { return firstShow2; }
            set { firstShow2 = value; }
        }

        private string firstSpaceTag2 = default(string);

        [DataMember]
        public string FirstSpaceTag2
        {
            get { return firstSpaceTag2; }
            set { firstSpaceTag2 = value; }
        }

        private int firstSpaceSelect2 = default(int);

        [DataMember]
        public int FirstSpaceSelect2
        {
            get { return firstSpaceSelect2; }
            set { firstSpaceSelect2 = value; }
        }

        private string firstShow3 = default(string);

        [DataMember]
        public string FirstShow3
        {
            get { return firstShow3; }
            set { firstShow3 = value; }
        }

        private string secondShow1 = default(string);

        [DataMember]
        public string SecondShow1
        {
            get { return secondShow1; }
            set { secondShow1 = value; }
        }

        private string secondSpaceTag1 = default(string);

        [DataMember]
        public string SecondSpaceTag1
        {
            get { return secondSpaceTag1; }
            set { secondSpaceTag1 = value; }
        }

        private int secondSpaceSelect1 = default(int);

        [DataMember]
        public int SecondSpaceSelect1
        {
            get { return secondSpaceSelect1; }
            set { secondSpaceSelect1 = value; }
        }

        private string secondShow2 = default(string);

        [DataMember]
        public string SecondShow2
        {
            get { return secondShow2; }
            set { secondShow2 = value; }
        }

        private string secondSpaceTag2 = default(string);

        [DataMember]
        public string SecondSpaceTag2
        {
            get { return secondSpaceTag2; }
            set { secondSpaceTag2 = value; }
        }

        private int secondSpaceSelect2 = default(int);

        [DataMember]
        public int SecondSpaceSelect2
        {
            get { return secondSpaceSelect2; }
            set { secondSpaceSelect2 = value; }
        }

        private string secondShow3 = default(string);

        [DataMember]
        public string SecondShow3
        {
            get { return secondShow3; }
            set { secondShow3 = value; }
        }

        /// <summary>
        /// LedIp, UserName, Pw and Port hold connection details. Port defaults to 0 and the strings
        /// to null, so a model that was never filled in carries no address.
        /// </summary>
        private string ledIp = default(string);

        [DataMember]
        public string LedIp
        {
            get { return ledIp; }
            set { ledIp = value; }
        }

        private string userName = default(string);

        [DataMember]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// Pw is a [DataMember] like every other property here, so it is written out whenever the
        /// object goes through data-contract serialization. Its private field is likewise included
        /// in binary serialization.
        /// </summary>
        private string pw = default(string);

        [DataMember]
        public string Pw
        {
            get { return pw; }
            set { pw = value; }
        }

        private int port = default(int);

        [DataMember]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// RemainCarNum defaults to 0, so an unset count reads as zero, with no separate marker for
        /// an unknown value.
        /// </summary>
        private int remainCarNum = default(int);

        [DataMember]
        public int RemainCarNum
        {
            get { return remainCarNum; }
            set { remainCarNum = value; }
        }
    }
}
