using System.ComponentModel;
using System.Windows.Media;

namespace Fb2Library.Config
{
    /// <summary>
    ///     Обертка для <see cref="GeneralConfigSection"/>
    /// </summary>
    public sealed class GeneralConfigSectionWrapper : ConfigSectionWrapper
    {
        // Для отслеживания изменения режима форматирования текста
        private readonly PropertyDescriptor textFormattingModeDescriptor;

        /// <summary>
        ///     Обертка для <see cref="GeneralConfigSection"/>
        /// </summary>
        /// <param name="configSection">
        ///     Секция конфигурации
        /// </param>
        public GeneralConfigSectionWrapper (GeneralConfigSection configSection) : base (configSection)
        {
            // The descriptor is looked up once here and reused by IsRenderingModeEnabled, so the
            // per-read lookup by name is avoided.
            var propertyDescriptors = GetProperties ();

            textFormattingModeDescriptor = propertyDescriptors.Find (StringTable.ejy (2004209076), false);

            // Fails fast at construction when the wrapped section exposes no property of that
            // name, rather than with a null reference on the first read of IsRenderingModeEnabled.
            if (textFormattingModeDescriptor == null)
            {
                throw new System.InvalidOperationException (StringTable.ejy (2004208885));
            }
        }

        /// <summary>
        ///     Оповещение об изменении одного из свойств
        /// </summary>
        /// <param name="propertyName">
        ///     Имя свойства
        /// </param>
        protected override void OnPropertyChanged (string propertyName)
        {
            base.OnPropertyChanged (propertyName);

            // Changing the formatting mode also changes IsRenderingModeEnabled, which has no
            // setter of its own, so a second notice is raised for bindings that depend on it; the
            // base notice goes first so the new mode is visible when the dependent one is handled.
            if (propertyName == StringTable.ejy (2004209076))
            {
                NotifyPropertyChanged (StringTable.ejy (2004208423));
            }
        }

        /// <summary>
        ///     Признак доступности выбора режима визуализации текста (только при режиме форматирования Display)
        /// </summary>
        public bool IsRenderingModeEnabled
        {
            get
            {
                // Read through the wrapper's descriptor so the value is the one the wrapper
                // currently exposes, including edits not yet saved to the section.
                var textFormattingMode = (TextFormattingMode)textFormattingModeDescriptor.GetValue (this);

                // Rendering mode choice is offered only under Display formatting; every other mode
                // yields false.
                return textFormattingMode == TextFormattingMode.Display;
            }
        }
    }
}
