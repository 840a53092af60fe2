using System;
using System.Collections.Generic;

namespace Fb2Library.Services
{
	/// <summary>
	/// The MIME types the program names in its code: FB2 documents and FB2 documents packed one to
	/// a zip archive. GetFilter makes an open/save dialog filter from a type.
	/// </summary>
	public static class DefaultMimeTypes
	{
		public static readonly IMimeType Fb2 = new MimeType("application/x-fictionbook+xml", "FictionBook 2.0 document", null, ".fb2") { Preferable = true };
		public static readonly IMimeType ApplicationFb = new MimeType("application/x-zip-compressed-fb2", "FictionBook 2.0 document (zip)", "application/zip", ".fb2.zip") { Preferable = true };

		public static IMimeType FictionBook
		{
			get { return Fb2; }
		}

		public static string GetFilter(IMimeType mimeType)
		{
			var patterns = new List<string>();
			foreach (string extension in mimeType.Extensions)
				patterns.Add("*" + extension);
			return mimeType.Description + "|" + string.Join(";", patterns);
		}
	}

	/// <summary>
	/// A MIME type with its extensions (with the leading dot, the first the default one); two
	/// types are equal when their names are.
	/// </summary>
	public sealed class MimeType : IMimeType
	{
		private readonly string name;
		private readonly string description;
		private readonly string subClass;
		private readonly IList<string> extensions;
		private readonly IList<string> aliases = new List<string>();
		private readonly IList<string> subClasses = new List<string>();

		public MimeType(string name, string description, string subClass, params string[] extensions)
		{
			this.name = name;
			this.description = description;
			this.subClass = subClass;
			this.extensions = extensions;
			if (subClass != null)
				subClasses.Add(subClass);
		}

		public string Name
		{
			get { return name; }
		}

		public string MediaType
		{
			get { return name.Substring(0, name.IndexOf('/')); }
		}

		public string SubType
		{
			get { return name.Substring(name.IndexOf('/') + 1); }
		}

		public string Description
		{
			get { return description; }
		}

		public IList<string> Extensions
		{
			get { return extensions; }
		}

		public string DefaultExtension
		{
			get { return extensions.Count > 0 ? extensions[0] : null; }
		}

		public string SubClass
		{
			get { return subClass; }
		}

		public IList<string> Aliases
		{
			get { return aliases; }
		}

		public IList<string> SubClasses
		{
			get { return subClasses; }
		}

		public bool Preferable { get; set; }

		public override bool Equals(object obj)
		{
			var other = obj as IMimeType;
			return other != null && string.Equals(name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(name);
		}

		public override string ToString()
		{
			return name;
		}
	}
}
