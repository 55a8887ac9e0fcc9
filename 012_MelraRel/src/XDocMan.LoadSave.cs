/*
 * Loads and saves the unit-system settings, which are kept both as an XML document and as a binary
 * data object. XmlToBin moves some sections out of the XML into the binary object, and Save puts
 * them back into a copy before writing the XML. Load tries the binary format first and falls back
 * to XML only when XML settings files are enabled. Save then writes the binary file and a CRC32
 * sum file beside it. Static factory methods build default unit and RM elements, and XPath helpers
 * read and edit attributes, setting IsModified on each change.
 */
using DataClass;
using DataClass.vxd;
using Helper;
using Log;
using ResourceServiceLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    /// <summary>
    /// VX3000 のデータをXDocumentを使って読み書きする
    /// </summary>
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        #region [XML -> Binary]

        /// <summary>
        /// Converts the sections in SystemPreset to binary entries and then detaches each converted
        /// element set from the document, so after this call the document no longer holds those
        /// elements and the binary object owns that data. The object is re-initialized first, so it
        /// comes back empty when the document or SystemPreset is missing.
        /// </summary>
        public static void XmlToBin(XDocument doc, VXD vxd)
        {
            vxd.Initialize();
            XElement preset = doc?.Element("VX3000System")?.Element("SystemPreset");
            if (preset == null) return;


            XElement config = preset.Element("NetworkAreaConfig");
            if (config != null)
            {
                // ToArray fixes the set before the loop, because the same array is passed to
                // Remove afterwards. Entries whose Create result is null or whose ID is at least
                // MaxNetworkArea are dropped, but their elements are still removed.
                XElement[] tags = config.Elements("NetworkArea").ToArray();

                foreach (var item in from x in tags
                                     let v = df0097_NetworkArea.Create(vxd, x)
                                     where v != null
                                        && v.ID < DataClass.DataConst.MaxNetworkArea
                                     select v)
                {
                    // A later element with the same ID overwrites an earlier one in the indexed
                    // slot.
                    vxd.NetworkArea[item.ID] = item;
                }
                // This Remove is the LINQ to XML extension on a node sequence, so it detaches
                // every element in the array from its parent.
                tags.Remove();
            }

            config = preset.Element("UnitConfig");
            if (config != null)
            {
                // Only PM elements nested in VX-3000Unit elements are read.
                XElement[] pmUnits = config.Elements("VX-3000Unit").Elements("VX-3000PM").ToArray();
                // The condition pm?.ID == 0 keeps only PMs whose ID is 0; a null result fails it
                // as well, since null is not equal to 0.
                foreach (var item in from x in pmUnits
                                     let pm = df0089_VX3000PM.Create(vxd, x)
                                     where pm?.ID == 0
                                     select pm)
                {
                    // Entries whose VxID does not resolve to a unit are dropped without error.
                    var vx = vxd.aVx(item.VxID);
                    if (vx != null)
                        vx.Pm = item;
                }
                pmUnits.Remove();


                XElement[] ctUnits = config.Elements("VX-3000Unit").Elements("VX-3000CT").ToArray();
                // CTs are kept only below MaxCt and are stored per unit by their own ID, so two
                // CTs with the same ID under one unit leave only the last one.
                foreach (var item in from x in ctUnits
                                     let ct = df0086_VX3000CT.Create(vxd, x)
                                     where ct != null
                                        && ct.ID < DataClass.DataConst.MaxCt
                                     select ct)
                {
                    var vx = vxd.aVx(item.VxID);
                    if (vx != null)
                        vx.Ct[item.ID] = item;
                }
                ctUnits.Remove();
            }

            config = preset.Element("Pattern");
            if (config != null)
            {

                XElement[] emgSeq = config.Elements("EmergencySequence").ToArray();
                // The three pattern kinds below follow the same steps: create, skip nulls, store
                // by ID, then detach. Unlike network areas and CTs, no upper bound is checked on
                // the ID here.
                foreach (var item in from x in emgSeq
                                     let v = df0045_EmergencySequence.Create(vxd, x)
                                     where v != null
                                     select v)
                {
                    vxd.EmergencySequence[item.ID] = item;
                }
                emgSeq.Remove();

                XElement[] ptnBroadcast = config.Elements("EmergencyBroadcastPattern").ToArray();
                foreach (var item in from x in ptnBroadcast
                                     let v = df0047_EmergencyBroadcastPattern.Create(vxd, x)
                                     where v != null
                                     select v)
                {
                    vxd.EmergencyBroadcastPattern[item.ID] = item;
                }
                ptnBroadcast.Remove();

                XElement[] ptnFailure = config.Elements("FailurePattern").ToArray();
                foreach (var item in from x in ptnFailure
                                     let v = df004D_FailurePattern.Create(vxd, x)
                                     where v != null
                                     select v)
                {
                    vxd.FailurePattern[item.ID] = item;
                }
                ptnFailure.Remove();
            }
        }
        #endregion

        #region [デフォルトXMLの生成]

        /// <summary>
        /// Builds a new document from the embedded default resource and adds one default unit per
        /// requested count. Units get consecutive IDs in the order 3004F, then 3008F, then 3016F.
        /// For example, counts 2, 1 and 1 give IDs 0 and 1 to the 3004F units, 2 to the 3008F unit
        /// and 3 to the 3016F unit.
        /// </summary>
        public static XDocument GetInitializedDoc(
            string pwrsply,
            uint vx3004f, uint vx3008f, uint vx3016f)
        {
            using (Stream s = Assembly.GetExecutingAssembly().
                GetManifestResourceStream("MelraRel.Resources.Vx3000F.vx3"))
            {
                var doc = XDocument.Load(s);
                XElement config = doc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");
                // Without UnitConfig there is nowhere to add units, so the default resource is
                // rejected.
                if (config == null) throw new Exception();

                XElement data = doc.XPathSelectElement("//VX3000System/MetaData/SettingDataVersion");
                XElement soft = doc.XPathSelectElement("//VX3000System/MetaData/CreatedSoftVersion");
                // The version elements of the template are stamped with the current data and
                // software versions.
                updateVersionInfo(data, soft);

                string ampModel = "";
                // The amp model follows the supply voltage: 100V gives 036DA and 230V gives 050DA.
                // Any other value, including null, falls back to 230V, and that fallback voltage
                // is what gets written to the attribute.
                if (pwrsply == AppConst.PowerSupply100V) ampModel = AppConst.AMPModel_036DA;
                else if (pwrsply == AppConst.PowerSupply230V) ampModel = AppConst.AMPModel_050DA;
                else
                {
                    pwrsply = AppConst.PowerSupply230V;
                    ampModel = AppConst.AMPModel_050DA;
                }

                doc.Element("VX3000System").Element("SystemPreset")
                    .SetAttributeValue("PowerSupplyVoltage", pwrsply);

                uint id = 0;
                for (uint i = 0; i < vx3004f; ++i)
                {
                    // The A/B-same flag is false only when the supply is 100V and
                    // VX3004F2SSx4Settings is true. In every other case it is true.
                    config.Add(CreateDefaultUnitTag(
                        UnitType.eVX3004F,
                        id++,
                        // VX-3004F2の場合2SS×4を設定
                        (pwrsply == AppConst.PowerSupply230V) || (!PcDataSetting.Instance.VX3004F2SSx4Settings),
                        null, ampModel));
                }
                for (uint i = 0; i < vx3008f; ++i) config.Add(CreateDefaultUnitTag(UnitType.eVX3008F, id++, true, null, ampModel));
                for (uint i = 0; i < vx3016f; ++i) config.Add(CreateDefaultUnitTag(UnitType.eVX3016F, id++, true, null, ampModel));
                return doc;
            }
        }
        #endregion

        #region [(De)Serialize]

        /// <summary>
        /// XMLファイルまたはバイナリファイルから読み込み
        /// </summary>
        public uint Load(string path, bool update, bool modeCheck)
        {
            // BinLoad is tried first. Its false result means the file was not taken as binary, and
            // only then is the same path parsed as XML.
            bool isBin = BinLoad(path, modeCheck);
            if (!isBin)
            {
                if (PcDataSetting.Instance.SaveXmlSettingFile)
                {
                    XDocument xDoc = XDocument.Load(path);
                    // Version checking runs before conversion, so a file with missing or newer
                    // version data throws before any state changes.
                    checkVersion(xDoc);
                    VXD vxDB = new VXD();
                    XmlToBin(xDoc, vxDB);

                    // SetDoc receives the document after XmlToBin has detached the converted
                    // sections.
                    SetDoc(xDoc, modeCheck, vxDB);
                }
                else
                {
                    // When XML settings files are disabled, a file that is not binary is rejected
                    // as invalid data.
                    throw new Exception(ResourceServiceLib.Properties.Resources.MsgInvalidData);
                }
            }

            RaisePropertyChanged(nameof(IsValid));

            uint sum;
            // The checksum is read from the file with the same base name and the sum extension. It
            // is returned to the caller here and is not compared against the loaded data.
            ApplicationContext.GetSumValueFromSumFile(Path.ChangeExtension(path, PathManager.SumDefExtension), out sum);
            // The sound data is initialized from the ID attribute of each syllable element.
            // Elements without an ID pass null.
            Sound.Initialize(XSyllableData().Select(x => x.Attribute("ID")?.Value), PathManager.GetMessageDirPath(path));

            // UpdateData is optional, but the remote-maintenance table is rebuilt on every load.
            if (update) UpdateData();
            SetRmtMntDictionary();
            return sum;
        }

        public void UpdateData()
        {
            updateAmpEnable();
            // An empty property name tells WPF bindings that every property may have changed.
            RaisePropertyChanged("");
            ApplicationContext.Instance.RaisePropertyReseted();
        }

        /// <summary>
        /// Builds the table from IP address to device ID for remote maintenance. Units are visited
        /// in numeric ID order, and an ID that does not parse sorts last as int.MaxValue. A unit
        /// maps to its own ID, its PM to 50 plus the unit ID, and each CT to 100 plus twice the
        /// unit ID plus the CT ID. For unit 3, the PM gets "53" and CT 1 gets "107". Dictionary.Add
        /// throws on a repeated address, so every address in the table must be distinct.
        /// </summary>
        public void SetRmtMntDictionary()
        {
            Dictionary<System.Net.IPAddress, string> addressDic = new Dictionary<System.Net.IPAddress, string>();
            foreach (var item in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")
                .OrderBy(e => StringToInt(e.Attribute("ID")?.Value)))
            {
                System.Net.IPAddress address;

                // ユニットのIPアドレス
                if (System.Net.IPAddress.TryParse(item.Attribute("ControlIp").Value, out address))
                {
                    addressDic.Add(address, item.Attribute("ID").Value);

                    // ushort.MaxValue doubles as the "not a number" result, so PM and CT entries
                    // are skipped for a unit whose ID does not parse as an int or parses to 65535.
                    var unitId = (ushort)StringToInt(item.Attribute("ID")?.Value, ushort.MaxValue);
                    if (unitId != ushort.MaxValue)
                    {
                        // PMのIPアドレス
                        if (Vxd.Vx[unitId]?.Pm != null)
                        {
                            // The PM and CT addresses are taken from the binary data, not from the
                            // XML. Text that does not parse as an address is skipped.
                            if (System.Net.IPAddress.TryParse(Vxd.Vx[unitId]?.Pm.ControlIp.ToString(), out address))
                            {
                                ushort ID = (ushort)(50 + unitId);
                                addressDic.Add(address, ID.ToString());
                            }
                        }
                        // CTのIPアドレス
                        var cts = Vxd.Vx[unitId]?.Ct.Values.OrderBy(x => x.Key);
                        if (cts != null)
                        {
                            foreach (var ct in cts)
                            {
                                if (System.Net.IPAddress.TryParse(ct.ControlIp.ToString(), out address))
                                {
                                    var id = 100 + (unitId * 2) + ct.ID;
                                    addressDic.Add(address, id.ToString());
                                }
                            }
                        }
                    }
                }
            }
            RmtMntManager.Ins.SetRmtMntDictionary(addressDic);
        }

        public ulong NetworkSettingCount
        {
            get => set_count; set => set_count = value;
        }

        /// <summary>
        /// Writes the settings and returns the CRC32 of the binary file, or 0 when no document is
        /// loaded. The steps run in order: version stamp, normalization, optional XML, binary, then
        /// a sum computed over the binary file just written. Sound data is saved when requested,
        /// even if no document is loaded.
        /// </summary>
        public uint Save(string path, bool saveSound, bool forceSave)
        {
            uint sum = 0;
            if (doc != null)
            {
                updateVersionInfo();
                
                // 書き込みの前に、core に値を適用しておく
                DoNormalization(false);

                if (PcDataSetting.Instance.SaveXmlSettingFile)
                {
                    // A copy is written so that the sections rebuilt from the binary data are not
                    // added back into the live document.
                    var d = new XDocument(doc);
                    AddXmlFromBin(d, Vxd);
                    d.Save(Path.ChangeExtension(path, PathManager.Vx3000XmlDefExtension));
                }
                BinSave(path);

                // The sum covers only the file at path, so it is computed after BinSave has
                // finished.
                sum = DataClass.Utility.CalcSumCheckCRC32(path);
                using (StreamWriter w = new StreamWriter(Path.ChangeExtension(path, PathManager.SumDefExtension), false, System.Text.Encoding.ASCII))
                {
                    // The format is eight lowercase hex digits, zero-padded; for example, 0x1A2B
                    // is written as 00001a2b.
                    w.WriteLine(sum.ToString("x8"));
                }

                IsModified = false;
            }

            if (saveSound)
            {
                string dir = PathManager.GetMessageDirPath(path);
                Sound.Save(dir, forceSave);
            }
            return sum;
        }

        #endregion

        #region [属性]

        /// <summary>
        /// Derived from the stored supply voltage with the same mapping as GetInitializedDoc. Any
        /// value other than 100V gives 050DA.
        /// </summary>
        public string DefAmpModel { get => (XSystemPreset("PowerSupplyVoltage") == AppConst.PowerSupply100V) ? AppConst.AMPModel_036DA : AppConst.AMPModel_050DA; }

        public int GetVersion() { return GetVersion(Xdoc); }
        /// <summary>
        /// Reads Major, Minor and Revision from the setting-data version element, or from the
        /// software version element when data is false. It returns -1 if the document, the element
        /// or any of the three attributes is missing or not an integer. Otherwise
        /// AppConst.ToVersionValue combines the three numbers.
        /// </summary>
        public int GetVersion(XDocument d, bool data = true)
        {
            var v = d?.XPathSelectElement(data ? "//VX3000System/MetaData/SettingDataVersion" : "//VX3000System/MetaData/CreatedSoftVersion");

            int major, minor, revision;
            if (!int.TryParse(v?.Attribute("Major")?.Value, out major)
                || !int.TryParse(v?.Attribute("Minor")?.Value, out minor)
                || !int.TryParse(v?.Attribute("Revision")?.Value, out revision))
            {
                return -1;
            }
            else return AppConst.ToVersionValue(major, minor, revision);
        }

        /// <summary>
        /// Throws one message when the version is unreadable and another when it is newer than the
        /// supported data version. Older or equal versions pass.
        /// </summary>
        public void checkVersion(XDocument d)
        {
            int v = GetVersion(d);

            if (v == -1)
            {
                throw new Exception(ResourceServiceLib.Properties.Resources.MsgUnsupportedFormatFile);
            }
            if (v > AppConst.SupportedDataVersion())
            {
                throw new Exception(ResourceServiceLib.Properties.Resources.MsgUnsupportedVersion);
            }
        }

        /// <summary>
        /// システムのデータバージョンの更新
        /// </summary>
        private void updateVersionInfo()
        {
            bool dummy;
            // The out flags are not used. Either element being null aborts the save with an
            // empty-message exception.
            var data = InitMetaData_SettingDataVersion(out dummy);
            var soft = InitMetaData_CreatedSoftVersion(out dummy);
            if (data == null || soft == null) throw new Exception("");
            updateVersionInfo(data, soft);
        }

        /// <summary>
        /// データバージョンの設定
        /// </summary>
        private static void updateVersionInfo(XElement data, XElement soft)
        {
            // Either element may be null, in which case only the other one is stamped.
            if (data != null)
            {
                data.SetAttributeValue("Major", AppConst.SettingDataXmlVersion_Major);
                data.SetAttributeValue("Minor", AppConst.SettingDataXmlVersion_Minor);
                data.SetAttributeValue("Revision", AppConst.SettingDataXmlVersion_Revision);
            }
            if (soft != null)
            {
                soft.SetAttributeValue("Major", AppConst.SoftwareVersion_Major);
                soft.SetAttributeValue("Minor", AppConst.SoftwareVersion_Minor);
                soft.SetAttributeValue("Revision", AppConst.SoftwareVersion_Revision);
            }
        }

        #endregion

        #region [属性変更(XPathを使った文字列ベースの処理)]

        /// <summary>
        /// 指定の属性の値の変更
        /// </summary>
        public bool SetAttr(string path, string name, object value, bool diffCheck = false)
        {
            try
            {
                if (doc != null)
                {
                    XElement e = doc.XPathSelectElement(path);
                    if (e != null)
                    {
                        if (!diffCheck || e.Attribute(name)?.Value != value.ToString())
                        {
                            e.SetAttributeValue(name, value);
                            IsModified = true;
                        }
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// 指定の属性値の取得
        /// </summary>
        public string GetAttr(string path, string name, string defValue = "")
        {
            try
            {
                if (doc != null)
                {
                    XElement e = doc.XPathSelectElement(path);
                    if (e != null)
                    {
                        var a = e.Attribute(name);
                        return (a != null) ? a.Value : defValue;
                    }
                }
            }
            catch { }
            return defValue;
        }

        /// <summary>
        /// 指定のXPathで取得できる属性の列の取得
        /// </summary>
        public IEnumerable<string> GetAttrs(string path)
        {
            // The expression must select attributes, because each result is cast to XAttribute.
            // Unlike the methods around it, this one does not guard against a null document or
            // catch exceptions.
            return ((System.Collections.IEnumerable)doc.XPathEvaluate(path)).Cast<XAttribute>().Select(attr => attr.Value);
        }

        /// <summary>
        /// 指定のXPathで取得できる要素の削除
        /// XElement.Removeを実行するだけの短い処理なのですが
        /// 「startPathからendPathの要素を消す」だとか
        /// 「このアトリビュートが値を持っていたらその要素を消す」だとかを同じメソッドで
        /// 呼べるような作りにしたくて
        /// </summary>
        public bool RemoveElements(string path)
        {
            bool ret = false;
            // The matches are collected first, then removed one at a time.
            foreach (var item in (doc?.XPathSelectElements(path) ?? Enumerable.Empty<XElement>()).ToList())
            {
                item.Remove();
                IsModified = true;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 指定の要素が存在するかどうか
        /// </summary>
        public bool IsExist(string path)
        {
            return doc?.XPathSelectElement(path) != null;
        }

        #endregion

        #region XML要素の生成

        /// <summary>
        /// Builds a default VX-3000Unit element. It returns null only when the base element cannot
        /// be created. An extended unit (parentID set) records its parent and gets no DA unit.
        /// Otherwise a DA unit with ID "1" is added when an amp model is given. Every model except
        /// 3004 has ABasSame forced to true.
        /// </summary>
        public static XElement CreateDefaultUnitTag(UnitType type, uint unitId, bool ABasSame,
            string parentID = null, string defaultAmpModel = null)
        {
            var sUnitId = unitId.ToString();
            var unit = DefaultElement.UnitConfig_VX3000Unit(sUnitId);
            if (unit == null) return null;

            var sType = ((int)type).ToString();
            unit.SetAttributeValue("Model", sType);

            if (sType != AppConst.VXModel_3004) ABasSame = true;

            if (parentID != null) unit.SetAttributeValue("ExtendedParentID", parentID);
            else if (defaultAmpModel != null)
            {
                var da = DefaultElement.UnitConfig_VX3000Unit_DAUnit("1");
                da.SetAttributeValue("Model", defaultAmpModel);
                unit.Add(da);
            }

            for (var inId = AppConst.AudioInputRangeStart; inId <= AppConst.AudioInputRangeEnd; ++inId)
            {
                var sid = inId.ToString();
                var input = DefaultElement.UnitConfig_VX3000Unit_AudioInput(sUnitId, sid);
                if (input != null)
                {
                    input.Add(DefaultElement.UnitConfig_VX3000Unit_AudioInput_AnalogInput(sid));
                    unit.Add(input);
                }
            }

            // The output count depends on the model and the A/B flag, and the loop end is
            // exclusive.
            var output_max = AppConst.AudioOutputCount(sType, ABasSame);

            for (var outId = AppConst.AudioOutputRangeStart; outId < output_max; ++outId)
            {
                var sid = outId.ToString();
                var output = DefaultElement.UnitConfig_VX3000Unit_AudioOutput(sUnitId, sid, ABasSame);
                // Speaker lines are disabled only on a unit that is its own parent or has none.
                // Without an amp model, every output is disabled. For a 3004F with an amp model,
                // every output except the first is disabled, and when A and B differ, the output
                // at the B start is kept as well.
                if (parentID == null || parentID == sUnitId)
                {
                    if (defaultAmpModel == null
                        || (type == UnitType.eVX3004F
                            && outId != AppConst.AudioOutputRangeStart
                            && (ABasSame || outId != AppConst.AudioOutputRangeStart_Vx3004B)))
                    {
                        output.SetAttributeValue("SpeakerLineUse", AppConst.UnUse);
                    }
                }
                unit.Add(output);
            }

            // Both control-input ranges are inclusive, and each input uses its own index as its
            // name argument.
            for (int i = AppConst.EventCInMaxRangeStart; i <= AppConst.EventCInMaxRangeEnd; ++i)
            {
                var id = i.ToString();
                unit.Add(DefaultElement.UnitConfig_VX3000Unit_ControlInput(sUnitId, id, id));
            }

            for (int i = AppConst.EventCInRevMaxRangeStart; i <= AppConst.EventCInRevMaxRangeEnd; ++i)
            {
                var id = i.ToString();
                unit.Add(DefaultElement.UnitConfig_VX3000Unit_ControlInput(sUnitId, id, id));
            }

            // The end of the ATT port range depends on the model: a separate end for 3016F, a
            // shared end for 3004F and 3008F, and -1 for any other type.
            var co_end = (type == UnitType.eVX3016F)
                ? AppConst.COutAttPortRangeEnd_Vx3016 :
                (type == UnitType.eVX3004F || type == UnitType.eVX3008F)
                ? AppConst.COutAttPortRangeEnd_Vx300X : -1;

            int name_cnt = 0;
            for (int i = AppConst.COutAttPortRangeStart; i <= co_end; ++i)
            {
                var co_att = DefaultElement.UnitConfig_VX3000Unit_ControlOutput(sUnitId, i.ToString(), name_cnt.ToString());
                // Ports past the 300X end exist only for the 3016F range. Their default name gets
                // the ATT label, with parentheses stripped, and a slash as a prefix.
                if (i > AppConst.COutAttPortRangeEnd_Vx300X)
                {
                    string name = co_att.Attribute("Name")?.Value;
                    name = ResourceServiceLib.Properties.Resources.UiName_ATT.Replace("(","").Replace(")","") + "/" + name;
                    co_att.SetAttributeValue("Name", name);
                }
                unit.Add(co_att);
                // name_cnt carries on into the general outputs, so the name arguments run on
                // without restarting after the ATT ports.
                ++name_cnt;
            }

            for (int i = AppConst.COutGeneralPortRangeStart; i <= AppConst.COutGeneralPortRangeEnd; ++i)
            {
                unit.Add(DefaultElement.UnitConfig_VX3000Unit_ControlOutput(sUnitId, i.ToString(), name_cnt.ToString()));
                ++name_cnt;
            }

            switch (type)
            {
                case UnitType.eVX3008F:
                    unit.Add(DefaultElement.UnitConfig_VX3000Unit_VX3008F());
                    break;
                case UnitType.eVX3016F:
                    unit.Add(DefaultElement.UnitConfig_VX3000Unit_VX3016F());
                    break;
            }

            return unit;
        }

        /// <summary>
        /// Builds a default RM unit element whose parts depend on the model. 200SF is typed as
        /// emergency. 300X and 500 are typed normal and also get an AUX mixing entry and a Lock
        /// talk type. Any other model gets no RMType. Every model gets the mic mixing entry, and
        /// both chime elements.
        /// </summary>
        public static XElement CreateDefaultRMUnitTag(string model, string unitId, string rmId, object connect, int extRmCount)
        {
            var unit = DefaultElement.UnitConfig_VX3000Unit_RMUnit(unitId.ToString(), rmId.ToString());
            unit.SetAttributeValue("ConnecotTo", connect);
            unit.SetAttributeValue("Model", model);
            unit.SetAttributeValue("RKeyCount", extRmCount);

            if (model == AppConst.RmModel_200SF) unit.SetAttributeValue("RMType", AppConst.RmType_Emergency);
            else if (model == AppConst.RmModel_300X || model == AppConst.RmModel_500) unit.SetAttributeValue("RMType", AppConst.RmType_Normal);

            unit.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_MixingSetting(AppConst.InputSourceKind_RmMic));
            if (model == AppConst.RmModel_300X || model == AppConst.RmModel_500) unit.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_MixingSetting(AppConst.InputSourceKind_RmAux));
            var talk = DefaultElement.UnitConfig_VX3000Unit_RMUnit_TalkControl();
            if (model == AppConst.RmModel_300X || model == AppConst.RmModel_500) talk.SetAttributeValue("TalkType", AppConst.RmTalkControl_Lock);
            unit.Add(talk);
            var chime = DefaultElement.UnitConfig_VX3000Unit_RMUnit_Chime();
            chime.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_Chime_General());
            chime.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_Chime_Emergency());
            unit.Add(chime);

            var language = model == AppConst.RmModel_500 ? Language.English : Language.Default;
            // The key list comes from DataConst.GetRmKeys for the model and extension count, with
            // RM300X given to ToEnum as the fallback. Key labels are English only for the 500.
            var keys = DataConst.GetRmKeys(DataClass.Utility.ToEnum(model, RMModel.RM300X), extRmCount, false);
            foreach (byte key in keys)
            {
                unit.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_Key(key.ToString(), language));
            }

            // create cin cout
            if (model == AppConst.RmModel_500)
            {
                // Only the 500 gets control inputs and outputs, numbered from 0 up to the
                // DataConst maximums, plus its model-specific element.
                for (int i = 0; i < DataConst.MaxRmCin; i++)
                    unit.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_ControlInput(unitId, rmId, i.ToString()));
                for (int i = 0; i < DataConst.MaxRmCout; i++)
                    unit.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_ControlOutput(unitId, rmId, i.ToString()));

                unit.Add(DefaultElement.UnitConfig_VX3000Unit_RMUnit_RM500());
            }
            return unit;
        }
        #endregion

        #region 名称取得
        /// <summary>
        /// Text that does not parse yields defvalue, which is int.MaxValue by default. That default
        /// lets unparsable IDs sort last.
        /// </summary>
        public static int StringToInt(string s, int defvalue = int.MaxValue)
        {
            int i;
            return int.TryParse(s, out i) ? i : defvalue;
        }

        public static int AttrToInt(XElement e, string attr, int defvalue = int.MaxValue)
        {
            return StringToInt(e?.Attribute(attr)?.Value, defvalue);
        }

        public string GetVxUnitName(object unitId, string def = null, bool format = true)
        {
            return GetUnitName(XVX3000Unit(unitId.ToString()), def, format);
        }

        /// <summary>
        /// Falls back to the model name when SystemName is empty. When def is given, it is returned
        /// if the name or the ID is still empty. Otherwise the name is returned as is or combined
        /// with the ID by FormattedTitle.
        /// </summary>
        public static string GetUnitName(XElement unit, string def = null, bool format = true)
        {
            string name = unit?.Attribute("SystemName")?.Value;
            if (string.IsNullOrEmpty(name)) name = AppConst.UnitModelName(unit?.Attribute("Model")?.Value);
            string id = unit?.Attribute("ID")?.Value;
            if (def != null && (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(id))) return def;
            if (!format) return name;
            return AppConst.FormattedTitle(name, id);
        }

        public string GetRmUnitName(object unitId, object rmId)
        {
            // A missing RM name comes back as an empty string rather than null.
            return XRMUnit(unitId.ToString(), rmId.ToString(), "Name") ?? "";
        }

        public string GetRmKeyName(object unitId, object rmId, object keyId)
        {
            return XKey(unitId.ToString(), rmId.ToString(), keyId.ToString(), "Name") ?? "";
        }
        #endregion
    }
}
