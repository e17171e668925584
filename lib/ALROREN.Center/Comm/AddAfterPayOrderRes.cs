namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 新增后付费订单的应答: code 1 成功; orderNo 平台的订单号
    /// </summary>
    public class AddAfterPayOrderRes
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public string OrderNo { get; set; }
    }
}
