/*
 * A service locator built on IServiceProvider that resolves one instance by type and optional key,
 * or all instances, in typed and untyped forms.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library.Services
{
	public interface IServiceLocator : IServiceProvider
	{
		object GetInstance(Type serviceType);
		object GetInstance(Type serviceType, string key);
		IEnumerable<object> GetAllInstances(Type serviceType);

		TService GetInstance<TService>();
		TService GetInstance<TService>(string key);
		IEnumerable<TService> GetAllInstances<TService>();
	}
}
