/*
 * Command metadata as MEF reads it, with CommandMetadataView as the class built for this view.
 * Every property is an array, which is the shape MEF gives metadata supplied more than once, so
 * one export can carry several names, labels, images and placements.
 */
using System.ComponentModel.Composition;

namespace Fb2Library
{
	[MetadataViewImplementation(typeof(CommandMetadataView))]
	public interface ICommandMetadataView
	{
		string[] Name { get; }
		string[] LabelTitle { get; }
		string[] LabelDescription { get; }
		object[] LabelTemplate { get; }
		string[] SmallImageSource { get; }
		string[] LargeImageSource { get; }

		bool[] BeginGroup { get; }
		string[] AfterCommand { get; }
		string[] BeforeCommand { get; }

		string[] CommandParameter { get; }
		string[] KeyTipKey { get; }

		bool[] IsCheckable { get; }
	}
}
