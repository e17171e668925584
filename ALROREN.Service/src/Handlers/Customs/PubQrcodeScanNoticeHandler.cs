/*
 * Records a QR code scan notice for a device and, for one partner code, forwards it to a remote
 * service. The request's qrcodeType and noticeDeviceId are checked, then saved as a cloud async
 * notice of type 2 through the service from PubFactory. AfterHandle runs only after a successful
 * save, and it may change the packet that is returned.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using tordenia.os.Custom.Welvavel;
using tordenia.os.Util;
using ALROREN.Pub;
using ALROREN.Pub.CloudAsyncNotice;
using log4net;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 二维码扫码通知处理器
    /// </summary>
    public class PubQrcodeScanNoticeHandler : HandlerBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config"></param>
        public PubQrcodeScanNoticeHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            int qrcodeType = 0;
            string noticeDeviceId = null;

            //二维码类型参数
            if (req.Data["qrcodeType"] == null || req.Data["qrcodeType"].ToString() == ""
                || (!int.TryParse(req.Data["qrcodeType"].ToString(), out qrcodeType)))
            {
                throw new Exception("二维码类型无效");
            }

            //通知设备ID参数
            if (req.Data["noticeDeviceId"] == null || req.Data["noticeDeviceId"].ToString() == "")
            {
                throw new Exception("通知设备ID为空");
            }
            noticeDeviceId = req.Data["noticeDeviceId"].ToString();

            var svcFactory = new PubFactory();

            //实例化返回对象
            var ret = new ResJsonPacket();

            /*
             *  保存云盒异步通知记录
             */
            var noticeModel = new CloudAsyncNoticeModel();
            // The device ID is the notice key and the QR code type, as text, is the content. For
            // example, type 7 on device D saves key D, notice type 2 and content "7".
            noticeModel.NoticeKey = noticeDeviceId;
            noticeModel.NoticeType = 2; //通知类型：1：地感，2：二维码扫描
            noticeModel.NoticeContent = qrcodeType.ToString();
            try
            {
                var cloudAsyncNoticeSvc = svcFactory.GetService<ICloudAsyncNoticeService>();
                cloudAsyncNoticeSvc.AddCloudAsyncNotice(noticeModel);
                ret.Code = 200;
                ret.Status = true;
            }
            catch (Exception ex)
            {
                ALROREN.Center.Comm.Logger.GetRoot().Error(string.Format("保存二维码扫码通知【通知设备ID={0}】时出现错误", noticeDeviceId), ex);
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }

            // A failed save skips the follow-up, so no remote notice is sent for a scan that was
            // not recorded.
            if (ret.Status)
            {
                //处理完响应客户端之后，额外的后续处理
                AfterHandle(qrcodeType, noticeDeviceId, ret);
            }

            return ret;
        }



        #region 处理完响应客户端之后，额外的后续处理

        /// <summary>
        /// 处理完响应客户端之后，额外的后续处理
        /// </summary>
        /// <param name="qrcodeType"></param>
        /// <param name="noticeDeviceId"></param>
        /// <param name="ret"></param>
        private void AfterHandle(int qrcodeType, string noticeDeviceId, ResJsonPacket ret)
        {
            // The customer code switch takes no action for any value, so only the partner code
            // below can trigger work.
            switch (ReadDbSet.CustomerCode)
            {
                case "Welvavel":
                    //暂无
                    break;
                default:
                    break;
            }

            switch (ReadDbSet.PartnerCode)
            {
                case "Welvavel":
                    // Only qrcodeType 7 under the matching partner code triggers the remote
                    // notice. Other types or partners leave the packet unchanged.
                    if (qrcodeType == 7)
                    {
                        //若是预约缴费二维码类型，需要与aibee联通通知服务器，注意这个是异步通知，所以不需要等待返回结果
                        NoticeWelvavel(noticeDeviceId, ret);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 与aibee联通通知服务器
        /// </summary>
        /// <param name="noticeDeviceId"></param>
        /// <param name="ret"></param>
        public static void NoticeWelvavel(string noticeDeviceId, ResJsonPacket ret)
        {
            // This call runs before Handle returns, so the client's reply waits for the remote
            // service.
            try
            {
                //该操作是耗时操作，会卡住不少时间
                var welvavelSvc = ObjectFactory.GetService<WelvavelService>();
                var svcRet = welvavelSvc.NoticeQrcodeScan(noticeDeviceId);
                if (svcRet.Success)
                {
                    ret.Message = "二维码扫码通知成功";//目前这个返回后台云盒是没意义的，请勿修改
                }
                else
                {
                    // A rejected or failed remote notice turns the already successful packet into
                    // Code 521 with Status false, even though the notice record was saved.
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = svcRet.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                tordenia.os.Util.Logger.GetRoot().Error("二维码扫码通知给Aibee服务器时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        #endregion

    }
}
