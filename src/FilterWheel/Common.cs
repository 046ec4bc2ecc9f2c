namespace Filter
{
    /// <summary>
    /// 公共消息
    /// </summary>
     class Common
    {
        /// <summary>
        /// These records are used only as message types for WeakReferenceMessenger.
        /// </summary>
        public record IsConnectedMessage(bool isEnable);
        /// <summary>
        /// 语言切换
        /// </summary>
        public record LanguageSwitchMessage(int index);
    }
}
