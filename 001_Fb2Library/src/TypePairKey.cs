/*
 * Acts as a value-equality key for an ordered pair of types and is equal only when both the source
 * and target types match.
 */
using System;

internal sealed class TypePairKey
{
	private Type sourceType;

	private Type targetType;

	internal TypePairKey(Type sourceType, Type targetType)
	{
		this.sourceType = sourceType;
		this.targetType = targetType;
	}

	public override int GetHashCode()
	{
		// Scaling the target hash by 29 usually gives swapped pairs such as (int, string) and
		// (string, int) different hashes.
		return this.sourceType.GetHashCode() + 29 * this.targetType.GetHashCode();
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
		return object.Equals(this.sourceType, typePairKey.sourceType) && object.Equals(this.targetType, typePairKey.targetType);
	}
}
