/*
 * Lets a window rename one unit's PM in the working document and list its audio inputs, control
 * inputs and control outputs in ID order. The PM is looked up once in the constructor; if the unit
 * or its PM is absent, the name and list properties fall back to an empty string or an empty
 * sequence. A rename writes straight into the working document and marks it modified. OK calls
 * XDocMan.TempReset(true) only when something was marked, then closes the window passed in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using DataClass.vxd;
using Helper;

namespace MelraRel
{
    /// <summary>
    /// PM設定ウィンドウ(PMConfig)のViewModel
    /// 作業用ドキュメント(XDocMan.Temp)のPMの名称と、その音声入力・制御入力・制御出力の名称を編集します。
    /// [OK]で変更を確定します。
    /// </summary>
    public class PMConfigViewModel : INotifyPropertyChanged
    {
        private readonly df0089_VX3000PM pm_;

        public PMConfigViewModel(ushort vxId, ushort pmId)
        {
            pm_ = XDocMan.Temp.Vxd.Vx[vxId]?.Pm;
            OK = new RelayCommand(DoOK);
        }

        public string Title => pm_?.DisplayName ?? string.Empty;

        public string SystemName
        {
            get { return pm_?.SystemName ?? string.Empty; }
            set
            {
                // A missing PM, a null name or an unchanged name writes nothing, so IsModified is
                // raised only by a real change; both notifications below still fire in every case.
                if (pm_ != null && value != null && value != pm_.SystemName)
                {
                    pm_.SystemName = value;
                    XDocMan.Temp.IsModified = true;
                }
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(Title));
            }
        }

        public IEnumerable<df008A_AudioInputForPM> AudioInputs => pm_?.AudioInput.Values.OrderBy(x => x.ID) ?? Enumerable.Empty<df008A_AudioInputForPM>();
        public IEnumerable<df008C_ControlInput> ControlInputs => pm_?.ControlInput.Values.OrderBy(x => x.ID) ?? Enumerable.Empty<df008C_ControlInput>();
        public IEnumerable<df008D_ControlOutput> ControlOutputs => pm_?.ControlOutput.Values.OrderBy(x => x.ID) ?? Enumerable.Empty<df008D_ControlOutput>();

        public RelayCommand OK { get; }

        /// <summary>
        /// 変更を確定して閉じます。名称の編集はVxdの変更として検出されます。
        /// </summary>
        private void DoOK(object parameter)
        {
            if (XDocMan.Temp.IsModified)
            {
                XDocMan.TempReset(true);
            }
            (parameter as Window)?.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
