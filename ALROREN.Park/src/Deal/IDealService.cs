/*
 * Publishes a WCF service contract that reads two kinds of charge-center records (In and InOut) by
 * a condition model and marks one record as uploaded by its id and a status.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.Deal
{
    [ServiceContract]
    public interface IDealService
    {
        #region Attribute Excute
        [OperationContract]
        List<InChargeCenterModel> GetInChargeCenterModelList(InChargeCenterConditionModel condition);

        [OperationContract]
        bool UpdateInChargeCenterUploaded(long autoId, int status);

        [OperationContract]
        List<InOutChargeCenterModel> GetInOutChargeCenterModelList(InOutChargeCenterConditionModel condition);

        [OperationContract]
        bool UpdateInOutChargeCenterUploaded(long autoId, int status);
        #endregion
    }
}
