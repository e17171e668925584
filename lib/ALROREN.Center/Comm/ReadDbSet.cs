/*
 * Reads and writes setting rows of Sys_InfoSet, keyed by SysType and ItemName. Each property
 * getter opens a new DbContext on the DBConnection app setting and runs a query, so values are
 * never cached. The exceptions are PartnerCode and PartnerParkCode once they have been set in this
 * process. Text values come back trimmed, and a null result comes back as an empty string. Flags
 * go through IsTrue and numbers through ReadInt, and both treat that empty string as "not set".
 */
using System.Configuration;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 数据库中的系统设置 (表 Sys_InfoSet)，每次读取时查询
    /// </summary>
    public static class ReadDbSet
    {
        private static string Read(string sysType, string itemName)
        {
            // A new context for each call: the connection string is looked up in appSettings every
            // time, and the context is disposed before returning.
            using (var db = new DbContext(ConfigurationManager.AppSettings["DBConnection"]))
            {
                string value = db.GetSingle<string>("select ItemValue from Sys_InfoSet where SysType=@SysType and ItemName=@ItemName",
                    new SqlParameter("@SysType", sysType), new SqlParameter("@ItemName", itemName));
                // When GetSingle yields null the result is an empty string, so callers of Read
                // never see null.
                return value == null ? string.Empty : value.Trim();
            }
        }

        private static void Write(string sysType, string itemName, string value)
        {
            using (var db = new DbContext(ConfigurationManager.AppSettings["DBConnection"]))
            {
                string v = value ?? string.Empty;
                // Acts as an upsert: the row is updated first and inserted only when Excute
                // returns 0 for the update. A null value is stored as an empty string.
                if (db.Excute("update Sys_InfoSet set ItemValue=@ItemValue where SysType=@SysType and ItemName=@ItemName",
                    new SqlParameter("@SysType", sysType), new SqlParameter("@ItemName", itemName), new SqlParameter("@ItemValue", v)) == 0)
                    db.Excute("insert into Sys_InfoSet(SysType,ItemName,ItemValue) values(@SysType,@ItemName,@ItemValue)",
                        new SqlParameter("@SysType", sysType), new SqlParameter("@ItemName", itemName), new SqlParameter("@ItemValue", v));
            }
        }

        private static bool IsTrue(string value)
        {
            // Only "1" or "true" in any letter case count as on; "0", "yes", "on" and the empty
            // string all read as off.
            return value == "1" || "true".Equals(value, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 客户代码
        /// </summary>
        public static string CustomerCode
        {
            get { return Read("System", "CustomerCode"); }
        }

        /// <summary>
        /// 第三方平台的令牌
        /// </summary>
        public static string Token
        {
            get { return Read("System", "Token"); }
            // Token is the only setting in this class that is written back to the database.
            set { Write("System", "Token", value); }
        }

        /// <summary>
        /// 商场编号 (积分)
        /// </summary>
        public static string PlazaId
        {
            get { return Read("System", "PlazaId"); }
        }

        /// <summary>
        /// 商场系统 Web 服务地址
        /// </summary>
        public static string ParkWebService
        {
            get { return Read("System", "ParkWebService"); }
        }

        /// <summary>
        /// 计费时不查临时表
        /// </summary>
        public static bool CalcChargeNoSearchTab
        {
            get { return IsTrue(Read("Parking", "CalcChargeNoSearchTab")); }
        }

        /// <summary>
        /// 提交失败时自动退款
        /// </summary>
        public static bool AutoRefund
        {
            get { return IsTrue(Read("Pay", "AutoRefund")); }
        }

        /// <summary>
        /// Overrides for the whole process; null means the value is read from the database on every
        /// access.
        /// </summary>
        private static string _partnerCode;
        private static string _partnerParkCode;

        /// <summary>
        /// 兼容系统 (合作伙伴) 代码; 本进程中设置过时为设置的值 (已写入数据库的值的副本)
        /// </summary>
        public static string PartnerCode
        {
            // Setting a non-null value fixes the result for this process without calling Write,
            // and setting null brings back the database read.
            get { return _partnerCode ?? Read("System", "PartnerCode"); }
            set { _partnerCode = value; }
        }

        /// <summary>
        /// 兼容系统 (合作伙伴) 的停车场编号; 本进程中设置过时为设置的值 (已写入数据库的值的副本)
        /// </summary>
        public static string PartnerParkCode
        {
            get { return _partnerParkCode ?? Read("System", "PartnerParkCode"); }
            set { _partnerParkCode = value; }
        }

        /// <summary>
        /// 充电车位占位费
        /// </summary>
        public static bool PlaceholderFee
        {
            get { return IsTrue(Read("Parking", "PlaceholderFee")); }
        }

        /// <summary>
        /// 满车位时车位指示灯的颜色 (0 红, 1 绿, 2 蓝, 3 黄; 默认红)
        /// </summary>
        public static int ParkingLightColorOnFullParking
        {
            get { return ReadInt("PLS", "ParkingLightColorOnFullParking", 0); }
        }

        /// <summary>
        /// 空车位时车位指示灯的颜色 (0 红, 1 绿, 2 蓝, 3 黄; 默认绿)
        /// </summary>
        public static int ParkingLightColorOnUnfullParking
        {
            get { return ReadInt("PLS", "ParkingLightColorOnUnfullParking", 1); }
        }

        /// <summary>
        /// 访客滞留时间 (小时，Guest/VisitorRetentionTime)；大于 0 时访客的截止时间须为启用时间加滞留时间，未设置时为 0
        /// </summary>
        public static int VisitorRetentionTime
        {
            get { return ReadInt("Guest", "VisitorRetentionTime", 0); }
        }

        /// <summary>
        /// 默认免费停车时间 (分钟，上传入场记录时交给平台；未设置时为 0)
        /// </summary>
        public static int DefaultChargeFreeTime
        {
            get { return ReadInt("Parking", "DefaultChargeFreeTime", 0); }
        }

        /// <summary>
        /// 是否启用预约 (先离场后付费): 入场时向平台检查车辆规则
        /// </summary>
        public static bool EnabledAfterPay
        {
            get { return IsTrue(Read("System", "EnabledAfterPay")); }
        }

        /// <summary>
        /// Parses the trimmed text from Read, and an empty or non-numeric value yields
        /// defaultValue. For example " 2 " is trimmed to "2" and parsed to 2, while "red" gives the
        /// default, such as 1 for ParkingLightColorOnUnfullParking.
        /// </summary>
        private static int ReadInt(string sysType, string itemName, int defaultValue)
        {
            int value;
            return int.TryParse(Read(sysType, itemName), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 门禁控制 (常开/常闭/IBMS) 命令: "0x2200" 为 X2200 包，否则为 X55AA 包
        /// </summary>
        public static string AcssDoorCtrlCmd
        {
            get { return Read("Acss", "AcssDoorCtrlCmd"); }
        }

        /// <summary>
        /// 门禁远程开门命令 (十六进制，如 0x2100)
        /// </summary>
        public static string AcssDoorOpenCmd
        {
            get { return Read("Acss", "AcssDoorOpenCmd"); }
        }

        /// <summary>
        /// 是否启用 IBMS 模式 ("1" 为启用)
        /// </summary>
        public static string EnableIBMS
        {
            // Returned as text rather than a bool, so "true" is not interpreted here as it is for
            // the IsTrue flags; callers compare the string themselves.
            get { return Read("Acss", "EnableIBMS"); }
        }

        /// <summary>
        /// 远程开门时是否抓拍人脸
        /// </summary>
        public static bool SnapFaceOnRemoteOpen
        {
            get { return IsTrue(Read("Acss", "SnapFaceOnRemoteOpen")); }
        }
    }
}
