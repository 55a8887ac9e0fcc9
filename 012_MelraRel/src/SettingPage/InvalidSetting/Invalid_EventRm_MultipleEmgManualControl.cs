/*
 * Finds remote-control event entries that assign the emergency/manual-control function more than
 * once, and lists each with a jump target. createCheckList collects RMEvent elements under the VX
 * event node in which that function appears in two or more Content descendants. constructContent
 * turns each element into a row naming the remote unit, using the parent's ID and the entry's own
 * ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 非常通報・主従切替を任意の受信機に2つ以上割り当てた
    /// </summary>
    class Invalid_EventRm_MultipleEmgManualControl : Invalid_EventRmSuper
    {
        #region constructor
        public Invalid_EventRm_MultipleEmgManualControl(XDocMan vxd) : base(vxd, null) { }
        #endregion
        //--------------------
        #region public property
        public override InvalidType Type { get { return InvalidType.VXD; } }
        public override string Description { get { return Resources.UiInvalid_Content_MultipleEmgManualControl; } }
        #endregion
        //--------------------
        #region protected method

        protected override void constructHeader()
        {
            header_ = new string[] { Resources.UiMismatch_Display, Resources.UiInvalid_RemoconName };
        }

        protected override void constructContent()
        {
            var ctnt = new List<Detail>();

            var list = CastedTarget;
            if (list != null)
            {
                foreach (var e in list)
                {
                    // The remote unit ID comes from the parent element and the page ID from the
                    // RMEvent itself. Both fall back to int.MaxValue when absent, and both go into
                    // CorrectInfo for the jump.
                    int rm = XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue);
                    int pg = XDocMan.AttrToInt(e, "ID", int.MaxValue);

                    ctnt.Add(new Detail()
                    {
                        Content = new object[] { Resources.UiViewMenu_EventSetting + "(" + Resources.UiIndivisual_RemoteCtrl + ")", Vxd.GetRmUnitName(rm, pg) },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { rm, pg },
                    });
                }
            }

            content_ = ctnt;
        }

        /// <summary>
        /// チェックリスト生成
        /// 非常通報・主従切替を任意の受信機に2つ以上割り当てている設定を探す
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                var list = new List<XElement>();

                // With any set, only the first offending RMEvent is kept, which is enough to show
                // that a problem exists. Otherwise all offending entries are collected.
                if (any)
                {
                    // Count > 1 means at least two Content elements, at any depth, carry
                    // EvFuncEmgManualControl, so a single assignment passes.
                    var exist = Vxd.XVXEvent(DataClass.UnitType.VX).Elements("RMEvent").
                        FirstOrDefault(x => x.Descendants("Content").Count(y =>
                            y.Attribute("Function")?.Value == AppConst.EvFuncEmgManualControl) > 1);
                    if (exist != null) list.Add(exist);
                }
                else
                {
                    list.AddRange(Vxd.XVXEvent(DataClass.UnitType.VX).Elements("RMEvent").
                        Where(x => x.Descendants("Content").Count(y =>
                            y.Attribute("Function")?.Value == AppConst.EvFuncEmgManualControl) > 1));
                }

                if(list.Any())
                {
                    // Ordered by the parent's Kind, then the parent's ID, then the entry's own ID,
                    // with missing values last as int.MaxValue. The ordering is stored as an
                    // unevaluated query over list.
                    tar = list.
                        OrderBy(e => XDocMan.AttrToInt(e.Parent, "Kind", int.MaxValue)).
                        ThenBy(e => XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue)).
                        ThenBy(e => XDocMan.AttrToInt(e, "ID", int.MaxValue));
                    return true;
                }
            }
            catch { }

            // An exception in the scan is swallowed and treated as no finding.
            return false;
        }
        #endregion
    }
}
