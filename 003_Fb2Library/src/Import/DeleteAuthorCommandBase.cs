namespace Fb2Library.Import {
    /// <summary>
    /// Класс <c>DeleteAuthorCommandBase</c> есть базовый класс для реализации команд импорта связанных с удалением автора из каталога.
    /// </summary>
    public abstract class DeleteAuthorCommandBase : AbstractImportCommand {
        /// <summary>
        /// Возвращает и устанавливает идентификатор автора удаление которого должно быть выполнено в текущем сеансе.
        /// </summary>
        public int AuthorId { get; set; }
    }
}
