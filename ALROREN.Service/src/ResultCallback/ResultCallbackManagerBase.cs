/*
 * Distributes face download callback records across a growing pool of processors. AddData wraps
 * each record with an expiry time MaxTime minutes ahead and hands it to a processor picked by
 * GetProcess under one lock. GetProcess picks the processor holding the fewest records. It creates
 * a new one through the subclass's NewProcess when none exists, or when even the smallest holds
 * more than MaxRecordCount and the pool is below MaxProcessorCount. The limit properties read
 * configuration lazily and fall back to fixed defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Center.WSModel;
using System.Collections.Concurrent;
using tordenia.os.Util;
using ALROREN.Service.ResultCallback;

namespace ALROREN.Service.ResultCallback
{
    /// <summary>
    /// 回调服务管理器
    /// </summary>
    public abstract class ResultCallbackManagerBase : IResultCallbackManager
    {
        /// <summary>
        /// 锁定队列对象
        /// </summary>
        private object _lockQueue = new object();
        /// <summary>
        /// 订单更新的当前数据集合,当前池
        /// </summary>
        private IList<IResultCallbackProcessor> _processors = new List<IResultCallbackProcessor>();

        /// <summary>
        /// These fields cache the limit values; 0 means the value has not been resolved yet.
        /// </summary>
        private Int32 _maxRecordCount = 0;

        private Int32 _maxProcessorCount = 0;

        private Int32 _maxTime = 0;
        private Int32 _updateInterval = 0;
        /// <summary>
        /// Subclasses create each new processor here; it is called only while the lock is held.
        /// </summary>
        protected abstract IResultCallbackProcessor NewProcess();

        /// <summary>
        /// 最多同时回调的条数
        /// </summary>
        public virtual Int32 MaxRecordCount
        {
            get
            {
                // A positive cached value is returned as is. Otherwise the config key is read, a
                // parse error is ignored, and a result of 0 or less becomes 30. Setting 0 or less
                // forces the next get to read the config again.
                if (_maxRecordCount > 0) return _maxRecordCount;
                String value = Config.Get("FaceCallback.Update.MaxRecordCountOnProcessor");
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        _maxRecordCount = Int32.Parse(value);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                if (_maxRecordCount <= 0) _maxRecordCount = 30;
                return _maxRecordCount;
            }
            set
            {
                _maxRecordCount = value;
            }
        }

        /// <summary>
        /// 最多同时回调处理的线程数
        /// </summary>
        public virtual Int32 MaxProcessorCount
        {
            get
            {
                if (_maxProcessorCount > 0) return _maxProcessorCount;
                String value = Config.Get("FaceCallback.Update.MaxProcessorCount");
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        _maxProcessorCount = Int32.Parse(value);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // This follows the same lazy read as MaxRecordCount, with a default of 10
                // processors.
                if (_maxProcessorCount <= 0) _maxProcessorCount = 10;
                return _maxProcessorCount;
            }
            set
            {
                _maxProcessorCount = value;
            }
        }

        /// <summary>
        /// 等待最大时长，设置后，如果更新过程超过该时长
        /// 则自动移除，避免无限等待时长
        /// </summary>
        public virtual Int32 MaxTime
        {
            get
            {
                if (_maxTime > 0) return _maxTime;
                String value = Config.Get("FaceCallback.Update.MaxTime");
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        _maxTime = Int32.Parse(value);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // AddData treats this value as minutes; the default is 10.
                if (_maxTime <= 0) _maxTime = 10;
                return _maxTime;
            }
            set
            {
                _maxTime = value;
            }
        }

        /// <summary>
        /// 默认更新时间为10秒
        /// </summary>
        public virtual Int32 UpdateInterval
        {
            get
            {
                if (_updateInterval > 0) return _updateInterval;
                String value = Config.Get("FaceCallback.Update.DefaultInterval");
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        _updateInterval = Int32.Parse(value);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // The default is 10000; there is no setter, so the cached value is fixed once
                // resolved.
                if (_updateInterval <= 0) _updateInterval = 10000;
                return _updateInterval;
            }
        }

        /// <summary>
        /// 当向处理器添加一个新的处理事件时
        /// </summary>
        public virtual IList<IResultCallbackProcessor> Processors
        {
            // This is the live list that GetProcess reads and adds to, and it is changed only
            // under _lockQueue.
            get { return _processors; }
        }

        private Int64 _recordTotal = 0;
        public virtual long RecordTotal
        {
            get
            {
                return _recordTotal;
            }
            set
            {
                _recordTotal = value;
            }
        }

        public virtual void AddData(FaceDistributedModel order)
        {
            if (order == null)
                return;
            //加锁
            lock (_lockQueue)
            {
                try
                {
                    //防止入远端Q池的资源超过上限
                    if (this.RecordTotal == Int64.MaxValue)
                    {
                        // The counter wraps from Int64.MaxValue to 0, and the increment below then
                        // makes it 1.
                        this.RecordTotal = 0;
                    }
                    this.RecordTotal++;
                    // Choosing and adding processors happens inside the lock, so two callers
                    // cannot both grow the pool for the same shortage.
                    IResultCallbackProcessor proc = GetProcess();
                    //模型里面的时间可能已经被处理过了，这个防止重复调用后，使用同一个实例
                    //导致时间不准确
                    proc.AddData(new FaceCouter(order, DateTime.Now.AddMinutes(MaxTime)));
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so the caller of AddData is never told the
                    // record was not queued.
                    Logger.GetRoot().Error(String.Format("把人脸下发回调数据分配给特定的回调处理器进行处理【要下传总数={0},已下传数量={1},显示信息={2},】时出现错误", order.Total, order.DoneCount, order.DoloadStr), ex);
                }
            }
        }

        /// <summary>
        /// 从当前集合中分配一个进程
        /// </summary>
        private IResultCallbackProcessor GetProcess()
        {
            IResultCallbackProcessor p = null;
            //如果没有任何处理器，就增加一个
            if (Processors.Count == 0)
            {
                p = NewProcess();
                Processors.Add(p);
            }
            else
            {
                //如果所有已经存在的处理器数据集合都超过了最大数据集合，就增加一个处理器
                //否则，使用一个最小数据的集合
                Int32 maxCount = 0;

                foreach (IResultCallbackProcessor t in Processors)
                {
                    // This keeps the processor with the smallest count: counts 5, 3, 8 select the
                    // second, and a processor with count 0 is taken at once because the loop stops
                    // there.
                    if (maxCount == 0 || maxCount > t.Count)
                    {
                        maxCount = t.Count;
                        p = t;
                    }
                    if (maxCount == 0) break;
                }

                // With the default limits, a smallest count of 31 and 3 processors adds a fourth
                // processor, while a count of 30 reuses the existing one. Once the pool reaches
                // its cap, the least-loaded processor keeps receiving records.
                if (maxCount > MaxRecordCount && Processors.Count < MaxProcessorCount)
                {
                    p = NewProcess();
                    Processors.Add(p);
                    Logger.GetRoot().Info(String.Format("启动新的订单更新处理器[{0}]", Processors.Count));
                }
            }
            return p;
        }
    }

    /// <summary>
    /// 计数器
    /// </summary>
    public class FaceCouter
    {
        public FaceDistributedModel Face { get; private set; }

        public DateTime ExpireTime { get; private set; }
        /// <summary>
        /// The expiry is fixed when the wrapper is created, so each AddData call gets a fresh
        /// deadline.
        /// </summary>
        public FaceCouter(FaceDistributedModel face, DateTime expireTime)
        {
            this.Face = face;
            this.ExpireTime = expireTime;
        }

        public bool Validate()
        {
            // The record stays valid up to and including its expiry instant.
            return DateTime.Now <= ExpireTime;
        }
    }
}
