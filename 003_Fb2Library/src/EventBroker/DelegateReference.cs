using System;
using System.Reflection;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// Holds a delegate strongly, or only its target weakly so that the subscriber can still be
	/// collected.
	/// </summary>
	internal sealed class DelegateReference
	{
		private readonly Delegate @delegate;
		private readonly WeakReference weakReference;
		private readonly MethodInfo method;
		private readonly Type delegateType;

		public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
		{
			if (@delegate == null)
				throw new ArgumentNullException("delegate");

			if (keepReferenceAlive || @delegate.Target == null)
			{
				this.@delegate = @delegate;
			}
			else
			{
				weakReference = new WeakReference(@delegate.Target);
				method = @delegate.Method;
				delegateType = @delegate.GetType();
			}
		}

		/// <summary>
		/// Null once the target has been collected.
		/// </summary>
		public Delegate Target
		{
			get
			{
				if (@delegate != null)
					return @delegate;
				object target = weakReference.Target;
				return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
			}
		}
	}
}
