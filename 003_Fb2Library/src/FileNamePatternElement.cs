using System.IO;
using Fb2Library.ObjectModel;
using System;

namespace Fb2Library {
    /// <summary>
    /// Класс <c>FileNamePatternElement</c> определяет метод для выполнения преобразований связанных с именами файлов.
    /// </summary>
    public abstract class FileNamePatternElement : IFileNamePattern {
        string template;

        /// <summary>
        /// Устанавливает или возвращает текст шаблона преобразований.
        /// </summary>
        public string Template {
            get { return template; }
            protected set {
                // OnTemplateChanged runs only on a real change. Setting the same string again does
                // not call it.
                if (template != value) {
                    template = value;
                    OnTemplateChanged();
                }
            }
        }

        /// <summary>
        /// Вызывается после  изменения шаблона преобразований.
        /// </summary>
        protected virtual void OnTemplateChanged() { }

        /// <summary>
        /// Возвращает форматированную строку.
        /// </summary>
        /// <param name="pattern">Паттерн - определяет, какой будет генерировать заголовок.</param>
        /// <param name="fictionBook">Объект, экземпляр класса представляет электронную книгу.</param>
        /// <returns>Форматированная строка.</returns>
        public abstract string ApplyPattern(string pattern, IFictionBook fictionBook);

        /// <summary>
        /// Определяет, имеет ли элемент шаблона значение для указанной книги.
        /// </summary>
        /// <param name="fictionBook">Объект, экземпляр класса представляет электронную книгу.</param>
        /// <returns>True если шаблон имеет значения, иначе - false.</returns>
        public abstract bool HasValue(IFictionBook fictionBook);

        /// <summary>
        /// Удаляет из строки разделители каталогов, а также начальные и конечные пробелы.
        /// </summary>
        /// <param name="value">Входящая строка. </param>
        /// <returns>Выходящая строка. </returns>
        public static string CleanupValue(string value) {
            // Null and empty strings come back unchanged, so callers may receive null.
            if (string.IsNullOrEmpty(value))
                return value;
            // Path.DirectorySeparatorChar and Path.AltDirectorySeparatorChar are removed, so the value
            // cannot introduce a subfolder. For example, "A\B " becomes "AB" on Windows. Trimming comes after
            // removal, so spaces left next to a separator are trimmed too.
            value = value.Replace(Path.DirectorySeparatorChar.ToString(), "");
            value = value.Replace(Path.AltDirectorySeparatorChar.ToString(), "");
            value = value.Trim();
            return value;
        }

        /// <summary>
        /// Выполняет разбор шаблона.
        /// </summary>
        /// <param name="template">Текст шаблона преобразований.</param>
        public virtual void Parse(string template) {
            // A null template is rejected before Template is assigned, so OnTemplateChanged never
            // sees null from this path.
            if (template == null)
                throw new ArgumentNullException("template");

            Template = template;
        }
    }
}
