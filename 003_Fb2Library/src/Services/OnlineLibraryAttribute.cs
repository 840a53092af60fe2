using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Fb2Library.Services
{
	/// <summary>
	/// Exports an <see cref="IOnlineLibrary"/> for the library site at HostUri.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class OnlineLibraryAttribute : ExportAttribute, IOnlineLibraryMetadata
	{
		private readonly string hostUri;

		public OnlineLibraryAttribute([Localizable(false)] string hostUri)
			: base(typeof(IOnlineLibrary))
		{
			this.hostUri = hostUri;
		}

		public string HostUri
		{
			get { return hostUri; }
		}
	}
}
