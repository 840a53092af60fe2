using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using Fb2Library.Entities;
using Fb2Library.Providers;

namespace Fb2Library.Models
{
	internal sealed partial class AuthorInfoViewModel : Author, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Mapped to the same table as the author entity, adding only the photo column, so a photo
		/// can be read without widening the base type.
		/// </summary>
		[Table(Name = "AUTOR")]
		private sealed class AuthorInfo : Author
		{
			private byte[] photo;

			[Column(Name = "PHOTO")]
			public byte[] Photo
			{
				get
				{
					return photo;
				}
				set
				{
					photo = value;
				}
			}
		}

		private byte[] photo;
		private IConnectionProvider connectionProvider;

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider
		{
			set
			{
				this.connectionProvider = value;
			}
		}

		/// <summary>
		/// Read-only; it stays null until something inside this class assigns the field.
		/// </summary>
		public byte[] Photo
		{
			get
			{
				return this.photo;
			}
		}

	}
}
