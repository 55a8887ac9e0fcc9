/*
 * Finds general broadcast patterns whose output zone needs editing and lists them for the pattern
 * setting page. createCheckList looks only at patterns that output to a zone. Without network
 * areas it flags a zone whose speaker line is unused or whose audio output can't be found. With
 * network areas it also flags analog or RM-AUX inputs that sit in a different network area from
 * the zone's unit, unless an analog input unicasts to that area. The result, ordered by pattern
 * ID, is read back through CastedTarget by constructContent to build rows, and jumpPage opens the
 * pattern whose ID a row stores.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 不正な出力ゾーンが登録された一般通報パターン
    /// 放送線未使用のゾーン、あるいはネットワークエリアをまたぐ入力音源のゾーンを出力先として登録しているパターン
    /// もしくは登録されていないゾーンを出力先として登録しているパターン
    /// </summary>
    class Invalid_PagePattern_InvalidOutputZone : InvalidSetting
    {
        /// <summary>
        /// Yields null when Targets holds anything other than an XElement sequence, and
        /// constructContent then builds an empty row list.
        /// </summary>
        protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;
        public Invalid_PagePattern_InvalidOutputZone(XDocMan vxd) : base(vxd) { }


        #region - プロパティ -


        #region インスタンス判別

        /// <summary>
        /// システム設定本体に無効設定データがある可能性があります
        /// </summary>
        public override InvalidType Type => InvalidType.VXD;

        /// <summary>
        /// 一般通報パターン設定
        /// </summary>
        public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;

        /// <summary>
        /// パネル名称
        /// </summary>
        public override string PanelName => base.PanelName + $"({ResourceServiceLib.Properties.Resources.UiCommon_GeneralBroadcast})";

        /// <summary>
        /// 簡単な説明
        /// </summary>
        public override string Description => ResourceServiceLib.Properties.Resources.UiInvalid_Content_InvalidZone;

        #endregion


        #region 表示用データ

        /// <summary>
        /// ヘッダ部分構築
        /// </summary>
        protected override void constructHeader()
        {
            // Two columns, matching the two values each Content array carries.
            header_ = new[]
            {
                ResourceServiceLib.Properties.Resources.UiMismatch_Display,
                ResourceServiceLib.Properties.Resources.UiInvalid_PatternNo
            };
        }
        /// <summary>
        /// 表示コンテンツ構築
        /// </summary>
        protected override void constructContent()
        {
            var list = new List<Detail>();
            var tar = CastedTarget;
            if (tar != null)
            {
                foreach (var e in tar)
                {
                    // Pattern IDs are zero-based in the data: ID "4" is shown as 5 in the pattern
                    // column, while CorrectInfo keeps 4 for jumpPage.
                    var patios = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                    list.Add(new Detail
                    {
                        Content = new object[] { ResourceServiceLib.Properties.Resources.UiCommon_GeneralBroadcast, patios + 1 },
                        CorrectWay = ResourceServiceLib.Properties.Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { patios }
                    });
                }
            }
            content_ = list;
        }
        /// <summary>
        /// ページ遷移
        /// </summary>
        /// <param name="detail"></param>
        protected override void jumpPage(Detail detail)
        {
            // CorrectInfo holds the raw pattern ID set by constructContent; a detail without it
            // does nothing.
            var oc = detail?.CorrectInfo as object[];
            if (oc is null || !oc.Any()) { return; }

            // The general broadcast tab is chosen before the base jump runs; if the tab control
            // can't be reached, the jump still goes ahead without it.
            var tabc = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_; //タブ指定
            if (!(tabc is null)) { tabc.SelectedIndex = 3; } //一般通報パターン

            base.jumpPage(detail);

            if (oc.Count() >= 1)
            {
                // The zero-based pattern ID is passed as text, and only after base.jumpPage has
                // run.
                ApplicationContext.Instance.MainWindow.patternSetting.pagePattern_?.SetPatternNo(oc[0].ToString());
            }
        }
        #endregion


        #endregion
        /// <summary>
        /// チェクリスト作成
        /// </summary>
        /// <param name="any">1つでもデータがあれば作成する</param>
        /// <param name="tar">データ</param>
        /// <returns>データの有無</returns>
        protected override bool createCheckList(bool any, out object tar)
        {
            // tar stays null on every path that returns false, including an exception; patterns
            // flagged before an exception are dropped because the list is local to the try.
            tar = null;
            try
            {
                var list = new List<XElement>();

                // Materialised once, since whichever branch runs filters it again.
                var patterns = Vxd.XGeneralBroadcastPattern().ToArray();
                // ネットワークエリア使用 ⇒ ネットワークエリアをまたいだ放送先が出力ゾーンでないかチェック
                if (Vxd.IsNetworkAreaEnable)
                {
                    // VXデバイスID, ネットワークエリアの対応 生成
                    var networkAreas = DataClass.Utility.ToMap(Vxd.XVX3000Unit(),
                        x => x.Attribute("ID")?.Value,
                        x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea
                    );

                    // 一般通報パターンの出力先に指定されているVX-3000ゾーンについて
                    foreach (var p in patterns.Where(x => x.Element("OutputTarget")?.Attribute("Kind")?.Value == AppConst.OutputTargetKind_Zone))
                    {
                        // チェック対象となる インデペンデント音声 or PCH or マルチ音声（アナログ子機を使用）は、続行
                        var src = p?.Element("InputSource");
                        // The source kind decides which check applies, but only when the zone's
                        // speaker line is in use.
                        var kind = src?.Attribute("Kind")?.Value;

                        // チェック対象のデータ区切り用
                        var unitId = p?.Element("OutputTarget")?.Element("Zone")?.Attribute("UnitID")?.Value;
                        var zone = p?.Element("OutputTarget")?.Element("Zone")?.Attribute("Zone")?.Value;

                        // A missing attribute gives null, which is not NoItem, so such a pattern
                        // goes on to the audio output lookup.
                        if (unitId == AppConst.NoItem || zone == AppConst.NoItem) { continue; }

                        // 上記区切りデータからゾーン音声設定を特定し、その放送線が使用中なら入力音源をチェックする
                        var zoneAudioOut = Vxd.XAudioOutput(unitId, zone);
                        // With no matching audio output, or an unused speaker line, every source
                        // check is skipped and the pattern is flagged at the Add below. With the
                        // line in use, Ev and Chime pass, AnalogIn and RmAux pass unless they
                        // cross network areas, and any other kind reaches the Add.
                        if (zoneAudioOut is not null)
                        {
                            if (zoneAudioOut.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse)
                            {
                                if (kind == AppConst.InputSourceKind_Ev || kind == AppConst.InputSourceKind_Chime)
                                {
                                    // 何もチェックしない
                                    continue;
                                }

                                if (kind == AppConst.InputSourceKind_AnalogIn)
                                {
                                    // アナログ入力 インデペンデント音声
                                    var aUnitId = src?.Element("Analog")?.Attribute("UnitID")?.Value;
                                    var aCh = src?.Element("Analog")?.Attribute("Channel")?.Value;
                                    // A source with both unit and channel unset, or with no unit
                                    // attribute, is skipped; a null key would make the lookup
                                    // below throw and end the whole check through the outer catch.
                                    if (aUnitId is null || (aUnitId == AppConst.NoItem && aCh == AppConst.NoItem))
                                    {
                                        // 何もチェックしない
                                        continue;
                                    }
                                    else if (networkAreas[aUnitId] != networkAreas[unitId])
                                    {
                                        // ネットワークエリアIDが一致しないインデペンデント音声
                                        // アナログ入力がユニキャストで放送先のネットワークエリアに送出していれば、編集の必要なし
                                        var ch = DataClass.vxd.df008A_AudioInputForPM.FromAinID(DataClass.Utility.ToValue(aCh, (ushort)0xffff));
                                        // A channel that maps to 0xffff skips the unicast test, so
                                        // the cross-area pattern is flagged.
                                        if (ch != 0xffff)
                                        {
                                            // The analog input is found by VX unit ID and channel.
                                            // Its indexer takes the zone's network area as a byte,
                                            // and the pattern passes only when the input unicasts
                                            // to that area. The cast keeps the low 8 bits, so a
                                            // fallback of 0xffff becomes 255.
                                            var analog = Vxd.Vxd.Vx[DataClass.Utility.ToValue(aUnitId, (ushort)0xffff)]?.Pm?.AudioInput[ch]?.AnalogInput;
                                            if (
                                                analog is not null &&
                                                analog.ForUnicast == DataClass.Use.Use &&
                                                analog[(byte)DataClass.Utility.ToValue(networkAreas[unitId], (ushort)0xffff)]
                                               )
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // ネットワークエリアIDが一致するインデペンデント音声は、編集の必要なし
                                        continue;
                                    }
                                }
                                else if (kind == AppConst.InputSourceKind_RmAux)
                                {
                                    // RM-AUX マルチ音声（アナログ子機を使用）
                                    var aVUnitId = src?.Element("RM")?.Attribute("VX-UnitID")?.Value;
                                    var vRmUnitId = src?.Element("RM")?.Attribute("RM-UnitID")?.Value;
                                    // Same rules as the analog case, keyed by the RM's VX unit; a
                                    // cross-area RM-AUX has no unicast exemption, so it falls
                                    // through to the Add.
                                    if (aVUnitId is null || (aVUnitId == AppConst.NoItem && vRmUnitId == AppConst.NoItem))
                                    {
                                        // 何もチェックしない
                                        continue;
                                    }
                                    else if (networkAreas[aVUnitId] != networkAreas[unitId])
                                    {
                                        // 上記に当てはまらない有効なRM-AUXマルチで、ネットワークエリアIDが一致しないので、編集の必要あり
                                    }
                                    else
                                    {
                                        // ネットワークエリアIDが一致するRM-AUXマルチは、編集の必要なし
                                        continue;
                                    }
                                }
                            }
                        }


                        // 上記の処理を通過した場合は、編集の必要あり
                        list.Add(p);
                        // With any set, the scan stops at the first flagged pattern; list.Any() is
                        // already true after the Add.
                        if (any && list.Any()) { break; }
                    }
                }
                // ネットワークエリア未使用 ⇒ 放送線未使用のゾーンのみ対象
                else
                {
                    foreach (var p in patterns.Where(x => x.Element("OutputTarget")?.Attribute("Kind")?.Value == AppConst.OutputTargetKind_Zone))
                    {
                        var unitId = p?.Element("OutputTarget")?.Element("Zone")?.Attribute("UnitID")?.Value;
                        var zone = p?.Element("OutputTarget")?.Element("Zone")?.Attribute("Zone")?.Value;

                        if (unitId == AppConst.NoItem || zone == AppConst.NoItem) { continue; }

                        // 上記区切りデータからゾーン音声設定を特定し、その放送線が使用中なら対象としない
                        var zoneAudioOut = Vxd.XAudioOutput(unitId, zone);
                        if (zoneAudioOut is not null)
                        {
                            // Without network areas the input source is never examined; only the
                            // zone's speaker line use and the presence of its audio output count.
                            if (zoneAudioOut.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse)
                            {
                                // 何もチェックしない
                                continue;
                            }
                        }


                        // 上記の処理を通過した場合は、編集の必要あり
                        list.Add(p);
                        if (any) { break; }
                    }
                }

                if (list.Any())
                {
                    // Ordered by numeric ID, with int.MaxValue passed as the fallback; OrderBy is
                    // deferred, so the sort runs when the result is enumerated.
                    tar = list.OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));
                    return true;
                }
            }
            catch { } // 処理の続行をさせることが重要なので握りつぶす

            // Reached when nothing is flagged or when an exception ends the check.
            return false;
        }

    }
}
