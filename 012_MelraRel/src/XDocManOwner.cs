/*
 * Base class that keeps an XDocMan reference for subclasses and raises PropertyChanged so bindings
 * can refresh.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace MelraRel
{
    /// <summary>
    /// XDocManクラスのプロパティ変更に関わるクラスです。
    /// </summary>
    public class XDocManOwner : INotifyPropertyChanged
    {
        protected XDocMan docMan_;

        public XDocManOwner(XDocMan donMan)
        {
            docMan_ = donMan;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing is raised; the caller's member
            // name fills propertyName by default.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
