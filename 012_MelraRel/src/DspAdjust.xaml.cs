/*
 * Code-behind for a user control that only loads its XAML-defined content in the constructor and
 * adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DataClass;
using System.Xml.Serialization;

namespace MelraRel
{
    /// <summary>
    /// DspAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class DspAdjust : UserControl
    {
        public DspAdjust()
        {
            InitializeComponent();
        }
    }
}
