/*
 * Wraps a module description for display, resolving its icon to an absolute pack URI once at
 * construction while the other properties read through to the wrapped info.
 */
using Fb2Library.Modularity;
using System;
namespace Fb2Library.Options
{
	internal sealed class ModuleInfoViewModel
	{
		private readonly ModuleInfo moduleInfo;
		private readonly Uri moduleIcon;
		public ModuleInfoViewModel(ModuleInfo moduleInfo)
		{
			this.moduleInfo = moduleInfo;
			if (moduleInfo != null)
			{
				if (string.IsNullOrEmpty(moduleInfo.ModuleIcon))
				{
					// An empty or null icon falls back to a built-in placeholder image.
					this.moduleIcon = new Uri("pack://application:,,,/Resources/Modules/Unknown.png", UriKind.RelativeOrAbsolute);
					return;
				}
				this.moduleIcon = new Uri(moduleInfo.ModuleIcon, UriKind.RelativeOrAbsolute);
				if (!this.moduleIcon.IsAbsoluteUri)
				{
					Uri uri = new Uri("pack://application:,,,/Resources/Modules/");
					this.moduleIcon = new Uri(uri, this.moduleIcon);
					return;
				}
			}
			else
			{
				throw new ArgumentNullException("moduleInfo");
			}
		}
		public string ModuleName
		{
			get
			{
				return this.moduleInfo.ModuleName;
			}
		}
		public string FriendlyName
		{
			get
			{
				string result;
				// Only null falls back to ModuleName; an empty FriendlyName is returned as is.
				if ((result = this.moduleInfo.FriendlyName) == null)
				{
					result = this.moduleInfo.ModuleName;
				}
				return result;
			}
		}
		public string Description
		{
			get
			{
				return this.moduleInfo.Description;
			}
		}
		public Uri ModuleIcon
		{
			get
			{
				return this.moduleIcon;
			}
		}
		public bool IsBundled
		{
			get
			{
				// True when Ref is null or empty.
				return string.IsNullOrEmpty(this.moduleInfo.Ref);
			}
		}
	}
}
