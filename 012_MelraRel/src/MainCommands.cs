/*
 * Declares the routed commands for the main window's menus and page buttons as shared static
 * instances. Each one is exposed through a read-only property over a readonly field. The commands
 * carry no logic themselves; controls bind to these instances, and the CommandBindings found up
 * the element tree decide whether a command can run and what it does.
 */
using System.Windows.Input;

namespace MelraRel
{
    /// <summary>
    /// メインウィンドウのメニュー・ページボタンのコマンド(処理はMainWindowのCommandBindings)
    /// </summary>
    public static class MainCommands
    {
        /// <summary>
        /// Command targets match by object identity, so every binding must use this same instance;
        /// the static readonly field gives one instance per application domain.
        /// </summary>
        public static RoutedCommand CsvSave { get { return CsvSave_; } }
        /// <summary>
        /// Static field initializers run before the class is first used, so the property never
        /// returns null.
        /// </summary>
        private static readonly RoutedCommand CsvSave_ = new RoutedCommand();

        /// <summary>
        /// ページ切り替え(CommandParameterはWindowCommandParam)
        /// </summary>
        public static RoutedCommand ViewPageChange { get { return ViewPageChange_; } }
        private static readonly RoutedCommand ViewPageChange_ = new RoutedCommand();

        /// <summary>
        /// SimpleMode and NormalMode are separate commands, so each one needs its own binding.
        /// </summary>
        public static RoutedCommand SimpleMode { get { return SimpleMode_; } }
        private static readonly RoutedCommand SimpleMode_ = new RoutedCommand();

        public static RoutedCommand NormalMode { get { return NormalMode_; } }
        private static readonly RoutedCommand NormalMode_ = new RoutedCommand();

        public static RoutedCommand ComFtpUpload { get { return ComFtpUpload_; } }
        private static readonly RoutedCommand ComFtpUpload_ = new RoutedCommand();

        public static RoutedCommand ComFtpDownload { get { return ComFtpDownload_; } }
        private static readonly RoutedCommand ComFtpDownload_ = new RoutedCommand();

        public static RoutedCommand ComActivateMireDor { get { return ComActivateMireDor_; } }
        private static readonly RoutedCommand ComActivateMireDor_ = new RoutedCommand();

        public static RoutedCommand ComFtpUploadSoundSourceDifference { get { return ComFtpUploadSoundSourceDifference_; } }
        private static readonly RoutedCommand ComFtpUploadSoundSourceDifference_ = new RoutedCommand();

        public static RoutedCommand ComFtpDownloadSoundSourceDifference { get { return ComFtpDownloadSoundSourceDifference_; } }
        private static readonly RoutedCommand ComFtpDownloadSoundSourceDifference_ = new RoutedCommand();

        public static RoutedCommand ComFtpUploadTimer { get { return ComFtpUploadTimer_; } }
        private static readonly RoutedCommand ComFtpUploadTimer_ = new RoutedCommand();

        public static RoutedCommand MtMaintenance { get { return MtMaintenance_; } }
        private static readonly RoutedCommand MtMaintenance_ = new RoutedCommand();

        public static RoutedCommand HelpUserSetting { get { return HelpUserSetting_; } }
        private static readonly RoutedCommand HelpUserSetting_ = new RoutedCommand();

        public static RoutedCommand HelpRemoteMaintenance { get { return HelpRemoteMaintenance_; } }
        private static readonly RoutedCommand HelpRemoteMaintenance_ = new RoutedCommand();

        public static RoutedCommand HelpAbout { get { return HelpAbout_; } }
        private static readonly RoutedCommand HelpAbout_ = new RoutedCommand();

        public static RoutedCommand SendTest { get { return SendTest_; } }
        private static readonly RoutedCommand SendTest_ = new RoutedCommand();

        /// <summary>
        /// When no CommandBinding for a command is in the route, WPF reports that it cannot
        /// execute, so a control bound to it is shown disabled.
        /// </summary>
        public static RoutedCommand DebugOption { get { return DebugOption_; } }
        private static readonly RoutedCommand DebugOption_ = new RoutedCommand();
    }
}
