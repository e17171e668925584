/*
 * Adds a time-limited discount for a licence plate under a given business and one of its discount
 * settings, and returns the new record's id. Request fields are checked first, and each problem
 * returns a failed packet with code 500; only a null Data throws. The business and the
 * business-discount pair must both exist before the insert. Any exception during the lookups or
 * the insert is turned into a 500 response.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.DiscountSet;
using ALROREN.Park.TollData;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
	/// <summary>
	/// 车辆优惠设置
	/// </summary>
	public class LicensePlateDiscountAddHandler : HandlerBase
	{
		public LicensePlateDiscountAddHandler(Service.Configurations.ServiceItemElement config)
			: base(config)
		{

		}

		public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
		{
			ResJsonPacket response = new ResJsonPacket();
			if(req.Data == null)
			{
				throw new Exception("请求参数为空");
			}
			string licensePlate;
			if(req.Data["licensePlate"] != null && req.Data["licensePlate"].ToString() != "")
			{
				licensePlate = req.Data["licensePlate"].ToString();
			}
			else
			{
				return new ResJsonPacket(false, 500, "车牌不能为空");
			}
			//起始时间
			DateTime startTime;
			// An absent or unparsable time is rejected. An empty string fails TryParse in the same
			// way.
			if(req.Data["startTime"] == null || !DateTime.TryParse(req.Data["startTime"].ToString(), out startTime))
			{
				return new ResJsonPacket(false, 500, "起始时间不能为空或无效");
			}
			//结束时间
			DateTime endTime;
			if(req.Data["endTime"] == null || !DateTime.TryParse(req.Data["endTime"].ToString(), out endTime))
			{
				return new ResJsonPacket(false, 500, "结束时间不能为空或无效");
			}

			//商家编号
			int businessId;
			if(req.Data["businessId"] == null || string.IsNullOrEmpty(req.Data["businessId"].ToString()) || !int.TryParse(req.Data["businessId"].ToString(), out businessId))
			{
				return new ResJsonPacket(false, 500, "商家编号不能为空或者无效");
			}

			//消费折扣设置的优惠编号
			int discountId;
			// This id is checked below together with businessId, so the discount must belong to
			// that business.
			if(req.Data["discountId"] == null || string.IsNullOrEmpty(req.Data["discountId"].ToString()) || !int.TryParse(req.Data["discountId"].ToString(), out discountId))
			{
				return new ResJsonPacket(false, 500, "消费折扣设置的优惠编号不能为空或者无效");
			}

			// name, mobile and comment are optional and become empty strings when absent.
			string name = "";
			if(req.Data["name"] != null && req.Data["name"].ToString() != "")
			{
				name = req.Data["name"].ToString();
			}

			string mobile = "";
			if(req.Data["mobile"] != null && req.Data["mobile"].ToString() != "")
			{
				mobile = req.Data["mobile"].ToString();
			}

			string comment = "";
			if(req.Data["comment"] != null && req.Data["comment"].ToString() != "")
			{
				comment = req.Data["comment"].ToString();
			}

			// The end must be strictly later than the start, so 10:00 to 10:00 is rejected as well
			// as 10:00 to 09:00.
			if(DateTime.Compare(endTime, startTime) < 0 || endTime == startTime)
			{
				return new ResJsonPacket(false, 500, "起始时间必须小于结束时间");
			}

			ParkFactory pf = new ParkFactory();
			try
			{
				ITollDataService tollDataService = pf.GetService<ITollDataService>();
				IBusinessSetService businessService = pf.GetService<IBusinessSetService>();
				IDiscountSetService discountService = pf.GetService<IDiscountSetService>();

				if(businessService.GetBusinessSet(businessId) == null)
				{
					return new ResJsonPacket(false, 500, "商家编号在系统中不存在，请检查输入参数");
				}

				if(discountService.GetDiscountSet(businessId, discountId) == null)
				{
					return new ResJsonPacket(false, 500, string.Format("商家【{0}】的消费折扣设置的优惠编号【{1}】不存在", businessId, discountId));
				}

				// A positive return is taken as the new record's id and returned as
				// plateDiscountId. Zero or less is reported as a failure, with Code left as the
				// packet was constructed.
				long result = tollDataService.InsertLicensePlateDiscount(licensePlate, businessId, discountId, startTime, endTime, name, mobile, comment);
				if(result > 0)
				{
					JObject data = new JObject();
					data["plateDiscountId"] = result;

					response.Data = data;
					response.Code = 200;
					response.Status = true;
					response.Message = "添加车牌折扣设置成功";
				}
				else
				{
					response.Status = false;
					response.Message = "数据库插入车牌折扣设置失败";
				}
			}
			catch(Exception ex)
			{
				response.Code = 500;
				response.Status = false;
				response.Message = ex.Message;
			}
			return response;
		}
	}
}
