/*
 * Data-access lookups for a single toll device, by address or device id.
 */
namespace ALROREN.Park.TollDevice
{
    public interface TollDeviceDao
    {
        TollDeviceModel GetTollDeviceByAddress(int address);
        TollDeviceModel GetTollDeviceByDevID(int tollDevID);
    }
}
