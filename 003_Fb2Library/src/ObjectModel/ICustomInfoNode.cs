/*
 * A read-only custom metadata entry: a type paired with a value.
 */
namespace Fb2Library.ObjectModel
{
    public interface ICustomInfoNode
    {
        string Type { get; }
        string Value { get; }
    }
}
