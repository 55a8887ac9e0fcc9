/*
 * VoxPanelViewModel keeps one VoxViewModel per VOX entry. Each VoxViewModel exposes its VoxData to
 * combo boxes: three caller-filled lists of display name and value pairs, plus Selected*
 * properties that read and write the data's RelatedCO, OutputKind and Output as int. When the data
 * reports one of those names changed, the override raises the matching Selected* name, so a
 * selection follows changes made anywhere.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ClassLibrary
{
    /// <summary>
    /// VOXパネルのViewModel
    /// </summary>
    public class VoxPanelViewModel
    {
        public ObservableCollection<VoxViewModel> Vox { get; private set; } = new ObservableCollection<VoxViewModel>();
    }

    /// <summary>
    /// VOX1件分のViewModel。選択肢の一覧（表示名, 値）は呼び出し側が作る
    /// </summary>
    public class VoxViewModel : DataViewModelBase
    {
        /// <summary>
        /// 出力種別（VoxData.OutputKind）
        /// </summary>
        public const int OutputPattern = 0;
        /// <summary>
        /// These match the values stored in VoxData.OutputKind.
        /// </summary>
        public const int OutputZone = 1;
        public const int OutputNone = 2;

        public VoxViewModel(VoxData objData)
            : base(objData)
        {
        }

        /// <summary>
        /// Returns null when the data object is not a VoxData.
        /// </summary>
        public VoxData ActiveDataObj { get { return _data as VoxData; } }

        public ObservableCollection<Tuple<string, int>> VoxRelatedCOList { get; private set; } = new ObservableCollection<Tuple<string, int>>();

        public ObservableCollection<Tuple<string, int>> VoxOutputKindList { get; private set; } = new ObservableCollection<Tuple<string, int>>();

        public ObservableCollection<Tuple<string, int>> VoxOutputList { get; private set; } = new ObservableCollection<Tuple<string, int>>();

        public int SelectedVoxRelatedCO
        {
            get { return ActiveDataObj.RelatedCO; }
            // The casts narrow int without a range check. Unless checked arithmetic is on, an
            // out-of-range value wraps: 70000 stored as ushort Output becomes 4464.
            set { ActiveDataObj.RelatedCO = (short)value; }
        }

        public int SelectedVoxOutputKind
        {
            get { return ActiveDataObj.OutputKind; }
            set { ActiveDataObj.OutputKind = (byte)value; }
        }

        public int SelectedVoxOutput
        {
            get { return ActiveDataObj.Output; }
            set { ActiveDataObj.Output = (ushort)value; }
        }

        public override void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.DataModel_NotifyPropertyChanged(sender, e);
            // The data's property names differ from the bound ones, so each is mapped here. Other
            // names get only the base handling.
            switch (e.PropertyName)
            {
                case "RelatedCO":
                    OnPropertyChanged("SelectedVoxRelatedCO");
                    break;
                case "OutputKind":
                    OnPropertyChanged("SelectedVoxOutputKind");
                    break;
                case "Output":
                    OnPropertyChanged("SelectedVoxOutput");
                    break;
            }
        }
    }
}
