using System;
using System.ComponentModel;
using System.Linq;
using Fb2Library.Localization;

namespace Fb2Library {
    /// <summary>
    /// Класс <c>OptionsPageMetadataView</c> реализует расширенные метаданные для экспорта закладок для расширения так, 
    /// что локализованные строки можно будет управлять свойствами <see cref="Fb2Library.IOptionsPageMetadata.CategoryName"/>.
    /// </summary>
    [Localizable(false)]
    public class OptionsPageMetadataView : IOptionsPageMetadata {
        private readonly LocalizableString[] categoryNames;
        private readonly string[] pageUri;
        private readonly int[] position;
        private readonly Type[] optionsGroup;

        /// <summary>
        /// Создает новый экземпляр объекта <see cref="OptionsPageMetadataView"/>.
        /// </summary>
        public OptionsPageMetadataView(System.Collections.Generic.IDictionary<string, object> metadata) {
            if (metadata == null)
                throw new ArgumentNullException("metadata");

            // The attribute allows multiple uses, so MEF gives every key as an array with one
            // entry per attribute on the class. All arrays are parallel by index.
            pageUri = (string[])metadata["PageUri"];
            position = (int[])metadata["Position"];
            optionsGroup = (Type[])metadata["OptionsGroup"];

            string[] names = (string[])metadata["CategoryName"];
            Type[] types = (Type[])metadata["ResourceType"];

            categoryNames = new LocalizableString[names.Length];

            for (int i = 0; i < names.Length; i++) {
                LocalizableString loc = new LocalizableString("CategoryName");
                loc.Value = names[i];
                // types[i] belongs to the same attribute as names[i]. It is null when that
                // attribute set no ResourceType.
                loc.ResourceType = types[i];

                categoryNames[i] = loc;
            }
        }

        /// <summary>
        /// Возвращает ключ URI закладки.
        /// </summary>
        public string[] PageUri {
            get { return pageUri; }
        }

        /// <summary>
        /// Возвращает список имен категорий для текущей закладки.
        /// </summary>
        public string[] CategoryName {
            // When there is no resource type, the raw name is shown as given. Otherwise the name
            // is treated as a resource key and looked up in that type.
            get { return categoryNames.Select(x => x.ResourceType != null ? x.GetLocalizableValue() : x.Value).ToArray(); }
        }

        /// <summary>
        /// Определяет порядок в списке.
        /// </summary>
        public int[] Position {
            get { return position; }
        }

        /// <summary>
        /// Возвращает типы групп параметров, к которым относится закладка.
        /// </summary>
        public Type[] OptionsGroup {
            get { return optionsGroup; }
        }
    }
}
