/*
 * A snapshot of one parking space's occupancy, filled by a single constructor call and sent as the
 * space member of BaiduMapService's push.
 */
using System;

namespace tordenia.os.Custom.Baidu
{
    /// <summary>
    /// 推送到百度地图的停车位占用信息
    /// </summary>
    public class BaiduParkLotStatus
    {
        public BaiduParkLotStatus(string parkLotName, string floorName, int status, DateTime updateDate, int spaceType,
            string parkLotNo, string licensePlate, string imgUrl)
        {
            ParkLotName = parkLotName;
            FloorName = floorName;
            Status = status;
            // The time is stored preformatted as yyyy-MM-dd HH:mm:ss text, so the body carries it
            // as a string; the other arguments are copied unchanged.
            UpdateTime = updateDate.ToString("yyyy-MM-dd HH:mm:ss");
            SpaceType = spaceType;
            ParkLotNo = parkLotNo;
            LicensePlate = licensePlate;
            ImgUrl = imgUrl;
        }

        public string ParkLotName { get; set; }
        public string FloorName { get; set; }
        /// <summary>
        /// 占用状态 (0 空闲，1 占用)
        /// </summary>
        public int Status { get; set; }
        public string UpdateTime { get; set; }
        /// <summary>
        /// 车位类型 (0 普通)
        /// </summary>
        public int SpaceType { get; set; }
        public string ParkLotNo { get; set; }
        public string LicensePlate { get; set; }
        public string ImgUrl { get; set; }
    }
}
