namespace ALROREN.Pub.TelneVia
{
    /// <summary>
    /// 车辆规则检查的应答: code 1 成功; afterPay 是否可先离场后付费
    /// </summary>
    public class CheckCarRuleRes
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public string AfterPay { get; set; }
    }
}
