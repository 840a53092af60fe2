// BLToolkit: a working replacement over linq2db. GetAccessor builds linq2db's mapping of the type up front.
using System;
using BLToolkit.Mapping;

namespace BLToolkit.Reflection
{
	public class TypeAccessor
	{
		private TypeAccessor(Type type)
		{
			Type = type;
		}

		public Type Type { get; private set; }

		public static TypeAccessor GetAccessor(Type originalType)
		{
			MetadataReader.Schema.GetEntityDescriptor(originalType);
			return new TypeAccessor(originalType);
		}
	}
}
