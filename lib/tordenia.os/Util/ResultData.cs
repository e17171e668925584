using System;
using System.Runtime.Serialization;

namespace tordenia.os.Util
{
    /// <summary>
    /// 服务返回数据的基类
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResultData
    {
    }
}
