using System.ComponentModel.Composition;
using Fb2Library.Data;
using Fb2Library.Import;

/// <summary>
/// The import commands a Firebird library is indexed with: the program's generic ones, exported
/// under the contract "Generic", which write the mapped tables through linq2db.
/// </summary>
[Export(typeof(GenericCommandFactory))]
internal class GenericCommandFactory : IImportCommandFactory
{
    private readonly IImportCommandFactory commands;

    [ImportingConstructor]
    public GenericCommandFactory([Import("Generic")] IImportCommandFactory commands)
    {
        this.commands = commands;
    }

    public ReportImportProgressCommand CreateReportProgressCommand(int recordCount, int progress)
    {
        return commands.CreateReportProgressCommand(recordCount, progress);
    }

    public AlterSequencesCommandBase CreateAlterSequencesCommand(int authorId, int bookId, int sequenceId)
    {
        return commands.CreateAlterSequencesCommand(authorId, bookId, sequenceId);
    }

    public ClearGenreGroupCommandBase CreateClearGenreGroupCommand()
    {
        return commands.CreateClearGenreGroupCommand();
    }

    public ImportGenreGroupCommandBase CreateImportGenreGroupCommand()
    {
        return commands.CreateImportGenreGroupCommand();
    }

    public ImportGenreCommandBase CreateImportGenreCommand()
    {
        return commands.CreateImportGenreCommand();
    }

    public ClearGenresCommandBase CreateClearGenresCommand()
    {
        return commands.CreateClearGenresCommand();
    }

    public ImportAuthorCommandBase CreateImportAuthorCommand()
    {
        return commands.CreateImportAuthorCommand();
    }

    public ImportBookInfoCommandBase CreateImportBookCommand()
    {
        return commands.CreateImportBookCommand();
    }

    public ImportSequenceCommandBase CreateImportSequenceCommand()
    {
        return commands.CreateImportSequenceCommand();
    }

    public ImportBookAuthorCommandBase CreateImportBookAuthorCommand()
    {
        return commands.CreateImportBookAuthorCommand();
    }

    public ImportBookGenreCommandBase CreateImportBookGenreCommand()
    {
        return commands.CreateImportBookGenreCommand();
    }

    public ImportBookSequenceCommandBase CreateImportBookSequenceCommand()
    {
        return commands.CreateImportBookSequenceCommand();
    }

    public UpdateStatisticsCommandBase CreateUpdateStatisticsCommand()
    {
        return commands.CreateUpdateStatisticsCommand();
    }

    public ReadMappindTablesCommandBase CreateReadMappindTablesCommand()
    {
        return commands.CreateReadMappindTablesCommand();
    }

    public ImportAuthorCommandBase CreateAddAuthorCommand()
    {
        return commands.CreateAddAuthorCommand();
    }

    public ImportAuthorCommandBase CreateUpdateAuthorCommand()
    {
        return commands.CreateUpdateAuthorCommand();
    }

    public DeleteAuthorCommandBase CreateDeleteAuthorCommand()
    {
        return commands.CreateDeleteAuthorCommand();
    }

    public ImportSequenceCommandBase CreateAddSequenceCommand()
    {
        return commands.CreateAddSequenceCommand();
    }

    public ImportSequenceCommandBase CreateUpdateSequenceCommand()
    {
        return commands.CreateUpdateSequenceCommand();
    }

    public DeleteSequenceCommandBase CreateDeleteSequenceCommand()
    {
        return commands.CreateDeleteSequenceCommand();
    }

    public ImportBookInfoCommandBase CreateAddBookCommand()
    {
        return commands.CreateAddBookCommand();
    }

    public DeleteBookCommandBase CreateDeleteBookCommand()
    {
        return commands.CreateDeleteBookCommand();
    }

    public ImportBookAuthorCommandBase CreateAddBookAuthorCommand()
    {
        return commands.CreateAddBookAuthorCommand();
    }

    public ImportBookAuthorCommandBase CreateDeleteBookAuthorCommand()
    {
        return commands.CreateDeleteBookAuthorCommand();
    }

    public ImportBookGenreCommandBase CreateAddBookGenreCommand()
    {
        return commands.CreateAddBookGenreCommand();
    }

    public ImportBookGenreCommandBase CreateDeleteBookGenreCommand()
    {
        return commands.CreateDeleteBookGenreCommand();
    }

    public ImportBookSequenceCommandBase CreateAddBookSequenceCommand()
    {
        return commands.CreateAddBookSequenceCommand();
    }

    public ImportBookSequenceCommandBase CreateDeleteBookSequenceCommand()
    {
        return commands.CreateDeleteBookSequenceCommand();
    }
}
