// Stand-in for System.Windows.Interactivity (the Blend SDK assembly for WPF behaviours), which no
// package registry here serves. It holds only what Helper.ViewModelDisposeBehavior uses:
// Behavior<T> with AssociatedObject, OnAttached and OnDetaching, and Attach/Detach that set
// AssociatedObject and call them. 012 DataSource.cs names the namespace and uses nothing in it.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
