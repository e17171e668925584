/*
 * Builds the payload for a Jalvora monthly-card charge record from this payment, turning numbers
 * and dates into strings. The parking lot ID and name come from the caller, and the other fields
 * come from this object or are fixed values.
 */
using tordenia.os.Custom.Jalvora;

namespace ALROREN.Park.MCardCharge
{
    public partial class MonthlyPaymentModel
    {
        public JalvoraMCardChargeModel ToJalvoraMCardCharge(string parkId,string parkName)
        {
            // Dates use yyyy-MM-dd, and a missing StartDateTime gives "". Amounts use two
            // decimals, so a Price of 150 becomes "150.00". GroupID 7 gives CustomType "0" and
            // GroupID "7", while GroupID 0 gives CustomType "1" and an empty GroupID. A null or
            // empty LicensePlates array still reports a CarNumCount of "1"; three plates report
            // "3".
            return new JalvoraMCardChargeModel
            {
                CarNum = LicensePlate,
                CustomType = (GroupID > 0 ? "0":"1"),
                ParkId = parkId,
                ParkName = parkName,
                StartTime = !StartDateTime.HasValue?"": StartDateTime.Value.ToString("yyyy-MM-dd"),
                EndTime = CurExpiry.ToString("yyyy-MM-dd"),
                CarNumCount = (LicensePlates == null || LicensePlates.Length <= 0) ? "1" : LicensePlates.Length.ToString(),
                CustomName = GroupName,
                CardType = "2",//四川的
                PushPlaceNum = Berth.ToString(),
                Money = Price.ToString("F2"),
                PushNum = PayMonth.ToString("F0"),
                CarList = LicensePlates,
                Type = "0",
                Account = OperNo,
                ShouldMoney = Receivable.ToString("F2"),
                RealMoney = Paicl.ToString("F2"),
                GroupID = GroupID==0?"":GroupID.ToString(),
                CompanyName = CompanyName
            };
        }
    }
}
