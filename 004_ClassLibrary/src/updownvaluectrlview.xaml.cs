/*
 * Hosts a value control whose popup openings and closings are reported to ancestor elements
 * through a bubbling routed event carrying an IsOpened flag. After the popup closes, focus goes
 * back to ValueBtn.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ClassLibrary
{
	public partial class UpDownValueCtrlView : UserControl
	{
        /// <summary>
        /// Bubble routing lets any containing element handle the event, either through AddHandler
        /// or through the CLR event below.
        /// </summary>
        public static readonly RoutedEvent ChildPopupIsOpenChangedEvent =
            EventManager.RegisterRoutedEvent(
                "ChildPopupIsOpenChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(UpDownValueCtrlView));
        
        public event RoutedEventHandler ChildPopupIsOpenChanged
        {
            add { AddHandler(ChildPopupIsOpenChangedEvent, value); }
            remove { RemoveHandler(ChildPopupIsOpenChangedEvent, value); }
        }

        public UpDownValueCtrlView()
		{
			this.InitializeComponent();
		}

        private void Popup_Opened(object sender, System.EventArgs e)
        {
            this.RaiseEvent(new NotifyChildPopupIsOpenChangedEventArgs(ChildPopupIsOpenChangedEvent, this, true));
        }

        private void Popup_Closed(object sender, System.EventArgs e)
        {
            this.RaiseEvent(new NotifyChildPopupIsOpenChangedEventArgs(ChildPopupIsOpenChangedEvent, this, false));

            // Focus moves only after the closed notification is raised, so handlers run before
            // ValueBtn takes focus.
            ValueBtn.Focus();
        }
    }

    public class NotifyChildPopupIsOpenChangedEventArgs : RoutedEventArgs
    {
        public NotifyChildPopupIsOpenChangedEventArgs(RoutedEvent routedevent, object src, bool bOpen)
            : base (routedevent, src)
        {
            IsOpened = bOpen;
        }

        /// <summary>
        /// True for the open notification and false for the closed one; only the constructor sets
        /// it.
        /// </summary>
        public bool IsOpened
        {
            get;
            private set;
        }
    }
}
