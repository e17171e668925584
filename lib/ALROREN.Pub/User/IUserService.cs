using System.Collections.Generic;

namespace ALROREN.Pub.User
{
    /// <summary>
    /// 人员服务 (Pub_HR_User) 与操作员 (Pub_Operator)
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// 按人员编号取人员；没有时为 null
        /// </summary>
        UserModel GetUser(string userNo);

        /// <summary>
        /// 按证件号取人员；没有时为 null
        /// </summary>
        UserModel GetUserByIDCard(string idCard);

        /// <summary>
        /// 按手机号取人员；没有时为 null
        /// </summary>
        UserModel GetUserByMobile(string mobile);

        /// <summary>
        /// 按手机号、姓名、部门查找人员，空条件不参与查询 (部门为 0 时不限)
        /// </summary>
        List<UserModel> GetUserList(string mobile, string name, int deptId);

        /// <summary>
        /// 默认受访人 (系统参数 Guest/DefaultVisitedUserNo 的人员)；未设置或人员不存在时为 null
        /// </summary>
        UserModel GetDefaultVisitedUser();

        /// <summary>
        /// 新增人员；未指定编号时取现有数字编号的最大值加 1 (8 位)，写回 model.UserNo
        /// </summary>
        void AddUser(UserModel model);

        /// <summary>
        /// 修改人员，返回更新的行数
        /// </summary>
        int UpdateUser(UserModel model);

        void UpdateUserMobile(string userNo, string mobile);

        /// <summary>
        /// 操作员名称；没有时为 null
        /// </summary>
        string GetOperName(int operId);
    }
}
