// Stand-in for Odyssey's OdcTextBox (not served here): a plain WPF TextBox.
using System.Windows.Controls;

namespace Odyssey.Controls
{
	public class OdcTextBox : TextBox
	{
	}
}
