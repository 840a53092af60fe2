using System;
using System.Runtime.Serialization;

namespace Fb2Library
{
	/// <summary>
	/// Thrown when the user declines a step (a dialog closed with Cancel, a veto of the switch), so
	/// the operation stops without an error report.
	/// </summary>
	[Serializable]
	public class UserCanceledException : OperationCanceledException
	{
		public UserCanceledException()
		{
		}

		public UserCanceledException(string message) : base(message)
		{
		}

		protected UserCanceledException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
