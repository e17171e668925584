using Newtonsoft.Json;
using carsafe.os.Util;
using carsafe.os.Util.Network;
using CA.AB.Recharge;
using CA.Center.Comm;
using CA.Center.WSModel;
using CA.ICCard;
using CA.JLtoll.WSModel;
using CA.Pub;
using CA.Pub.SysInfoSet;
using CA.SentryServer.Business.Model;
using CarSafe.Common.Data;
using CA.SecondReckoner;
using CA.Pub.SysParamSet;
using carsafe.os.Custom.Oblarel;
using carsafe.os.Custom.BelvaLio;
using CA.HR.WSModel;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 停车费用计算类(二次收费客户化扩展)
    /// </summary>
    public class CsCalculator : Calculator
    {
        // 构造函数
        public CsCalculator(DbContext db) : base(db) { }
    }
}
