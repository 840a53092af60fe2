/*
 * Saves and restores the state of named WPF controls through layout elements kept in the "Layout"
 * configuration section. After composition, every imported element factory is registered by
 * element name and indexed by element type. CreateLayout finds or creates the view's entry, wraps
 * it in a ViewLayout and composes that into the container so it receives the control adapters.
 * Callers then register controls. SaveLayout writes each control through its adapter and then
 * persists the configuration, while ApplyLayout pushes stored elements back onto the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using Fb2Library.Config;
using Fb2Library.Services;

[Export( typeof( ILayoutManager ) )]
internal sealed partial class LayoutManager: IPartImportsSatisfiedNotification, ILayoutManager
{
	private IConfigManager configManager;
	private CompositionContainer container;
	private IEnumerable<ExportFactory<LayoutElement, ILayoutElementMetadata>> elementFactories;
	private IDictionary<Type, ExportFactory<LayoutElement>> factoriesByType;

	[Import( typeof( IConfigManager ) )]
	protected IConfigManager ConfigManager
	{
		set { configManager = value; }
	}

	[Import( typeof( CompositionContainer ) )]
	protected CompositionContainer Container
	{
		set { container = value; }
	}

	[ImportMany]
	protected IEnumerable<ExportFactory<LayoutElement, ILayoutElementMetadata>> Elements
	{
		set { elementFactories = value; }
	}

	public void OnImportsSatisfied()
	{
		// Rebuilt on each import notification. If two factories declare the same element type, the
		// later one in the sequence replaces the earlier here, while both are still passed to
		// RegisterFactory by name.
		factoriesByType = new Dictionary<Type, ExportFactory<LayoutElement>>();
		foreach( var elementFactory in elementFactories ) {
			LayoutElementCollection.RegisterFactory( elementFactory.Metadata.ElementName, elementFactory );
			factoriesByType[ elementFactory.Metadata.ElementType ] = ( ExportFactory<LayoutElement> )elementFactory;
		}
	}

	public IViewLayout CreateLayout( string viewName )
	{
		if( viewName == null )
			throw new ArgumentNullException( "viewName" );
		LayoutConfigSection layouts = configManager.GetConfigSection<LayoutConfigSection>( "Layout" );
		ViewConfigElement viewLayout = layouts.Layouts[ viewName ];
		// A view with no stored layout gets an empty entry added to the section in memory. It is
		// written out only when SaveLayout calls SaveChanges.
		if( viewLayout == null ) {
			viewLayout = new ViewConfigElement();
			viewLayout.ViewName = viewName;
			layouts.Layouts.Add( viewLayout );
		}
		ViewLayout layoutSubject = new ViewLayout( viewLayout, factoriesByType );
		// Composing the ViewLayout as a part fills its Adapters import. Without this step adapters
		// stays null and RegisterControl fails when it enumerates them.
		CompositionBatch batch = new CompositionBatch();
		AttributedModelServices.AddPart( batch, layoutSubject );
		container.Compose( batch );
		return layoutSubject;
	}

	public void SaveLayout( IViewLayout layout )
	{
		// Only ViewLayout instances made by CreateLayout are accepted; any other IViewLayout, or
		// null, raises ArgumentException.
		ViewLayout layoutSubject = layout as ViewLayout;
		if( layoutSubject == null )
			throw new ArgumentException( string.Empty, "layout" );

		// Elements are updated in memory first so that SaveChanges persists the new control state.
		layoutSubject.Save();

		configManager.SaveChanges();
	}

	public void ApplyLayout( IViewLayout layout )
	{
		ViewLayout layoutSubject = layout as ViewLayout;
		if( layoutSubject == null )
			throw new ArgumentException( string.Empty, "layout" );

		layoutSubject.Apply();
	}

	private sealed partial class ViewLayout: IViewLayout
	{
		private readonly ViewConfigElement viewConfig;
		private readonly List<LayoutAdapterBinding> bindings;
		private readonly IDictionary<Type, ExportFactory<LayoutElement>> factories;
		private IEnumerable<Lazy<ILayoutContolAdapter, ILayoutAdapterMetadata>> adapters;

		public ViewLayout( ViewConfigElement viewLayout, IDictionary<Type, ExportFactory<LayoutElement>> elementFactories )
		{
			viewConfig = viewLayout;
			factories = elementFactories;
			bindings = new List<LayoutAdapterBinding>();
		}

		[ImportMany]
		protected IEnumerable<Lazy<ILayoutContolAdapter, ILayoutAdapterMetadata>> Adapters
		{
			set { adapters = value; }
		}

		/// <summary>
		/// Binds the control to the first adapter, in import order, whose ControlType list contains
		/// exactly the static type T; the element type comes from the same index of ElementType.
		/// For example, an adapter declaring ControlType {A, B} and ElementType {X, Y} binds a
		/// control registered as B to element type Y. A control with no match raises
		/// ArgumentException, and registering the same name twice adds a second binding.
		/// </summary>
		public void RegisterControl<T>( T control )
			where T: FrameworkElement
		{
			if( control == null )
				throw new ArgumentNullException( "control" );
			if( string.IsNullOrEmpty( control.Name ) )
				throw new ArgumentException( string.Empty, "control" );

			foreach( var adapter in adapters ) {
				for( int i = 0; i < adapter.Metadata.ControlType.Length; ++i ) {
					Type adapterType = adapter.Metadata.ControlType[ i ];
					if( adapterType == typeof( T ) ) {
						var element = new LayoutAdapterBinding( control.Name, adapter.Value );
						element.Control = control;
						element.ElementType = adapter.Metadata.ElementType[ i ];
						bindings.Add( element );
						return;
					}
				}
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Each registered control's adapter writes the control's state into the element stored
		/// under the control's name; a control with no element yet gets a new one of its binding's
		/// element type.
		/// </summary>
		public void Save()
		{
			foreach( LayoutAdapterBinding binding in bindings ) {
				LayoutElement element = viewConfig.Layouts[ binding.Name ];
				if( element == null ) {
					// The binding's element type must have a factory indexed in
					// OnImportsSatisfied; otherwise the dictionary lookup throws.
					element = factories[ binding.ElementType ].CreateExport().Value;
					element.ElementKey = binding.Name;
					viewConfig.Layouts.Add( element );
				}
				binding.Adapter.SaveLayout( binding.Control, element );
			}
		}

		/// <summary>
		/// Each registered control that has a stored element gets its state back; the others keep
		/// their own.
		/// </summary>
		public void Apply()
		{
			foreach( LayoutAdapterBinding binding in bindings ) {
				LayoutElement element = viewConfig.Layouts[ binding.Name ];
				if( element != null )
					binding.Adapter.ApplyLayout( binding.Control, binding.Adapter.ConvertLayout( element ) );
			}
		}
	}

	/// <summary>
	/// Pairs a control name with its adapter. RegisterControl fills Control and ElementType right
	/// after construction, and Save and Apply read all four.
	/// </summary>
	private sealed class LayoutAdapterBinding
	{
		private readonly string name;
		private readonly ILayoutContolAdapter adapter;
		private FrameworkElement control;
		private Type elementType;

		public LayoutAdapterBinding( string name, ILayoutContolAdapter adapter )
		{
			this.name = name;
			this.adapter = adapter;
		}

		public string Name
		{
			get { return name; }
		}

		public ILayoutContolAdapter Adapter
		{
			get { return adapter; }
		}

		public FrameworkElement Control
		{
			get { return control; }
			set { control = value; }
		}

		public Type ElementType
		{
			get { return elementType; }
			set { elementType = value; }
		}
	}
}
