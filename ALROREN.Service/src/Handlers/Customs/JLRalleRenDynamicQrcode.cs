/*
 * Plain data shapes: a request naming a lane and an integer type, and a reply with a code, a lane
 * QR code string and a message.
 */
namespace ALROREN.Service.Handlers.Customs
{


  public class RallerenQueryDynamicQrcodeRequset
  {
    public string laneId { get; set; }
    public int type { get; set; }

  }
  public class RallerenQueryDynamicQrcode
  {
    public int Code { get; set; }
    public string LaneQrcode { get; set; }
    public string Msg { get; set; }

    public RallerenQueryDynamicQrcode()
    {

    }

    /// <summary>
    /// Sets only Code and Msg, so LaneQrcode stays null.
    /// </summary>
    public RallerenQueryDynamicQrcode(int code, string msg)
    {
      Code = code;
      Msg = msg;
    }
  }
}
