/*
 * Builds the view-model tree for the ANC panel: a collection of AncViewModel plus an AdvanceMode
 * flag. Each AncViewModel wraps one AncData and creates one control view model per editable item,
 * all holding that same AncData, so an edit made through any control lands in that one object.
 */
using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// ANCパネルのViewModel
    /// </summary>
    public class AncPanelViewModel : ViewModelBase
    {
        private bool _AdvanceMode;

        public ObservableCollection<AncViewModel> Anc { get; private set; } = new ObservableCollection<AncViewModel>();

        /// <summary>
        /// 詳細設定モード（Ctrl+Shift+Aで切替え）
        /// </summary>
        public bool AdvanceMode
        {
            get { return _AdvanceMode; }
            // Unlike the data setters, this raises PropertyChanged on every assignment, even when
            // the value is unchanged.
            set { _AdvanceMode = value; OnPropertyChanged("AdvanceMode"); }
        }
    }

    /// <summary>
    /// ANC1件分のViewModel
    /// </summary>
    public class AncViewModel : DataViewModelBase
    {
        /// <summary>
        /// The six numeric items get AncValueCtrlViewModel and the two menu-index items get
        /// AncMenuCtrlViewModel. The AncValueParam argument tells each control which property it
        /// edits.
        /// </summary>
        public AncViewModel(AncData objData)
            : base(objData)
        {
            MaxLevelModel = new AncValueCtrlViewModel(objData, AncValueParam.MaxLevel);
            MinLevelModel = new AncValueCtrlViewModel(objData, AncValueParam.MinLevel);
            AdjustZeroModel = new AncValueCtrlViewModel(objData, AncValueParam.AdjustZero);
            Freq1Model = new AncValueCtrlViewModel(objData, AncValueParam.Freq1);
            Freq2Model = new AncValueCtrlViewModel(objData, AncValueParam.Freq2);
            Freq3Model = new AncValueCtrlViewModel(objData, AncValueParam.Freq3);
            GainRatioModel = new AncMenuCtrlViewModel(objData, AncValueParam.GainRatio);
            SampleTimeModel = new AncMenuCtrlViewModel(objData, AncValueParam.SampleTime);
        }

        /// <summary>
        /// The as-cast gives null if _data is not an AncData. The constructor accepts only AncData,
        /// so this matches whatever was passed in.
        /// </summary>
        public AncData ActiveDataObj { get { return _data as AncData; } }

        /// <summary>各項目のコントロールViewModel</summary>
        public AncValueCtrlViewModel MaxLevelModel { get; private set; }
        public AncValueCtrlViewModel MinLevelModel { get; private set; }
        public AncValueCtrlViewModel AdjustZeroModel { get; private set; }
        public AncValueCtrlViewModel Freq1Model { get; private set; }
        public AncValueCtrlViewModel Freq2Model { get; private set; }
        public AncValueCtrlViewModel Freq3Model { get; private set; }
        public AncMenuCtrlViewModel GainRatioModel { get; private set; }
        public AncMenuCtrlViewModel SampleTimeModel { get; private set; }
    }
}
