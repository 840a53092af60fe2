/*
 * Presents a Sequences entity as a SequenceInfoDataAdapter. It reads the id and name from the
 * wrapped entity and writes a renamed SequenceName back into it. The change is stored only when
 * SaveChanges passes the entity to DataContext.Update. Equality and hashing follow the wrapped
 * entity.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using BLToolkit.Data.Linq;
using Fb2Library.Entities;

namespace Fb2Library.ObjectModel
{
    [DebuggerDisplay("Id = {SequenceId}, Name = {SequenceName}")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    internal sealed class SequenceInfoAdapter : SequenceInfoDataAdapter
    {
        private readonly Entities.SequenceInfo readWriteFields;

        public SequenceInfoAdapter(Entities.SequenceInfo sequenceInfo)
        {
            if (sequenceInfo == null)
                throw new ArgumentNullException("sequenceInfo");

            readWriteFields = sequenceInfo;
        }

        #region Equals

        public override bool Equals(object obj)
        {
            var other = obj as SequenceInfoAdapter;

            if (ReferenceEquals(other, null))
                return false;

            // A null argument or any other type fails the cast and returns false before the
            // entities are compared.
            return readWriteFields == other.readWriteFields;
        }

        #endregion

        #region GetHashCode

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;

                // Because of the constructor's null check, this branch always runs. An entity hash
                // of 10 yields 17 * 23 + 10 = 401.
                if (readWriteFields != null)
                    hash = hash * 23 + readWriteFields.GetHashCode();

                return hash;
            }
        }

        #endregion

        #region override members of SequenceInfoDataAdapter

        public override int SequenceId
        {
            get { return readWriteFields.SequenceId; }
        }

        public override string SequenceName
        {
            get { return readWriteFields.SequenceName; }
            // Setting the name changes only the in-memory entity; SaveChanges must be called to
            // store it.
            internal set { readWriteFields.SequenceName = value; }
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
                // A SequenceName equal to Sequences.UnknownSortKey in any casing, by
                // current-culture rules, counts as the unknown sequence.
                return Sequences.UnknownSortKey.Equals(SequenceName, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public override string ToString()
        {
            return readWriteFields.ToString();
        }
    }
}
