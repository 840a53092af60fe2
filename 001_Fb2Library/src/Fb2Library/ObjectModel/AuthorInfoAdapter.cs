/*
 * Presents an Authors entity as an AuthorInfoDataAdapter. Each property is read straight from the
 * wrapped entity, and the three name setters write back into it. Edits stay in memory until
 * SaveChanges hands that same entity to DataContext.Update. Equality and hashing follow the
 * wrapped entity, not the adapter instance.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using BLToolkit.Data.Linq;

using Fb2Library.Entities;

namespace Fb2Library.ObjectModel
{
    [DebuggerDisplay("Id = {AuthorId}, Full = {FullName}")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    internal sealed class AuthorInfoAdapter : AuthorInfoDataAdapter
    {
        private readonly Entities.Author readWriteFields;

        public AuthorInfoAdapter(Entities.Author authorInfo)
        {
            if (authorInfo == null)
                throw new ArgumentNullException("authorInfo");

            readWriteFields = authorInfo;
        }

        #region Equals

        public override bool Equals(object obj)
        {
            var other = obj as AuthorInfoAdapter;

            if (ReferenceEquals(other, null))
                return false;

            // Compares the wrapped entities with ==. A null argument or an object of any other
            // type fails the cast and gives false.
            return readWriteFields == other.readWriteFields;
        }

        #endregion

        #region GetHashCode

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;

                // The constructor rules out null, so this branch always runs and the hash is 17 *
                // 23 plus the entity's hash. For example, an entity hash of 5 gives 396, and
                // unchecked lets large hashes wrap instead of throwing.
                if (readWriteFields != null)
                    hash = hash * 23 + readWriteFields.GetHashCode();

                return hash;
            }
        }

        #endregion

        #region override members of AuthorInfoDataAdapter

        public override int AuthorId
        {
            get { return readWriteFields.AuthorId; }
        }

        public override string LastName
        {
            get { return readWriteFields.LastName; }
            internal set { readWriteFields.LastName = value; }
        }

        public override string MiddleName
        {
            get { return readWriteFields.MiddleName; }
            internal set { readWriteFields.MiddleName = value; }
        }

        public override string FirstName
        {
            get { return readWriteFields.FirstName; }
            internal set { readWriteFields.FirstName = value; }
        }

        public override string NickName
        {
            get { return readWriteFields.NickName; }
        }

        public override void SaveChanges(DataContext dataContext)
        {
            // Only this call persists edits made through the setters. The adapter keeps no record
            // of which fields changed and passes the whole entity.
            dataContext.Update(readWriteFields);
        }

        #endregion

        public override bool IsUnknown
        {
            get
            {
                // Case is ignored by current-culture rules, so any casing of
                // Authors.UnknownSortKey in FullName marks the author as unknown.
                return Authors.UnknownSortKey.Equals(FullName, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public override string ToString()
        {
            return readWriteFields.ToString();
        }
    }
}
