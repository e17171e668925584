/*
 * Request for an online monthly-card payment. The car, contact, and chosen tariff are identified
 * by TariffID, with TariffName included alongside it.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 月卡线上缴费申请
    /// </summary>
    [Serializable]
    public class MonthlyCardOnlinePayModel
    {
        public int AutoId { get; set; }
        public DateTime CDateTime { get; set; }
        public string LicensePlate { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public int Status { get; set; }
        public int TariffID { get; set; }
        public string TariffName { get; set; }
    }
}
