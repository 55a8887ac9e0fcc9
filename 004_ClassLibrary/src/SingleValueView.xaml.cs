/*
 * Code-behind for a user control that, once loaded, selects all text in m_txtValue and gives it
 * focus, so typing replaces the shown value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// SingleValueView.xaml の相互作用ロジック
    /// </summary>
    public partial class SingleValueView : UserControl
    {
        public SingleValueView()
        {
            try
            {
                InitializeComponent();
                Loaded += new RoutedEventHandler(SingleValueView_Loaded);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void SingleValueView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                m_txtValue.SelectAll();
                m_txtValue.Focus();
            }
            catch (Exception ex)
            {
                // Failures here are logged but not rethrown, unlike in the constructor, so loading
                // continues.
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
