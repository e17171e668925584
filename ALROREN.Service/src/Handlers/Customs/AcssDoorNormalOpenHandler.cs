/*
 * Sets a door to normally-open or cancels normally-open. Handle validates controltype, then looks
 * up the door's controller channel and bus address in the database. It picks one of two packet
 * formats from a configured command setting and sends the packet synchronously to that address.
 * GetX2200ReqPackage and GetX55AAReqPackage each turn controltype into a door-state byte and the
 * action text used in the failure message, and Handle only fills in the destination address. Every
 * failure is raised as an exception; success returns Status true and Code 200 with flag 1.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.CardSystem.Server.Packages.Acss;
using TordeNia.Common.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Data;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 门禁常开/取消常开
    /// </summary>
    public class AcssDoorNormalOpenHandler : HandlerBase
    {
        /// <summary>
        /// 管理基础信息业务处理类
        /// </summary>
        /// <param name="config"></param>
        public AcssDoorNormalOpenHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 重写业务处理方法
        /// </summary>
        /// <param name="req">请求JSON数据包</param>
        /// <returns>响应JSON数据包</returns>
		public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket ret = new ResJsonPacket();

            // controltype must be present and parse as an integer here. Whether it is 0 or 1 is
            // only checked later, inside the package builders, after the database query has
            // already run.
            int controltype = -1;
            if (req.Data["controltype"] == null || req.Data["controltype"].ToString() == "")
            {
                throw new Exception("门禁控制类型参数为空");
            }
            if (!int.TryParse(req.Data["controltype"].ToString(), out controltype))
            {
                throw new Exception("门禁控制类型参数错误");
            }

            // Both filters are optional: an empty controllerno or doorno matches every row, but
            // only the first row returned is used. Channel is doorno minus one, so door 1 becomes
            // channel 0. Addr combines the main controller and controller addresses: main address
            // 5 with controller address 2 gives 5 + 2*4096 = 8197. Without a main controller, Addr
            // is the controller address alone.
            string sql = string.Format(@"select a.controllerno,a.doorno,b.FullName as doorname,a.roomid,a.bdid,a.doorno -1 as Channel,EnableIBMS,
                    (case when d.Address is not null then d.Address+c.Address*4096 else c.Address end) Addr
                from Acss_DoorSet a
                left join Pub_UptownStruct b on a.RoomID=b.AutoID
                left join Acss_Controller c on a.controllerno=c.ControllerNo
                left join Acss_MainCtrl d on d.MainCtrlNo=c.MainCtrlNo
                where a.RoomID>0
                    and ('{0}'='' or a.controllerno='{0}')
                    and ('{1}'='' or a.doorno='{1}')", TSqlBuilder.GetValue4SqlServer(req.Data["controllerno"].ToString()),
            TSqlBuilder.GetValue4SqlServer(req.Data["doorno"].ToString()));
            
            DbContext dc = new DbContext(ConfigurationManager.AppSettings["DBConnection"]);
            DataTable tb = dc.QueryTable(sql);
            // No row, or a NULL Channel or Addr (for example when no controller row joins), is
            // reported as a missing controller or reader.
            if (tb != null && tb.Rows.Count > 0
                && tb.Rows[0]["Channel"] != DBNull.Value
                && tb.Rows[0]["Addr"] != DBNull.Value)
            {
                // Doors in IBMS mode are refused before any packet is built.
                if (tb.Rows[0]["EnableIBMS"] != DBNull.Value && Convert.ToBoolean(tb.Rows[0]["EnableIBMS"]))
                {
                    throw new Exception(string.Format("门点已启用IBMS模式，不能{0}", controltype == 0 ? "设置门禁常开" : "取消门禁常开"));
                }

                // Convert.ToByte and Convert.ToUInt16 throw OverflowException when Channel is
                // negative (door number 0) or Addr is above 65535.
                Byte channel = Convert.ToByte(tb.Rows[0]["Channel"]);
                UInt16 destAddr = Convert.ToUInt16(tb.Rows[0]["Addr"]);

                ReqPackage reqpackage = null;
                string msg = "";

                // Only the exact string "0x2200" selects the X2200 format; any other value,
                // including null, uses X55AA.
                if ("0x2200".Equals(ALROREN.Center.Comm.ReadDbSet.AcssDoorCtrlCmd))
                {
                    reqpackage = GetX2200ReqPackage(controltype, channel, out msg);
                }
                else
                {
                    reqpackage = GetX55AAReqPackage(controltype, channel, out msg);
                } 

                reqpackage.DestAddr = destAddr;

                // A null reply counts as failure, and the exception text is msg plus "失败", e.g.
                // "设置门禁常开失败".
                Package recv = reqpackage.SyncSend();
                if (recv == null)
                    throw new Exception(msg + "失败");

                ret.Status = true;
                ret.Code = 200;
                JObject jo = new JObject();
                jo["flag"] = 1;
                jo["memo"] = string.Empty;
                ret.Data = jo;
            }
            else
            {
                throw new Exception("门控制器或读头号不存在");
            }

            return ret;
        }

        /// <summary>
        /// 获取X2200请求数据包
        /// </summary>
        /// <param name="controltype"></param>
        /// <param name="channel"></param>
        /// <param name="msg">响应错误信息</param>
        /// <returns></returns>
        private ReqPackage GetX2200ReqPackage(int controltype, byte channel, out string msg)
        {
            // Only controltype 0 and 1 are accepted; any other value throws before msg is used.
            // The channel is stored as DoorNo unchanged.
            X2200ReqPackage reqpackage = new X2200ReqPackage();
            if (0 == controltype)
            {
                //常开，取自车道控制器通讯协议-V2.3.0\0 用户协议.h中
                reqpackage.DoorState = 0x02;
                msg = "设置门禁常开"; 
            }
            else if (1 == controltype)
            {
                //常闭，取自车道控制器通讯协议-V2.3.0\0 用户协议.h中
                reqpackage.DoorState = 0x0F;
                msg = "取消门禁常开"; 
            }
            else
            {
                throw new Exception("门禁控制类型参数无效");
            }
            reqpackage.DoorNo = channel;

            return reqpackage;
        }


        /// <summary>
        /// 获取X55AA请求数据包
        /// </summary>
        /// <param name="controltype"></param>
        /// <param name="channel"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private ReqPackage GetX55AAReqPackage(int controltype, byte channel, out string msg)
        {
            // Same mapping as the X2200 builder, except that setting normally-open uses a
            // different state byte in this format; the cancel byte is the same.
            X55AAReqPackage reqpackage = new X55AAReqPackage();
            if (0 == controltype)
            {
                //常开，取自车道控制器通讯协议-V3.5.3.0\ZUP协议命令定义.h中
                reqpackage.DoorState = 0x55;
                msg = "设置门禁常开"; 
            }
            else if (1 == controltype)
            {
                //常闭，取自车道控制器通讯协议-V3.5.3.0\ZUP协议命令定义.h中
                reqpackage.DoorState = 0x0F;
                msg = "取消门禁常开";
            }
            else
            {
                throw new Exception("门禁控制类型参数无效");
            }
            reqpackage.DoorNo = channel;

            return reqpackage;
        }

    }
}
