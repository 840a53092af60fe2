using System;
using System.ComponentModel.Composition;

namespace Fb2Library.Services
{
	/// <summary>
	/// Exports a member as an <see cref="IVariable"/> of the folder patterns.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ExportVariableAttribute : ExportAttribute
	{
		public ExportVariableAttribute()
			: base(typeof(IVariable))
		{
		}

		public string Description { get; set; }
	}
}
