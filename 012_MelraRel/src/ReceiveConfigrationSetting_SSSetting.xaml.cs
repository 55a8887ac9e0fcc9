/*
 * Holds the settings window whose rows live in its view model. The caller sets ReceiveData, which
 * passes the data to the view model's Initialize. After the window closes, the caller reads
 * ExtSSMap to get the chosen pairings. The OK button hands off to the view model's DoOK, and on
 * load the window greys out the Close item of its system menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using static MelraRel.Remote.Unit.RemoteUnit;

namespace MelraRel
{
    /// <summary>
    /// Interaction logic for ReceiveConfigurationSetting_SSSetting.xaml
    /// </summary>
    public partial class ReceiveConfigurationSetting_SSSetting : Window
    {
        /// <summary>
        /// These are the Win32 system-menu command id and flags used with EnableMenuItem.
        /// MF_BYCOMMAND is zero, so passing MF_GRAYED alone still finds the item by its command id.
        /// </summary>
        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;

        #region Imports

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        #endregion Imports

        public ReceiveConfigurationSetting_SSSetting()
        {
            InitializeComponent();
            // The view model is created here, before ReceiveData can be assigned, so the setter
            // finds it to initialize.
            DataContext = new ReceiveConfigurationSetting_SSSettingViewModel(this);
        }

        protected System.Collections.ObjectModel.ReadOnlyCollection<ReceiveConfigurationData> ReceiveData_;
        public System.Collections.ObjectModel.ReadOnlyCollection<ReceiveConfigurationData> ReceiveData
        {
            get
            {
                return ReceiveData_;
            }
            set
            {
                ReceiveData_ = value;
                (DataContext as ReceiveConfigurationSetting_SSSettingViewModel)?.Initialize(value);
            }
        }

        public Dictionary<ushort, ushort> ExtSSMap
        {
            get
            {
                // Rows whose UnitIDWithAmp equals AppConst.NoItemValue are left out, and each
                // remaining row maps its ID to that unit id. A repeated ID would make ToDictionary
                // throw. If DataContext is not the view model, the whole chain yields null.
                return (DataContext as ReceiveConfigurationSetting_SSSettingViewModel)?
                    .LineDataList
                    .Where(x=>x.UnitIDWithAmp != AppConst.NoItemValue)
                    .ToDictionary(x=>x.ID, x=>(ushort)x.UnitIDWithAmp);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ReceiveConfigurationSetting_SSSettingViewModel)?.DoOK();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hMenu = GetSystemMenu(new WindowInteropHelper(this).Handle, false);
            if (hMenu != IntPtr.Zero)
            {
                // Runs on Loaded, after the window handle exists. A zero menu handle skips the
                // call.
                EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
            }
        }
    }
}
