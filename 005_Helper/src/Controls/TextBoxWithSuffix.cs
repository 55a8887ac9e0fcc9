/*
 * A text box that adds a Suffix string property and an IsEditing flag that follows keyboard focus.
 * The focus overrides set the flag, and its setter raises PropertyChanged, so bindings to
 * IsEditing refresh when focus arrives or leaves.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Helper.Controls
{
    public class TextBoxWithSuffix : TextBox, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SuffixProperty =
            DependencyProperty.Register(nameof(Suffix), typeof(string), typeof(TextBoxWithSuffix), new UIPropertyMetadata(string.Empty));

        public string Suffix
        {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }

        /// <summary>
        /// Backing field for IsEditing; writing it directly skips the change notification.
        /// </summary>
        public bool IsEditing_ = false;
        public bool IsEditing
        {
            get
            {
                return IsEditing_;
            }
            set
            {
                IsEditing_ = value;
                NotifyPropertyChanged();
            }
        }

        static TextBoxWithSuffix()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxWithSuffix), new FrameworkPropertyMetadata(typeof(TextBoxWithSuffix)));
        }

        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewGotKeyboardFocus(e);
            IsEditing = true;
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // The flag turns true after the base handling runs on gaining focus, but turns false
            // here before it, so it is already cleared when the base class processes the loss of
            // focus.
            IsEditing = false;
            base.OnPreviewLostKeyboardFocus(e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
