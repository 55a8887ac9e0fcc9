/*
 * Holds fixed limits for the configuration data: unit and terminal counts per VX and RM model,
 * priority and parameter ranges, and list sizes. It also defines DataClassException, which carries
 * a DMECode. Each Get function switches on a model or event type and returns the matching
 * constant. For values a function does not list it returns 0, an empty string or MaxPriority.
 * Several static readonly fields are computed from others. C# sets them in declaration order, so a
 * derived field must stay below the fields it reads or it sees 0.
 */
using ResourceServiceLib;
using System;
using System.Collections.Generic;

namespace DataClass
{
    /// <summary>
    /// Carries a DMECode next to the usual message and inner exception so callers can branch on the
    /// kind of error.
    /// </summary>
    public class DataClassException : ApplicationException
    {
        public DataClassException(DMECode code)
            : base()
        {
            Code = code;
        }
        public DataClassException(DMECode code, string message)
            : base(message)
        {
            Code = code;
        }
        public DataClassException(DMECode code, string message, Exception e)
            : base(message, e)
        {
            Code = code;
        }
        public DMECode Code { get; set; }
        /// <summary>
        /// The text is a fixed English phrase for the code, then a blank line and the message when
        /// one was given. The override replaces the default text, so logging the exception's
        /// ToString shows no type name, stack trace or inner exception.
        /// </summary>
        public override string ToString()
        {
            string msg;
            switch (Code)
            {
                case DMECode.Succeeded:
                    msg = "Succeeded.";
                    break;
                case DMECode.PayloadLength:
                    msg = "Payload length error.";
                    break;
                case DMECode.InvalidParam:
                    msg = "Invalid parameter.";
                    break;
                case DMECode.UnSupported:
                    msg = "Unsupported format.";
                    break;
                case DMECode.UnSupportedVersion:
                    msg = "Unsupported version.";
                    break;
                default:
                    msg = "Error occurred.";
                    break;
            }
            if (!string.IsNullOrEmpty(base.Message))
            {
                msg = msg + "\n\n" + base.Message;
            }
            return msg;
        }

    }
    public static class DataConst
    {
        /// <summary>
        /// Equals ushort.MaxValue. Tag.Set assigns it as the TagId of a tag whose header or payload
        /// does not fit in the given data.
        /// </summary>
        public const ushort NoID = 65535;
        /// <summary>
        /// 未定義(コード無し)を表す値。列挙子の初期化子に使うため const。
        /// </summary>
        public const int UnDefine = -1;
        internal const string Sep = ", ";

        //////////////////////////////
        // VX
        //////////////////////////////
        public static readonly byte MinVxUnit = 1, MaxVxUnit = 40;

        /// <summary>
        /// Returns a localized display name from the resource library, or an empty string for any
        /// model not listed.
        /// </summary>
        public static string GetVxModelName(VXModel model)
        {
            switch (model)
            {
                case VXModel.VX3004F:
                    return ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3004F;
                case VXModel.VX3008F:
                    return ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3008F;
                case VXModel.VX3016F:
                    return ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3016F;
            }
            return string.Empty;
        }

        /// <summary>
        /// VX3004F gives 4 whatever the flags. VX3008F gives 3 with standby and 2 without. VX3016F
        /// gives 2 when either standby or mode2bus is set, else 1. For example, VX3016F with
        /// standby false and mode2bus true gives 2.
        /// </summary>
        public static byte GetMaxAmpCH(VXModel model, bool standby, bool mode2bus)
        {
            switch (model)
            {
                case VXModel.VX3004F: return 4;
                case VXModel.VX3008F: return (byte)(standby ? 3 : 2);
                case VXModel.VX3016F: return (byte)((standby || mode2bus) ? 2 : 1);
            }
            return 0;
        }

        /// <summary>
        /// The ab flag only changes the result for VX3004F: 8 with it, 4 without. VX3008F gives 8,
        /// VX3016F gives 16, and other values give 0.
        /// </summary>
        public static byte GetMaxZone(VXModel model, bool ab)
        {
            switch (model)
            {
                case VXModel.VX3004F: return ab ? MaxZone3004AB : MaxZone3004;
                case VXModel.VX3008F: return MaxZone3008;
                case VXModel.VX3016F: return MaxZone3016;
            }
            return 0;
        }
        public static readonly byte
            MaxVxMulticastStreamCh = 8;

