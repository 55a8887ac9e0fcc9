/*
 * Manages the unit configuration held in XDocMan's XML document. Each button opens a modal dialog
 * to add or remove VX, RM, PM or CT units, tells the bound DataSource which property names to
 * re-raise, and broadcasts the affected unit IDs through a static event. DataSource works out its
 * enable flags, margins and list of top-level VX units by querying the XML and Vxd data on every
 * read, so raising a property name is how the view refreshes. The event is shared by every
 * instance, and reading UnitIDList clears it, so any raise must come before the list is re-read.
 * UnitInfo reports expansion changes back to DataSource so the margins are recomputed.
 */
namespace MelraRel
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using ClassLibrary;
    using DataClass;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;

    public partial class SystemConfig : UserControl
    {
        /// <summary>
        /// Payload of the static configuration event: which kind of add or remove happened and the
        /// set of unit IDs it touches, which for most kinds are parent unit IDs.
        /// </summary>
        public class SystemConfigEventArgs : EventArgs
        {
            public enum eEventType
            {
                eVxAdd,
                eVxRemove,
                eRmAdd,
                eRmRemove,
                ePmAdd,
                ePmRemove,
                eCtAdd,
                eCtRemove,
            }

            public eEventType Type { get; set; }
            public HashSet<string> UnitIds { get; set; }

            public SystemConfigEventArgs(eEventType type, HashSet<string> unitIds)
            {
                this.Type = type;
                this.UnitIds = unitIds;
            }
        }

        public delegate void SystemConfigEventHandler(object sender, SystemConfigEventArgs e);
        /// <summary>
        /// Static, so one invocation list is shared by every SystemConfig instance and every
        /// DataSource; subscribers join through NotifyAdd and NotifyRemove.
        /// </summary>
        protected static event SystemConfigEventHandler systemConfigEvent_ = null;

        public static void NotifyAdd(SystemConfigEventHandler eh)
        {
            systemConfigEvent_ += eh;
        }

        public static void NotifyRemove(SystemConfigEventHandler eh)
        {
            systemConfigEvent_ -= eh;
        }

        public static void RaiseSystemConfigEvent(object sender, SystemConfigEventArgs.eEventType type, HashSet<string> unitIds)
        {
            // With no subscribers, or after UnitIDList has cleared the list, the raise does
            // nothing.
            if (systemConfigEvent_ != null)
            {
                systemConfigEvent_(sender, new SystemConfigEventArgs(type, unitIds));
            }
        }


        //--------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------
        public SystemConfig()
        {
            this.InitializeComponent();
            // The DataSource is subscribed to IsVisibleChanged before it becomes the DataContext;
            // the button handlers below reach it again only through the DataContext pattern match.
            var dataSource = new DataSource();
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            this.DataContext = dataSource;
        }
        public void chengeConfig()
        {
            // Runs after both VX dialogs whether or not a unit was added or removed.
            XDocMan.Instance.updateAmpEnable();
        }



        /********************************************************************/
        /*! Button events                                                   */
        /********************************************************************/
        private void AddButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new AddVXUnit();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            // The dialog's result is judged by whether AddedVxUnit has entries, not by
            // ShowDialog's return value; cancelling with nothing added skips the update.
            if (dlg.AddedVxUnit.Any() &&
                this.DataContext is DataSource ds)
            {
                // New entries go straight into the cached collection; the UnitIDList notification
                // raised by VxPropertyChanged then makes bindings re-read and rebuild it from the
                // XML.
                foreach (var unitid in dlg.AddedVxUnit)
                    ds.UnitIDList_.Add(new UnitInfo(unitid));

                // Raised before the list read below, which drops every NotifyAdd subscriber.
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.eVxAdd, dlg.AddedVxUnit);
                ds.VxPropertyChanged();
            }
            chengeConfig();
        }
        private void DelButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new DelVXUnit();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            if (dlg.RemovedVxUnit.Any() &&
                this.DataContext is DataSource ds)
            {
                var parentList = new HashSet<string>(dlg.RemovedVxUnit.Select(id=>
                    XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{id}']", "ExtendedParentID", "")));

                // ToArray takes a snapshot first, because removing from the ObservableCollection
                // while enumerating its Where query would invalidate the enumerator.
                foreach (var unit in ds.UnitIDList_.Where(ui=> dlg.RemovedVxUnit.Contains(ui.UnitID)).ToArray())
                    ds.UnitIDList_.Remove(unit);

                // Subscribers receive the parent IDs of the removed units, not the removed unit
                // IDs. Raised before the list read, which drops every NotifyAdd subscriber.
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.eVxRemove, dlg.RemovedVxParentUnit);
                ds.VxPropertyChanged();
            }
            chengeConfig();
        }
        private void AddRMButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new AddRMUnit();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            // AddedVxUnit is a single ID string here, so an empty or null value means nothing was
            // added.
            if ( !string.IsNullOrEmpty( dlg.AddedVxUnit ) &&
                this.DataContext is DataSource ds)
            {
                // Only the RM enable flags and LeftMargin are re-raised; the VX list and
                // RightMargin are left as they are.
                ds.RmPropertyChanged();
                var parentList = new HashSet<string>(dlg.AddedVxUnit.Select(id=>
                    XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{dlg.AddedVxUnit}']", "ExtendedParentID", "")));

                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.eRmAdd, parentList);
            }
        }
        private void DelRMButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new DelRMUnit();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            // As with the VX dialogs, success is judged by a non-empty removed set rather than the
            // dialog result.
            if (dlg.RemovedVxUnit.Any() &&
                this.DataContext is DataSource ds)
            {
                ds.RmPropertyChanged();
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.eRmRemove, dlg.RemovedVxParentUnit);
            }
        }
        private void AddPMButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new AddPMUnit();
            dlg.Owner = Window.GetWindow(this);
            // The PM and CT dialogs are judged by ShowDialog returning true; false or null skips
            // both the refresh and the event.
            if (dlg.ShowDialog() == true &&
                this.DataContext is DataSource ds)
            {
                ds.PmPropertyChanged();
                // The added unit's ExtendedParentID is looked up so that subscribers receive a
                // one-element set holding the parent ID rather than the unit's own ID.
                var parentid = XDocMan.Instance.XVX3000Unit(dlg.AddedVxUnit.ToString(), "ExtendedParentID");
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.ePmAdd, new HashSet<string> { parentid });
            }
        }
        private void DelPMButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new DelPMUnit();
            dlg.Owner = Window.GetWindow(this);
            if (dlg.ShowDialog() == true &&
                this.DataContext is DataSource ds)
            {
                ds.PmPropertyChanged();
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.ePmRemove, dlg.RemovedVxParentUnit);
            }
        }
        private void AddCTButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new AddCTUnit();
            dlg.Owner = Window.GetWindow(this);
            if (dlg.ShowDialog() == true &&
                this.DataContext is DataSource ds)
            {
                ds.CtPropertyChanged();
                var parentid = XDocMan.Instance.XVX3000Unit(dlg.AddedVxUnit.ToString(), "ExtendedParentID");
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.eCtAdd, new HashSet<string> { parentid });
            }
        }
        private void DelCTButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new DelCTUnit();
            dlg.Owner = Window.GetWindow(this);
            if (dlg.ShowDialog() == true &&
                this.DataContext is DataSource ds)
            {
                ds.CtPropertyChanged();
                RaiseSystemConfigEvent(this, SystemConfigEventArgs.eEventType.eCtRemove, dlg.RemovedVxParentUnit);
            }
        }
        private void ReceiveConfigurationButton_Click( object sender, RoutedEventArgs e)
        {
            var dlg = new ReceiveConfigurationSetting(false);
            dlg.Owner = Window.GetWindow(this);

            // The dialog is shown only when its constructor has produced a non-empty
            // RegistUnitList; otherwise clicking does nothing.
            if (dlg.RegistUnitList != null &&
                dlg.RegistUnitList.Count != 0)
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Row model for one top-level VX unit, holding its ID and whether its row is expanded.
        /// </summary>
        public class UnitInfo
        {
            public string UnitID { get; set; }
            private bool IsExpanded_ = false;
            public bool IsExpanded
            {
                get => IsExpanded_;
                set
                {
                    // ExpandedChanged fires only on a real change, so setting the same value twice
                    // raises nothing.
                    if (value != IsExpanded_)
                    {
                        IsExpanded_ = value;
                        ExpandedChanged?.Invoke(UnitID, IsExpanded_);
                    }
                }
            }

            public Action<string, bool> ExpandedChanged;

            public UnitInfo(string id)
            {
                UnitID = id;
            }
        }

        /// <summary>
        /// View model whose properties query XDocMan on every read; callers make the view refresh
        /// by raising property names through VxPropertyChanged and its siblings.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// Cached result of the last UnitIDList read; the button handlers edit it directly, and
            /// the next read replaces it.
            /// </summary>
            public ObservableCollection<UnitInfo> UnitIDList_ = null;
            public double LeftMargin { get => VXUnitGroup.CalcLeftMargin(XDocMan.Instance, null); }
            /// <summary>
            /// RightMargin is 0 while the list is null or no unit is expanded; for example,
            /// expanding any one row switches it to the computed margin.
            /// </summary>
            public double RightMargin =>
                UnitIDList_?.Any(x => x.IsExpanded) != true ? 0
                : VXUnitGroup.CalcRightMargin(XDocMan.Instance, null);


            /// <summary>
            /// Changing the number of VX units can change every other enable flag and the list
            /// itself, so this raises the full set, and UnitIDList last.
            /// </summary>
            public void VxPropertyChanged()
            {
                RaisePropertyChanged("IsVxAddEnable");
                RaisePropertyChanged("IsVxRemoveEnable");

                RaisePropertyChanged("IsRmAddEnable");
                RaisePropertyChanged("IsRmRemoveEnable");

                RaisePropertyChanged("IsPmAddEnable");
                RaisePropertyChanged("IsPmRemoveEnable");

                RaisePropertyChanged("IsCtAddEnable");
                RaisePropertyChanged("IsCtRemoveEnable");

                RaisePropertyChanged("LeftMargin");
                RaisePropertyChanged("RightMargin");
                RaisePropertyChanged("UnitIDList");
            }
            public void RmPropertyChanged()
            {
                RaisePropertyChanged("IsRmAddEnable");
                RaisePropertyChanged("IsRmRemoveEnable");

                RaisePropertyChanged("LeftMargin");
            }
            public void PmPropertyChanged()
            {
                RaisePropertyChanged("IsPmAddEnable");
                RaisePropertyChanged("IsPmRemoveEnable");

                RaisePropertyChanged("LeftMargin");
            }
            public void CtPropertyChanged()
            {
                RaisePropertyChanged("IsCtAddEnable");
                RaisePropertyChanged("IsCtRemoveEnable");

                RaisePropertyChanged("LeftMargin");
            }

            /// <summary>
            /// Hooked to every UnitInfo in the current list; expanding or collapsing a row only
            /// moves the margins.
            /// </summary>
            private void OnExpandedChanged(string vxId, bool isExpanded)
            {
                RaisePropertyChanged("LeftMargin");
                RaisePropertyChanged("RightMargin");
            }
            private ObservableCollection<UnitInfo> GetUnitIDList()
            {
                var ids = new ObservableCollection<UnitInfo>();

                // The XPath keeps only units whose ID equals their own ExtendedParentID, and
                // orders them by numeric ID, with non-numeric IDs sorted last as int.MaxValue.
                var vx = XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID=@ExtendedParentID]")
                    .OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));
                foreach (var v in vx)
                {
                    var id = v.Attribute("ID");
                    var parentId = v.Attribute("ExtendedParentID");
                    // Repeats the self-parent test with different fallbacks for missing
                    // attributes, so a unit lacking either attribute never counts as a match.
                    if ((id?.Value ?? "x") == (parentId?.Value ?? "y"))
                    {
                        var tmp = new UnitInfo(id?.Value);
                        ids.Add(tmp);
                    }
                }

                //20230512 Mod sta


                if(vx.Count() == 0)
                {
                    BorderVXLINK = System.Windows.Visibility.Hidden;
                }
                else
                {
                    BorderVXLINK = System.Windows.Visibility.Visible;
                }
                RaisePropertyChanged("BorderVXLINK");
                RaisePropertyChanged("LeftMargin");
                RaisePropertyChanged("RightMargin");

                //             ↓↓20230516 Mod処理変更（長期リーク対応）
                GC.Collect();
                //20230512 Mod end
                return ids;
            }
            /// <summary>
            /// Set only by GetUnitIDList, which raises its change notification itself.
            /// </summary>
            public Visibility BorderVXLINK { get; set; }

            public Visibility ReceiveConfigurationButton
            {
                get
                {
                    // This is visible only in Normal mode with remote disabled.
                    if (PcDataSetting.Instance.SettingMode != SettingMode.Normal ||
                        PcDataSetting.Instance.RemoteEnable)
                    {
                        return Visibility.Hidden;
                    }
                    return Visibility.Visible;
                }
            }

            #region プロパティ
            public ObservableCollection<UnitInfo> UnitIDList
            {
                get
                {
                    // Every read drops all subscribers of the static event, including those added
                    // by other instances.
                    systemConfigEvent_ = null;

                    if(UnitIDList_ != null)
                    {
                        // Handlers are detached from the previous rows before the list is
                        // replaced, so the old rows no longer hold a reference to this DataSource.
                        foreach(var u in UnitIDList_)
                        {
                            u.ExpandedChanged -= OnExpandedChanged;
                        }
                    }

                    UnitIDList_ = GetUnitIDList();

                    if (UnitIDList_ != null)
                    {
                        foreach (var u in UnitIDList_)
                        {
                            u.ExpandedChanged += OnExpandedChanged;
                        }
                    }

                    return UnitIDList_;
                }
                set
                {
                }
            }
            public bool IsVxAddEnable
            {
                get
                {
                    // Counts every VX-3000Unit, including child units, against AppConst.VXUnitMax.
                    return XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").Count() < AppConst.VXUnitMax;
                }
            }
            public bool IsVxRemoveEnable
            {
                get
                {
                    // True when any unit other than ID 0 exists, so the unit with ID 0 alone never
                    // allows removal.
                    return XDocMan.Instance.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!='0']") != null;
                }
            }
            public bool IsRmAddEnable
            {
                get
                {
                    // True when at least one VX unit has fewer RMUnit children than
                    // AppConst.RmMax.
                    return XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")
                                                .Any(vx => vx.Elements("RMUnit").Count() < AppConst.RmMax);
                }
            }
            public bool IsRmRemoveEnable
            {
                get
                {
                    return XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit/RMUnit") != null;
                }
            }
            public bool IsPmAddEnable
            {
                get
                {
                    // True when some unit's ID maps to a Vx entry with no Pm, or to no entry at
                    // all, since the null-conditional then yields null.
                    return XDocMan.Instance.XVX3000Unit().Select(x => (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue)).Any(x => XDocMan.Instance.Vxd.Vx[x]?.Pm == null);
                }
            }
            public bool IsPmRemoveEnable
            {
                get
                {
                    return XDocMan.Instance.Vxd.Pm.Any();
                }
            }
            public bool IsCtAddEnable
            {
                get
                {
                    // A missing Vx entry makes the lifted comparison false, and the second test
                    // then returns true for it; an entry counts as open while its Ct holds fewer
                    // than DataConst.MaxCt values.
                    return XDocMan.Instance.XVX3000Unit()
                              .Select(x => (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue))
                              .Any(x => XDocMan.Instance.Vxd.Vx[x]?.Ct.Values.Count < DataClass.DataConst.MaxCt
                                     || XDocMan.Instance.Vxd.Vx[x]?.Ct == null);
                }
            }
            public bool IsCtRemoveEnable
            {
                get
                {
                    return XDocMan.Instance.Vxd.Ct.Any();
                }
            }
            #endregion
            #region IDisposableメンバー

            private bool disposedValue;

            /// <summary>
            /// Runs once: disposedValue blocks repeat calls, and handlers are detached only on an
            /// explicit dispose, before the base class disposes.
            /// </summary>
            protected override void Dispose(bool disposing )
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        if(this.UnitIDList_ != null)
                        {
                            foreach (var u in this.UnitIDList_)
                            {
                                u.ExpandedChanged -= OnExpandedChanged;;
                            }
                        }
                    }

                    disposedValue = true;
                    base.Dispose(disposing);
                }
            }
            #endregion IDisposableメンバー
        }
    }
}
