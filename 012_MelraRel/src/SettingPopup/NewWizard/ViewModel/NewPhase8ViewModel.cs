/*
 * Drives a wizard page where each remote unit in the model's RmTrees gets a talk control and start
 * and end chimes. The option lists are built once, in the initializers and the constructor.
 * DoTreeChanged runs through the TreeChanged command and again on activation; it re-filters the
 * talk-type and chime views for the selected unit's model, then makes the unit re-raise the bound
 * properties. Leaving the page records which Vx holds the selection and never blocks navigation.
 */
using ClassLibrary;
using DataClass;
using Helper;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    public class NewPhase8ViewModel : NewWizardPageViewModelBase
    {
        #region Static Member(s)

        /// <summary>
        /// Each first item is an offset added to NewRmUnitData.UserChimeID to form the ChimeKind
        /// stored for that user chime; each second item is its display name.
        /// </summary>
        public static readonly Tuple<ushort, string>[] UserChimes = new Tuple<ushort, string>[]
        {
            new Tuple<ushort, string>(0, Resources.DefaultUserChime1),
            new Tuple<ushort, string>(1, Resources.DefaultUserChime2),
            new Tuple<ushort, string>(2, Resources.DefaultUserChime3),
            new Tuple<ushort, string>(3, Resources.DefaultUserChime4)
        };

        #endregion

        #region Property Binding Source

        /// <summary>
        /// Created on first use by the TreeChanged getter and reused after that.
        /// </summary>
        private RelayCommand TreeChanged_;
        public ObservableCollection<KeyValuePair<string, TalkControl>> TalkTypeSource { get; } = new ObservableCollection<KeyValuePair<string, TalkControl>>
        {
            new KeyValuePair<string, TalkControl>(Resources.UiRMCfg_PTT, TalkControl.PTT),
            new KeyValuePair<string, TalkControl>(Resources.UiRMCfg_Lock, TalkControl.Lock)
        };
        public ICommand TreeChanged => TreeChanged_ ?? (TreeChanged_ = new RelayCommand(DoTreeChanged));
        public ObservableCollection<KeyValuePair<string, ChimeKind>> ChimeSource { get; } = new ObservableCollection<KeyValuePair<string, ChimeKind>>();
        public ObservableCollection<KeyValuePair<string, ChimeWait>> WaitSource { get; } = new ObservableCollection<KeyValuePair<string, ChimeWait>>
        {
            new KeyValuePair<string, ChimeWait>($"0.0[{Resources.UiCommon_Second}]", ChimeWait.Wait_0000ms),
            new KeyValuePair<string, ChimeWait>($"0.5[{Resources.UiCommon_Second}]", ChimeWait.Wait_0500ms),
            new KeyValuePair<string, ChimeWait>($"1.0[{Resources.UiCommon_Second}]", ChimeWait.Wait_1000ms),
            new KeyValuePair<string, ChimeWait>($"1.5[{Resources.UiCommon_Second}]", ChimeWait.Wait_1500ms),
            new KeyValuePair<string, ChimeWait>($"2.0[{Resources.UiCommon_Second}]", ChimeWait.Wait_2000ms),
            new KeyValuePair<string, ChimeWait>($"3.0[{Resources.UiCommon_Second}]", ChimeWait.Wait_3000ms),
            new KeyValuePair<string, ChimeWait>($"4.0[{Resources.UiCommon_Second}]", ChimeWait.Wait_4000ms)
        };

        #endregion

        public NewPhase8ViewModel(NewWizardModel model) : base(model)
        {
            // The no-chime entry is added first, so it heads the list.
            ChimeSource.Add(new KeyValuePair<string, ChimeKind>(Resources.UiRMCfg_NoChime, NewRmUnitData.NoChime));
            // Every defined ChimeKind is listed in ascending order with a one-based label; for
            // example, value 0 is shown as the chime text followed by 1.
            foreach (var item in Enum.GetValues(typeof(ChimeKind)).Cast<ChimeKind>().OrderBy(x => x))
            {
                ChimeSource.Add(new KeyValuePair<string, ChimeKind>($"{Resources.UiCommon_Chime}{(UInt16)(item + 1)}", item));
            }
            foreach (var item in UserChimes)
            {
                // User chimes follow, with IDs UserChimeID plus 0 through 3, taken from
                // UserChimes.
                ChimeSource.Add(new KeyValuePair<string, ChimeKind>(item.Item2, (ChimeKind)(NewRmUnitData.UserChimeID + item.Item1)));
            }
        }

        #region DoTreeChanged(object parameter)

        private void DoTreeChanged(object parameter)
        {
            // Anything other than a tree node holding a NewRmUnitData, including null, returns
            // early, so the previous filters stay in place.
            if (!(((parameter as NewWizardTreeData)?.Data is NewRmUnitData rm)))
                return;

            var view = CollectionViewSource.GetDefaultView(TalkTypeSource);
            // PTT is always offered, and Lock only for RM500 and RM300X. The lambda captures this
            // rm, so each call replaces the filter for the newly selected unit.
            view.Filter = x =>
            {
                var item = (KeyValuePair<string, TalkControl>)x;
                switch (item.Value)
                {
                    case TalkControl.PTT:
                        return true;
                    case TalkControl.Lock:
                        return rm.Model == RMModel.RM500 || rm.Model == RMModel.RM300X;
                    default:
                        return false;
                }
            };
            view.Refresh();
            // Raised after the refresh so that controls bound to TalkType re-read it against the
            // new item list.
            rm.NotifyPropertyChanged(nameof(NewRmUnitData.TalkType));

            var view2 = CollectionViewSource.GetDefaultView(ChimeSource);
            view2.Filter = x =>
            {
                switch (rm.Model)
                {
                    case RMModel.RM500:
                        var value = ((KeyValuePair<string, ChimeKind>)x).Value;
                        // For RM500, values 0 to 3 are hidden and everything below 0 or above 3 is
                        // kept; for example, 2 fails both tests and is dropped. Other models see
                        // the whole list.
                        return (int)value < 0 || (int)value > 3;
                    default:
                        return true;
                }
            };
            view2.Refresh();
            rm.NotifyPropertyChanged(nameof(NewRmUnitData.StartChime));
            rm.NotifyPropertyChanged(nameof(NewRmUnitData.EndChime));
        }

        #endregion

        #region Title

        public override string Title
        {
            get { return Resources.UiCommon_Talk; }
        }

        #endregion

        #region OnActive(bool back)

        public override void OnActive(bool back)
        {
            base.OnActive(back);

            using (new WaitCursor())
            {
                Model.InitRmTrees(false);
                // Rebuilds the trees, then applies the filters for the first selected child across
                // all trees. With no selected child, null is passed and DoTreeChanged does
                // nothing.
                DoTreeChanged(Model.RmTrees.SelectMany(x => x.Children).FirstOrDefault(x => x.IsSelected));
            }
        }

        #endregion

        #region OnLeave(bool back)

        public override bool OnLeave(bool back)
        {
            // Picks the first top-level node that is selected or holds a selected child;
            // SelectedVx is null when there is no such node.
            Model.SelectedVx = Model.RmTrees.FirstOrDefault(
                x => x.IsSelected || x.Children.Any(y => y.IsSelected))?.Data as NewVxUnitData;
            return true;
        }

        #endregion
    }
}
