/*
 * Holds fixed settings for each equalizer filter kind, and the lookups built on them. Three
 * parallel EQPARAM tables give the starting, lowest and highest frequency, gain and Q index for
 * each FILTERKIND. The GetMin/GetMax helpers read those tables by casting the kind to int, so row
 * order must follow the enum's numeric values. GetQValue turns a stored Q index into an actual Q
 * by picking the fine or coarse Q table according to the kind. The IsSelectable and increment
 * helpers tell callers which of frequency, gain and Q a kind exposes, and at what gain step.
 */
using System.Windows;

namespace ClassLibrary
{
    public class EQDataConst
    {
        #region EQParam

        /// <summary>
        /// One row of a parameter table: a filter kind with a frequency, a gain and an index into a
        /// Q table rather than a Q value itself; GetQValue resolves the index.
        /// </summary>
        public struct EQPARAM
        {
            public FILTERKIND nType;
            public double dFreq;
            public double dGain;
            public int nQIndex;

            public EQPARAM(FILTERKIND nType, double dFreq, double dGain, int nQIndex)
            {
                this.nType = nType;
                this.dFreq = dFreq;
                this.dGain = dGain;
                this.nQIndex = nQIndex;
            }
        }

        /// <summary>
        /// Starting values per kind. Row i must describe the kind whose integer value is i, since
        /// lookups index by (int)kind. PEQ starts at 1000 with Q index 80, which GetQValue maps to
        /// tbFineQ[80] = 4.318473047; Notch starts at index 88, giving 8.651358596.
        /// </summary>
        public static readonly EQPARAM[] tbInitPara = new EQPARAM[]{
            new EQPARAM( FILTERKIND.Thru,        0,       0,  0 ),
            new EQPARAM( FILTERKIND.PEQ,         1000,    0,  80 ),
            new EQPARAM( FILTERKIND.HPF6,        100,     0,  0),
            new EQPARAM( FILTERKIND.LPF6,        10000,   0,  0),
            new EQPARAM( FILTERKIND.HPF12,       100,     0,  0 ),
            new EQPARAM( FILTERKIND.LPF12,       10000,   0,  0 ),
            new EQPARAM( FILTERKIND.LoShelving,  500,     0,  0),
            new EQPARAM( FILTERKIND.HiShelving,  6000,    0,  0),
            new EQPARAM( FILTERKIND.APF,         1000,    0,  0),
            new EQPARAM( FILTERKIND.Notch,       1000,    0,  88 ),
            new EQPARAM( FILTERKIND.HornEQ,      0,       0,  0 ),
        };

        /// <summary>
        /// Lower bounds per kind, in the same row order. Gain floors of -15 apply only to PEQ and
        /// the two shelving kinds, and Notch's Q index floor of 88 matches the lowest index
        /// GetQValue accepts for Notch.
        /// </summary>
        public static readonly EQPARAM[] tbMinPara = new EQPARAM[]{
            new EQPARAM( FILTERKIND.Thru,        20,       0, 0 ),
            new EQPARAM( FILTERKIND.PEQ,         20,      -15, 0 ),
            new EQPARAM( FILTERKIND.HPF6,        20,       0, 0),
            new EQPARAM( FILTERKIND.LPF6,        20,       0, 0),
            new EQPARAM( FILTERKIND.HPF12,       20,       0, 0 ),
            new EQPARAM( FILTERKIND.LPF12,       20,       0, 0 ),
            new EQPARAM( FILTERKIND.LoShelving,  20,      -15, 0),
            new EQPARAM( FILTERKIND.HiShelving,  6000,    -15, 0),
            new EQPARAM( FILTERKIND.APF,         20,       0, 0),
            new EQPARAM( FILTERKIND.Notch,       20,       0, 88),
            new EQPARAM( FILTERKIND.HornEQ,      20,       0, 0 ),
        };

