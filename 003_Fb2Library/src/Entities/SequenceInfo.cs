/*
 * Maps a series row of the Sequences table through BLToolkit and implements IPropertyProcessing so
 * that a missing series name is replaced by UnknownIdentity. SequenceId carries MapValue(null) and
 * is NonUpdatable, so updates never write it. Id and Name are unmapped aliases of SequenceId and
 * SequenceName, and their expression methods let LINQ queries translate them to those columns.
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
	[TableName(Name = "Sequences")]
	public partial class SequenceInfo : IPropertyProcessing
	{
		public SequenceInfo()
		{
		}

		/// <summary>A copy of the series' id, name, number and parent.</summary>
		public SequenceInfo(SequenceInfo other)
		{
			// Copies the four values one by one; other must not be null, since its properties are
			// read directly.
			SequenceId = other.SequenceId;
			SequenceName = other.SequenceName;
			SequenceNumber = other.SequenceNumber;
			ParentId = other.ParentId;
		}

		[MapValue(null)]
		[NonUpdatable]
		public virtual int SequenceId { get; set; } 
		public virtual string SequenceName { get; set; } 
		public virtual int? SequenceNumber { get; set; }
		public virtual int? ParentId { get; set; }

		[MapIgnore]
		[MethodExpression("IdExpression")]
		public virtual int Id
		{
			get { return SequenceId; }
			set { SequenceId = value; }
		}

		/// <summary>
		/// MethodExpression points queries at this lambda, so a filter on Id becomes a filter on
		/// SequenceId; Name works the same way through NameExpression.
		/// </summary>
		private static Expression<Func<SequenceInfo, int>> IdExpression()
		{
			return x => x.SequenceId;
		}

		[MapIgnore]
		[MethodExpression("NameExpression")]
		public virtual string Name
		{
			get { return SequenceName; }
			set { SequenceName = value; }
		}

		private static Expression<Func<SequenceInfo, string>> NameExpression()
		{
			return x => x.SequenceName;
		}

        private const string UnknownIdentity = PropertyProcessingContext.UnknownIdentity;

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

                    // For example, a SequenceName of "" yields a function returning
                    // UnknownIdentity, while "Saga" comes back unchanged.
                    return new Func<string>(() => value);

                default:
                    return new Func<string>(() => value);
            }
        }

        #endregion
        
	} 
} 
