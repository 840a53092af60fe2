using System;
using System.Collections.Generic;
using System.Globalization;

using BLToolkit.Data.Linq;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// Base of the library's author adapters (AuthorInfoDataAdapter): an author row seen as an FB2
    /// author node, editable through the name setters and saved through SaveChanges.
    /// </summary>
    internal abstract class AuthorInfoDataAdapter : IAuthorInfoNode
    {
        public abstract int AuthorId { get; }

        public abstract string LastName { get; internal set; }

        public abstract string MiddleName { get; internal set; }

        public abstract string FirstName { get; internal set; }

        public abstract void SaveChanges(DataContext dataContext);

        public virtual bool IsUnknown
        {
            get { return false; }
        }

        /// <summary>True once the author has a row (the database gives ids from 1).</summary>
        public bool HasAuthorId
        {
            get { return AuthorId > 0; }
        }

        public virtual string NickName
        {
            get { return null; }
        }

        public string DisplayName
        {
            get { return FullName; }
        }

        /// <summary>
        /// Last, first and middle name, the empty ones left out.
        /// </summary>
        public string FullName
        {
            get
            {
                var parts = new List<string>();
                foreach (string part in new[] { LastName, FirstName, MiddleName })
                {
                    if (!string.IsNullOrEmpty(part))
                        parts.Add(part);
                }
                return string.Join(" ", parts);
            }
        }

        #region IAuthorInfoNode Members

        string IAuthorInfoNode.Id
        {
            get { return AuthorId.ToString(CultureInfo.InvariantCulture); }
            set { throw new NotSupportedException(); }
        }

        IList<string> IAuthorInfoNode.Homepage
        {
            get { return new List<string>(); }
        }

        IList<string> IAuthorInfoNode.Email
        {
            get { return new List<string>(); }
        }

        string IAuthorInfoNode.AuthorInfo
        {
            get { return null; }
        }

        #endregion
    }
}
