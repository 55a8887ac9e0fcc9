/*
 * Backs the logon dialog where a user type is picked. It holds the chosen user and exposes a title
 * and a visibility for the remote-maintenance option, both driven by
 * PcDataSetting.Instance.RemoteEnable. The Startup and Cancel commands receive the dialog window
 * as their parameter. Startup asks privileged users for a password, then records the user,
 * initializes the application context and shows the main window. For EndUser it shows a
 * maintenance window whose closing shuts the application down. Each successful path ends by
 * closing the logon dialog.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DataClass;
using Helper;
using MelraRel.SettingPopup.UserLogon.View;
using ResourceServiceLib.Properties;
using System.Runtime.CompilerServices;
using ResourceServiceLib;

namespace MelraRel.SettingPopup.UserLogon.ViewModel
{
    public class LogonViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Remote maintenance mode hides the remote-maintenance option, so Installer is preselected
        /// instead of EndUser (remote maintenance start).
        /// </summary>
        private LogonUsers User_ = PcDataSetting.Instance.RemoteEnable ? LogonUsers.Installer : LogonUsers.EndUser;
        private RelayCommand Startup_;
        private RelayCommand Cancel_;

        public LogonUsers User
        {
            get => User_;
            set
            {
                // The change notification below is raised on every set, including when the value
                // is unchanged.
                if (value != User_)
                {
                    User_ = value;
                }

                NotifyPropertyChanged();
            }
        }

        public ICommand Startup
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (Startup_ != null)
                {
                    return Startup_;
                }

                return Startup_ = new RelayCommand(DoStartup);
            }
        }

        public ICommand Cancel
        {
            get
            {
                if (Cancel_ != null)
                {
                    return Cancel_;
                }

                return Cancel_ = new RelayCommand(DoCancel);
            }
        }

        public string WindowTitle
        {
            get
            {
                if (PcDataSetting.Instance.RemoteEnable)
                {
                    // In remote mode the remote-maintenance mode label is appended in parentheses
                    // to the select-user text.
                    return $"{Resources.UiLogon_SelectUser}({Resources.UiRemoteMaintenance_Mode})";
                }

                return $"{Resources.UiLogon_SelectUser}";
            }
        }

        public Visibility RemoteMntVisible
        {
            get
            {
                if (PcDataSetting.Instance.RemoteEnable)
                {
                    // Hidden, unlike Collapsed, keeps the option's layout space while not showing
                    // it.
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public void DoStartup(object parameter)
        {
            // Nothing happens unless the command parameter is a Window, so the binding must pass
            // the logon dialog itself.
            if (parameter is Window window)
            {
                switch (User)
                {
                    case LogonUsers.AdvancedEndUser:
                    case LogonUsers.Installer:
                    case LogonUsers.Administrator:
                    {
                        // The password dialog is owned by the window containing the logon dialog.
                        // ShowDialog returns a nullable bool, so both false and null abort and
                        // leave the logon dialog open.
                        var logonPasswordView = new LogonPasswordView
                        {
                            Owner = Window.GetWindow(window),
                            User = User,
                        }.ShowDialog();
                        if (logonPasswordView != true)
                        {
                            return;
                        }

                        // The wait cursor lasts only for the initialization and window creation
                        // inside this block.
                        using (var waitCursor = new WaitCursor())
                        {
                            // The logged-on user is set before initialization and before the main
                            // window is created.
                            UserLogonManager.Ins.User = User;

                            ApplicationContext.Instance.InitializeVx3();

                            if (PcDataSetting.Instance.SettingMode == SettingMode.Simple)
                            {
                                // In Simple setting mode, XDocMan is marked not valid before the
                                // main window is built.
                                XDocMan.Instance.IsValid = false;
                            }

                            ApplicationContext.Instance.MainWindow = new MainWindow();

                            // Registering the new window as the application's main window means it
                            // becomes the main window once the logon dialog closes.
                            System.Windows.Application.Current.MainWindow = ApplicationContext.Instance.MainWindow;
                            ApplicationContext.Instance.MainWindow.Show();

                            ApplicationContext.Instance.UpdateMainWindowTitle();
                        }

                        // The remote maintenance control list is never saved for AdvancedEndUser, and only
                        // after the main window exists.
                        if (PcDataSetting.Instance.RemoteEnable && User != LogonUsers.AdvancedEndUser)
                        {
                            // 원격 유지보수 컨트롤 목록 저장
                            XDocMan.Instance.SetRmtMntDictionary();
                        }

                        break;
                    }
                    case LogonUsers.EndUser:
                    {
                        using (var waitCursor = new WaitCursor())
                        {
                            UserLogonManager.Ins.User = User;
                            // No main window is kept in the application context on this path; the
                            // maintenance window replaces it.
                            ApplicationContext.Instance.MainWindow = null;
                            var maintenanceWindow = new MaintenanceWindow();
                            maintenanceWindow.Closed += (s, e) =>
                            {
                                // Outside design mode, closing the maintenance window ends the
                                // whole application.
                                if (!DesignerProperties.GetIsInDesignMode(s as DependencyObject))
                                {
                                    Application.Current.Shutdown();
                                }
                            };
                            System.Windows.Application.Current.MainWindow = maintenanceWindow;
                            maintenanceWindow.Show();
                        }

                        break;
                    }
                    default:
                        // Any other user value returns without closing the logon dialog.
                        return;
                }

                // The logon dialog is closed only after the next window has been shown.
                window.Close();
            }
        }

        /// <summary>
        /// A null or non-Window parameter makes this do nothing.
        /// </summary>
        public void DoCancel(object parameter)
        {
            (parameter as Window)?.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name, so the User setter reports "User".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
