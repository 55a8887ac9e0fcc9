/*========================================*/
/* namesapce */
/*----------------------------------------*/
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using MelraRel.SettingPage;

/*----------------------------------------*/

/*========================================*/

namespace MelraRel
{
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, INotifyPropertyChanged
    {
        //----------------------------------------
        #region 静的メソッド（主に XML←→BIN の変換）
        // XmlToBin ではすでに入っているデータが消えてしまうので、
        // 全設定取り込み時に代替メソッドを使用する
        private static void AddXmlFromBin(XDocument doc, DataClass.VXD vxd)
        {
            // ForWork with a null vxd wraps this same XDocument without copying it, so every
            // section the doc_man helpers return below is edited in place in the caller's
            // document.
            var doc_man = ForWork(doc, null);
            bool is_create;
            // NetworkArea
            XElement setting = null;
            // NetworkArea elements are replaced only when the binary data has any. An empty set
            // leaves the existing XML untouched, whereas the Unit PM/CT and Pattern sections below
            // are always cleared and rebuilt.
            if (vxd.NetworkArea.Any())
            {
                setting = doc_man.InitNetworkAreaConfig(out is_create);
                // Old entries are removed before the new ones are added, so a repeated import does
                // not duplicate them. Entries with IsSave false are dropped, and ordering by Key
                // keeps the output order stable.
                setting.Elements("NetworkArea").Remove();
                setting.Add(
                    vxd.NetworkArea.Values
                        .Where(x => x.IsSave)
                        .OrderBy(x => x.Key)
                        .SelectMany(x => x.ToXml(true))
                );
            }
            // Unit
            setting = doc_man.InitUnitConfig(out is_create);
            // PM
            setting.Elements("VX-3000Unit").SelectMany(x => x.Elements("VX-3000PM")).Remove();
            // All PM elements under every VX-3000Unit were removed on the line above. Each saved
            // PM is then placed under the unit whose ID matches its VxID, passed as a string.
            foreach (var pm in vxd.Pm.Where(x => x.IsSave).OrderBy(x => x.Key))
            {
                doc_man.InitUnitConfig_VX3000Unit(pm.VxID.ToString(), out is_create).Add(pm.ToXml(true));
            }
            // CT
            setting.Elements("VX-3000Unit").SelectMany(x => x.Elements("VX-3000CT")).Remove();
            foreach (var ct in vxd.Ct.Where(x => x.IsSave).OrderBy(x => x.Key))
            {
                // Follows the same placement rule as PM: each CT goes under the VX-3000Unit whose
                // ID is its VxID.
                doc_man.InitUnitConfig_VX3000Unit(ct.VxID.ToString(), out is_create).Add(ct.ToXml(true));
            }
            // Pattern
            setting = doc_man.InitPattern(out is_create);
            // All three pattern kinds are cleared first and then re-added from the dictionaries,
            // filtered on IsSave and ordered by key.
            setting.Elements("EmergencySequence").Remove();
            setting.Elements("EmergencyBroadcastPattern").Remove();
            setting.Elements("FailurePattern").Remove();
            setting.Add(
                        vxd.EmergencySequence
                            .Where(x => x.Value.IsSave)
                            .OrderBy(x => x.Key)
                            .SelectMany(x => x.Value.ToXml(true)));
            setting.Add(
                        vxd.EmergencyBroadcastPattern
                            .Where(x => x.Value.IsSave)
                            .OrderBy(x => x.Key)
                            .SelectMany(x => x.Value.ToXml(true)));
            setting.Add(
                        vxd.FailurePattern
                            .Where(x => x.Value.IsSave)
                            .OrderBy(x => x.Key)
                            .SelectMany(x => x.Value.ToXml(true)));
        }
        #endregion

        //----------------------------------------

        #region メソッド

        #region 外部取得可能データ

        public DataClass.vxd.df0089_VX3000PM aPm(ushort vxId)
        {
            // Checks for a PM already held on the unit first; `?.` lets a missing unit fall
            // through. Only the fallback path via aVx/aPm sets ControlIp, to a default computed
            // from the unit ID, the PM ID and the unit's NetworkAreaID attribute. StringToInt is
            // given DefNetworkAreaID as its fallback, and its result is cast to ushort.
            var ret = Vxd.Vx[vxId]?.Pm;
            if (ret == null)
            {
                ret = Vxd.aVx(vxId)?.aPm();
                if (ret != null)
                {
                    ushort network_area_id = (ushort)StringToInt(XVX3000Unit(vxId.ToString(), "NetworkAreaID"), DataClass.vxd.df0009_VX3000Unit.DefNetworkAreaID);
                    ret.ControlIp = DataClass.vxd.df0089_VX3000PM.GetDefControlIp(vxId, ret.ID, network_area_id);
                }
            }

            return ret;
        }
        public DataClass.vxd.df0086_VX3000CT aCt(ushort vxId, ushort ctId)
        {
            // Mirrors aPm, but it is keyed by ctId as well. The default ControlIp is derived from
            // unit ID, CT ID and the unit's network area.
            var ret = Vxd.Vx[vxId]?.Ct[ctId];
            if (ret == null)
            {
                ret = Vxd.aVx(vxId)?.aCt(ctId);
                if (ret != null)
                {
                    ushort network_area_id = (ushort)StringToInt(XVX3000Unit(vxId.ToString(), "NetworkAreaID"), DataClass.vxd.df0009_VX3000Unit.DefNetworkAreaID);
                    ret.ControlIp = DataClass.vxd.df0086_VX3000CT.GetDefControlIp(vxId, ctId, network_area_id);
                }
            }
            return ret;
        }
        #endregion

        public static XDocMan Instance
        {
            // Creates the shared manager lazily on first access and returns the same object
            // afterwards.
            get { if (inst == null) { inst = new XDocMan(); } return inst; }
        }

        //-------------------------

        public static bool IsUserCancel(Exception e)
        {
            // A cancel counts as a user cancel only if the exception type matches and its message
            // is exactly LoadCancelSig. Any other OperationCanceledException returns false.
            return e is OperationCanceledException && e.Message == LoadCancelSig;
        }
        public static void ThrowUserCancelledRequested()
        {
            throw new OperationCanceledException(LoadCancelSig);
        }

        //-------------------------

        #region プロパティ
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only from raisePropertyChanged when the property name is the empty string.
        /// </summary>
        public event PropertyChangedEventHandler PropertyReseted;
        public static event PropertyChangedEventHandler StaticPropertyChanged;
        public static void NotifyStaticPropertyChanged(string property)
        {
            // The sender is null because the event is static.
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(property));
        }

