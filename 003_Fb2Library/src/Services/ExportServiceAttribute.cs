/*
 * Lets a class announce itself as an IExportService export with an id and a description, and reads
 * that data back for whoever imports it. MEF copies the attribute's public properties into the
 * export's metadata under their property names, and ExportServiceMetadataView takes the same names
 * out of that dictionary, so a property renamed on one side no longer reaches the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Fb2Library.Localization;

namespace Fb2Library.Services
{
	/// <summary>
	/// Exports an <see cref="IExportService"/> with its id and description (a resource key when
	/// ResourceType is set).
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ExportServiceAttribute : ExportAttribute
	{
		private readonly string serviceId;
		private readonly string description;

		/// <summary>
		/// The base constructor sets IExportService as the contract, so importers of that type find
		/// the class whatever its own type is.
		/// </summary>
		public ExportServiceAttribute([Localizable(false)] string serviceId, string description)
			: base(typeof(IExportService))
		{
			this.serviceId = serviceId;
			this.description = description;
		}

		public string ServiceId
		{
			get { return serviceId; }
		}

		public string Description
		{
			get { return description; }
		}

		public Type ResourceType { get; set; }
	}

	[Localizable(false)]
	public class ExportServiceMetadataView : IExportServiceMetadata
	{
		private readonly string serviceId;
		private readonly LocalizableString description = new LocalizableString("Description");

		public ExportServiceMetadataView(IDictionary<string, object> metadata)
		{
			if (metadata == null)
				throw new ArgumentNullException("metadata");

			// These are direct casts, so an entry of another type throws InvalidCastException
			// here.
			serviceId = (string)metadata["ServiceId"];
			description.Value = (string)metadata["Description"];
			description.ResourceType = (Type)metadata["ResourceType"];
		}

		public string ServiceId
		{
			get { return serviceId; }
		}

		/// <summary>
		/// Without a resource type the description is shown as given.
		/// </summary>
		public string Description
		{
			get { return description.ResourceType != null ? description.GetLocalizableValue() : description.Value; }
		}
	}
}
