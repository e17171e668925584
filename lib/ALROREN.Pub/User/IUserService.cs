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
