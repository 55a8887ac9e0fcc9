/*
 * Provides a WPF test window where each row holds a hex byte string that can be sent to a remote
 * unit individually or as a batch, with the reply shown as hex. The window is its own DataContext.
 * Each TestCommand row holds the window through RemoteControlTestUnitRef and reaches the shared
 * test unit through TestUnit, whose getter validates the unit ID and port on every access and
 * copies them onto one shared RemoteControlTestUnit instance. Because all rows share that
 * instance, each send clears and refills its SendData before running.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Helper;
using MelraRel.Remote.Control;
using System.Runtime.CompilerServices;
namespace MelraRel.Remote.Test
{
    /// <summary>
    /// SendTestUIWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SendTestUIWindow : Window, RemoteControlTestUnitRef
    {
        public SendTestUIWindow()
        {
            // The unit ID starts at 0 and the port comes from the PC settings. One empty row is
            // added before InitializeComponent so that the bound list shows a row at startup.
            this.UnitID = 0;
            this.Port = PcDataSetting.Instance.PcToolPort;

            this.Commands.Add(new TestCommand(this));

            InitializeComponent();
            this.DataContext = this;
        }

        public int UnitID { get; set; }

        public int Port { get; set; }

        public ObservableCollection<TestCommand> Commands { get; } = new ObservableCollection<TestCommand>();

        private RelayCommand Add_;
        /// <summary>
        /// The RelayCommand is created on first access and the same instance is reused afterwards,
        /// so bindings always see one command object.
        /// </summary>
        public RelayCommand Add
        {
            get
            {
                return (this.Add_ == null)
                    ? this.Add_ = new RelayCommand(this.DoAdd)
                    : this.Add_;
            }
        }
        public void DoAdd(object param)
        {
            this.Commands.Add(new TestCommand(this));
        }

        private RelayCommand AllSend_;
        public RelayCommand AllSend
        {
            get
            {
                return (this.AllSend_ == null)
                     ? this.AllSend_ = new RelayCommand(this.DoAllSend)
                     : this.AllSend_;
            }
        }
        /// <summary>
        /// Only checked rows with non-empty text are sent. An out-of-range ID or port makes the
        /// TestUnit getter throw, and the exception is shown in a message box.
        /// </summary>
        public void DoAllSend(object param)
        {
            try
            {
                var testUnit = this.TestUnit;
                var testCommands = this.Commands.Where(x => x.IsChecked && !String.IsNullOrEmpty(x.SendData)).ToArray();
                RemoteControlTestUnit.Do(testUnit, testCommands);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        protected Control.RemoteControlTestUnit rctu_ = new Control.RemoteControlTestUnit();
        /// <summary>
        /// Valid ranges are 0 to VXUnitMax minus 1 for the ID and 0 to 65535 for the port. Every
        /// read reapplies the current values to the single shared instance.
        /// </summary>
        public RemoteControlTestUnit TestUnit
        {
            get
            {
                if (UnitID < 0 || AppConst.VXUnitMax <= UnitID) { throw new ApplicationException("UnitID error."); }
                if (Port < 0 || 65535 < Port) { throw new ApplicationException("Port error."); }
                this.rctu_.UnitID = this.UnitID;
                this.rctu_.Port = this.Port;
                return this.rctu_;
            }
        }

        public class TestCommand : ITestCommand, INotifyPropertyChanged
        {
            
            /// <summary>
            /// The owner gives the row access to the shared test unit without depending on the
            /// window type itself.
            /// </summary>
            internal TestCommand(RemoteControlTestUnitRef owner)
            {
                this.Owner_ = owner;
            }

            private RemoteControlTestUnitRef Owner_;

            private bool IsChecked_ = true;
            public bool IsChecked
            {
                get { return this.IsChecked_; }
                set
                {
                    this.IsChecked_ = value;
                    this.NotifyPropertyChanged();
                }
            }

            private String SendData_ = String.Empty;
            public String SendData
            {
                get { return this.SendData_; }
                set
                {
                    this.SendData_ = value;
                    this.NotifyPropertyChanged();
                    // Notifying the Send command makes the button's enabled state follow the text
                    // as it is typed.
                    this.Send.RaiseCanExecuteChanged();
                }
            }

            private String ReceiveData_ = String.Empty;
            public String ReceiveData
            {
                get { return this.ReceiveData_; }
                set
                {
                    this.ReceiveData_ = value;
                    this.NotifyPropertyChanged();
                }
            }

            private RelayCommand Send_;
            public RelayCommand Send
            {
                get
                {
                    return (this.Send_ == null)
                        ? this.Send_ = new RelayCommand(this.DoSend, this.CanDoSend)
                        : this.Send_;
                }
            }
            public void DoSend(object param)
            {
                try
                {
                    // Reading TestUnit validates the ID and port, so invalid settings throw before
                    // any bytes are parsed. The previous row's bytes are cleared because the unit
                    // is shared.
                    this.Owner_.TestUnit.SendData.Clear();
                    // Spaces are removed, and then characters are read as hex pairs, with a
                    // trailing odd character parsed alone. For example, "0A 1B 3" becomes 0x0A,
                    // 0x1B, 0x03. A non-hex character makes Convert.ToByte throw, which lands in
                    // the catch below.
                    var str = this.SendData.Replace(" ", "");
                    int i = 0;
                    for (; i + 1 < str.Length; i += 2)
                    {
                        this.Owner_.TestUnit.SendData.Add(Convert.ToByte(str.Substring(i, 2), 16));
                    }
                    if (i < str.Length)
                    {
                        this.Owner_.TestUnit.SendData.Add(Convert.ToByte(str.Substring(i), 16));
                    }

                    this.Owner_.TestUnit.Do();
                    // Reply bytes are shown as two-digit hex joined by ", ", for example {0x1,
                    // 0xAB} shows as "01, AB". An empty reply array shows as an empty string, like
                    // null, since Aggregate throws on it.
                    this.ReceiveData = (this.Owner_.TestUnit.ReceiveData == null || this.Owner_.TestUnit.ReceiveData.Length == 0) ? 
                        String.Empty : 
                        this.Owner_.TestUnit.ReceiveData.Select(x => x.ToString("X02")).Aggregate((x, y) => x + ", " + y);
                    
                }
                catch (Exception e)
                {
                    // On any failure the previous reply is cleared, so a stale result is not left
                    // next to the error.
                    this.ReceiveData = String.Empty;
                    MessageBox.Show(e.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            public bool CanDoSend(object param)
            {
                // Only an empty string disables sending. Text made only of spaces is allowed and
                // yields zero bytes.
                return !String.IsNullOrEmpty(this.SendData);
            }


            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged([CallerMemberName]String propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// Uses the same hex parsing as DoSend, but yields the bytes lazily, so a format error
            /// surfaces only when the sequence is enumerated.
            /// </summary>
            public System.Collections.Generic.IEnumerable<byte> SendDataB
            {
                get
                {
                    var str = this.SendData.Replace(" ", "");
                    int i = 0;
                    for (; i + 1 < str.Length; i += 2)
                    {
                        yield return Convert.ToByte(str.Substring(i, 2), 16);
                    }
                    if (i < str.Length)
                    {
                        yield return Convert.ToByte(str.Substring(i), 16);
                    }
                }
            }
            /// <summary>
            /// A write-only property that formats raw reply bytes into ReceiveData, so callers can
            /// set bytes without doing the hex formatting themselves.
            /// </summary>
            public byte[] ReceiveDataB
            {
                set
                {
                    // Both null and an empty array must be handled here. Aggregate throws on an
                    // empty array, so both null and an empty array are mapped to an empty string.
                    this.ReceiveData = (value == null || value.Length == 0) ? 
                        String.Empty :
                        value.Select(x => x.ToString("X02")).Aggregate((x, y) => x + ", " + y);
                }
            }

        }
    }
}
