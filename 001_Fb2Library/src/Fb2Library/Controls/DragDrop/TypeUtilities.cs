namespace Fb2Library.Controls.DragDrop
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Finds the type dragged items have in common, and lists them under it.
    /// </summary>
    public static class TypeUtilities
    {
        /// <summary>
        /// A List&lt;T&gt; of the items, T being their common base class, so a drop target can check the element type.
        /// </summary>
        public static IList CreateDynamicallyTypedList(IEnumerable source)
        {
            Type type = GetCommonBaseClass(source);
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (object item in source)
            {
                list.Add(item);
            }
            return list;
        }

        public static Type GetCommonBaseClass(IEnumerable e)
        {
            Type[] types = e.Cast<object>().Select(o => o.GetType()).ToArray();
            return GetCommonBaseClass(types);
        }

        /// <summary>
        /// The nearest class all the types derive from; object for none.
        /// </summary>
        public static Type GetCommonBaseClass(Type[] types)
        {
            if (types.Length == 0)
            {
                return typeof(object);
            }
            Type result = types[0];
            for (int i = 1; i < types.Length; i++)
            {
                while (!result.IsAssignableFrom(types[i]))
                {
                    result = result.BaseType;
                }
            }
            return result;
        }
    }
}
