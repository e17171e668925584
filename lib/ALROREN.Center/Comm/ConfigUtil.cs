using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 程序配置 (appSettings)
    /// </summary>
    public static class ConfigUtil
    {
        /// <summary>
        /// appSettings 中的配置项
        /// </summary>
        public static string Get(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 车安通的车场编号 (CatAreaID)，未配置或非数字时为 0
        /// </summary>
        public static int CatAreaID
        {
            get { return GetInt("CatAreaID", 0); }
        }

        /// <summary>
        /// 是否接入车安通 (CatEnabled)
        /// </summary>
        public static bool CatEnabled
        {
            get { return GetFlag("CatEnabled"); }
        }

        /// <summary>
        /// 停车场是否已升级为分组设备 (HasGroupDev = 1/true)
        /// </summary>
        public static bool HasGroupDev
        {
            get { return GetFlag("HasGroupDev"); }
        }

        /// <summary>
        /// 有卡车辆 (月卡、储值卡) 不计临时停车费 (NotAllowChargeCarCalc = 1/true)
        /// </summary>
        public static bool NotAllowChargeCarCalc
        {
            get { return GetFlag("NotAllowChargeCarCalc"); }
        }

        /// <summary>
        /// 访客登记是否需要受访者审批 (NeedApproveOnRegisterGuest = 1/true)
        /// </summary>
        public static bool NeedApproveOnRegisterGuest
        {
            get { return GetFlag("NeedApproveOnRegisterGuest"); }
        }

        /// <summary>
        /// 访客登记同时有人脸照片与证件照片时下发哪张 (0 证件照片，1 人脸照片)，未配置时为 1
        /// </summary>
        public static int DownloadPictureTypeOnRegisterGuest
        {
            get { return GetInt("DownloadPictureTypeOnRegisterGuest", 1); }
        }

        /// <summary>
        /// 访客登记时是否以人脸照片作为证件照片 (FaceAsIdentityPhotoOnRegisterGuest = 1/true)
        /// </summary>
        public static bool FaceAsIdentityPhotoOnRegisterGuest
        {
            get { return GetFlag("FaceAsIdentityPhotoOnRegisterGuest"); }
        }

        /// <summary>
        /// 内存溢出时的处理 (由程序的启动设置: 重启程序)
        /// </summary>
        public static EventHandler OutOfMemoryExceptionHandler { get; set; }

        /// <summary>
        /// 一卡通系统类型 (SystemType，1: CS，2: BS)，未配置或非数字时为 1
        /// </summary>
        public static int SystemType
        {
            get { return GetInt("SystemType", 1); }
        }

        /// <summary>
        /// 是否推送车位占用信息到百度地图 (EnableBaiduMap = 1/true)
        /// </summary>
        public static bool EnableBaiduMap
        {
            get { return GetFlag("EnableBaiduMap"); }
        }

        /// <summary>
        /// 订单号前缀 (OrderPre，未配置时为 ALROREN；订单号的前两位与其前两位比较)
        /// </summary>
        public static string OrderPre
        {
            get
            {
                string value = Get("OrderPre");
                value = string.IsNullOrEmpty(value) ? "ALROREN" : value;
                return value.Length > 2 ? value.Substring(0, 2) : value;
            }
        }

        /// <summary>
        /// 是否只上传本车场前缀 (OrderPre) 的订单 (OnlyUploadSpecificOrderPre = 1/true)
        /// </summary>
        public static bool OnlyUploadSpecificOrderPre
        {
            get { return GetFlag("OnlyUploadSpecificOrderPre"); }
        }

        /// <summary>
        /// 请求流水号: 当前时间 (yyyyMMddHHmmss) 接本进程内的 4 位序号
        /// </summary>
        public static long GenerateRequestSn()
        {
            return long.Parse(DateTime.Now.ToString("yyyyMMddHHmmss") + SeqNo);
        }

        private static int _seqNo;

        /// <summary>
        /// 本进程内递增的 4 位序号 (0000-9999 循环)，用于拼接请求流水号
        /// </summary>
        public static string SeqNo
        {
            get { return ((System.Threading.Interlocked.Increment(ref _seqNo) & int.MaxValue) % 10000).ToString("D4"); }
        }

        private static bool GetFlag(string key)
        {
            return "true".Equals(Get(key), StringComparison.OrdinalIgnoreCase) || "1".Equals(Get(key));
        }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Get(key), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 测试模式 (WorkMode=1) 下的支付金额
        /// </summary>
        public static decimal TestAmount
        {
            get
            {
                decimal value;
                return decimal.TryParse(Get("TestAmount"), System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0.01M;
            }
        }

        /// <summary>
        /// 是否检查重复缴费
        /// </summary>
        public static bool CheckRepeatParkPay
        {
            get { return GetFlag("CheckRepeatParkPay"); }
        }

        /// <summary>
        /// 重复缴费检查的时间范围 (分钟)
        /// </summary>
        public static int CheckRepeatParkPayTime
        {
            get { return GetInt("CheckRepeatParkPayTime", 5); }
        }

        /// <summary>
        /// 自动退款前的等待时间 (秒)
        /// </summary>
        public static int AutoRefundTime
        {
            get { return GetInt("AutoRefundTime", 60); }
        }

        /// <summary>
        /// 同步下发控制机数据包 (SyncSendInit) 的本地端口 (appSettings LocalPort4SyncSendInit), 0 为任意空闲端口
        /// </summary>
        public static int LocalPort4SyncSendInit
        {
            get { return GetInt("LocalPort4SyncSendInit", 0); }
        }

        private static int _lastLocalPortOnSyncSend;

        /// <summary>
        /// 下发 LED、语音、对讲、抓拍等数据包的本地端口 (appSettings LocalPortOnSyncSend): 一个端口, 或端口范围
        /// "起-止" (每次取下一个, 循环使用); 0 或不设为任意空闲端口
        /// </summary>
        public static int GetLocalPortOnSyncSend()
        {
            string value = Get("LocalPortOnSyncSend");
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            string[] range = value.Split('-');
            int first, last;
            if (!int.TryParse(range[0].Trim(), out first) || first < 0)
            {
                return 0;
            }
            if (range.Length < 2 || !int.TryParse(range[1].Trim(), out last) || last <= first)
            {
                return first;
            }
            int next = System.Threading.Interlocked.Increment(ref _lastLocalPortOnSyncSend) & int.MaxValue;
            return first + next % (last - first + 1);
        }

        /// <summary>
        /// 配置文件的 appSettings 中没有 key 时添加该项 (默认值), 说明作为注释写在它前面
        /// </summary>
        /// <param name="appSettings">appSettings 节点</param>
        /// <param name="addNodes">appSettings 中已有的 add 节点</param>
        /// <returns>是否添加了</returns>
        public static bool ValidateItem(XElement appSettings, IEnumerable<XElement> addNodes, string key, string defaultValue, string description)
        {
            if (addNodes.Any(i => (string)i.Attribute("key") == key))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(description))
            {
                appSettings.Add(new XComment(description));
            }
            appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", defaultValue ?? string.Empty)));
            return true;
        }

        /// <summary>
        /// 配置文件的 jobs 中没有名为 name 的计划任务时添加该任务, 说明作为注释写在它前面
        /// </summary>
        /// <param name="jobs">jobs 节点</param>
        /// <param name="addNodes">jobs 中已有的 add 节点</param>
        /// <param name="type">任务类 ("类全名,程序集")</param>
        /// <param name="enable">"true" 或 "false"</param>
        /// <param name="args">任务参数 (JSON)</param>
        /// <returns>是否添加了</returns>
        public static bool ValidateJob(XElement jobs, IEnumerable<XElement> addNodes, string name, string type, string enable, string args, string description)
        {
            if (addNodes.Any(i => (string)i.Attribute("name") == name))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(description))
            {
                jobs.Add(new XComment(description));
            }
            jobs.Add(new XElement("add", new XAttribute("name", name), new XAttribute("type", type ?? string.Empty),
                new XAttribute("enable", enable ?? "false"), new XAttribute("args", args ?? "{}")));
            return true;
        }
    }
}
