using System.ComponentModel;
using System.Globalization;

namespace Fb2Library.Localization
{
	/// <summary>
	/// The culture localized user-interface text is looked up in; the localization manager sets it
	/// when the program's language changes.
	/// </summary>
	public sealed class LocalizeDictionary : INotifyPropertyChanged
	{
		private static readonly LocalizeDictionary instance = new LocalizeDictionary();
		private CultureInfo culture = CultureInfo.CurrentUICulture;

		private LocalizeDictionary()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public static LocalizeDictionary Instance
		{
			get { return instance; }
		}

		public CultureInfo Culture
		{
			get { return culture; }
			set
			{
				if (Equals(culture, value))
					return;
				culture = value;
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs("Culture"));
				}
			}
		}
	}
}
