/*
 * Queues face download results and posts each one to a configured callback address from a
 * background thread, retrying failures. AddData enqueues under a lock on the queue and starts the
 * worker loop on its first call. The loop waits UpdateInterval, takes everything queued so far as
 * one batch, and starts a separate thread for each valid item. Each item thread calls
 * UpdateFaceData; if that returns false or throws, the item goes back on the same queue for a
 * later batch.
 */
using tordenia.os.Util;
using System;
using System.Net;
using System.Threading;

namespace ALROREN.Service.ResultCallback
{
    /// <summary>
    /// 人脸下载结果通知处理器
    /// </summary>
    public class ResultCallbackProcessor : IResultCallbackProcessor
    {
        #region 属性

        /// <summary>
        /// 剩余待回调数量
        /// </summary>
        public virtual int Count => _queue.Count;

        /// <summary>
        /// 回调间隔(毫秒)
        /// </summary>
        private int _updateInterval;

        /// <summary>
        /// 回调间隔(毫秒)
        /// </summary>
        public virtual int UpdateInterval
        {
            get => _updateInterval;
            set => _updateInterval = value;
        }

        #endregion

        #region 字段

        /// <summary>
        /// 下载信息结果队列
        /// </summary>
        private System.Collections.Generic.Queue<FaceCouter> _queue = new System.Collections.Generic.Queue<FaceCouter>();

        /// <summary>
        /// 是否处理完毕
        /// </summary>
        private bool _isFinishedUpdate = true;

        /// <summary>
        /// 人脸下传结果回调管理器
        /// </summary>
        private IResultCallbackManager _resultCallbackManager = null;

        #endregion

        #region 构造器

        /// <summary>
        /// 人脸下传结果回调管理器
        /// </summary>
        public ResultCallbackProcessor(IResultCallbackManager resultCallbackManager)
        {
            _resultCallbackManager = resultCallbackManager;
        }

        #endregion

        #region 方法

        #region 添加数据
        /// <summary>
        /// 添加信息
        /// </summary>
        /// <param name="faceDistributedModel">人脸下传信息</param>
        public virtual void AddData(FaceCouter faceDistributedModel)
        {
            lock (_queue)
            {
                _queue.Enqueue(faceDistributedModel);
                // _isFinishedUpdate is only ever set to false and the loop never returns, so only
                // the first AddData call starts a worker. Later calls just enqueue.
                if (_isFinishedUpdate)
                {
                    _isFinishedUpdate = false;
                    Thread thread = new Thread(UpdateDataLoop);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }
        #endregion

        #region 更新数据
        /// <summary>
        /// 更新数据
        /// </summary>
        private void UpdateDataLoop()
        {
            FaceCouter[] array;
            while (true)
            {
                // With nothing queued, the loop polls every 100 ms.
                if (_queue.Count == 0)
                {
                    Thread.Sleep(100);
                }
                else
                {
                    // Waiting UpdateInterval before taking the snapshot lets items that arrive
                    // during the wait join the same batch. For example, with 2000 ms, three items
                    // added within those two seconds are sent together on three threads.
                    Thread.Sleep(UpdateInterval);
                    array = null;
                    lock (_queue)
                    {
                        // Copying and clearing under the lock hands the whole batch to this
                        // thread, so items re-queued by item threads wait for the next pass.
                        array = _queue.ToArray();
                        _queue.Clear();
                    }
                    foreach (FaceCouter faceDistributedModel in array)
                    {
                        // A null entry is logged with the current queue count and dropped.
                        if(faceDistributedModel==null)
                        {
                            Logger.GetRoot().Warn(string.Format("从队列中取出的人脸下传信息为空[剩余数={0}]", Count));
                            continue;
                        }
                        // Items that fail Validate are dropped without logging or retry.
                        if(!faceDistributedModel.Validate())
                        {
                            continue;
                        }
                        //每次通知结果，新起一个线程
                        new Thread(new ParameterizedThreadStart(parmObject =>
                        {
                            FaceCouter faceDistributedModel1 = parmObject as FaceCouter;
                            if (faceDistributedModel1 == null) return;
                            bool suc = false;
                            try
                            {
                                // Retries have no limit. Each failed item returns to the queue and
                                // is sent again after at least one more UpdateInterval.
                                suc = this.UpdateFaceData(faceDistributedModel1.Face);
                                
                            }
                            catch (Exception ex)
                            {
                                Logger.GetRoot().Error(string.Format("下传人脸信息【要下传总数={0},已下传数量={1},显示信息={2},】时出现错误", faceDistributedModel1.Face.Total, faceDistributedModel1.Face.DoneCount, faceDistributedModel1.Face.DoloadStr), ex);
                            }
                            if (!suc)
                            {
                                //失败重来
                                lock (_queue) { _queue.Enqueue(faceDistributedModel1); };
                            }

                        }))
                        { IsBackground = true }.Start(faceDistributedModel);
                        

                    }

                }
            }
        }
        #endregion

        #region 更新下传结果
        /// <summary>
        /// 更新下传结果(返回true说明已处理)
        /// </summary>
        /// <returns></returns>
        private bool UpdateFaceData(FaceDistributedModel face)
        {
            // A null face counts as handled, so its item is not re-queued.
            if (face==null) return true;
            HttpWebResponse httpResponse = null;
            // The address is read from configuration on every attempt, and the face is serialized
            // to JSON each time.
            string url = Config.Get("FaceResultCallbackAddress");
            string str = ObjectFactory.JsonSerializeWithFormat(face);
            Logger.GetRoot().Info(string.Format("人脸下发结果回调:url={0},data={1}", url, str));
            try
            {
                httpResponse = HttpHelper.CreatePostHttpResponse(url, str, 10000);
            }
            catch (WebException ex)
            {
                Logger.GetRoot().Error("车场服务器无法回调人脸下发结果", ex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("车场服务器无法回调人脸下发结果", ex);
                return false;
            }
            // Success means only that the post raised no exception. The response is closed without
            // its body or status being read.
            if (httpResponse != null) httpResponse.Close();
            return true;
        }
        #endregion

        #endregion
    }
}
