/// <summary>
/// A colour as hue (0-360), saturation (0-1) and value (0-1), as ColorHelper.ToHsv gives it.
/// </summary>
internal sealed class HSV
{
	public double H { get; set; }

	public double S { get; set; }

	public double V { get; set; }
}
