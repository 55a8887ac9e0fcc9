/*
 * Assigns each PM unit to a VX unit. The view model, built in the constructor from both unit
 * lists, holds the rows, and OK runs its check before closing. The caller then reads PmMap for the
 * single PM chosen per VX id. On load the Close item of the system menu is greyed.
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
    /// Interaction logic for ReceiveConfigurationSetting_PmSetting.xaml
    /// </summary>
    public partial class ReceiveConfigurationSetting_PmSetting : Window, IDisposable
    {
        /// <summary>
        /// This is the Win32 close command id with its flags. MF_BYCOMMAND is zero, so MF_GRAYED
        /// alone selects the item by command id.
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

        public ReceiveConfigurationSetting_PmSetting(IEnumerable<ReceiveConfigurationData> vx, IEnumerable<ReceiveConfigurationSetting.RegistUnit> pm)
        {
            InitializeComponent();
            DataContext = new ReceiveConfigurationSetting_PmSettingViewModel(this, vx, pm);
        }

        public Dictionary<ushort, ReceiveConfigurationSetting.RegistUnit> PmMap
        {
            get
            {
                // Rows still at ushort.MaxValue are skipped, and each VX id maps to one PM. Two
                // rows sharing a VX would make ToDictionary throw, which DoOK's one-per-VX check
                // rules out at the time OK succeeds. The result is null when DataContext is not
                // the view model.
                return (DataContext as ReceiveConfigurationSetting_PmSettingViewModel)?
                    .LineDataList
                    .Where(x=>x.VX != ushort.MaxValue)
                    .ToDictionary(x=>x.VX, x=>x.PM);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ReceiveConfigurationSetting_PmSettingViewModel)?.DoOK();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the window handle exists. A zero menu handle skips greying.
            IntPtr hMenu = GetSystemMenu(new WindowInteropHelper(this).Handle, false);
            if (hMenu != IntPtr.Zero)
            {
                EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Only marks the window as disposed on the first call and releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
