/*
 * Turns IBMS linkage on or off for one door of an access controller by writing the EnableIBMS
 * column of the matching Acss_DoorSet row. The handler checks controllerno, doorno and enable in
 * the request data and throws on bad input. It then runs one update and maps the affected row
 * count to a result code: 200 when a row changed, 500 when no door matched, and 600 when the
 * database call throws.
 */
namespace ALROREN.Service.Handlers.Customs
{
  using System;
  using System.Configuration;
  using ALROREN.Acss;
  using ALROREN.Center.Comm;
  using ALROREN.Center.Comm.Packets;
  using ALROREN.Center.WSModel;
  using ALROREN.Center.WSProxy;
  using ALROREN.Service.Configurations;
  using tordenia.os.Util;
  using TordeNia.Common.Data;
  using TordeNia.CardSystem.Server;
  using Newtonsoft.Json.Linq;

  /// <summary>
  /// 设置门点启用或禁用IBMS联动
  /// </summary>
  public class AcssDoorIbmsEnableHandler : HandlerBase
  {
    /// <summary>
    /// 初始化类<see cref="AcssDoorIbmsEnableHandler"/>
    /// </summary>
    /// <param name="config"></param>
    public AcssDoorIbmsEnableHandler(ServiceItemElement config)
      : base(config)
    { }

    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="req">请求包</param>
    /// <returns></returns>
    public override JsonPacket Handle(JsonPacket req)
    {
      ResJsonPacket res = new ResJsonPacket();
      string controllerno = null;
      int doorNo = 0;
      // Starts at -1 so that only a parsed 0 or 1 can pass the range check below.
      int enable = -1;

      // Validation failures throw instead of returning a failed packet, so the caller of Handle
      // gets an exception for bad input, unlike database errors, which become a code 600 response.
      if (req.Data["controllerno"] == null || req.Data["controllerno"].ToString() == "")
      {
        throw new Exception("控制器编号为空");
      }
      if (req.Data["doorno"] == null || req.Data["doorno"].ToString() == "")
      {
        throw new Exception("读头号为空");
      }
      if (!int.TryParse(req.Data["doorno"].ToString(), out doorNo))
      {
        throw new Exception("读头号无效");
      }
      if (req.Data["enable"] == null || req.Data["enable"].ToString() == "")
      {
        throw new Exception("是否启用为空");
      }
      if (!int.TryParse(req.Data["enable"].ToString(), out enable))
      {
        throw new Exception("是否启用无效");
      }
      // Only 0 (disable) and 1 (enable) are accepted; for example, enable=2 parses as an int but
      // is rejected here.
      if (enable != 0 && enable != 1)
      {
        throw new Exception("是否启用无效");
      }

      controllerno = req.Data["controllerno"].ToString();
      string word = enable == 1 ? "启用" : "禁用";
      try
      {
        // The controller number goes through TSqlBuilder.GetValue4SqlServer before it is quoted
        // into the statement, while doorNo and enable are already ints from TryParse.
        string sql = string.Format("update Acss_DoorSet set EnableIBMS={2} where controllerno='{0}' and doorno={1}", ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(controllerno), doorNo, enable);
        DbContext dbc = new DbContext(ConfigurationManager.AppSettings["DBConnection"]);

        int rows = dbc.Excute(sql);
        // Zero affected rows means no Acss_DoorSet row has that controller and door pair.
        if (rows > 0)
        {
          res.Status = true;
          res.Message = string.Format("IBMS{0}成功", word);
          res.Code = 200;
        }
        else
        {
          res.Message = string.Format("IBMS{0}失败：门点不存在", word);
          res.Code = 500;
        }
      }
      catch (Exception ex)
      {
        res.Message = string.Format("IBMS{0}失败：系统错误", word);
        res.Code = 600;
        ALROREN.Center.Comm.Logger.GetRoot().Error(string.Format("IBMS{0}失败:controllerno={1},doorNo={2}:", word, controllerno, doorNo), ex);
      }

      return res;
    }
  }

}
