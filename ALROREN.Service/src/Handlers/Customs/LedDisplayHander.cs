/*
 * Validates a request for a guidance LED screen and forwards the arrow and text settings to the
 * file web service's UpdateLed. Either ledName or ledNo must be given, arrowDirection and
 * arrowToLeft are required, and the two text fields default to empty strings. Input checks throw
 * before the try block. Failures while building the model or calling the service are caught,
 * logged and returned as an InternalServerError response carrying the exception message.
 */
using System;

using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using tordenia.os.Util;
using ALROREN.Pub.Card;
using ALROREN.Park.Car;
using ALROREN.Park;

namespace ALROREN.Service.Handlers.Customs
{    
    public class LedDisplayHander:HandlerBase
    {
        public LedDisplayHander(ServiceItemElement config) : base(config) { }
        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();
            // Starts as Ok; only the catch block below changes it.
            resp.Code = (int)HttpStatusCode.Ok;
            string ledName = "";
            string ledNo = "";
            int arrowAspect;
            int arrowToLeft;
            string leftShow = "";
            string rightShow ="";
            Center.WSProxy.FileWebServices.IFileWebServices fileWebService = Center.WSProxy.WSProxyFactory.GetFileWebService();
            Center.WSModel.ResBaseModel resBaseModel = new Center.WSModel.ResBaseModel();
            if (req.Data["ledName"] != null && req.Data["ledName"].ToString() != "")
            {
                ledName = req.Data["ledName"].ToString();
            }
            if (req.Data["ledNo"] != null && req.Data["ledNo"].ToString() != "")
            {
                ledNo = req.Data["ledNo"].ToString();
            }
            // One identifier is enough; when both are given, both are passed on.
            if (String.IsNullOrEmpty(ledName) && String.IsNullOrEmpty(ledNo))
            {
                throw new Exception("显示屏编号和显示屏名称必须输入其中一个");
            }
            if (req.Data["arrowDirection"] == null || req.Data["arrowDirection"].ToString() == "")
            {
                throw new Exception("箭头方向控制为空");
            }
            // Only the exact text "0xFF" maps to 255. Other values go through Int32.Parse, so
            // "0xff" or "FF" throw a FormatException here, outside the try block, and reach the
            // caller uncaught. arrowToLeft below follows the same rule.
            if (req.Data["arrowDirection"].ToString() == "0xFF")//定义为常亮
            {
                arrowAspect = 255;
            }
            else
            {
                arrowAspect = Int32.Parse(req.Data["arrowDirection"].ToString());
            }

            if (req.Data["arrowToLeft"] == null || req.Data["arrowToLeft"].ToString() == "")
            {
                throw new Exception("箭头距离左侧的位置无效");
            }
            if (req.Data["arrowToLeft"].ToString() == "0xFF")//定义为自动
            {
                arrowToLeft = 255;
            }
            else
            {
                arrowToLeft = Int32.Parse(req.Data["arrowToLeft"].ToString());
            }
            if (req.Data["leftShow"] != null && req.Data["leftShow"].ToString() != "")
            {
                leftShow = req.Data["leftShow"].ToString();
            }
            if (req.Data["rightShow"] != null && req.Data["rightShow"].ToString() != "")
            {
                rightShow = req.Data["rightShow"].ToString();
            }

            try
            {
                Park.Led.LedModel ledModel = new Park.Led.LedModel();
                ledModel.LedNo = ledNo;
                ledModel.LedName = ledName;
                ledModel.ArrowAspect = arrowAspect;
                // ArrowAction is chosen from the aspect: 0–3 gives 0, 4–7 gives 1, and any other
                // value, such as 255, leaves it unset.
                if (arrowAspect >= 0 && arrowAspect <= 3)//闪烁
                {
                    ledModel.ArrowAction = 0;
                }
                else if (arrowAspect >= 4 && arrowAspect <= 7)//常亮
                {
                    ledModel.ArrowAction = 1;
                }
                ledModel.ArrowColor = 0;
                ledModel.MoveSpeed = 0;
                ledModel.ArrowToLeft = arrowToLeft;
                ledModel.LeftShow = leftShow;
                ledModel.RightShow = rightShow;
                //调用 一卡通接口 进行车位引导的数据下发
                resBaseModel = fileWebService.UpdateLed(ledModel.ArrowAspect,
                    ledModel.LedName, ledModel.LedNo, ledModel.ArrowToLeft, ledModel.LeftShow, ledModel.RightShow);
                // A null reply and a ResStatus other than 1 are both turned into exceptions, so
                // the catch below reports them like any other service error.
                if (resBaseModel == null)
                {
                    throw new Exception("一卡通接口调用车位引导接口失败");
                }
                if (resBaseModel.ResStatus != 1)
                {
                    throw new Exception("文件服务中数据下发失败");
                }
                resp.Status = true;
            }
            catch (Exception ex)
            {
                resp.Code = (int)HttpStatusCode.InternalServerError;
                resp.Message = ex.Message;
                Logger.GetRoot().Error("更新车位状态时出现错误。", ex);
            }          
            return resp;
        }
    }
}