        //保持しているXmlModifiedCounterが他とは違う
        static public XDocMan Temp
        {
            get
            {
                // Temp is a working copy of Instance that lives until TempReset clears it. Edits
                // made through it do not reach Instance unless TempReset(true) is called.
                if (clone_ == null)
                {
                    clone_ = Instance.Copy();
                }
                return clone_;
            }
        }

        /// <summary>
        /// With replace, commits the Temp copy's document, binary data, unmeasured channels and amp
        /// flag into Instance. Without replace, or with no copy, it only discards the copy.
        /// </summary>
        static public void TempReset(bool replace = false)
        {
            if (replace && clone_ != null)
            {
                // Instance keeps its own counters rather than the copy's. The IsModified
                // assignment at the end then bumps XmlModifiedCounter, for example from 5 to 6, so
                // ModifiedCounter still changes.
                ulong xmlCounter = Instance.XmlModifiedCounter;
                // The clone's XDocument object itself is handed over. Dropping clone_ at the end
                // leaves Instance as its only owner.
                Instance.doc = clone_.Xdoc;
                Instance.XmlModifiedCounter = xmlCounter;

                var counter = Instance.Vxd.ModifiedCounter;
                Instance.Vxd = clone_.Vxd;
                Instance.Vxd.ModifiedCounter = counter;

                Instance.UnmeasuredAncCh = clone_.UnmeasuredAncCh;
                // Recomputes the amp flag on the clone's document, which Instance now holds,
                // before the value is copied across.
                clone_.updateAmpEnable();
                Instance.IsAmpSettingEnable = clone_.IsAmpSettingEnable;
                Instance.IsModified = true;
            }
            clone_ = null;
        }
        public XDocMan Copy()
        {
            XDocMan ret = new XDocMan();
            // The source is always Instance, not this object.
            ret.CopyFrom(Instance);
            return ret;
        }

