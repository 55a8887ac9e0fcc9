/*
 * Builds the rows for the PM assignment window and checks them on OK. VX units become display-name
 * and id pairs sorted by id. Each PM unit, in MAC address order, becomes a row whose VX starts at
 * the lowest id. DoOK refuses any VX chosen by two or more PMs and names those ids in a warning.
 * Otherwise it sets a true dialog result on the owner and closes it.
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
    public class ReceiveConfigurationSetting_PmSettingViewModel : NotifyPropertyChangedWrapper
    {
        public List<KeyValuePair<string, ushort>> VxList { get; } = new List<KeyValuePair<string, ushort>>();

        public ReceiveConfigurationSetting_PmSettingViewModel(ReceiveConfigurationSetting_PmSetting owner, IEnumerable<ReceiveConfigurationData> vx, IEnumerable<ReceiveConfigurationSetting.RegistUnit> pm)
        {
            Owner = owner;

            // ConfigCode 1, 2 and 3 pick a template. Other codes keep the empty one, which is
            // still formatted with the id by AppConst.FormattedTitle.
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

            // Replaces the initializer's empty list, ordered by id so the first entry is the
            // smallest.
            VxList = vx
                .Select(x => new KeyValuePair<string, ushort>(getName(x.GetUnitConfig.ConfigCode, x.GetUnitConfig.Id), (ushort)x.GetUnitConfig.Id))
                .OrderBy(x=>x.Value)
                .ToList();

            // An empty VxList gives a default pair, so rows start at id 0 rather than unassigned.
            var topvx = VxList.FirstOrDefault().Value;

            LineDataList = pm
                .OrderBy(x=>x.MacAddress)
                .Select(x => new LineData(x) { VX = topvx })
                .ToList();
        }

        public ReceiveConfigurationSetting_PmSetting Owner { get; }

        public IList<LineData> LineDataList { get; }

        public void DoOK()
        {
            // Unassigned rows at ushort.MaxValue are ignored, and any VX held by two rows fails.
            // Because every row starts on the same lowest id, two or more PMs left unchanged fail
            // this check.
            var overList = LineDataList
                .Where(x=>x.VX != ushort.MaxValue)
                .GroupBy(x=>x.VX)
                .Where(x=>x.Count() > 1);

            if (overList.Any())
            {
                // Joins the failing ids in ascending order with '/', each prefixed with the
                // UiCommon_ID text. The Any check ensures Aggregate has at least one element.
                var id = overList
                    .Select(x=>x.Key)
                    .OrderBy(x=>x)
                    .Select(x=>ResourceServiceLib.Properties.Resources.UiCommon_ID + x)
                    .Aggregate((x,y)=> x + "/" + y);

                MessageBox.Show(
                    ResourceServiceLib.Properties.Resources.UiRvUnit_MaxPmUnitCountOver + id,
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Returns with the window still open for correction.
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
            public LineData(ReceiveConfigurationSetting.RegistUnit pm)
            {
                PM = pm;
                Name = ResourceServiceLib.Properties.Resources.UiEqu_VX3000PM +"["+ pm.MacAddress +"]";
            }

            public ReceiveConfigurationSetting.RegistUnit PM { get; }

            public string Name { get; }

            /// <summary>
            /// 値指定
            /// </summary>
            protected ushort VX_ = ushort.MaxValue;
            /// <summary>
            /// Starts at ushort.MaxValue, which DoOK and PmMap treat as unassigned. Every set
            /// raises a change notification.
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
