/*
 * Holds one volume setting in whole dB for an adjustment target and volume type. Its limits,
 * MinVolume and MaxVolume, start at -70 and 0. Setters notify only on a real change. IncVolume and
 * DecVolume step by 1 dB inside the limits, and ValidateVolumeValue clamps a typed value into
 * them, returning a message when it had to. The static helpers tell which kind/type pairs may be
 * adjusted and give the lower limit.
 */
using System;
using ResourceServiceLib.Properties;

namespace ClassLibrary
{
    /// <summary>
    /// 音質調整の対象
    /// </summary>
    public enum SoundQualityKind
    {
        AnalogInput,
        SoundQualityOut,
        BGM,
        Anc,
    }

    /// <summary>
    /// 音量の種類（BgmOffsetもVolumeに値を持つ）
    /// </summary>
    public enum VolumeType
    {
        Volume,
        BgmOffset,
    }

    /// <summary>
    /// 音量データ [dB]。最小値(GetMinVolume)は-∞として表示する
    /// </summary>
    public class SoundQualityData : DataModelBase
    {
        /// <summary>
        /// A new volume starts at 0 dB, which is also the default maximum.
        /// </summary>
        public const short InitPara_Volume = 0;
        private const short MinVolumeDefault = -70;
        private const short MaxVolumeDefault = 0;

        private short _Volume = InitPara_Volume;
        private short _MinVolume;
        private short _MaxVolume;
        private bool _IsEnableEdit = true;

        public SoundQualityData(SoundQualityKind kind, VolumeType type)
        {
            SQKind = kind;
            Type = type;
            // The limits are set on the fields, so constructing raises no notifications.
            _MinVolume = GetMinVolume(kind);
            _MaxVolume = MaxVolumeDefault;
        }

        public SoundQualityKind SQKind { get; private set; }

        public VolumeType Type { get; private set; }

        public short Volume
        {
            get { return _Volume; }
            set { if (_Volume == value) return; _Volume = value; OnNotifyPropertyChanged("Volume"); }
        }

        /// <summary>
        /// BGMオフセットでは音量との和が最小値を下回らないよう呼び出し側が設定する
        /// </summary>
        public short MinVolume
        {
            get { return _MinVolume; }
            set { if (_MinVolume == value) return; _MinVolume = value; OnNotifyPropertyChanged("MinVolume"); }
        }

        public short MaxVolume
        {
            get { return _MaxVolume; }
            set { if (_MaxVolume == value) return; _MaxVolume = value; OnNotifyPropertyChanged("MaxVolume"); }
        }

        public bool IsEnableEdit
        {
            get { return _IsEnableEdit; }
            set { if (_IsEnableEdit == value) return; _IsEnableEdit = value; OnNotifyPropertyChanged("IsEnableEdit"); }
        }

        public void IncVolume()
        {
            // Volume stops at MaxVolume; at the limit the call does nothing and raises no
            // notification.
            if (Volume < MaxVolume) Volume++;
        }

        public void DecVolume()
        {
            if (Volume > MinVolume) Volume--;
        }

        /// <summary>
        /// 範囲外はメッセージを返し、sValidateValueに範囲内へ補正した値を返す
        /// </summary>
        public string ValidateVolumeValue(short sValue, out short sValidateValue)
        {
            // Clamps into [MinVolume, MaxVolume]. With -70..0, an input of 5 gives 0 plus the
            // invalid-value message, while -10 stays -10 with an empty string.
            sValidateValue = Math.Min(Math.Max(sValue, MinVolume), MaxVolume);
            return (sValidateValue == sValue) ? string.Empty : Resources.UiSoundAdj_Msg_ValueIsInvalid;
        }

        /// <summary>
        /// 入力・出力の音量と出力のBGMオフセットが調整対象
        /// </summary>
        public static bool IsSelectableVolume(SoundQualityKind kind, VolumeType type)
        {
            // AnalogInput allows only Volume, SoundQualityOut allows both Volume and BgmOffset,
            // and BGM and Anc allow neither.
            switch (kind)
            {
                case SoundQualityKind.AnalogInput:
                    return type == VolumeType.Volume;
                case SoundQualityKind.SoundQualityOut:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns -70 dB for every kind.
        /// </summary>
        public static short GetMinVolume(SoundQualityKind kind)
        {
            return MinVolumeDefault;
        }
    }
}
