/*
 * Looks up a single toll device by its address or device id.
 */
namespace ALROREN.Park.TollDevice
{
    public interface ITollDeviceService
    {
        TollDeviceModel GetTollDeviceByAddress(int address);

        TollDeviceModel GetTollDeviceByDevID(int tollDevID);
    }
}