        /// <summary>
        /// Upper bounds per kind. A Q index maximum of 95 is the last entry of the 96-entry
        /// tbFineQ, and 50 is the last entry of the 51-entry tbCoarseQ, so raising these past the
        /// table lengths makes GetQValue throw. HornEQ's gain ceiling of 18 is the only one above
        /// 15.
        /// </summary>
        public static readonly EQPARAM[] tbMaxPara = new EQPARAM[]{
            new EQPARAM( FILTERKIND.Thru,        0,      0, 0),
            new EQPARAM( FILTERKIND.PEQ,         20000,  15, 95 ),
            new EQPARAM( FILTERKIND.HPF6,        20000,  0,  0),
            new EQPARAM( FILTERKIND.LPF6,        20000,  0,  0),
            new EQPARAM( FILTERKIND.HPF12,       20000,  0,  50 ),
            new EQPARAM( FILTERKIND.LPF12,       20000,  0,  50 ),
            new EQPARAM( FILTERKIND.LoShelving,  500,    15, 0),
            new EQPARAM( FILTERKIND.HiShelving,  20000,  15, 0),
            new EQPARAM( FILTERKIND.APF,         20000,  0,  95 ),
            new EQPARAM( FILTERKIND.Notch,       20000,  0,  95 ),
            new EQPARAM( FILTERKIND.HornEQ,      0,      18, 0 ),
        };

        /// <summary>
        /// Display labels, one per row of the parameter tables and in the same order; the
        /// surrounding spaces are part of each string.
        /// </summary>
        public static readonly string[] tbTypeName = new string[]{
            "       Through       ",
            "         PEQ         ",
            "        HPF6        ",
            "        LPF6        ",
            "        HPF12        ",
            "        LPF12        ",
            "    Low Shelving    ",
            "   High Shelving   ",
            "      All Pass      ",
            "       Notch       ",
            "      Horn EQ      "
        };
        
        #endregion

        #region FineFreqTable

        /// <summary>
        /// Ascending frequency steps from 200 to 200000; each decade repeats the same relative
        /// spacing, for example 206, 2060, 20600.
        /// </summary>
        public static readonly int[] tbFineFreq = new int[]
        {
                200,
                206, 212, 218, 224, 230, 236, 243, 250, 258, 265,
                272, 280, 290, 300, 307, 315, 325, 335, 345, 355,
                365, 375, 387, 400, 412, 425, 437, 450, 462, 475,
                487, 500, 515, 530, 545, 560, 580, 600, 615, 630,
                650, 670, 690, 710, 730, 750, 775, 800, 825, 850,
                875, 900, 925, 950, 975, 1000, 1030, 1060, 1090, 1120,
                1150, 1180, 1220, 1250, 1280, 1320, 1360, 1400, 1450, 1500,
                1550, 1600, 1650, 1700, 1750, 1800, 1850, 1900, 1950, 2000,
                2060, 2120, 2180, 2240, 2300, 2360, 2430, 2500, 2580, 2650,
                2720, 2800, 2900, 3000, 3070, 3150, 3250, 3350, 3450, 3550,
                3650, 3750, 3870, 4000, 4120, 4250, 4370, 4500, 4620, 4750,
                4870, 5000, 5150, 5300, 5450, 5600, 5800, 6000, 6150, 6300,
                6500, 6700, 6900, 7100, 7300, 7500, 7750, 8000, 8250, 8500,
                8750, 9000, 9250, 9500, 9750, 10000, 10300, 10600, 10900, 11200,
                11500, 11800, 12200, 12500, 12800, 13200, 13600, 14000, 14500, 15000,
                15500, 16000, 16500, 17000, 17500, 18000, 18500, 19000, 19500, 20000,
                20600, 21200, 21800, 22400, 23000, 23600, 24300, 25000, 25800, 26500, 27200,
                28000, 29000, 30000, 30700, 31500, 32500, 33500, 34500, 35500, 36500,
                37500, 38700, 40000, 41200, 42500, 43700, 45000, 46200, 47500, 48700, 50000,
                51500, 53000, 54500, 56000, 58000, 60000, 61500, 63000, 65000, 67000, 69000,
                71000, 73000, 75000, 77500, 80000, 82500, 85000, 87500, 90000, 92500, 95000,
                97500, 100000, 103000, 106000, 109000, 112000, 115000, 118000, 122000, 125000,
                128000, 132000, 136000, 140000, 145000, 150000, 155000, 160000, 165000, 170000,
                175000, 180000, 185000, 190000, 195000, 200000 };

