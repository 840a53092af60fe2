using System.ComponentModel;
using DevExpress.Data.Filtering;

/// <summary>
/// A clause's constant operand that tells when its value is edited, so the clause can rebuild the filter.
/// </summary>
internal sealed class ClauseOperandValue : OperandValue, INotifyPropertyChanged
{
	readonly Fb2Library.FilterControl.ClauseNode node;

	public ClauseOperandValue(Fb2Library.FilterControl.ClauseNode node, OperandValue value)
		: base(value.Value)
	{
		this.node = node;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public override object Value
	{
		get { return base.Value; }
		set
		{
			if (!Equals(base.Value, value))
			{
				base.Value = value;
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs("Value"));
			}
		}
	}
}
