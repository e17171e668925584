/*
 * WCF contract for a business's settings. The two discount-adding methods have no
 * OperationContract, so they are not exposed over the service.
 */
using System.ServiceModel;

namespace ALROREN.Park.BusinessSet
{
    [ServiceContract]
    public interface IBusinessSetService
    {
        [OperationContract]
        int ChangePassword(int businessID, string oldPassword, string newPassword);
        [OperationContract]
        int UpdateBusinessSet(BusinessSetModel businessSet);
        //增加折扣金额
        int AddDiscountAmount(int businessID, int discountAmount);
        //增加未过期折扣次数
        int AddDiscountTime(int businessID, int discountTime);
        [OperationContract]
        BusinessSetModel GetBusinessSet(int businessID);

    }
}
