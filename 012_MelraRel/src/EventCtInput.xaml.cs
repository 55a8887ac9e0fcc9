using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DataClass.vxd;
using MelraRel.CommonCtrl;

namespace MelraRel
{
    /// <summary>
    /// CT event tab of the event page: picks a CT (unit and CT ID) and edits the function and contents
    /// of its volume and key events with the control-input page's view and rows (EventVxControlInput).
    /// </summary>
    public class EventCtInput : EventVxControlInput
    {
        public EventCtInput() : base(new DataSource())
        {
        }

        public void SetSelectedID(string unitId, string ctId)
        {
            (this.DataContext as DataSource)?.SetSelectedID(unitId, ctId);
        }

        public class DataSource : EvSettingDataSource
        {
            /// <summary>
            /// The selected CT from the key "unitId,ctId" (CTs live in the VXD, not in the XML).
            /// </summary>
            private df0086_VX3000CT selectedCt
            {
                get
                {
                    var ids = (SelectedID ?? string.Empty).Split(',');
                    if (ids.Length != 2) { return null; }
                    return XDocMan.Instance.Vxd.Vx[(ushort)XDocMan.StringToInt(ids[0], ushort.MaxValue)]?.Ct[(ushort)XDocMan.StringToInt(ids[1], ushort.MaxValue)];
                }
            }

            protected override ShareData createShareData()
            {
                return new ShareData(new Dictionary<ShareData.DelegateSig, Func<string>>() {
                    {ShareData.DelegateSig.eUnitId, () => selectedCt?.VxID.ToString() ?? "" },
                    {ShareData.DelegateSig.eCtId, () => selectedCt?.ID.ToString() ?? "" }
                }, ShareData.OwnerType.Ct);
            }

            /// <summary>
            /// Item1 is the shown text, Item2 the key "unitId,ctId".
            /// </summary>
            protected override ObservableCollection<Tuple<string, string>> createIDList()
            {
                return new ObservableCollection<Tuple<string, string>>(XDocMan.Instance.Vxd.Ct.OrderBy(x => x.VxID).ThenBy(x => x.ID)
                    .Select(ct => new Tuple<string, string>(XDocMan.Instance.GetVxUnitName(ct.VxID.ToString()) + " - " + ct.DisplayName, ct.VxID + "," + ct.ID)));
            }

            /// <summary>
            /// The volume events, then the key events of the selected CT.
            /// </summary>
            protected override ObservableCollection<InputData> createInputDataList()
            {
                var ct = selectedCt;
                if (ct == null) { return null; }
                int rowNo = 1;
                return new ObservableCollection<InputData>(
                    ct.Volume.Keys.OrderBy(x => x).Select(x => new CtInputData((rowNo++).ToString(), x.ToString(), false, sd_)).Concat(
                    ct.EvKey.Keys.OrderBy(x => x).Select(x => new CtInputData((rowNo++).ToString(), x.ToString(), true, sd_))));
            }

            /// <summary>
            /// A row's Content is made when the row is first written (CtInputData.contentXml).
            /// </summary>
            protected override bool InitEventAllContentTag()
            {
                return false;
            }

            public void SetSelectedID(string unitId, string ctId)
            {
                // The flag is cleared first so that showing the page keeps this CT.
                propertyChangedDuringHide_ = false;
                sd_.ResetShareData();
                this.idList_ = createIDList();
                SelectedID = unitId + "," + ctId;
            }
        }

        /// <summary>
        /// A volume or key event of a CT, edited as a VX control input.
        /// </summary>
        public class CtInputData : CInDataSource.VxControlInputData
        {
            private readonly bool isKey_;

            public CtInputData(string rowHeader, string termId, bool isKey, EvSettingDataSource.ShareData sd) : base(rowHeader, termId, sd, false)
            {
                isKey_ = isKey;
                Refresh(true, false);
            }

            private string CtID { get { return sd_[EvSettingDataSource.ShareData.DelegateSig.eCtId]; } }

            private ushort ID { get { return (ushort)XDocMan.StringToInt(TermID, ushort.MaxValue); } }

            private df0086_VX3000CT Ct { get { return XDocMan.Instance.Vxd.Vx[(ushort)XDocMan.StringToInt(VxID, ushort.MaxValue)]?.Ct[(ushort)XDocMan.StringToInt(CtID, ushort.MaxValue)]; } }

            protected override string namePath { get { return string.Empty; } }

            /// <summary>
            /// With getonly the stored content is only read; otherwise it is made when missing.
            /// </summary>
            protected override XElement contentXml(bool getonly = false)
            {
                bool created;
                if (isKey_)
                {
                    return getonly ? XDocMan.Instance.XCtKeyContent(VxID, CtID, TermID) : XDocMan.Instance.InitEvent_VXEvent_CTEvent_KeyEvent_Content(VxID, CtID, TermID, out created);
                }
                return getonly ? XDocMan.Instance.XCtVolContent(VxID, CtID, TermID) : XDocMan.Instance.InitEvent_VXEvent_CTEvent_VolumeEvent_Content(VxID, CtID, TermID, out created);
            }

            /// <summary>
            /// The names are kept on the CT in the VXD (as the mismatch list reads them).
            /// </summary>
            public override string Name
            {
                get
                {
                    return isKey_ ? (Ct?.EvKey[ID]?.Name ?? df0088_Key.GetDefName(ID)) : (Ct?.Volume[ID]?.Name ?? df0087_Volume.GetDefName(ID));
                }
                set
                {
                    if (value != null && value != this.Name && Ct != null)
                    {
                        if (isKey_) { Ct.aKey(ID).Name = value; } else { Ct.aVolume(ID).Name = value; }
                        XDocMan.Instance.Vxd.IsModified = true;
                        RaisePropertyChanged("Name");
                    }
                }
            }
        }
    }
}
