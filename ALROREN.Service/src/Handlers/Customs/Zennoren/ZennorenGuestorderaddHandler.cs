/*
 * Records a visitor car booking through IBookingOrderService. It requires id, licenseplate,
 * starttime and endtime, and takes lgp, pjp and sfmf as optional. The response starts as success
 * and is switched to code 500, with the error message, when the booking fails or any step inside
 * the try throws. Missing required fields throw before that point and reach the caller.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Park;
using ALROREN.Park.BookingOrder;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Handlers.Customs.Zennoren {
	public class ZennorenGuestorderaddHandler : HandlerBase {
		public ZennorenGuestorderaddHandler(Configurations.ServiceItemElement config) : base(config) { }
		public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
		{
			#region 校验参数
      string Lgp = "";
      string Pjp = "";
			string id = "";
			string licenseplate = "";
			string starttime = "";
			string endtime = "";

      string Sfmf = "";
			#endregion

			ResJsonPacket response = new ResJsonPacket();
			response.Code = 200;
			response.Status = true;
			if (req.Data["id"] == null || req.Data["id"].ToString() == "")
			{
				throw new Exception("id为空");
			}
			id = req.Data["id"].ToString();

      if (req.Data["lgp"] != null && req.Data["lgp"].ToString() != "")
      {
        Lgp = req.Data["lgp"].ToString();
      }

      if (req.Data["pjp"] != null && req.Data["pjp"].ToString() != "")
      {
        Pjp = req.Data["pjp"].ToString();
      }

			if (req.Data["licenseplate"] == null || req.Data["licenseplate"].ToString() == "")
			{
				throw new Exception("车牌号码为空");
			}
			licenseplate = req.Data["licenseplate"].ToString();

			if (req.Data["starttime"] == null || req.Data["starttime"].ToString() == "")
			{
				throw new Exception("开始时间为空");
			}
			starttime = req.Data["starttime"].ToString();

			if (req.Data["endtime"] == null || req.Data["endtime"].ToString() == "")
			{
				throw new Exception("结束时间为空");
			}
			endtime = req.Data["endtime"].ToString();

      if (req.Data["sfmf"] != null && req.Data["sfmf"].ToString() != "")
      {
        Sfmf = req.Data["sfmf"].ToString();
      }

			try
			{
        using (ParkFactory pf = new ParkFactory())
        {
          // The owner name is Lgp when non-blank, otherwise Pjp, which may itself be empty. The
          // booking type is 1 when Sfmf is non-blank and not equal to 否, and 2 when Sfmf is absent
          // or 否.
          string CarowerName = string.IsNullOrWhiteSpace(Lgp) ? Pjp : Lgp;

          //预约类型//-1=> 系统未知 1=>绿色通道；2=>内部车辆；3=>小区住户固定车辆；4=>访客车辆
          int type = (!string.IsNullOrWhiteSpace(Sfmf) && Sfmf != "否") ? 1 : 2;

          IBookingOrderService bookService = pf.GetService<IBookingOrderService>();
          // The times are converted only here, so an unparsable value throws FormatException and
          // becomes a 500. Their order is not checked. A blank order id from AddOrder counts as
          // failure.
          if (string.IsNullOrWhiteSpace(bookService.AddOrder(id, licenseplate, Convert.ToDateTime(starttime), Convert.ToDateTime(endtime), type, CarowerName)))
          {
            throw new Exception("访客登记失败！");
          }
        }
			}
			catch (Exception ex)
			{
				Logger.GetRoot().Error("示例大学访客登记时出现错误。", ex);
				response.Code = 500;
				response.Status = false;
				response.Message = ex.Message;
			}
			return response;
		}
	}

}
