using System.Windows;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{

    /// <summary>
    /// ニューウィザードページViewModelインターフェース
    /// </summary>
    public interface INewWizardPageViewModel
    {
        #region プロパティ
        /// <summary>
        /// ページタイトル
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 実行ボタン名称
        /// Functionウィザードの適用ボタンのように、
        /// ページ毎に実行ボタンの名称を変えたい場合に使用する。
        /// </summary>
        /// <remarks>
        /// 【使い方】
        /// ハンドラはCommand_DoExtensionに紐付いています。
        /// 実行ボタンの名称を設定したいViewModelで、
        /// public string ExtensionName
        /// {
        ///     get
        ///     {
        ///         return Properties.Resources.XXX;
        ///     }
        /// }
        /// 
        /// とプロパティを作っておいて下さい。
        /// </remarks>
        string ExtensionName { get; }
        #endregion プロパティ

        #region メソッド
        /// <summary>
        /// ページ遷移(現在位置から次ページを開く時)
        /// </summary>
        /// <param name="back">現ページ→次ページの前ページを表示する時はtrue、
        /// 現ページ→次ページを表示する時はfalse。
        /// </param>
        void OnActive(bool back);

        /// <summary>
        /// ページ遷移(前ページへ戻る時))
        /// </summary>
        /// <param name="back">前ページへ戻る時はtrue。次ページへ進む時はfalse</param>
        /// <returns>true:タブ移動を許可する。false:タブの移動を拒否する。</returns>
        bool OnLeave(bool back);

        /// <summary>
        /// 実行ボタン時に動く処理
        /// </summary>
        /// <param name="parameter">Functionウィザードの場合、FunctionWizard.xaml、NotApply時はnull</param>
        /// <returns>処理結果</returns>
        bool DoExtension(object parameter);

        /// <summary>
        /// ニューウィザード実行ボタン有効可無
        /// </summary>
        /// <param name="parameter">Functionウィザードの場合、FunctionWizard.xaml、NotApply時はnull</param>
        /// <returns>処理結果</returns>
        bool CanDoExtension(object parameter);
        #endregion メソッド
    }
}
