/*
 * Gives every IServiceLocator lookup form (typed, keyed and untyped) one path to the two abstract
 * methods a subclass supplies. The single-instance forms all go through GetInstance(Type, string),
 * with a null key when none is given. The generic forms cast the untyped result to the requested
 * type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fb2Library.Services
{
	/// <summary>
	/// Base of a service locator: every lookup goes through DoGetInstance and DoGetAllInstances;
	/// other failures come out as ActivationException.
	/// </summary>
	public abstract class ServiceLocatorImplBase : IServiceLocator
	{
		public object GetService(Type serviceType)
		{
			return GetInstance(serviceType, null);
		}

		public object GetInstance(Type serviceType)
		{
			return GetInstance(serviceType, null);
		}

		public object GetInstance(Type serviceType, string key)
		{
			try
			{
				return DoGetInstance(serviceType, key);
			}
			catch (ActivationException)
			{
				// The subclass already reported an activation failure, so it is rethrown as it is
				// and not wrapped a second time.
				throw;
			}
			catch (Exception ex)
			{
				// string.Format writes a null key as empty, so a keyless lookup of a type named
				// Foo reports key "".
				throw new ActivationException(string.Format(CultureInfo.CurrentCulture, "Activation error occurred while trying to get instance of type {0}, key \"{1}\"", serviceType.Name, key), ex);
			}
		}

		public IEnumerable<object> GetAllInstances(Type serviceType)
		{
			try
			{
				return DoGetAllInstances(serviceType);
			}
			catch (Exception ex)
			{
				throw new ActivationException(string.Format(CultureInfo.CurrentCulture, "Activation error occurred while trying to get all instances of type {0}", serviceType.Name), ex);
			}
		}

		public TService GetInstance<TService>()
		{
			return (TService)GetInstance(typeof(TService), null);
		}

		public TService GetInstance<TService>(string key)
		{
			return (TService)GetInstance(typeof(TService), key);
		}

		public IEnumerable<TService> GetAllInstances<TService>()
		{
			return GetAllInstances(typeof(TService)).Cast<TService>();
		}

		protected abstract object DoGetInstance(Type serviceType, string key);

		protected abstract IEnumerable<object> DoGetAllInstances(Type serviceType);
	}
}
