using tordenia.os.Util;

namespace tordenia.os.Custom.SanDing
{
    /// <summary>
    /// 客户 sanding 的系统: POST JSON 到 {sanding.server.url}/gate/state
    /// </summary>
    public class SanDingService
    {
        /// <summary>
        /// 通知道闸状态变化
        /// </summary>
        public ResResult NoticeGateState(GateState gateState)
        {
            return PartnerCall.Post("sanding.server.url", "/gate/state", gateState);
        }
    }
}
