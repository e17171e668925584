/*
 * State of one space's indicator light, given as an int code keyed by the light's number.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 车位红绿灯状态
    /// </summary>
    [Serializable]
    public class PLS_ParkingLightInfo
    {
        public string ParkingLightNo { get; set; }
        public int LightStatus { get; set; }
    }
}
