namespace Fb2Library.Import {
    /// <summary>
    /// Класс <c>ClearGenreGroupCommandBase</c> есть базовый класс для реализации команд импорта связанных с очисткой групп жанров из каталога.
    /// </summary>
    public abstract class ClearGenreGroupCommandBase : AbstractImportCommand { }
}
