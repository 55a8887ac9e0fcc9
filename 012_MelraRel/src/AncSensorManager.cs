/*
 * Maps ANC sensor selections onto the audio output channels of a VX-3000 unit held in the XML
 * document wrapped by XDocMan. Setting UnitID reads that unit's element and caches ParentID, Model
 * and Mode2bus, and the other members read these cached values, so UnitID must be set first. Set
 * writes the ANCSensor attribute onto the AudioOutput elements of every unit under the same
 * parent, marks the document modified and raises Handler_ with the channels it covered.
 * GetAncSensorList builds the selectable sensors from the parent unit's ANC-capable analog inputs,
 * and OutCh2AOut works out which outputs one assignment spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    /// <summary>
    /// ANCセンサ入力の情報拡張
    /// </summary>
    public class AncSensorManager
    {
        private XDocMan doc_;
        /// <summary>
        /// Stays -1 until UnitID is assigned, so XPath queries built from it match no unit before
        /// then.
        /// </summary>
        private int unitId_ = -1;
        /// <summary>
        /// Falls back to the unit's own ID when the unit element has no ExtendedParentID attribute.
        /// </summary>
        public int ParentID { get; private set; } = -1;
        public AncSensorManager(XDocMan doc)
        {
            doc_ = doc;
        }

        /// <summary>
        /// Raised by Set after the document is written, with the zone, the sensor value and the set
        /// of channels that were processed.
        /// </summary>
        public event Action<int, string, HashSet<int>> Handler_;


        /// <summary>
        /// VXユニットに依存するため、利用前にIDの設定が必要
        /// </summary>
        public int UnitID
        {
            get => unitId_;
            set
            {
                unitId_ = value;
                // The unit element is read once here, and later calls use the cached ParentID,
                // Model and Mode2bus instead of querying again.
                var xel = doc_.Xdoc?.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", unitId_));
                ParentID = XDocMan.AttrToInt(xel, "ExtendedParentID", unitId_);
                Model = xel.Attribute("Model")?.Value;
                // True only for a VX-3016 whose VX-3016F child has Use2BusMode equal to
                // AppConst.Use; a missing child or attribute gives false.
                Mode2bus = Model == AppConst.VXModel_3016 && xel.XPathSelectElement("VX-3016F")?.Attribute("Use2BusMode")?.Value == AppConst.Use;
            }
        }

        public string Model { get; private set; }
        public bool Mode2bus { get; private set; }

        public bool ABasSame
        {
            get
            {
                // Models other than the VX-3004 always treat lines A and B as one; for the VX-3004
                // only LineHowToUse equal to UseAsIndividual makes them separate.
                if (Model != AppConst.VXModel_3004) return true;
                //[VX3004 なら 15V or Auto(Inferred)] なら / それ以外は 個別
                return doc_.XVX3000Unit(UnitID.ToString(), "LineHowToUse") != AppConst.UseAsIndividual;
            }
        }

        /// <summary>
        /// Returns the input number unchanged when it lies inside the audio input range, otherwise
        /// -1.
        /// </summary>
        public int AIn2OutCh(int aIn) => (aIn >= AppConst.AudioInputRangeStart && aIn <= AppConst.AudioInputRangeEnd) ? aIn : -1;

        /// <summary>
        /// XXX: ANCSensorのアサイン計算用。仕様をよく理解してから利用コードは記述すること
        /// </summary>
        public bool OutCh2AOut(int outCh, out int[] aOut)
        {
            aOut = null;
            // In 2-bus mode outCh is ignored. The Amp1 range is chosen when output 0 has no
            // sensor, else the Amp2 range when output 8 has none; if both already have sensors,
            // aOut stays null and the method returns false.
            if (Mode2bus)
            {
                if (doc_.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{UnitID}']/AudioOutput[@ID='0' and (not(@ANCSensor) or @ANCSensor='{AppConst.NoItem}')]"))
                {
                    aOut = Enumerable.Range(AppConst.AudioOutputRangeStart_Vx30162Bus_Amp1, AppConst.AudioOutputRangeEnd_Vx30162Bus_Amp1 - AppConst.AudioOutputRangeStart_Vx30162Bus_Amp1 + 1).ToArray();
                }
                else if(doc_.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{UnitID}']/AudioOutput[@ID='8' and (not(@ANCSensor) or @ANCSensor='{AppConst.NoItem}')]"))
                {
                    aOut = Enumerable.Range(AppConst.AudioOutputRangeStart_Vx30162Bus_Amp2, AppConst.AudioOutputRangeEnd_Vx30162Bus_Amp2 - AppConst.AudioOutputRangeStart_Vx30162Bus_Amp2 + 1).ToArray();
                }
            }
            else if (Model == AppConst.VXModel_3004)
            {
                if (outCh >= AppConst.AudioOutputRangeStart && outCh <= AppConst.AudioOutputRangeEnd_Vx3004)
                {
                    // The second argument is true when lines A and B are used individually, and it
                    // decides which channels PairABZone pairs with outCh.
                    aOut = AppConst.PairABZone(outCh, !ABasSame).Select(x => (int)x).ToArray();
                }
            }
            else if(Model == AppConst.VXModel_3008 || Model == AppConst.VXModel_3016)
            {
                var max = AppConst.AudioOutputCount(Model, true) - 1;
                if (outCh >= AppConst.AudioOutputRangeStart && outCh <= max)
                {
                    // Yields max + 1 consecutive channels from AudioOutputRangeStart, so any valid
                    // outCh returns the whole unit's outputs.
                    aOut = Enumerable.Range(AppConst.AudioOutputRangeStart, max + 1).ToArray();
                }
            }
            // A null aOut gives null > 0, which is false, so unsupported models and out-of-range
            // channels return false.
            return aOut?.Length > 0;
        }

        /// <summary>
        /// 対象外のチャンネルは対象にしません。
        /// </summary>
        public void Set(int zone, string value)
        {
            // Every unit sharing the same parent (ExtendedParentID, or its own ID when absent) is updated, not just UnitID itself.
            var xels = doc_.Xdoc?.XPathSelectElements(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ExtendedParentID='{0}' or (not(@ExtendedParentID) and @ID='{0}')]", ParentID));
            // Returns when Xdoc is null or no unit matches, so neither IsModified nor Handler_ is
            // touched.
            if (xels?.Any() != true)
            {//表示対象のユニットが見つからない場合はスルー
                return;
            }

            HashSet<int> rangeAudioOut = null;
            // Zone 8 or above selects the eight channels from AudioInputRangeStart + 8, lower
            // zones the first eight; for zone 10 that is start + 8 to start + 15.
            if (Mode2bus)
            {
                //VX-3016の2busなら前後半の１つのユニットを対象に8ch単位の出力
                rangeAudioOut = new HashSet<int>(Enumerable.Range(AppConst.AudioInputRangeStart + (zone >= 8 ? 8 : 0), 8));
            }
            else
            {
                // For a model that is none of these three and not in 2-bus mode, rangeAudioOut
                // stays null and the check below skips all writing.
                if (Model == AppConst.VXModel_3004)
                {
                    rangeAudioOut = new HashSet<int>(AppConst.PairABZone(zone, !ABasSame).Select(x => (int)x));
                }
                else if (Model == AppConst.VXModel_3008 || Model == AppConst.VXModel_3016)
                {
                    rangeAudioOut = new HashSet<int>(Enumerable.Range(AppConst.AudioInputRangeStart, AppConst.AudioOutputCount(Model, true)));
                }
            }
            if (rangeAudioOut?.Count > 0)
            {
                // The same channel set is written into each unit under the parent.
                foreach (var xel in xels)
                {
                    foreach (var ch in rangeAudioOut)
                    {
                        //XXX: 出力チャンネル情報の欠如は、「無し」と判定しています。
                        var xnode = xel.Elements("AudioOutput").FirstOrDefault(ao => ao.Attribute("ID")?.Value == ch.ToString());

                        //出力列の使用無しは、強制無しです。
                        var lineActive = xnode?.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse;

                        //XXX: VXを意識したコードは、ここまでにして下さい。
                        var zoneType = doc_.GetZoneType(xel.Attribute("ID")?.Value, ch.ToString());
                        // For LO zone types the sensor is kept only when the line is active and
                        // LineInterlock equals AppConst.Use, otherwise NoItem is written. A
                        // missing AudioOutput makes xnode null and nothing is created.
                        if (zoneType == XDocMan.ZoneTypeKind.LO || zoneType == XDocMan.ZoneTypeKind.LO_Others)
                        {
                            //XXX: OCP出力なので、ユニット全体に一つの設定です。強制無しでも全体設定は出来ます。
                            xnode?.SetAttributeValue("ANCSensor", lineActive && xnode.Attribute("LineInterlock")?.Value == AppConst.Use ? value : AppConst.NoItem);
                        }
                        else
                        {
                            xnode?.SetAttributeValue("ANCSensor", lineActive ? value : AppConst.NoItem);
                        }
                    }
                }
                // Only reached when at least one channel was in range, even if no matching
                // AudioOutput element existed.
                doc_.IsModified = true;
                Handler_?.Invoke(zone, value, rangeAudioOut);
            }
        }

        public List<Tuple<string, string>> GetAncSensorList(int zone)
        {
            // The first entry is "None" with value NoItem, so choosing it clears the assignment.
            var listAncs = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>(Resources.UiCommon_None, AppConst.NoItem)  //ヌル値
            };

            //ANC使えない入力も含めると、連番にならないので、ANCについては2番目で計算します
            foreach (var ch in doc_.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput", ParentID))
                .Where(x => AppConst.IsAnalogInputUseAnc(x))
                .Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue))
                .OrderBy(x => x))
            {
                // The label shows the input ID plus one while the value keeps the raw ID; input ID
                // 2 gives label "ANC" + "3" and value "2".
                listAncs.Add(new Tuple<string, string>(Resources.UiCommon_ANC + (ch + 1).ToString(), ch.ToString()));
            }
            return listAncs;
        }

        /// <summary>
        /// UnitIDが設定されていない場合は初期値で処理されたります
        /// </summary>
        public bool IsAncChannelEnable(int ancCh) => AppConst.IsAnalogInputUseAnc(doc_.Xdoc?.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']/AnalogInput", UnitID, ancCh))?.Attribute("InputUse")?.Value);
    }
}
