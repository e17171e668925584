namespace ALROREN.Park.States
{
    /// <summary>
    /// 状态服务提供者
    /// </summary>
    public interface IStateProvider
    {
        /// <summary>
        /// Returns the current state from this provider.
        /// </summary>
        State GetState();
    }
}
