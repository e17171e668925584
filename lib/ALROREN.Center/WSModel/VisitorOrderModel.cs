/*
 * Visitor appointment submitted to the platform. It holds the visitor's identity and photos, the
 * host, an optional car plate used when VisitByCar is set, and the validity window from UsefulDate
 * to ExpireDate.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 访客预约单 (提交到车安通)
    /// </summary>
    [Serializable]
    public class VisitorOrderModel
    {
        public int AreaID { get; set; }
        public string VisitorName { get; set; }
        public int VisitorSex { get; set; }
        public string VisitorPhone { get; set; }
        public int VisitorIdentityType { get; set; }
        public string VisitorIdentityNo { get; set; }
        public string VisitorIdentityPhoto { get; set; }
        public string VisitorFacePhoto { get; set; }
        public string VisitorWorkUnit { get; set; }
        public string VisitedName { get; set; }
        public string VisitedPhone { get; set; }
        public int VisitedCellID { get; set; }
        public int VisitedCompanyID { get; set; }
        public bool VisitByCar { get; set; }
        public string LicensePlate { get; set; }
        public string Aim { get; set; }
        public DateTime UsefulDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public string Remark { get; set; }
    }
}
