/*
 * Priority settings panels show one row per sound source. Each row reads and writes its name,
 * priority and priority-control values directly in the shared XML document held by
 * XDocMan.Instance, and keeps no copies of them. A panel rebuilds its row list and its static type
 * lookup tables whenever it becomes visible, or when a watched property changes while it is
 * visible, and then raises listUpdate_ so the grid redraws. Priority-control values are stored per
 * priority value rather than per row. A change to one row is therefore broadcast through a static
 * event to every constructed panel, which re-raises PriorityControl on all of its rows. The
 * combined panel concatenates the rows of five source kinds under one running row number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.XPath;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.PrioritySetting
{
    public abstract class PriorityDataSource : DataSourceBase
    {
        public abstract string PanelName { get; }
        /// <summary>
        /// Raised by refreshGrid after each rebuild, with this panel as sender.
        /// </summary>
        public event EventHandler listUpdate_;
        /// <summary>
        /// Kept so that the finalizer removes exactly the delegate the constructor added to the
        /// static event.
        /// </summary>
        private EventHandler priorityControlUpdateHandler_;
        /// <summary>
        /// Static, so a single raise reaches every constructed panel of any subclass.
        /// </summary>
        protected static event EventHandler priorityControlUpdate_;

        private ObservableCollection<PriorityData> sourceList_;
        public virtual ObservableCollection<PriorityData> SourceList
        {
            get
            {
                return sourceList_;
            }
            set
            {
                sourceList_ = value;
                RaisePropertyChanged("SourceList");
            }
        }

        public virtual Visibility IsVisible
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public abstract Visibility IsConnectVisible { get; }

        public PriorityDataSource()
        {
            // Every instance subscribes on construction, which is how UpdateAllPriorityControl
            // reaches panels that were built earlier.
            priorityControlUpdateHandler_ = new EventHandler(onPriorityControlChanged);
            priorityControlUpdate_ += priorityControlUpdateHandler_;
        }

        ~PriorityDataSource()
        {
            // Removes the same delegate instance that was stored at construction.
            priorityControlUpdate_ -= priorityControlUpdateHandler_;
        }

        protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
        {
            // 表示中の場合のみ反映する。
            if (ownerIsVisible)
            {
                // The shared control choices are rebuilt first, then the rows, then the type
                // tables that rows consult through their getters. The grid refresh comes last, so
                // the redraw reads the rebuilt data.
                PriorityData.reconstructPriorityControlList();
                reconstructSourceList();
                reconstructTypeInfo();
                refreshGrid();
            }
        }

        protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This is the same rebuild as for a property change, but unconditional because the
            // panel is becoming visible; the base handler runs after it.
            PriorityData.reconstructPriorityControlList();
            reconstructSourceList();
            reconstructTypeInfo();
            refreshGrid();

            base.notifyToVisible(sender, e);
        }

        protected abstract void reconstructSourceList();
        protected abstract void reconstructTypeInfo();

        public static void UpdateAllPriorityControl(object sender)
        {
            // Null when no panel has subscribed.
            if (priorityControlUpdate_ != null)
            {
                // The sender is passed through unchanged; the PriorityControl setter passes null.
                priorityControlUpdate_(sender, EventArgs.Empty);
            }
        }

        protected void refreshGrid()
        {
            if (listUpdate_ != null)
            {
                listUpdate_(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only change notifications are raised here; each row's PriorityControl getter re-reads
        /// the actual value from the XML.
        /// </summary>
        protected virtual void onPriorityControlChanged(object sender, EventArgs e)
        {
            // SourceList stays null until the first rebuild assigns it.
            if (SourceList != null)
            {
                foreach (PriorityData data in SourceList)
                {
                    data.RaisePriorityControlPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Row view model built from XPath strings supplied by subclasses. TypeInfo maps a type
        /// string to a tuple of (default-priority key, display name, brush, priority choices).
        /// </summary>
        public abstract class PriorityData : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected abstract Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> TypeInfo { get; }
            protected abstract string NamePath { get; }
            protected abstract string Type { get; }
            protected abstract string PriorityPath { get; }
            public abstract string Source { get; }

            /// <summary>
            /// Shared by all rows; reconstructPriorityControlList swaps in a new collection rather
            /// than editing this one.
            /// </summary>
            private static ObservableCollection<Tuple<string, string>> priorityControlList_;
            protected virtual string NameAttribute { get { return "Name"; } }
            protected virtual string PriorityAttribute { get { return "Value"; } }

            public virtual int IntNo { get; set; }
            public virtual string DisplayNo { get; set; }

            public virtual string ConnectTo
            {
                get
                {
                    return string.Empty;
                }
            }

            public virtual string Name
            {
                get
                {
                    // An empty string is passed as the fallback value.
                    return XDocMan.Instance.GetAttr(NamePath, NameAttribute, "");
                }
                set
                {
                    // Makes sure the source's priority element exists before the name is written;
                    // this runs on every write.
                    createPriorityTag();
                    XDocMan.Instance.SetAttr(NamePath, NameAttribute, value);
                    RaisePropertyChanged();
                }
            }

            public virtual string TypeName
            {
                get
                {
                    string type = Type;
                    // An unknown type gives an empty name instead of failing on the dictionary
                    // indexer.
                    if (!TypeInfo.ContainsKey(type))
                    {
                        return "";
                    }
                    return TypeInfo[type].Item2;
                }
            }

            public virtual SolidColorBrush TypeColor
            {
                get
                {
                    string type = Type;
                    if (!TypeInfo.ContainsKey(type))
                    {
                        return AppConst.SourceTypeBrush_Unknown;
                    }
                    return TypeInfo[type].Item3;
                }
            }

            static PriorityData()
            {
                // Runs once before any row is used, so PriorityControlList is set for the first
                // row.
                reconstructPriorityControlList();
            }

            public static void reconstructPriorityControlList()
            {
                priorityControlList_ = new ObservableCollection<Tuple<string, string>>(createPriorityControlList());
            }

            public PriorityData(int no)
            {
                IntNo = no;
                // IntNo is zero-based and DisplayNo is one-based text; for example, no 0 shows as
                // "1".
                DisplayNo = (no + 1).ToString();
            }

            public virtual string Priority
            {
                get
                {
                    // A missing or empty attribute falls back to the type default. For example, an
                    // unknown type yields int.MaxValue, which is returned as "2147483647".
                    string priority = XDocMan.Instance.GetAttr(PriorityPath, PriorityAttribute, "");
                    if(!string.IsNullOrEmpty(priority))
                    {
                        return priority;
                    }
                    return getDefaultPriority().ToString();
                }

                set
                {
                    createPriorityTag();
                    XDocMan.Instance.SetAttr(PriorityPath, PriorityAttribute, value);
                    RaisePropertyChanged();
                    // PriorityControl is looked up by priority value, so after a change the row
                    // can show a different control setting.
                    RaisePropertyChanged("PriorityControl");
                }
            }

            public virtual int IntPriority
            {
                get
                {
                    // int.MaxValue is the fallback passed in for text that is not numeric.
                    return XDocMan.StringToInt(Priority, int.MaxValue);
                }
            }

            public virtual string PriorityControl
            {
                get
                {
                    // There is one PriorityControl element per priority value, shared by all rows
                    // with that value. For example, priority "5" reads PriorityControl[@Value=5].
                    // PriorityControlEarlierWin is the fallback.
                    return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/Priority/PriorityControl[@Value={0}]", Priority), "Control", AppConst.PriorityControlEarlierWin);
                }
                set
                {
                    string priority = this.Priority;

                    // Xml上のPriorityControlをチェックし、未定義だったらデフォルトを作成しておく。
                    bool isCreated;
                    // Creates the element for this priority value if it is absent, so that SetAttr
                    // has a target.
                    XDocMan.Instance.InitPriority_PriorityControl(priority, out isCreated);

                    XDocMan.Instance.SetAttr(string.Format("//VX3000System/SystemPreset/Priority/PriorityControl[@Value={0}]", priority), "Control", value);
                    
                    // Rows with the same priority value in any panel show this setting, so every
                    // panel is told to re-read it.
                    PriorityDataSource.UpdateAllPriorityControl(null);
                }
            }

            public virtual Brush PriorityBkColor
            {
                get
                {
                    return SystemColors.WindowBrush;
                }
            }

            public virtual Visibility IsPriorityVisible
            {
                get
                {
                    return Visibility.Visible;
                }
            }

            public virtual ObservableCollection<Tuple<string, string>> PriorityList
            {
                get
                {
                    string type = Type;
                    if (!TypeInfo.ContainsKey(type))
                    {
                        // Null when the type is unknown, and also for types whose table entry has
                        // no choice list.
                        return null;
                    }
                    return TypeInfo[type].Item4;
                }
            }

            public virtual ObservableCollection<Tuple<string, string>> PriorityControlList
            {
                get
                {
                    // Every row returns the same collection instance until the next reconstruct.
                    return priorityControlList_;
                }
            }

            public void RaisePriorityControlPropertyChanged()
            {
                // Public entry point so that panels can raise the notification, since
                // RaisePropertyChanged is protected.
                RaisePropertyChanged("PriorityControl");
            }

            protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
            {
                // Copying the delegate first means a handler removed between the check and the
                // call cannot leave a null invoke.
                var changed = PropertyChanged;
                if (changed != null)
                {
                    changed(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// The range is inclusive, and each entry is (display text, stored value) with the
            /// display one higher. For example, 0 to 2 gives ("1","0"), ("2","1"), ("3","2").
            /// Nothing is yielded when rangeStart exceeds rangeEnd.
            /// </summary>
            protected static IEnumerable<Tuple<string, string>> createPriorityList(int rangeStart, int rangeEnd)
            {
                for (int i = rangeStart; i <= rangeEnd; ++i)
                {
                    yield return new Tuple<string, string>((i + 1).ToString(), i.ToString());
                }
            }

            /// <summary>
            /// The two choices are (label, stored value); the stored value is what PriorityControl
            /// reads and writes.
            /// </summary>
            protected static IEnumerable<Tuple<string, string>> createPriorityControlList()
            {
                yield return new Tuple<string, string>(Resources.UiPriority_Last, AppConst.PriorityControlLaterWin);
                yield return new Tuple<string, string>(Resources.UiPriority_First, AppConst.PriorityControlEarlierWin);
            }

            // Xmlにタグを追加します。
            protected abstract XElement createPriorityTag();

            /// <summary>
            /// Unknown types get int.MaxValue; otherwise AppConst maps the entry's first tuple item
            /// to a default.
            /// </summary>
            protected virtual int getDefaultPriority()
            {
                string type = Type;
                if (!TypeInfo.ContainsKey(type))
                {
                    return int.MaxValue;
                }
                return AppConst.PriorityDefaultValue(TypeInfo[type].Item1);
            }
        }
    }

    class PriorityDataSourceAll : PriorityDataSource
    {
        public static string Signature
        {
            // Returns the class name.
            get { return typeof(PriorityDataSourceAll).Name; }
        }

        public override string PanelName
        {
            get
            {
                return string.Empty;
            }
        }

        public PriorityDataSourceAll()
        {

        }

        /// <summary>
        /// rowNo is passed by reference so numbering continues across kinds. For example, three EV
        /// rows leave it at 3, so the first chime row gets IntNo 3 and DisplayNo "4". Rows appear
        /// in the order EV, chime, audio input, Pm, Rm.
        /// </summary>
        protected override void reconstructSourceList()
        {
            int rowNo = 0;
            // The previous rows, which are null on the first build, are handed to the Rm row type
            // before being replaced.
            PriorityDataSourceRm.PriorityDataRm.releaseRows(SourceList);
            ObservableCollection<PriorityData> list = PriorityDataSourceEv.createSourceList(ref rowNo);
            foreach (PriorityData item in PriorityDataSourceChime.createSourceList(ref rowNo))
            {
                list.Add(item);
            }
            foreach (PriorityData item in PriorityDataSourceAudioIn.createSourceList(ref rowNo))
            {
                list.Add(item);
            }
            foreach (PriorityData item in PriorityDataSourcePm.createSourceList(ref rowNo))
            {
                list.Add(item);
            }
            foreach (PriorityData item in PriorityDataSourceRm.createSourceList(ref rowNo))
            {
                list.Add(item);
            }
            // Assigning the new list raises the SourceList change.
            SourceList = list;
        }

        protected override void reconstructTypeInfo()
        {
            // Rebuilds the static type table of each of the five row kinds that this panel lists.
            PriorityDataSourceEv.PriorityDataEv.reconstructTypeInfo();
            PriorityDataSourceAudioIn.PriorityDataAudioIn.reconstructTypeInfo();
            PriorityDataSourcePm.PriorityDataPmAudioIn.reconstructTypeInfo();
            PriorityDataSourceRm.PriorityDataRm.reconstructTypeInfo();
            PriorityDataSourceChime.PriorityDataChime.reconstructTypeInfo();
        }

        public override Visibility IsConnectVisible
        {
            get
            {
                return Visibility.Visible;
            }
        }
    }
}
