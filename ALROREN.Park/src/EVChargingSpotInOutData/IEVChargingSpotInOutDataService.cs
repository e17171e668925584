/*
 * Publishes a WCF service contract for adding an EV charging spot in/out record or fetching the
 * latest one by plate, station and charging start time.
 */
using System;
using System.ServiceModel;

namespace ALROREN.Park.EVChargingSpotInOutData
{
    [ServiceContract]
    public interface IEVChargingSpotInOutDataService
    {
        [OperationContract]
        int AddEVChargingSpotInOutData(EVChargingSpotInOutDataModel inOutData);
        [OperationContract]
        EVChargingSpotInOutDataModel GetLastEVChargingSpotInOutData(string licensePlate, string stationNo, DateTime chargingStartTime);
    }
}
