/*
 * Response package type that adds nothing to ResPackage beyond its own parameterless constructor.
 */
namespace ALROREN.Service.Packages
{
  using TordeNia.CardSystem.Server.Packages;

  public class X5010ResPackage : TordeNia.CardSystem.Server.Packages.ResPackage
  {
    #region 构造函数
    public X5010ResPackage()
      : base()
    {

    }
    #endregion
  }
}
