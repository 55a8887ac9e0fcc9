/*
 * Helper methods used as predicates, key selectors and projections over XML configuration elements
 * and df… data objects. bx holds stateless one-liners that parse ID-like attributes through
 * XDocMan.StringToInt or AttrToInt, read keys, IDs and validity flags off data objects, and
 * inspect or rewrite speaker-line attributes. The other nested classes carry state in public
 * fields: ID sets, unit and zone IDs, vxId, bitPos, an amp channel and the owning XDocMan. Callers
 * must assign these fields before the methods run as delegates. Several classes build a filter
 * delegate on first use, cache it in a Func field and reuse it, and the LINQ queries they return
 * are deferred, so field values are read at enumeration time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using DataClass.vxd;
using DataClass.vxp;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        private sealed partial class bx
        {
            /// <summary>
            /// Returns the object's Key as a key selector; bie, bip and blv do the same for their
            /// types.
            /// </summary>
            internal uint bid(df0089_VX3000PM x){
                return x.Key;
            }
            internal uint bie(df0086_VX3000CT x){
                return x.Key;
            }
            /// <summary>
            /// Reads the ID attribute text through StringToInt with int.MaxValue as the second
            /// argument. The ?. passes null instead of throwing when the attribute is absent. bij
            /// to biw, bjv, bjx, bkc to bkf, bkl, bkm and blu are identical.
            /// </summary>
            internal int bif(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            /// <summary>
            /// Parses the same ID as bif but hands the whole element to AttrToInt instead of the
            /// attribute text.
            /// </summary>
            internal int big(XElement x){
                return XDocMan.AttrToInt(x, "ID", int.MaxValue);
            }
            internal ushort bih(df0089_VX3000PM x){
                return x.VxID;
            }
            /// <summary>
            /// Returns the raw ID text, or null when the element has no ID attribute; bou to box,
            /// bpe and bpg do the same.
            /// </summary>
            internal string bii(XElement x){
                return x.Attribute("ID")?.Value;
            }
            internal int bij(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bik(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bil(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bim(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bin(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bio(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal uint bip(df0089_VX3000PM x){
                return x.Key;
            }
            internal int biq(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bir(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bis(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int biu(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int biv(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int biw(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            /// <summary>
            /// Null-safe validity test in which a null entry counts as invalid instead of throwing,
            /// so it can filter sequences that contain nulls. biz, bjb, bjd and bny to boc follow
            /// the same pattern.
            /// </summary>
            internal bool bix(df0045_EmergencySequence x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            /// <summary>
            /// A null entry gives null, so projecting IDs over a sequence with gaps yields nullable
            /// values instead of an exception.
            /// </summary>
            internal ushort? biy(df0045_EmergencySequence x){
                return x?.ID;
            }
            internal bool biz(df0046_Phase x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal ushort? bja(df0046_Phase x){
                return x?.ID;
            }
            internal bool bjb(df0047_EmergencyBroadcastPattern x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal ushort? bjc(df0047_EmergencyBroadcastPattern x){
                return x?.ID;
            }
            internal bool bjd(df0046_Phase x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            /// <summary>
            /// Unlike bja, this dereferences x directly, so a null phase throws
            /// NullReferenceException; it needs non-null input.
            /// </summary>
            internal ushort bje(df0046_Phase x){
                return x.ID;
            }
            /// <summary>
            /// Identity selector that returns its argument unchanged; bjh, bjk, bjn and bjq are the
            /// same for bytes.
            /// </summary>
            internal ushort bjf(ushort x){
                return x;
            }
            internal ushort? bjg(df0048_Phase x){
                return x?.ID;
            }
            internal byte bjh(byte x){
                return x;
            }
            /// <summary>
            /// bji, bjl, bjo, bjr and bjt read IsValid with no null check, unlike bny to boc, so
            /// they need non-null elements.
            /// </summary>
            internal bool bji(df0051_RMUnitFailure x){
                return x.IsValid;
            }
            /// <summary>
            /// Projects the failure entry's UnitID; bjm, bjp, bjs and bju do the same for the other
            /// failure types.
            /// </summary>
            internal ushort bjj(df0051_RMUnitFailure x){
                return x.UnitID;
            }
            internal byte bjk(byte x){
                return x;
            }
            internal bool bjl(df0052_AmpFailure x){
                return x.IsValid;
            }
            internal ushort bjm(df0052_AmpFailure x){
                return x.UnitID;
            }
            internal byte bjn(byte x){
                return x;
            }
            internal bool bjo(df0084_IsolateFailure x){
                return x.IsValid;
            }
            internal ushort bjp(df0084_IsolateFailure x){
                return x.UnitID;
            }
            internal byte bjq(byte x){
                return x;
            }
            internal bool bjr(df0053_ZoneFailure x){
                return x.IsValid;
            }
            internal ushort bjs(df0053_ZoneFailure x){
                return x.UnitID;
            }
            internal bool bjt(df0074_ControlInputFailure x){
                return x.IsValid;
            }
            internal ushort bju(df0074_ControlInputFailure x){
                return x.UnitID;
            }
            internal int bjv(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            /// <summary>
            /// The only ID reader here that goes through DefaultElement.XeToInt and passes
            /// int.MinValue rather than int.MaxValue.
            /// </summary>
            internal int bjw(XElement x){
                return DefaultElement.XeToInt(x, "ID", int.MinValue);
            }
            internal int bjx(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            /// <summary>
            /// Pairs the ID parsed through AttrToInt with the element itself in an m, so bjz, bka
            /// and bkb can use the number without parsing it again.
            /// </summary>
            internal m<int, XElement> bjy(XElement x){
                return new m<int, XElement>(XDocMan.AttrToInt(x, "ID", int.MaxValue), x);
            }
            /// <summary>
            /// Maps the paired ID onto three values: below 4 gives 0, 4 to 84 gives 2, exactly 85
            /// gives 1, and above 85 gives 0. For example, id 3 gives 0, id 40 gives 2, id 85 gives
            /// 1 and id 90 gives 0, and int.MaxValue also falls into the last branch and gives 0.
            /// </summary>
            internal int bjz(m<int, XElement> x){
                if (x.id <= 84){
                    if (x.id < 4)
                    {
                        return 0;
                    }
                    return 2;
                }
                else{
                    if (x.id == 85)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            internal int bka(m<int, XElement> x){
                return x.id;
            }
            internal XElement bkb(m<int, XElement> x){
                return x.x;
            }
            internal int bkc(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bkd(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bke(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bkf(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            /// <summary>
            /// Reads VX-UnitID the same way the ID readers do; bkh to bkk read InputChannel, BandNo
            /// and OutputChannel the same way.
            /// </summary>
            internal int bkg(XElement e){
                return XDocMan.StringToInt(e.Attribute("VX-UnitID")?.Value, int.MaxValue);
            }
            internal int bkh(XElement e){
                return XDocMan.StringToInt(e.Attribute("InputChannel")?.Value, int.MaxValue);
            }
            internal int bki(XElement e){
                return XDocMan.StringToInt(e.Attribute("BandNo")?.Value, int.MaxValue);
            }
            internal int bkj(XElement e){
                return XDocMan.StringToInt(e.Attribute("OutputChannel")?.Value, int.MaxValue);
            }
            internal int bkk(XElement e){
                return XDocMan.StringToInt(e.Attribute("BandNo")?.Value, int.MaxValue);
            }
            internal int bkl(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal int bkm(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            /// <summary>
            /// True only when the input has an AnalogInput whose ForUnicast is Use.Use; a missing
            /// AnalogInput counts as false.
            /// </summary>
            internal bool bli(df008A_AudioInputForPM y){
                df008B_AnalogInput analogInput = y.AnalogInput;
                if (analogInput != null)
                {
                    return analogInput.ForUnicast == Use.Use;
                }
                return false;
            }
            internal int blu(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
            }
            internal uint blv(df0086_VX3000CT x){
                return x.Key;
            }
            /// <summary>
            /// Uses Attribute("ID").Value without ?., so unlike bif an element lacking an ID
            /// attribute throws NullReferenceException instead of passing null. bml behaves the
            /// same.
            /// </summary>
            internal int bmh(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID").Value, int.MaxValue);
            }
            /// <summary>
            /// Turns an int into its decimal text; bmk and bnm are identical.
            /// </summary>
            internal string bmi(int x){
                return x.ToString();
            }
            /// <summary>
            /// Gives AinID as text so it can be compared with ID attribute strings.
            /// </summary>
            internal string bmj(df008A_AudioInputForPM x){
                return x.AinID.ToString();
            }
            internal string bmk(int x){
                return x.ToString();
            }
            internal int bml(XElement e){
                return XDocMan.StringToInt(e.Attribute("ID").Value, int.MaxValue);
            }
            internal string bnm(int x){
                return x.ToString();
            }
            internal ushort bnt(df0086_VX3000CT x){
                return x.ID;
            }
            /// <summary>
            /// Returns the parent element, which is null for a root or detached element; bnv and
            /// boi are the same.
            /// </summary>
            internal XElement bnu(XElement e){
                return e.Parent;
            }
            internal XElement bnv(XElement e){
                return e.Parent;
            }
            /// <summary>
            /// Projects the pattern's VXUnitFailure part, which later filters such as fn.bwc
            /// receive.
            /// </summary>
            internal df0050_VXUnitFailure bnx(df004D_FailurePattern x){
                return x.VXUnitFailure;
            }
            internal bool bny(df0051_RMUnitFailure x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal bool bnz(df0052_AmpFailure x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal bool boa(df0053_ZoneFailure x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal bool bob(df0074_ControlInputFailure x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal bool boc(df0084_IsolateFailure x){
                if (x != null)
                {
                    return x.IsValid;
                }
                return false;
            }
            internal XElement boi(XElement e){
                return e.Parent;
            }
            /// <summary>
            /// Edits the given elements in place. A missing SpeakerLineUse counts as Use and a
            /// missing LineInterlock counts as UnUse. When interlock is off and line use is Use,
            /// UnUse or UseAZone, it sets AttenuatorUse, EndofLineUnitUse and IsolatorLink to UnUse
            /// and ANCSensor to NoItem. Any other line-use value, or an interlock other than UnUse,
            /// leaves the element unchanged. An empty array does nothing, and a null entry throws.
            /// </summary>
            internal void boq(XElement[] aouts)
            {
                foreach (XElement xElement in aouts)
                {
                    string text = xElement.Attribute("SpeakerLineUse")?.Value ?? AppConst.Use;
                    if ((xElement.Attribute("LineInterlock")?.Value ?? AppConst.UnUse) == AppConst.UnUse && (text == AppConst.Use || text == AppConst.UnUse || text == AppConst.UseAZone))
                    {
                        xElement.SetAttributeValue("AttenuatorUse", AppConst.UnUse);
                        xElement.SetAttributeValue("EndofLineUnitUse", AppConst.UnUse);
                        xElement.SetAttributeValue("ANCSensor", AppConst.NoItem);
                        xElement.SetAttributeValue("IsolatorLink", AppConst.UnUse);
                    }
                }
            }
            /// <summary>
            /// bor and bot test SpeakerLineUse against AppConst.Use; unlike boq, a missing
            /// attribute here means false, not Use.
            /// </summary>
            internal bool bor(XElement x){
                return x.Attribute("SpeakerLineUse")?.Value == AppConst.Use;
            }
            /// <summary>
            /// Inclusive comparison of the parsed ID with AppConst.AudioOutputRangeStart_Vx3004B.
            /// </summary>
            internal bool bos(XElement x){
                return XDocMan.AttrToInt(x, "ID", int.MaxValue) >= AppConst.AudioOutputRangeStart_Vx3004B;
            }
            internal bool bot(XElement x){
                return x.Attribute("SpeakerLineUse")?.Value == AppConst.Use;
            }
            internal string bou(XElement x){
                return x.Attribute("ID")?.Value;
            }
            internal string bov(XElement x){
                return x.Attribute("ID")?.Value;
            }
            internal string bow(XElement x){
                return x.Attribute("ID")?.Value;
            }
            internal string box(XElement x){
                return x.Attribute("ID")?.Value;
            }
            /// <summary>
            /// Key and value projections of dictionary pairs for use in Select or SelectMany; boz
            /// to bpf are the same kind.
            /// </summary>
            internal string boy(KeyValuePair<string, HashSet<int>> x){
                return x.Key;
            }
            internal IEnumerable<XElement> boz(KeyValuePair<string, XElement[]> x){
                return x.Value;
            }
            internal IEnumerable<XElement> bpa(KeyValuePair<string, XElement[]> x){
                return x.Value;
            }
            internal string bpb(KeyValuePair<string, HashSet<int>> x){
                return x.Key;
            }
            internal IEnumerable<XElement> bpc(KeyValuePair<string, XElement[]> x){
                return x.Value;
            }
            internal string bpd(KeyValuePair<string, XElement[]> x){
                return x.Key;
            }
            internal string bpe(XElement x){
                return x.Attribute("ID")?.Value;
            }
            internal string bpf(KeyValuePair<string, XElement[]> x){
                return x.Key;
            }
            internal string bpg(XElement x){
                return x.Attribute("ID")?.Value;
            }
            /// <summary>
            /// True only when Model equals AMPModel_300LO; a missing Model gives false.
            /// </summary>
            internal bool bph(XElement x){
                return x.Attribute("Model")?.Value == AppConst.AMPModel_300LO;
            }
            internal HashSet<string> bqo(KeyValuePair<byte, HashSet<string>> x){
                return x.Value;
            }
            internal bool bqx(XElement e){
                if (e.XPathSelectElement("./VX[@Zone!='" + AppConst.ZoneDefaultValue + "']") == null)
                {
                    return e.XPathSelectElement("./ExtNW[@Zone!='" + AppConst.ZoneDefaultValue + "']") == null;
                }
                return false;
            }
            /// <summary>
            /// Keeps related systems whose RlPatternID is not DataConst.NoItem; brb does the same
            /// for the other related-system type.
            /// </summary>
            internal bool bqy(KeyValuePair<ushort, df0004_RelatedSystem> x){
                return x.Value.RlPatternID != DataConst.NoItem;
            }
            /// <summary>
            /// True when no VX child has a No, PMNo or RMNo differing from its default constant. As
            /// in bqx, an absent attribute does not count as differing.
            /// </summary>
            internal bool bra(XElement e){
                return e.XPathSelectElement("./VX[@No!='" + AppConst.COutDefaultValue + "' or @PMNo!='" + AppConst.COutPmDefaultValue + "' or @RMNo!='" + AppConst.COutRmDefaultValue + "']") == null;
            }
            internal bool brb(KeyValuePair<ushort, df0006_RelatedSystem> x){
                return x.Value.RlPatternID != DataConst.NoItem;
            }
            internal ushort? brc(df0046_Phase x){
                return x?.ID;
            }
            /// <summary>
            /// A null phase gives false; otherwise the result is true only when Enable is Use.Use.
            /// </summary>
            internal bool brd(df0046_Phase x){
                df0046_Phase df0046_Phase = (df0046_Phase)x;
                if (df0046_Phase != null)
                {
                    return df0046_Phase.Enable == Use.Use;
                }
                return false;
            }
            /// <summary>
            /// Returns the phase ID as text, or null for a null phase; brg is identical.
            /// </summary>
            internal string bre(df0046_Phase x){
                df0046_Phase df0046_Phase = (df0046_Phase)x;
                if (df0046_Phase == null)
                {
                    return null;
                }
                return df0046_Phase.ID.ToString();
            }
            /// <summary>
            /// A null phase gives null text, which is replaced by AppConst.NoItem and so returns
            /// false. Otherwise the MessageID's text is compared with the NoItem text, and the
            /// result is true when they differ.
            /// </summary>
            internal bool brf(df0046_Phase x){
                df0046_Phase df0046_Phase = (df0046_Phase)x;
                string text;
                if (df0046_Phase == null)
                {
                    text = null;
                }
                else
                {
                    text = df0046_Phase.MessageID.ToString();
                }
                if (text == null)
                {
                    text = AppConst.NoItem;
                }
                return text != AppConst.NoItem;
            }
            internal string brg(df0046_Phase x){
                df0046_Phase df0046_Phase = (df0046_Phase)x;
                if (df0046_Phase == null)
                {
                    return null;
                }
                return df0046_Phase.ID.ToString();
            }
        }

        /// <summary>
        /// Filter state holding one set of excluded No values.
        /// </summary>
        private sealed class ez
        {
            /// <summary>
            /// Must be assigned before buk runs, or Contains throws NullReferenceException.
            /// </summary>
            public HashSet<string> s;

            public ez()
            {
            }

            /// <summary>
            /// Keeps elements whose No is not in s. A missing No passes null to Contains, so such
            /// an element is kept unless s holds null.
            /// </summary>
            internal bool buk(XElement e)
            {
                return !s.Contains(e.Attribute("No")?.Value);
            }
        }

        /// <summary>
        /// Filter state combining an AinID target with an excluded-No set.
        /// </summary>
        private sealed class fa
        {
            /// <summary>
            /// -1 disables the AinID filter in bum.
            /// </summary>
            public int target;

            public HashSet<string> s;

            public Func<df008A_AudioInputForPM, bool> bul;

            internal bool bum(df008A_AudioInputForPM x)
            {
                // With target -1 every input passes; with target 3 only the input whose AinID is 3
                // passes.
                return target == -1 || x.AinID == target;
            }

            /// <summary>
            /// Same exclusion rule as ez.buk, using this class's own set.
            /// </summary>
            internal bool bun(XElement e)
            {
                return !s.Contains(e.Attribute("No")?.Value);
            }
        }

        private sealed class fb
        {
            public HashSet<string> s;

            public fb()
            {
            }

            /// <summary>
            /// Keeps elements whose RM-UnitID text is not in s; a missing attribute is handled as
            /// in ez.buk.
            /// </summary>
            internal bool buo(XElement e)
            {
                return !s.Contains(e.Attribute("RM-UnitID")?.Value);
            }
        }

        private sealed class fi
        {
            public string unitId;

            public fi()
            {
            }

            /// <summary>
            /// Ordinal string match of ExtendedParentID against unitId. A missing attribute matches
            /// only when unitId is null.
            /// </summary>
            internal bool bvi(XElement x)
            {
                return x.Attribute("ExtendedParentID")?.Value == unitId;
            }
        }

        private sealed class fj
        {
            public HashSet<string> map;

            public Func<XElement, bool> bvj;

            /// <summary>
            /// Returns the unit's AudioOutput children whose ID text is in map. The filter delegate
            /// is built on the first call and cached in bvj. Because Where is deferred, map is read
            /// at enumeration time, so changes made to it before enumeration take effect.
            /// </summary>
            internal IEnumerable<XElement> bvk(XElement x)
            {
                return x.Elements("AudioOutput").Where(bvj ?? (bvj = new Func<XElement, bool>(bvl)));
            }

            internal bool bvl(XElement y)
            {
                return map.Contains(y.Attribute("ID")?.Value);
            }
        }

        /// <summary>
        /// Filter state for one unit: unitId selects sound outputs by zone unit, and vxId selects
        /// failure entries.
        /// </summary>
        private sealed class fn
        {
            public string unitId;

            public ushort vxId;

            public Func<df0049_SoundOutput, bool> bvq;

            public Func<df0047_EmergencyBroadcastPattern, IEnumerable<df0049_SoundOutput>> bvr;

            public Func<df0050_VXUnitFailure, bool> bvs;

            public Func<df004D_FailurePattern, df0051_RMUnitFailure> bvt;

            public Func<df004D_FailurePattern, df0052_AmpFailure> bvu;

            public Func<df004D_FailurePattern, df0053_ZoneFailure> bvv;

            public Func<df004D_FailurePattern, df0074_ControlInputFailure> bvw;

            public Func<df004D_FailurePattern, df0084_IsolateFailure> bvx;

            public Func<df_ExtFauilure, bool> bvy;

            public Func<df004D_FailurePattern, IEnumerable<df_ExtFauilure>> bvz;

            /// <summary>
            /// Takes each phase's Output, which is null for a null phase, and keeps those bwb
            /// accepts. The filter is created once and cached in bvq.
            /// </summary>
            internal IEnumerable<df0049_SoundOutput> bwa(df0047_EmergencyBroadcastPattern x){
                return x.Phases.Select((KeyValuePair<ushort, df0048_Phase> y)=>{
                    return y.Value?.Output;
                }
                ).Where(bvq ?? (bvq = new Func<df0049_SoundOutput, bool>(bwb)));
            }

            /// <summary>
            /// Accepts only a non-null output whose Output is SpeakerOutput.Normal and whose zone
            /// UnitID, as text, equals unitId. A null Zone gives null text, which matches only when
            /// unitId is also null.
            /// </summary>
            internal bool bwb(df0049_SoundOutput y){
                if (y != null && y.Output == SpeakerOutput.Normal)
                {
                    string arg;
                    if (y == null)
                    {
                        arg = null;
                    }
                    else{
                        df004B_Zone zone = y.Zone;
                        if (zone == null)
                        {
                            arg = null;
                        }
                        else
                        {
                            arg = zone.UnitID.ToString();
                        }
                    }
                    return arg == unitId;
                }
                return false;
            }

            /// <summary>
            /// A null VXUnitFailure gives false. The cast keeps only the low eight bits of vxId, so
            /// vxId 300 is looked up as 44.
            /// </summary>
            internal bool bwc(df0050_VXUnitFailure x){
                return x?.VX.Contains((byte)vxId) ?? false;
            }

            /// <summary>
            /// bwd to bwh read the failure collection entry at vxId; what happens for an absent
            /// vxId depends on that collection's indexer.
            /// </summary>
            internal df0051_RMUnitFailure bwd(df004D_FailurePattern x){
                return x.RMUnitFailure[vxId];
            }

            internal df0052_AmpFailure bwe(df004D_FailurePattern x){
                return x.AmpFailure[vxId];
            }

            internal df0053_ZoneFailure bwf(df004D_FailurePattern x){
                return x.ZoneFailure[vxId];
            }

            internal df0074_ControlInputFailure bwg(df004D_FailurePattern x){
                return x.ControlInputFailure[vxId];
            }

            internal df0084_IsolateFailure bwh(df004D_FailurePattern x){
                return x.IsolateFailure[vxId];
            }

            /// <summary>
            /// Keeps external failures whose UnitID equals vxId, caching the bwj delegate in bvy.
            /// </summary>
            internal IEnumerable<df_ExtFauilure> bwi(df004D_FailurePattern x){
                return x.ExtFauilures.Where(bvy ?? (bvy = new Func<df_ExtFauilure, bool>(bwj)));
            }

            /// <summary>
            /// UnitID is an int?. A null failure or a null UnitID gives false; otherwise the result
            /// is true on equality, for example UnitID 7 with vxId 7.
            /// </summary>
            internal bool bwj(df_ExtFauilure y){
                int? num = y?.UnitID;
                return num.GetValueOrDefault() == vxId & num.HasValue;
            }
        }

        /// <summary>
        /// Filter state for one unit and, optionally, one zone, together with a failure bit to
        /// test.
        /// </summary>
        private sealed class ft
        {
            public string unitId;

            public string zoneId;

            public ushort vxId;

            /// <summary>
            /// -1 means test the zone failure's IsValid as a whole; any other value is cast to byte
            /// and used as the index into the failure.
            /// </summary>
            public int bitPos;

            public Func<df0049_SoundOutput, bool> bwv;

            public Func<df0047_EmergencyBroadcastPattern, IEnumerable<df0049_SoundOutput>> bww;

            public Func<df004D_FailurePattern, df0053_ZoneFailure> bwx;

            public Func<df0053_ZoneFailure, bool> bwy;

            internal IEnumerable<df0049_SoundOutput> bwz(df0047_EmergencyBroadcastPattern x){
                return x.Phases.Select((KeyValuePair<ushort, df0048_Phase> y)=>{
                    return y.Value?.Output;
                }
                ).Where(bwv ?? (bwv = new Func<df0049_SoundOutput, bool>(bxa)));
            }

            /// <summary>
            /// Same acceptance as fn.bwb, with one extra check. When zoneId is set, the zone's Zone
            /// value as text must also equal it; a null zoneId accepts every zone of the unit.
            /// </summary>
            internal bool bxa(df0049_SoundOutput y){
                if (y != null && y.Output == SpeakerOutput.Normal)
                {
                    string arg;
                    if (y == null)
                    {
                        arg = null;
                    }
                    else{
                        df004B_Zone zone = y.Zone;
                        if (zone == null)
                        {
                            arg = null;
                        }
                        else
                        {
                            arg = zone.UnitID.ToString();
                        }
                    }
                    if (arg == unitId)
                    {
                        if (zoneId != null)
                        {
                            string arg2;
                            if (y == null)
                            {
                                arg2 = null;
                            }
                            else{
                                df004B_Zone zone2 = y.Zone;
                                if (zone2 == null)
                                {
                                    arg2 = null;
                                }
                                else
                                {
                                    arg2 = zone2.Zone.ToString();
                                }
                            }
                            return arg2 == zoneId;
                        }
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Zone failure entry at vxId, which bxc then tests.
            /// </summary>
            internal df0053_ZoneFailure bxb(df004D_FailurePattern x){
                return x.ZoneFailure[vxId];
            }

            /// <summary>
            /// Tests IsValid when bitPos is -1, otherwise the indexer at (byte)bitPos. A null
            /// failure makes the nullable result null, which counts as false, so only a definite
            /// true passes.
            /// </summary>
            internal bool bxc(df0053_ZoneFailure x){
                bool? num = ((bitPos != -1) ? x?[(byte)bitPos] : (x?.IsValid));
                bool flag = true;
                return num.GetValueOrDefault() == flag && num.HasValue;
            }
        }

        private sealed partial class fx
        {
            /// <summary>
            /// Amp channel that bxk matches and bxl excludes.
            /// </summary>
            public int ampCh;
            /// <summary>
            /// Owning document manager that bxm and bxn use to find unit elements by key.
            /// </summary>
            public XDocMan bxj;

            /// <summary>
            /// Per-unit sets of output IDs that bxo removes; bxo needs an entry for every key it
            /// receives.
            /// </summary>
            public Dictionary<string, HashSet<int>> allLo;

            public Dictionary<string, HashSet<int>> targetLo;

            /// <summary>
            /// Ordinal text match, so ampCh 7 matches "7" but not "07". bxl parses the ID instead.
            /// </summary>
            internal bool bxk(XElement x){
                return x.Attribute("ID")?.Value == ampCh.ToString();
            }

            /// <summary>
            /// Accepts an element whose ID parses as an int, differs from ampCh, whose text form is
            /// not StandbyAmpID, and whose Model is not AMPModel_300LO. The standby check uses
            /// result.ToString(), so an ID written "07" is compared as "7". A missing or
            /// non-numeric ID gives false.
            /// </summary>
            internal bool bxl(XElement x){
                if (int.TryParse(x.Attribute("ID")?.Value, out var result) && result != ampCh && result.ToString() != AppConst.StandbyAmpID)
                {
                    return x.Attribute("Model")?.Value != AppConst.AMPModel_300LO;
                }
                return false;
            }

            /// <summary>
            /// Finds the unit through bxj.XVX3000Unit by the pair's key and returns its AudioOutput
            /// children whose parsed ID is in the pair's set. The ?. short-circuits the whole
            /// chain, so a unit that is not found yields null rather than an array.
            /// </summary>
            internal XElement[] bxm(KeyValuePair<string, HashSet<int>> x){
                XElement xElement = bxj.XVX3000Unit(x.Key);
                return xElement?.Elements("AudioOutput").Where(y => x.Value.Contains(AttrToInt(y, "ID", int.MaxValue))).ToArray<XElement>();
            }

            /// <summary>
            /// Returns all AudioOutput children of the unit. It falls back to XEmpty when the unit
            /// is not found instead of returning null as bxm does.
            /// </summary>
            internal XElement[] bxn(KeyValuePair<string, HashSet<int>> x){
                return (bxj.XVX3000Unit(x.Key)?.Elements("AudioOutput") ?? XEmpty).ToArray();
            }

            /// <summary>
            /// Drops outputs whose parsed ID is in allLo for the same key, and ToArray evaluates
            /// the filter at once. For example, allLo["U1"] = {1,2} with outputs 1 and 3 leaves
            /// only 3. A key missing from allLo throws KeyNotFoundException.
            /// </summary>
            internal XElement[] bxo(KeyValuePair<string, XElement[]> x){
                return (from y in x.Value
                        where !allLo[x.Key].Contains(AttrToInt(y, "ID", int.MaxValue))
                        select y).ToArray();
            }
        }
    }
}
