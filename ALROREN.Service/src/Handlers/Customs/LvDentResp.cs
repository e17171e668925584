/*
 * Holds a response with a numeric success flag, a message code, message text and a key.
 */
namespace ALROREN.Service.Handlers.Customs
{
    public class LvDentResp
    {
        public int success { get; set; }
        public string msg_code { get; set; }
        public string msg { get; set; }

        public string key { get; set; }

    }
}
