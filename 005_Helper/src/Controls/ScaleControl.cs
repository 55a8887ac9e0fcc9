/*
 * Declares a templated scale control that only carries settings. The start and end values, stroke
 * thickness, brush and width are stored as dependency properties, and no code here draws anything.
 * The static constructor points the default style key at this type. The appearance must therefore
 * come from a style keyed by ScaleControl, whose template reads these properties through bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helper.Controls
{
    public class ScaleControl : Control
    {
        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register(nameof(Start), typeof(double), typeof(ScaleControl), new UIPropertyMetadata((double)0));
        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register(nameof(End), typeof(double), typeof(ScaleControl), new UIPropertyMetadata((double)100.0));
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(ScaleControl), new UIPropertyMetadata((double)1.0));
        public static readonly DependencyProperty ScaleBrushProperty =
            DependencyProperty.Register(nameof(ScaleBrush), typeof(Brush), typeof(ScaleControl), new UIPropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty ScaleWidthProperty =
            DependencyProperty.Register(nameof(ScaleWidth), typeof(double), typeof(ScaleControl), new UIPropertyMetadata(1.0));

        public double Start
        {
            get { return (double)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }

        public double End
        {
            get { return (double)GetValue(EndProperty); }
            set { SetValue(EndProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public Brush ScaleBrush
        {
            get { return (Brush)GetValue(ScaleBrushProperty); }
            set { SetValue(ScaleBrushProperty, value); }
        }

        public double ScaleWidth
        {
            get { return (double)GetValue(ScaleWidthProperty); }
            set { SetValue(ScaleWidthProperty, value); }
        }

        static ScaleControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScaleControl), new FrameworkPropertyMetadata(typeof(ScaleControl)));
        }
    }
}
