/*
 * Describes one saved book-list layout as a configuration element: an Id key, grid and tree column
 * layouts, the viewing mode, where the info area sits, a zoom level and a sorting mode. A static
 * constructor builds the property collection once and every instance returns it from Properties.
 * Each public property reads or writes through the base indexer with its static
 * ConfigurationProperty, so values live in the configuration system rather than in fields.
 * ElementKey forwards to Id, which lets a collection of these elements find one by its Id.
 */
using System.Configuration;
using Fb2Library;
using Fb2Library.Config;
using Resources = Fb2Library.Config.Resources;

/// <summary>
/// The export attribute pairs the name BookListLayout with this type.
/// </summary>
[LayoutElementExport("BookListLayout", typeof (BookListLayoutElement))]
public sealed class BookListLayoutElement: LayoutElement
{
  /// <summary>
  /// Id is both required and the key, so it must be present, and elements in one collection are
  /// told apart by it.
  /// </summary>
  static readonly ConfigurationProperty idProperty = new ConfigurationProperty(Resources.PropertyId, typeof (string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
  static readonly ConfigurationProperty gridLayoutProperty = new ConfigurationProperty(Resources.PropertyGridLayout, typeof(GridLayoutElement), null, ConfigurationPropertyOptions.None);
  static readonly ConfigurationProperty viewingModeProperty = new ConfigurationProperty(Resources.PropertyViewingMode, typeof(BookListViewMode), BookListViewMode.GridView, ConfigurationPropertyOptions.None);
  static readonly ConfigurationProperty infoAreaLayoutProperty = new ConfigurationProperty(Resources.PropertyInfoAreaLayout, typeof(InfoAreaLayout), InfoAreaLayout.Bottom, ConfigurationPropertyOptions.None);
  /// <summary>
  /// Zoom defaults to 100.0 when the attribute is absent; no range is enforced here.
  /// </summary>
  static readonly ConfigurationProperty zoomProperty = new ConfigurationProperty(Resources.PropertyZoom, typeof(double), 100.0, ConfigurationPropertyOptions.None);
  static readonly ConfigurationProperty sortingModeProperty = new ConfigurationProperty(Resources.PropertySortingMode, typeof(BookListViewSortingMode), BookListViewSortingMode.None, ConfigurationPropertyOptions.None);
  /// <summary>
  /// The tree layout reuses the grid layout element type and, like GridLayout, is null by default.
  /// </summary>
  static readonly ConfigurationProperty treeLayoutProperty = new ConfigurationProperty(Resources.PropertyTreeLayout, typeof(GridLayoutElement), null, ConfigurationPropertyOptions.None);
  static readonly ConfigurationPropertyCollection properties;

  /// <summary>
  /// Runs once before first use; the resulting collection is shared by all instances, so it must
  /// list every property that the getters below index.
  /// </summary>
  static BookListLayoutElement()
  {
    var proerties = new ConfigurationPropertyCollection();

    proerties.Add(idProperty);
    proerties.Add(gridLayoutProperty);
    proerties.Add(viewingModeProperty);
    proerties.Add(infoAreaLayoutProperty);
    proerties.Add(zoomProperty);
    proerties.Add(sortingModeProperty);
    proerties.Add(treeLayoutProperty);
    
    properties = proerties;
  }
  
  protected override ConfigurationPropertyCollection Properties
  {
    get { return properties; }
  }

  public override string ElementName
  {
    get { return Resources.ElementBookListLayout; }
  }

  public override string ElementKey
  {
    get { return Id; }
    set { Id = value; }
  }

  [ConfigurationProperty("Id", DefaultValue = null)]
  public string Id
  {
    get { return (string)this[idProperty]; }
    set { this[idProperty] = value; }
  }

  [ConfigurationProperty("GridLayout", DefaultValue = null)]
  public GridLayoutElement GridLayout
  {
    get { return (GridLayoutElement)this[gridLayoutProperty]; }
    set { this[gridLayoutProperty] = value; }
  }

  [ConfigurationProperty("ViewingMode", DefaultValue = BookListViewMode.GridView)]
  public BookListViewMode ViewingMode
  {
    get { return (BookListViewMode)this[viewingModeProperty]; }
    set { this[viewingModeProperty] = value; }
  }

  [ConfigurationProperty("InfoAreaLayout", DefaultValue = InfoAreaLayout.Bottom)]
  public InfoAreaLayout InfoAreaLayout
  {
    get { return (InfoAreaLayout)this[infoAreaLayoutProperty]; }
    set { this[infoAreaLayoutProperty] = value; }
  }

  [ConfigurationProperty("Zoom", DefaultValue = 100.0)]
  public double Zoom
  {
    get { return (double)this[zoomProperty]; }
    set { this[zoomProperty] = value; }
  }

  [ConfigurationProperty("SortingMode", DefaultValue = BookListViewSortingMode.None)]
  public BookListViewSortingMode SortingMode
  {
    get { return (BookListViewSortingMode)this[sortingModeProperty]; }
    set { this[sortingModeProperty] = value; }
  }

  [ConfigurationProperty("TreeLayout", DefaultValue = null)]
  public GridLayoutElement TreeLayout
  {
    get { return (GridLayoutElement)this[treeLayoutProperty]; }
    set { this[treeLayoutProperty] = value; }
  }
}
