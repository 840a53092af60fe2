using System;
using System.Windows;

namespace Fb2Library
{
	/// <summary>
	/// Предоставляет доступ к графическим скинам приложения.
	/// </summary>
	public static class Skins
	{
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> officeBlueSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/OfficeBlue.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> officeSilverSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/OfficeSilver.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> officeBlackSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/OfficeBlack.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// операционной системы Microsoft Windows Vista.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> vistaSkin = new Lazy<ResourceDictionary>(() => new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/Vista.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// операционной системы Microsoft Windows 7.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> windowsSevenSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/Seven.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> ribbonBlueSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/RibbonBlue.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> ribbonSilverSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/RibbonSilver.xaml", UriKind.Relative) });
		
		/// <summary>
		/// Содержит скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		private static readonly Lazy<ResourceDictionary> ribbonBlackSkin = new Lazy<ResourceDictionary>(()=> new ResourceDictionary { Source = new Uri("/Fb2Library;component/Resources/RibbonBlack.xaml", UriKind.Relative) });

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		public static ResourceDictionary OfficeBlueSkin
		{
			// Lazy loads the dictionary on the first read only, and concurrent first reads still
			// create just one. Later reads return the same shared instance, so an edit to it shows
			// up wherever the skin is used. If loading throws, Lazy keeps that exception and
			// rethrows it on every later read.
			get { return officeBlueSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		public static ResourceDictionary OfficeSilverSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/OfficeSilver.xaml.
			get { return officeSilverSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		public static ResourceDictionary OfficeBlackSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/OfficeBlack.xaml.
			get { return officeBlackSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// операционной системы Microsoft Windows Vista.
		/// </summary>
		public static ResourceDictionary VistaSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/Vista.xaml.
			get { return vistaSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// операционной системы Microsoft Windows 7.
		/// </summary>
		public static ResourceDictionary WindowsSevenSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/Seven.xaml.
			get { return windowsSevenSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		public static ResourceDictionary RibbonBlueSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/RibbonBlue.xaml.
			get { return ribbonBlueSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		public static ResourceDictionary RibbonSilverSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/RibbonSilver.xaml.
			get { return ribbonSilverSkin.Value; }
		}

		/// <summary>
		/// Возвращает скин интерфейса, сделанный в стилевом оформлении
		/// приложений пакета программ Microsoft Office 2007.
		/// </summary>
		public static ResourceDictionary RibbonBlackSkin
		{
			// Same load-once rule as OfficeBlueSkin; reads Resources/RibbonBlack.xaml.
			get { return ribbonBlackSkin.Value; }
		}
	}
}
