/*
 * Maps an Authors row and adds two unmapped helpers, Id and HasAuthorId; Id is an alias for
 * AuthorId that can be used in queries. Through IPropertyProcessing, GetProcessor supplies a value
 * producer for each column. It turns a missing last, first or middle name into the
 * unknown-identity placeholder and passes other columns through unchanged.
 */
using System;
using System.Linq.Expressions;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;
using BLToolkit.Reflection.Extension;
using Fb2Library.Data;

namespace Fb2Library.Entities
{
	[TableName(Name = "Authors")]
	public partial class Author : IPropertyProcessing
	{
		[MapValue(null)]
		[NonUpdatable]        
        public virtual int AuthorId { get; set; } 
		public virtual string LastName { get; set; } 
		public virtual string MiddleName { get; set; } 
		public virtual string FirstName { get; set; } 
		public virtual string NickName { get; set; }
		public virtual string FullName { get; set; }
		public virtual string FullNameFl { get; set; }
		public virtual string FullNameRu { get; set; }
		public virtual string DisplayName { get; set; }
		public virtual string EMail { get; set; }
		public virtual string Homepage { get; set; }
		public virtual string Info { get; set; }
		public virtual int? LibraryId { get; set; }
		public virtual bool Visible { get; set; }

		/// <summary>
		/// MapIgnore keeps Id out of the column mapping. MethodExpression points LINQ translation
		/// at IdExpression, so a query on Id becomes a query on AuthorId.
		/// </summary>
		[MapIgnore]
		[MethodExpression("IdExpression")]
		public virtual int Id
		{
			get { return AuthorId; }
			set { AuthorId = value; }
		}

		private static Expression<Func<Author, int>> IdExpression()
		{
			return x => x.AuthorId;
		}

		/// <summary>True once the author has a row (the database gives ids from 1).</summary>
		[MapIgnore]
		public virtual bool HasAuthorId
		{
			get { return AuthorId > 0; }
		}

        private const string UnknownIdentity = PropertyProcessingContext.UnknownIdentity;

        #region IPropertyProcessing members

        public Func<string> GetProcessor(PropertyProcessingContext context, string value)
        {
            const string lastNameColumnName = "LastName";
            const string firstNameColumnName = "FirstName";
            const string middleNameColumnName = "MiddleName";

            switch(context.ColumnName)
            {
                case lastNameColumnName:
                case firstNameColumnName:
                case middleNameColumnName:

                    // Null and empty both become UnknownIdentity. A LastName of "" yields the
                    // placeholder, while an empty NickName falls to the default case and stays "".
                    if (String.IsNullOrEmpty(value))
                        value = UnknownIdentity;

                    // The lambda captures value after the substitution, so calling the Func later
                    // returns the replaced text.
                    return new Func<string>(() => value);

                default:
                    return new Func<string>(() => value);
            }
        }

        #endregion
	} 
} 