        public void CopyFrom(XDocMan src)
        {
            // The XDocument copy constructor deep-copies the tree, so edits to the copy do not
            // touch the source. A null source document yields an empty document.
            this.doc = (src.doc != null) ? new XDocument(src.doc) : new XDocument();
            // The binary data is copied from Instance even when src is a different manager.
            this.Vxd_.Copy(Instance.Vxd);

            this._isAmpEnable = src._isAmpEnable;
            this.isModified = src.isModified;
            this.XmlModifiedCounter_ = src.XmlModifiedCounter_;
            this.set_count = src.set_count;
            // Copies the dictionary but not the HashSet values, so the sets are shared with src.
            // UnmeasuredAncChHelper adds to existing sets, so an addition through one manager
            // shows up in the other.
            this.UnmeasuredAncCh = new Dictionary<int, HashSet<int>>(src.UnmeasuredAncCh);
            // clone_ is static, so any copy operation drops the current Temp copy. The Temp getter
            // assigns clone_ only after Copy returns.
            clone_ = null;
        }

        public XDocument Xdoc { get { return doc; } }

        public bool IsModified
        {
            // The document counts as modified if either the XML side or the binary Vxd side is
            // flagged.
            get { return this.isModified || Vxd.IsModified; }
            set
            {
                // Every assignment bumps the counter, including setting false. SetDoc's reset
                // therefore also changes ModifiedCounter.
                ++this.XmlModifiedCounter; ;
                this.isModified = value;
                Vxd.IsModified = value;
                // The mismatch check runs only for the shared Instance, not for Temp or work
                // copies.
                if (Instance == this)
                {
                    MissmatchChecker.Instance.Check(SettingPage.InvalidSetting.InvalidType.VXD);
                }
            }
        }

        public ulong XmlModifiedCounter
        {
            get { return this.XmlModifiedCounter_; }
            set { this.XmlModifiedCounter_ = value; }
        }

        /// <summary>
        /// The combined change count of XML and binary data: 3 XML edits plus 4 Vxd edits gives 7.
        /// A change on either side raises it.
        /// </summary>
        public ulong ModifiedCounter { get { return XmlModifiedCounter + Vxd.ModifiedCounter; } }

        //-------------------------
        #region IDE から設定できないプロパティ

        public bool IsValid
        {
            get
            {
                // Any missing element or attribute along the chain yields null, which counts as
                // valid. Only the literal "0" marks the document invalid.
                string valid = this.Xdoc
                        ?.Element("VX3000System")
                        ?.Element("Dummy")
                        ?.Attribute("IsValid")
                        ?.Value;

                return valid != "0";
            }
            set
            {
                var system_node = this.Xdoc?.Element("VX3000System");

                // Without a VX3000System root the set is ignored, and no change notification is
                // raised.
                if (system_node == null)
                { return; }

                var dummy_node = system_node.Element("Dummy");

                if (dummy_node == null)
                {
                    system_node.Add((dummy_node = new XElement("Dummy")));
                }

                // Passing null removes the attribute, so setting true clears the flag instead of
                // writing a value.
                dummy_node.SetAttributeValue("IsValid", value ? null : 0.ToString());

                // Drops the Dummy element once it has no attributes, so a valid document carries
                // no Dummy element.
                if (!dummy_node.Attributes().Any())
                {
                    dummy_node.Remove();
                }

                RaisePropertyChanged("IsValid");
            }
        }

        #endregion
        //-------------------------

        #region IDE から設定できるプロパティ（そのまま使える変数と、変換が必要な物）

        public bool IsFailureEnable
        {
            get { return GetAttr("//VX3000System/SystemPreset/Failure", "DetectEnable") == AppConst.Use; }
            set
            {
                SetAttr("//VX3000System/SystemPreset/Failure", "DetectEnable", (value) ? AppConst.Use : AppConst.UnUse);
                RaisePropertyChanged("IsFailureEnable");
            }
        }
        public bool IsFailureHold
        {
            // True means manual restoration. Any stored value other than the manual constant,
            // including a missing one, reads as false.
            get { return GetAttr("//VX3000System/SystemPreset/Failure", "AutoRestoration") == AppConst.AutoRestoration_Manual; }
            set
            {
                SetAttr("//VX3000System/SystemPreset/Failure", "AutoRestoration", (value) ? AppConst.AutoRestoration_Manual : AppConst.AutoRestoration_Auto);
                RaisePropertyChanged("IsFailureHold");
            }
        }

