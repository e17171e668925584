/*
 * Provides a lazily created single manager for face download result callbacks. It supplies its
 * base class with ResultCallbackProcessor instances that take over its update interval.
 */
using ALROREN.Center.Comm.Packets;
using tordenia.os.Util;

namespace ALROREN.Service.ResultCallback
{
    /// <summary>
    /// 人脸下传结果回调管理器
    /// </summary>
    public class ResultCallbackManager : ResultCallbackManagerBase
    {
        #region 变量和属性
        /// <summary>
        /// 单例对象
        /// </summary>
        private static ResultCallbackManager _resultCallbackManager = null;

        /// <summary>
        /// 获取该类的唯一实例（单例对象）
        /// <returns>返回ResultCallbackManager对象，为空时会初始化实例.</returns>
        /// </summary>
        public static ResultCallbackManager Instance()
        {
            // The instance is created on the first call and reused on every later call.
            if (_resultCallbackManager == null)
            {
                _resultCallbackManager = new ResultCallbackManager();
            }

            return _resultCallbackManager;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 创建队列处理对象
        /// </summary>
        /// <returns></returns>
        protected override IResultCallbackProcessor NewProcess()
        {
            // The interval is copied when the processor is created, so later changes to the
            // manager's UpdateInterval don't reach processors that already exist.
            return new ResultCallbackProcessor(this) { UpdateInterval = this.UpdateInterval };
        }

        #endregion
    }
}
