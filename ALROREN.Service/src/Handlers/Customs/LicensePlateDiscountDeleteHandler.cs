/*
 * Deletes one plate discount record named by plateDiscountId: it parses the id, loads the record
 * through the toll-data service, and deletes by the loaded record's AutoID. Input problems and an
 * unknown record come back as code-500 packets, an empty Data throws instead of replying, and
 * exceptions from the delete become a 500 reply carrying the exception message.
 */
using System;

using TordeNia.CardSystem.Server;
using TordeNia.Common;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.DiscountSet;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 快捷删除车牌折扣设置处理接口
    /// </summary>
    public class LicensePlateDiscountDeleteHandler : HandlerBase
    {
        public LicensePlateDiscountDeleteHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();
            ParkFactory bf = new ParkFactory();
            Park.TollData.ITollDataService iTollFactory = bf.GetService<Park.TollData.ITollDataService>();

            int plateDiscountId;
            ParkYCDiscountModel onePlateDiscount = new ParkYCDiscountModel();

            if (req.Data == null)
            {
                throw new Exception("请求参数为空");
            }

            // An absent plateDiscountId key makes the ToString call throw before either test runs;
            // blank or non-integer text such as "12a" returns a 500 packet.
            if (string.IsNullOrWhiteSpace(req.Data["plateDiscountId"].ToString()) || !int.TryParse(req.Data["plateDiscountId"].ToString(), out plateDiscountId))
            {
                return new ResJsonPacket(false, 500, "车牌折扣设置记录编号不能为空或无效");
            }

            onePlateDiscount = iTollFactory.GetParkYcDiscount(plateDiscountId);

            if (onePlateDiscount == null)
            {
                return new ResJsonPacket(false, 500, "车牌折扣设置记录编号不存在");
            }

            try
            {
                // Deletes by the stored AutoID rather than the raw request value; a positive count
                // means at least one row was removed.
                long result = iTollFactory.DeleteParkYcDiscount(onePlateDiscount.AutoID);

                if (result > 0)
                {
                    resp.Code = 200;
                    resp.Status = true;
                    resp.Message = "删除车牌折扣设置成功";
                }
                else
                {

                    resp.Status = false;
                    resp.Message = "删除车牌折扣设置失败";
                }

            }
            catch (Exception exp)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = exp.Message;
            }


            return resp;
        }
    }
}
