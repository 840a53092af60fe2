using System;

internal sealed class TypePairKey
{
	private Type m_field1;

	private Type m_field2;

	internal TypePairKey(Type field1, Type field2)
	{
		this.m_field1 = field1;
		this.m_field2 = field2;
	}

	public override int GetHashCode()
	{
		// Overflow wraps silently in the default unchecked context. A null first type throws here,
		// even though Equals tolerates nulls.
		return this.m_field1.GetHashCode() + 29 * this.m_field2.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		if (this == obj)
		{
			return true;
		}
		TypePairKey typePairKey = obj as TypePairKey;
		if (typePairKey == null)
		{
			return false;
		}
		// object.Equals compares Type identity, and treats two null fields as equal.
		return object.Equals(this.m_field1, typePairKey.m_field1) && object.Equals(this.m_field2, typePairKey.m_field2);
	}
}
