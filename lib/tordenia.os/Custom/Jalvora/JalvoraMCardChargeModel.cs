/*
 * Data holder for a monthly card payment report. Every value, including money amounts, times and
 * counts, is kept as a string, and the plates are held in a string array.
 */
namespace tordenia.os.Custom.Jalvora
{
    /// <summary>
    /// 月卡缴费上报数据 (各字段为文本)
    /// </summary>
    public class JalvoraMCardChargeModel
    {
        public string Account { get; set; }
        public string CardType { get; set; }
        public string[] CarList { get; set; }
        public string CarNum { get; set; }
        public string CarNumCount { get; set; }
        public string CompanyName { get; set; }
        public string CustomName { get; set; }
        public string CustomType { get; set; }
        public string EndTime { get; set; }
        public string GroupID { get; set; }
        public string Money { get; set; }
        public string ParkId { get; set; }
        public string ParkName { get; set; }
        public string PushNum { get; set; }
        public string PushPlaceNum { get; set; }
        public string RealMoney { get; set; }
        public string ShouldMoney { get; set; }
        public string StartTime { get; set; }
        public string Type { get; set; }
    }
}