        //////////////////////////////
        // RM
        //////////////////////////////
        public static readonly byte MaxRmOnRslink = 4, MaxRm = (byte)(MaxRmOnRslink * 2);

        /// <summary>
        /// Same pattern as GetVxModelName: a localized resource string per RM model, with an empty
        /// string otherwise. MaxRm above is twice MaxRmOnRslink, which is 8.
        /// </summary>
        public static string GetRmModelName(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM200SF:
                    return ResourceServiceLib.Properties.Resources.UiEqu_RM_200SF;
                case RMModel.RM300X:
                    return ResourceServiceLib.Properties.Resources.UiEqu_RM_300X;
                case RMModel.RM500:
                    return ResourceServiceLib.Properties.Resources.UiEqu_RM_500;
            }
            return string.Empty;
        }
        /// <summary>
        /// Allowed range of extension unit counts per RM model. RM500 needs at least one, the
        /// others may have none.
        /// </summary>
        public static readonly byte MinRmExt_200SF = 0, MinRmExt_300X = 0, MinRmExt_500 = 1;
        public static readonly byte MaxRmExt_200SF = 4, MaxRmExt_300X = 7, MaxRmExt_500 = 8;
        /// <summary>
        /// Keys added by each extension unit. GetRmFuncKeyCount multiplies this by the extension
        /// count.
        /// </summary>
        public static readonly byte
            RmExtKey_200SF = 20,
            RmExtKey_300X = 10,
            RmExtKey_500 = 10;


        //////////////////////////////
        // 外部端子
        //////////////////////////////
        public static readonly byte MaxAmp = 5, MaxIm = 2,
            BeginIm = (byte)(MaxAmp + 1);

        /// <summary>
        /// MaxZone is the largest per-model count, 16, and the per-model values are what GetMaxZone
        /// returns.
        /// </summary>
        public static readonly byte
            MaxZone3004 = 4,
            MaxZone3004AB = 8,
            MaxZone3008 = 8,
            MaxZone3016 = 16,
            MaxZone = MaxZone3016;

        public static readonly byte
            MaxAIn = 4;

        /// <summary>
        /// MaxCin = 16 + 2 = 18.
        /// </summary>
        public static readonly byte
            MaxCinGen = 16,
            MaxCinRev = 2,
            MaxCin = (byte)(MaxCinGen + MaxCinRev);

        /// <summary>
        /// Each model's output count adds 8 general outputs to its model-specific count: 3004 and
        /// 3008 give 16, 3016 gives 24, and MaxCout is 24. GenCoutStartID is 16.
        /// </summary>
        public static readonly byte
            MaxCoutAtt3004 = 8,
            MaxCoutAtt3008 = 8,
            MaxCoutAtt3016 = 16,
            MaxCoutGen = 8,
            MaxCout3004 = (byte)(MaxCoutAtt3004 + MaxCoutGen),
            MaxCout3008 = (byte)(MaxCoutAtt3008 + MaxCoutGen),
            MaxCout3016 = (byte)(MaxCoutAtt3016 + MaxCoutGen),
            GenCoutStartID = 16,
            MaxCout = MaxCout3016;

        public static readonly byte
            MaxRmCin = 1,
            MaxRmCout = 1,
            BeginRmCin = 40;