        #endregion

        #region FineQTable

        /// <summary>
        /// Fine Q values, 96 entries (index 0 to 95), rising from 0.2667 to 69.25. PEQ, APF and
        /// Notch Q indices point here; index 48 gives 1.414213562.
        /// </summary>
        public static readonly double[] tbFineQ = new double[]
        {
       0.266666667, 0.275573025, 0.284849038, 0.294517043, 0.304601367, 0.315128559, 0.326127664, 0.337630523, 0.349672132, 0.362291044, 
       0.375529846, 0.389435707, 0.404061018, 0.419464143, 0.435710304, 0.452872625, 0.47103337 , 0.49028543 , 0.510734093, 0.532499194, 
       0.555717721, 0.580546993, 0.607168585, 0.635793184, 0.666666667, 0.683035041, 0.700077754, 0.717839187, 0.736367764, 0.755716421, 
       0.775943143, 0.79711158 , 0.819291757, 0.84256089 , 0.867004333, 0.892716679, 0.919803042, 0.948380561, 0.97858017 , 1.010548687,
       1.044451297, 1.080474512, 1.118829733, 1.159757534, 1.203532875, 1.250471471, 1.300937629, 1.355353967, 1.414213562, 1.445486624,
       1.47809527 , 1.512128453, 1.547683216, 1.584865629, 1.623791866, 1.664589438, 1.707398608, 1.752374026, 1.799686626, 1.84952582 ,
       1.902102071, 1.957649894, 2.016431398, 2.078740466, 2.144907718, 2.215306437, 2.290359679, 2.370548858, 2.456424161, 2.54861729 ,
       2.647857134, 2.754989207, 2.870999946, 2.997047345, 3.134499949, 3.284986979, 3.450463505, 3.633296197, 3.836377656, 4.063281097,
       4.318473047, 4.607611113, 4.937969365, 5.319060056, 5.763566199, 6.288782817, 6.918922951, 7.688961006, 8.651358596, 9.888555418,
       11.53795098, 13.8468644 , 17.30993396, 23.08131568, 34.62347763, 69.24876028
        };

        #endregion

        #region CoarseQTable

        /// <summary>
        /// Coarse Q values, 51 entries (index 0 to 50), used only for HPF12 and LPF12; index 0
        /// gives 0.5 and index 50 gives 2.562915.
        /// </summary>
        public static readonly double[] tbCoarseQ = new double[]
        {
        0.500000, 0.505990, 0.509796, 0.510320, 0.517638, 0.521330, 0.532350, 0.541196, 0.554958, 0.559610,
        0.563540, 0.577350, 0.601345, 0.611200, 0.618034, 0.660830, 0.691040, 0.707107, 0.710850, 0.801938,
        0.805540, 0.899976, 0.916520, 1.000000, 1.023300, 1.126300, 1.225700, 1.274200, 1.306563, 1.324750,
        1.432410, 1.449930, 1.504700, 1.558760, 1.605940, 1.606530, 1.618034, 1.687130, 1.691860, 1.719110,
        1.758120, 1.781430, 1.825390, 1.835140, 1.907820, 1.931852, 1.956450, 2.052790, 2.192370, 2.246980,
        2.562915
        };

        #endregion MathQ

        #region Helper

