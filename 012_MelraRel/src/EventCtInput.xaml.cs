using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace MelraRel
{
    /// <summary>
    /// CT event tab of the event page: picks a CT (unit and CT ID) and lists the functions of its
    /// key and volume events.
    /// </summary>
    public partial class EventCtInput : UserControl
    {
        public EventCtInput()
        {
            InitializeComponent();
            var ds = new DataSource();
            this.IsVisibleChanged += ds.IsVisibleChanged;
            this.DataContext = ds;
        }

        public void SetSelectedID(string unitId, string ctId)
        {
            (this.DataContext as DataSource)?.SetSelectedID(unitId, ctId);
        }

        public class DataSource : DataSourceBase
        {
            private string selectedID_ = string.Empty;

            /// <summary>
            /// Item1 is the shown text, Item2 the key "unitId,ctId".
            /// </summary>
            public ObservableCollection<Tuple<string, string>> IDList { get; private set; } = new ObservableCollection<Tuple<string, string>>();

            public string SelectedID
            {
                get { return selectedID_; }
                set
                {
                    selectedID_ = value ?? string.Empty;
                    RaisePropertyChanged("SelectedID");
                    RaisePropertyChanged("SourceList");
                }
            }

            /// <summary>
            /// Key and volume events of the selected CT: element name, ID and stored function.
            /// </summary>
            public Tuple<string, string, string>[] SourceList
            {
                get
                {
                    var ids = selectedID_.Split(',');
                    if (ids.Length != 2) { return new Tuple<string, string, string>[0]; }
                    XElement ct = XDocMan.Instance.XCTEvent(ids[0], ids[1]);
                    return ct?.Elements().Select(x => new Tuple<string, string, string>(x.Name.LocalName, x.Attribute("ID")?.Value,
                        x.Element("Content")?.Attribute("Function")?.Value ?? AppConst.EvFuncUnused)).ToArray() ?? new Tuple<string, string, string>[0];
                }
            }

            public DataSource()
            {
                refreshIDList();
            }

            public void SetSelectedID(string unitId, string ctId)
            {
                // The flag is cleared first so that showing the page keeps this CT.
                propertyChangedDuringHide_ = false;
                refreshIDList();
                SelectedID = unitId + "," + ctId;
            }

            private void refreshIDList()
            {
                IDList = new ObservableCollection<Tuple<string, string>>(
                    XDocMan.Instance.XVX3000Unit().SelectMany(vx => XDocMan.Instance.XVX3000CT(vx.Attribute("ID")?.Value)
                        .Select(ct => new Tuple<string, string>(
                            XDocMan.Instance.GetVxUnitName(vx.Attribute("ID")?.Value) + " - " + (ct.Attribute("Name")?.Value ?? ct.Attribute("ID")?.Value),
                            vx.Attribute("ID")?.Value + "," + ct.Attribute("ID")?.Value))));
                RaisePropertyChanged("IDList");
            }

            protected override void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                refreshIDList();
                // A CT that no longer exists gives way to the first one.
                if (!IDList.Any(x => x.Item2 == selectedID_))
                {
                    SelectedID = IDList.FirstOrDefault()?.Item2 ?? string.Empty;
                }
                else
                {
                    RaisePropertyChanged("SourceList");
                }
            }
        }
    }
}
