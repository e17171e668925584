/*
 * Declares the data access for In charge-center records: listing them by condition and setting
 * their upload status.
 */
using System.Collections.Generic;

namespace ALROREN.Park.Deal
{
    public interface InChargeCenterDao
    {
        List<InChargeCenterModel> GetInChargeCenterModelList(InChargeCenterConditionModel condition);
        bool UpdateInChargeCenterUploaded(long autoId, int status);
    }
}
