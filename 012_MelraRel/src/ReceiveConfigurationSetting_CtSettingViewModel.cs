/*
 * Builds the rows for the CT assignment window and checks them on OK. The constructor turns the VX
 * units into display-name and id pairs sorted by id. It then makes one row per CT unit, in MAC
 * address order, and every row starts on the lowest VX id. Rows change through their bound VX
 * property. DoOK refuses any VX given more than two CTs and otherwise closes the owner with a true
 * dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static MelraRel.Remote.Unit.RemoteUnit;

namespace MelraRel
{
    /// <summary>
    /// ビューモデル
    /// </summary>
    public class ReceiveConfigurationSetting_CtSettingViewModel : NotifyPropertyChangedWrapper
    {
        public List<KeyValuePair<string, ushort>> VxList { get; } = new List<KeyValuePair<string, ushort>>();

        public ReceiveConfigurationSetting_CtSettingViewModel(ReceiveConfigurationSetting_CtSetting owner, IEnumerable<ReceiveConfigurationData> vx, IEnumerable<ReceiveConfigurationSetting.RegistUnit> ct)
        {
            Owner = owner;

            // ConfigCode 1, 2 or 3 picks a name template. Any other code keeps the empty template,
            // which is still formatted with the id by AppConst.FormattedTitle.
            Func<int, int, string> getName = (model, id) =>
            {
                var templete = string.Empty;
                switch (model)
                {
                    case 1:
                        templete = ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3004F;
                        break;
                    case 2:
                        templete = ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3008F;
                        break;
                    case 3:
                        templete = ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3016F;
                        break;
                }
                return AppConst.FormattedTitle(templete, id);
            };

            // Replaces the empty list from the initializer. Entries are ordered by id, so the
            // first one holds the smallest.
            VxList = vx
                .Select(x => new KeyValuePair<string, ushort>(getName(x.GetUnitConfig.ConfigCode, x.GetUnitConfig.Id), (ushort)x.GetUnitConfig.Id))
                .OrderBy(x=>x.Value)
                .ToList();

            // With no VX units, FirstOrDefault yields a default pair, so every row starts at id 0.
            var topvx = VxList.FirstOrDefault().Value;

            LineDataList = ct
                .OrderBy(x=>x.MacAddress)
                .Select(x => new LineData(x) { VX = topvx })
                .ToList();
        }

        public ReceiveConfigurationSetting_CtSetting Owner { get; }

        public IList<LineData> LineDataList { get; }

        public void DoOK()
        {
            // Rows at ushort.MaxValue count as unassigned and are not checked, and a group of
            // three or more rows is over the limit. Because all rows start on the same id, three
            // CTs left unchanged fail here.
            var overList = LineDataList
                .Where(x=>x.VX != ushort.MaxValue)
                .GroupBy(x=>x.VX)
                .Where(x=>x.Count() > 2);

            if (overList.Any())
            {
                // Builds the message suffix from the over-limit ids in ascending order. Each id is
                // prefixed with the UiCommon_ID text and the parts are joined by '/', so ids 7 and
                // 3 come out as prefix+3/prefix+7. The Any check guarantees Aggregate gets at
                // least one element.
                var id = overList
                    .Select(x=>x.Key)
                    .OrderBy(x=>x)
                    .Select(x=>ResourceServiceLib.Properties.Resources.UiCommon_ID + x)
                    .Aggregate((x,y)=> x + "/" + y);

                MessageBox.Show(
                    ResourceServiceLib.Properties.Resources.UiRvUnit_MaxCtUnitCountOver + id,
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Returns with the window still open so the assignments can be changed.
                return;
            }

            Owner.DialogResult = true;
            Owner.Close();
        }

        /// <summary>
        /// 値が変わったときに通知するハンドラ
        /// </summary>
        public class LineData : NotifyPropertyChangedWrapper
        {
            public LineData(ReceiveConfigurationSetting.RegistUnit ct)
            {
                CT = ct;
                Name = ResourceServiceLib.Properties.Resources.UiEqu_VX3000CT + "["+ ct.MacAddress +"]";
            }

            public ReceiveConfigurationSetting.RegistUnit CT { get; }

            public string Name { get; }

            /// <summary>
            /// 値指定
            /// </summary>
            protected ushort VX_ = ushort.MaxValue;
            /// <summary>
            /// Starts at ushort.MaxValue, the value DoOK skips as unassigned. The setter raises the
            /// change even when the value is the same.
            /// </summary>
            public ushort VX
            {
                get { return VX_; }
                set
                {
                    VX_ = value;
                    RaisePropertyChanged("VX");
                }
            }
        }
    }
}
