/*
 * Drives the wizard that builds a new VX-3000 configuration as a sequence of Phase pages, all
 * editing one shared NewWizardModel. GetPage creates pages on demand and caches them in PageMap.
 * Changing Current first asks the leaving page's view model through OnLeave, then calls OnActive
 * on the new one and refreshes the bound captions and button states. DoNext and DoPrev skip
 * RM-related pages depending on the model. Next on the last page runs CreateSettingData, which
 * installs the model as the application's document, after which the window closes with
 * DialogResult true. Other closes ask for confirmation, and Dispose releases the page view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

using DataClass;
using Helper;
using Log;
using ResourceServiceLib.Properties; // RM-3000で使用 (20221027)
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.View;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    /// <summary>
    /// VX-3000本体の新規作成ウィザードのMainViewModelクラス。
    /// </summary>
    public class NewWizardMainViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// フェーズを表す型。
        /// </summary>
        public enum Phase
        {
            /// <summary>VX-3000</summary>
            Phase1_Vx,
            /// <summary>AMP</summary>
            Phase2_Amp,
            /// <summary>AIN</summary>
            Phase3_AIn,
            /// <summary>AOUT</summary>
            Phase4_AOut,
            /// <summary>CTERM</summary>
            Phase5_CTerm,
            /// <summary>RM</summary>
            Phase6_Rm,
            /// <summary>RM-500</summary>
            Phase_Rm500,
            /// <summary>RM鍵盤</summary>
            Phase7_RmKey,
            /// <summary>RMトーク合成音</summary>
            Phase8_RmTalk,
            /// <summary>最後のフェーズ</summary>
            PhaseLast,

            /// <summary>終了</summary>
            End,
        }

        /// <summary>
        /// VX-3000本体の情報を保持するModelクラス。
        /// </summary>
        protected NewWizardModel Model { get; } = new NewWizardModel();

        /// <summary>
        /// フェーズ毎のページを保持する。
        /// </summary>
        protected Dictionary<Phase, PhaseViewBase> PageMap { get; } = new Dictionary<Phase, PhaseViewBase>();

        /// <summary>
        /// 現在の表示フェーズを保持する。
        /// </summary>
        protected Phase Current_;

        /// <summary>
        /// 現在の表示フェーズのページのPhaseViewBaseを取得、またそのページを設定する。
        /// </summary>
        public Phase Current
        {
            get => Current_;
            set
            {
                // Relies on enum order matching page order; for example, moving from PhaseLast to
                // Phase8_RmTalk gives true.
                var isGoingToPrev = (value < Current_); // 前のページに戻る

                // CurrentVM here is still the page being left. If its OnLeave returns false, or
                // the target equals the current phase, the page stays and OnActive is not called.
                // The notifications below still fire.
                if (value != Current_ && CurrentVM.OnLeave(isGoingToPrev))
                {
                    // 現在ページ遷移中
                    Current_ = value;
                    // After the assignment, CurrentVM resolves to the target page, and GetPage
                    // creates it on the first visit.
                    CurrentVM.OnActive(isGoingToPrev);
                }

                // Raised even when the change was refused, so bindings re-read the unchanged
                // phase.
                NotifyPropertyChanged(nameof(Current));
                NotifyPropertyChanged(nameof(CurrentPage));
                NotifyPropertyChanged(nameof(CurrentVM));
                NotifyPropertyChanged(nameof(Step));
                NotifyPropertyChanged(nameof(NextCaption));

                // Next and Cancel have no CanExecute predicate, so only Prev and Extension need
                // re-querying after a page change.
                Prev_.RaiseCanExecuteChanged();
                Extension_.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 現在の表示フェーズのページのPhaseViewBaseを取得する。
        /// </summary>
        public PhaseViewBase CurrentPage => GetPage(Current);

        /// <summary>
        /// 現在の表示フェーズのページのViewModelを取得する。
        /// </summary>
        public INewWizardPageViewModel CurrentVM => (INewWizardPageViewModel)CurrentPage.DataContext;

        /// <summary>
        /// 現在の表示フェーズのページの総数に対する相対的位置を表す文字列。
        ///
        /// "2 / 5"等
        /// </summary>
        public string Step => $"{(int)Current + 1} / {(int)Phase.End}";

        /// <summary>
        /// Nextボタンの表示文字列。
        /// </summary>
        public string NextCaption => (int)Current + 1 == (int)Phase.End ? Resources.UiCommon_BtnOk : Resources.UiNewWizard_Next;

        /// <summary>
        /// Prevボタンのコマンドを取得する。
        /// </summary>
        public ICommand Prev => Prev_ ?? (Prev_ = new RelayCommand(DoPrev, CanDoPrev));
        /// <summary>
        /// Each command field is created on the first read of its property and then reused.
        /// </summary>
        private RelayCommand Prev_;

        /// <summary>
        /// Nextボタンのコマンドを取得する。
        /// </summary>
        public ICommand Next => Next_ ?? (Next_ = new RelayCommand(DoNext));
        private RelayCommand Next_;

        /// <summary>
        /// Cancelボタンのコマンドを取得する。
        /// </summary>
        public ICommand Cancel => Cancel_ ?? (Cancel_ = new RelayCommand(DoCancel));
        private RelayCommand Cancel_;

        /// <summary>
        /// Extensionボタンのコマンドを取得する。
        /// </summary>
        public ICommand Extension => Extension_ ?? (Extension_ = new RelayCommand(DoExtension, CanDoExtension));
        private RelayCommand Extension_;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public NewWizardMainViewModel()
        {
        }

        /// <summary>
        /// Prevボタン押下時に実行するコマンド。
        ///
        /// 現在表示しているページを一枚戻す。
        /// </summary>
        /// <param name="parameter"></param>
        public void DoPrev(object parameter)
        {
            // Clearing keyboard focus makes a focused input control lose focus, so in WPF bindings
            // that update on LostFocus write to the model before the page changes.
            Keyboard.ClearFocus();
            switch(Current)
            {
                // From the RM key page, Back goes one step to the RM-500 page only when the model
                // has RM-500 units; otherwise it goes straight to the RM page.
                case Phase.Phase7_RmKey:
                    if (Model.HasRm500)
                    {
                        Current--;
                    }
                    else
                    {
                        Current = Phase.Phase6_Rm;
                    }
                    break;

                // From the last page, Back goes one step to the RM talk page only when the model
                // has RMs; otherwise it goes to the RM page.
                case Phase.PhaseLast:
                    if (Model.HasRm)
                    {
                        Current--;
                    }
                    else
                    {
                        Current = Phase.Phase6_Rm;
                    }
                    break;

                default:
                    // Plain step back by one enum value, for example Phase3_AIn to Phase2_Amp.
                    Current--;
                    break;
            }
        }

        /// <summary>
        /// Prevボタンの有効無効を調べる関数。
        ///
        /// 1枚目のページを表示しているときはfalse、それ以外の場合はtrueを返す。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanDoPrev(object parameter)
        {
            // Phase1_Vx is 0, so Current - 1 is -1. That is not a defined member, which disables
            // Prev on the first page; every later phase has a defined predecessor.
            return Enum.IsDefined(typeof(Phase), Current - 1);
        }

        /// <summary>
        /// Nextボタン押下時に実行するコマンド。
        ///
        /// 現在表示しているページを一枚進める。
        /// </summary>
        /// <param name="parameter"></param>
        public void DoNext(object parameter)
        {
            Keyboard.ClearFocus();
            switch (Current)
            {
                // After the RM page, the next page depends on the model. It is the RM-500 page if
                // there are RM-500 units, else the RM key page if there are RMs, else the last
                // page directly.
                case Phase.Phase6_Rm:
                    if (Model.HasRm500)
                    {
                        Current = Phase.Phase_Rm500;
                    }
                    else if (Model.HasRm)
                    {
                        Current = Phase.Phase7_RmKey;
                    }
                    else
                    {
                        Current = Phase.PhaseLast;
                    }
                    break;

                case Phase.PhaseLast:
                    // Next on the last page builds the configuration. On failure the wizard stays
                    // on this page.
                    if (CreateSettingData())
                    {
                        if (parameter is Window w)
                        {
                            // DialogResult is set before Close, so OnWindow_Closing sees a
                            // finished wizard and closes without the cancel prompt.
                            w.DialogResult = true;
                            w.Close();
                        }
                    }
                    break;

                default:
                    // Also covers Phase_Rm500 to Phase7_RmKey and Phase8_RmTalk to PhaseLast.
                    Current++;
                    break;
            }
        }

        /// <summary>
        /// Cancelボタン押下時に実行するコマンド。
        ///
        /// 現在のウインドウを閉じる。
        /// </summary>
        /// <param name="parameter"></param>
        public void DoCancel(object parameter)
        {
            (parameter as Window)?.Close();
        }

        /// <summary>
        /// Extensionボタン押下時に実行するコマンド。
        ///
        /// 現在表示しているページ固有の動作を実行させ、結果を反映する。
        /// </summary>
        /// <param name="parameter"></param>
        public void DoExtension(object parameter)
        {
            // The page reports whether its extension action succeeded, and only then does the
            // wizard advance. The same parameter is passed on, so a window reaching the last page
            // can still be closed.
            if (CurrentVM.DoExtension(parameter))
            {
                DoNext(parameter);
            }
        }

        /// <summary>
        /// Extensionボタンの動作が有効であるかを調べる。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanDoExtension(object parameter)
        {
            // Delegates to the current page; the Current setter re-queries it on every page
            // change.
            return CurrentVM.CanDoExtension(parameter);
        }

        /// <summary>
        /// ページを取得する。まだ作成されていない場合、ページを作成する。
        /// </summary>
        /// <param name="sig">作成したいページのフェーズ。</param>
        /// <returns>作成されたページ。</returns>
        private PhaseViewBase GetPage(Phase sig)
        {
            // A cached null entry is treated like a missing one, and the page is rebuilt.
            if (!PageMap.TryGetValue(sig, out var page) || page == null)
            {
                switch (sig)
                {
                    // Only the first page's view model is subscribed to ConfigurationReceived;
                    // Dispose removes that handler.
                    case Phase.Phase1_Vx:
                        page = new NewPhase1View(Model);                  // 新規作成1ページ目。VX-3000本体の台数
                        (page.DataContext as NewPhase1ViewModel).ConfigurationReceived += OnConfigurationReceived;
                        break;

                    case Phase.Phase2_Amp:
                        page = new NewPhase2View(Model);                  // 新規作成2ページ目。パワーアンプの台数。
                        break;

                    case Phase.Phase3_AIn:
                        page = new NewPhase3View(Model);                  // 新規作成3ページ目。AINの数、およびAINの種類。
                        break;

                    case Phase.Phase4_AOut:
                        page = new NewPhase4View(Model);                  // 新規作成4ページ目。AOUTの出力数。
                        break;

                    case Phase.Phase5_CTerm:
                        page = new NewPhase5View(Model);                  // 新規作成5ページ目。CONTACTIN入力の設定と出力の数。
                        break;

                    case Phase.Phase6_Rm:
                        page = new NewPhase6View(Model);                  // 新規作成6ページ目。RMの台数
                        break;

                    case Phase.Phase_Rm500:
                        page = new NewPhaseRM500View(Model);                  // 新規作成6-5ページ目。RM-500の設定。
                        break;

                    case Phase.Phase7_RmKey:
                        page = new NewPhase7View(Model);                  // 新規作成7ページ目。RMの応答設定
                        break;

                    case Phase.Phase8_RmTalk:
                        page = new NewPhase8View(Model);                  // 新規作成8ページ目。RMのトーク合成音
                        break;

                    case Phase.PhaseLast:                                 // 新規作成最終ページ目。設定ファイルの作成
                        page = new NewPhaseLastView(Model);
                        break;

                    // Phase.End has no page, so null is returned and nothing is cached.
                    default:
                        return null;

                }
                // Each phase gets at most one page instance, so returning to a page shows its
                // earlier state.
                PageMap[sig] = page;
            }
            return page;
        }

        /// <summary>
        /// ウィザードで入力しモデルに保持したデータをもとに、
        /// 設定ファイルを作成する。
        /// </summary>
        private bool CreateSettingData()
        {
            // The using block encloses the try, so the wait cursor stays for the whole conversion
            // and copy, including the error paths.
            using (new WaitCursor())
            {
                try
                {
                    // The document is built first, so an exception during conversion leaves the
                    // current document unreplaced.
                    var doc = Model.ToXDocument();

                    VXP.Ins.Initialize();
                    VXT.Ins.Initialize();

                    XDocMan.Instance.SetInitializedDoc(doc, true, true, null);
                    var src = PathManager.GetMessageDirPath(PathManager.Instance.SimpleModeResourceDirPath, true);
                    var dst = PathManager.GetMessageDirPath(PathManager.TempSystemDataFolder, true);
                    // Message sound data is copied from the simple-mode resource folder into the
                    // temporary system data folder before the sound data is initialized on that
                    // folder.
                    PathManager.SoundDataCopy(src, dst, true, true);
                    // The user chime list from the eighth page is passed as the string form of
                    // each tuple's first item.
                    XDocMan.Instance.Sound.Initialize(NewPhase8ViewModel.UserChimes.Select(x => x.Item1.ToString()), dst);

                    // 作成プロファイルがデフォルトのまま設定ファイルに移行した時に
                    // タイトルが未保存を表す*マークになりません 修正 TMD22456 (20221108)
                    //-------------------------------------------
                    XDocMan.Instance.IsModified = true;

                    // Signals that the application state was reset, then refreshes the main window
                    // title.
                    ApplicationContext.Instance.RaisePropertyReseted();

                    ApplicationContext.Instance.UpdateMainWindowTitle();

                    return true;
                }
                catch (OperationCanceledException e) when (XDocMan.IsUserCancel(e))
                {
                    // A cancel recognised by XDocMan.IsUserCancel returns false without logging or
                    // a message, so the wizard stays open.
                    return false;
                }
                catch (Exception e)
                {
                    // Other failures are written to the detail log and shown with the file write
                    // error text plus the exception message; the wizard stays open.
                    DetailLog.Write(e.ToString());
                    MessageBox.Show(Resources.MsgFileWriteError + "\n\n" + e.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
        }

        /// <summary>
        /// ウインドウのクローズボタン押下時の処理。
        ///
        /// 新規作成終了時（設定ファイル作成後）はキャンセルされないようにする。
        /// </summary>
        /// <param name="sender">ウインドウ。</param>
        /// <param name="e">ウインドウのクローズ操作に伴い発生するイベント。</param>
        public void OnWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing goes ahead without asking when the window's DialogResult is true, which
            // DoNext sets after a successful build. Otherwise the confirmation box is shown, and
            // any answer other than OK cancels the close. Short-circuit evaluation means the box
            // appears only in that second case.
            e.Cancel = !(sender is Window window && window.DialogResult == true) &&
                MessageBoxResult.OK != MessageBox.Show(Resources.UiNewWizard_Message_Cancel, ApplicationContext.Instance.ApplicationName
                                          , MessageBoxButton.OKCancel, MessageBoxImage.Information);
        }


        /// <summary>
        /// VX-3000本体との接続が完了してコンフィグ情報を受け取った後の遷移処理。
        ///
        /// </summary>
        /// <param name="sender">VX-3000本体</param>
        /// <returns></returns>
        public void OnConfigurationReceived(DependencyObject sender)
        {
            // Walks up the visual tree from the sender to its Window so DoNext receives it as the
            // window parameter. If no Window is found, null is passed, which matters only on the
            // last page, where the window is then not closed.
            var d = sender;
            while (d != null && !(d is Window))
            {
                d = VisualTreeHelper.GetParent(d);
            }

            DoNext(d);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ設定時の通知メソッド。
        /// </summary>
        /// <param name="propertyName"></param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region " IDisposable Support "

        /// <summary>
        /// Guards against releasing twice; a second Dispose does nothing.
        /// </summary>
        private bool disposedValue = false;        // 重複する呼び出しを検出するには

        /// <summary>
        /// リソースを破棄する。
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // WizardViewModelは破棄されないが一応unsubscribe
                var vm = PageMap[Phase.Phase1_Vx]?.DataContext as NewPhase1ViewModel;
                if (vm != null)
                {
                    vm.ConfigurationReceived -= OnConfigurationReceived;
                }

                // Each cached page's DataContext that implements IDisposable is disposed, then the
                // cache is cleared.
                foreach (var i in PageMap.Values.Select(x => x.DataContext).OfType<IDisposable>())
                {
                    i.Dispose();
                }
                PageMap.Clear();
                disposedValue = true;
            }
        }

        /// <summary>
        /// リソースを破棄するためのメソッド。
        /// </summary>
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(ByVal disposing As Boolean) に記述します。
            Dispose(true);
        }
        #endregion
    }
}
