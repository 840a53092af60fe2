using System;
using System.ComponentModel;
using Fb2Library.Localization;

namespace Fb2Library
{
    /// <summary>
    /// Класс <c>OptionGroupMetadataView</c> реализует расширенные метаданные для экспорта групп параметров для расширения так, 
    /// что локализованные строки можно будет управлять свойствами <see cref="IOptionsGroupMetadata.GroupName"/>.
    /// </summary>
    [Localizable(false)]
    public class OptionGroupMetadataView : IOptionsGroupMetadata
    {
        private readonly LocalizableString groupName = new LocalizableString("GroupName");
        private readonly int groupPosition;

        /// <summary>
        /// Создает новый экземпляр объекта <see cref="OptionGroupMetadataView"/>.
        /// </summary>
        public OptionGroupMetadataView(System.Collections.Generic.IDictionary<string, object> metadata)
        {
            if (metadata == null)
                throw new ArgumentNullException("metadata");

            // Single values are expected here, not arrays. An array under any of these keys fails
            // the cast.
            groupName.Value = (string)metadata["GroupName"];
            groupName.ResourceType = (Type)metadata["ResourceType"];
            groupPosition = (int)metadata["GroupPosition"];
        }

        /// <summary>
        /// Возвращает имя группы для данного метаданных.
        /// </summary>
        public string GroupName
        {
            // A null ResourceType means GroupName is literal text. Otherwise it is a key in that
            // resource type.
            get { return groupName.ResourceType != null ? groupName.GetLocalizableValue() : groupName.Value; }
        }

        /// <summary>
        /// Возвращает позицию группы.
        /// </summary>
        public int GroupPosition
        {
            get { return groupPosition; }
        }
    }
}
