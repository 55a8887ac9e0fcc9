/*
 * Lists every audio input of every PM in the loaded device data as a broadcast source, ordered by
 * PM ID and then by input ID. Each entry stores only its VX, PM and input IDs. Its name,
 * connection label and type are looked up in XDocManMant's current data on each read, so they
 * follow changes without rebuilding the list. The outer class rebuilds the list and the shared
 * type-name map on request.
 */
using ResourceServiceLib.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataClass.vxd;
using System.Windows;
using MelraRel.UtlPage;

namespace MelraRel.UtilPage.BroadcastSetting
{
    class BroadcastDataSourcePmAudioIn : BroadcastDataSource
    {
        // 放送音源一覧
        public static ObservableCollection<BroadcastData> createSourceList()
        {
            // Inputs are flattened PM by PM. With PM IDs 1 and 2 each holding inputs 0 and 1, the
            // order is (1,0), (1,1), (2,0), (2,1).
            var newList = new ObservableCollection<BroadcastData>(
                XDocManMant.Instance.Vxd.Pm.OrderBy(x => x.ID)
                    .SelectMany(x => x.AudioInput.Values.OrderBy(y => y.ID))
                    .Select(x => new BroadcastDataPmAudioIn(x.VxID, x.PmID, x.ID)));

            return newList;
        }

        public new class BroadcastDataPmAudioIn : BroadcastData
        {
            private static Dictionary<string, string> typeInfo_ = createTypeInfo();

            public ushort VxID { get; }
            public ushort PmID { get; }
            public ushort ID { get; }

            public ushort AinID { get { return df008A_AudioInputForPM.ToAinID(ID); }}

            public override string Source { get; }
            public override string ConnectTo {
                // A missing PM or input anywhere along the lookup gives an empty string instead of
                // null.
                get { return XDocManMant.Instance.Vxd.Vx[VxID]?.Pm?.DisplayName ?? string.Empty; }
            }
            public override string Name {
                get { return XDocManMant.Instance.Vxd.Vx[VxID]?.Pm?.AudioInput[ID]?.Name ?? string.Empty; }
            }

            protected override Dictionary<string, string> TypeInfo { get { return typeInfo_; } }

            protected override string NamePath { get { return string.Empty; } }    // 保存用のパスを指定
            protected override string Type {
                get {
                    df008A_AudioInputForPM ai = XDocManMant.Instance.Vxd.Vx[VxID]?.Pm?.AudioInput[ID];
                    if (ai == null) return string.Empty;
                    // A bound input reports the Bind constant, which has its own key in the type
                    // map. Otherwise the analog input's type byte is formatted as a decimal
                    // string, using DefType when no analog input is attached.
                    return ai.IsBinded ? AppConst.AnalogSoundSourceType_Bind : ((byte)(ai.AnalogInput?.Type ?? df008B_AnalogInput.DefType)).ToString();
                }   // 音源種類情報
            }    

            public BroadcastDataPmAudioIn(ushort vxId, ushort pmId, ushort id)
            {
                this.VxID = vxId;
                this.PmID = pmId;
                this.ID = id;

                // Input labels are one-based, so input ID 0 shows as Input 1.
                Source = string.Format("{0} {1}", Resources.UiPriority_Input, ID+1);
            }

            private static new Dictionary<string, string> createTypeInfo() {
                return new Dictionary<string, string>() {
                    { AppConst.EvSourceType_BGM, Resources.UiCommon_BGM },          // BGM放送
                    { AppConst.EvSourceType_Page, Resources.UiCommon_Business },    // 業務放送
                    { AppConst.EvSourceType_EmgWarning, Resources.UiCommon_EmergencyWarning },    // EW
                    { AppConst.AnalogSoundSourceType_Bind, Resources.UiVoiceInput_Bind },    // 一斉連動
                };
            }

            public static new void reconstructTypeInfo() {
                typeInfo_ = createTypeInfo();
            }
        }

        public override Visibility IsConnectVisible { get { return Visibility.Visible; } }

        protected override void reconstructSourceList() {
            sourceList_ = createSourceList();
        }
        protected override void reconstructTypeInfo() {
            BroadcastDataPmAudioIn.reconstructTypeInfo();
        }   
    }
}
