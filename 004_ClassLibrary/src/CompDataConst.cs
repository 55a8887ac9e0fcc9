/*
 * Supplies the compressor's default parameters and threshold limits as static members, read by
 * CompData and the value dialog. tbInitPara is a static readonly struct, so its fields cannot be
 * reassigned outside a static constructor.
 */
using System;

namespace ClassLibrary
{
    public class CompDataConst
    {
        public struct COMPPARAM
        {
            public short dThreshold;
            public byte dRatio;
            public byte dKneeType;
            public Int16 dAttackTime;
            public Int16 dReleaseTime;
            public short dGain;
        }

        /// <summary>
        /// 初期値: スレッショルド0dB、レシオ1:1、ハードニー、アタック0.2ms、リリース10ms、ゲイン0dB
        /// </summary>
        public static readonly COMPPARAM tbInitPara = new COMPPARAM
        {
            dThreshold = 0,
            dRatio = 0,
            dKneeType = 0,
            dAttackTime = 0,
            dReleaseTime = 0,
            dGain = 0,
        };

        /// <summary>
        /// Returns true on every call.
        /// </summary>
        public static bool IsSelectableIsThreshold()
        {
            return true;
        }

        /// <summary>
        /// スレッショルドの範囲 [dB]
        /// </summary>
        public static short GetMaxThreshold()
        {
            return 0;
        }

        /// <summary>
        /// Together with GetMaxThreshold, this gives the inclusive range used by IncThreshold,
        /// DecThreshold and validation.
        /// </summary>
        public static short GetMinThreshold()
        {
            return -60;
        }
    }
}