        /// <summary>
        /// False only for Thru and HornEQ, the two kinds whose initial and maximum frequency rows
        /// hold 0.
        /// </summary>
        public static bool IsSelectableFreq(FILTERKIND nFlterKind)
        {
            if (nFlterKind == FILTERKIND.Thru || nFlterKind == FILTERKIND.HornEQ)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for PEQ, the two shelving kinds and HornEQ, which are exactly the kinds whose gain
        /// bounds in the min and max tables are not 0 to 0.
        /// </summary>
        public static bool IsSelectableGain(FILTERKIND nFlterKind)
        {
            if (nFlterKind == FILTERKIND.PEQ
                || nFlterKind == FILTERKIND.LoShelving
                || nFlterKind == FILTERKIND.HiShelving
                || nFlterKind == FILTERKIND.HornEQ)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These are the same five kinds that GetQValue resolves; any other kind yields -1.0 there,
        /// so the two switches must stay in step.
        /// </summary>
        public static bool IsSelectableQ(FILTERKIND nFlterKind)
        {
            switch (nFlterKind)
            {
                case FILTERKIND.PEQ:
                case FILTERKIND.HPF12:
                case FILTERKIND.LPF12:
                case FILTERKIND.APF:
                case FILTERKIND.Notch:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns false regardless of filter kind, since it takes no argument.
        /// </summary>
        public static bool IsFreqIncrementsFine()
        {
            return false;
        }

        /// <summary>
        /// HornEQ steps gain by 0.5 and every other kind by 0.1; with HornEQ's range of 0 to 18
        /// that gives 37 positions.
        /// </summary>
        public static double GetGainIncrements(FILTERKIND nFlterKind)
        {
            if (nFlterKind != FILTERKIND.HornEQ)
            {
                return 0.1;
            }
            return 0.5;
        }

        /// <summary>
        /// Every kind except Thru can take focus.
        /// </summary>
        public static bool IsFocusEnabled(FILTERKIND nFlterKind)
        {
            if (nFlterKind != FILTERKIND.Thru)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a kind and a Q index to a Q value. Indices are not range-checked, so an index
        /// outside the chosen table's length throws IndexOutOfRangeException.
        /// </summary>
        public static double GetQValue(FILTERKIND nFlterKind, int nQIndex)
        {
            switch (nFlterKind)
            {
                case FILTERKIND.PEQ:
                case FILTERKIND.APF:
                    return tbFineQ[nQIndex];
                case FILTERKIND.HPF12:
                case FILTERKIND.LPF12:
                    return tbCoarseQ[nQIndex];
                case FILTERKIND.Notch:
                    // Notch accepts only indices 88 and up, matching its minimum in tbMinPara; a
                    // lower index breaks out of the switch and returns -1.0. Example: index 90
                    // gives tbFineQ[90] = 11.53795098.
                    if (nQIndex >= 88)
                    {
                        return tbFineQ[nQIndex];
                    }
                    break;
            }
            // -1.0 marks kinds with no Q: Thru, HPF6, LPF6, the shelving kinds and HornEQ, plus
            // Notch below index 88.
            return -1.0;
        }

        public static double GetMinFreq(FILTERKIND filterKind)
        {
            // Indexes the 11-row table by the enum's integer value, so a kind value outside 0 to
            // 10 throws IndexOutOfRangeException; the other five getters share this rule.
            return tbMinPara[(int)filterKind].dFreq;
        }

        public static double GetMaxFreq(FILTERKIND filterKind)
        {
            return tbMaxPara[(int)filterKind].dFreq;
        }

        public static double GetMinGain(FILTERKIND filterKind)
        {
            return tbMinPara[(int)filterKind].dGain;
        }

        public static double GetMaxGain(FILTERKIND filterKind)
        {
            return tbMaxPara[(int)filterKind].dGain;
        }

        /// <summary>
        /// Q index bounds are positions in whichever Q table GetQValue selects, not Q values; for
        /// PEQ the range 0 to 95 covers all of tbFineQ.
        /// </summary>
        public static int GetMinQIndex(FILTERKIND filterKind)
        {
            return tbMinPara[(int)filterKind].nQIndex;
        }

        public static int GetMaxQIndex(FILTERKIND filterKind)
        {
            return tbMaxPara[(int)filterKind].nQIndex;
        }

        #endregion
    }
}
