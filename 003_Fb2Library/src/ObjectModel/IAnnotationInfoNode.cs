/*
 * An annotation node: an identifier and the annotation text, both settable.
 */
namespace Fb2Library.ObjectModel
{
    public interface IAnnotationInfoNode
    {
        string Id { get; set; }
        string Annotation { get; set; }
    }
}
