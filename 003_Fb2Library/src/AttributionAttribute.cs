using System;
using System.ComponentModel.Composition;

namespace Fb2Library {
    /// <summary>
    /// Класс <c>AttributionAttribute</c> реализует расширенные метаданные для экспорта метаданные for provision of information about components that use third-party software.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class AttributionAttribute : ExportAttribute {
        private readonly string title;

        /// <summary>
        /// Создает новый экземпляр объекта <see cref="AttributionAttribute"/>.
        /// </summary>
        /// <param name="title">Описание объекта.</param>
        public AttributionAttribute(string title)
            : base(typeof(IAttributionItem)) {
            // Title is required. Homepage is optional and may stay null.
            if (title == null)
                throw new ArgumentNullException("title");
            this.title = title;
        }

        /// <summary>
        /// Возвращает описание объекта.
        /// </summary>
        public string Title {
            get { return title; }
        }

        /// <summary>
        /// Возвращает и задает адрес сайта для обратной связи с разработчиком используемого компонента.
        /// </summary>
        public string Homepage { get; set; }
    }
}
