// BLToolkit: a working replacement over linq2db. A DataContext is linq2db's, over a BLToolkit data provider and
// the BLToolkit mapping.
using BLToolkit.Data.DataProvider;
using BLToolkit.Mapping;
using LinqToDB;

namespace BLToolkit.Data.Linq
{
	public class DataContext : LinqToDB.DataContext
	{
		public DataContext(DataProviderBase dataProvider, string connectionString)
			: base(new DataOptions().UseConnectionString(dataProvider.LinqProvider, connectionString).UseMappingSchema(MetadataReader.Schema))
		{
		}

		public int Update<T>(T obj) where T : notnull
		{
			return DataExtensions.Update(this, obj);
		}
	}
}
