/*
 * Runs a background refund worker for parking orders through one shared instance. Start loads the
 * orders the order service marks for automatic refund into a queue and launches a worker thread,
 * and Add can queue more. The worker cycles through the queue, refunds due orders through the web
 * service, writes each outcome back through the order service, and Stop clears the flag, worker
 * and queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ALROREN.Center.Comm;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;

namespace ALROREN.Park.Order
{
    /// <summary>
    /// 自动退款管理器
    /// </summary>
    public class AutoRefundManager : IDisposable
    {
        /// <summary>
        /// Single shared instance; GetManager creates it under _lockManager, which Start also takes
        /// to guard _isRunning.
        /// </summary>
        private static AutoRefundManager _manager = null;
        private static object _lockManager = new object();
        private IOrderService _orderService;

        /// <summary>
        /// Pending orders; every Enqueue, Dequeue and Clear locks on this queue because Add, Start
        /// and Stop can run on threads other than the worker.
        /// </summary>
        private Queue<OrderModel> NoticeList { get; set; }
        private IOrderService OrderService
        {
            get
            {
                if (_orderService == null)
                {
                    var f = new ParkFactory();
                    _orderService = f.GetService<IOrderService>();
                }
                return _orderService;
            }
        }

        public static AutoRefundManager GetManager()
        {
            lock (_lockManager)
            {
                if (_manager == null)
                {
                    _manager = new AutoRefundManager();
                }
                return _manager;
            }
        }

        /// <summary>
        /// Queues an order for the worker; it is only processed while the worker is running, and
        /// Stop discards it.
        /// </summary>
        public void Add(OrderModel order)
        {
            lock (this.NoticeList) this.NoticeList.Enqueue(order);
        }


        //状态变量，说明Refund管理器正在运行中
        private bool _isRunning = false;
        private volatile Thread _worker;

        #region Constructor
        private AutoRefundManager()
        {
            this.NoticeList = new Queue<OrderModel>();
        }
        #endregion

        public void Start()
        {
            // Checking and setting the flag under the lock lets only the first of several
            // concurrent Start calls go on.
            lock (_lockManager)
            {
                if (_isRunning)
                {
                    return; //已经运行了，就直接返回了
                }
                _isRunning = true;
            }
            try
            {
                //根据标志位获取需要自动退款的订单
                var orderList = this.OrderService.GetNeedAutoRefundList();
                // A null or empty list still starts the worker, which then idles until Add queues
                // something.
                if (orderList != null && orderList.Count > 0)
                {
                    foreach (var item in orderList)
                    {
                        lock (this.NoticeList) this.NoticeList.Enqueue(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("获取需要自动退款的停车缴费记录时出现错误，自动退款管理器无法启动。", ex);
                _isRunning = false;
                return;
            }
            // The worker runs until Stop clears _isRunning or it is no longer the current worker.
            // Start can only launch a new thread after a failed load or after Stop.
            var t = new Thread(this.AutoRefund);
            _worker = t;
            t.Start();
            Logger.GetRoot().Info("自动退款管理器已启动。");
        }

        private void AutoRefund()
        {
            // queueCount is the queue length taken at the start of a pass and currCount the
            // dequeues made in it. Example: three queued orders give three steps of about 200 ms
            // each, then a 2 second pause.
            var queueCount = 0;

            var currCount = 0;

            while (_isRunning && _worker == Thread.CurrentThread)
            {
                if (this.NoticeList.Count == 0)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                if (queueCount == 0)
                {
                    queueCount = this.NoticeList.Count;
                    currCount = 0;
                }
                Thread.Sleep(200);
                currCount++;
                try
                {
                    OrderModel order;
                    lock (this.NoticeList) order = this.NoticeList.Dequeue();
                    //如果没到轮询时间等一下
                    if (order.AutoRefundTime > DateTime.Now)
                    {
                        //加入队尾
                        lock (this.NoticeList) this.NoticeList.Enqueue(order);
                        // An order not yet due goes back to the tail, and its step still counts
                        // toward the pass.
                        continue;
                    }

                    //自动退款的处理逻辑
                    bool result = UnifiedRefund(order);
                    // Success writes result 4 and leaves the order out of the queue; a failure
                    // either gives up with result 5 or requeues the order.
                    if (result)
                    {
                        //退款成功的处理
                        this.OrderService.UpdateNoticeResult(order.AreaID, order.OrderNo, 4);
                    }
                    else //不成功就有几率再退次
                    {
                        //自动退款重试次数判断
                        if (order.AutoRefundTimes >= 5)
                        {
                            //更新自动退款状态
                            this.OrderService.UpdateNoticeResult(order.AreaID, order.OrderNo, 5);
                        }
                        else
                        {
                            // The retry delay grows with the attempt count. Example: with
                            // ConfigUtil.AutoRefundTime of 30 and AutoRefundTimes raised from 1 to
                            // 2, the next attempt is due in 60 seconds; a failure seen at count 5
                            // ends retries.
                            lock (this.NoticeList) this.NoticeList.Enqueue(order);
                            //计算自动退款间隔
                            order.AutoRefundTimes = order.AutoRefundTimes + 1;
                            order.AutoRefundTime = DateTime.Now.AddSeconds(ConfigUtil.AutoRefundTime * order.AutoRefundTimes);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("自动退款时出现错误。", ex);
                }
                // End of a pass; resetting queueCount makes the next iteration take a fresh
                // snapshot.
                if (queueCount == currCount)
                {
                    Thread.Sleep(2000);
                    queueCount = 0;
                }
            }
            Logger.GetRoot().Info("自动退款管理器已停止。");
        }

        #region 统一退款方法
        /// <summary>
        /// 统一退款
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private bool UnifiedRefund(OrderModel order)
        {
            bool result = false;

            try
            {
                Logger.GetRoot().Info($"正在自动退款．．．【{order.LicensePlate},{order.OrderNo}】");
                CAToneParkWebService webService = WSProxyFactory.GetCAToneParkWebService();

                ResResult resResult = null;

                // Only password-free payments are refunded; any other order raises CenterException
                // 831, which the handler below logs, so the method returns false and the order
                // follows the retry path.
                if (order.IsPayNoPsw)
                {
                    resResult = webService.UnifiedPayNoPswRefund(order.AreaID, order.OrderNo);
                }
                else
                {
                    throw new CenterException(831, "不支持退款");
                }

                if (resResult.ErrCode == 0)
                {
                    result = true;
                    Logger.GetRoot().Info($"自动退款的结果【{order.LicensePlate},{order.OrderNo}】: 成功");
                }
                else
                {
                    Logger.GetRoot().Error($"自动退款的结果【{order.LicensePlate},{order.OrderNo}】: {resResult.ErrMsg}");
                }
            }
            catch (CenterException ce)
            {
                Logger.GetRoot().Error($"对订单进行统一退款【{order.AreaID},{order.OrderNo}】时出现错误：{ce.Message}");
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error($"对订单进行统一退款【{order.AreaID},{order.OrderNo}】时出现错误。", ex);
            }

            return result;
        }
        #endregion

        public void Stop()
        {
            if (_manager == null)
                return;
            Logger.GetRoot().Info("自动退款管理器正在停止中......");
            // Clearing _worker first makes the loop's thread check fail even before it reads the
            // flag; queued orders are dropped, and a later Start reloads the list from the order
            // service.
            _worker = null;
            _isRunning = false;
            lock (this.NoticeList) this.NoticeList.Clear();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