        // UI で設定できるようにしたので DZUnit 以外は設定項目としては廃止になった
        // が、DZUnit の設定があるので XML 消滅させると設定値が失われてしまう
        public bool IsSleepModeEnable
        {
            get
            {
                // Reads and writes through Instance, so on Temp or a work copy this property
                // reflects the shared manager.
                return (Instance.XGeneralBroadcast("SleepMode") == AppConst.Use);
            }
            set
            {
                // The XML is written and marked modified only on a real change, but the
                // notification is raised either way.
                if (value != IsSleepModeEnable)
                {
                    Instance.InitGeneral_Broadcast(out _)
                    .SetAttributeValue("SleepMode", (value) ? AppConst.Use : AppConst.UnUse);
                    Instance.IsModified = true;
                }
                RaisePropertyChanged("IsSleepModeEnable");
            }
        }

        public bool IsEmergencyEnable
        {
            get { return GetAttr("//VX3000System/SystemPreset/Emergecy_Broadcast", "BroadcastEnable") == AppConst.Use; }
            set
            {
                SetAttr("//VX3000System/SystemPreset/Emergecy_Broadcast", "BroadcastEnable", (value) ? AppConst.Use : AppConst.UnUse);
                RaisePropertyChanged("IsEmergencyEnable");
            }
        }

        public bool IsNetworkAreaEnable
        {
            get { return XSystemPreset("NetworkAreaUsed") == AppConst.Use; }
            set
            {
                XSystemPreset().SetAttributeValue("NetworkAreaUsed", (value) ? AppConst.Use : AppConst.UnUse);

                // When disabling, each unit with a non-default area has its network config reset
                // from its old area ID to the default. This must run before the loop below
                // overwrites NetworkAreaID.
                if (!value)
                {
                    foreach (var unit in this.XVX3000Unit())
                    {
                        var unit_id = unit.Attribute("ID")?.Value;
                        var net_id = unit.Attribute("NetworkAreaID")?.Value;
                        if (unit_id != null
                            && net_id != null
                            && !net_id.Equals(AppConst.DefNetworkArea))
                        {
                            ResetNetworkConfig(unit_id, net_id, AppConst.DefNetworkArea);
                        }
                    }
                }

                // Runs for both true and false, so every unit ends up on the default network area
                // whenever this property is set.
                foreach (var vx in this.XVX3000Unit().Where(x => x.Attribute("NetworkAreaID")?.Value != AppConst.DefNetworkArea))
                {
                    vx.SetAttributeValue("NetworkAreaID", AppConst.DefNetworkArea);
                }

                // Analog inputs whose AngalToAngalMix is Use get ForUnicast set back to its
                // default. Like the area reset, this applies on every set.
                foreach (var pm in Vxd.Pm.SelectMany(x => x.AudioInput.Values.Where(z => z.AngalToAngalMix == AppConst.Use).Select(y => y.AnalogInput)))
                {
                    pm.ForUnicast = DataClass.vxd.df008B_AnalogInput.DefForUnicast;
                }

                foreach(var na in Vxd.NetworkArea.Values)
                {
                    na.Initialize();
                }


                RaisePropertyChanged("IsNetworkAreaEnable");
                // NetworkViewMode on the application context is notified too, since it depends on
                // this setting.
                ApplicationContext.Instance.RaisePropertyChanged("NetworkViewMode");
            }
        }

        public bool IsAmpSettingEnable
        {
            get { return _isAmpEnable; }
            set
            {
                _isAmpEnable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 予備アンプ設定ができるか
        /// </summary>
        public void updateAmpEnable()
        { 
            // True when some VX-3008 unit that is its own extended parent (ID equals
            // ExtendedParentID) has at least two DAUnit children whose ID is not StandbyAmpID. For
            // example, three DAUnits with one standby leaves two, which gives true.
            IsAmpSettingEnable = this.Xdoc != null &&
                                 this.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@Model='" + AppConst.VXModel_3008 + "' and @ID=@ExtendedParentID]").Any(
                                     vx => vx.XPathSelectElements("./DAUnit[@ID!='" + AppConst.StandbyAmpID + "']").Count() >= 2);
        }

