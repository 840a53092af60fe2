/*
 * Base for classes generated at run time with only properties. Its ToString lists the public
 * instance properties as {Name=value, ...}; for example, properties A=1 and B=x print {A=1, B=x},
 * in reflection order.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Reflection.Emit;

namespace System.Linq.Dynamic
{
	public abstract class DynamicClass
	{
		public
		override
		string ToString()
		{
			PropertyInfo[] array = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append('{');
			for (int i = 0; i < array.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(", ");
				}
				stringBuilder.Append(array[i].Name);
				stringBuilder.Append('=');
				stringBuilder.Append(array[i].GetValue(this, null));
			}
			stringBuilder.Append('}');
			return stringBuilder.ToString();
		}
	}

}
