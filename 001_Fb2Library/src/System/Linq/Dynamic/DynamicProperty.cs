/*
 * A name and type pair, both required to be non-null at construction and read-only outside the
 * class afterwards.
 */
namespace System.Linq.Dynamic
{
	public class DynamicProperty
	{
		public DynamicProperty(string name, Type type)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (type == null)
				throw new ArgumentNullException("type");
			Name = name;
			Type = type;
		}

		public string Name { get; private set; }

		public Type Type { get; private set; }
	}
}
