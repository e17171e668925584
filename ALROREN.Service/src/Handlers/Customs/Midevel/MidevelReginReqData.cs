/*
 * Carries one vehicle entry's plate, entry time, device id, device name and entry picture as
 * strings.
 */
namespace ALROREN.Service.Handlers.Customs.Midevel
{
    public class MidevelReginReqData
    {
        public string licensePlate { get; set; }
        public string inTime { get; set; }
        public string devId { get; set; }
        public string devName { get; set; }
        public string inPic { get; set; }
        public MidevelReginReqData()
        {}
    }
}
