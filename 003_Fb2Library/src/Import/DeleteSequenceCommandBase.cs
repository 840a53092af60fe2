namespace Fb2Library.Import {
    /// <summary>
    /// Класс <c>DeleteSequenceCommandBase</c> есть базовый класс для реализации команд импорта связанных с удалением серии из каталога.
    /// </summary>
    public abstract class DeleteSequenceCommandBase : AbstractImportCommand {
        /// <summary>
        /// Возвращает и устанавливает идентификатор серии удаление которой должно быть выполнено в текущем сеансе.
        /// </summary>
        public int Id { get; set; }
    }
}
