/*
 * BookCollection is a mutable set of properties describing a collection of books. Its title lives
 * in a LocalizableString: when a resource type is set, the stored value is resolved through it,
 * otherwise it is returned as stored. LocalCollection holds a resource key together with Strings,
 * while ExternalCollection holds text that has already been resolved.
 */
using System;
using System.Resources;
using System.Xml.Serialization;
using Fb2Library.Localization;
using Fb2Library.Properties;
using Fb2Library.ViewModels;
using Microsoft.Win32;

namespace Fb2Library.Dialogs
{
	internal sealed class BookCollection
	{
		private BookCollectionType collectionType;
		private readonly LocalizableString title = new LocalizableString(@"Title");
		private string collectionId;
		private Uri uri;
		private long length;
		private string mediaType;
		private Uri updateUri;
		private bool showWarning;

		public static BookCollection LocalCollection = new BookCollection
		{
			CollectionType = BookCollectionType.Backup,
			Title = @"BackupCollection_Title",
			ResourceType = typeof(Strings)
		};

		/// <summary>
		/// Strings.ImportCollection_Title is read once, when the class is initialized, and is kept
		/// as plain text because no ResourceType is set.
		/// </summary>
		public static BookCollection ExternalCollection = new BookCollection
		{
			CollectionType = BookCollectionType.Catalog,
			Title = Strings.ImportCollection_Title
		};

		public BookCollectionType CollectionType
		{
			get { return collectionType; }
			set { collectionType = value; }
		}

		/// <summary>
		/// With a ResourceType, Value acts as a key. For example, LocalCollection's
		/// "BackupCollection_Title" is resolved by GetLocalizableValue. Without one, the stored
		/// text comes back unchanged.
		/// </summary>
		public string Title
		{
			get
			{
				if (title.ResourceType == null)
					return title.Value;
				return title.GetLocalizableValue();
			}
			set { title.Value = value; }
		}

		/// <summary>
		/// Writes to the same LocalizableString as Title, so the order of the two in an initializer
		/// makes no difference.
		/// </summary>
		public Type ResourceType
		{
			get { return title.ResourceType; }
			set { title.ResourceType = value; }
		}

		public string CollectionId
		{
			get { return collectionId; }
			set { collectionId = value; }
		}

		public Uri Uri
		{
			get { return uri; }
			set { uri = value; }
		}

		public long Length
		{
			get { return length; }
			set { length = value; }
		}

		public string MediaType
		{
			get { return mediaType; }
			set { mediaType = value; }
		}

		public Uri UpdateUri
		{
			get { return updateUri; }
			set { updateUri = value; }
		}

		public bool ShowWarning
		{
			get { return showWarning; }
			set { showWarning = value; }
		}
	}
}
