/*
 * Chooses a DataTemplate for an output-pattern unit item. The item's runtime type, and for
 * VxUnitData also its Model, gives a resource key. That key is then resolved with FindResource on
 * the nearest ContentControl, found by walking up the visual tree from the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelraRel.CommonCtrl.Pattern {
	public class COutPatternDataTemplateSelector : DataTemplateSelector {
		/// <summary>
		/// Returns the container itself when it is already a T, otherwise its first T ancestor, or
		/// null once the walk passes the root.
		/// </summary>
		protected DependencyObject GetParentElement<T>(DependencyObject container) {
			DependencyObject target = container;
			while (target != null) {
				if (target is T) break;
				target = System.Windows.Media.VisualTreeHelper.GetParent(target);
			}
			return target;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			ContentControl element = (ContentControl)GetParentElement<ContentControl>(container);
			if (element == null) return null;
			string res = null;
			if (item is ControlOutputPattern.DataSource.VxUnitData) {
				string m = ((ControlOutputPattern.DataSource.VxUnitData)item).Model;
				if (m == AppConst.VXModel_3004 || m == AppConst.VXModel_3008) res = "VX-3000F";
				else if (m == AppConst.VXModel_3016) res = "VX-3016F";
			} else if (item is ControlOutputPattern.DataSource.PmUnitData) {
				res = "VX-3000PM";
			} else if (item is ControlOutputPattern.DataSource.Rm500UnitData) {
				res = "RM-500";
			}
			// An unknown item type or model gets no key, so no template is selected.
			if (res == null) return null;
			return (DataTemplate)element.FindResource(res);
		}
	}
}
