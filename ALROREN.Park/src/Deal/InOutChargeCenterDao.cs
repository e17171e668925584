/*
 * Declares the data access for InOut charge-center records: listing them by condition and setting
 * their upload status.
 */
using System.Collections.Generic;

namespace ALROREN.Park.Deal
{
    public interface InOutChargeCenterDao
    {
        List<InOutChargeCenterModel> GetInOutChargeCenterModelList(InOutChargeCenterConditionModel condition);
        bool UpdateInOutChargeCenterUploaded(long autoId, int status);
    }
}
