using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Fb2Library.Localization;

namespace Fb2Library
{
    /// <summary>
    /// Класс <c>ExportPatternElementAttribute</c> реализует расширенные метаданные для экспорта элементов шаблонов имен файлов.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [MetadataAttribute]
    public class ExportPatternElementAttribute : ExportAttribute
    {
        /// <summary>
        /// Stored once in the constructor and read-only, so the exported metadata cannot change
        /// after attribute construction.
        /// </summary>
        private readonly string pattern;
        private readonly string description;

        /// <summary>
        /// Создает новый экземпляр класса ExportPatternElementAttribute.
        /// </summary>
        /// <param name="pattern">Шаблон элемента.</param>
        /// <param name="description">Описание элемента.</param>
        public ExportPatternElementAttribute([Localizable(false)] string pattern, string description)
            : base(typeof(FileNamePatternElement))
        {
            this.pattern = pattern;
            this.description = description;
        }

        /// <summary>
        /// Возвращает шаблон элемента.
        /// </summary>
        public string Pattern
        {
            get { return pattern; }
        }

        /// <summary>
        /// Возвращает описание элемента.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Возвращает и задает тип ресурса, в котором хранится описание элемента.
        /// </summary>
        public Type ResourceType { get; set; }
    }

    /// <summary>
    /// Класс <c>PatternElementMetadataView</c> реализует расширенные метаданные для экспорта элементов шаблонов имен файлов.
    /// </summary>
    /// <remarks>
    /// Класс используется для чтения метаданных, заданных атрибутом <see cref="ExportPatternElementAttribute"/>.
    /// </remarks>
    [Localizable(false)]
    public class PatternElementMetadataView : IPatternElementMetadata
    {
        private readonly string[] pattern;
        private readonly LocalizableString[] description;

        public PatternElementMetadataView(System.Collections.Generic.IDictionary<string, object> metadata)
        {
            if (metadata == null)
                throw new ArgumentNullException("metadata");

            // MEF collects each property of every ExportPatternElementAttribute on a class into an
            // array, because the attribute allows multiple uses. Pattern[i] and Description[i]
            // therefore come from the same attribute.
            pattern = (string[])metadata["Pattern"];
            string[] desc = (string[])metadata["Description"];
            Type[] types = (Type[])metadata["ResourceType"];

            // One LocalizableString is built per description, so Description keeps the same length
            // and order as Pattern.
            description = new LocalizableString[desc.Length];
            for (int i = 0; i < desc.Length; i++) {
                LocalizableString ls = new LocalizableString("Description") {
                    Value = desc[i],
                    ResourceType = System.Linq.Enumerable.FirstOrDefault(types),
                };
                description[i] = ls;
            }
        }

        public string[] Pattern
        {
            get { return pattern; }
        }

        public string[] Description
        {
            get {
                // The strings are resolved on each read, so a change of culture shows up without
                // rebuilding the view.
                string[] result = new string[description.Length];
                for (int i = 0; i < description.Length; i++) {
                    result[i] = description[i].GetLocalizableValue();
                }
                return result;
            }
        }
    }
}
