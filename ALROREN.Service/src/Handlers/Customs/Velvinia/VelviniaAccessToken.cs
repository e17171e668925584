namespace ALROREN.Service.Handlers.Customs.Velvinia
{
  using System.Runtime.Serialization;

  /// <summary>
  /// The token response inherits its common fields from VelviniaResponse and adds the data node.
  /// </summary>
  [DataContract]
  public class VelviniaAccessToken : VelviniaResponse
  {
    private VelviniaAccessTokenData data;

    [DataMember(Name = "data")]
    public VelviniaAccessTokenData Data { get => data; set => data = value; }
  }
  [DataContract]
  public class VelviniaAccessTokenData
  {
    private string token;
    /// <summary>
    /// 获取或设置 访问令牌
    /// </summary>
    [DataMember(Name = "accessToken")]
    public string Token
    {
      get => token;
      set => token = value;
    }
  }
}
