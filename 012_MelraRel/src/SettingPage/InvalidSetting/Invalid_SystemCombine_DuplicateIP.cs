/*
 * Detects network address clashes across combined systems. It gathers control IP and subnet pairs
 * from the current system's units and from the loaded data of every other combined system, then
 * reports each entry whose address pair is shared with another. createCheckList leaves the sorted
 * tuple list in Targets. constructContent turns each tuple into a row of display name, system
 * number, unit name, IP and subnet. jumpPage sends rows of the current system to the system
 * setting window and passes other rows to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelraRel.CommonCtrl.Pattern;
using ResourceServiceLib.Properties;

using DataClass;
using DataClass.vxd;
using DataClass.vxp;

namespace MelraRel.SettingPage.InvalidSetting
{
    class Invalid_SystemCombine_DuplicateIP : InvalidSetting
    {
        public Invalid_SystemCombine_DuplicateIP(XDocMan vxd, VXP vxp)
            : base(vxd, vxp)
        {
        }

        /// <summary>
        /// The tuple fields are system ID, unit ID, control IP, subnet mask and display name, in
        /// the order createCheckList builds them. The as cast yields null when Targets holds
        /// anything else, and constructContent then produces no rows.
        /// </summary>
        protected List<Tuple<ushort, ushort, UInt32, UInt32, String>> CastedTarget { get => Targets as List<Tuple<ushort, ushort, UInt32, UInt32, String>>; }

        public override InvalidType Type => InvalidType.COMBINE;

        public override WindowCommandParam PanelType => WindowCommandParam.systemCombination;

        public override string Description => Resources.UiInvalid_Content_SystemCombine_DuplicateIP;

        protected override void constructHeader()
        {
            header_ = new string[] {
                Resources.UiMismatch_Display,
                Resources.UiCombine_SystemNo,
                Resources.UiInvalid_UnitID,
                Resources.UiCommon_IPAdress,
                Resources.UiNet_Subnet,
            };
        }

        protected override void constructContent()
        {
            var co = new List<Detail>();

            var so = CastedTarget;
            if (so != null)
            {
                var current = Vxp.RecentID;

                foreach (var item in so)
                {
                    // Rows of the current system are labelled with the system setting panel and
                    // carry true as the first CorrectInfo element, which jumpPage uses to choose
                    // its target window.
                    var iscurrent = item.Item1 == current;

                    co.Add(new Detail()
                    {
                        Content = new object[] {
                            iscurrent ? getPanelName(WindowCommandParam.systemSetting) : PanelName,
                            item.Item1,
                            item.Item5,
                            DataClass.Utility.ToBytesSplit(item.Item3),
                            DataClass.Utility.ToBytesSplit(item.Item4)
                        },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[]
                        {
                            iscurrent,
                            item.Item1,
                            item.Item2,
                        }
                    });
                }
            }

            content_ = co;
        }

        protected override void jumpPage(Detail detail)
        {
            var info = detail?.CorrectInfo as object[];
            if (info == null || !info.Any()) return;

            // CorrectInfo holds the current-system flag, system ID and unit ID; only rows of the
            // current system are handled here, and all others go through base.jumpPage.
            if (info.Count() >= 1 && (bool)info[0])
            {
                ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.systemSetting);
                return;
            }

            base.jumpPage(detail);
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            try
            {
                if (Vxp.IsEnable)
                {
                    // Entries from the current system all take RecentID as their system ID, while
                    // units of other systems take the ID of the system that owns them; systems
                    // with no loaded data are left out.
                    var current = Vxp.RecentID;

                    // A unit element without an ID attribute falls back to int.MaxValue, which the
                    // ushort cast turns into 65535 in C#'s default unchecked context.
                    var query = Vxd.XVX3000Unit().Select(x => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                            current, 
                            (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue),
                            DataClass.Utility.IpToUint(x.Attribute("ControlIp")?.Value, 0),
                            DataClass.Utility.IpToUint(x.Attribute("Subnet")?.Value, 0),
                            XDocMan.GetUnitName(x)))
                        .Concat(Vxd.XNetworkUnit().Select(x => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                            current, 
                            (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue),
                            DataClass.Utility.IpToUint(x.Attribute("ControlIp")?.Value, 0),
                            DataClass.Utility.IpToUint(x.Attribute("Subnet")?.Value, 0),
                            AppConst.FormattedTitle(Resources.UiAddExtUnit_NX_300, x.Attribute("ID")?.Value))))
                        .Concat(Vxd.Vxd.Pm.Select(x => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                            current, x.VxID, x.ControlIp, x.Subnet, x.DisplayName)))
                        .Concat(Vxd.Vxd.Ct.Select(x => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                            current, x.VxID, x.ControlIp, x.Subnet, x.DisplayName)))
                        .Concat(Vxp.Systems.Values.Where(x => x.ID != current && x.Vxd != null)
                            .SelectMany(x => x.Vxd.VX3000Unit.Values.Select(y => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                                x.ID, y.ID, y.ControlIp, y.Subnet, y.DisplayName))))
                        .Concat(Vxp.Systems.Values.Where(x => x.ID != current && x.Vxd != null)
                            .SelectMany(x => x.Vxd.VX3000Unit.Values.Where(y => y.Pm != null)
                                .Select(y => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                                x.ID, y.Pm.VxID, y.Pm.ControlIp, y.Pm.Subnet, y.Pm.DisplayName))))
                        .Concat(Vxp.Systems.Values.Where(x => x.ID != current && x.Vxd != null)
                            .SelectMany(x => x.Vxd.VX3000Unit.Values
                                .Where(y => y.Ct.Values != null)
                                .SelectMany(y => y.Ct.Values.Select(z => new Tuple<ushort, ushort, UInt32, UInt32, String>(
                                    x.ID, z.VxID, z.ControlIp, z.Subnet, z.DisplayName)))))
                        .GroupBy(x => (((UInt64)(x.Item3 & x.Item4)) << 32) | (x.Item3 & ~x.Item4))
                        .Where(x => x.Count() > 1);
                    if (query.Any())
                    {
                        // Every member of every clashing group is kept, so a clash between two
                        // units yields two rows, ordered by system ID and then unit ID.
                        tar = query.SelectMany(x => x.Select(y => y)).OrderBy(x => x.Item1).ThenBy(x => x.Item2).ToList();
                        return true;
                    }
                }
            }
            catch { }

            // An exception anywhere during collection ends in false, the same result as finding no
            // clash.
            return false;
        }
    }
}
