/*
 * Picks the DataTemplate for an RmInputData item from the TemplateType stored in the Tag of the
 * nearest enclosing ContentControl, choosing the Talk variant when the item is an RmTalkInputData.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static MelraRel.EventRmInput.RmDataSource;

namespace MelraRel.CommonCtrl {
    public class EventRmDataTemplateSelector : DataTemplateSelector {
        /// <summary>
        /// Walks up the visual tree starting at container itself and returns the first element of
        /// type T, or null once the root is passed.
        /// </summary>
        protected DependencyObject GetParentElement<T>( DependencyObject container) {
            var Parent = container;
            while( null != Parent && false == (Parent is T)) {
                Parent = VisualTreeHelper.GetParent( Parent);
            }

            return Parent;
        }

        public override DataTemplate SelectTemplate( object item, DependencyObject container) {
            var ccMe = this.GetParentElement<ContentControl>( container) as ContentControl;
            if( null == ccMe) {
                return null;
            }

            var infoMe = (item as RmInputData);
            if( infoMe == null) {
                return null;
            }

            bool isTalk  = (infoMe is RmTalkInputData);
            // Tag must hold a boxed TemplateType; modes not listed here yield null, as do items
            // that are not RmInputData.
            var  tpMode  = (TemplateType)ccMe.Tag;
            switch( tpMode) {
            case TemplateType.Function: 
                return (DataTemplate)ccMe.FindResource( isTalk ? "TalkFunction" : "DefaultFunction" );

            case TemplateType.COutPattern:
            case TemplateType.Data1:
            case TemplateType.Data2:
            case TemplateType.Data3:
                return (DataTemplate)ccMe.FindResource( isTalk ? "TalkParameter" : "DefaultParameter" );
            }
            return null;
        }
    }
}
