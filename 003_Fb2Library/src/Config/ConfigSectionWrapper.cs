using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using Fb2Library.Events;

namespace Fb2Library.Config {
	/// <summary>
	/// Edit buffer over a configuration section or element for the option pages: values set here
	/// stay pending until AcceptChanges writes them to the element (or, for a snapshot, to the
	/// wrapper it was made from); RejectChanges drops them. Every property of the element can be
	/// bound by name, as a dynamic member; a text set for it is kept in the property's type.
	/// ConfigurationChanged tells of each value AcceptChanges writes.
	/// </summary>
	public class ConfigSectionWrapper : DynamicObject, INotifyPropertyChanged, INotifyConfigurationChanged {
		private readonly ConfigurationElement configSection;
		private readonly ConfigSectionWrapper sectionWrapper;
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public ConfigSectionWrapper(ConfigurationElement configSection) {
			this.configSection = configSection;
		}

		public ConfigSectionWrapper(ConfigSectionWrapper sectionWrapper) {
			this.sectionWrapper = sectionWrapper;
			this.configSection = sectionWrapper.ConfigSection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event ConfigurationChangedEventHandler ConfigurationChanged;

		public ConfigurationElement ConfigSection {
			get { return configSection; }
		}

		/// <summary>
		/// The wrapper this snapshot was made from; null for a wrapper over the element itself.
		/// </summary>
		public ConfigSectionWrapper SectionWrapper {
			get { return sectionWrapper; }
		}

		public object GetValue(string name) {
			object value;
			if (values.TryGetValue(name, out value))
				return value;
			return sectionWrapper != null ? sectionWrapper.GetValue(name) : configSection.ElementInformation.Properties[name].Value;
		}

		public void SetValue(string name, object value) {
			PropertyInformation property = configSection.ElementInformation.Properties[name];
			if (value is string && !property.Type.IsInstanceOfType(value))
				value = property.Converter.ConvertFromInvariantString((string)value);
			if (!Equals(GetValue(name), value)) {
				values[name] = value;
				NotifyPropertyChanged(name);
			}
		}

		public virtual void AcceptChanges() {
			foreach (KeyValuePair<string, object> pair in values) {
				if (sectionWrapper != null)
					sectionWrapper.SetValue(pair.Key, pair.Value);
				else
					configSection.ElementInformation.Properties[pair.Key].Value = pair.Value;
			}
			List<string> names = values.Keys.ToList();
			values.Clear();
			foreach (string name in names)
				NotifyConfigurationChanged(name);
		}

		/// <summary>
		/// Whether any value is pending.
		/// </summary>
		public bool IsDirty {
			get { return values.Count > 0; }
		}

		/// <summary>
		/// Whether a value is pending for the named property.
		/// </summary>
		protected bool IsDirtyMember(string name) {
			return values.ContainsKey(name);
		}

		/// <summary>
		/// Drops the pending values without writing or telling of them, for a wrapper that wrote
		/// them itself.
		/// </summary>
		protected void ResetDirty() {
			values.Clear();
		}

		public virtual void RejectChanges() {
			List<string> names = values.Keys.ToList();
			values.Clear();
			foreach (string name in names)
				NotifyPropertyChanged(name);
		}

		/// <summary>
		/// A copy whose edits reach this wrapper only when it is accepted.
		/// </summary>
		public virtual ConfigSectionWrapper CreateSnapshot() {
			return new ConfigSectionWrapper(this);
		}

		/// <summary>
		/// A descriptor per property of the element, reading and writing through this wrapper,
		/// so pending edits are seen and set like the dynamic members.
		/// </summary>
		public PropertyDescriptorCollection GetProperties() {
			List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
			foreach (PropertyInformation property in configSection.ElementInformation.Properties)
				properties.Add(new WrapperPropertyDescriptor(property));
			return new PropertyDescriptorCollection(properties.ToArray());
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result) {
			result = GetValue(binder.Name);
			return true;
		}

		public override bool TrySetMember(SetMemberBinder binder, object value) {
			SetValue(binder.Name, value);
			return true;
		}

		protected void NotifyPropertyChanged(string propertyName) {
			OnPropertyChanged(propertyName);
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(string propertyName) {
		}

		protected void NotifyConfigurationChanged(string propertyName) {
			ConfigurationChangedEventHandler handler = ConfigurationChanged;
			if (handler != null)
				handler(this, new ConfigurationChangedEventArgs(propertyName));
		}
	
		private sealed class WrapperPropertyDescriptor : PropertyDescriptor {
			private readonly PropertyInformation property;

			public WrapperPropertyDescriptor(PropertyInformation property) : base(property.Name, null) {
				this.property = property;
			}

			public override Type ComponentType {
				get { return typeof(ConfigSectionWrapper); }
			}

			public override bool IsReadOnly {
				get { return false; }
			}

			public override Type PropertyType {
				get { return property.Type; }
			}

			public override bool CanResetValue(object component) {
				return false;
			}

			public override void ResetValue(object component) {
			}

			public override bool ShouldSerializeValue(object component) {
				return false;
			}

			public override object GetValue(object component) {
				return ((ConfigSectionWrapper)component).GetValue(Name);
			}

			public override void SetValue(object component, object value) {
				((ConfigSectionWrapper)component).SetValue(Name, value);
				OnValueChanged(component, EventArgs.Empty);
			}
		}
	}
}
