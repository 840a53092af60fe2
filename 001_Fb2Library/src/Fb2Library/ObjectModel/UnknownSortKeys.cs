using Fb2Library.Data;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// The name an author row gets when the book names none (see Author.GetProcessor).
    /// </summary>
    internal static class Authors
    {
        public const string UnknownSortKey = PropertyProcessingContext.UnknownIdentity;
    }

    /// <summary>
    /// The name a sequence row gets when the book names none (see SequenceInfo.GetProcessor).
    /// </summary>
    internal static class Sequences
    {
        public const string UnknownSortKey = PropertyProcessingContext.UnknownIdentity;
    }

    /// <summary>
    /// The alias a genre row gets when the book gives none (see GenreInfo.GetProcessor).
    /// </summary>
    internal static class Localization
    {
        public const string GenreAlias_Unknown = PropertyProcessingContext.UnknownIdentity;
    }
}
