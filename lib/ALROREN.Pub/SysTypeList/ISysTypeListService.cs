namespace ALROREN.Pub.SysTypeList
{
    /// <summary>
    /// 系统类型字典 (Sys_TypeList: SysType, ItemID, ItemValue, LangID)
    /// </summary>
    public interface ISysTypeListService
    {
        /// <summary>
        /// 字典项的显示值 (中文，LangID 1)；没有时为 null
        /// </summary>
        string GetItemValue(string sysType, int itemId);
    }
}
