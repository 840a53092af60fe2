using System;
using System.Reflection;

namespace Fb2Library.Config
{
	/// <summary>
	/// The name a language is offered under: the text itself, or with ResourceType set, the name
	/// of a static string property of that resource class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class LanguageResourceAttribute : Attribute
	{
		private readonly string name;

		public LanguageResourceAttribute(string name)
		{
			this.name = name;
		}

		public Type ResourceType { get; set; }

		public string DisplayName
		{
			get
			{
				if (ResourceType == null)
					return name;
				return (string)ResourceType.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);
			}
		}
	}
}
