/*
 * Each Create method builds a new command object on every call, so callers never share command
 * state. Methods that have no command here throw NotSupportedException instead of returning null.
 * None of them is virtual, and ImportCommandFactory adds nothing, so a SQLite library gets exactly
 * these commands and exceptions.
 */
using System;
using System.ComponentModel.Composition;
using Fb2Library.Data;
using Fb2Library.Import;

/// <summary>
/// The program's generic import commands: a Firebird library is indexed with them as they are, a
/// SQLite library's ImportCommandFactory derives from them, and the SQL Server command factory hands
/// on to them under the contract "Generic". The program has no generic command for altering the
/// sequences, reading the mapping tables, or updating and deleting single rows: those throw
/// NotSupportedException.
/// </summary>
[Export("Generic", typeof(IImportCommandFactory))]
[Export(typeof(GenericCommandFactory))]
internal class GenericCommandFactory : IImportCommandFactory
{
	public ReportImportProgressCommand CreateReportProgressCommand(int recordCount, int progress)
	{
		// Both values go into the command as given; for example, (500, 120) gives a command
		// holding 500 and 120.
		return new ReportImportProgressCommand(recordCount, progress);
	}

	public AlterSequencesCommandBase CreateAlterSequencesCommand(int authorId, int bookId, int sequenceId)
	{
		// The three ids are ignored, and the exception reaches any caller that asks for this
		// command.
		throw new NotSupportedException();
	}

	public ClearGenreGroupCommandBase CreateClearGenreGroupCommand()
	{
		return new ClearGenreGroupTableCommand();
	}

	public ImportGenreGroupCommandBase CreateImportGenreGroupCommand()
	{
		return new GenreGroupImportCommand();
	}

	public ImportGenreCommandBase CreateImportGenreCommand()
	{
		return new GenreImportCommand();
	}

	public ClearGenresCommandBase CreateClearGenresCommand()
	{
		return new ClearGenresCommand();
	}

	public ImportAuthorCommandBase CreateImportAuthorCommand()
	{
		return new AuthorImportCommand();
	}

	public ImportBookInfoCommandBase CreateImportBookCommand()
	{
		return new BookInfoImportCommand();
	}

	public ImportSequenceCommandBase CreateImportSequenceCommand()
	{
		// A sequence import is a BatchImportCommand, the same type CreateAddSequenceCommand
		// returns.
		return new BatchImportCommand();
	}

	public ImportBookAuthorCommandBase CreateImportBookAuthorCommand()
	{
		return new ImportBookAuthorsCommand();
	}

	public ImportBookGenreCommandBase CreateImportBookGenreCommand()
	{
		return new BookGenreImportCommand();
	}

	public ImportBookSequenceCommandBase CreateImportBookSequenceCommand()
	{
		return new BookSequenceImportCommand();
	}

	public UpdateStatisticsCommandBase CreateUpdateStatisticsCommand()
	{
		return new UpdateStatisticsCommand();
	}

	public ReadMappindTablesCommandBase CreateReadMappindTablesCommand()
	{
		// The exception is thrown on every call, for Firebird and SQLite libraries alike.
		throw new NotSupportedException();
	}

	// Adding a row is importing it.
	public ImportAuthorCommandBase CreateAddAuthorCommand()
	{
		// This is the same command type CreateImportAuthorCommand gives, so adding one author and
		// importing authors share one code path.
		return new AuthorImportCommand();
	}

	public ImportAuthorCommandBase CreateUpdateAuthorCommand()
	{
		// The return type matches the add method's, but no update command exists here.
		throw new NotSupportedException();
	}

	public DeleteAuthorCommandBase CreateDeleteAuthorCommand()
	{
		throw new NotSupportedException();
	}

	public ImportSequenceCommandBase CreateAddSequenceCommand()
	{
		return new BatchImportCommand();
	}

	public ImportSequenceCommandBase CreateUpdateSequenceCommand()
	{
		throw new NotSupportedException();
	}

	public DeleteSequenceCommandBase CreateDeleteSequenceCommand()
	{
		throw new NotSupportedException();
	}

	public ImportBookInfoCommandBase CreateAddBookCommand()
	{
		return new BookInfoImportCommand();
	}

	public DeleteBookCommandBase CreateDeleteBookCommand()
	{
		// Books can only be added through this factory, not removed.
		throw new NotSupportedException();
	}

	public ImportBookAuthorCommandBase CreateAddBookAuthorCommand()
	{
		return new ImportBookAuthorsCommand();
	}

	public ImportBookAuthorCommandBase CreateDeleteBookAuthorCommand()
	{
		// The delete methods for book links are typed as their import command bases, yet none
		// returns a command.
		throw new NotSupportedException();
	}

	public ImportBookGenreCommandBase CreateAddBookGenreCommand()
	{
		return new BookGenreImportCommand();
	}

	public ImportBookGenreCommandBase CreateDeleteBookGenreCommand()
	{
		throw new NotSupportedException();
	}

	public ImportBookSequenceCommandBase CreateAddBookSequenceCommand()
	{
		return new BookSequenceImportCommand();
	}

	public ImportBookSequenceCommandBase CreateDeleteBookSequenceCommand()
	{
		throw new NotSupportedException();
	}
}
