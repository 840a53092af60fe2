using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

/// <summary>
/// The label entry of the book list's context menu: one item per colour of the LabelColorMenu it
/// shows (its DataContext), each running that colour's command.
/// </summary>
internal sealed class LabelBookMenuItem : MenuItem
{
    public LabelBookMenuItem()
    {
        var itemStyle = new Style( typeof( MenuItem ) );
        itemStyle.Setters.Add( new Setter( HeaderedItemsControl.HeaderProperty, new Binding( "LabelColor" ) ) );
        itemStyle.Setters.Add( new Setter( MenuItem.CommandProperty, new Binding( "Command" ) ) );
        // Each colour's command gets the selected books this item is given (BookListControl binds them).
        itemStyle.Setters.Add( new Setter( MenuItem.CommandParameterProperty, new Binding( "CommandParameter" ) { Source = this } ) );
        ItemContainerStyle = itemStyle;
        SetBinding( ItemsSourceProperty, new Binding( "Items" ) );
    }
}
