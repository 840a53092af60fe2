namespace Fb2Library.Import {
    /// <summary>
    /// Класс <c>DeleteBookCommandBase</c> есть базовый класса для реализации команд импорта связанных с удалением книги из каталога.
    /// </summary>
    public abstract class DeleteBookCommandBase : AbstractImportCommand {
        /// <summary>
        /// Возвращает и устанавливает идентификатор книги удаление которой должно быть выполнено в текущем сеансе.
        /// </summary>
        public int Id { get; set; }
    }
}