        //-------------------------

        public bool IsEvSourceSettingEnable
        {
            // Checks Instance rather than this.
            get { return Instance.IsExist("//VX3000System/SystemPreset/EVSetting/SyllableData"); }
        }

        public bool IsEventSettingEnable
        {
            get
            {
                //VX-3000Unit 及び ExtNetworkUnit が、ひとつでも存在する場合
                return IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")
                        || IsExist("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit");
            }
            // 機器登録や削除をした場合、こちらのプロパティは XDocMan から離れているのに、
            // 機器登録削除しなくても MainWindow 上で登録気機器の登録は変わるので、
            // event 設定の項目によっては MVVM カタログが読み込まれない場合があるので一応更新する
            set
            {
                // The value is ignored. Assigning only re-raises notifications for this property
                // and IsRemoConExist.
                RaisePropertyChanged("IsEventSettingEnable");
                RaisePropertyChanged("IsRemoConExist");
            }
        }

        public bool IsRemoConExist
        {
            // XPath 1.0 compares @ID numerically with < and >=, so only units with IDs from 0 up
            // to VXUnitMax − 1 are checked for an RMUnit child.
            get { return IsExist(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID>='0' and @ID<'{0}']/RMUnit", AppConst.VXUnitMax)); }
            set { RaisePropertyChanged("IsRemoConExist"); }
        }

        /// <summary>
        /// 音質調整設定へ行くのに、変更要求質調整が必要。
        /// 音質調整が何もない場合は音質調整設定の設定はしない
        /// </summary>
        public bool IsSoundQualityAdjustEnable
        {
            get
            {
                bool enable = false;
                // The callback only records that at least one channel was reported. Later sources
                // are queried only while nothing has been found.
                Func<string, int, bool> anyFunc = (string x, int y) => { enable = true; return false; };
                SoundAdjInput.DataSource.GetChannels(anyFunc);
                if (!enable) SoundAdjOutput.DataSource.GetChannels(anyFunc);
                if (!enable) SoundAdjAnc.DataSource.GetChannels(anyFunc);
                return enable;
            }
        }


        #endregion
        //-------------------------

        #region INotifyPropertyChanged
        public void UnmeasuredAncChHelper(int unitId, int ancCh, bool propertyChanged = true)
        {
            HashSet<int> set;
            // A key mapped to a null set is treated like a missing key and gets a new set. A
            // repeated ancCh is absorbed by the HashSet.
            if (UnmeasuredAncCh.TryGetValue(unitId, out set) && set != null)
            {
                set.Add(ancCh);
            }
            else
            {
                UnmeasuredAncCh[unitId] = new HashSet<int> { { ancCh } };
            }
            // Passing false lets a caller add several channels and raise a single notification
            // afterwards.
            if (propertyChanged)
            {
                RaisePropertyChanged("UnmeasuredAncCh");
            }
        }
        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CheckAccess is true on the dispatcher thread that owns this object. Other threads
            // are marshalled with a synchronous Invoke, which blocks the caller until the handlers
            // finish.
            if (CheckAccess())
            {
                raisePropertyChanged(propertyName);
            }
            else
            {
                Dispatcher.Invoke(() => { raisePropertyChanged(propertyName); });
            }
        }

