/*
 * A MEF metadata attribute that exports the marked class as IModule. It carries the values that
 * importers read back through IModuleExport.
 */
using System;
using System.ComponentModel.Composition;

namespace Fb2Library.Modularity
{
	/// <summary>
	/// Exports a class as a module; the module's name is its type's name.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ModuleExportAttribute : ExportAttribute, IModuleExport
	{
		private readonly Type moduleType;

		public ModuleExportAttribute(Type moduleType)
			: base(typeof(IModule))
		{
			if (moduleType == null)
				throw new ArgumentNullException("moduleType");

			this.moduleType = moduleType;
			// Uses the name without its namespace, so two module types of the same name in
			// different namespaces get the same ModuleName.
			ModuleName = moduleType.Name;
		}

		public string ModuleName { get; private set; }

		public Type ModuleType
		{
			get { return moduleType; }
		}

		/// <summary>
		/// Left unset, this is WhenAvailable, the enum's first value.
		/// </summary>
		public InitializationMode InitializationMode { get; set; }

		public string[] DependsOnModuleNames { get; set; }

		public string FriendlyName { get; set; }

		public string Description { get; set; }

		public string ModuleIcon { get; set; }
	}
}
