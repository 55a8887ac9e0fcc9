/*
 * Finds speaker lines in VX-3008 extension chains whose position falls outside the range covered
 * by a 300LO stack's speaker counts, and lists each one twice. createCheckList builds a map from
 * parent unit ID to stack index (0 or 1) to the offending AudioOutput elements. constructContent
 * flattens that map in key order into rows, one pointing at the amp setting screen and one at the
 * config setting screen. jumpPage reads the target screen and unit ID back out of a row's
 * CorrectInfo.
 */
using ClassLibrary;
using DataClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MelraRel.SettingPage.InvalidSetting
{
    using Properties = ResourceServiceLib.Properties;

    #region Invalid_Vx3000Unit_UnbroadcastableLoZone
    /// <summary>
    /// VX-3008Fの300LO拡張部に割り当てられたスピーカー回線が放送不可となっている
    /// 移動先の「AmpSetting」画面または「ConfigSetting」画面で設定を見直すこと
    /// </summary>
    class Invalid_Vx3000Unit_UnbroadcastableLoZone : InvalidSetting
    {
        /// <summary>無効データ群</summary>
        protected Dictionary<int, Dictionary<int, XElement[]>>  CastedTarget { get { return this.Targets as Dictionary<int, Dictionary<int, XElement[]>>; } }
        /// <summary>無効種別</summary>
        public override InvalidType Type { get { return InvalidType.VXD; } }
        /// <summary>画面種別</summary>
        public override WindowCommandParam PanelType { get { return WindowCommandParam.ampSetting; } }
        /// <summary>一覧内容</summary>
        public override string Description { get { return Properties.Resources.UiInvalid_Content_UnbroadcastableZone; } }

        /// <summary>
        /// Only the VXD document is read.
        /// </summary>
        public Invalid_Vx3000Unit_UnbroadcastableLoZone(XDocMan vxd) : base(vxd, null, null) { }

        /// <summary>
        /// 一覧の見出しを構築する
        /// </summary>
        protected override void constructHeader()
        {
            // The four columns are screen, unit, slot and zone name, matching each row's Content.
            this.header_ = new string[]{Properties.Resources.UiMismatch_Display
                                            , Properties.Resources.UiSSUnit_SpeakerSelectorUnit
                                            , Properties.Resources.UiCommon_Slot
                                            , Properties.Resources.UiName_ZONE};
        }

        /// <summary>
        /// 一覧の内容内容を構築する
        /// </summary>
        protected override void constructContent()
        {
            var ret = new List<Detail>();
            var castedTarget = this.CastedTarget;
            if(castedTarget != null)
            {
                // The config screen name is fetched once for the second row of every pair.
                var pageName = this.PanelName;
                var setPageName = this.getPanelName(WindowCommandParam.configSetting);

                // Units and stack indexes are sorted here because createCheckList does not order
                // them.
                foreach(var item1 in castedTarget.OrderBy(x=>x.Key))
                {
                    foreach(var item2 in item1.Value.OrderBy(x=>x.Key))
                    {
                        foreach(var item3 in item2.Value)
                        {
                            // The unit is shown by its numeric ID, and the stack key is shown plus
                            // one, so stack 0 appears as slot 1.
                            var unitDesc = string.Format("{0}:{1}", Properties.Resources.UiCommon_ID, item1.Key);
                            var slotDesc = Properties.Resources.UiUnitStatus_Item_amp + (1 + item2.Key);
                            var name = item3.Attribute("Name")?.Value;

                            // CorrectInfo starts with the target screen, which jumpPage switches
                            // on, followed by the unit ID and the element.
                            ret.Add(new Detail(){ Content = new object[]{pageName, unitDesc, slotDesc, name}
                                                , CorrectWay = Properties.Resources.UiMismatch_Jump
                                                , CorrectInfo = new object[]{ WindowCommandParam.ampSetting, item1.Key, item3}});
                            ret.Add(new Detail(){ Content = new object[]{setPageName, unitDesc, slotDesc, name}
                                                , CorrectWay = Properties.Resources.UiMismatch_Jump
                                                , CorrectInfo = new object[]{ WindowCommandParam.configSetting, item1.Key, item3}});
                        }
                    }
                }
            }

            this.content_ = ret;
        }

        protected override void jumpPage(Detail detail)
        {
            var objs = detail?.CorrectInfo as object[];
            if(objs?.Any() != true) { return; }

            // Rows built here always put a screen value first. Any value other than the two
            // handled cases does nothing.
            switch((WindowCommandParam)objs[0])
            {
                case WindowCommandParam.configSetting:
                    ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.configSetting);
                    break;

                case WindowCommandParam.ampSetting:
                    ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.ampSetting);
                    // Only the amp screen selects the unit. The config screen is just opened.
                    if(objs.Count() >= 2)
                    {
                        ApplicationContext.Instance.MainWindow.ampSetting.SetSelectedID(objs[1].ToString());
                    }
                    break;
            }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            // Any exception is swallowed and the check reports false.
            try
            {
                // The map runs from parent unit ID to stack index 0 or 1 to the offending
                // AudioOutput elements.
                var checkList = new Dictionary<int, Dictionary<int, XElement[]>>();

                //300LOzoneの拡張先 WorkItemを構成する項目を取得しておく
                var vx3008 = this.Vxd.XVX3000Unit().Where(x=>x.Attribute("Model")?.Value == AppConst.VXModel_3008).ToArray();
                //300LO拡張ユニットでループ
                foreach(var ex3008 in vx3008.Where(x=>x.Attribute("ID")?.Value == x.Attribute("ExtendedParentID")?.Value))
                {
                    //拡張部(300LO)スタックを取得する
                    var unit3008 = ex3008.Elements("DAUnit").Where(y=>y.Attribute("ID")?.Value != AppConst.StandbyAmpID).OrderBy(x=>XDocMan.AttrToInt(x, "ID", int.MaxValue)).ToArray();
                    // A chain is checked only with exactly two non-standby DAUnit stacks, ordered
                    // by numeric ID with missing IDs last. Index 0 is then checked against
                    // Ch1SpeakerCount and index 1 against Ch2SpeakerCount.
                    if(unit3008.Length == 2)
                    {
                        //どちらかのスタックのAmpModelが300LOならば、後段処理に移る
                        var isLO = unit3008.Select(x=>x.Attribute("Model")?.Value == AppConst.AMPModel_300LO).ToArray();
                        // A chain is skipped unless at least one stack is 300LO. Each channel
                        // below is tested only if its own stack is 300LO.
                        if(isLO.Any(x=>x))
                        {
                            //300LOZoneの拡張部検査用WorkItemを構築する
                            //WorkDataの並び順が、スピーカー回線のサーキット用エレメント配列のスライス位置に使用できるように 拡張先ゾーンSN順 へソートしておく
                            var vxid = ex3008.Attribute("ID")?.Value;
                            // The parent ID is parsed with int.MaxValue as the fallback and
                            // becomes the checkList key.
                            var vxids = XDocMan.StringToInt(vxid, int.MaxValue);
                            // The parent sorts first through -1, and the other chain members
                            // follow by numeric ID. A unit's position in exlist therefore decides
                            // its block of serial numbers.
                            var exlist = vx3008.Where(x=>x.Attribute("ExtendedParentID")?.Value == vxid).OrderBy(x=>{ var ret1 = x.Attribute("ID")?.Value; return ret1 != vxid ?  XDocMan.StringToInt(ret1, int.MaxValue) : -1; }).ToArray();
                            // SN is MaxZone3008 × position plus the output ID; writing M for
                            // MaxZone3008, output 3 on the second unit gets M + 3. Unused and
                            // interlocked lines are excluded, and outputs without an ID get a
                            // negative SN and are dropped. Sorting by SN is required for the
                            // binary searches below.
                            var workdatas = exlist.SelectMany((x, index)=>
                                                            { var begin = DataConst.MaxZone3008 * index;
                                                              return x.Elements("AudioOutput").Where(y => y.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse && y.Attribute("LineInterlock")?.Value != AppConst.Use).Select(y => new workItem(begin + XDocMan.AttrToInt(y, "ID", int.MinValue), y)).Where(y=>y.SN >= 0); })
                                                        .OrderBy(x=>x.SN).ToArray();

                            //300LOデータを取得して
                            var amp_300 = ex3008.Element("VX-3008F");
                            // total is the number of serial slots the whole chain spans.
                            var total = DataConst.MaxZone3008 * exlist.Length;
                            //放送不可の回線を取得する
                            var workDict = new Dictionary<int, XElement[]>();
                            if(isLO[0])
                            {
                                var workdatas1 = workdatas.ToArray();
                                // Channel 1 flags lines whose SN is below total minus
                                // Ch1SpeakerCount. With total 16 and a count of 10, remain1 is 6,
                                // so SN 0 through 5 are flagged.
                                var remain1 = total - XDocMan.AttrToInt(amp_300, "Ch1SpeakerCount", 0);
                                var s1 = Array.BinarySearch(workdatas1, remain1);
                                // BinarySearch returns either the index of SN 6 or the complement
                                // of the insertion point. Either way, Take keeps exactly the items
                                // below remain1.
                                if(s1 < 0) { s1 = ~s1; }

                                var circuit1 = workdatas1.Take(s1).Select(x=>x.Value).ToArray();
                                // A stack is recorded only when it has flagged lines.
                                if(circuit1.Length > 0) { workDict[0] = circuit1; }
                            }
                            if(isLO[1])
                            {
                                var workdatas2 = workdatas.ToArray();
                                // Channel 2 flags lines whose SN is at or above Ch2SpeakerCount; a
                                // count of 6 flags SN 6 and up through Skip.
                                var remain2 = XDocMan.AttrToInt(amp_300, "Ch2SpeakerCount", 0);
                                var s2 = Array.BinarySearch(workdatas2, remain2);
                                if(s2 < 0) { s2 = ~s2; }

                                var circuit2 = workdatas2.Skip(s2).Select(x=>x.Value).ToArray();
                                if(circuit2.Length > 0) { workDict[1] = circuit2; }
                            }

                            if(workDict.Count > 0)
                            {
                                // A chain is recorded only when a stack has lines. With any set,
                                // the scan stops after the first such chain.
                                checkList[vxids] = workDict;
                                if(any) { break; }
                            }
                        }
                    }
                }

                if(checkList.Any())
                {
                    // The map is returned unsorted, and constructContent orders it.
                    tar = checkList;
                    return true;
                }
            }
            catch{}

            return false;
        }

        /// <summary>
        /// Pairs a serial number with its AudioOutput element. CompareTo also accepts a plain int,
        /// which lets Array.BinarySearch search the sorted array with an SN value. Other types
        /// compare as less (-1).
        /// </summary>
        private class workItem : IComparable
        {
            public int SN;
            public XElement Value;

            public workItem(int sn, XElement value) { SN = sn; Value = value; }

            public int CompareTo(object obj)
            {
                var t = obj.GetType();
                if(t == typeof(int)){ return SN.CompareTo((int)obj); }
                else if(t == typeof(workItem)){ return SN.CompareTo(((workItem)obj).SN); }
                else { return -1; }
            }
        }
    }
    #endregion
}
