/*
 * Gives access to configuration sections by name, saves changes, builds parallel options and
 * returns typed database and general sections. GetConfigSection needs a section type with a
 * parameterless constructor, which IsSectionExists does not require.
 */
using System.ComponentModel;
using System.Configuration;
using System.Threading.Tasks;

namespace Fb2Library.Config
{
	[Localizable(false)]
	public interface IConfigManager
	{
		T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new();
		bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection;
		void SaveChanges();
		ParallelOptions CreateTaskParallelOptions(int minThreadCount);

		IDatabaseConfigSection GetDatabaseConfigSection();
		IGeneralConfigSection GetGeneralConfigSection();
	}
}
