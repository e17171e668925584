/*
 * Handles a request to open or close one access-control door point. It checks the request fields,
 * looks up the door's controller row in the database, and sends the command by one of two routes.
 * When the controller's company name is "WG", it uses WGPacketShort commands. Otherwise it uses a
 * ReqPackage whose format is chosen by ReadDbSet.AcssDoorCtrlCmd. Failures while sending are
 * caught, so the outcome always comes back as ctrlResult "1" or "0" inside a 200 response.
 * Validation and lookup failures are thrown out of Handle instead.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.CardSystem.Server.Packages.Acss;
using TordeNia.Common.Data;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 门禁IBMS控制
    /// </summary>
    public class AcssDoorIbmsControlHandler : HandlerBase
    {
        /// <summary>
        /// 检测门禁状态等待时间（秒）
        /// </summary>
        public static int WaitDoorStatusTime
        {
            // Reads the value from configuration only on first use and caches it. A missing,
            // unparsable or negative setting falls back to 2 seconds, and that fallback is cached
            // as well.
            get
            {
                if (_waitDoorStatusTime >= 0) return _waitDoorStatusTime;
                try
                {
                    _waitDoorStatusTime = int.Parse(tordenia.os.Util.Config.Get("WaitDoorStatusTime"));
                }
                catch (Exception) { }
                if (_waitDoorStatusTime < 0) _waitDoorStatusTime = 2;
                return _waitDoorStatusTime;
            }
        }
        /// <summary>
        /// -1 marks "not loaded yet"; any value of 0 or more is treated as already cached.
        /// </summary>
        private static int _waitDoorStatusTime = -1;


        /// <summary>
        /// 初始化门禁IBMS控制的新实例
        /// </summary>
        /// <param name="config">配置信息</param>
        public AcssDoorIbmsControlHandler(Configurations.ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 处理请求信息
        /// </summary>
        /// <param name="req">请求数据包</param>
        /// <returns>响应数据包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resPack = new ResJsonPacket();

            int doorno = 0;
            // The controller number is only checked for being non-empty and is used as a string,
            // while doorno and controltype must also parse as integers.
            if (req.Data["controllerno"] == null || req.Data["controllerno"].ToString() == "")
            {
                throw new Exception("控制器编号为空");
            }
            if (req.Data["doorno"] == null || req.Data["doorno"].ToString() == "")
            {
                throw new Exception("读头号为空");
            }
            if (!int.TryParse(req.Data["doorno"].ToString(), out doorno))
            {
                throw new Exception("读头号无效");
            }
            int controltype = -1;
            if (req.Data["controltype"] == null || req.Data["controltype"].ToString() == "")
            {
                throw new Exception("控制方式为空");
            }
            if (!int.TryParse(req.Data["controltype"].ToString(), out controltype))
            {
                throw new Exception("控制方式无效");
            }
            string controllerNo = req.Data["controllerno"].ToString();

            // Any control type other than 0 is labelled as closing here. The WG route likewise
            // treats every nonzero value as close, but the generic packet builders accept only 0
            // and 1.
            string ctrlType = controltype == 0 ? "开门" : "关门";

            //读取门禁控制器信息
            string sqlText = string.Format(@"select a.controllerno,a.doorno,b.FullName as doorname,a.roomid,a.bdid,
                    a.EnableIBMS,c.CompanyName,c.Remark,c.Channel as IPAddress,c.OpenDelay,
                    (case when d.Address is not null then d.Address+c.Address*4096 else c.Address end) Addr
                from Acss_DoorSet a
                left join Pub_UptownStruct b on a.RoomID=b.AutoID
                left join Acss_Controller c on a.controllerno=c.ControllerNo
                left join Acss_MainCtrl d on d.MainCtrlNo=c.MainCtrlNo
                where a.RoomID>0 and a.controllerno='{0}' and a.doorno={1}",
                ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(controllerNo), doorno);
            // The query keeps only doors with RoomID > 0. Addr combines addresses: with a main
            // controller it is main address + controller address × 4096 (e.g. 3 + 2 × 4096 =
            // 8195); without one it is the controller address alone.
            var dbc = new DbContext(ConfigurationManager.AppSettings["DBConnection"]);
            var dt = dbc.QueryTable(sqlText);
            // Only the first row is used. A missing row, a null IP address (the Channel column) or
            // a null Addr all end in the "does not exist" exception below.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["IPAddress"] != DBNull.Value
                && dt.Rows[0]["Addr"] != DBNull.Value)
            {
                // A null EnableIBMS counts as disabled.
                if (dt.Rows[0]["EnableIBMS"] == DBNull.Value || !Convert.ToBoolean(dt.Rows[0]["EnableIBMS"]))
                {
                    throw new Exception(string.Format("门点未启用IBMS模式，不能{0}", ctrlType));
                }
                string brand = Convert.ToString(dt.Rows[0]["CompanyName"]);
                string remark = Convert.ToString(dt.Rows[0]["Remark"]);
                // Convert.ToUInt16 throws OverflowException when Addr exceeds 65535, and because
                // this runs before the try block, that exception leaves Handle.
                ushort destAddr = Convert.ToUInt16(dt.Rows[0]["Addr"]);
                string ip = Convert.ToString(dt.Rows[0]["IPAddress"]);
                int isOk = 1;
                // The time is taken before sending, so ctrlTime reports when the command was
                // issued, not when the controller answered.
                DateTime dtc = DateTime.Now;
                try
                {
                    // The brand match is exact and case-sensitive, and the Remark column is passed
                    // to the WG route as the device serial number.
                    if ("WG".Equals(brand))
                    {
                        int openDelay = 0;
                        if (dt.Rows[0]["OpenDelay"] != DBNull.Value)
                            openDelay = Convert.ToInt32(dt.Rows[0]["OpenDelay"]);

                        if (!WgControlDoor(remark, ip, doorno, controltype, openDelay))
                        {
                            isOk = 0;
                        }
                    }
                    else
                    {
                        // Door numbers 1–4 become channels 0–3.
                        if (!ControlDoor(destAddr, (byte)(doorno - 1), controltype))
                        {
                            isOk = 0;
                            Logger.GetRoot().Error(string.Format("{0}失败:controllerno={1},doorNo={2},ip={3}。", ctrlType,
                                controllerNo, doorno, ip));
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Exceptions from either route become a failed result rather than being
                    // rethrown. These include the invalid-control-type exception from the packet
                    // builders and serial-number parse errors.
                    isOk = 0;
                    Logger.GetRoot().Error(string.Format("{0}失败:controllerno={1},doorNo={2},ip={3}。", ctrlType,
                                controllerNo, doorno, ip), exp);
                }

                // Status and Code only say the request was processed. The control outcome is
                // carried by ctrlResult and Message; for example, a failed open gives ctrlResult
                // "0" and a message saying the state does not match.
                resPack.Status = true;
                resPack.Message = string.Format("{0}{1},与门点状态{2}一致", ctrlType,
                    isOk == 1 ? "成功" : "失败", isOk == 1 ? "" : "不");
                resPack.Code = 200;
                JObject obj = new JObject();
                obj["ctrlResult"] = isOk.ToString();
                obj["ctrlTime"] = dtc.ToString("yyyy-MM-dd HH:mm:ss.fff");
                resPack.Data = obj;
                return resPack;
            }
            else
            {
                throw new Exception("控制器或读头号不存在");
            }
        }

        #region 通用方式

        //控制门禁（目的，读头号(0-3)，1：开门，3：关门）
        //（其它控制，5：门常开（自动），6：门常闭（自动），7：门常开（禁用），8：门常闭（禁用），9：解除锁定，10：进入消防）
        private bool ControlDoor(ushort destAddr, byte channel, int controltype)
        {
            ReqPackage reqPak = null;
            // The packet format is chosen globally: only the exact string "0x2200" selects the
            // 2200 format, and any other setting falls back to 55AA.
            if ("0x2200".Equals(ReadDbSet.AcssDoorCtrlCmd))
                reqPak = GetX2200ReqPackage(channel, controltype);
            else
                reqPak = GetX55AAReqPackage(channel, controltype);
            reqPak.DestAddr = destAddr;
            // Success only means some response package came back; its contents are not inspected.
            Package resPak = reqPak.SyncSend();
            return resPak != null;
        }
        //按2200新型协议组包
        private ReqPackage GetX2200ReqPackage(byte channel, int controltype)
        {
            // Maps control type 0 to DoorState 0x01 and type 1 to 0x03. Any other type throws, and
            // Handle turns that into a failed result.
            X2200ReqPackage reqPak = new X2200ReqPackage();
            if (0 == controltype)
            {
                reqPak.DoorState = 0x01;
            }
            else if (1 == controltype)
            {
                reqPak.DoorState = 0x03;
            }
            else
            {
                throw new Exception("控制方式无效");
            }
            reqPak.DoorNo = channel;
            return reqPak;
        }
        //按55AA旧型协议组包
        private ReqPackage GetX55AAReqPackage(byte channel, int controltype)
        {
            // Uses the same control-type mapping and door channel as GetX2200ReqPackage, but in
            // the 55AA packet class.
            X55AAReqPackage reqPak = new X55AAReqPackage();
            if (0 == controltype)
            {
                reqPak.DoorState = 0x01;
            }
            else if (1 == controltype)
            {
                reqPak.DoorState = 0x03;
            }
            else
            {
                throw new Exception("控制方式无效");
            }
            reqPak.DoorNo = channel;
            return reqPak;
        }

        #endregion

        #region 维根控制器

        /// <summary>
        /// Type 0 sends a remote-open command. Every other type sets the door's control mode to 3,
        /// using the door point's OpenDelay as the delay.
        /// </summary>
        private bool WgControlDoor(string sn, string ip, int doorno, int controltype, int opendelay)
        {
            if (controltype == 0)
                return WgRemoteOpen(sn, ip, doorno);
            else
                return WgSetDoorState(sn, ip, doorno, 3, opendelay);
        }

        /*************************************************************
         * 远程开门：1门远程开指令，其他均为2门远程开指令 
         * ***********************************************************/
        private bool WgRemoteOpen(string sn, string ip, int doorno)
        {
            int iRes = 0;
            bool isOpen = false;
            WGPacketShort send = new WGPacketShort();
            // sn must be a decimal number; an empty or non-numeric Remark throws here, and Handle
            // catches it.
            send.iDevSn = Convert.ToInt64(sn);
            send.IP = ip;
            send.Reset();
            send.functionID = 0x40;        //开门指令
            // The serial's first digit decides how the door is encoded in data[0]. For '1', doors
            // 1 and 2 give 1; for '2', doors 1–2 give 1 and doors 3–4 give 2; for '4', the door
            // number is sent as it is. Other combinations do not set data[0] here.
            if (sn[0] == '1')
            {
                if (doorno == 1 || doorno == 2)
                    send.data[0] = 1;
            }
            else//2开头或4开头两（四）门模式-开1门|2门|3门|4门
            {
                //2通道或4通道
                if (sn[0] == '2')//2门车控验证双门权限掩码
                {
                    if (doorno == 1 || doorno == 2)
                        send.data[0] = 1; //1|2门
                    else if (doorno == 3 || doorno == 4)
                        send.data[0] = 2; //3|4门
                }
                else if (sn[0] == '4')
                {
                    send.data[0] = (byte)doorno;//当普通使用(1|2|3|4);//上位机需要传4（0x40）	
                }
            }
            // A positive return from run means a reply arrived, and byte 8 of that reply must
            // equal 1 for the open to count as successful.
            iRes = send.run();
            if (iRes > 0)
            {
                if (send.recv[8] == 1)
                {
                    Logger.GetRoot().Info(string.Format("远程开门成功:sn={0},ip={1},doorno={2}", sn, ip, doorno));
                    isOpen = true;
                }
                else
                    Logger.GetRoot().Error(string.Format("远程开门失败:sn={0},ip={1},doorno={2}", sn, ip, doorno));
            }
            else
                Logger.GetRoot().Error(string.Format("未收到控制器应答，远程开门失败:sn={0},ip={1},doorno={2}", sn, ip, doorno));

            // Closed after either logged outcome, before the result is returned.
            send.close();

            return isOpen;
        }

        /*************************************************************
         * 设置门禁状态： 
         * 设置为控制器控制，3s延时动作	
         * 控制方式；0，保持原状态，1：常开，2：常闭；3：在线控制
         * 设置1路门： a0536401，控制方式；3，延时3s,0000746e 
         * 设置2路门： a0536402，控制方式；3，延时3s，0000746e 
         * 设置3路门： a0536403，控制方式；3，延时3s，0000746e 
         * 设置4路门： a0536404，控制方式；3，延时3s，0000746e 
         * 设置同时1，2路门： a0536401，控制方式；3，延时3s，3030746e 
         * 设置同时3，4路门： a0536403，控制方式；3，延时3s，3030746e
         * ***********************************************************/
        private bool WgSetDoorState(string sn, string ip, int doorno, int controltype, int opendelay)
        {
            int iRes = -1;
            bool isSet = false;
            WGPacketShort send = new WGPacketShort();
            send.iDevSn = Convert.ToInt64(sn);
            send.IP = ip;
            send.Reset();
            send.functionID = 0x80;        //门禁参数设置	
            if (sn[0] == '1')
            {
                if (doorno == 1 || doorno == 2)
                    send.data[0] = 1;
            }
            else//2开头或4开头两（四）门模式-开1门|2门|3门|4门
            {
                //2通道或4通道
                if (sn[0] == '2')//2门车控验证双门权限掩码
                {
                    if (doorno == 1 || doorno == 2)
                        send.data[0] = 1; //1|2门
                    else if (doorno == 3 || doorno == 4)
                        send.data[0] = 2; //3|4门
                }
                else if (sn[0] == '4')
                {
                    // Door selection follows the same first-digit rule as WgRemoteOpen.
                    send.data[0] = (byte)doorno;//当普通使用(1|2|3|4);//上位机需要传4（0x40）	
                }
            }
            //控制方式；			
            send.data[1] = (byte)controltype;
            // Only the low byte of opendelay is sent, so 300 would go out as 44.
            send.data[2] = (byte)opendelay;
            iRes = send.run();
            if (iRes > 0)
            {
                string ctlmodetxt = "";
                // Byte 9 of the reply is the mode the controller reports; it is used only for the
                // log text.
                if (send.recv[9] == 1)
                    ctlmodetxt = "常开";
                else if (send.recv[9] == 2)
                    ctlmodetxt = "常闭";
                else
                    ctlmodetxt = "在线控制";

                bool isSucc = true;
                // The setting counts as successful only if the reply echoes the three request
                // bytes (door, mode, delay) at recv[8..10]; for example, sending 1, 3, 5 needs 1,
                // 3, 5 back in those positions.
                for (int i = 0; i < 3; i++)
                {
                    if (send.data[i] != send.recv[8 + i])
                    {
                        isSucc = false;
                        break;
                    }
                }
                if (isSucc)
                {
                    Logger.GetRoot().Info(string.Format("门禁{4}设置成功:sn={0},ip={1},门号={2},开门延时={3}",
                            sn, ip, send.recv[8], send.recv[10], ctlmodetxt));
                    isSet = true;
                }
                else
                {
                    Logger.GetRoot().Error(string.Format("门禁{3}设置失败:sn={0},ip={1},门号={2}",
                            sn, ip, send.recv[8], ctlmodetxt));
                }
            }
            else
                Logger.GetRoot().Error(string.Format("未收到控制器应答，门禁设置失败:sn={0},ip={1},doorno={2}",
                    sn, ip, doorno));

            send.close();

            return isSet;
        }
        #endregion
    }
}
