using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace Fb2Library
{
	/// <summary>
	/// Hands the exports written in XAML (XamlExportsCollection) to MEF: every XamlExport added is
	/// offered to the imports its ExportDefinition satisfies, its value taken when it is asked for.
	/// </summary>
	public class XamlProvider : ExportProvider
	{
		static readonly List<XamlExport> exports = new List<XamlExport>();

		public static void AddExport( XamlExport export )
		{
			lock(exports)
			{
				exports.Add( export );
			}
		}

		protected override IEnumerable<Export> GetExportsCore( ImportDefinition definition, AtomicComposition atomicComposition )
		{
			XamlExport[] items;
			lock(exports)
			{
				items = exports.ToArray();
			}
			return items
				.Where( x => x.ExportDefinition != null && definition.IsConstraintSatisfiedBy( x.ExportDefinition ) )
				.Select( x => new Export( x.ExportDefinition, x.GetExportedValue ) )
				.ToList();
		}
	}
}
