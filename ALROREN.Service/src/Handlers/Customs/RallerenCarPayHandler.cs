/*
 * Handles a parking-fee payment request by forwarding plate, entry timestamp, duration and fee to
 * a remote pay endpoint set in RalleRen.CarPay.Address. Handle checks the four fields; CarPay then
 * gets a token through RallerenUtil.GetToken, posts a form-encoded body and deserializes the JSON
 * reply into RallerenCarPayResponse. CarPay reports token, network and parse failures as a
 * RallerenCarPayResponse with success false instead of throwing, so Handle mainly branches on that
 * flag. RallerenCarPayRequset mirrors the form fields, and RallerenCarPayResponseData is the data
 * node of the reply.
 */
namespace ALROREN.Service.Handlers.Customs
{
  using System;
  using ALROREN.Center.Comm.Packets;
  using ALROREN.Service.Configurations;
  using tordenia.os.Util;
  using ALROREN.Park.Ralleren;
  using System.Net;
  using ALROREN.Center.Comm;
  using HttpHelper = ALROREN.Center.Comm.HttpHelper;
  using System.Text;

  /// <summary>
  /// 车安通处理停车费用接口
  /// </summary>
  public class RallerenCarPayHandler : HandlerBase
  {
    /// <summary>
    /// 初始化类<see cref="RallerenCarPayHandler"/>
    /// </summary>
    /// <param name="config"></param>
    public RallerenCarPayHandler(ServiceItemElement config)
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
      ResJsonPacket res = new ResJsonPacket();

      string plate = "";
      string timestamp = "";
      
      if (req.Data == null)
      {
        return new ResJsonPacket(false, 500, "参数为空");
      }
      if (req.Data["plate"] != null && !string.IsNullOrEmpty(req.Data["plate"].ToString()))
      {
        plate = req.Data["plate"].ToString();
      }
      else
      {
        return new ResJsonPacket(false, 500, "车牌号码不能为空");
      }
      if (req.Data["timestamp"] != null && !string.IsNullOrEmpty(req.Data["timestamp"].ToString()))
      {
        timestamp = req.Data["timestamp"].ToString();
      }
      else
      {
        return new ResJsonPacket(false, 500, "入场时间戳不能为空");
      }

      int duration;
      // duration and fee must be integers, so a value such as 12.5 fails int.TryParse and is
      // rejected; the timestamp is passed on as text with no format check.
      if (req.Data["duration"] == null || !int.TryParse(req.Data["duration"].ToString(), out duration))
      {
        return new ResJsonPacket(false, 500, "停车时长为空或非整型数字");
      }
      int fee;
      if (req.Data["fee"] == null || !int.TryParse(req.Data["fee"].ToString(), out fee))
      {
        return new ResJsonPacket(false, 500, "缴费金额为空或非整型数字");
      }


      try
      {
        RallerenCarPayResponse resp = CarPay(plate, timestamp, duration, fee);
        if (resp.success)
        {
          // Success uses Code 0 and a remote failure uses Code 1, while 500 is kept for exceptions
          // thrown out of CarPay.
          res.Code = 0;
          res.Status = true;
          // The whole remote response, including traceId and the data node with order status, fee
          // and discount, is serialized into Data.
          res.Data = ObjectFactory.JsonSerialize(resp);
        }
        else
        {
          res.Code = 1;
          res.Status = false;
          res.Message = resp.message;
        }
        
      }
      catch (Exception ex)
      {
        res.Code = 500;
        res.Status = false;
        res.Message = ex.Message;
      }

      return res;
    }

