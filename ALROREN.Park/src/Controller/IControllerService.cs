namespace ALROREN.Park.Controller
{
    /// <summary>
    /// Controllers can be looked up by device id, by number, or by remark.
    /// </summary>
    public interface IControllerService
    {
        /// <summary>
        /// 获取控制器
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        ControllerModel GetController(int deviceID);

        /// <summary>
        /// 获取控制器
        /// </summary>
        /// <param name="controllerNo"></param>
        /// <returns></returns>
        ControllerModel GetController(string controllerNo);

        /// <summary>
        /// 获取控制器
        /// </summary>
        /// <param name="remark"></param>
        /// <returns></returns>
        ControllerModel GetControllerByRemark(string remark);
    }
}
