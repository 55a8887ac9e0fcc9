/*
 * Code-behind for the pattern settings control. It only loads its XAML layout through
 * InitializeComponent and sets no DataContext or handlers.
 */
using System.Windows;
using System.Windows.Controls;

using ResourceServiceLib.Properties;
using ClassLibrary;

using DataClass;

namespace MelraRel
{
    /// <summary>
    /// PatternSetting.xaml の相互作用ロジック
    /// パターン設定
    /// </summary>
    public partial class PatternSetting : UserControl
    {

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PatternSetting()
        {
            InitializeComponent();
        }
        #endregion


    }


}
