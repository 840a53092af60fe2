/*
 * Builds classes derived from DynamicClass at run time, with one public read-write property for
 * each DynamicProperty. GetDynamicClass turns the property list into a signature string. Under a
 * lock on the cache, it either returns the class already built for that signature or emits a new
 * one into the single in-memory module that the singleton creates.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace System.Linq.Dynamic
{
	/// <summary>
	/// Emits classes derived from DynamicClass, one per distinct list of property names and types.
	/// </summary>
	internal sealed class DynamicClassFactory
	{
		public static readonly DynamicClassFactory Instance = new DynamicClassFactory();

		private readonly ModuleBuilder module;
		private readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

		private DynamicClassFactory()
		{
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("DynamicClasses"), AssemblyBuilderAccess.Run);
			module = assembly.DefineDynamicModule("Module");
		}

		public Type GetDynamicClass(IEnumerable<DynamicProperty> properties)
		{
			DynamicProperty[] list = properties.ToArray();
			// The signature joins each name and assembly-qualified type in order, so (Id int, Name
			// string) and (Name string, Id int) give two different classes.
			string signature = string.Join(";", list.Select(p => p.Name + ":" + p.Type.AssemblyQualifiedName));
			lock (classes)
			{
				Type type;
				if (!classes.TryGetValue(signature, out type))
				{
					type = CreateDynamicClass(list);
					classes.Add(signature, type);
				}
				return type;
			}
		}

		private Type CreateDynamicClass(DynamicProperty[] properties)
		{
			// Creation runs inside the lock, so classes.Count + 1 numbers the types DynamicClass1,
			// DynamicClass2 and so on without clashes.
			TypeBuilder builder = module.DefineType("DynamicClass" + (classes.Count + 1), TypeAttributes.Class | TypeAttributes.Public, typeof(DynamicClass));
			foreach (DynamicProperty property in properties)
			{
				// Each property gets a private backing field whose name is the property name with
				// a leading underscore. The getter loads this and the field and returns the value,
				// and the setter stores its argument into the field.
				FieldBuilder field = builder.DefineField("_" + property.Name, property.Type, FieldAttributes.Private);
				PropertyBuilder propertyBuilder = builder.DefineProperty(property.Name, PropertyAttributes.HasDefault, property.Type, null);
				MethodAttributes attributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
				MethodBuilder getter = builder.DefineMethod("get_" + property.Name, attributes, property.Type, Type.EmptyTypes);
				ILGenerator il = getter.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldfld, field);
				il.Emit(OpCodes.Ret);
				MethodBuilder setter = builder.DefineMethod("set_" + property.Name, attributes, null, new Type[] { property.Type });
				il = setter.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Stfld, field);
				il.Emit(OpCodes.Ret);
				propertyBuilder.SetGetMethod(getter);
				propertyBuilder.SetSetMethod(setter);
			}
			return builder.CreateType();
		}
	}
}
