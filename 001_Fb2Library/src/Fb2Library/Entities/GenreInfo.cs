using System;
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

        #region IPropertyProcessing members

        /// <summary>
        /// Only GenreAlias is defaulted: null or empty becomes UnknownIdentity. GenreCode and
        /// ParentCode pass through even when empty.
        /// </summary>
        public Func<string> GetProcessor(PropertyProcessingContext context, string value)
        {
            const string genreAliasColumnName = "GenreAlias";

            switch(context.ColumnName)
            {
                case genreAliasColumnName:

                    if (String.IsNullOrEmpty(value))
                        value = UnknownIdentity;

                    break;
            }

            // A single return serves every column; the break above only falls through to it.
            return new Func<string>(() => value);
        }

        #endregion
	} 
} 
