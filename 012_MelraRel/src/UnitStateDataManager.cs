/*
 * Keeps one shared, app-wide model of unit status: the registered unit settings, a fixed-size list
 * of per-unit fault records, and the broadcast source list. updateSettingFile loads the settings
 * and drops the fault list. Each later updateSystemData call rebuilds that list from the settings
 * if it is null, then runs the static updateUnitStateFaultDataList pass, which turns the raw
 * configuration and failure responses in a SystemData snapshot into typed lists and flag sets on
 * each record. Until updateSettingFile has run, or after clearFaultDataList, updateSystemData does
 * nothing, so that call order is required. Lookups return the first record matching a numeric id
 * and unit family, and static helpers resolve unit and RM display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.Remote.Unit;
using DataClass;
using MelraRel.UtlPage;
using System.Collections;
using ResourceServiceLib.Properties;
using MelraRel.UtilPage.BroadcastSetting;
using System.Collections.ObjectModel;
using System.Xml.XPath;
using static MelraRel.UnitStateConst;

namespace MelraRel
{
    /// <summary>
    /// Callers read its state straight from public members. The fault list object is replaced by
    /// updateSettingFile and clearFaultDataList, but its records are rewritten in place by each
    /// updateSystemData call.
    /// </summary>
    public class UnitStateDataManager
    {
        // データ取得通知クラスのインスタンス生成
        private static readonly UnitStateDataManager sInstance = new UnitStateDataManager();

        // 放送用情報リスト
        public ObservableCollection<BroadcastDataSource.BroadcastData> BroadCastDataList;
        /// <summary>
        /// Holds VXUnitMax records once built. It is null after updateSettingFile until the next
        /// updateSystemData rebuilds it, so readers must expect null.
        /// </summary>
        public ObservableCollection<UnitStateFaultData> UnitStateFaultDataList { get; set; }

        /// <summary>
        /// Backing field for RegistUnitList; write through the property so that VxUnitIdList and
        /// NwUnitIdList are recomputed.
        /// </summary>
        private ObservableCollection<SettingUnit> _registUnitList;

        /// <summary>
        /// Returns the first record whose setting id text equals unitId.ToString() and whose type
        /// is one of the three VX models, or null when the list is null or nothing matches. The
        /// match is on text, so a setting id of "05" does not match unitId 5, and an NX record with
        /// the same id is passed over.
        /// </summary>
        public UnitStateFaultData GetUnitStateFaultData(int unitId)
        {
            UnitStateFaultData result = null;
            if (null != this.UnitStateFaultDataList)
            {
                result = this.UnitStateFaultDataList.Where((faultData) =>
                {
                    bool check = false;
                    // Null records or null settings are treated as non-matching rather than
                    // throwing.
                    if ((null != faultData) && (null != faultData.SettingUnit))
                    {
                        if (faultData.SettingUnit.UnitId == unitId.ToString())
                        {
                            UnitStateConst.eUnitType settingUnitType = faultData.SettingUnit.UnitType;
                            if ((settingUnitType == UnitStateConst.eUnitType.eVx3004F) ||
                                (settingUnitType == UnitStateConst.eUnitType.eVx3008F) ||
                                (settingUnitType == UnitStateConst.eUnitType.eVx3016F))
                            {
                                check = true;
                            }
                        }
                    }
                    return check;
                }).FirstOrDefault();
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetUnitStateFaultData but for eNx300 only; with records for VX id "2" and
        /// NX id "2", nxUnitId 2 returns the NX record and GetUnitStateFaultData(2) returns the VX
        /// one.
        /// </summary>
        public UnitStateFaultData GetNxUnitStateFaultData(int nxUnitId)
        {
            UnitStateFaultData result = null;
            if (null != this.UnitStateFaultDataList)
            {
                result = this.UnitStateFaultDataList.Where((faultData) =>
                {
                    bool check = false;
                    if ((null != faultData) && (null != faultData.SettingUnit))
                    {
                        if (faultData.SettingUnit.UnitId == nxUnitId.ToString())
                        {
                            UnitStateConst.eUnitType settingUnitType = faultData.SettingUnit.UnitType;
                            if ((settingUnitType == UnitStateConst.eUnitType.eNx300))
                            {
                                check = true;
                            }
                        }
                    }
                    return check;
                }).FirstOrDefault();
            }
            return result;
        }

        public static UnitStateDataManager Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// Reloads registered units and broadcast sources. Setting the fault list to null is what
        /// makes the next updateSystemData rebuild it, pairing each record with the new
        /// RegistUnitList entry at the same position; without it the old records would keep the
        /// previous settings.
        /// </summary>
        public void updateSettingFile()
        {
            // Goes through the property setter, so both id lists are recomputed from the new list.
            this.RegistUnitList = SettingUnitBuilder.buildDataList();
            this.UnitStateFaultDataList = null;

            // A new list object replaces the field, so references taken earlier keep pointing at
            // the old sources.
            this.BroadCastDataList = new BroadcastDataSourceAll().SourceList;
        }

        /// <summary>
        /// Entry point for each new status snapshot. Returns without touching anything while
        /// RegistUnitList is null, which is the case before updateSettingFile and after
        /// clearFaultDataList.
        /// </summary>
        public void updateSystemData(RemoteUnit.SystemData systemData)
        {
            if (this.RegistUnitList == null)
            {
                return;
            }

            this.updateFaultDataList(systemData);
        }

        /// <summary>
        /// Resets to a blank state: RegistUnitList becomes null, which blocks updateSystemData, and
        /// the fault list gets VXUnitMax placeholder records of type None. VxUnitIdList and
        /// NwUnitIdList keep their old contents, because the setter only recomputes them for a
        /// non-null value.
        /// </summary>
        public void clearFaultDataList()
        {
            this.RegistUnitList = null;
            this.UnitStateFaultDataList = new ObservableCollection<UnitStateFaultData>();
            for (int ii = 0; ii < AppConst.VXUnitMax; ii++)
            {
                var faultData = new UnitStateFaultData();
                faultData.SettingUnit = new SettingUnit();
                faultData.SettingUnit.UnitType = eUnitType.None;
                this.UnitStateFaultDataList.Add(faultData);
            }
            // Every record here has type None, so the update pass skips each one and the
            // placeholders stay as built.
            UnitStateDataManager.updateUnitStateFaultDataList(UnitStateFaultDataList, null);
        }

        /// <summary>
        /// Builds the fault list lazily the first time after it was dropped, then refreshes it.
        /// Position ii takes RegistUnitList[ii]; with three registered units, records 0 to 2 get
        /// those settings and every later position gets a None placeholder.
        /// </summary>
        private void updateFaultDataList(RemoteUnit.SystemData systemData)
        {
            if (this.UnitStateFaultDataList == null)
            {
                this.UnitStateFaultDataList = new ObservableCollection<UnitStateFaultData>();
                for (int ii = 0; ii < AppConst.VXUnitMax; ii++)
                {
                    var faultData = new UnitStateFaultData();

                    //if FaultDataList is null. Just initiation RegistUnitList
                    if (RegistUnitList != null && ii < RegistUnitList.Count())
                    {
                        faultData.SettingUnit = RegistUnitList[ii];
                    }
                    else
                    {
                        // Placeholder of type None: the update pass skips it, and neither lookup
                        // can return it because both require a VX or NX type.
                        faultData.SettingUnit = new SettingUnit();
                        faultData.SettingUnit.UnitType = eUnitType.None;
                    }
                    
                    this.UnitStateFaultDataList.Add(faultData);
                }
            }
            // Runs on every call, whether or not the list was just built.
            UnitStateDataManager.updateUnitStateFaultDataList(UnitStateFaultDataList, systemData);
        }

        public ObservableCollection<SettingUnit> RegistUnitList
        {
            get
            {
                return _registUnitList;
            }
            set
            {
                _registUnitList = value;
                // A null value leaves both id lists as they were.
                if (value != null)
                {
                    // VX ids are converted to int, kept only within 0..VXUnitMax-1, deduplicated
                    // and sorted ascending. An id that converts to int.MaxValue, the second
                    // argument, falls outside the range and is dropped. For example ids "3", "1",
                    // "3" give [1, 3].
                    VxUnitIdList = value.Where(unit => unit.UnitType == eUnitType.eVx3004F ||
                                            unit.UnitType == eUnitType.eVx3008F ||
                                            unit.UnitType == eUnitType.eVx3016F)
                                            .Select(unit => XDocMan.StringToInt(unit.UnitId, int.MaxValue))
                                            .Where(id => id >= 0 && id < AppConst.VXUnitMax)
                                            .Distinct()
                                            .OrderBy(id => id)
                                            .Select(id => id)
                                            .ToList();
                    // Same steps for eNx300 units; the VXUnitMax bound also applies to these ids.
                    NwUnitIdList = value.Where(unit => unit.UnitType == eUnitType.eNx300)
                                            .Select(unit => XDocMan.StringToInt(unit.UnitId, int.MaxValue))
                                            .Where(id => id >= 0 && id < AppConst.VXUnitMax)
                                            .Distinct()
                                            .OrderBy(id => id)
                                            .Select(id => id)
                                            .ToList();
                }
            }
        }
        /// <summary>
        /// Derived by the RegistUnitList setter; the public setter lets callers overwrite it
        /// without any change to RegistUnitList.
        /// </summary>
        public List<int> VxUnitIdList { get; set; }
        public List<int> NwUnitIdList { get; set; }

        /// <summary>
        /// Unit名取得処理
        /// </summary>
        /// <param name="id">ユニットID</param>
        /// <param name="unitType">ユニットタイプ</param>
        /// <returns></returns>
        public static string getUnitName(Object id, eUnitType unitType)
        {
            // The three VX types share one lookup, eNx300 looks up the ExtNWAudioUnit element
            // whose ID attribute equals id, and any other type returns the None text with no
            // lookup.
            switch (unitType)
            {
                case UnitStateConst.eUnitType.eVx3004F:
                case UnitStateConst.eUnitType.eVx3008F:
                case UnitStateConst.eUnitType.eVx3016F:
                    return MelraRel.UtlPage.XDocManMant.Instance.GetVxUnitName(id, Resources.UiUnitStatus_Configuration_None, true);

                case UnitStateConst.eUnitType.eNx300:
                    // id is formatted straight into the XPath, so id 2 yields
                    // ExtNWAudioUnit[@ID='2']; the element found, or null, and the None text go on
                    // to XDocMan.GetUnitName.
                    return XDocMan.GetUnitName(MelraRel.UtlPage.XDocManMant.Instance.Xdoc.XPathSelectElement(
                                                    string.Format("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{0}']", id)),
                                                Resources.UiUnitStatus_Configuration_None, true);
            }
            return Resources.UiUnitStatus_Configuration_None;
        }

        /// <summary>
        /// 表示用送信元RM名取得
        /// </summary>
        /// <param name="id">送信元RM-ID</param>
        /// <returns></returns>
        public static string RmName(int id)
        {
            // Builds the display title by passing the "RM" prefix and the id to
            // AppConst.FormattedTitle.
            return AppConst.FormattedTitle("RM", id);
        }

        /// <summary>
        /// fault情報更新処理
        /// </summary>
        public static void updateUnitStateFaultDataList(ObservableCollection<UnitStateFaultData> faultDataList, RemoteUnit.SystemData systemData)
        {
            // Walks every record and rewrites its current-configuration and failure fields from
            // systemData. When systemData is null, each VX record gets its configuration fields
            // set to null and its failure fields reset to defaults.
            foreach (UnitStateFaultData datum in faultDataList)
            {
                SettingUnit setting = datum.SettingUnit;
                int id;
                // Placeholders and records whose id text is not a whole number are skipped and
                // keep whatever values they held.
                if ((setting.UnitType == eUnitType.None) || !Int32.TryParse(setting.UnitId, out id))
                {
                    continue;
                }

                // VX units get the full configuration and failure decode. External audio units
                // only get an Index, and any other setting is left untouched.
                if (setting.IsVx3000F)
                {
                    // Index equals the parsed id, so setting id "3" gives Index 3.
                    datum.Index = id;

                    RemoteUnit.SystemData.ConfigData config;
                    // Both snapshot dictionaries are keyed by the parsed unit id; a missing or
                    // null entry takes the else branch.
                    if ((systemData != null) && systemData.Config.TryGetValue(id, out config) && (config != null))
                    {
                        eUnitType unitTypeCurrent = eUnitType.None;
                        // ConfigCode 1, 2 and 3 map to eVx3004F, eVx3008F and eVx3016F. A failed
                        // response or any other code leaves None.
                        if (config.UnitConfig?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetUnitConfig.ReceiveCmd.eResponseCode.success)
                        {
                            switch (config.UnitConfig.ConfigCode)
                            {
                                case 1:
                                    unitTypeCurrent = eUnitType.eVx3004F;
                                    break;
                                case 2:
                                    unitTypeCurrent = eUnitType.eVx3008F;
                                    break;
                                case 3:
                                    unitTypeCurrent = eUnitType.eVx3016F;
                                    break;
                                default:
                                    unitTypeCurrent = eUnitType.None;
                                    break;
                            }
                        }
                        datum.UnitTypeCurrent = unitTypeCurrent;

                        // RMの現在値は結線数が一致する時のみ更新する
                        List<XDocMan.RmType> rmTypeCurrentList = Enumerable.Repeat(XDocMan.RmType.None, AppConst.RmMax).ToList();
                        // Each list starts at None or 0 on every call, so an RM that is no longer
                        // reported drops back to None instead of keeping an old type.
                        List<int> rmExtCntCurrentList = Enumerable.Repeat(0, AppConst.RmMax).ToList();
                        List<XDocMan.RmType> imTypeCurrentList = Enumerable.Repeat(XDocMan.RmType.None, AppConst.ImCount).ToList();
                        List<int> imExtCntCurrentList = Enumerable.Repeat(0, AppConst.ImCount).ToList();
                        // The RM lists are filled only when the RM response succeeded, the setting
                        // holds a link entry for every RM position, and the reply carries at least
                        // 16 RM entries, since rmOffset + ii reaches into the second half.
                        // Otherwise the default lists are stored as they are.
                        if (config.RmConfig?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eResponseCode.success &&
                            setting.RmConnectLinkList?.Count >= AppConst.RmMax &&
                            config.RmConfig?.RmInfoList?.Count >= 16)
                        {
                            for (int ii = 0; ii < AppConst.RmMax; ii++)
                            {
                                int rmOffset;
                                // rmOffset picks which half of RmInfoList describes position ii:
                                // RmLink1 reads entry ii and RmLink2 reads entry 8 + ii. With
                                // neither link, the first half wins if it reports a type, then the
                                // second half, else the first. For example ii 2 on RmLink2 reads
                                // entry 10.
                                if (setting.RmConnectLinkList[ii] == AppConst.RmLink1)
                                {
                                    rmOffset = 0;
                                }
                                else if (setting.RmConnectLinkList[ii] == AppConst.RmLink2)
                                {
                                    rmOffset = 8;
                                }
                                else if (config.RmConfig.RmInfoList[ii].RmType != MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eRmTypeCode.None)
                                {
                                    rmOffset = 0;
                                }
                                else if (config.RmConfig.RmInfoList[8 + ii].RmType != MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eRmTypeCode.None)
                                {
                                    rmOffset = 8;
                                }
                                else
                                {
                                    rmOffset = 0;
                                }
                                //IM-RMか
                                List<XDocMan.RmType> tmpTypeList;
                                List<int> tmpCntList;
                                int tmpIdx;

                                // Positions ImRangeStart..ImRangeEnd may belong to an isolator. A
                                // non-null XIsolateUnit result sends the value to the IM lists at
                                // index ii - ImRangeStart, so position ImRangeStart fills IM slot
                                // 0 and the matching RM slot stays None.
                                if (ii >= AppConst.ImRangeStart && ii <= AppConst.ImRangeEnd)
                                {
                                    if (null != MelraRel.UtlPage.XDocManMant.Instance.XIsolateUnit(setting.UnitId, ii.ToString()))
                                    {
                                        //IM－RM
                                        tmpTypeList = imTypeCurrentList;
                                        tmpCntList = imExtCntCurrentList;
                                        tmpIdx = ii - AppConst.ImRangeStart;
                                    }
                                    else
                                    {
                                        //通常RM
                                        tmpTypeList = rmTypeCurrentList;
                                        tmpCntList = rmExtCntCurrentList;
                                        tmpIdx = ii;
                                    }
                                }
                                else
                                {
                                    //通常RM
                                    tmpTypeList = rmTypeCurrentList;
                                    tmpCntList = rmExtCntCurrentList;
                                    tmpIdx = ii;
                                }

                                // RM_200SF, RM_300X and RM_500 store both type and external unit
                                // count. VX_3000IM stores only the type, so its count stays 0, and
                                // any other code leaves the slot at None.
                                switch (config.RmConfig.RmInfoList[rmOffset + ii].RmType)
                                {
                                    case MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eRmTypeCode.RM_200SF:
                                        tmpTypeList[tmpIdx] = XDocMan.RmType.RM200SF;
                                        tmpCntList[tmpIdx] = config.RmConfig.RmInfoList[rmOffset + ii].ExternalUnitCount;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eRmTypeCode.RM_300X:
                                        tmpTypeList[tmpIdx] = XDocMan.RmType.RM300X;
                                        tmpCntList[tmpIdx] = config.RmConfig.RmInfoList[rmOffset + ii].ExternalUnitCount;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eRmTypeCode.VX_3000IM:
                                        tmpTypeList[tmpIdx] = XDocMan.RmType.VX3000IM;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd.eRmTypeCode.RM_500:
                                        tmpTypeList[tmpIdx] = XDocMan.RmType.RM500;
                                        tmpCntList[tmpIdx] = config.RmConfig.RmInfoList[rmOffset + ii].ExternalUnitCount;
                                        break;
                                }
                            }
                        }
                        // In this branch all four lists are always assigned, defaults included.
                        datum.RmTypeCurrentList = rmTypeCurrentList;
                        datum.RmExtCntCurrentList = rmExtCntCurrentList;
                        datum.ImTypeCurrentList = imTypeCurrentList;
                        datum.ImExtCntCurrentList = imExtCntCurrentList;

                        // Stays empty when the amp response failed; on success it has exactly four
                        // entries, from AmpType1 to AmpType4 in order.
                        List<XDocMan.AmpType> ampTypeCurrentList = new List<XDocMan.AmpType>();
                        if (config.AmpConfig?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eResponseCode.success)
                        {
                            Func<MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode, XDocMan.AmpType> convert =
                                (type) =>
                                {
                                    // unknown and any code not listed map to None.
                                    switch (type)
                                    {
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_015DA:
                                            return XDocMan.AmpType.amp150W;
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_030DA:
                                            return XDocMan.AmpType.amp300W;
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_050DA:
                                            return XDocMan.AmpType.amp500W;
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_012DA:
                                            return XDocMan.AmpType.amp120W;
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_024DA:
                                            return XDocMan.AmpType.amp240W;
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_036DA:
                                            return XDocMan.AmpType.amp360W;
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_300LO:
                                            return XDocMan.AmpType.amp300LO;
                                        default:
                                        case MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.unknown:
                                            return XDocMan.AmpType.None;
                                    }
                                };
                            ampTypeCurrentList.Add(convert(config.AmpConfig.AmpType1));
                            ampTypeCurrentList.Add(convert(config.AmpConfig.AmpType2));
                            ampTypeCurrentList.Add(convert(config.AmpConfig.AmpType3));
                            ampTypeCurrentList.Add(convert(config.AmpConfig.AmpType4));
                        }
                        datum.AmpTypeCurrentList = ampTypeCurrentList;

                        // PM and CT states come from parsing the raw payload, and each value 1
                        // becomes true while any other becomes false. Take caps the list at MaxPm,
                        // so a shorter state array gives a shorter list. A failed response gives
                        // MaxPm false values.
                        if (config.PmConfig?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                        {
                            MelraRel.Remote.Data.CmdBuilder.GetPmConfig.ModelControl pmConfig =
                                    new MelraRel.Remote.Data.CmdBuilder.GetPmConfig.ModelControl(config.PmConfig.ResponseData.PayloadData);

                            datum.PmCurrentList = pmConfig.State.Take(DataConst.MaxPm).Select(x => x == 1 ? true : false).ToList();
                        }
                        else
                        {
                            datum.PmCurrentList = Enumerable.Repeat(false, DataConst.MaxPm).ToList();
                        }

                        // Same decode as PM, capped at MaxCt.
                        if (config.CtConfig?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                        {
                            MelraRel.Remote.Data.CmdBuilder.GetCtConfig.ModelControl ctConfig =
                                    new MelraRel.Remote.Data.CmdBuilder.GetCtConfig.ModelControl(config.CtConfig.ResponseData.PayloadData);

                            datum.CtCurrentList = ctConfig.State.Take(DataConst.MaxCt).Select(x => x == 1 ? true : false).ToList();
                        }
                        else
                        {
                            datum.CtCurrentList = Enumerable.Repeat(false, DataConst.MaxCt).ToList();
                        }
                    }
                    else
                    {
                        // 現在の配線情報を削除する
                        datum.UnitTypeCurrent = UnitStateConst.eUnitType.None;
                        // These fields become null rather than empty lists, unlike the failure
                        // reset further down, so readers must handle null.
                        datum.RmTypeCurrentList = null;
                        datum.RmExtCntCurrentList = null;
                        datum.ImTypeCurrentList = null;
                        datum.ImExtCntCurrentList = null;
                        datum.AmpTypeCurrentList = null;
                        datum.PmCurrentList = null;
                        datum.CtCurrentList = null;
                    }

                    RemoteUnit.SystemData.FailureData failure;
                    // The failure decode runs only with a non-null snapshot holding an entry for
                    // this id; otherwise the else branch resets every failure field to defaults.
                    if ((systemData != null) && systemData.Failure.TryGetValue(id, out failure) && (failure != null))
                    {
                        datum.FailureCheck = true;

                        // Main failure bytes 0..6 each set one flag when non-zero, and only when
                        // at least seven bytes came back. For example {1,0,0,1,0,0,0} gives
                        // connectError | analogLinkError.
                        SystemErrorState systemErrorState = SystemErrorState.none;
                        if (failure.MainFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateMainFailure.ReceiveCmd.eResponseCode.success)
                        {
                            if (failure.MainFailure.State.Length >= 7)
                            {
                                if (failure.MainFailure.State[0] != 0) systemErrorState |= SystemErrorState.connectError;
                                if (failure.MainFailure.State[1] != 0) systemErrorState |= SystemErrorState.unitInnerError;
                                if (failure.MainFailure.State[2] != 0) systemErrorState |= SystemErrorState.unitError;
                                if (failure.MainFailure.State[3] != 0) systemErrorState |= SystemErrorState.analogLinkError;
                                if (failure.MainFailure.State[4] != 0) systemErrorState |= SystemErrorState.lanConnector1Error;
                                if (failure.MainFailure.State[5] != 0) systemErrorState |= SystemErrorState.lanConnector2Error;
                                if (failure.MainFailure.State[6] != 0) systemErrorState |= SystemErrorState.unitPowerError;
                            }
                            // DataFailure is read here only when present, like the check a few
                            // lines below.
                            if (failure.DataFailure != null && failure.DataFailure.State != 0) systemErrorState |= SystemErrorState.settingDataError;
                        }
                        // settingDataError is only considered inside the main-failure success
                        // branch, so a failed main response reports none even if a data failure is
                        // present.
                        datum.SystemErrorState = systemErrorState;

                        // Event Kind 0 yields chime numbers and Kind 1 syllable numbers, and other
                        // kinds are ignored. The sets drop duplicates, and a failed response gives
                        // empty sets.
                        IEnumerable<int> chimeErrorStateList = Enumerable.Empty<int>();
                        IEnumerable<int> syllableErrorStateList = Enumerable.Empty<int>();
                        if (failure.DataFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateDataFailure.ReceiveCmd.eResponseCode.success)
                        {
                            chimeErrorStateList = failure.DataFailure.Ev.Where(ev => ev.Kind == 0).Select(ev => (int)ev.No);
                            syllableErrorStateList = failure.DataFailure.Ev.Where(ev => ev.Kind == 1).Select(ev => (int)ev.No);
                        }
                        datum.ChimeErrorStateList = new HashSet<int>(chimeErrorStateList);
                        datum.SyllableErrorStateList = new HashSet<int>(syllableErrorStateList);

                        // One slot per control input; each non-zero term byte marks the slot at
                        // the same position as error, and zero bytes leave none.
                        List<ControlInputErrorState> controlInputErrorStateList = Enumerable.Repeat(ControlInputErrorState.none, AppConst.CInMax).ToList();
                        if (failure.TermFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateTermFailure.ReceiveCmd.eResponseCode.success)
                        {
                            for (int ii = 0, len = failure.TermFailure.State.Length; ii < len; ii++)
                            {
                                if (failure.TermFailure.State[ii] != 0)
                                {
                                    controlInputErrorStateList[ii] = ControlInputErrorState.error;
                                }
                            }
                        }
                        datum.ControlInputErrorStateList = controlInputErrorStateList;

                        // Needs at least four line bytes: byte 0 is the STB input, bytes 1 and 2
                        // the two external inputs, byte 3 the SV amp.
                        List<ExternalInputErrorState> externalInputErrorStateList = Enumerable.Repeat(ExternalInputErrorState.none, 2).ToList();
                        // When this check fails, StbInputErrorState, ExternalInputErrorStateList
                        // and SvAmpErrorState are not assigned and keep their earlier values.
                        if (failure.LineFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateLineFailure.ReceiveCmd.eResponseCode.success && failure.LineFailure.State.Length >= 4)
                        {
                            StbInputErrorState stbInputErrorState = StbInputErrorState.none;
                            if (failure.LineFailure.State[0] != 0)
                            {
                                stbInputErrorState = StbInputErrorState.connectError;
                            }
                            datum.StbInputErrorState = stbInputErrorState;

                            if (failure.LineFailure.State[1] != 0)
                            {
                                externalInputErrorStateList[0] = ExternalInputErrorState.connectError;
                            }
                            if (failure.LineFailure.State[2] != 0)
                            {
                                externalInputErrorStateList[1] = ExternalInputErrorState.connectError;
                            }
                            datum.ExternalInputErrorStateList = externalInputErrorStateList;

                            SvAmpErrorState svAmpErrorState = SvAmpErrorState.none;
                            if (failure.LineFailure.State[3] != 0)
                            {
                                svAmpErrorState = SvAmpErrorState.connectError;
                            }
                            datum.SvAmpErrorState = svAmpErrorState;
                        }

                        // Needs at least five bytes. Bytes 0, 2, 3 and 4 each set a flag, and byte
                        // 1 is not read.
                        DsErrorState dsErrorState = DsErrorState.none;
                        if (failure.DsFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateDsFailure.ReceiveCmd.eResponseCode.success && failure.DsFailure.State.Length >= 5)
                        {
                            if (failure.DsFailure.State[0] != 0) dsErrorState |= DsErrorState.dsLinkConnectorError;
                            if (failure.DsFailure.State[2] != 0) dsErrorState |= DsErrorState.dcPowerFailureError;
                            if (failure.DsFailure.State[3] != 0) dsErrorState |= DsErrorState.chargingCircuitError;
                            if (failure.DsFailure.State[4] != 0) dsErrorState |= DsErrorState.abnormalBatteryError;
                        }
                        datum.DsErrorState = dsErrorState;

                        // Four amp slots, where the amp at index ii fills slot ii; an amp whose
                        // state has fewer than eight bytes stays none.
                        List<AmpErrorState> ampErrorStateList = Enumerable.Repeat(AmpErrorState.none, 4).ToList();
                        if (failure.AmpFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateAmpFailure.ReceiveCmd.eResponseCode.success)
                        {
                            for (int ii = 0, ampCountMax = failure.AmpFailure.Amp.Length; ii < ampCountMax; ii++)
                            {
                                byte[] stateList = failure.AmpFailure.Amp[ii].State;
                                // Bytes 0..7 map in order to connect, unit, DC, SV amp, DC fuse,
                                // overheat, fan and operate errors; {0,0,1,0,0,1,0,0} gives
                                // dcError | overHeatError.
                                if (stateList.Length >= 8)
                                {
                                    if (stateList[0] != 0) ampErrorStateList[ii] |= AmpErrorState.connectError;
                                    if (stateList[1] != 0) ampErrorStateList[ii] |= AmpErrorState.unitError;
                                    if (stateList[2] != 0) ampErrorStateList[ii] |= AmpErrorState.dcError;
                                    if (stateList[3] != 0) ampErrorStateList[ii] |= AmpErrorState.svAmpError;
                                    if (stateList[4] != 0) ampErrorStateList[ii] |= AmpErrorState.dcFuseError;
                                    if (stateList[5] != 0) ampErrorStateList[ii] |= AmpErrorState.overHeatError;
                                    if (stateList[6] != 0) ampErrorStateList[ii] |= AmpErrorState.fanError;
                                    if (stateList[7] != 0) ampErrorStateList[ii] |= AmpErrorState.OperateError;
                                }
                            }
                        }
                        datum.AmpErrorStateList = ampErrorStateList;

                        // One slot per zone. Each state code maps to a single SpErrorState, and
                        // codes not listed leave the slot at none.
                        List<SpErrorState> spErrorStateList = Enumerable.Repeat(SpErrorState.none, AppConst.ZoneMax).ToList();
                        if (failure.ZoneFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.eResponseCode.success)
                        {
                            for (int ii = 0, zoneCountMax = failure.ZoneFailure.State.Length; ii < zoneCountMax; ii++)
                            {
                                switch (failure.ZoneFailure.State[ii])
                                {
                                    case MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.SP_NORMAL:
                                        spErrorStateList[ii] = SpErrorState.none;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.SP_SHORT:
                                        spErrorStateList[ii] = SpErrorState.shortCircuitError;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.SP_OPEN:
                                        spErrorStateList[ii] = SpErrorState.openError;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.SP_EARTH:
                                        spErrorStateList[ii] = SpErrorState.earthError;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.SP_FAULT:
                                        spErrorStateList[ii] = SpErrorState.impSettingError;
                                        break;
                                    case MelraRel.Remote.Data.CmdBuilder.GetStateZoneFailure.ReceiveCmd.SP_OPEN_SHORT:
                                        spErrorStateList[ii] = SpErrorState.ShortOpenError;
                                        break;
                                }
                            }
                        }
                        datum.SpErrorStateList = spErrorStateList;

                        // One slot per RM, and entries with fewer than ten bytes stay none. Byte 0
                        // is a connection status matched against one code at a time, while bytes
                        // 1..9 are independent flags combined with OR.
                        List<RmErrorState> rmErrorStateList = Enumerable.Repeat(RmErrorState.none, AppConst.RmMax).ToList();
                        if (failure.RmFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.GetStateRmFailure.ReceiveCmd.eResponseCode.success)
                        {
                            for (int ii = 0, rmCountMax = failure.RmFailure.Rm.Length; ii < rmCountMax; ii++)
                            {
                                byte[] stateList = failure.RmFailure.Rm[ii].State;
                                if (stateList.Length >= 10)
                                {
                                    if (stateList[0] == MelraRel.Remote.Data.CmdBuilder.GetStateRmFailure.ReceiveCmd.RM_CONNECT) rmErrorStateList[ii] |= RmErrorState.none;
                                    else if (stateList[0] == MelraRel.Remote.Data.CmdBuilder.GetStateRmFailure.ReceiveCmd.RM_NON) rmErrorStateList[ii] |= RmErrorState.rmConnectNon;
                                    else if (stateList[0] == MelraRel.Remote.Data.CmdBuilder.GetStateRmFailure.ReceiveCmd.RM_OVER) rmErrorStateList[ii] |= RmErrorState.rmConnectOver;
                                    else if (stateList[0] == MelraRel.Remote.Data.CmdBuilder.GetStateRmFailure.ReceiveCmd.RM_DUPLICATION) rmErrorStateList[ii] |= RmErrorState.rmIdDuplication;
                                    else if (stateList[0] == MelraRel.Remote.Data.CmdBuilder.GetStateRmFailure.ReceiveCmd.RM_ERROR) rmErrorStateList[ii] |= RmErrorState.rmConnectError;

                                    // For example, byte 0 equal to RM_OVER with byte 6 non-zero
                                    // gives rmConnectOver | powerError.
                                    if (stateList[1] != 0) rmErrorStateList[ii] |= RmErrorState.rmStartError;
                                    if (stateList[2] != 0) rmErrorStateList[ii] |= RmErrorState.rmUnitError;
                                    if (stateList[3] != 0) rmErrorStateList[ii] |= RmErrorState.rmNumberError;
                                    if (stateList[4] != 0) rmErrorStateList[ii] |= RmErrorState.micElementError;
                                    if (stateList[5] != 0) rmErrorStateList[ii] |= RmErrorState.micConnectorError;
                                    if (stateList[6] != 0) rmErrorStateList[ii] |= RmErrorState.powerError;
                                    if (stateList[7] != 0) rmErrorStateList[ii] |= RmErrorState.talkSwError;
                                    if (stateList[8] != 0) rmErrorStateList[ii] |= RmErrorState.emergencySwError;
                                    if (stateList[9] != 0) rmErrorStateList[ii] |= RmErrorState.bodyRmAudioError;
                                }
                            }
                        }
                        datum.RmErrorStateList = rmErrorStateList;

                        // One slot per IM. The loop stops at the shorter of the parsed state array
                        // and ImCount, so extra isolators are ignored and missing ones stay none;
                        // null entries are skipped.
                        List<ImErrorState> imErrorStateList = Enumerable.Repeat(ImErrorState.none, AppConst.ImCount).ToList();
                        if (failure.ImFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                        {
                            MelraRel.Remote.Data.CmdBuilder.GetStateIsolatorFailure.ModelControl imfail
                                = new MelraRel.Remote.Data.CmdBuilder.GetStateIsolatorFailure.ModelControl(failure.ImFailure.ResponseData.PayloadData);
                            for (int ii = 0, rmCountMax = Math.Min(imfail?.State?.Length ?? 0, imErrorStateList.Count); ii < rmCountMax; ii++)
                            {
                                var isolator = imfail.State[ii];
                                if (isolator != null)
                                {
                                    // A connect code not listed here adds no flag; the other
                                    // fields below add theirs independently.
                                    switch (isolator.Connect)
                                    {
                                        case MelraRel.Remote.Data.CmdBuilder.GetStateIsolatorFailure.ReceiveCmd.RM_CONNECT:
                                            imErrorStateList[ii] |= ImErrorState.none;
                                            break;
                                        case MelraRel.Remote.Data.CmdBuilder.GetStateIsolatorFailure.ReceiveCmd.RM_NON:
                                            imErrorStateList[ii] |= ImErrorState.imConnectNon;
                                            break;
                                        case MelraRel.Remote.Data.CmdBuilder.GetStateIsolatorFailure.ReceiveCmd.RM_OVER:
                                            imErrorStateList[ii] |= ImErrorState.imConnectOver;
                                            break;
                                        case MelraRel.Remote.Data.CmdBuilder.GetStateIsolatorFailure.ReceiveCmd.RM_DUPLICATION:
                                            imErrorStateList[ii] |= ImErrorState.imIdDuplication;
                                            break;
                                    }
                                    if (isolator.Unit != 0)
                                    {
                                        imErrorStateList[ii] |= ImErrorState.imUnitError;
                                    }
                                    if (isolator.Communication != 0)
                                    {
                                        imErrorStateList[ii] |= ImErrorState.imInternalCommunicationError;
                                    }
                                    if (isolator.Power != 0)
                                    {
                                        imErrorStateList[ii] |= ImErrorState.imInternalPowerError;
                                    }
                                    if (isolator.SPLine != 0)
                                    {
                                        if ((isolator.SPLine & (1 << 0)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine1Error;
                                        }
                                        if ((isolator.SPLine & (1 << 1)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine2Error;
                                        }
                                        if ((isolator.SPLine & (1 << 2)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine3Error;
                                        }
                                        if ((isolator.SPLine & (1 << 3)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine4Error;
                                        }
                                        if ((isolator.SPLine & (1 << 4)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine5Error;
                                        }
                                        if ((isolator.SPLine & (1 << 5)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine6Error;
                                        }
                                        if ((isolator.SPLine & (1 << 6)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine7Error;
                                        }
                                        if ((isolator.SPLine & (1 << 7)) != 0)
                                        {
                                            imErrorStateList[ii] |= ImErrorState.imSpLine8Error;
                                        }
                                    }
                                }
                            }
                        }
                        datum.ImErrorStateList = imErrorStateList;

                        // One slot per PM, bounded like the IM loop by the shorter of the parsed
                        // states and MaxPm.
                        List<PmErrorState> pmErrorStateList = Enumerable.Repeat(PmErrorState.none, DataConst.MaxPm).ToList();
                        if (failure.PmFailure?.ResponseCode == MelraRel.Remote.Data.CmdBuilder.VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                        {
                            MelraRel.Remote.Data.CmdBuilder.GetStatePmFailure.ModelControl pmfail
                                = new MelraRel.Remote.Data.CmdBuilder.GetStatePmFailure.ModelControl(failure.PmFailure.ResponseData.PayloadData);
                            for (int ii = 0, rmMax = Math.Min(pmfail?.State?.Length ?? 0, pmErrorStateList.Count); ii < rmMax; ii++)
                            {
                                var pm = pmfail.State[ii];
                                if (pm != null)
                                {
                                    // Bits 0..6 of PmUnicast map to unicast channels 1..7, and bit
                                    // 7 is not read; for example 0x41 sets pmUnicastCh1Error and
                                    // pmUnicastCh7Error.
                                    if (pm.PmUnicast != 0)
                                    {
                                        if ((pm.PmUnicast & (1 << 0)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh1Error;
                                        }
                                        if ((pm.PmUnicast & (1 << 1)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh2Error;
                                        }
                                        if ((pm.PmUnicast & (1 << 2)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh3Error;
                                        }
                                        if ((pm.PmUnicast & (1 << 3)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh4Error;
                                        }
                                        if ((pm.PmUnicast & (1 << 4)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh5Error;
                                        }
                                        if ((pm.PmUnicast & (1 << 5)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh6Error;
                                        }
                                        if ((pm.PmUnicast & (1 << 6)) != 0)
                                        {
                                            pmErrorStateList[ii] |= PmErrorState.pmUnicastCh7Error;
                                        }
                                    }
                                }
                            }
                        }
                        datum.PmErrorStateList = pmErrorStateList;
                    }
                    else
                    {
                        // With no failure data, each failure field is reset to a sized default
                        // list or none, never null, and FailureCheck false records that no failure
                        // data was applied.
                        datum.FailureCheck = false;
                        datum.SystemErrorState = UnitStateConst.SystemErrorState.none;
                        datum.ChimeErrorStateList = new HashSet<int>();
                        datum.SyllableErrorStateList = new HashSet<int>();
                        datum.ControlInputErrorStateList = Enumerable.Repeat(ControlInputErrorState.none, AppConst.CInMax).ToList();
                        datum.SvAmpErrorState = SvAmpErrorState.none;
                        datum.ExternalInputErrorStateList = Enumerable.Repeat(ExternalInputErrorState.none, 2).ToList();
                        datum.StbInputErrorState = StbInputErrorState.none;
                        datum.DsErrorState = DsErrorState.none;
                        datum.AmpErrorStateList = Enumerable.Repeat(AmpErrorState.none, 4).ToList();
                        datum.SpErrorStateList = Enumerable.Repeat(SpErrorState.none, AppConst.ZoneMax).ToList();
                        datum.RmErrorStateList = Enumerable.Repeat(RmErrorState.none, AppConst.RmMax).ToList();
                        datum.ImErrorStateList = Enumerable.Repeat(ImErrorState.none, AppConst.ImCount).ToList();
                        datum.PmErrorStateList = Enumerable.Repeat(PmErrorState.none, DataConst.MaxPm).ToList();
                    }
                }
                else if (setting.IsExtAudio)
                {
                    // External audio records are offset by VXUnitMax, so id 2 gets Index VXUnitMax
                    // + 2 and cannot equal a VX index in 0..VXUnitMax-1. None of their state
                    // fields are changed here.
                    datum.Index = AppConst.VXUnitMax + id;
                }
            }
        }

        /// <summary>
        /// Asks each non-null record to refresh its language-dependent text; does nothing when the
        /// list is null.
        /// </summary>
        public void reloadUnitStateFaultDataList()
        {
            if (this.UnitStateFaultDataList != null)
            {
                foreach (UnitStateFaultData data in this.UnitStateFaultDataList)
                {
                    if (data != null)
                    {
                        data.UpdateLanguage();
                    }
                }
            }
        }

        /// <summary>
        /// 放送用-レスポンスデータ
        /// </summary>

        public class ResponseBroadcastingResponseData
        {
            /// <summary>
            /// Which properties carry data depends on the constructor used, and the rest stay null,
            /// 0 or the enum default.
            /// </summary>
            public BroadcastDataSource.BroadcastData.InputSourceType SourceType { get; set; }
            public string Id { get; set; }
            public string ChId { get; set; }
            public string RmId { get; set; }
            public BroadcastDataSourceRm.BroadcastDataRm.Mode Mode { get; set; }
            /// <summary>
            /// Set only by the two constructors that take ushort arguments.
            /// </summary>
            public ushort AddrUpper { get; set; }
            public ushort AddrLower { get; set; }
            public string PortNo { get; set; }
            
            /// <summary>
            /// 全CHページ用
            /// </summary>
            /// <param name="sourceType"></param>
            /// <param name="id"></param>
            public ResponseBroadcastingResponseData(BroadcastDataSource.BroadcastData.InputSourceType sourceType, string id)
            {
                // ChId, RmId, Mode, the address values and PortNo stay unset.
                this.SourceType = sourceType;
                this.Id = id;
            }

            /// <summary>
            /// 個別CHページ用
            /// </summary>
            /// <param name="sourceType"></param>
            /// <param name="id"></param>
            /// <param name="chId"></param>
            public ResponseBroadcastingResponseData(BroadcastDataSource.BroadcastData.InputSourceType sourceType, string id, string chId)
            {
                // Same as the two-argument form, with ChId stored as well.
                this.SourceType = sourceType;
                this.Id = id;
                this.ChId = chId;
            }

            /// <summary>
            /// リモート送信元CHページ用
            /// </summary>
            /// <param name="sourceType"></param>
            /// <param name="id"></param>
            /// <param name="rmId"></param>
            /// <param name="mode"></param>
            public ResponseBroadcastingResponseData(BroadcastDataSource.BroadcastData.InputSourceType sourceType, string id, string rmId, BroadcastDataSourceRm.BroadcastDataRm.Mode mode)
            {
                // ChId stays null, and RmId and Mode are stored as given.
                this.SourceType = sourceType;
                this.Id = id;
                this.RmId = rmId;
                this.Mode = mode;
            }

            /// <summary>
            /// マルチキャスト全CHページ用
            /// </summary>
            /// <param name="sourceType"></param>
            /// <param name="addr_upper"></param>
            /// <param name="addr_lower"></param>
            /// <param name="port_no"></param>
            public ResponseBroadcastingResponseData(BroadcastDataSource.BroadcastData.InputSourceType sourceType, ushort addr_upper, ushort addr_lower, string port_no)
            {
                // Id stays null here; only the address values and PortNo are stored besides
                // SourceType.
                this.SourceType = sourceType;
                this.AddrUpper = addr_upper;
                this.AddrLower = addr_lower;
                this.PortNo = port_no;
            }

            /// <summary>
            /// マルチキャスト個別CHページ用
            /// </summary>
            /// <param name="sourceType"></param>
            /// <param name="addr_upper"></param>
            /// <param name="addr_lower"></param>
            public ResponseBroadcastingResponseData(BroadcastDataSource.BroadcastData.InputSourceType sourceType, ushort addr_upper, ushort addr_lower)
            {
                // Same as the four-argument ushort form except that PortNo stays null.
                this.SourceType = sourceType;
                this.AddrUpper = addr_upper;
                this.AddrLower = addr_lower;
            }
        }
    }
}
