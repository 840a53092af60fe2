/*
 * Holds confirmation settings as attributes of one configuration section, one ShowConfirmationMode
 * value per message. The static constructor builds ten ConfigurationProperty objects once per type
 * and gathers them into a single collection, which the Properties override hands to the runtime.
 * Each public property reads or writes its value through the base indexer, keyed by its static
 * property object rather than a name string. A value absent from the file therefore reads back as
 * that property's default, Show. Reset walks the same collection to put every value back to its
 * default.
 */
using System.Configuration;

namespace Fb2Library.Config {
	public sealed class ConfirmationsConfigSection: ConfigurationSection {
		/// <summary>
		/// Each field is the single key for one attribute. The getter and setter of the matching
		/// public property pass it to the base indexer, and Reset reaches it through the
		/// collection.
		/// </summary>
		private static readonly System.Configuration.ConfigurationProperty c_createFullTextCatalogMessageProp;
		private static readonly System.Configuration.ConfigurationProperty c_clearFileListMessageProp;
		private static readonly System.Configuration.ConfigurationProperty c_removeProcessedItemsMessageProp;
		private static readonly System.Configuration.ConfigurationProperty c_clearProcesslogMessageProp;
		private static readonly System.Configuration.ConfigurationProperty c_authorupdatesourcefilesProp;
		private static readonly System.Configuration.ConfigurationProperty c_bookUpdateSourceFilesProp;
		private static readonly System.Configuration.ConfigurationProperty c_applyExternalChangesProp;
		private static readonly System.Configuration.ConfigurationProperty c_deleteSourceFileProp;
		private static readonly System.Configuration.ConfigurationProperty c_logoutProp;
		private static readonly System.Configuration.ConfigurationProperty c_offlineModeProp;
		private static readonly System.Configuration.ConfigurationPropertyCollection c_properties;
		
		
		/// <summary>
		/// Runs once per type, before any instance is used, so every instance of the section shares
		/// these property objects and the one collection.
		/// </summary>
		[System.ComponentModel.Localizable(false)]
		static ConfirmationsConfigSection() {
			// This one uses the three-argument constructor, which leaves the options at None, the
			// same as the flags passed explicitly to the other nine.
			c_createFullTextCatalogMessageProp = new System.Configuration.ConfigurationProperty(
					"CreateFullTextCatalogMessage"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show);
			c_clearFileListMessageProp = new System.Configuration.ConfigurationProperty(
					"ClearFileListMessage"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_removeProcessedItemsMessageProp = new System.Configuration.ConfigurationProperty(
					"RemoveProcessedItemsMessage"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_clearProcesslogMessageProp = new System.Configuration.ConfigurationProperty(
					"ClearProcesslogMessage"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_authorupdatesourcefilesProp = new System.Configuration.ConfigurationProperty(
					"AuthorUpdateSourceFiles"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			// The attribute string BookUpdateSourceFile is what appears in the config file,
			// whatever the field is called.
			c_bookUpdateSourceFilesProp = new System.Configuration.ConfigurationProperty(
					"BookUpdateSourceFile"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_applyExternalChangesProp = new System.Configuration.ConfigurationProperty(
					"ApplyExternalChanges"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_deleteSourceFileProp = new System.Configuration.ConfigurationProperty(
					"DeleteSourceFile"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_logoutProp = new System.Configuration.ConfigurationProperty(
					"Logout"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			c_offlineModeProp = new System.Configuration.ConfigurationProperty(
					"OfflineMode"
					, typeof(Fb2Library.Config.ShowConfirmationMode), Fb2Library.Config.ShowConfirmationMode.Show, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			// Only properties added here are parsed from the file and covered by Reset. A new
			// setting needs both a property object built above and an Add call here.
			System.Configuration.ConfigurationPropertyCollection properties = new System.Configuration.ConfigurationPropertyCollection();
			properties.Add(c_createFullTextCatalogMessageProp);
			properties.Add(c_clearFileListMessageProp);
			properties.Add(c_removeProcessedItemsMessageProp);
			properties.Add(c_clearProcesslogMessageProp);
			properties.Add(c_authorupdatesourcefilesProp);
			properties.Add(c_bookUpdateSourceFilesProp);
			properties.Add(c_applyExternalChangesProp);
			properties.Add(c_deleteSourceFileProp);
			properties.Add(c_logoutProp);
			properties.Add(c_offlineModeProp);
			c_properties = properties;
		}
		
		/// <summary>
		/// Because this override returns the static collection, the ConfigurationProperty
		/// attributes below are not what the runtime reads. Each attribute's name and default must
		/// match its static property.
		/// </summary>
		/// <summary>
		/// Every confirmation back to its default, so each message is shown again.
		/// </summary>
		public void Reset() {
			// The loop goes through Properties rather than the public members, so it stays in step
			// with the static collection. A setting added there is reset here with no further
			// change. Each value written is that property's own DefaultValue, which is Show for
			// all ten.
			foreach (System.Configuration.ConfigurationProperty property in Properties) {
				this[property] = property.DefaultValue;
			}
		}

		/// <summary>
		/// Returns the same collection object on every call, so every instance, the runtime and
		/// Reset all work with one set of property objects.
		/// </summary>
		protected override System.Configuration.ConfigurationPropertyCollection Properties {
			get {
				return c_properties;
			}
		}
		
		/// <summary>
		/// The cast unboxes the stored enum value. If the file leaves out the attribute, the base
		/// indexer gives the property's default, Show.
		/// </summary>
		[System.Configuration.ConfigurationProperty("CreateFullTextCatalogMessage", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode CreateFullTextCatalogMessage {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_createFullTextCatalogMessageProp]);
			}
			// A setter changes only this in-memory section. The value reaches the file when the
			// Configuration that owns the section is saved.
			set {
				base[c_createFullTextCatalogMessageProp] = value;
			}
		}

		[System.Configuration.ConfigurationProperty("ClearFileListMessage", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode ClearFileListMessage {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_clearFileListMessageProp]);
			}
			set {
				base[c_clearFileListMessageProp] = value;
			}
		}

		[System.Configuration.ConfigurationProperty("RemoveProcessedItemsMessage", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode RemoveProcessedItemsMessage {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_removeProcessedItemsMessageProp]);
			}
			set {
				base[c_removeProcessedItemsMessageProp] = value;
			}
		}

		[System.Configuration.ConfigurationProperty("ClearProcesslogMessage", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode ClearProcesslogMessage {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_clearProcesslogMessageProp]);
			}
			set {
				base[c_clearProcesslogMessageProp] = value;
			}
		}

		/// <summary>
		/// Like every property here, it is read and written only through its own static property
		/// object. The attribute string AuthorUpdateSourceFiles is the name used in the file.
		/// </summary>
		[System.Configuration.ConfigurationProperty("AuthorUpdateSourceFiles", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode AuthorUpdateSourceFiles {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_authorupdatesourcefilesProp]);
			}
			set {
				base[c_authorupdatesourcefilesProp] = value;
			}
		}

		[System.Configuration.ConfigurationProperty("BookUpdateSourceFile", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode BookUpdateSourceFile {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_bookUpdateSourceFilesProp]);
			}
			set {
				base[c_bookUpdateSourceFilesProp] = value;
			}
		}

		[System.Configuration.ConfigurationProperty("ApplyExternalChanges", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode ApplyExternalChanges {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_applyExternalChangesProp]);
			}
			set {
				base[c_applyExternalChangesProp] = value;
			}
		}

		[System.Configuration.ConfigurationProperty("DeleteSourceFile", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode DeleteSourceFile {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_deleteSourceFileProp]);
			}
			set {
				base[c_deleteSourceFileProp] = value;
			}
		}

		/// <summary>
		/// Show by default, like the rest. The value stays until a setter or Reset changes it.
		/// </summary>
		[System.Configuration.ConfigurationProperty("Logout", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode Logout {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_logoutProp]);
			}
			set {
				base[c_logoutProp] = value;
			}
		}

		/// <summary>
		/// The last of the ten. Adding an eleventh setting follows the same pattern: a field, a
		/// constructor call, an Add, and a property like this one.
		/// </summary>
		[System.Configuration.ConfigurationProperty("OfflineMode", DefaultValue = ShowConfirmationMode.Show)]
		public ShowConfirmationMode OfflineMode {
			get {
				return (Fb2Library.Config.ShowConfirmationMode)(base[c_offlineModeProp]);
			}
			set {
				base[c_offlineModeProp] = value;
			}
		}
	}
}
