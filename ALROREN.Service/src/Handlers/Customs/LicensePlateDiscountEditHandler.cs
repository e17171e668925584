/*
 * Edits an existing plate discount record: the record is loaded by plateDiscountId, each optional
 * request field that is present and non-empty overwrites the stored value, and the merged record
 * is checked before being saved. Checks run in a fixed order: the time range first, then the
 * business and the discount under that business must exist, and only then is UpdateParkYcDiscount
 * called. Failures return code-500 packets with a message; an empty Data throws instead of
 * replying.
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
    /// 编辑车牌折扣处理类
    /// </summary>
    public class LicensePlateDiscountEditHandler : HandlerBase
    {
        public LicensePlateDiscountEditHandler(ALROREN.Service.Configurations.ServiceItemElement config)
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

            // Same id parsing as the delete handler: blank or non-integer text returns a 500
            // reply, and an absent key throws.
            if (string.IsNullOrWhiteSpace(req.Data["plateDiscountId"].ToString()) || !int.TryParse(req.Data["plateDiscountId"].ToString(), out plateDiscountId))
            {
                return new ResJsonPacket(false, 500, "车牌折扣设置记录编号不能为空或无效");
            }


            onePlateDiscount = iTollFactory.GetParkYcDiscount(plateDiscountId);

            if (onePlateDiscount == null)
            {
                return new ResJsonPacket(false, 500, "车牌折扣设置记录编号不存在");
            }


            if (req.Data["licensePlate"] != null && req.Data["licensePlate"].ToString() != "")
            {
                onePlateDiscount.LicensePlate = req.Data["licensePlate"].ToString();
            }

            // The time locals start from the stored values so that, when a time is not sent, the
            // range check below uses the stored one.
            DateTime startTime = onePlateDiscount.StartTime;

            if (req.Data["startTime"] != null && DateTime.TryParse(req.Data["startTime"].ToString(), out startTime))
            {
                onePlateDiscount.StartTime = startTime;
            }

            var endTime = onePlateDiscount.EndTime;
            if (req.Data["endTime"] != null && DateTime.TryParse(req.Data["endTime"].ToString(), out endTime))
            {
                onePlateDiscount.EndTime = endTime;
            }

            int businessId = onePlateDiscount.BusinessID;
            // Like the other fields, businessId and discountId are optional: when absent the
            // stored values are kept.
            if (req.Data["businessId"] != null && !string.IsNullOrEmpty(req.Data["businessId"].ToString()) && int.TryParse(req.Data["businessId"].ToString(), out businessId))
            {
                onePlateDiscount.BusinessID = businessId;
            }

            int discountId = onePlateDiscount.DiscountID;
            if (req.Data["discountId"] != null && !string.IsNullOrEmpty(req.Data["discountId"].ToString()) && int.TryParse(req.Data["discountId"].ToString(), out discountId))
            {
                onePlateDiscount.DiscountID = discountId;
            }

            if (req.Data["name"] != null && req.Data["name"].ToString() != "")
            {
                onePlateDiscount.Name = req.Data["name"].ToString();
            }

            if (req.Data["mobile"] != null && req.Data["mobile"].ToString() != "")
            {
                onePlateDiscount.Mobile = req.Data["mobile"].ToString();
            }

            if (req.Data["comment"] != null && req.Data["comment"].ToString() != "")
            {
                onePlateDiscount.Comment = req.Data["comment"].ToString();
            }

            // Equal times are rejected as well as reversed ones: with a stored start of 10:00 and
            // a request sending only endTime 09:00, the check fails and nothing is saved.
            if (DateTime.Compare(endTime, startTime) < 0 || endTime == startTime)
            {
                return new ResJsonPacket(false, 500, "起始时间必须小于结束时间");
            }
                 
            try
            {
                Park.BusinessSet.IBusinessSetService bIBS = bf.GetService<Park.BusinessSet.IBusinessSetService>();
                Park.DiscountSet.IDiscountSetService bIDS = bf.GetService<Park.DiscountSet.IDiscountSetService>();

                // businessId and discountId hold either the request values or the stored ones, so
                // an unchanged pair is re-checked too; the discount is looked up under its
                // business, so a discount id that exists only under another business fails.
                if (bIBS.GetBusinessSet(businessId) == null)
                {
                    return new ResJsonPacket(false, 500, "商家编号在系统中不存在，请检查输入参数");
                }

                if (bIDS.GetDiscountSet(businessId, discountId) == null)
                {
                    return new ResJsonPacket(false, 500, string.Format("商家【{0}】的消费折扣设置的优惠编号【{1}】不存在", businessId, discountId));
                }

                // Only a positive affected-row count counts as success.
                long result = iTollFactory.UpdateParkYcDiscount(onePlateDiscount);

                if (result > 0)
                {
                    resp.Code = 200;
                    resp.Status = true;
                    resp.Message = "修改车牌折扣设置成功";
                }
                else
                {

                    resp.Status = false;
                    resp.Message = "修改车牌折扣设置失败";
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
