/*
 * General settings: skin, accessibility, WPF text formatting and rendering modes, the new-book tag
 * with its integer age limit, and the maximum degree of parallelism.
 */
using System.Windows.Media;

using Odyssey.Controls.Classes;

namespace Fb2Library.Config
{
	public interface IGeneralConfigSection
	{
		SkinId ColorScheme { get; set; }

		bool EnableAccessibility { get; set; }

		TextFormattingMode TextFormattingMode { get; set; }

		TextRenderingMode TextRenderingMode { get; set; }

		bool DisplayNewTag { get; set; }

		int NewBookMaxAge { get; set; }

		int MaxDegreeOfParallelism { get; set; }
	}
}
