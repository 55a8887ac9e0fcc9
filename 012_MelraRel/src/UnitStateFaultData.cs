/*
 * Holds one unit's current configuration (unit type, device type lists, terminal counts, presence
 * flags) and its fault states as properties that raise PropertyChanged when replaced. Every setter
 * goes through the private Set, which compares the old and new value with object.Equals, stores
 * the new one and then raises a notification named after the calling property. Collections are
 * compared by reference, so a view is told of a change only when a new list or set is assigned,
 * not when an existing one is edited in place. UpdateLanguage raises a separate Language
 * notification and changes no value.
 */
using System.Collections.Generic;
using static MelraRel.UnitStateConst;

namespace MelraRel
{
    /// <summary>
    /// <para>ユニット毎の現在の構成と故障状態を保持するクラス</para>
    /// UnitStateDataManager.updateUnitStateFaultDataList fills it from the unit's replies; the
    /// status views listen to PropertyChanged.
    /// </summary>
    public class UnitStateFaultData : NotifyPropertyChangedWrapper
    {
        /// <summary>表示言語変更時の通知名</summary>
        public const string PropertyNameLanguage = "Language";

        /// <summary>
        /// Stays null until assigned; XDocManMant.getAmpSettingIndex reads it through
        /// faultData?.SettingUnit?, so a null here gives -1 there rather than an exception.
        /// </summary>
        private SettingUnit _settingUnit;
        private int _index;
        /// <summary>
        /// Starts at None, so assigning None first raises nothing, while any other type raises
        /// UnitTypeCurrent.
        /// </summary>
        private eUnitType _unitTypeCurrent = eUnitType.None;
        /// <summary>
        /// This field and the other collection fields below start null, so until a setter assigns
        /// them, readers get null rather than an empty collection.
        /// </summary>
        private List<XDocMan.RmType> _rmTypeCurrentList;
        private List<int> _rmExtCntCurrentList;
        private List<XDocMan.RmType> _imTypeCurrentList;
        private List<int> _imExtCntCurrentList;
        private List<XDocMan.AmpType> _ampTypeCurrentList;
        private List<bool> _pmCurrentList;
        private List<bool> _ctCurrentList;
        private bool _failureCheck;
        private SystemErrorState _systemErrorState;
        /// <summary>
        /// A HashSet keeps each number once, so adding the same chime number twice leaves one
        /// entry.
        /// </summary>
        private HashSet<int> _chimeErrorStateList;
        private HashSet<int> _syllableErrorStateList;
        private List<ControlInputErrorState> _controlInputErrorStateList;
        private List<ExternalInputErrorState> _externalInputErrorStateList;
        private StbInputErrorState _stbInputErrorState;
        private SvAmpErrorState _svAmpErrorState;
        private DsErrorState _dsErrorState;
        private List<AmpErrorState> _ampErrorStateList;
        private List<SpErrorState> _spErrorStateList;
        private List<RmErrorState> _rmErrorStateList;
        private List<ImErrorState> _imErrorStateList;
        private List<PmErrorState> _pmErrorStateList;

