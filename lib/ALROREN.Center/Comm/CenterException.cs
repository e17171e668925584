/*
 * An exception that carries a numeric result code beside its message, so handlers can branch on
 * Code. Only the constructors set Code.
 */
using System;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 带结果编号的业务异常
    /// </summary>
    public class CenterException : Exception
    {
        public CenterException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public CenterException(int code, string message, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
