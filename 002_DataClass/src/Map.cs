/*
 * Map is a Dictionary whose indexer returns the default value for a missing key instead of
 * throwing. NotifyMap adds a CollectionChanged event for add, replace, remove and clear. BeginInit
 * and EndInit defer those events and fold them into one Reset. These members hide the base members
 * with new rather than override them, so calls made through a Dictionary reference raise no
 * events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
namespace DataClass
{
    public class Map<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public Map() {}
        public Map(int capacity) : base(capacity) { }

        public new TValue this[TKey key]
        {
            // A missing key gives default(TValue), such as null or 0, so the result cannot tell a
            // missing key apart from a stored default.
            get { return TryGetValue(key, out TValue val) ? val : default; }
            set { base[key] = value; }
        }
    }

    public class NotifyMap<TKey, TValue> : Map<TKey, TValue>, ISupportInitialize
    {
        public NotifyMap() {}
        public NotifyMap(int capacity) : base(capacity) { }

        public event Action<object, NotifyCollectionChangedAction, TKey, TValue> CollectionChanged;

        public new TValue this[TKey key]
        {
            set
            {
                // The action is chosen before writing, since the write itself adds the key.
                var action = ContainsKey(key) ? NotifyCollectionChangedAction.Replace : NotifyCollectionChangedAction.Add;
                base[key] = value;
                OnCollectionChanged(action, key, value);
            }
            // base[key] is Map's indexer, so a missing key returns default here too.
            get { return base[key]; }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, key, value);
        }
        public new void Clear()
        {
            base.Clear();
            OnCollectionChanged(NotifyCollectionChangedAction.Reset, default, default);
        }

        public new bool Remove(TKey key)
        {
            // The value is fetched before removal so the Remove event can carry it.
            if(!TryGetValue(key, out TValue val))
            {
                return false;
            }
            if(!base.Remove(key))
            {
                return false;
            }
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, key, val);
            return true;
        }

        public virtual void OnCollectionChanged(NotifyCollectionChangedAction action, TKey key, TValue value)
        {
            // While initializing, events are only recorded as pending and not raised.
            if(Initializing_)
            {
                ChangedDuringInitializing_ = true;
                return;
            }
            CollectionChanged?.Invoke(this, action, key, value);
        }

        private bool Initializing_ = false;
        private bool ChangedDuringInitializing_ = false;
        public void BeginInit()
        {
            Initializing_ = true;
            ChangedDuringInitializing_ = false;
        }

        /// <summary>
        /// A single Reset replaces all events suppressed since BeginInit, and it is raised only if
        /// at least one change happened.
        /// </summary>
        public void EndInit()
        {
            Initializing_ = false;
            if(ChangedDuringInitializing_)
            {
                ChangedDuringInitializing_ = false;
                OnCollectionChanged(NotifyCollectionChangedAction.Reset, default, default);
            }
        }
    }
}
