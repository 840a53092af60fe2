/*
 * A genre with a name, a description, a parent group, and descriptions stored per language.
 */
namespace Fb2Library.Services
{
	public interface IGenreInfo
	{
		string Name { get; }
		string Description { get; }

		IGenreInfo Group { get; }

		void AddDescription(string lang, string value);
		string GetDescription(string lang);
	}
}
