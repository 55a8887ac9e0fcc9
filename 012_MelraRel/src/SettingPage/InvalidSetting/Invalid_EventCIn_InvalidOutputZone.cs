/*
 * Finds control-input button events that play a warning signal into a zone from an analog input on
 * a unit in a different network area than the output unit, when that input is not set to unicast
 * into the output area. createCheckList scans the ControlInputEvent contents directly under each
 * event element and those under its PMEvent children. It decodes each sound number and compares
 * areas through a map from unit ID to network area. Violating elements come back through tar as an
 * ordered sequence, and any exception ends the check with no violation reported.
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
    /// 機能ボタンアサイン_イベント > ｴﾘｱ近接放送
    /// </summary>
    class Invalid_EventCIn_InvalidOutputZone : Invalid_EventCInSuper
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vxd"></param>
        public Invalid_EventCIn_InvalidOutputZone(XDocMan vxd) :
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
            // tar is left null on every path except a found violation, including when an exception
            // is caught below.
            tar = null;

            try
            {
                List<XElement> list = new List<XElement>();
                // Materialized into an array because it is walked twice: once for direct
                // ControlInputEvent children and once for those under PMEvent.
                XElement[] vxevents = this.Vxd.XVXEvent(UnitType.VX).ToArray();

                // 操作機ボタンアサインの中から"機能:エリア放送(警報音+スポット)" または"機能:エリア放送(警報音のみ)" かつ "機能:音源カテゴリ毎の出力ゾーン"
                foreach (var item in vxevents.Elements("ControlInputEvent").Elements("Content")
                    .Concat(vxevents.Elements("PMEvent").Elements("ControlInputEvent").Elements("Content"))
                    .Where(x =>
                        x.Attribute("Function")?.Value == AppConst.EvFuncEmgWarningSignal &&
                        x.Attribute("Data2")?.Value == AppConst.EventPatternKind_Zone
                    ))
                {
                    string kind;
                    string[] data;
                    // Data1 is parsed as a ushort sound number, or 0xffff when it is missing or
                    // unparseable; FromNo splits it into a source kind and data parts, where
                    // data[0] is used as the source unit ID and data[1] as the input number.
                    SoundNo.FromNo(DataClass.Utility.ToValue<ushort>(item.Attribute("Data1")?.Value, 0xffff), out kind, out data);
                    // セレクターの音声信号接続系統"音声入力情報"
                    if (kind != AppConst.InputSourceKind_AnalogIn) continue;

                    // 音声系統選択の機器IDと音声入力リストで選んだ機器IDが違うか
                    Map<string, string> rmNetAreaIdMap = DataClass.Utility.ToMap(this.Vxd.XVX3000Unit(), x => x.Attribute("ID")?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);
                    // The map gives each unit's NetworkAreaID, or DefNetworkArea when the
                    // attribute is absent; Data3 holds the output unit ID, so this is the output
                    // area.
                    string outputNetAreaId = rmNetAreaIdMap[item.Attribute("Data3")?.Value];
                    // A source in the same area as the output needs no unicast setting, so the
                    // item is accepted.
                    if (rmNetAreaIdMap[data[0]] == outputNetAreaId) continue;

                    // When ainid comes back as 0xffff the unicast lookup is skipped and the item
                    // falls through to be reported.
                    ushort ainid = df008A_AudioInputForPM.FromAinID(DataClass.Utility.ToValue<ushort>(data[1], 0xffff));
                    if (ainid != 0xffff)
                    {
                        var ainputs = this.Vxd.Vxd.Vx[DataClass.Utility.ToValue<ushort>(data[0], 0xffff)]?.Pm?.AudioInput[ainid]?.AnalogInput;
                        // The input passes only if it is enabled for unicast and its flag for the
                        // output area is set; for example, area "3" checks index 3, and an
                        // unparseable area becomes 0xffff, which the byte cast turns into 255.
                        if (ainputs != null && ainputs.ForUnicast == DataClass.Use.Use)
                        {
                            // 指定されたエリアに出力する設定になっていれば正常
                            if (ainputs[(byte)DataClass.Utility.ToValue<ushort>(outputNetAreaId, 0xffff)]) continue;
                        }
                    }

                    // それ以外は違反
                    list.Add(item);

                    // With any set, the scan stops at the first violation.
                    if (any && list.Any())
                    {
                        break;
                    }
                }

                if (list.Any())
                {
                    // OrderBy is deferred, so the sort runs only when the caller enumerates tar.
                    tar = list.OrderBy(x =>
                        {
                            // Events under VXEvent rank by its Kind attribute, and events under
                            // PMEvent rank at 1000 plus its parent's ID, so a PMEvent parent with
                            // ID 2 ranks 1002; other parents and missing attributes go last via
                            // int.MaxValue. Ties are then broken by the event element's ID and
                            // then the ControlInputEvent's ID.
                            switch (x.Parent?.Parent?.Name.ToString())
                            {
                                case "VXEvent":
                                    return XDocMan.AttrToInt(x.Parent?.Parent, "Kind", int.MaxValue);
                                case "PMEvent":
                                    return 1000 + XDocMan.AttrToInt(x.Parent?.Parent?.Parent, "ID", int.MaxValue);
                            }
                            return int.MaxValue;
                        })
                        .ThenBy(e => XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue))
                        .ThenBy(e => XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue))
                        ;
                    return true;
                }
            }
            catch
            { }

            return false;
        }
    }
}