        /// <summary>設定ファイル上のユニット</summary>
        public SettingUnit SettingUnit
        {
            get { return _settingUnit; }
            set { Set(ref _settingUnit, value); }
        }
        /// <summary>表示順（VXはユニットID、NXはVXUnitMax+ID）</summary>
        public int Index
        {
            get { return _index; }
            set { Set(ref _index, value); }
        }
        /// <summary>ユニットの現在の種別</summary>
        public eUnitType UnitTypeCurrent
        {
            get { return _unitTypeCurrent; }
            set { Set(ref _unitTypeCurrent, value); }
        }
        /// <summary>リモコン種別/現在リスト</summary>
        public List<XDocMan.RmType> RmTypeCurrentList
        {
            get { return _rmTypeCurrentList; }
            set { Set(ref _rmTypeCurrentList, value); }
        }
        /// <summary>リモコン外部端子数/現在リスト</summary>
        public List<int> RmExtCntCurrentList
        {
            get { return _rmExtCntCurrentList; }
            set { Set(ref _rmExtCntCurrentList, value); }
        }
        /// <summary>アイソレーター種別/現在リスト</summary>
        public List<XDocMan.RmType> ImTypeCurrentList
        {
            get { return _imTypeCurrentList; }
            set { Set(ref _imTypeCurrentList, value); }
        }
        /// <summary>アイソレーター外部端子数/現在リスト</summary>
        public List<int> ImExtCntCurrentList
        {
            get { return _imExtCntCurrentList; }
            set { Set(ref _imExtCntCurrentList, value); }
        }
        /// <summary>アンプ種別/現在リスト</summary>
        public List<XDocMan.AmpType> AmpTypeCurrentList
        {
            get { return _ampTypeCurrentList; }
            set { Set(ref _ampTypeCurrentList, value); }
        }
        /// <summary>PM有無/現在リスト</summary>
        public List<bool> PmCurrentList
        {
            get { return _pmCurrentList; }
            set { Set(ref _pmCurrentList, value); }
        }
        /// <summary>CT有無/現在リスト</summary>
        public List<bool> CtCurrentList
        {
            get { return _ctCurrentList; }
            set { Set(ref _ctCurrentList, value); }
        }
        /// <summary>故障状態を取得済みか</summary>
        public bool FailureCheck
        {
            get { return _failureCheck; }
            set { Set(ref _failureCheck, value); }
        }
        /// <summary>
        /// Whether replacing this raises a notification depends on how SystemErrorState defines
        /// Equals; assigning the same reference again never does.
        /// </summary>
        public SystemErrorState SystemErrorState
        {
            get { return _systemErrorState; }
            set { Set(ref _systemErrorState, value); }
        }
        /// <summary>異常のあるチャイム番号</summary>
        public HashSet<int> ChimeErrorStateList
        {
            // HashSet<int> does not override Equals, so Set compares references: adding to the
            // current set raises nothing, while assigning a new set raises ChimeErrorStateList
            // even when its contents are the same.
            get { return _chimeErrorStateList; }
            set { Set(ref _chimeErrorStateList, value); }
        }
        /// <summary>異常のある音節番号</summary>
        public HashSet<int> SyllableErrorStateList
        {
            get { return _syllableErrorStateList; }
            set { Set(ref _syllableErrorStateList, value); }
        }
        public List<ControlInputErrorState> ControlInputErrorStateList
        {
            get { return _controlInputErrorStateList; }
            set { Set(ref _controlInputErrorStateList, value); }
        }
        public List<ExternalInputErrorState> ExternalInputErrorStateList
        {
            get { return _externalInputErrorStateList; }
            set { Set(ref _externalInputErrorStateList, value); }
        }
        public StbInputErrorState StbInputErrorState
        {
            get { return _stbInputErrorState; }
            set { Set(ref _stbInputErrorState, value); }
        }
        public SvAmpErrorState SvAmpErrorState
        {
            get { return _svAmpErrorState; }
            set { Set(ref _svAmpErrorState, value); }
        }
        public DsErrorState DsErrorState
        {
            get { return _dsErrorState; }
            set { Set(ref _dsErrorState, value); }
        }
        /// <summary>
        /// List&lt;T&gt; is also compared by reference, so the views hear of new amplifier fault
        /// entries only when a new list is assigned here.
        /// </summary>
        public List<AmpErrorState> AmpErrorStateList
        {
            get { return _ampErrorStateList; }
            set { Set(ref _ampErrorStateList, value); }
        }
        public List<SpErrorState> SpErrorStateList
        {
            get { return _spErrorStateList; }
            set { Set(ref _spErrorStateList, value); }
        }
        public List<RmErrorState> RmErrorStateList
        {
            get { return _rmErrorStateList; }
            set { Set(ref _rmErrorStateList, value); }
        }
        public List<ImErrorState> ImErrorStateList
        {
            get { return _imErrorStateList; }
            set { Set(ref _imErrorStateList, value); }
        }
        public List<PmErrorState> PmErrorStateList
        {
            get { return _pmErrorStateList; }
            set { Set(ref _pmErrorStateList, value); }
        }

        /// <summary>
        /// 表示言語変更を通知する（各画面が文言を読み直す）
        /// </summary>
        public void UpdateLanguage()
        {
            // Raised unconditionally, because a change of display language changes no stored value
            // that Set could compare.
            RaisePropertyChanged(PropertyNameLanguage);
        }

        /// <summary>値が変わった時だけ設定して変更を通知する</summary>
        private void Set<T>(ref T member, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // object.Equals treats two nulls as equal and otherwise calls the stored value's
            // Equals; for example, setting Index from 3 to 3 raises nothing, while setting it from
            // 3 to 4 raises "Index".
            if (object.Equals(member, value))
            {
                return;
            }
            // The value is stored before the event is raised, so handlers that read the property
            // inside PropertyChanged see the new value.
            member = value;
            // CallerMemberName fills propertyName with the calling property's name, so the setters
            // pass no name.
            RaisePropertyChanged(propertyName);
        }
    }
}
