using System;
using System.Collections.Concurrent;
using System.Windows;

namespace MelraRel
{
    public class App : Application
    {
        private bool _contentLoaded;

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            bool iscreateNew;
            using (System.Threading.Mutex m = new System.Threading.Mutex(true, "VX-3000 setting software", out iscreateNew))
            {
                if (iscreateNew)
                {
                    MelraRel.App app = new MelraRel.App();
                    app.InitializeComponent();

                    //起動できたら初期化
                    try
                    {
                        //ログ
                        //ログの固定文字列としてバージョン(AssemblyInfoで定義されている値)を設定します。
                        Log.LogBase.FixedHeaderString = String.Format("Ver.{0}.{1:D2}.{2:D3}", AppConst.SoftwareVersion_Major, AppConst.SoftwareVersion_Minor, AppConst.SoftwareVersion_Revision);

                        //ログの出力場所を設定
                        Log.LogBase.LogFolderPath = PathManager.LogFolderPath;

                        app.Run();
                    }
                    catch (Exception ex)
                    {
                        ex = GetInnerException(ex);
                        Log.DetailLog.Write("Exception: " + ex?.Message + "\n" + ex?.StackTrace?.ToString());
                        MessageBox.Show(
                            ResourceServiceLib.Properties.Resources.MsgErrorOccurred + "\n\n" + ex?.Message + "\n[" + ex?.TargetSite?.DeclaringType?.FullName + " : " + ex?.TargetSite?.Name + "]",
                            ApplicationName(), MessageBoxButton.OK, MessageBoxImage.Error);
                        app.Shutdown();
                    }
                }
                else
                {
                    MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInstanceDuplicated, ApplicationName(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }
        }


        /// <summary>
        ///  アプリケーション名を返している。
        /// </summary>
        /// <time>2016/02/01</time>
        /// <returns>アプリケーション名。Resources.ApplicationNameと共通。</returns>
        public static string ApplicationName()
        {
            try
            {
                return (PcDataSetting.Instance.ApplicationName == null ||
                        PcDataSetting.Instance.ApplicationName == string.Empty ? ResourceServiceLib.Properties.Resources.ApplicationName : PcDataSetting.Instance.ApplicationName);
            }
            catch (Exception)
            {
                return ResourceServiceLib.Properties.Resources.ApplicationName;
            }
        }

        /// <summary>
        /// 起動アプリケーションで発生した最下層の例外を取得する。
        /// </summary>
        /// <param name="e">例外情報</param>
        /// <returns>最下層の例外。</returns>
        public static Exception GetInnerException(Exception e)
        {
            if (e?.InnerException != null)
            {
                return GetInnerException(e.InnerException);
            }
            return e;
        }

        /// <summary>
        /// アプリケーション実行時に呼び出されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            if (!MelraRel.ApplicationContext.Instance.Initialize())
            {
                //ファイルを起動出来無い場合
                System.Environment.Exit(0);
                return;
            }
        }

        /// <summary>
        /// アプリケーション終了時に呼び出されます。
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            MelraRel.ApplicationContext.Instance.ExitInstance();

            MediaPlayer.Man.MediaPlayerStop(false);

            Log.OperationLog.Dispose();
            Log.DetailLog.Dispose();

            PathManager.DirectoryDelete(PathManager.TempFolder, true); // テンポラリ削除
        }


        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.Exit += new System.Windows.ExitEventHandler(this.Application_Exit);
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MelraRel;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
    }
}
