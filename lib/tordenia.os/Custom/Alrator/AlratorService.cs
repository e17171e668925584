/*
 * Sends Alrator records and images, wrapping each payload under data beside the appKey and
 * returning PartnerCall's ResResult.
 */
using tordenia.os.Util;

namespace tordenia.os.Custom.Alrator
{
    /// <summary>
    /// 客户 renrevel 的市场系统 (Alrator): POST JSON {appKey, data} 到 {alrator.server.url}/park/in、/park/out、/park/image
    /// </summary>
    public class AlratorService
    {
        /// <summary>
        /// PushParkIn and PushParkOut send the same record shape and differ only in path; nothing
        /// here checks InOutType against the path chosen.
        /// </summary>
        public ResResult PushParkIn(string appKey, AlratorCarRecord record)
        {
            return PartnerCall.Post("alrator.server.url", "/park/in", new { appKey, data = record });
        }

        public ResResult PushParkOut(string appKey, AlratorCarRecord record)
        {
            return PartnerCall.Post("alrator.server.url", "/park/out", new { appKey, data = record });
        }

        public ResResult PushParkInOutImage(string appKey, AlratorParkInOutImage image)
        {
            return PartnerCall.Post("alrator.server.url", "/park/image", new { appKey, data = image });
        }
    }
}
