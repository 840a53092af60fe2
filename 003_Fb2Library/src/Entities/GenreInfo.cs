/*
 * Maps a Genres row and adds three unmapped aliases: Name, GroupId and Id. They read and write
 * GenreCode, ParentCode and GenreId, and their expression methods let them be used in LINQ
 * queries. GetProcessor turns a missing GenreAlias into the unknown-identity placeholder and
 * passes every other column through.
 */
using System;
using System.Linq.Expressions;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;
using Fb2Library.Data;

namespace Fb2Library.Entities
{
	[TableName(Name = "Genres")]
	public partial class GenreInfo : IPropertyProcessing
	{
		[MapValue(null)]
		[NonUpdatable]
		public virtual int GenreId { get; set; } 
		public virtual string GenreCode { get; set; } 
		public virtual string GenreAlias { get; set; } 
		public virtual string ParentCode { get; set; } 
		public virtual string RuDescription { get; set; }
		public virtual string EnDescription { get; set; }

		/// <summary>
		/// The genre's code names it (BookGenre.GenreId holds it) and its parent code names its
		/// group.
		/// </summary>
		[MapIgnore]
		[MethodExpression("NameExpression")]
		public virtual string Name
		{
			get { return GenreCode; }
			set { GenreCode = value; }
		}

		/// <summary>
		/// MethodExpression on Name names this method, so a query filter on Name is translated as
		/// one on the GenreCode column.
		/// </summary>
		private static Expression<Func<GenreInfo, string>> NameExpression()
		{
			return x => x.GenreCode;
		}

		[MapIgnore]
		[MethodExpression("GroupIdExpression")]
		public virtual string GroupId
		{
			get { return ParentCode; }
			set { ParentCode = value; }
		}

		private static Expression<Func<GenreInfo, string>> GroupIdExpression()
		{
			return x => x.ParentCode;
		}

		[MapIgnore]
		[MethodExpression("IdExpression")]
		public virtual int Id
		{
			get { return GenreId; }
			set { GenreId = value; }
		}

		private static Expression<Func<GenreInfo, int>> IdExpression()
		{
			return x => x.GenreId;
		}

        private const string UnknownIdentity = PropertyProcessingContext.UnknownIdentity;

        #region IPropertyProcessing members

        public Func<string> GetProcessor(PropertyProcessingContext context, string value)
        {
            const string genreAliasColumnName = "GenreAlias";

            switch(context.ColumnName)
            {
                case genreAliasColumnName:

                    // Only the GenreAlias case substitutes: null or "" becomes UnknownIdentity.
                    // Any other column, an empty ParentCode for example, is returned as is by the
                    // shared return below.
                    if (String.IsNullOrEmpty(value))
                        value = UnknownIdentity;

                    break;
            }

            // The Func captures value after any substitution.
            return new Func<string>(() => value);
        }

        #endregion
	} 
} 
