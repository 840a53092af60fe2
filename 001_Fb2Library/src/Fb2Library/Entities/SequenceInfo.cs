using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;
using Fb2Library.Data;

namespace Fb2Library.Entities
{
	[TableName(Name = "Sequences")]
	public partial class SequenceInfo : IPropertyProcessing
	{
		[MapValue(null)]
		[NonUpdatable]
		public virtual int SequenceId { get; set; } 
		public virtual string SequenceName { get; set; } 

        #region IPropertyProcessing members

        /// <summary>
        /// An empty or null SequenceName becomes UnknownIdentity, and SequenceInfoAdapter.IsUnknown
        /// later compares names against Sequences.UnknownSortKey.
        /// </summary>
        public Func<string> GetProcessor(PropertyProcessingContext context, string value)
        {
            const string sequenceNameColumnName = "SequenceName";

            switch(context.ColumnName)
            {
                case sequenceNameColumnName:

                    if (String.IsNullOrEmpty(value))
                        value = UnknownIdentity;

                    return new Func<string>(() => value);

                default:
                    return new Func<string>(() => value);
            }
        }

        #endregion
        
	} 
} 
