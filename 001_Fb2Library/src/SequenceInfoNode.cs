/*
 * A book's series: a name, an optional number within it, and a list of child series.
 */
using System.Collections;
using System.Collections.Generic;

using Fb2Library.ObjectModel;
using Fb2Library.Properties;

internal sealed class SequenceInfoNode : ISequenceInfoNode
{
	/// <summary>
	/// Created once in the constructor and returned as is, so callers add children directly to it.
	/// </summary>
	private readonly IList<ISequenceInfoNode> children;
	private string name;
	private int? number;

	public SequenceInfoNode()
	{
		children = new List<ISequenceInfoNode>();
	}

	#region ISequenceInfoNode Members

	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	public int? Number
	{
		get { return number; }
		set { number = value; }
	}

	public IList<ISequenceInfoNode> Children
	{
		get { return children; }
	}

	#endregion
}
