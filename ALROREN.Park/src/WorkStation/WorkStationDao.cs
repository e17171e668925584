/*
 * Data-access counterpart of the workstation service, with the same four lookups: three
 * single-record reads and one filtered list.
 */
using System.Collections.Generic;

namespace ALROREN.Park.WorkStation
{
    public interface WorkStationDao
    {
        WorkStationModel GetWorkStation(string workStationNo);

        WorkStationModel GetWorkStationByPCNo(string pcNo);

        WorkStationModel GetWorkStationByDeviceID(int deviceID);

        List<WorkStationModel> GetWorkStationList(WorkStationConditionModel condition);
    }
}
