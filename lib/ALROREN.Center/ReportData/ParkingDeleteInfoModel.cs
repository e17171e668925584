/*
 * One deleted in-lot vehicle record, reported to the service center. ReportDataService fills it by
 * matching property names, so renaming a property here silently drops that value during
 * conversion.
 */
using System;

namespace ALROREN.Center.ReportData
{
    /// <summary>
    /// 场内车列表删除信息 (上报服务中心); 属性名与车场的删除记录 JSON 相同
    /// </summary>
    [Serializable]
    public class ParkingDeleteInfoModel
    {
        public string cardInID { get; set; }
        public string inLicensePlate { get; set; }
        public string inDateTime { get; set; }
        public string photo_In { get; set; }
        public string controllerName { get; set; }
        public string deleteTime { get; set; }
        public string deleteOperator { get; set; }
        public string remark { get; set; }
    }
}
