using Newtonsoft.Json;
using tordenia.os.Util;
using tordenia.os.Util.Network;
using ALROREN.AB.Recharge;
using ALROREN.Center.Comm;
using ALROREN.Center.WSModel;
using ALROREN.ICCard;
using ALROREN.JLtoll.WSModel;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.SentryServer.Business.Model;
using TordeNia.Common.Data;
using ALROREN.SecondReckoner;
using ALROREN.Pub.SysParamSet;
using tordenia.os.Custom.Oblarel;
using tordenia.os.Custom.BelvaLio;
using ALROREN.HR.WSModel;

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
