/*
 * Response package for command 0x5015 that exposes a four-byte Data payload as status fields, one
 * byte each for camera, gate, gate limit and gate sensing, plus a query timestamp.
 */
using TordeNia.CardSystem.Server.Packages;
using System;
using g = System.Collections.Generic;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// X5015 设备运行状态查询响应包
    /// </summary>
    public class X5015ResPackage : ResPackage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public X5015ResPackage()
        {
            Command = 0x5015;
            this.ReqRes = 0x00;
            // Data starts as four zero bytes. The status getters read indexes 0 to 3, so a payload
            // shorter than four bytes makes them throw.
            this.Data = new byte[4];
        }

        /// <summary>
        /// 查询时间
        /// </summary>
        public String queryTime
        {
            get
            {
                // The timestamp is taken from the local clock on each read, not from the packet.
                // This empty setter, like the others, discards any assigned value.
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set { }
        }

        /// <summary>
        /// 相机设备的工作状态
        /// </summary>
        public byte camStatus
        {
            get
            {
                return this.Data[0];
            }
            set { }
        }

        /// <summary>
        /// 道闸设备的运行状态
        /// </summary>
        public byte gateStatus
        {
            get
            {
                return this.Data[1];
            }
            set { }
        }

        /// <summary>
        /// 道闸限位设备的限位状态
        /// </summary>
        public byte gateLimitState
        {
            get
            {
                return this.Data[2];
            }
            set { }
        }

        /// <summary>
        /// 道闸设备的感应状态
        /// </summary>
        public byte gateSensingState
        {
            get
            {
                return this.Data[3];
            }
            set { }
        }
    }
}
