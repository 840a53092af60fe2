/*
 * Runs a DbCommand and maps its result to one scalar, a list of scalars, one object or a list of
 * objects.
 */
using System.Collections.Generic;
using System.Data.Common;
using BLToolkit.Mapping;

namespace Fb2Library.Services
{
	public interface IDataMapper
	{
		T ExecuteScalar<T>(DbCommand command);
		List<T> ExecuteScalarList<T>(DbCommand command);

		T ExecuteObject<T>(DbCommand command) where T: class, new();
		List<T> ExecuteList<T>(DbCommand command) where T: class, new();
	}
}
