/*
 * Holds the delay constants. Times are stored as sample counts at 48 samples per millisecond, and
 * ToMsec and ToDelayTimeIndex convert in each direction. Limits are 0 to 4800 for output delay and
 * 0 to 32767 for the network delay cap.
 */
using System;

namespace ClassLibrary
{
    /// <summary>
    /// 遅延時間の定数。時間は48kHzのサンプル数で持つ
    /// </summary>
    public class DelayDataConst
    {
        private const double SamplesPerMsec = 48.0;

        public struct DELAYPARAM
        {
            public uint dTime;

            public DELAYPARAM(uint dTime)
            {
                this.dTime = dTime;
            }
        }

        public static readonly DELAYPARAM[] tbInitPara = new DELAYPARAM[]
        {
            new DELAYPARAM(0),
        };

        public static bool IsSelectableIsTime()
        {
            return true;
        }

        public static double ToMsec(uint nTime)
        {
            // 4800 gives 100.0 ms, and 1 gives about 0.0208 ms.
            return nTime / SamplesPerMsec;
        }

        /// <summary>
        /// msを最も近いサンプル数にする
        /// </summary>
        public static double ToDelayTimeIndex(double dMsec)
        {
            // Math.Round rounds halves to even, so 1/96 ms (0.5 samples) gives 0. The result stays
            // a double, and callers must convert it to uint.
            return Math.Round(dMsec * SamplesPerMsec);
        }

        public static uint GetMinTime()
        {
            return 0;
        }

        /// <summary>
        /// 出力遅延の上限 100ms
        /// </summary>
        public static uint GetMaxTime()
        {
            return 4800;
        }

        /// <summary>
        /// ネットワーク遅延の上限
        /// </summary>
        public static uint GetMaxTime_32767()
        {
            // 32767 samples is about 682.6 ms at 48 per ms.
            return 32767;
        }
    }
}
