/*
 * Booking-order contracts made up only of interfaces. BookingOrderDao reads orders by order
 * number, or by plate and visit time. IBookingOrderService repeats those two reads and adds
 * creating orders, updating timed-out orders, and checks on whether a plate has a booking, is in
 * the park or is a monthly car.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.BookingOrder
{
    [ServiceContract]
    public interface BookingOrderDao
    {
        /// <summary>
        /// Same signature as the service method of the same name, so a service can pass the call
        /// straight through to this interface.
        /// </summary>
        BookingOrderModel GetBookingOderByOrderNo(string no);
        List<BookingOrderModel> GetBookingOderList(string plate, DateTime visitTime);
    }

    public interface IBookingOrderService
    {
        /// <summary>
        /// This overload takes no order number, free flag or entry-group argument, unlike the
        /// six-argument AddOrder further down.
        /// </summary>
        string AddOrder(string licensePlate, DateTime startDate, DateTime endDate);
        /// <summary>
        /// Returns an int, not a flag, so the result can carry a count.
        /// </summary>
        int UpdateTimeoutOrder();
        /// <summary>
        /// The start time is taken as a string here, while the other members use DateTime.
        /// </summary>
        bool ExistsBookingOrder(string plate, string starTime);
        bool BookingCarInPark(string plate);
        bool BookingCarIsMonthlyCar(string plate);
        /// <summary>
        /// 根据订单号获取实体
        /// </summary>
        /// <param name="no">订单号</param>
        /// <returns></returns>
        BookingOrderModel GetBookingOderByOrderNo(string no);
        List<BookingOrderModel> GetBookingOderList(string plate, DateTime visitTime);
        /// <summary>
        /// 预约下单(增加免费预约下单)
        /// </summary>
        /// <param name="orderNo">单号</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="isFree">1:免费2:出场免费</param>
        /// <param name="inControllerNoGroup">入口设备分组编号</param>
        /// <returns></returns>
        string AddOrder(string orderNo, string licensePlate, DateTime startDate, DateTime endDate, int isFree, string inControllerNoGroup);
    }
}
