using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Fb2Library {
    /// <summary>
    /// Класс <c>ExportSwitchLayoutCommand</c> реализует расширенные метаданные для экспорта
    /// команд интерфейса пользователя для переключения между двумя основными видами GUI.
    /// </summary>
    /// <remarks>
    /// Данный класс должен быть добавлен во все классы имеющие тип наследуемый от <see cref="ICommand"/>, если
    /// необходимо экспортировать класс для переключения режима GUI.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    [MetadataAttribute]
    public class ExportSwitchLayoutCommand : ExportAttribute {
        /// <summary>
        /// Создает новый экземпляр класса ExportSwitchLayoutCommand.
        /// </summary>
        [Localizable(false)]
        public ExportSwitchLayoutCommand() : base("MainWindow.SwitchLayoutCommands", typeof(ICommand)) { }

        /// <summary>
        /// Задает и возвращает ключ текста всплывающего сообщения.
        /// </summary>
        public string LabelTitle { get; set; }

        /// <summary>
        /// Задает и возвращает тип ресурса.
        /// </summary>
        public Type ResourceType { get; set; }

        /// <summary>
        /// Задает и возвращает имя ресурса пиктограммы.
        /// </summary>
        [Localizable(false)]
        public string SmallImage { get; set; }

        /// <summary>
        /// Задает и возвращает ключ текста всплывающей подсказки.
        /// </summary>
        [Localizable(false)]
        public string KeyTipKey { get; set; }
    }
}
