/*
 * Carries either the reply data or the exception caught while calling the platform.
 * ZalreLinService sets only one of the two, and HasException tells which.
 */
using System;

namespace tordenia.os.Custom.ZalreLin
{
    /// <summary>
    /// 平台调用结果: 应答数据或调用时的异常
    /// </summary>
    public class ZalreLinResponseWrapper<T>
    {
        public T ObjectData { get; set; }

        public Exception Exception { get; set; }

        public bool HasException { get { return Exception != null; } }
    }
}
