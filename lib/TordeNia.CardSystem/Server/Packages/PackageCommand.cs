namespace TordeNia.CardSystem.Server.Packages
{
    /// <summary>
    /// 命令字
    /// </summary>
    public enum PackageCommand : ushort
    {
        /// <summary>
        /// 服务器通知设备播放提示语音
        /// </summary>
        SVR_DEV_PLAY_PROMPTS = 0x5009
    }
}
