/*
 * XAML markup extension that returns the value a named style assigns to a dependency property. It
 * searches the application resources for the style, then walks the style's BasedOn chain. A value
 * that is itself a markup extension is resolved with the caller's service provider before it is
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Linq;

namespace ClassLibrary
{
    public class ValueFromStyleExtension : MarkupExtension
    {
        public ValueFromStyleExtension() { }

        public object StyleKey { get; set; }
        public DependencyProperty Property { get; set; }

        /// <summary>
        /// Returns null unless both StyleKey and Property are set.
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (StyleKey == null || Property == null)
                return null;

            var res = GetValueFromStyle(StyleKey, Property);
            // Resolves values such as a nested resource reference here instead of returning the
            // extension object.
            if (res is MarkupExtension)
                return (res as MarkupExtension).ProvideValue(serviceProvider);
            else
                return res;
        }

        /// <summary>
        /// Only plain Setters are searched, not triggers. The most derived style that sets the
        /// property wins; when no style in the chain sets it, or the key is not found, the result
        /// is null.
        /// </summary>
        static public object GetValueFromStyle(object styleKey, DependencyProperty property)
        {
            var style = Application.Current.TryFindResource(styleKey) as Style;
            while (style != null)
            {
                var stp = style.Setters.OfType<Setter>().FirstOrDefault(s => s.Property == property);
                if (stp != null)
                    return stp.Value;
                style = style.BasedOn;
            }

            return null;
        }
    }
}
