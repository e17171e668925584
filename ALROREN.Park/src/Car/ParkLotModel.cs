/*
 * Carries one parking space's data as a ResultData subtype: its number and name, size, position
 * and rotation, and the map, area and floor it belongs to. Each property only reads and writes its
 * own backing field, with no checks.
 */
using System;
using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// Both attributes apply: DataContractSerializer writes only the [DataMember] properties under
    /// their property names, while [Serializable] binary serialization works on the private fields,
    /// so renaming either kind changes a serialized form.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ParkLotModel : ResultData
    {
        long _seqNo;
        string _parkLotNo;
        int _parkLotHeight;
        int _parkLotWidth;
        int _parkLotX;
        int _parkLotY;
        int _parkLotAngle;
        string _parkLotName;
        string _mapNo;
        string _areaNo;
        int _areaID;
        string _areaName;
        string _floorName;

        [DataMember]
        public long SeqNo { get { return _seqNo; } set { _seqNo = value; } }

        [DataMember]
        public string ParkLotNo { get { return _parkLotNo; } set { _parkLotNo = value; } }

        [DataMember]
        public int ParkLotHeight { get { return _parkLotHeight; } set { _parkLotHeight = value; } }

        [DataMember]
        public int ParkLotWidth { get { return _parkLotWidth; } set { _parkLotWidth = value; } }

        [DataMember]
        public int ParkLotX { get { return _parkLotX; } set { _parkLotX = value; } }

        [DataMember]
        public int ParkLotY { get { return _parkLotY; } set { _parkLotY = value; } }

        [DataMember]
        public int ParkLotAngle { get { return _parkLotAngle; } set { _parkLotAngle = value; } }

        [DataMember]
        public string ParkLotName { get { return _parkLotName; } set { _parkLotName = value; } }

        [DataMember]
        public string MapNo { get { return _mapNo; } set { _mapNo = value; } }

        [DataMember]
        public string AreaNo { get { return _areaNo; } set { _areaNo = value; } }

        [DataMember]
        public int AreaID { get { return _areaID; } set { _areaID = value; } }

        [DataMember]
        public string AreaName { get { return _areaName; } set { _areaName = value; } }

        [DataMember]
        public string FloorName { get { return _floorName; } set { _floorName = value; } }
    }
}
