namespace ALROREN.Park.SCardCharge
{
    #region 查询参数

    /// <summary>
    /// 查询参数
    /// </summary>
    public class InfoParameter : Parameter
    {
    }
    #endregion
}
