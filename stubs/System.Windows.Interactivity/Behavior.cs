// Stand-in for System.Windows.Interactivity's Behavior<T> (not served here): attaching keeps the
// object as AssociatedObject and calls OnAttached.
namespace System.Windows.Interactivity
{
	public abstract class Behavior<T> : DependencyObject where T : DependencyObject
	{
		protected T AssociatedObject { get; private set; }

		public void Attach(DependencyObject dependencyObject)
		{
			AssociatedObject = (T)dependencyObject;
			OnAttached();
		}

		protected virtual void OnAttached()
		{
		}
	}
}
