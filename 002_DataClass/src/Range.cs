/*
 * Describes an evenly stepped run of values from Begin to End, plus special values keyed by SP,
 * using dynamic arithmetic so any numeric T works. List and Count build the run, Contains checks a
 * value against it, and ToDataSource projects it for binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace DataClass
{
    public class Range<T> where T : struct //int,double,float,ushort
    {
        public enum SP { Infinity, OFF, ON }
        public T Begin
        {
            get;
        }
        public T End
        {
            get;
        }
        public ushort Step
        {
            get;
        }
        public T Default
        {
            get;
        }
        public Map<SP, T> Sp { get; } = new Map<SP, T>();
        public IEnumerable<T> List
        {
            get
            {
                // When End is below Begin the step is negated, so Begin 10, End 4, Step 3 yields
                // 10, 7, 4.
                int step = (dynamic)End >= Begin ? Step : -Step;
                for (int i = 0; i < Count; i++)
                    yield return (T)((dynamic)Begin + (step * i));
            }
        }
        public int Count
        {
            get
            {
                // The cast to int truncates, so a span of 6 with step 4 counts 2 values.
                return (int)((Math.Abs((dynamic)End - Begin) / Step) + 1);
            }
        }
        public T this[SP type]
        {
            get
            {
                // An absent key returns default(T), which is zero for numeric types.
                return Sp.ContainsKey(type) ? Sp[type] : default(T);
            }
        }
        public Range(T begin, T end, ushort step, T def, params KeyValuePair<SP, T>[] sp)
        {
            Begin = begin;
            End = end;
            // A zero step becomes 1, so Count and Contains never divide by zero.
            Step = (step == 0 ? (ushort)1 : step);
            Default = def;
            foreach (var item in sp)
            {
                // A repeated key keeps the last value given.
                Sp[item.Key] = item.Value;
            }
        }
        public Range(T begin, T end, T def)
            : this(begin, end, 1, def)
        { }
        public Range(T begin, T end, ushort step, T def, T infinity)
            : this(begin, end, step, def, new KeyValuePair<SP, T>(SP.Infinity, infinity))
        { }
        public bool Contains(T value)
        {
            dynamic v = value;
            // A special value matches even outside the bounds; otherwise the value must lie
            // between the bounds in either direction and differ from Begin by a whole number of
            // steps.
            return
                Sp.ContainsValue(value) ||
                (
                    ((dynamic)End >= Begin ? v >= Begin && v <= End : v <= Begin && v >= End) &&
                    (Math.Abs(v - Begin) % Step == 0)
                );
        }
        public IEnumerable<ITEM> ToDataSource<ITEM>(Func<T, ITEM> selector, Func<T, T> order = null)
        {
            // Special values come after the run and are not checked for duplicates.
            var items = List.Concat(Sp.Values);
            if (order != null)
            {
                items = items.OrderBy(new Func<T, T>(x => order(x)));
            }
            return items.Select(new Func<T, ITEM>(x => selector(x)));
        }
    }
}
