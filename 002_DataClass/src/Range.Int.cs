/*
 * Models an integer sequence running from Begin toward End in Step increments, in either
 * direction, plus a default and named special values that also count as members.
 */
using System;
using System.Collections.Generic;

namespace DataClass
{
    public class Range
    {
        public readonly int Begin, End;
        public readonly ushort Step;
        public readonly int Default;

        public IEnumerable<int> List {
            get {
                // Negates the step when End is below Begin, so one loop serves both directions.
                int step=End>=Begin? Step : -Step;
                int count = Count;
                for (int i = 0; i < count; i++) yield return Begin + step * i;
            }
        }

        /// <summary>
        /// Example: 0 to 7 step 3 gives 7/3+1 = 3 items (0, 3, 6); End is included only when it
        /// lands on a step.
        /// </summary>
        public int Count => Math.Abs(End - Begin) / Step + 1;
        public enum SP { Infinity };
        public Map<SP, int> Sp { get; } = new Map<SP, int>();

        public int this[SP type] {
            get {
                if (!Sp.ContainsKey(type)) return 0;
                else return Sp[type];
            }
        }

        public Range(int begin, int end, ushort step, int def, params KeyValuePair<SP, int>[] sp)
        {
            // A zero step becomes 1, keeping the division in Count and the modulo in Contains
            // defined.
            Begin = begin; End = end; Step = step==0?(ushort)1:step; Default = def;
            foreach (var v in sp) Sp[v.Key] = v.Value;
        }

        public bool Contains(int value)
        {
            // Special values are members even when they fall outside Begin..End.
            if (Sp.ContainsValue(value)) return true;
            return (End >= Begin ? (value>=Begin && value<=End) : (value<=Begin && value>=End)) && Math.Abs(value - Begin) % Step == 0;
        }
    }
}
