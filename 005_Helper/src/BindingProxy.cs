/*
 * Holds one arbitrary value as a dependency property on a Freezable. XAML can then place it in
 * resources and bind Value from elements outside the visual tree.
 */
using System.Windows;

namespace Helper
{
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Freezable requires this factory, and WPF calls it when it clones the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
