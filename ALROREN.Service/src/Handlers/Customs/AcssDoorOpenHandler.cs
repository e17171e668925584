/*
 * Handles a remote door-open request using only the first row of the query result. It rejects an
 * empty result or a row whose N falls outside StartDate..ExpiryDate, applies an extra check for
 * the XMWA customer code, then opens the door and answers with a success packet holding flag 1.
 * Each row picks one of two ways to open: rows whose CompanyName is "WG" go through a
 * WGPacketShort exchange keyed by serial number and IP, and all other rows send a
 * SimpleReqPackage. After a successful open, SnapFace may capture a face image and record the
 * pass, and errors inside its try blocks are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Service.Configurations;
using ALROREN.Service.Utils;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using ALROREN.Acss.Controller;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Pub;
using ALROREN.Pub.Face;
using ALROREN.Pub.Card;
using Newtonsoft.Json;

namespace ALROREN.Service.Handlers.Customs
{
    public class AcssDoorOpenHandler : SqlHandlerBase
    {

        public AcssDoorOpenHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// Any exception thrown here or in DoOpenDoor ends the request with its message, so the
        /// success packet is built only after the door has opened.
        /// </summary>
        protected override JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            if (list.Count() == 0)
            {
                throw new Exception("没有权限开门");
            }

            // Only the first row is used; any further rows are ignored.
            var items = list.First();
            // The bounds are inclusive: N equal to StartDate or ExpiryDate passes, and only a
            // value strictly outside them is rejected.
            if (items.StartDate > items.N || items.N > items.ExpiryDate)
            {
                throw new Exception("卡片超出有效期范围");
            }

            // The customer code is upper-cased, so "xmwa" also matches. For that customer the
            // configuration must set EnableIBMS to "1" before the door opens.
            switch (ReadDbSet.CustomerCode.ToUpper())
            {
                case "XMWA":
                    if (ReadDbSet.EnableIBMS == "1")
                    {
                        DoOpenDoor(items);
                    }
                    else
                    {
                        throw new Exception("开门失败.星河客户，未启用IBMS模式");
                    }
                    break;
                default:
                    DoOpenDoor(items);
                    break;
            }

            // Built only after DoOpenDoor returns without throwing; memo is always empty here.
            var res = new ResJsonPacket();
            res.Status = true;
            res.Code = (int)System.Net.HttpStatusCode.OK;

            res.Data = new JObject()
            {
                {"flag", 1},
                {"memo", ""}
            };
            return res;
        }
        protected void DoOpenDoor(dynamic item)
        {
            // Checks the per-row EnableIBMS flag, which is separate from the configuration flag
            // tested in HandleCore.
            if (item.EnableIBMS != null && item.EnableIBMS)
            {
                throw new Exception("门点已启用IBMS模式，不能开门");
            }

            // The WG path reuses Remark as the serial number and Channel as the IP.
            if (item.CompanyName != null && item.CompanyName == "WG")//WG客户，通过考勤机远程开门
            {
                if (!WgRemoteOpen(item.Remark, item.Channel, item.DoorNo))
                {
                    throw new Exception("开门失败");
                }
            }
            else
            {
                // The configured command is parsed as hexadecimal, for example "1A" gives 26.
                ushort cmd = Convert.ToUInt16(ReadDbSet.AcssDoorOpenCmd, 16);
                // The payload is the zero-based door index, so DoorNo 1 sends byte 0.
                byte[] data = new byte[] { (byte)(item.DoorNo - 1) };
                ReqPackage reqPackage = new SimpleReqPackage(cmd, data);
                reqPackage.DestAddr = (ushort)item.Addr;
                // A null response counts as failure. Any non-null response is accepted without
                // checking its contents.
                var response = reqPackage.SyncSend();
                if (null == response)
                {
                    throw new Exception("开门失败");
                }
            }

            // Reached only after either open path succeeds.
            SnapFace(
                                item.VideoControllerNo,
                                item.ControllerNo,
                                item.RoomID,
                                item.DoorNo,
                                item.PasserNo
                            );
        }

        /// <summary>
        /// 远程开门（WG协议）
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        private bool WgRemoteOpen(string sn, string ip, int doorno)
        {
            int ret = 0;
            bool bReturn = false;
            WGPacketShort packet = new WGPacketShort();
            // Convert.ToInt64 throws if sn is not numeric, before any packet is sent.
            packet.iDevSn = Convert.ToInt64(sn);
            packet.IP = ip;
            packet.Reset();
            // The first character of sn decides how doorno maps to data[0]. For '1', doors 1 and 2
            // give 1. For '2', doors 1 and 2 give 1 and doors 3 and 4 give 2. For '4', data[0] is
            // doorno itself, so door 3 gives 3. Other prefixes or doors leave data[0] as Reset
            // left it.
            packet.functionID = 0x40;
            //根据sn组织命令参数
            if (sn[0] == '1')
            {
                if (1 == doorno || 2 == doorno)
                {
                    packet.data[0] = 1;
                }
            }
            else if (sn[0] == '2')
            {
                if (1 == doorno || 2 == doorno)
                {
                    packet.data[0] = 1;
                }
                else if (3 == doorno || 4 == doorno)
                {
                    packet.data[0] = 2;
                }
            }
            else if (sn[0] == '4')
            {
                packet.data[0] = (byte)doorno;
            }

            // A positive return means a reply arrived. Success then depends on byte 8 of the reply
            // being 1.
            ret = packet.run();
            if (ret > 0)
            {
                if (packet.recv[8] == 1)
                {
                    Logger.GetRoot().Info(string.Format("远程开门成功:sn={0},ip={1},doorno={2}", sn, ip, doorno));
                    bReturn = true;
                }
                else
                {
                    Logger.GetRoot().Error(string.Format("远程开门失败:sn={0},ip={1},doorno={2}", sn, ip, doorno));
                }
            }
            else
            {
                Logger.GetRoot().Error(string.Format("未收到控制器应答，远程开门失败:sn={0},ip={1},doorno={2}", sn, ip, doorno));
            }
            // The packet is closed on every path that reaches here, including failure, before the
            // result is returned.
            packet.close();
            return bReturn;
        }

        /// <summary>
        /// 远程开门后触发人脸抓拍
        /// </summary>
        /// <param name="videoControllerNo"></param>
        /// <param name="doorControllerNo"></param>
        /// <param name="roomId"></param>
        /// <param name="doorNo"></param>
        /// <param name="passerNo"></param>
        private void SnapFace(
            string videoControllerNo,
            string doorControllerNo,
            int roomId,
            int doorNo,
            string passerNo
        )
        {
            // When configuration turns snapshots off, nothing is captured and no pass record is
            // written either.
            if (!ReadDbSet.SnapFaceOnRemoteOpen)
            {
                // 开门时不抓拍人脸图片
                return;
            }

            string faceImage = null;
            VideoCtrlModel videoCtrl = null;
            ALROREN.Acss.AcssFactory factory = new ALROREN.Acss.AcssFactory();
            // Snapshot failures are caught here so that the record update below still runs, just
            // without an image.
            try
            {
                if (String.IsNullOrEmpty(videoControllerNo))
                {
                    Logger.GetRoot().Error(string.Format("[{0},{1}]门点未绑定人脸设备，无法抓拍人脸图片", doorControllerNo, doorNo));
                    return;
                }

                // 获取人脸设备信息
                IFaceService faceService = factory.GetFaceService(string.Empty);
                // Looked up through a face service created with an empty vendor; the vendor found
                // here then selects the service that does the capture.
                videoCtrl = faceService.GetVideoCtrl(videoControllerNo);
                if (null == videoCtrl)
                {
                    Logger.GetRoot().Error(string.Format("[{0},{1}]门点绑定的人脸设备[{2}]不存在，无法抓拍人脸图片", doorControllerNo, doorNo, videoControllerNo));
                    return;
                }

                //抓拍人脸图片
                Logger.GetRoot().Info(String.Format("[{0}]正在抓拍人脸图片...", videoCtrl.Address));
                IFaceService snapService = factory.GetFaceService(videoCtrl.Vendor);
                FaceSnapRequest faceSnapRequest = new FaceSnapRequest();
                faceSnapRequest.DeviceID = videoCtrl.DeviceID;
                faceSnapRequest.IP = videoCtrl.Address;
                faceSnapRequest.Port = videoCtrl.PortNo;
                faceSnapRequest.Password = videoCtrl.Password;
                faceSnapRequest.Overall = FaceUtil.SnapFaceOverall;
                FaceSnapResponse faceSnapResponse = snapService.Snap(faceSnapRequest);
                // Only code 0 keeps the image. Any other code leaves faceImage null, so no picture
                // file is saved.
                if (faceSnapResponse.Code == 0)
                {
                    faceImage = faceSnapResponse.FacePic;
                }
            }
            catch (Exception exp)
            {
                // videoCtrl tells the two failure stages apart: it is still null if the lookup
                // failed, and set if the capture failed.
                if (null == videoCtrl)
                {
                    Logger.GetRoot().Error(string.Format("获取[{0},{1}]门点绑定的人脸设备时出现错误：", doorControllerNo, doorNo), exp);
                }
                else
                {
                    Logger.GetRoot().Error(string.Format("[{0}]抓拍人脸图片时出现错误：", videoCtrl.Address), exp);
                }
            }

            // Runs even when capture was skipped or failed, so the record is written with a null
            // memo.
            try
            {
                string memo = null;
                string cardId = null;

                if (!String.IsNullOrEmpty(faceImage))
                {
                    //保存人脸抓拍图片文件
                    memo = FaceUtil.SaveCapturedPicture(doorControllerNo, "", faceImage, DateTime.Now, "_Snap.jpg");
                }

                if (!String.IsNullOrEmpty(passerNo))
                {
                    //获取用户关联的卡号
                    ICardService cardService = factory.GetService<ICardService>();
                    List<CardModel> cards = cardService.GetCardInfosByUserNo(passerNo);
                    if (null != cards && cards.Count > 0)
                    {
                        // When the user has several cards, the first one in the returned list is
                        // used. When the user has none, cardId stays null.
                        cardId = cards[0].CardID;
                    }
                }

                //更新门禁状态、监控状态、插入通行记录
                IControllerService controllerService = factory.GetService<IControllerService>();
                // Failures here are logged and not rethrown, so the caller still reports a
                // successful open.
                controllerService.UpdateRecordState(
                    cardId, doorControllerNo, roomId, doorNo,
                    3, memo, 0
                );
            }
            catch (Exception exp)
            {
                Logger.GetRoot().Error(string.Format("[{0},{1}]更新门禁状态、监控状态、插入通行记录时出现错误：", doorControllerNo, doorNo), exp);
            }
        }
    }
}
