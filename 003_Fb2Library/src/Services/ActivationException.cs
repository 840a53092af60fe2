using System;

namespace Fb2Library.Services
{
	/// <summary>
	/// Thrown when a service locator cannot give the requested instance.
	/// </summary>
	public class ActivationException : Exception
	{
		public ActivationException(string message)
			: base(message)
		{
		}

		public ActivationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
