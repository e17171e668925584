/*
 * Collects payment orders into batches and, for each batch, polls a remote service until each
 * order is reported paid, then commits it through the calculator built by ParkFactory. AddOrder
 * feeds one lazily created handler, which appends to the shared static list and starts a single
 * background batching thread on first use. That thread wakes every Interval milliseconds and
 * flushes the list into a new polling thread when it holds at least 30 orders or 10 seconds have
 * passed since the last flush. Each polling thread owns its batch and stops once the batch is
 * empty or TotalTime has elapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Center.WSModel;
using ALROREN.Center.Comm;
using System.Threading;
using tordenia.os.Custom.Gzzyy;
using tordenia.os.Util;
using Logger = tordenia.os.Util.Logger;

namespace ALROREN.Park.Charge
{
    public class GzzyyOrderHandler
    {
        private Thread _theadWx;
        /// <summary>
        /// 操作待上传微信支付记录队列
        /// </summary>
        private static bool _threadExit = false;
        /// <summary>
        /// Shared by the intake thread and the batching thread; adds and the copy-then-clear
        /// cycle lock the list itself.
        /// </summary>
        private static List<OrderModel> _waitList = new List<OrderModel>();
        /// <summary>
        /// Start of the current batching window; reset after each flush.
        /// </summary>
        private static DateTime _beginTime = DateTime.Now;
        private static GzzyyOrderHandler _handler = null;
        /// <summary>
        /// 大量组包上传时间间隔(毫秒)
        /// </summary>
        protected int Interval
        {
            // A missing or non-numeric setting parses to 0 and falls back to 10, so the default is
            // 10 * 1000 = 10000 ms.
            get
            {
                int value;
                int.TryParse(Config.Get("Gzzyy.upload.interval"), out value);
                if (value == 0) value = 10;
                value = value * 1000;
                return value;
            }
        }
        /// <summary>
        /// 轮询查询支付结果时间(毫秒)
        /// </summary>
        protected int TotalTime
        {
            // Same fallback as Interval, with a 15 minute default: 15 * 60 * 1000 = 900000 ms.
            get
            {
                int value;
                int.TryParse(Config.Get("Gzzyy.upload.TotalTime"), out value);
                if (value == 0) value = 15;
                value = value * 60 * 1000;
                return value;
            }
        }
        private GzzyyOrderHandler() { }
        public static void AddOrder(OrderModel order)
        {
            if (_handler == null)
            {
                _handler = new GzzyyOrderHandler();
            }
            _handler.HandleOrder(order);
        }
        private void HandleOrder(OrderModel order)
        {
            lock (_waitList)
            {
                _waitList.Add(order);
            }
            // On the first call _threadExit is false, so the short-circuit starts the thread
            // without touching the still-null _theadWx; later calls start a new one only if that
            // thread has died.
            if (!_threadExit || !_theadWx.IsAlive)
            {
                _threadExit = true;
                this._theadWx = new Thread(PrepareGetWxPayOrder);
                this._theadWx.IsBackground = true;
                this._theadWx.Start();
            }
        }
        private void PrepareGetWxPayOrder()
        {
            while (true)
            {
                //下单准备
                TimeSpan ts1 = new TimeSpan(_beginTime.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
                TimeSpan ts3 = ts2.Subtract(ts1);
                decimal dis = Convert.ToDecimal(ts3.TotalSeconds.ToString());
                if (_waitList.Count >= 30 || dis >= 10)
                {
                    List<OrderModel> waitList;
                    lock (_waitList)
                    {
                        // Copying and clearing inside one lock hands the batch to the polling
                        // thread without losing orders added in between.
                        waitList = _waitList.GetRange(0, _waitList.Count);
                        _waitList.Clear();
                    }
                    _beginTime = DateTime.Now;//此处要清零etc上传订单秒表
                    //启动线程轮询上传微信支付订单
                    Thread upThread = new Thread(() =>
                        {
                            GetWxPayOrder(waitList, this.Interval, this.TotalTime);
                        });
                    upThread.IsBackground = true;
                    upThread.Start();
                }
                Thread.Sleep(Interval);//休息一下
            }
        }
        /// <summary>
        /// 查询微信代收费
        /// </summary>
        /// <param name="waitList"></param>
        /// <param name="interval"></param>
        /// <param name="totalTime"></param>
        private void GetWxPayOrder(List<OrderModel> waitList, int interval, int totalTime)
        {
            int tTotal = 0;
            GzzyyGetResponse response = null;
            while (tTotal < totalTime)
            {
                try
                {
                    //执行远程支付订单查询接口
                    GzzyyService service = ObjectFactory.GetService<GzzyyService>();
                    // Walking backward lets Remove drop a paid order without shifting the indexes
                    // still to be visited.
                    for (int index = waitList.Count - 1; index >= 0; index--)
                    {
                        response = service.GetWxPayOrder(GzzyyConfig.AccessKey, waitList[index].TradeNo);
                        // Only ResultCode "1" together with ChargeFlag 1 counts as paid; any other
                        // order stays for the next round.
                        if (response.ResultCode != "1" || response.ChargeFlag != 1) continue;
                        Logger.GetRoot().Info(string.Format(waitList[index].OrderNo + "微信代收费成功..."));
                        waitList[index].TradeTime = response.ChargeTime;
                        ParkFactory factory = new ParkFactory();
                        CalcBase calc = factory.CreateCalculator();
                        CommitResult result = calc.Commit(waitList[index], null, null);
                        waitList.Remove(waitList[index]);
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the current pass, but the loop still sleeps and retries
                    // the orders that remain.
                    Logger.GetRoot().Error("查询微信代收费时出错...." + "错误信息:" + ex.Message);
                }
                if (waitList.Count <= 0) break;//减少判空逻辑
                // With the default 10000 ms interval, polling runs every 10 s until tTotal is
                // 70000, every 30 s until it reaches 310000, then once a minute until tTotal
                // reaches totalTime.
                if (tTotal > 300000)//5分钟以后
                {
                    interval = 60000;//一分钟上传一次
                }                
                else if (tTotal > 60000)//1分钟以后
                {                    
                    interval = 30000;//30秒上传一次
                }
                Thread.Sleep(interval);//休息一下
                tTotal += interval;
            }
        }
    }
}
