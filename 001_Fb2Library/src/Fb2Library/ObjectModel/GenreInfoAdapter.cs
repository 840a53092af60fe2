/*
 * Presents a Genres entity as a GenreInfoDataAdapter. Id, code and alias are read from the wrapped
 * entity, and only the alias is written back. A tuple supplied at construction answers IsCustom,
 * and SaveChanges sends the entity to DataContext.Update. Equality and hashing follow the wrapped
 * entity, as in the other adapters of this namespace.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using BLToolkit.Data.Linq;

using Fb2Library.Entities;

namespace Fb2Library.ObjectModel
{
    [DebuggerDisplay("Id = {GenreId}, Code = {GenreCode}, Alias = {GenreAlias}")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    internal sealed class GenreInfoAdapter : GenreInfoDataAdapter
    {
        private readonly Entities.GenreInfo readWriteFields;
        /// <summary>
        /// Only Item2 is read, by IsCustom, which needs a non-null tuple.
        /// </summary>
        private readonly Tuple<string, bool> knownCustomGenre;

        public GenreInfoAdapter(
            Entities.GenreInfo genreInfo,
            Tuple<string, bool> knownCustomGenre)
        {
            if (genreInfo == null)
                throw new ArgumentNullException("genreInfo");

            readWriteFields = genreInfo;
            this.knownCustomGenre = knownCustomGenre;
        }

        #region Equals

        public override bool Equals(object obj)
        {
            var other = obj as GenreInfoAdapter;

            if (ReferenceEquals(other, null))
                return false;

            // Returns true only when the entity type's == treats both wrapped entities as equal. A
            // null or non-GenreInfoAdapter argument returns false.
            return readWriteFields == other.readWriteFields;
        }

        #endregion

        #region GetHashCode

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;

                // genreInfo cannot be null after construction, so the hash is 391 plus the
                // entity's hash. unchecked lets that sum wrap.
                if (readWriteFields != null)
                    hash = hash * 23 + readWriteFields.GetHashCode();

                return hash;
            }
        }

        #endregion

        #region override members of GenreInfoDataAdapter

        public override int GenreId
        {
            get { return readWriteFields.GenreId; }
        }

        public override string GenreCode
        {
            get { return readWriteFields.GenreCode; }
        }

        public override string GenreAlias
        {
            get { return readWriteFields.GenreAlias; }
            internal set
            {
                readWriteFields.GenreAlias = value;
            }
        }

        public override bool IsCustom
        {
            get { return knownCustomGenre.Item2; }
        }

        public override void SaveChanges(DataContext dataContext)
        {
            dataContext.Update(readWriteFields);
        }

        #endregion

        public override bool IsUnknown
        {
            get
            {
                // Compares the alias with the localized unknown-genre text, ignoring case by the
                // current culture's rules.
                return Localization.GenreAlias_Unknown.Equals(GenreAlias, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public override string ToString()
        {
            return readWriteFields.ToString();
        }
    }
}
