/*
 * Carries one operation-log entry as nine plain values. The constructor copies each argument into
 * the property of the same meaning, and it is the only constructor, so every entry must be built
 * with all nine values. The properties have public setters, so a caller can still change any value
 * after construction.
 */
using System;

namespace ALROREN.Pub.SysOperLog
{
    /// <summary>
    /// 操作日志 (Sys_OperLog)
    /// </summary>
    [Serializable]
    public class SysOperLogModel
    {
        /// <param name="operId">操作员 ID (0 为系统)</param>
        /// <param name="operName">操作员名称</param>
        /// <param name="funcNo">功能编号</param>
        /// <param name="operType">操作类型</param>
        /// <param name="result">结果 (1 成功)</param>
        /// <param name="content">操作内容</param>
        /// <param name="workStationId">工作站 ID</param>
        /// <param name="subSystemId">子系统 ID</param>
        /// <param name="remark">备注</param>
        public SysOperLogModel(int operId, string operName, string funcNo, int operType, int result, string content,
            int workStationId, int subSystemId, string remark)
        {
            // Five parameters are ints (operId, operType, result, workStationId, subSystemId), so
            // passing them in the wrong order still compiles; match the declared order.
            OperID = operId;
            OperName = operName;
            FuncNo = funcNo;
            OperType = operType;
            Result = result;
            Content = content;
            WorkStationID = workStationId;
            SubSystemID = subSystemId;
            Remark = remark;
        }

        /// <summary>
        /// There is no parameterless constructor, so code that creates instances must go through
        /// the nine-argument constructor above.
        /// </summary>
        public int OperID { get; set; }
        public string OperName { get; set; }
        public string FuncNo { get; set; }
        public int OperType { get; set; }
        public int Result { get; set; }
        public string Content { get; set; }
        public int WorkStationID { get; set; }
        public int SubSystemID { get; set; }
        public string Remark { get; set; }
    }
}
