/*
 * Page that shows its data through a MaintAncRefferenceViewModel held in DataContext and registers
 * with MentenanceContext for setting-file results only. The constructor creates the view model and
 * calls updateSettingFile(true), so the view model runs UpdateSettingFile once before any
 * notification arrives. Later setting-file results, language changes and the 取得 button are all
 * passed on to the view model. The other notification methods do nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MelraRel.Remote;

namespace MelraRel
{
    /// <summary>
    /// MaintAncRefferenceView.xaml の相互作用ロジック
    /// </summary>
    public partial class MaintAncRefferenceView : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        public MaintAncRefferenceView()
        {
            InitializeComponent();
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>
                { RemoteDataControl.DataType.eSettinfFile });

            DataContext = new MaintAncRefferenceViewModel();
            updateSettingFile(true);
        }

        public void changeData(RemoteDataControl.DataType type, object data)
        {
        }

        public void changeLanguage()
        {
            (DataContext as MaintAncRefferenceViewModel)?.LanguageChange();
        }

        public void changeVisible(bool isVisible)
        {
        }

        public void ApplicationContextPropertyChanged(string property)
        {
        }

        public void updateSettingFile(bool isGet)
        {
            // If DataContext is not this view model, the call is ignored. Otherwise true runs
            // UpdateSettingFile and false runs DisconnectedUpdate.
            MaintAncRefferenceViewModel dataContext = DataContext as MaintAncRefferenceViewModel;
            if (dataContext != null)
            {
                if (isGet == true)
                {
                    dataContext.UpdateSettingFile();
                }
                else
                {
                    dataContext.DisconnectedUpdate();
                }
            }
        }

        // 「取得」ボタン
        private void GetAnc_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MaintAncRefferenceViewModel)?.DoGetANC();
        }
    }
}
