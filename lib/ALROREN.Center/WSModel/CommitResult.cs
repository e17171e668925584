/*
 * Result of submitting a payment. PayDateTime is meaningful only when Success is true, since
 * nothing fills it otherwise.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 缴费提交的结果
    /// </summary>
    [Serializable]
    public class CommitResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public DateTime PayDateTime { get; set; }
    }
}
