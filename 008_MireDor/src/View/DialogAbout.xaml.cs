/*
 * Shows an about window with the entry assembly's file version as Version, binds the window to
 * itself, and closes on a button click.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace MireDor.View {
  /// <summary>
  /// バージョン情報-アプリケーション
  /// </summary>
  public partial class DialogAbout : Window {
    /// <summary>
    /// バージョン
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DialogAbout() {
      InitializeComponent();

      var ver = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
      Version = "Ver." + ver.FileMajorPart + "." + ver.FileMinorPart + "." + ver.FileBuildPart;

      // This is set after Version is filled, because Version raises no change notice.
      this.DataContext = this;
    }
    
    private void Button_Click(object sender, RoutedEventArgs e) {
      Close();
    }

  }
}
