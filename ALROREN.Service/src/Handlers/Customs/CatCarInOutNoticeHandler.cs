/*
 * Receives a vehicle entry or exit notice, copies its fields into a ParkInOutInfo together with
 * the branch key from configuration section "c", and converts any given image to a Base64 string.
 * AfterHandle then forwards the record to one of two services chosen by ReadDbSet.CustomerCode,
 * and the notifier methods write the outcome into the response packet. On the NoticeAlrator path
 * the record is pushed at once, while its image goes onto a static queue that one background
 * thread drains, so the response returns before the image is sent. The queue and the thread are
 * static and shared by every handler instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using tordenia.os.Custom.Alrator;
using tordenia.os.Custom.JalneRel;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;
using AlratorCarRecord = tordenia.os.Custom.Alrator.AlratorCarRecord;
using Logger = ALROREN.Center.Comm.Logger;

namespace ALROREN.Service.Handlers.Customs
{    
    public class CatCarInOutNoticeHandler : HandlerBase
    {
        public CatCarInOutNoticeHandler(Configurations.ServiceItemElement config) : base(config)
        {
        }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req) {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            // The response starts as code 200 and success; only the notifier methods lower it to
            // 521 on failure, so an unmatched customer code returns success with no message.
            ResJsonPacket ret = new ResJsonPacket();
            ret.Code = 200;
            ret.Status = true;                         
            ALROREN.Center.Configurations.CenterSection section = ConfigurationManager.GetSection("c") as ALROREN.Center.Configurations.CenterSection;
            ParkInOutInfo parkInOutInfo = new ParkInOutInfo();
            parkInOutInfo.ServiceKey = section.Branch.PrivateKey;
            // Each of these keys must be present in Data, because ToString is called directly on
            // the indexer result.
            parkInOutInfo.DeviceID = req.Data["deviceID"].ToString();
            parkInOutInfo.ControllerNo = req.Data["controllerNo"].ToString();
            parkInOutInfo.FullName = req.Data["fullName"].ToString();
            parkInOutInfo.InOut = req.Data["inOut"].ToString();
            parkInOutInfo.PlateNo = req.Data["plateNo"].ToString();
            parkInOutInfo.PlateColor = req.Data["plateColor"].ToString();
            parkInOutInfo.Time = req.Data["time"].ToString();
            parkInOutInfo.Image = req.Data["image"].ToString();
            // A non-empty image value is passed to FileUtil.ImageToBase64String and replaced by
            // its result; an empty value is sent on unchanged.
            if (!string.IsNullOrEmpty(parkInOutInfo.Image))
            {
                try
                {
                    parkInOutInfo.Image = FileUtil.ImageToBase64String(parkInOutInfo.Image);
                }
                catch(Exception ex)
                {
                    Logger.GetRoot().Error("车辆图片无法读取",ex);
                    // A failed image read is rethrown rather than turned into a 521 packet, so the
                    // whole request fails and no notification is sent.
                    throw new Exception("车辆图片无法读取");
                }
            }
            if (ret.Status)
            {
                AfterHandle(section.Branch.No, parkInOutInfo, ret);
            }
            return ret;
        }

        /// <summary>
        /// Dispatches on the configured customer code; any code other than the two cases does
        /// nothing and leaves the response untouched.
        /// </summary>
        private void AfterHandle(string branchNo,ParkInOutInfo parkInOutInfo, ResJsonPacket ret)
        {
            string customerCode = ReadDbSet.CustomerCode;
            switch (customerCode)
            {
                case "jalnerel":
                    NoticeJalneRel(parkInOutInfo, ret);
                    break;
                case "renrevel":
                    NoticeAlrator(branchNo,parkInOutInfo, ret);
                    break;
            }
        }

        /// <summary>
        /// 通知预约系统
        /// </summary>
        /// <param name="parkInOutInfo"></param>
        public static void NoticeJalneRel(ParkInOutInfo parkInOutInfo, ResJsonPacket ret)
        {
            // Any exception from the service lookup or the call is caught and reported the same
            // way as a refused notice: code 521, status false, the error text as message.
            try
            {
                JalneRelService ser = ObjectFactory.GetService<JalneRelService>();
                ResResult res = ser.NoticeCarInOut(parkInOutInfo);
                if (res.Success)
                {
                    ret.Message = "通知车牌识别结果成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("通知车牌识别结果时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// Shared between NoticeAlrator, which enqueues, and NoticeAlratorImage, which dequeues;
        /// every access locks on the queue object itself.
        /// </summary>
        private static Queue<AlratorParkInOutImage> _alratorImageQueue = new Queue<AlratorParkInOutImage>();
        /// <summary>
        /// Created lazily on the first successful push and never replaced afterwards.
        /// </summary>
        private static Thread _alratorImageThread = null;

        /// <summary>
        /// 通知市场系统
        /// </summary>
        /// <param name="parkInOutInfo"></param>
        public static void NoticeAlrator(string branchNo, ParkInOutInfo parkInOutInfo, ResJsonPacket ret)
            {
            try
            {
                //推送车辆进出信息时对图片信息做特殊处理
                AlratorCarRecord carRecord = AlratorCarRecord.From(branchNo, parkInOutInfo);
                // The original image name is kept for the image item, while the record itself is
                // sent with a fresh 32-character GUID string with hyphens removed.
                string carRecordImageName = carRecord.ImageName;
                carRecord.ImageName = Guid.NewGuid().ToString().Replace("-", "");

                //推送车辆进出信息
                AlratorService ser = ObjectFactory.GetService<AlratorService>();
                ResResult res = null;
                // An InOutType of "1" is sent as an entry; any other value, including null, is
                // sent as an exit.
                if (carRecord.InOutType == "1")
                {
                    res = ser.PushParkIn(tordenia.os.Util.Config.Get("system.appKey"), carRecord);
                }
                else
                {
                    res = ser.PushParkOut(tordenia.os.Util.Config.Get("system.appKey"), carRecord);
                }
                if (res.Success)
                {
                    ret.Message = "通知车牌识别结果成功";
                    //推送进出场图片信息入队列
                    lock (_alratorImageQueue)
                    {
                        // The image is queued only after the entry or exit push succeeded, paired
                        // with the original image name saved above.
                        _alratorImageQueue.Enqueue(AlratorParkInOutImage.From(carRecord, carRecordImageName));
                    }
                    //推送进出场图片信息
                    if (_alratorImageThread == null)
                    {
                        _alratorImageThread = new Thread(NoticeAlratorImage);
                        // As a background thread it does not keep the process alive when the
                        // service stops.
                        _alratorImageThread.IsBackground = true;
                        _alratorImageThread.Start();
                    }
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("通知车牌识别结果时出现错误", ex);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = ex.Message;
            }
        }

        /// <summary>
        /// 通知市场系统车辆进出场图片信息
        /// </summary>
        public static void NoticeAlratorImage()
        {
            // Runs forever on the background thread: take one item under the lock, send it outside
            // the lock, and poll once a second while the queue is empty.
            string appKey = tordenia.os.Util.Config.Get("system.appKey");
            while (true)
            {
                try
                {
                    //推送进出场图片信息
                    AlratorParkInOutImage carRecordImage = null;
                    lock (_alratorImageQueue)
                    {
                        if (_alratorImageQueue.Count > 0)
                        {
                            // The lock is held only for the dequeue, so the slow service call
                            // never blocks NoticeAlrator from enqueuing.
                            carRecordImage = _alratorImageQueue.Dequeue();
                        }
                    }
                    if (carRecordImage == null)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    AlratorService ser = ObjectFactory.GetService<AlratorService>();
                    ResResult res = ser.PushParkInOutImage(appKey, carRecordImage);
                    //推送进出场图片信息失败时5秒后重试
                    if (!res.Success)
                    {
                        // After a failed send, the same item is sent once more five seconds later,
                        // and the loop then moves on to the next item; it is not put back on the
                        // queue.
                        Logger.GetRoot().Error(string.Format("推送车辆进出场图片信息失败，准备5秒后重试：{0}", carRecordImage.Plate));
                        Thread.Sleep(5000);
                        ser.PushParkInOutImage(appKey, carRecordImage);
                    }
                }
                catch (ThreadAbortException)
                {
                    // An aborted thread ends the loop here; any other exception is logged and the
                    // loop continues, dropping the item that was being sent.
                    return;
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("推送车辆进出场图片信息到青禾农批市场时出现错误", ex);
                }
            }
        }
    }
}