    /// <summary>
    /// 车安通车辆缴费查询
    /// </summary>
    /// <param name="plate"></param>
    /// <param name="timestamp"></param>
    /// <param name="duration"></param>
    /// <param name="fee"></param>
    /// <returns></returns>
    private RallerenCarPayResponse CarPay(string plate, string timestamp, int duration, int fee)
    {
      // result stays null until a failure is recorded; the second try parses the HTTP reply only
      // while result is still null, so an earlier failure is returned as it is.
      RallerenCarPayResponse result = null;
      HttpWebResponse httpres = null;
      string url = tordenia.os.Util.Config.Get("RalleRen.CarPay.Address");

      RallerenToken token = RallerenUtil.GetToken();
      if (token == null)
        return new RallerenCarPayResponse(false, "token获取失败");

      // A null token, a token code other than 1, and a blank Token value all give the same token
      // failure message.
      if (token.code != 1 || string.IsNullOrWhiteSpace(token.data.Token))
        return new RallerenCarPayResponse(false, "token获取失败");

      // Only the plate is URL-encoded; the token and timestamp are inserted as given, and duration
      // and fee are ints, so duration 30 and fee 500 appear as duration=30&fee=500.
      string data = string.Format("token={0}&plate={1}&timestamp={2}&duration={3}&fee={4}", token.data.Token, HttpHelper.UrlEncode(plate, Encoding.UTF8), timestamp, duration, fee);
      // The token is replaced by *** before the body is written to the log.
      ALROREN.Center.Comm.Logger.GetRoot().Info(string.Format("招商CMpark车辆缴费查询：url：【{0}】\r\n data【{1}】", url, data.Replace(token.data.Token, "***")));
      try
      {
        // The post uses a 10000 ms timeout and the form-urlencoded content type matching the body
        // built above.
        httpres = HttpHelper.CreatePostHttpResponse(url, data, 10000, "application/x-www-form-urlencoded", null);
      }
      catch (WebException ex)
      {
        // Network errors and other exceptions are handled the same way: logged, then recorded as a
        // failed result so that the parse step below is skipped.
        ALROREN.Center.Comm.Logger.GetRoot().Error("车辆缴费查询失败", ex);
        result = new RallerenCarPayResponse(false, "车辆缴费查询失败");
      }
      catch (Exception ex)
      {
        ALROREN.Center.Comm.Logger.GetRoot().Error("车辆缴费查询失败", ex);
        result = new RallerenCarPayResponse(false, "车辆缴费查询失败");
      }

      try
      {
        if (result == null)
        {
          string resultJson = HttpHelper.GetResponseString(httpres);
          ALROREN.Center.Comm.Logger.GetRoot().Debug("车辆缴费查询返回的数据：\r\n" + resultJson);
          // Deserialization fills success, message and data from the remote JSON, and a parse
          // exception is turned into a failure result below.
          result = ObjectFactory.JsonDeserialize<RallerenCarPayResponse>(resultJson);
        }

      }
      catch (Exception ex)
      {
        ALROREN.Center.Comm.Logger.GetRoot().Error("无法解析车辆缴费查询的结果", ex);
        result = new RallerenCarPayResponse(false, "无法解析车辆缴费查询的结果");
      }

      return result;
    }
  }

  /// <summary>
  /// 请求数据
  /// </summary>
  public class RallerenCarPayRequset
  {
    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public string token { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public string plate { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public string timestamp { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int duration { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int fee { get; set; }
  }

  /// <summary>
  /// 车辆缴费信息查询结果
  /// </summary>
  public class RallerenCarPayResponse
  {
    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public string traceId { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public bool fail { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int code { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public bool success { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public string action { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int runTime { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public string message { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public long timestamp { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public RallerenCarPayResponseData data { get; set; }

    /// <summary>
    /// 初始化类<see cref="RallerenCarPayResponse"/>
    /// </summary>
    public RallerenCarPayResponse()
    { }

    /// <summary>
    /// 初始化类<see cref="RallerenCarPayResponse"/>
    /// </summary>
    /// <param name="success"></param>
    /// <param name="msg"></param>
    public RallerenCarPayResponse(bool success, string msg)
    {
      // CarPay uses this to build local failure results; the other fields keep their defaults,
      // such as code 0 and data null.
      this.success = success;
      this.message = msg;
    }
  }

  /// <summary>
  /// 停车缴费查询
  /// </summary>
  public class RallerenCarPayResponseData
  {
    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int order_status { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int fee { get; set; }

    /// <summary>
    /// 获取或设置
    /// </summary>
    /// <returns></returns>
    public int discount { get; set; }
  }
}
