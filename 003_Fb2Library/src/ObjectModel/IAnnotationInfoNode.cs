namespace Fb2Library.ObjectModel
{
    public interface IAnnotationInfoNode
    {
        string Annotation { get; }
    }
}
