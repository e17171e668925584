using System.Collections.Generic;

namespace ALROREN.Elev.Grant
{
    /// <summary>
    /// 梯控权限服务
    /// </summary>
    public interface IGrantService
    {
        /// <summary>
        /// 权限组的明细，按控制器、楼层排序
        /// </summary>
        List<GrantDModel> GetGrantDList(int grantId);
    }
}
