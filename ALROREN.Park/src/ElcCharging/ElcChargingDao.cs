/*
 * Declares the data access that inserts one electric charging log entry and returns an int.
 */
namespace ALROREN.Park.ElcCharging
{
    public interface ElcChargingDao
    {
       int InsertElcChargingLog(ElcChargingModel elcCharging);
    }
}
