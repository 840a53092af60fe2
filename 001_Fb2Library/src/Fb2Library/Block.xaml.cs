using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// Interaction logic for Block.xaml
	/// </summary>
	public sealed partial class Block : UserControl
	{
	}
}
