/*
 * Holds the result of a file-service call as a numeric status plus its description text.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 文件服务接口的返回结果: ResStatus 1 为成功
    /// </summary>
    [Serializable]
    public class ResBaseModel
    {
        public int ResStatus { get; set; }
        public string ResStatusDesc { get; set; }
    }
}
