using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Fb2Library {
    /// <summary>
    /// Класс <c>OptionPageMetadataAttribute</c> реализует расширенные метаданные для экспорта закладок для расширения.
    /// </summary>
    /// <remarks>Данный класс обеспечивает настройки расширения FB2 Library.</remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [MetadataAttribute]
    public class OptionPageMetadataAttribute : Attribute {
        /// <summary>
        /// PageUri and CategoryName are fixed at construction. Position defaults to 0 unless set.
        /// </summary>
        private readonly string pageUri;
        private readonly string categoryName;

        /// <summary>
        /// Создает новый экземпляр объекта <see cref="OptionPageMetadataAttribute"/>.
        /// </summary>
        /// <param name="pageUri">Ключ URI закладки.</param>
        /// <param name="categoryName">Имя закладки.</param>
        public OptionPageMetadataAttribute([Localizable(false)] string pageUri, string categoryName) {
            this.pageUri = pageUri;
            this.categoryName = categoryName;
            // Pages without an explicit OptionsGroup fall into GeneralOptionsGroup, so every page
            // always has a group type.
            this.OptionsGroup = typeof(GeneralOptionsGroup);
        }

        /// <summary>
        /// Возвращает закладку URI.
        /// </summary>
        public string PageUri {
            get { return this.pageUri; }
        }

        /// <summary>
        /// Возвращает имя категории закладки.
        /// </summary>
        public string CategoryName {
            get { return this.categoryName; }
        }

        /// <summary>
        /// Тип ресурса локализации для имени категории.
        /// </summary>
        public Type ResourceType { get; set; }

        /// <summary>
        /// Определяет порядок в списке.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Возвращает и задает тип группы параметров, к которой относится закладка.
        /// </summary>
        public Type OptionsGroup { get; set; }
    }
}
