/*
 * Reads one author's photo from the AUTOR table once composition has supplied a connection
 * provider. The private AuthorInfo type maps Author plus the PHOTO column and serves only this
 * query. Photo stays null until OnImportsSatisfied runs, and it also stays null when no row
 * matches the author's id.
 */
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.Providers;

namespace Fb2Library.Models
{
	internal sealed partial class AuthorInfoViewModel : Author, IPartImportsSatisfiedNotification
	{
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

		public byte[] Photo
		{
			get
			{
				return this.photo;
			}
		}

		/// <summary>
		/// Once composed, the view model reads the author's photo from the library.
		/// </summary>
		public void OnImportsSatisfied()
		{
			int authorId = this.AuthorId;
			using (DbManager db = this.connectionProvider.CreateDbManager(this.connectionProvider.ConnectionString))
			{
				// FirstOrDefault runs the query while the DbManager is still open.
				this.photo = db.GetTable<AuthorInfo>().Where(a => a.AuthorId == authorId).Select(a => a.Photo).FirstOrDefault();
			}
		}
	}
}
