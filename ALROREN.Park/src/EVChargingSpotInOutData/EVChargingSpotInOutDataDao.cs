/*
 * Declares the data access for adding EV charging spot in/out records and fetching the latest one
 * that matches a plate, a station and a charging start time.
 */
using System;

namespace ALROREN.Park.EVChargingSpotInOutData
{
    public interface EVChargingSpotInOutDataDao
    {
        int AddEVChargingSpotInOutData(EVChargingSpotInOutDataModel inOutData);
        EVChargingSpotInOutDataModel GetLastEVChargingSpotInOutData(string licensePlate, string stationNo, DateTime chargingStartTime);
    }
}
