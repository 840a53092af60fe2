/*
 * Reads and writes properties of an instance by property name. SetValue and SetConvertedValue are
 * separate setters.
 */
namespace HttpServer.Tools.Properties
{
    public interface ICachedType
    {
        object GetValue(object instance, string propertyName);

        void SetConvertedValue(object instance, string propertyName, object value);

        void SetValue(object instance, string propertyName, object value);
    }
}