        /// <summary>
        /// Returns the model-specific output count without the general outputs, 0 for unlisted
        /// models.
        /// </summary>
        public static byte GetMaxCOutAtt(VXModel model)
        {
            switch (model)
            {
                case VXModel.VX3004F: return MaxCoutAtt3004;
                case VXModel.VX3008F: return MaxCoutAtt3008;
                case VXModel.VX3016F: return MaxCoutAtt3016;
            }
            return 0;
        }
        /// <summary>
        /// Returns the full output count, model-specific plus general, 0 for unlisted models.
        /// </summary>
        public static byte GetMaxCOut(VXModel model)
        {
            switch (model)
            {
                case VXModel.VX3004F: return MaxCout3004;
                case VXModel.VX3008F: return MaxCout3008;
                case VXModel.VX3016F: return MaxCout3016;
            }
            return 0;
        }
        /// <summary>
        /// Only RM300X has base function keys (10). Every other model relies on extension units for
        /// its function keys.
        /// </summary>
        public static byte GetRmBaseFuncKeyCount(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM300X:
                    return 10;
            }
            return 0;
        }
        /// <summary>
        /// Only RM500 has a contact input, one. Every other model gives 0.
        /// </summary>
        public static byte GetMaxRmCIn(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM500:
                    return MaxRmCin;
            }
            return 0;
        }
        /// <summary>
        /// Only RM500 has a contact output, one. Every other model gives 0.
        /// </summary>
        public static byte GetMaxRmCOut(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM500:
                    return MaxRmCout;
            }
            return 0;
        }
        public static byte GetRmExtKey(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM200SF: return RmExtKey_200SF;
                case RMModel.RM300X: return RmExtKey_300X;
                case RMModel.RM500: return RmExtKey_500;
            }
            return 0;
        }
        public static byte GetMinRmExt(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM200SF: return MinRmExt_200SF;
                case RMModel.RM300X: return MinRmExt_300X;
                case RMModel.RM500: return MinRmExt_500;
            }
            return 0;
        }
        public static byte GetMaxRmExt(RMModel model)
        {
            switch (model)
            {
                case RMModel.RM200SF: return MaxRmExt_200SF;
                case RMModel.RM300X: return MaxRmExt_300X;
                case RMModel.RM500: return MaxRmExt_500;
            }
            return 0;
        }
        /// <summary>
        /// The result is the base keys plus keys per extension times the extension count, where
        /// extUnit -1 means the model's maximum. By default RM300X gives 10 + 10×7 = 80, RM200SF
        /// 20×4 = 80 and RM500 10×8 = 80. RM200SF with 2 extensions gives 40. The sum is cast to
        /// byte, so a large extUnit wraps: RM200SF with 13 gives 260, stored as 4.
        /// </summary>
        public static byte GetRmFuncKeyCount(RMModel model, int extUnit = -1)
        {
            return (byte)(GetRmBaseFuncKeyCount(model) + GetRmExtKey(model) * (extUnit == -1 ? GetMaxRmExt(model) : extUnit));
        }
        /// <summary>
        /// This is a lazy iterator, so nothing runs until it is enumerated. It yields the model's
        /// leading key numbers (0–3 for RM200SF and RM300X, 86–90 for RM500), then 4, then 85 if
        /// withEmgTalk, then one number per function key from 5 up. An unlisted model yields
        /// nothing. Example: RM200SF with extUnit 1 gives 0,1,2,3,4 and then 5 through 24.
        /// </summary>
        public static IEnumerable<byte> GetRmKeys(RMModel model, int extUnit = -1, bool withEmgTalk = false)
        {
            switch (model)
            {
                case RMModel.RM200SF:
                case RMModel.RM300X:
                    yield return 0;
                    yield return 1;
                    yield return 2;
                    yield return 3;
                    break;
                case RMModel.RM500:
                    yield return 86;
                    yield return 87;
                    yield return 88;
                    yield return 89;
                    yield return 90;
                    break;
                default:
                    yield break;
            }
            yield return 4;
            if (withEmgTalk)
            {
                yield return 85;
            }

            // The count is taken once before the loop. With any model's default maximum of 80 keys
            // the numbers run 5 to 84.
            for (int i = 0, count = GetRmFuncKeyCount(model, extUnit); i < count; ++i)
            {
                yield return (byte)(5 + i);
            }
        }

        //////////////////////////////
        // Pr
        //////////////////////////////
        public static readonly byte
            MaxPm = 1;
        /// <summary>
        /// 1 × 40 = 40. It is widened to ushort so the product cannot wrap if either factor grows.
        /// </summary>
        public static readonly ushort
            MaxAllPm = (ushort)(MaxPm * MaxVxUnit);
        public static readonly byte
            MaxPmAin = 8,
            MaxPmCin = 20,
            MaxPmCout = 10;
        public static readonly byte
            BeginPmAin = 10,
            BeginPmCin = 20;
        public static readonly byte
            MaxPmUnicastInCh = 7,
            MaxPmUnicastOutCh = 7,
            MaxPmMulticastCh = 15;


        //////////////////////////////
        // 制御
        //////////////////////////////
        public static readonly byte
            StartRangeCt = 0,
            MaxCt = 2;
        public static readonly byte
            StartEventRangeCt = 0,
            MaxCtVol = 8,
            MaxCtKey = 9;

        //////////////////////////////
        // エリアネットワーク
        //////////////////////////////
        public static readonly byte
            MaxNetworkArea = 8;

        //////////////////////////////
        // その他パラメータレンジ
        //////////////////////////////
        public static readonly Range<sbyte> BackLightOffTime = new Range<sbyte>(1, 15, 1, 3,
            new KeyValuePair<Range<sbyte>.SP, sbyte>(Range<sbyte>.SP.OFF, 0),
            new KeyValuePair<Range<sbyte>.SP, sbyte>(Range<sbyte>.SP.ON, 16)
        );
        public static readonly Range<sbyte>
            ReductionVolume = new Range<sbyte>(-1, -40, 1, -40, -70);
        public static readonly Range<byte>
            PulseWidth = new Range<byte>(0, 59, 0),
            Rm500_PulseWidth = new Range<byte>(0, 59, 0),
            PhaseTransitionMinute = new Range<byte>(0, 20, 1, 0, 0),
            PhaseTransitionSecond = new Range<byte>(0, 50, 10, 0, 0);
        public static readonly Range<sbyte>
            Volume = new Range<sbyte>(0, -70, 0);

        //////////////////////////////
        // タグデータ
        //////////////////////////////
        public static readonly int
            MaxNameLength = 32;

        //////////////////////////////
        // 優先度
        //////////////////////////////
        public static readonly ushort
            MaxPriority = 1024;
        /// <summary>
        /// Each event type has its own priority range, and GetPriorityDefault reads the Default of
        /// the matching one.
        /// </summary>
        public static readonly Range<ushort>
            PriorityEmergency = new Range<ushort>(0, 127, 99),
            PriorityAlert = new Range<ushort>(128, 511, 199),
            PriorityEvacuate = new Range<ushort>(128, 511, 149),
            PriorityRestoration = new Range<ushort>(128, 511, 249),
            PriorityWarning = new Range<ushort>(0, 1023, 49),
            PriorityGeneral = new Range<ushort>(512, 1023, 599),
            PriorityBGM = new Range<ushort>(512, 1023, 799);
        /// <summary>
        /// Any event type not listed, including future enum values, gets MaxPriority (1024) rather
        /// than an exception.
        /// </summary>
        public static ushort GetPriorityDefault(EvType type)
        {
            switch (type)
            {
                case EvType.Emergency: return PriorityEmergency.Default;
                case EvType.Alert: return PriorityAlert.Default;
                case EvType.Evacuate: return PriorityEvacuate.Default;
                case EvType.Restoration: return PriorityRestoration.Default;
                case EvType.Warning: return PriorityWarning.Default;
                case EvType.General: return PriorityGeneral.Default;
                case EvType.BGM: return PriorityBGM.Default;
                default: return MaxPriority;
            }
        }

        //////////////////////////////
        // 外部機器用任意IPアドレス
        //////////////////////////////
        public static readonly byte
            IP_PmStart = 51,
            IP_CtStart = (byte)(IP_PmStart + 60);

        //////////////////////////////
        // その他
        //////////////////////////////
        public static readonly sbyte
            NoItem = -1;
        /// <summary>
        /// Capacity limits for the timer program lists.
        /// </summary>
        public static readonly ushort
            MaxDayProgram = 10,
            MaxDayProgramContents = 50,
            MaxWeekProgram = 7,
            MaxHolidayProgram = 50;
        /// <summary>
        /// Capacity limits for the message and pattern lists.
        /// </summary>
        public static readonly ushort
            MaxEvMessage = 1024,
            MaxZonePattern = 1024,
            MaxCoutPattern = 1024;
        /// <summary>
        /// Capacity limits for emergency sequences and their phases.
        /// </summary>
        public static readonly byte
            MaxEmgSequence = 32,
            MaxEmgSequencePhase = 3,
            MaxEmgSequencePhaseExt = 30;
        /// <summary>
        /// Capacity limits for emergency and failure patterns and for mail recipients and lists.
        /// </summary>
        public static readonly ushort
            MaxEmgPattern = 1024,
            MaxFailurePattern = 1024,
            MaxMailRecipient = 40,
            MaxMailingList = 40;
        public static readonly byte
            MaxSystem = 4;
    }
}
