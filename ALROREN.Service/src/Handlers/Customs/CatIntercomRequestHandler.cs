/*
 * Asks CAToneParkWebService to start an intercom call to the device named by controllerNo, for the
 * park whose ID comes from the CatAreaID setting. Missing data or a missing controller number
 * returns a 500 packet at once. Otherwise the response starts as a success with code 200 and is
 * downgraded when the service returns a nonzero ErrCode or any step throws.
 */
namespace ALROREN.Service.Handlers.Customs
{
  using System;
  using ALROREN.Service.Configurations;
  using ALROREN.Center.Comm;
  using ALROREN.Center.Comm.Packets;
  using ALROREN.Center.WSModel;
  using ALROREN.Center.WSProxy;
  using tordenia.os.Util;
  using Newtonsoft.Json.Linq;
  using ResResult = ALROREN.Center.WSModel.ResResult;

  /// <summary>
  /// 车安通向设备发送对讲请求
  /// </summary>
  public class CatIntercomRequestHandler : HandlerBase
  {
    /// <summary>
    /// 初始化类<see cref="CatIntercomRequestHandler"/>
    /// </summary>
    /// <param name="config"></param>
    public CatIntercomRequestHandler(ServiceItemElement config)
      : base(config)
    {
    }

    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="req">请求包</param>
    /// <returns></returns>
    public override JsonPacket Handle(JsonPacket req)
    {
      int parkId = 0;
      if (req.Data == null)
      {
        return new ResJsonPacket(false, 500, "参数为空");
      }
      if (req.Data["controllerNo"] == null || string.IsNullOrEmpty(req.Data["controllerNo"].ToString()))
      {
        return new ResJsonPacket(false, 500, "控制器编号为空");
      }
      // When CatAreaID is unset, parkId stays 0; a non-numeric value makes int.Parse throw here,
      // outside the try block, so the exception reaches the caller.
      if (!string.IsNullOrEmpty(ConfigUtil.Get("CatAreaID")))
      {
        parkId = int.Parse(ConfigUtil.Get("CatAreaID"));
      }
      ResJsonPacket res = new ResJsonPacket();
      res.Code = 200;
      res.Status = true;

      try
      {
        CAToneParkWebService cp = WSProxyFactory.GetCAToneParkWebService();
        ResResult rr = cp.RequestIntercom(parkId, req.Data["controllerNo"].ToString());
        // A null result is turned into an exception so that the catch below produces the 500
        // response and the log entry.
        if (rr == null)
        {
          throw new Exception("服务器无响应");
        }
        if (rr.ErrCode != 0)
        {
          // 车安通工号未激活且车安通账号余额为0的情况，码率要求激活
          if (rr.ErrCode == 200)
          {
            res.Code = 500;
          }
          else
          {
            // Any other nonzero service code passes through unchanged as the response Code; for
            // example, ErrCode 3 gives Code 3.
            res.Code = rr.ErrCode;
          }

          res.Status = false;
          res.Message = rr.ErrMsg;

          tordenia.os.Util.Logger.GetRoot().Error(string.Format("向车安通发送对讲请求时出现错误：{0}", rr.ErrMsg));
        }
      }
      catch (Exception ex)
      {
        res.Code = 500;
        res.Status = false;
        res.Message = ex.Message;

        tordenia.os.Util.Logger.GetRoot().Error("向车安通发送对讲请求时出现错误：", ex);
      }

      return res;
    }
  }
}
