/*
 * Maintains authors. It finds authors similar to an author entry and measures the distance between
 * two entries. It also merges, makes synonyms of or deletes authors, as tasks that each take an
 * ITaskToken.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;

namespace Fb2Library.Services
{
	public interface IAuthorInfoService
	{
		IEnumerable<Author> FindSimularAuthors(IAuthorInfoNode info);

		Task MergeAuthors(ITaskToken token, int sourceAuthorId, int targetAuthorId, bool updateSource, bool makeSynonym);
		Task MakeSynonym(ITaskToken token, int sourceAuthorId, int targetAuthorId);

		int CalculateDistance(IAuthorInfoNode x, IAuthorInfoNode y);

		Task DeleteAuthor(ITaskToken token, int authorId, bool deleteExternalFiles, bool deleteAllBooks);
	}
}
