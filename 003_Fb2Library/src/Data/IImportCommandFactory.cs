/*
 * Creates the commands an import run uses. These cover progress reporting, sequence adjustment
 * from three ids, and clearing and importing genre groups and genres. They also cover importing
 * authors, books, sequences and their book links, plus statistics and mapping tables. Single
 * records get separate add, update and delete commands.
 */
using Fb2Library.Import;

namespace Fb2Library.Data
{
	public interface IImportCommandFactory
	{
		ReportImportProgressCommand CreateReportProgressCommand(int recordCount, int progress);

		AlterSequencesCommandBase CreateAlterSequencesCommand(int authorId, int bookId, int sequenceId);

		ClearGenreGroupCommandBase CreateClearGenreGroupCommand();

		ImportGenreGroupCommandBase CreateImportGenreGroupCommand();

		ImportGenreCommandBase CreateImportGenreCommand();

		ClearGenresCommandBase CreateClearGenresCommand();

		ImportAuthorCommandBase CreateImportAuthorCommand();

		ImportBookInfoCommandBase CreateImportBookCommand();

		ImportSequenceCommandBase CreateImportSequenceCommand();

		ImportBookAuthorCommandBase CreateImportBookAuthorCommand();

		ImportBookGenreCommandBase CreateImportBookGenreCommand();

		ImportBookSequenceCommandBase CreateImportBookSequenceCommand();

		UpdateStatisticsCommandBase CreateUpdateStatisticsCommand();

		ReadMappindTablesCommandBase CreateReadMappindTablesCommand();

		/// <summary>
		/// The add and update author commands share the return type ImportAuthorCommandBase with
		/// the import command, so the declared type alone does not tell them apart.
		/// </summary>
		ImportAuthorCommandBase CreateAddAuthorCommand();

		ImportAuthorCommandBase CreateUpdateAuthorCommand();

		DeleteAuthorCommandBase CreateDeleteAuthorCommand();

		ImportSequenceCommandBase CreateAddSequenceCommand();

		ImportSequenceCommandBase CreateUpdateSequenceCommand();

		DeleteSequenceCommandBase CreateDeleteSequenceCommand();

		ImportBookInfoCommandBase CreateAddBookCommand();

		DeleteBookCommandBase CreateDeleteBookCommand();

		/// <summary>
		/// The add and delete book-author commands both return ImportBookAuthorCommandBase. The
		/// same pairing holds for the book-genre and book-sequence commands below.
		/// </summary>
		ImportBookAuthorCommandBase CreateAddBookAuthorCommand();

		ImportBookAuthorCommandBase CreateDeleteBookAuthorCommand();

		ImportBookGenreCommandBase CreateAddBookGenreCommand();

		ImportBookGenreCommandBase CreateDeleteBookGenreCommand();

		ImportBookSequenceCommandBase CreateAddBookSequenceCommand();

		ImportBookSequenceCommandBase CreateDeleteBookSequenceCommand();
	}
}
