using System;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 不整合ブール値種別
    /// </summary>
    [Flags]
    public enum InvalidType
    {
        /// <summary>
        /// 不整合なし
        /// </summary>
        None = 0,

        /// <summary>
        /// 不整合(VXD)
        /// </summary>
        VXD = 1 << 0,

        /// <summary>
        /// 不整合(VXP)
        /// </summary>
        VXP = 1 << 1,

        /// <summary>
        /// 不整合(VXT)
        /// </summary>
        VXT = 1 << 2,

        /// <summary>
        /// 不整合(組合情報)
        /// </summary>
        COMBINE = VXD | VXP,

        /// <summary>
        /// 不整合(タイマー)
        /// </summary>
        TIMER = VXT | VXD,

        /// <summary>
        /// すべての不整合(値未設定無し)
        /// </summary>
        ALL = VXT | VXD | VXP,
    }
}
