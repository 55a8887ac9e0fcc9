/*
 * Builds the observable list of SettingUnit objects from the preset XML held by
 * XDocManMant.Instance.Xdoc and the VXD data in XDocManMant.Instance.Vxd. buildDataList reads two
 * groups of unit elements, each sorted by numeric ID. For the first group it maps the Model
 * attribute to a unit type, then calls the private helpers, which each return a fixed-size list
 * indexed by slot, and packs the results into one SettingUnit. The second group yields
 * SettingUnits carrying only type and ID. The helpers share no state: each one reads the unit
 * element it is given again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using DataClass;
using MelraRel.UtlPage;

namespace MelraRel
{
    public class SettingUnitBuilder
    {
        /// <summary>
        /// 연결된 Unit (VX-3000, NX-300)의 리스트 구축   
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<SettingUnit> buildDataList()
        {
            // Units are added in the order read, so the first group, sorted by ID, always comes
            // before the second group.
            var unitSettingCollcection = new ObservableCollection<SettingUnit>();

            // VX-3000 Unit 로드 설정
            var Vv3000UnitRootList = XDocManMant.Instance.Xdoc
                                        .XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")
                                        .OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));

            foreach (var Vv3000UnitRootElement in Vv3000UnitRootList)
            {
                // This starting value never reaches the result: each matched case sets it again,
                // and any other Model skips the element.
                var eUnitType = UnitStateConst.eUnitType.eVx3004F;

                switch (Vv3000UnitRootElement?.Attribute("Model").Value)
                {
                    case "0":
                        eUnitType = UnitStateConst.eUnitType.eVx3004F;

                        break;

                    case "1":
                        eUnitType = UnitStateConst.eUnitType.eVx3008F;

                        break;

                    case "2":
                        eUnitType = UnitStateConst.eUnitType.eVx3016F;

                        break;

                    default:
                        // continue moves on to the next unit element, so a unit with an unknown
                        // Model gets no entry.
                        continue;
                }

                // Any exception thrown in this block, including one raised inside a helper (for
                // example an RMUnit ID outside 0..7 in createRmTypeList), drops this whole unit
                // from the list while the loop goes on.
                try
                {
                    var unitId          = Vv3000UnitRootElement.Attribute("ID").Value;
                    var stbAmpAttrValue = Vv3000UnitRootElement.Attribute("UseStandbyAMP")?.Value;

                    var isStbAmpEnable  = false;
                    // -1 stays only if the unit type matches none of the cases below, which cannot
                    // happen after the Model switch above.
                    var stbAmpIdx       = -1;

                    // The standby slot falls as the model number rises: eVx3004F uses 3, eVx3008F
                    // uses 2, eVx3016F uses 1. createAmpTypeList repeats the same mapping to
                    // choose where AMP ID 0 goes.
                    switch (eUnitType)
                    {
                        case UnitStateConst.eUnitType.eVx3004F:
                            stbAmpIdx = 3;
                            break;

                        case UnitStateConst.eUnitType.eVx3008F:
                            stbAmpIdx = 2;
                            break;
                        
                        case UnitStateConst.eUnitType.eVx3016F:
                            stbAmpIdx = 1;
                            break;
                    }

                    // Only the exact value "1" turns standby on; a missing attribute, an empty one
                    // or any other text leaves it off.
                    if (!string.IsNullOrEmpty(stbAmpAttrValue))
                    {
                        if (stbAmpAttrValue == "1")
                            isStbAmpEnable = true;
                    }

                    // RM type, RM key count and connect-link lists all have 8 slots, indexed by
                    // RMUnit ID.
                    var rmTypeList      = createRmTypeList(Vv3000UnitRootElement, unitId, eUnitType);
                    var rmExtCntList    = createRmExtCntList(Vv3000UnitRootElement, unitId, eUnitType);
                    // Unlike its neighbours, this helper takes no unit type, because IM slots come
                    // from a fixed ID range.
                    var imTypeList      = createImTypeList(Vv3000UnitRootElement, unitId);
                    var ampTypeList     = createAmpTypeList(Vv3000UnitRootElement, unitId, eUnitType);
                    // The CT flags come from the VXD data, not from the XML unit element.
                    var ctTypeList      = createCtTypeList(XDocManMant.Instance.Vxd, unitId);
                    var rmConnectLinkList = createRmConnectlinkList(Vv3000UnitRootElement, unitId, eUnitType);

                    XDocManMant.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Surveillance[@Unit='{unitId}']");
                    // Each unit gets its own SettingSv, built from the unit ID only.
                    var cSettingSv     = new SettingSv(unitId);

                    // For HasPm, unitId is converted with Utility.ToValue, passing 0xFFFF as the
                    // second argument. The unit counts as having Pm when the matching Vx entry is
                    // found and its Pm is not null.
                    unitSettingCollcection.Add(new SettingUnit
                    {
                        UnitType            = eUnitType,
                        UnitId              = unitId,
                        StbAmpIndex         = stbAmpIdx,
                        IsStbAmpEnable      = isStbAmpEnable,
                        RmTypeList          = rmTypeList,
                        RmExtCntCurrentList = rmExtCntList,
                        IsolatorTypeList    = imTypeList,
                        AmpTypeList         = ampTypeList,
                        SettingSv           = cSettingSv,
                        RmConnectLinkList   = rmConnectLinkList,
                        HasPm               = XDocManMant.Instance.Vxd.Vx[ DataClass.Utility.ToValue( unitId, (ushort)0xFFFF) ]?.Pm != null,
                        CtList              = ctTypeList
                    });

                }
                catch(System.Exception ex)
                {
                }
            }



            // NX-300 Unit 로드 설정
            var nwAudioUnitRootList = XDocManMant.Instance.Xdoc
                                        .XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit").
                                        OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));

            // Only Model "10" creates an entry here; the switch has no default, so every other
            // model is skipped without notice.
            foreach (var nwAudioUnitRootElement in nwAudioUnitRootList)
            {
                var eUnitType = UnitStateConst.eUnitType.eNx300;
                var tempModelType = nwAudioUnitRootElement?.Attribute("Model").Value;

                switch (tempModelType)
                {
                    case "10":
                        eUnitType = UnitStateConst.eUnitType.eNx300;
                        var unitId      = nwAudioUnitRootElement.Attribute("ID").Value;

                        // These entries leave every list, SettingSv and the standby fields at
                        // their defaults.
                        unitSettingCollcection.Add(new SettingUnit
                        {
                            UnitType        = eUnitType,
                            UnitId          = unitId,
                        });

                        break;
                }
            }

            return unitSettingCollcection;
        }



        #region [ Private Funcions ]


        /// <summary>
        /// RM Type 리스트 구축 (구동국 기준)   
        /// </summary>
        private static List<XDocMan.RmType> createRmTypeList(XElement Vv3000UnitRootElement, string unitId, UnitStateConst.eUnitType unitType)
        {
            // Eight RM slots start as None, so a slot with no RMUnit element stays None.
            var eRmTypes = Enumerable.Repeat(XDocMan.RmType.None, 8).ToList();
            var rmElemtList = Vv3000UnitRootElement.XPathSelectElements("./RMUnit")
                                                   .OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value, int.MaxValue));

            foreach (var rmElement in rmElemtList)
            {
                // The ID is used directly as the slot index. A non-numeric ID makes int.Parse
                // throw, and an ID outside 0..7 makes the indexer throw; either way the exception
                // reaches the catch in buildDataList.
                var rmId        = int.Parse(rmElement.Attribute("ID").Value);                   // 0 ~ 7
                var rmModel     = rmElement.Attribute("Model")?.Value;
                var eRmType     = XDocMan.RmType.None;

                // 300X, 200SF, 500
                if (rmModel == AppConst.RmModel_300X)
                    eRmType = XDocMan.RmType.RM300X;

                else if (rmModel == AppConst.RmModel_200SF)
                    eRmType = XDocMan.RmType.RM200SF;

                else if (rmModel == AppConst.RmModel_500)
                    eRmType = XDocMan.RmType.RM500;


                // A model matching none of the three constants writes None. If two elements share
                // an ID, the sort keeps their document order, so the later one wins.
                eRmTypes[rmId] = eRmType;
            }

            return eRmTypes;
        }

        /// <summary>
        /// RM 확장 리스트 구축   
        /// </summary>
        private static List<int> createRmExtCntList(XElement Vv3000UnitRootElement, string unitId, UnitStateConst.eUnitType unitType)
        {
            var rmCnt       = 8;
            // Slots with no RMUnit element keep a count of 0.
            var unitRmList  = Enumerable.Repeat(0, rmCnt).ToList();

            var rmElementList = Vv3000UnitRootElement
                                    .XPathSelectElements("./RMUnit")
                                    .OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value, int.MaxValue)); 

            foreach (var rmElement in rmElementList)
            {
                var rmId    = int.Parse(rmElement.Attribute("ID").Value);
                

                // A missing RKeyCount passes null to StringToInt with 0 as the fallback.
                unitRmList[rmId] = XDocMan.StringToInt(rmElement.Attribute("RKeyCount")?.Value, 0);
            }

            return unitRmList;
        }

        /// <summary>
        /// IM Type 리스트 구축 (VXD 기준, IM0, IM1...)   
        /// </summary>
        private static List<XDocMan.RmType> createImTypeList(XElement Vv3000UnitRootElement, string unitId)
        {
            // There are AppConst.ImCount slots, all starting as None, and only IDs inside the IM
            // range mark a slot.
            var eRmTypes    = Enumerable.Repeat(XDocMan.RmType.None, AppConst.ImCount).ToList();
            // A missing ID is turned into int.MaxValue, the fallback passed to AttrToInt, and the
            // range check below then drops it.
            var imIdList    = Vv3000UnitRootElement.Elements("IsolateUnit")
                                                  .Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));

            foreach(var imId in imIdList)
            {
                // The slot is found by offset from the start of the range: an ID equal to
                // ImRangeStart + 1 fills slot 1. IDs outside the range are ignored.
                if (imId >= AppConst.ImRangeStart && imId <= AppConst.ImRangeEnd)
                {
                    eRmTypes[imId - AppConst.ImRangeStart] = XDocMan.RmType.VX3000IM;
                }
            }

            return eRmTypes;
        }

        /// <summary>
        /// Builds the eight "ConnecotTo" values, indexed by RMUnit ID, with an empty string for
        /// each slot that has no value.
        /// </summary>
        private static List<string> createRmConnectlinkList(XElement Vv3000UnitRootElement, string unitId, UnitStateConst.eUnitType unitType)
        {
            var eRmTypes        = Enumerable.Repeat(string.Empty, 8).ToList();

            // No sort is applied here, so for duplicate IDs the last element in document order
            // wins.
            var rmElementList   = Vv3000UnitRootElement.XPathSelectElements("./RMUnit").Select(p => p);

            foreach (var rmElement in rmElementList)
            {
                var rmId    = int.Parse(rmElement.Attribute("ID").Value);

                // Out-of-range IDs are skipped here rather than throwing, unlike createRmTypeList;
                // a non-numeric ID still makes int.Parse throw.
                if (rmId >= 0 && rmId < eRmTypes.Count())
                {
                    eRmTypes[rmId] = rmElement.Attribute("ConnecotTo")?.Value ?? string.Empty;
                }
            }

            return eRmTypes;
        }

        /// <summary>
        /// AMP Type 리스트 구축   
        /// </summary>
        private static List<XDocMan.AmpType> createAmpTypeList(XElement Vv3000UnitRootElement, string unitId, UnitStateConst.eUnitType unitType)
        {
            // Four AMP slots start as None.
            var eAmpTypes = Enumerable.Repeat(XDocMan.AmpType.None, 4).ToList();

            var stbAmpAttrValue = Vv3000UnitRootElement.Attribute("UseStandbyAMP")?.Value;

            var isStbAmpEnable  = false;
            // 0 is kept only when unitType matches none of the cases below.
            var stbAmpIdx       = 0;

            switch (unitType)
            {
                case UnitStateConst.eUnitType.eVx3004F:
                    stbAmpIdx = 3;
                    break;

                case UnitStateConst.eUnitType.eVx3008F:
                    stbAmpIdx = 2;
                    break;

                case UnitStateConst.eUnitType.eVx3016F:
                    stbAmpIdx = 1;
                    break;
            }

            if (!string.IsNullOrEmpty(stbAmpAttrValue))
            {
                if (stbAmpAttrValue == "1")
                    isStbAmpEnable = true;
            }

            // The sort by ID matters when two elements land in the same slot, because the one read
            // later overwrites the earlier.
            var ampElemnetList = Vv3000UnitRootElement
                                    .XPathSelectElements("./DAUnit")
                                    .OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value, int.MaxValue));


            foreach (var ampElement in ampElemnetList)
            {
                var ampId       = int.Parse(ampElement.Attribute("ID").Value);
                var ampModel    = ampElement.Attribute("Model")?.Value;
                var eAmpType    = XDocMan.AmpType.None;

                // A model matching none of the constants stores None in its slot.
                if (ampModel == AppConst.AMPModel_015DA)
                    eAmpType = XDocMan.AmpType.amp150W;

                else if (ampModel == AppConst.AMPModel_030DA)
                    eAmpType = XDocMan.AmpType.amp300W;

                else if (ampModel == AppConst.AMPModel_050DA)
                    eAmpType = XDocMan.AmpType.amp500W;

                else if (ampModel == AppConst.AMPModel_012DA)
                    eAmpType = XDocMan.AmpType.amp120W;
                
                else if (ampModel == AppConst.AMPModel_024DA)
                    eAmpType = XDocMan.AmpType.amp240W;

                else if (ampModel == AppConst.AMPModel_036DA)
                    eAmpType = XDocMan.AmpType.amp360W;

                else if (ampModel == AppConst.AMPModel_300LO)
                    eAmpType = XDocMan.AmpType.amp300LO;

                // With standby on, AMP ID 0 goes to the standby slot and ID n goes to slot n-1.
                // For eVx3008F with IDs 0, 1 and 2, ID 1 goes to slot 0, ID 2 to slot 1 and ID 0
                // to slot 2.
                if (isStbAmpEnable)
                {
                    if (ampId == 0)
                        eAmpTypes[stbAmpIdx] = eAmpType;
                    else
                        eAmpTypes[ampId - 1] = eAmpType;
                }
                else 
                {
                    // Without standby, ID n always maps to slot n-1, so ID 1 fills slot 0.
                    eAmpTypes[ampId - 1] = eAmpType;
                }
            }

            return eAmpTypes;
        }

        private static List<bool> createCtTypeList(DataClass.VXD vxd, string unitId)
        {
            // There is one flag per possible CT, up to DataConst.MaxCt, and all start as false.
            var eCltypes = Enumerable.Repeat( false, (int)DataConst.MaxCt).ToList();
            // This uses the same Vx lookup as HasPm in buildDataList, reading the unit's Ct map.
            DataClass.Map<ushort, DataClass.vxd.df0086_VX3000CT> ctLink = vxd.Vx[DataClass.Utility.ToValue(unitId, (ushort)65535)]?.Ct;

            if (ctLink == null)
            {
                // If the unit has no Ct map, every flag stays false.
                return eCltypes; // 빈 리스트 반환
            }

            // The values are enumerated through the map viewed as a Dictionary, and each CT
            // present sets the flag at its own ID.
            foreach (DataClass.vxd.df0086_VX3000CT ct in (ctLink as System.Collections.Generic.Dictionary<ushort, DataClass.vxd.df0086_VX3000CT>).Values)
            {
                // A CT whose ID is at or beyond the list length is ignored rather than throwing.
                if (ct.ID < eCltypes.Count) // 인덱스 범위 확인
                {
                    eCltypes[ct.ID] = true;
                }
            }

            return eCltypes;
        }
        #endregion
    }
}
