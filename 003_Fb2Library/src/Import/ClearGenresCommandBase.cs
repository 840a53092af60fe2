namespace Fb2Library.Import {
    /// <summary>
    /// Класс <c>ClearGenresCommandBase</c> есть базовый класс для реализации команд импорта связанных с очисткой жанров из каталога.
    /// </summary>
    public abstract class ClearGenresCommandBase : AbstractImportCommand { }
}
