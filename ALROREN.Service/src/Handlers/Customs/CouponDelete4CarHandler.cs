/*
 * Removes a coupon from a vehicle identified by its plate. It validates credentialType, credential
 * and barcode in the request data, then asks the toll data service to delete the coupon. The
 * outcome becomes a response packet with code 200 or 500.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using ALROREN.Park.TollData;

namespace ALROREN.Service.Handlers.Customs
{
    public class CouponDelete4CarHandler : HandlerBase
    {
        public CouponDelete4CarHandler(ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// 处理数据的方法
        /// </summary>
        /// <param name="req">请求</param>
        /// <returns></returns>
        public override JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {

            // These validation failures throw to the caller instead of producing a 500 packet,
            // because they happen before the try block.
            if (req.Data == null)
                throw new Exception("参数为空");

            string credential = null;
            string barcode = null;

            if (req.Data["credentialType"] == null || req.Data["credentialType"].ToString() == "")
                throw new Exception("凭证类型为空");

            // Only type "1" (plate) is accepted; any other type is rejected even when credential
            // and barcode are present.
            if (req.Data["credentialType"].ToString() != "1")
                throw new Exception("目前仅支持凭证类型(1:车牌)");

            if (req.Data["credential"] == null || req.Data["credential"].ToString() == "")
                throw new Exception("车牌号为空");
            credential = req.Data["credential"].ToString();

            if (req.Data["barcode"] == null || req.Data["barcode"].ToString() == "")
                throw new Exception("条码号为空");
            barcode = req.Data["barcode"].ToString();

            //保存失效结果
            int result = 0;

            //执行返回信息
            ResJsonPacket ret = new ResJsonPacket();

            var parkFactory = new ParkFactory();
            var tollDataService = parkFactory.GetService<ITollDataService>();

            try
            {
                // A result of 0 is treated as nothing deleted; the exception thrown here is caught
                // below, so its message reaches the response.
                result = tollDataService.DeleteCoupon4LicensePlate(credential, barcode);
                //如果失败，抛出异常
                if(result==0)
                {
                    throw new Exception("车辆不存在优惠券，或优惠券已被使用无法删除。");
                }

                ret.Status = true;
                ret.Code = 200;

            }
            catch(Exception ex)
            {
                ret.Code = 500;
                ret.Message = ex.Message;

                // The log entry records the plate and barcode but not the exception, whose message
                // goes only into the response.
                Logger.GetRoot().Error(String.Format("为车辆删除优惠券【{0},{1}】时出现错误：", credential, barcode));
            }

            return ret;
        }
    }
}
