using System.Collections.Generic;
using Fb2Library.Services;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// The metadata of one FB2 document: its title, document and publish info, custom info and
    /// cover image.
    /// </summary>
    public interface IFictionBook
    {
        ITitleInfoNode TitleInfo { get; set; }
        ITitleInfoNode SrcTitleInfo { get; set; }
        IDocumentInfoNode DocumentInfo { get; set; }
        IPublishInfoNode PublishInfo { get; set; }
        IList<ICustomInfoNode> CustomInfo { get; }
        object BookId { get; }
        IMimeType MimeType { get; }
        byte[] CoverpageImage { get; }

        void SetCoverpageImage(byte[] content, string contentType, string fileName);
        void ClearCoverpageImage();
    }
}
