/*
 * Publishes a WCF service contract for looking up a business's discount settings, either all of
 * them or one by discount id.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.DiscountSet
{
    [ServiceContract]
    public interface IDiscountSetService
    {
        #region Attribute Excute
        [OperationContract]
        List<DiscountSetModel> GetDiscountSetList(int businessID);

        [OperationContract]
        DiscountSetModel GetDiscountSet(int businessID, int discountID);

        #endregion
    }
}
