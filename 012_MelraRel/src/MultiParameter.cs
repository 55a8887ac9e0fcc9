/*
 * Bundles two values into one Freezable so they can travel together as a single parameter object.
 * CreateInstanceCore returns a fresh empty instance, which Freezable uses when it clones.
 */
using System.Windows;

namespace MelraRel
{
	// 2つの値をまとめて渡すためのパラメータ
	public class MultiParameter : Freezable
	{
		/// <summary>
		/// Both properties default to a boxed int 0, not null, until they are set.
		/// </summary>
		public static readonly DependencyProperty Param1Property = DependencyProperty.Register("Param1", typeof(object), typeof(MultiParameter), new FrameworkPropertyMetadata(0));
		public static readonly DependencyProperty Param2Property = DependencyProperty.Register("Param2", typeof(object), typeof(MultiParameter), new FrameworkPropertyMetadata(0));

		public MultiParameter()
		{
		}

		public object Param1
		{
			get
			{
				return GetValue(Param1Property);
			}
			set
			{
				SetValue(Param1Property, value);
			}
		}

		public object Param2
		{
			get
			{
				return GetValue(Param2Property);
			}
			set
			{
				SetValue(Param2Property, value);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			return new MultiParameter();
		}
	}
}
