/*
 * Checks remote-controller key events for three kinds of cross-area settings and reports the
 * offending Content elements. Warning-signal zone events get the same area and unicast test as the
 * control-input check. Voice-monitor events pass when the selected unit is in the remote's area or
 * has some analog input unicasting into it. Preliminary unit selection passes only when both areas
 * match. The unit-to-area map is built once and shared by all three passes; when any is set, each
 * later pass runs only if no violation has been found yet, and an exception makes the check return
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResourceServiceLib.Properties;
using System.Xml.Linq;
using DataClass;
using Log;
using DataClass.vxd;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// リモコンボタンアサイン_イベント > ｴﾘｱ近接放送
    /// </summary>
    class Invalid_EventCt_InvalidOutputZone : Invalid_EventCtSuper
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vxd"></param>
        public Invalid_EventCt_InvalidOutputZone(XDocMan vxd) :
            base(vxd, null)
        { }

        /// <summary>
        /// 整合性違反の種類を返す
        /// </summary>
        public override InvalidType Type { get { return InvalidType.VXD; } }

        /// <summary>
        /// 説明を返す
        /// </summary>
        public override string Description { get { return Resources.UiInvalid_Content_Event_InvalidOutputZone; } }

        /// <summary>
        /// 整合性違反やそうでないやつの（0スタートの）行番号を返す。
        /// 下流をチェックしないといけないやつなら、上流側から呼びだす。
        /// </summary>
        /// <param name="any">「1つでもあればトルク」ならば真</param>
        /// <param name="tar">（違反していれば）違反要素の行など好きなのを返す。いらなければnullを返す。</param>
        /// <returns>違反かどうか</returns>
        protected override bool createCheckList(bool any, out object tar)
        {
            // tar stays null unless a violation is returned, including when an exception is
            // caught.
            tar = null;

            try
            {
                List<XElement> list = new List<XElement>();
                // These are the Content elements under KeyEvent under CTEvent of each event
                // element, kept as an array because three separate passes filter them.
                XElement[] rmevents = this.Vxd.XVXEvent(UnitType.VX).Elements("CTEvent").Elements("KeyEvent").Elements("Content").ToArray();
                // Maps each unit ID to its NetworkAreaID, falling back to DefNetworkArea when the
                // attribute is absent; all three passes look up areas here.
                Map<string, string> rmNetAreaIdMap = DataClass.Utility.ToMap(this.Vxd.XVX3000Unit(), x => x.Attribute("ID")?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);

                // リモコンボタンアサインの中から"機能:エリア放送(警報音+スポット)" または"機能:エリア放送(警報音のみ)" かつ "機能:音源カテゴリ毎の出力ゾーン"
                foreach (var item in rmevents
                    .Where(x =>
                        x.Attribute("Function")?.Value == AppConst.EvFuncEmgWarningSignal &&
                        x.Attribute("Data2")?.Value == AppConst.EventPatternKind_Zone
                    ))
                {
                    string kind;
                    string[] data;
                    // Data1 decodes into a source kind plus data parts, where data[0] is the
                    // source unit ID and data[1] the input number; a missing or unparseable Data1
                    // is read as 0xffff.
                    SoundNo.FromNo(DataClass.Utility.ToValue<ushort>(item.Attribute("Data1")?.Value, 0xffff), out kind, out data);
                    // セレクターの音声信号接続系統"音声入力情報"
                    if (kind != AppConst.InputSourceKind_AnalogIn) continue;

                    // 音声系統選択の機器IDと音声入力リストで選んだ機器IDが違うか
                    // An unknown unit ID reads as null; a missing Data3 reads as NoItem, the default
                    // content's value, since a null key would throw and the catch below would make
                    // the whole check report no violation.
                    string outputNetAreaId = rmNetAreaIdMap[item.Attribute("Data3")?.Value ?? AppConst.NoItem];
                    // A source in the same area as the output is accepted without checking
                    // unicast.
                    if (rmNetAreaIdMap[data[0]] == outputNetAreaId) continue;

                    // An ainid of 0xffff skips the input lookup, so the item is reported.
                    ushort ainid = df008A_AudioInputForPM.FromAinID(DataClass.Utility.ToValue<ushort>(data[1], 0xffff));
                    if (ainid != 0xffff)
                    {
                        var ainputs = this.Vxd.Vxd.Vx[DataClass.Utility.ToValue<ushort>(data[0], 0xffff)]?.Pm?.AudioInput[ainid]?.AnalogInput;
                        if (ainputs != null && ainputs.ForUnicast == DataClass.Use.Use)
                        {
                            // 指定されたエリアに出力する設定になっていれば正常
                            if (ainputs[(byte)DataClass.Utility.ToValue<ushort>(outputNetAreaId, 0xffff)]) continue;
                        }
                    }

                    // それ以外は違反
                    list.Add(item);

                    // With any set, the pass ends at the first violation, and the passes below are
                    // skipped.
                    if (any && list.Any())
                    {
                        break;
                    }
                }

                // リモコンボタンアサインの中から"機能:モニター切替"
                if (!any || !list.Any())
                {
                    // For voice-monitor events, Data1 is the selected unit ID, or NoItem when
                    // missing.
                    foreach (var item in rmevents.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncRmVoiceMonitor))
                    {
                        string rmid = item.Attribute("Data1")?.Value ?? AppConst.NoItem;
                        // Parent.Parent.Parent is the event element returned by XVXEvent, so its
                        // ID names the unit the key belongs to, and rmareaid is that unit's area.
                        string rmareaid = rmNetAreaIdMap[item.Parent?.Parent?.Parent?.Attribute("ID")?.Value];
                        if (rmareaid == rmNetAreaIdMap[rmid]) continue;
                        // A selected unit with no PM data cannot satisfy the unicast test and is
                        // reported.
                        var pm = this.Vxd.Vxd.Vx[DataClass.Utility.ToValue<ushort>(rmid, 0xffff)]?.Pm;
                        if (pm != null)
                        {
                            // リモコンのエリアに出力する設定かどうか
                            byte area = (byte)DataClass.Utility.ToValue<ushort>(rmareaid, 0xffff);
                            // One input of the selected unit that unicasts into the remote's area
                            // is enough; for example, rmareaid "2" gives index 2, and a single
                            // AnalogInput with ForUnicast set to Use and flag 2 set accepts the
                            // event.
                            if (pm.AudioInput.Values
                                .Any(x =>
                                {
                                    var ainputs = x.AnalogInput;
                                    return (ainputs != null && ainputs.ForUnicast == DataClass.Use.Use && (x.AnalogInput?[area] ?? false));
                                }))
                            {
                                continue;
                            }
                        }

                        // それ以外は違反
                        list.Add(item);

                        if (any && list.Any())
                        {
                            break;
                        }
                    }
                }

                if (!any || !list.Any())
                {
                    // For preliminary unit selection, Data1 is the selected unit, compared against
                    // the key owner's area.
                    foreach (var item in rmevents.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncRmPreliminarySelUnit))
                    {
                        // The rule compares the owning unit's area with the selected unit's area.
                        string rmid = item.Attribute("Data1")?.Value ?? AppConst.NoItem;
                        string rmareaid = rmNetAreaIdMap[item.Parent?.Parent?.Parent?.Attribute("ID")?.Value];
                        // There is no unicast fallback here, so differing areas always count as a
                        // violation.
                        if (rmareaid != rmNetAreaIdMap[rmid])
                        {
                            list.Add(item);

                            if (any && list.Any())
                            {
                                break;
                            }
                        }
                    }
                }

                if (list.Any())
                {
                    // Sorted by the owning unit's ID, then the CTEvent's ID, then the KeyEvent's
                    // ID, with missing IDs last; the sort is deferred until tar is enumerated.
                    tar = list.OrderBy(e => XDocMan.AttrToInt(e.Parent?.Parent?.Parent, "ID", int.MaxValue))
                        .ThenBy(e => XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue))
                        .ThenBy(e => XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue));
                    return true;
                }
            }
            catch
            { }

            return false;
        }
    }
}
