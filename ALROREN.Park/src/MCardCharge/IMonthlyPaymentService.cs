using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// WCF contract for monthly card payment records.
    /// </summary>
    [ServiceContract]
    public interface IMonthlyPaymentService
    {
        /// <summary>
        /// 获取月租缴费记录
        /// </summary>
        /// <param name="seqNo">流水号</param>
        /// <returns>月租缴费记录</returns>
        [OperationContract]
        MonthlyPaymentModel GetMonthlyPayment(long seqNo);

        /// <summary>
        /// 获取纸票月租收费缴费记录
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        [OperationContract]
        MonthlyPaymentModel GetLastMonthlyPaymentByCardNo(string cardNo);

        /// <summary>
        /// 获取月租缴费记录
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>月租缴费记录列表</returns>
        [OperationContract]
        List<MonthlyPaymentModel> GetMonthlyPaymentList(MonthlyPaymentConditionModel condition);

        /// <summary>
        /// 新增月租缴费记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [OperationContract]
        int AddMonthlyCharge(MonthlyPaymentModel model);

        /// <summary>
        /// 读取待上传缴费记录
        /// </summary>
        /// <param name="count">条数</param>
        /// <returns>缴费记录集</returns>
        [OperationContract]
        List<MonthlyPaymentModel> GetUnuploadMonthlyChargeList(int count);

        /// <summary>
        /// 缴费记录上传成功
        /// </summary>
        /// <param name="chargeId">缴费记录ID</param>
        /// <returns>成功影响行数</returns>
        [OperationContract]
        int UpdateMonthlyChargeUploadStatus(int chargeId);
    }
}
