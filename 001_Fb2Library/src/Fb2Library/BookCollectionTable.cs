using System;
using System.Data.Linq.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library
{
    /// <summary>
    /// Представляет таблицу в базе данных с пользовательскими списками <see cref="Fb2Library.CollectionType"/>.
    /// </summary>
	[Table(Name = "COLLECTION")]
	public class BookCollectionTable
	{
        /// <summary>
        /// Идентификатор списка.
        /// </summary>
		[PrimaryKey]
        [Column(Name = "COLLECTIONID")]
		public int CollectionId { get; set; }

        /// <summary>
        /// Идентификатор родительского списка.
        /// </summary>
		[Column(Name = "PARENTID")]
		public int? ParentId { get; set; }

        /// <summary>
        /// Имя списка.
        /// </summary>
		[Column(Name = "NAME")]
		public string Name { get; set; }

        /// <summary>
        /// <see cref="Fb2Library.CollectionType"/>.
        /// </summary>
		[Column(Name = "TYPE")]
		public int Type { get; set; }

		/// <summary>
		/// фильтр - запрос к библиотеке, обязательное условие для принятия записи в коллекцию
		/// </summary>
		[Column(Name = "FILTER")]
		public string Filter { get; set; }

		/// <summary>
		/// Siblings under one parent are listed in ascending order of this value.
		/// </summary>
		[Column(Name = "LFT")]
		public int Left { get; set; }

		[Column(Name = "RGT")]
		public int Right { get; set; }

		/// <summary>
		/// Nullable; rows may have no unique identifier.
		/// </summary>
		[Column(Name = "UID")]
		public Guid? UId { get; set; }

		/// <summary>
		/// устанавливается в положение да, если ограничено количество записей в коллекции
		/// </summary>
		[Column(Name = "LIMITED")]
		public bool Limit { get; set; }

		/// <summary>
		/// максимальное количество записей в подборке
		/// </summary>
		[Column(Name = "MAX_LIMIT")]
		public int MaxCount { get; set; }
	}
}
