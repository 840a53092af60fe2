/*
 * Gives the culture the application uses for localization.
 */
using System.Globalization;

namespace Fb2Library.Services
{
	public interface ILocalizationManager
	{
		CultureInfo Culture { get; }
	}
}
