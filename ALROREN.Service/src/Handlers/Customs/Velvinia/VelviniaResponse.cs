/*
 * A data contract holding a success flag, an error code and a message, serialized as "success",
 * "code" and "msg". Because EmitDefaultValue is false, "msg" is left out of the output when it is
 * null.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Service.Handlers.Customs.Velvinia
{
    [Serializable]
    [DataContract]
    public class VelviniaResponse
    {
        #region ====== 定义 ======

        /// <summary>
        /// 是否成功
        /// </summary>
        [DataMember(Name = "success")]
        public bool Success
        {
            get;
            set;
        }

        [DataMember(Name = "code")]
        public string ErrCode
        {
            get;
            set;
        }


        [DataMember(Name = "msg", EmitDefaultValue = false)]
        public string ErrMsg
        {
            get;
            set;
        }
        #endregion

        #region ====== 构造函数 ======
        public VelviniaResponse()
        {
        }

        /// <summary>
        /// This constructor sets only the code and message, so Success keeps its default of false.
        /// </summary>
        public VelviniaResponse(string errCode, string errMsg)
        {
            ErrCode = errCode;
            ErrMsg = errMsg;
        }
        #endregion
    } 
}
