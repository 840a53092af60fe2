// A working replacement for the unserved DevExpress library: a dictionary key made of several values.
using System;

namespace DevExpress.Utils
{
	public class MultiKey
	{
		readonly object[] keys;

		public MultiKey(object[] keys)
		{
			this.keys = keys;
		}

		public override bool Equals(object obj)
		{
			MultiKey other = obj as MultiKey;
			if (other == null || other.keys.Length != keys.Length)
				return false;
			for (int i = 0; i < keys.Length; i++)
			{
				if (!Equals(keys[i], other.keys[i]))
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hash = keys.Length;
			foreach (object key in keys)
				hash = hash * 31 + (key == null ? 0 : key.GetHashCode());
			return hash;
		}
	}
}
