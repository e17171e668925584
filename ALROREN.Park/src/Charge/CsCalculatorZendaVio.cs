/*
 * Extends the parking fee calculator with one step that runs before the fee is computed. When the
 * credential type is 1, it looks up the plate's member details through PlateBusiness and logs the
 * raw reply. If the reply's code is 0, it replaces the parameter's car type with the number stored
 * under the "Parking"/"WJLMTariff" system setting. For any other credential type or reply code,
 * only the base preparation affects p.
 */
using System;
using Newtonsoft.Json;
using tordenia.os.Util;
using ALROREN.AB.Recharge;
using ALROREN.Center.Comm;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using TordeNia.Common.Data;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 停车费用计算类(客户化扩展)
    /// </summary>
    public class CsCalculatorZendaVio : CsCalculator
    {
        // 构造函数
        public CsCalculatorZendaVio(DbContext db) : base(db) { }

        protected override void BeforeCalc(CalcParameter p, IOContext context)
        {
            // The base step runs first, so the car type written below takes precedence over any
            // value the base step set.
            base.BeforeCalc(p, context);

            // 卡类处理
            if (p.CredentialType == 1)
            {
                // 创建会员插件实例
                tordenia.os.Custom.TordeLio.PlateBusiness service = new tordenia.os.Custom.TordeLio.PlateBusiness();
                // 获取当前会员车牌信息
                string jsonPlate = service.GetDetailByplateNo(p.Credential);
                tordenia.os.Custom.TordeLio.WSResult result = JsonConvert.DeserializeObject<tordenia.os.Custom.TordeLio.WSResult>(jsonPlate);

                // The raw JSON is logged before its code is checked, so lookups for non-members
                // are recorded too.
                ALROREN.Center.Comm.Logger.GetRoot().Info(string.Format("从星海获取到车辆【{0}】的会员信息: {1}。", p.Credential, jsonPlate));

                if (result.Code == 0)
                {
                    PubFactory pub = new PubFactory();
                    ISysInfoSetService service1 = pub.GetService<ISysInfoSetService>();

                    try
                    {
                        // 会员卡月收费车型与系统参数设置一致
                        string carType = service1.GetItemValue("Parking", "WJLMTariff");
                        // int.Parse throws on an empty or non-numeric setting, for example "abc".
                        p.CarType = int.Parse(carType);
                        ALROREN.Center.Comm.Logger.GetRoot().Info(string.Format("从系统中获取到星海会员收费车型: {0}。", p.CarType));
                    }
                    catch (Exception e)
                    {
                        ALROREN.Center.Comm.Logger.GetRoot().Error("从系统中获取到的星海会员收费车型无效。", e);
                        // The new exception does not wrap e, so callers see only the message and
                        // the calculation stops rather than falling back to the original car type.
                        throw new Exception("从系统中获取到的星海会员收费车型无效。");
                    }
                }
            }
        }
    }
}