        protected virtual void raisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // An empty name means "all properties changed". It also clears the unmeasured channel
            // map and raises PropertyReseted. A null name does not.
            if (propertyName == "")
            {
                UnmeasuredAncCh.Clear();
                PropertyReseted?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        //-------------------------

        #region 独自メソッド

        public void Initialize(string pwrsply, uint vx3004f, uint vx3008f, uint vx3016f, bool update)
        {
            // Builds a fresh document from the given options. The temp data folder is always
            // cleared, and update controls whether UpdateData runs.
            this.SetInitializedDoc(GetInitializedDoc(pwrsply, vx3004f, vx3008f, vx3016f), true, update);
        }
        /// <summary>
        /// 取り込んだドキュメントと、バイナリデータの設定
        /// </summary>
        public void SetInitializedDoc(XDocument xdoc, bool tempClear, bool update, DataClass.VXD vxd = null)
        {
            // Skips the mode prompt because modeCheck is false. The file path is then cleared, so
            // the document is no longer tied to a file.
            SetDoc(xdoc, false, vxd);
            PathManager.Instance.Vx3FilePath = string.Empty;
            if (tempClear)
            {
                PathManager.DirectoryDelete(PathManager.TempSystemDataFolder, true);
            }
            // Clears Sound on Instance even when this method runs on another manager.
            Instance.Sound.Clear();
            if (update)
            {
                UpdateData();
            }
        }

        /// <summary>
        /// 必ず XDocMan.Instance に設定すること。
        /// または静的プロパティ　XDocMan.Instance のドキュメントを設定
        /// </summary>
        public void SetDoc(XDocument xdoc, bool modeCheck, VXD vxd)
        {
            bool isModeChangeRequest = false;
            SettingMode mode = 0;
            //上書き許可確認が必要な場合
            if (modeCheck)
            {
                // The mode comes from SimpleSettingMode. A missing value, an unparsable one or an
                // undefined number (Enum.TryParse accepts numeric strings) falls back to Normal.
                if (! Enum.TryParse(xdoc?.Element("VX3000System")?.Element("SystemPreset")?.Attribute("SimpleSettingMode")?.Value, out mode) || ! Enum.IsDefined(typeof(SettingMode), mode))
                {
                    mode = SettingMode.Normal;
                }
                // The user is asked only when the file's mode differs from the current one.
                if (mode != PcDataSetting.Instance.SettingMode)
                {
                    string modeName;

                    // For the AdvancedEndUser (a non-installer), a Simple-mode file is loaded as Normal. The message names
                    // both modes.
                    if (Helper.UserLogonManager.Ins.User == Helper.LogonUsers.AdvancedEndUser && mode == SettingMode.Simple)
                    {
                        modeName = String.Format( ResourceServiceLib.Properties.Resources.Message_Vxd_ModeDifference
                                        ,  ResourceServiceLib.Properties.Resources.UiModeMenu_Simple
                                        ,  ResourceServiceLib.Properties.Resources.UiModeMenu_Normal);
                        mode = SettingMode.Normal;
                    }
                    else 
                    {
                        modeName = mode == SettingMode.Simple ? ResourceServiceLib.Properties.Resources.UiModeMenu_Simple : ResourceServiceLib.Properties.Resources.UiModeMenu_Normal;
                        modeName = String.Format( ResourceServiceLib.Properties.Resources.Message_Vxd_ModeDifference, modeName, modeName);
                    }
                    if (System.Windows.MessageBox.Show(modeName, ApplicationContext.Instance.ApplicationName, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk) == System.Windows.MessageBoxResult.Yes)
                    {
                        isModeChangeRequest = true;
                    } else
                    {
                        // Answering No throws the user-cancel exception before doc is assigned, so
                        // the current document and data stay unchanged.
                        ThrowUserCancelledRequested();
                    }
                }
            }
            // The document is assigned first, because XmlToBin converts from doc into the existing
            // Vxd_. A supplied vxd replaces the binary data instead.
            doc = xdoc;
            if (vxd == null)
            {
                XmlToBin(doc, Vxd_);
            }
            else
            {
                Vxd = vxd;
            }
            if (isModeChangeRequest)
            {
                // The mode switch happens only after the new document and data are in place.
                ApplicationContext.Instance.ChangeSettingMode(mode, false);
            } 
            // Clears both modified flags. The counter still increments.
            IsModified = false;
            // Normalization runs after the modified reset.
            DoNormalization(true);
            RaisePropertyChanged("IsValid");
        }

        /// <summary>
        /// 作業用
        /// </summary>
        public static XDocMan ForWork(XDocument xdoc, VXD vxd)
        {
            // The given XDocument is shared, not copied, so changes made through the work manager
            // land in the caller's document. AddXmlFromBin relies on this.
            XDocMan ret = new XDocMan() { doc = xdoc };
            if (vxd == null)
            {
                // Without supplied binary data, the work manager's Vxd_ is filled from the
                // document.
                XmlToBin(ret.doc, ret.Vxd_);
            }
            else
            {
                ret.Vxd = vxd;
            }
            return ret;
        }
        #endregion


        #endregion
        #endregion
    }
}
