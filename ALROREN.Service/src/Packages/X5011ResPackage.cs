/*
 * Response package whose first Data element is the execution result, which GetResultDesc turns
 * into a readable description.
 */
namespace ALROREN.Service.Packages
{
  using TordeNia.CardSystem.Server.Packages;

  public class X5011ResPackage : TordeNia.CardSystem.Server.Packages.ResPackage
  {
    #region 构造函数
    public X5011ResPackage()
      : base()
    {

    }
    #endregion



    /// <summary>
    /// 执行结果
    /// </summary>
    public int Result
    {
      get
      {
        // Reads Data[0] on every access; nothing is cached.
        return Data[0];
      }
    }

    /// <summary>
    /// 得到接口执行结果描述
    /// </summary>
    /// <returns>接口执行结果描述</returns>
    public string GetResultDesc()
    {
      // Any Result other than 0, 1 or 2 keeps this unknown description.
      string strResultDesc = "未知";

      switch (this.Result)
      {
        case 0:
          strResultDesc = "成功";
          break;
        case 1:
          strResultDesc = "失败";
          break;
        case 2:
          strResultDesc = "设备超时未应答";
          break;
      }

      return strResultDesc;
    }
  }
}
