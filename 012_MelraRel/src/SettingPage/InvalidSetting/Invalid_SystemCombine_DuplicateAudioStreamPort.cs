/*
 * Detects audio stream port ranges that overlap between the systems of a combination of up to four
 * systems, and shows them as a table of inconsistencies. createCheckList works out a multicast
 * port range for each usable system, and also a unicast range when that system has PM units. It
 * compares every range of each system with the ranges of each later system and collects each
 * overlapping range once, sorted by system and kind. The private helpers read the system matching
 * Vxp.RecentID from the open XML document and read every other system from its loaded data.
 * constructContent turns the target list, cast to the tuple type createCheckList builds, into rows
 * that follow constructHeader's columns, and jumpPage uses each row's CorrectInfo to choose the
 * panel to open.
 */
using DataClass;
using DataClass.vxd;
using DataClass.vxp;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using MelraRel.SettingPage.InvalidSetting;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 不整合内容で、組み合わせ内の他のシステムのAudioStreamPort番号が重複
    /// </summary>
    class Invalid_SystemCombine_DuplicateAudioStreamPort : InvalidSetting
    {
        /// <summary>
        /// マルチキャスト／ユニキャスト種別
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// マルチキャスト
            /// </summary>
            Multicast,
            /// <summary>
            /// ユニキャスト
            /// </summary>
            Unicast,
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vxd"></param>
        /// <param name="vxp"></param>
        public Invalid_SystemCombine_DuplicateAudioStreamPort(XDocMan vxd, VXP vxp)
            : base(vxd, vxp, null)
        {
        }

        /// <summary>
        /// 内部ターゲットを編集して返す
        /// (TARGET_TYPE 限定)
        /// </summary>
        protected List<Tuple<ushort, Kind, ushort, int>> CastedTarget => Targets as List<Tuple<ushort, Kind, ushort, int>>;

        /// <summary>
        /// 区分
        /// </summary>
        public override InvalidType Type => InvalidType.COMBINE;

        /// <summary>
        /// この修正対象と関連のあるパネル
        /// (無効の場合はnullを返す)
        /// </summary>
        public override WindowCommandParam PanelType => WindowCommandParam.systemCombination;

        /// <summary>
        /// この不整合についての説明を返す
        /// </summary>
        public override string Description => Resources.UiInvalid_Content_SystemCombine_DuplicateAudioStreamPort;

        /// <summary>
        /// header_ の項目名を作成する
        /// ※header_ は１列目に項目の<seealso cref="InvalidSetting.Detail"/>が入る
        /// </summary>
        protected override void constructHeader()
        {
            // システム,マルチキャスト／ユニキャスト,AudioStreamPort番号
            header_ = new[]
            {
                Resources.UiMismatch_Display,
                Resources.UiCombine_SystemNo,
                Resources.UiCommon_Type,
                Resources.UiNet_Port_Group_Start_Port,
                Resources.UiNet_Port_Group_End_Port,
            };
        }

        /// <summary>
        /// content_ の項目を作成する
        /// </summary>
        protected override void constructContent()
        {
            // Each tuple holds the system number, the range kind, and the start and end ports,
            // both inclusive; its items fill the row columns in the same order as header_.
            var lc = new List<Detail>();
            var taro = CastedTarget;
            // CastedTarget uses "as", so targets of any other type give null, and content_ becomes
            // an empty list instead of failing.
            if (taro != null)
            {
                var recentID = Vxp.RecentID;
                foreach (var x in taro)
                {
                    // A row for the system currently being edited points at the system settings
                    // panel; rows for other systems point at this inconsistency's own panel.
                    var flag = (x.Item1 == recentID);
                    // Only the two defined Kind values set a label; any other value leaves the
                    // column empty.
                    var kind = string.Empty;
                    switch (x.Item2)
                    {
                        case Kind.Multicast: kind = Resources.UiNet_Multiast; break;
                        case Kind.Unicast: kind = Resources.UiNet_Unicast; break;
                    }
                    // CorrectInfo carries the same flag and the system number, and jumpPage reads
                    // the flag back from index 0.
                    lc.Add(new Detail
                    {
                        Content = new object[] {
                            flag ? getPanelName(WindowCommandParam.systemSetting) : PanelName,
                            x.Item1,
                            kind,
                            x.Item3,
                            x.Item4,
                        },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { flag, x.Item1 },
                    });
                }
            }
            content_ = lc;
        }

        /// <summary>
        /// 不整合を修正するところへパネルを切り替える
        /// </summary>
        /// <param name="detail"></param>
        protected override void jumpPage(Detail detail)
        {
            // A detail without CorrectInfo, or with an empty array, makes no panel change.
            var info = detail?.CorrectInfo as object[];
            if ((info == null) || !info.Any())
            {
                return;
            }
            // A true flag means the row belongs to the system being edited, so the main window
            // switches straight to system settings; every other row falls through to the base
            // class.
            if ((info.Count() >= 1) && (bool)info[0])
            {
                ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.systemSetting);
                return;
            }
            base.jumpPage(detail);
        }

        /// <summary>
        /// 不整合の検査
        /// </summary>
        /// <param name="any"> true... この１つで不整合があれば戻る
        /// 現在選択中のものだけで判定する場所では true で使用する
        /// </param>
        /// <param name="tar">不整合の添付情報</param>
        /// <returns>true...不整合がある</returns>
        protected override bool createCheckList(bool any, out object tar)
        {
            // tar stays null unless at least one overlap is found, and with it the method returns
            // true.
            tar = null;
            const int maxSystem = 4;            // 組み合わせシステムの最大数は4
            try
            {
                // A disabled combination is never checked and always reports no inconsistency.
                if (Vxp.IsEnable)
                {
                    var recentID = Vxp.RecentID;
                    // m gathers every range that overlaps some range of another system, without
                    // duplicates.
                    var m = new List<Tuple<ushort, Kind, ushort, int>>();

                    var lc1 = new List<Tuple<ushort, Kind, ushort, int>>();
                    var lc2 = new List<Tuple<ushort, Kind, ushort, int>>();

                    // 各システムを２重チェックする
                    for (ushort i = 0; i < maxSystem; i++)
                    {
                        // A system slot is used only if it exists and either its index equals
                        // recentID or it has loaded data; the edited system counts even without
                        // loaded data because its values come from the open document.
                        if (Vxp.Systems[i] != null)
                        {
                            if ((i == recentID) || (Vxp.Systems[i].Vxd != null))
                            {
                                // lc1 is reused for each i and holds that system's one or two
                                // ranges for all of the comparisons with later systems.
                                lc1.Clear();

                                // システムのマルチキャストの開始ポート番号と終了ポート番号を求める
                                var sp = getMulticastAudioStreamStartPort(Vxp.Systems[i], recentID);
                                var aa = getVx3000PM_IdList(Vxp.Systems[i], recentID);
                                var ll = aa?.ToArray();
                                // pm is the highest PM ID plus one, not the number of PMs; for
                                // example, PMs with IDs 0 and 2 give pm = 3, so the range reserves
                                // room for three PM slots.
                                var pm = ((ll.Any()) ? ll.Max() + 1 : 0);
                                int ep;
                                if (pm > 0)
                                {
                                    // With PMs present, the multicast range reserves
                                    // MaxVxMulticastStreamCh ports for each of the MaxVxUnit
                                    // possible units, then MaxPmMulticastCh ports per PM slot; for
                                    // pm = 2 the end is sp + MaxVxMulticastStreamCh·MaxVxUnit +
                                    // 2·MaxPmMulticastCh − 1.
                                    ep = sp
                                        + (DataConst.MaxVxMulticastStreamCh * DataConst.MaxVxUnit)
                                        + (DataConst.MaxPmMulticastCh * pm) - 1;
                                }
                                else
                                {
                                    var unit = getVx3000_IdList(Vxp.Systems[i], recentID);
                                    // Without PMs the range covers only the units up to the
                                    // highest unit ID; a highest ID of 2 gives
                                    // 3·MaxVxMulticastStreamCh ports, and a null ID list is
                                    // treated as ID 0.
                                    var m1 = unit?.Max() ?? 0;
                                    ep = sp + (DataConst.MaxVxMulticastStreamCh * (m1 + 1)) - 1;
                                }

                                lc1.Add(Tuple.Create(i, Kind.Multicast, sp, ep));

                                // マルチキャストシステムの開始ポート番号と終了ポート番号をリストに追加
                                if (pm > 0)
                                {
                                    // ユニキャストの開始ポート番号と終了ポート番号を求める
                                    var usp = getUnicastAudioStreamStartPort(Vxp.Systems[i], recentID);
                                    // A unicast range exists only for systems with PMs and spans
                                    // MaxPmUnicastInCh ports per PM slot, counted the same way as
                                    // pm above.
                                    var uep = usp + (DataConst.MaxPmUnicastInCh * pm) - 1;

                                    lc1.Add(Tuple.Create(i, Kind.Unicast, usp, uep));

                                    // ユニキャストの開始ポート番号と終了ポート番号をリストに追加
                                }

                                // 当該システムと他のシステムを２重チェックする
                                for (var j = (ushort)(i + 1); j < maxSystem; j++)
                                {
                                    if (Vxp.Systems[j] != null)
                                    {
                                        if ((j == recentID) || (Vxp.Systems[j].Vxd != null))
                                        {
                                            // sp, pm and ep are overwritten with system j's values
                                            // here; this is harmless because lc1 already holds
                                            // system i's tuples, and the next i iteration assigns
                                            // them again.
                                            lc2.Clear();

                                            // j番目のシステムのマルチキャストの開始ポート番号と終了ポート番号を求める
                                            sp = getMulticastAudioStreamStartPort(Vxp.Systems[j], recentID);
                                            var aa1 = getVx3000PM_IdList(Vxp.Systems[j], recentID);
                                            var ll1 = aa1?.ToArray();
                                            pm = ((ll1.Any()) ? ll1.Max() + 1 : 0);
                                            if (pm > 0)
                                            {
                                                ep = sp
                                                    + (DataConst.MaxVxMulticastStreamCh * DataConst.MaxVxUnit)
                                                    + (DataConst.MaxPmMulticastCh * pm) - 1;
                                            }
                                            else
                                            {
                                                var m1 = getVx3000_IdList(Vxp.Systems[j], recentID).Max();
                                                ep = sp + (DataConst.MaxVxMulticastStreamCh * (m1 + 1)) - 1;
                                            }

                                            lc2.Add(Tuple.Create(j, Kind.Multicast, sp, ep));

                                            // j番目のマルチキャストシステムの開始ポート番号と終了ポート番号をリストに追加
                                            if (pm > 0)
                                            {
                                                // j番目のユニキャストの開始ポート番号と終了ポート番号を求める
                                                var usp = getUnicastAudioStreamStartPort(Vxp.Systems[j], recentID);
                                                var uep = usp + (DataConst.MaxPmUnicastInCh * pm) - 1;

                                                lc2.Add(Tuple.Create(j, Kind.Unicast, usp, uep));
                                                // j番目のユニキャストの開始ポート番号と終了ポート番号をリストに追加
                                            }

                                            // システム間を２重にチェックする
                                            foreach (var lcx in lc1)
                                            {
                                                // Each of system i's ranges is compared with each of
                                                // system j's ranges, so multicast can collide with
                                                // unicast across systems as well as with the same
                                                // kind.
                                                foreach (var lcx2 in lc2)
                                                {
                                                    // Two ranges are flagged when they share at least
                                                    // one port. Each pair is checked once, with j
                                                    // after i.
                                                    if ((lcx2.Item3 <= lcx.Item4) && (lcx2.Item4 >= lcx.Item3))
                                                    {
                                                        // Tuples compare by value, so a range that overlaps
                                                        // ranges of several other systems is still listed
                                                        // only once.
                                                        if (m.Contains(lcx) == false)
                                                        {
                                                            m.Add(lcx);
                                                        }
                                                        if (m.Contains(lcx2) == false)
                                                        {
                                                            m.Add(lcx2);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (m.Any())
                    {
                        // Rows are ordered by system number, then by kind in enum order, so for
                        // each system multicast comes before unicast.
                        tar = m.OrderBy(x => x.Item1).ThenBy(x => x.Item2).ToList();
                        return true;
                    }
                }
            }
            catch
            {
            }
            // Any exception raised while gathering ports or IDs is swallowed by the empty catch,
            // so the check then reports no inconsistency.
            return false;
        }

        /// <summary>
        /// マルチキャストオーディオストリーム開始ポート番号を得る
        /// </summary>
        /// <param name="system"></param>
        /// <param name="recentID"></param>
        /// <returns></returns>
        private ushort getMulticastAudioStreamStartPort(df0002_System system, ushort recentID)
        {
            // For the edited system the value comes from the SystemPreset element of the open
            // document, with AppConst.AudioStreamPortDefault passed to StringToInt as the
            // fallback.
            if (system.ID == recentID)
            {
                return (ushort)XDocMan.StringToInt(Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset").Attribute("AudioStreamPort")?.Value, AppConst.AudioStreamPortDefault);
            }
            ushort? port = system.Vxd?.SystemPreset.AudioStreamPort;
            // port is nullable because of the ?. on system.Vxd; reading Value on a null port
            // throws, and createCheckList's catch absorbs that.
            return port.Value;
        }

        /// <summary>
        /// ユニキャストオーディオストリーム開始ポート番号を得る
        /// </summary>
        /// <param name="system"></param>
        /// <param name="recentID"></param>
        /// <returns></returns>
        private ushort getUnicastAudioStreamStartPort(df0002_System system, ushort recentID)
        {
            if (system.ID == recentID)
            {
                // The attribute name is read exactly as written here, with
                // df0004_SystemPreset.DefUnicastAudiotStreamPort as the fallback.
                return (ushort)XDocMan.StringToInt(Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset").Attribute("UnicastAudiotStreamPort")?.Value, df0004_SystemPreset.DefUnicastAudiotStreamPort);
            }
            ushort? port = system.Vxd?.SystemPreset.UnicastAudioStreamPort;
            return port.Value;
        }

        /// <summary>
        /// VX3000Unitのidリストを得る
        /// </summary>
        /// <param name="system"></param>
        /// <param name="recentID"></param>
        /// <returns></returns>
        private IEnumerable<ushort> getVx3000_IdList(df0002_System system, ushort recentID)
        {
            if (system.ID == recentID)
            {
                // IDs come from each unit element's ID attribute, with int.MaxValue passed as the
                // fallback before the cast to ushort.
                return Vxd.XVX3000Unit().Select(x => (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue));
            }
            // Other systems use the keys of their VX3000Unit collection, and the result is null
            // when the system has no loaded data.
            return system.Vxd?.VX3000Unit.Select(x => x.Key);
        }

        /// <summary>
        /// VX3000PMのidリストを得る
        /// </summary>
        /// <param name="system"></param>
        /// <param name="recentID"></param>
        /// <returns></returns>
        private IEnumerable<ushort> getVx3000PM_IdList(df0002_System system, ushort recentID)
        {
            if (system.ID == recentID)
            {
                // For the edited system the PM list of the open data is used, and each PM's VxID
                // stands for its unit.
                return Vxd.Vxd.Pm.Select(x => x.VxID);
            }
            // For other systems a unit counts as a PM slot when its Pm is set, and the unit's own
            // ID is returned.
            return system.Vxd?.VX3000Unit.Values.Where(x => x.Pm != null).Select(x => x.ID);
        }
    }
}
