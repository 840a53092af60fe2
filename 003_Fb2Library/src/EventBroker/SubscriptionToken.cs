using System;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// Identifies one subscription, so that it can be removed later.
	/// </summary>
	public class SubscriptionToken : IEquatable<SubscriptionToken>
	{
		private readonly Guid token = Guid.NewGuid();

		public bool Equals(SubscriptionToken other)
		{
			return other != null && token.Equals(other.token);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj) || Equals(obj as SubscriptionToken);
		}

		public override int GetHashCode()
		{
			return token.GetHashCode();
		}
	}
}
