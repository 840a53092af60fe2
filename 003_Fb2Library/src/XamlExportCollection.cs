/*
 * Lets exports be declared in XAML. Each XamlExport pairs content with an export definition.
 * Adding an export to a XamlExportsCollection hands it to XamlProvider. A XamlExportDefinition can
 * carry a factory that turns the declared content into the value that is actually exported.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition.Primitives;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

namespace Fb2Library
{
	[ContentProperty( "Content" )]
	public class XamlExport : DependencyObject
	{
		ExportDefinition exportDefinition;

		object content;

		public object Content
		{
			get { return content; }
			set { content = value; }
		}

		public ExportDefinition ExportDefinition
		{
			get { return exportDefinition; }
			set { exportDefinition = value; }
		}

		public object GetExportedValue()
		{
			// With a XamlExportDefinition, null content gives null and other content goes through
			// the factory; with any other definition, or none, the content is returned unchanged.
			var d = exportDefinition as XamlExportDefinition;
			if(d != null)
			{
				if (content == null)
					return null;
				return d.CreateExportedValue( content );
			}
			return content;
		}
	}

	public class XamlExportsCollection : FreezableCollection<XamlExport>
	{
		public XamlExportsCollection()
		{
			((INotifyCollectionChanged) this).CollectionChanged += OnCollectionChanged;
		}

		/// <summary>
		/// Only additions are forwarded to XamlProvider; removals, replacements and resets are
		/// ignored.
		/// </summary>
		void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			switch(e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach(XamlExport item in e.NewItems)
					{
						XamlProvider.AddExport( item );
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Freezable needs this to create copies; the new instance subscribes to its own changes in
		/// its constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new XamlExportsCollection();
		}
	}

	public class XamlExportDefinition : ExportDefinition
	{
		readonly Func<object, object> valueFactory;

		/// <summary>
		/// The identity factory exports the content itself.
		/// </summary>
		public XamlExportDefinition( string contractName, IDictionary<string, object> metadata )
			: this( contractName, metadata, x => x )
		{
		}

		public XamlExportDefinition( string contractName, IDictionary<string, object> metadata, Func<object, object> valueFactory )
			: base( contractName, metadata )
		{
			if(valueFactory == null)
				throw new ArgumentNullException( "valueFactory" );
			this.valueFactory = valueFactory;
		}

		public object CreateExportedValue( object value )
		{
			return valueFactory( value );
		}
	}
}
