/*
 * Code-behind for the ANC setting page. It registers with MentenanceContext for settings-file
 * data, sets a MaintAncSettingViewModel as DataContext, and loads the unit list at once. The
 * measure, max and min buttons forward to the matching view model commands. A connection-state
 * handler is registered with NotifyPropertyUtil while the control is loaded, guarded by a flag
 * against double registration. The handler clears the unit list when the application is not
 * connected, dispatching to the UI thread when it is raised from another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MelraRel.Remote;
using MelraRel.Remote.Windows;

namespace MelraRel
{
    /// <summary>
    /// MaintAncSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class MaintAncSettingView : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        /// <summary>
        /// The delegate is stored once so that Regist and Clear receive the same instance.
        /// </summary>
        private PropertyChangedEventHandler  connectChangeHandler;
        /// <summary>
        /// Tracks whether the handler is currently registered, so Loaded and Unloaded toggle the
        /// registration without registering it twice.
        /// </summary>
        private bool isConnectHandlerRegistered;

        public MaintAncSettingView()
        {
            InitializeComponent();
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>
                { RemoteDataControl.DataType.eSettinfFile });

            connectChangeHandler = new PropertyChangedEventHandler(ConnectChangeHandler);
            NotifyPropertyUtil.Instance.Regist(connectChangeHandler);
            isConnectHandlerRegistered = true;
            // Registration happens in the constructor, so Loaded re-registers only after an
            // Unloaded has removed it.
            Loaded += (s, e) =>
            {
                if (!isConnectHandlerRegistered)
                {
                    NotifyPropertyUtil.Instance.Regist(connectChangeHandler);
                    isConnectHandlerRegistered = true;
                }
            };
            Unloaded += (s, e) =>
            {
                if (isConnectHandlerRegistered)
                {
                    NotifyPropertyUtil.Instance.Clear(connectChangeHandler);
                    isConnectHandlerRegistered = false;
                }
            };

            // DataContext must be set before updateSettingFile, which does nothing when
            // DataContext is not a MaintAncSettingViewModel.
            DataContext = new MaintAncSettingViewModel();;
            // Passing true builds the unit list from the current settings file right away.
            updateSettingFile(true);
        }

        ~MaintAncSettingView()
        {
            // The finalizer also removes the handler, which covers an instance whose Unloaded
            // never ran.
            NotifyPropertyUtil.Instance.Clear(connectChangeHandler);
        }

        public void changeData(RemoteDataControl.DataType type, object data)
        {
        }

        public void changeLanguage()
        {
            (DataContext as MaintAncSettingViewModel)?.LanguageChange();
        }

        public void changeVisible(bool isVisible)
        {
        }

        public void ApplicationContextPropertyChanged(string property)
        {
        }

        //Updateボタン許可変更
        public void updateSettingFile(bool isGet)
        {
            // With isGet true the list is rebuilt from the settings file; with false it is
            // cleared, as on a disconnect.
            MaintAncSettingViewModel dataContext = DataContext as MaintAncSettingViewModel;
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

        // 「測定」「最大」「最小」ボタン
        private void Measure_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MaintAncSettingViewModel)?.DoMeasure();
        }

        private void ApplyMax_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MaintAncSettingViewModel)?.DoApplyMax();
        }

        private void ApplyMin_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MaintAncSettingViewModel)?.DoApplyMin();
        }

        private void ConnectChangeHandler(object sender, PropertyChangedEventArgs e )
        {
            // Only changes of the two connect-button properties are handled; all other property
            // names are ignored.
            if( e.PropertyName == "IsDisconnectEnable" ||
                e.PropertyName == "IsConnectEnable"    )
            {
                // Any status other than connected clears the list, not just a confirmed
                // disconnect.
                if ( ApplicationContext.Instance.ConnectStatus != ApplicationContext.ConnectStatusType.connected )
                {
                    // そのスレッドからアクセスしていいスレッドかどうか
                    if ( Application.Current.Dispatcher.CheckAccess() )
                    {
                        ( DataContext as MaintAncSettingViewModel )?.DisconnectedUpdate();
                    }
                    else
                    {
                        // BeginInvoke queues the clear on the UI thread and returns at once, so
                        // the list is emptied later, not within this call.
                        Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                        {
                            ( DataContext as MaintAncSettingViewModel )?.DisconnectedUpdate();
                        } ) );
                    }
                }
            }
        }
    }
}
