/*
 * Converts colors between RGB and HSV, looks up WPF color names, builds a hue palette and lightens
 * or darkens colors. ToHsv takes 0–255 channels and returns hue in degrees with saturation and
 * value in 0–1, the ranges FromHsv expects. CreateHuePalette calls FromHsv for each hue step, and
 * ToColorName searches NamedColors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;

/// <summary>
/// Color
/// </summary>
internal static class ColorHelper
{
	#region Fields
	/// <summary>
	/// Filled once by reflection, mapping each Colors property name to its value.
	/// </summary>
	public static readonly Dictionary<string, Color> NamedColors = GetWpfColors();
	#endregion

	#region Methods
	private static Dictionary<string, Color> GetWpfColors()
	{
		var propertiesArray = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static);
		var properties = propertiesArray;

		return properties.ToDictionary(p => p.Name, p => (Color)p.GetValue(null, null));
	}

	/// <summary>
	/// RGB в HSV
	/// </summary>
	/// <param name="r">[красный] 100%, 50%, 0%</param>
	/// <param name="g">[зелёный] 100%, 50%, 0%</param>
	/// <param name="b">[синий]   100%, 50%, 0%</param>
	/// <returns>HSV</returns>
	public static HSV ToHsv(int r, int g, int b)
	{
		double h = 0;
		HSV hsv = new HSV();

		// min и max значения
		double min = Math.Min(Math.Min(r, b), g);
		double max = Math.Max(Math.Max(r, b), g);
		double v = max - min;

		// Вычисяем насыщенность
		double s = (max == 0.0) ? 0 : (v / max);

		// Grays, where max equals min, keep hue 0. Red is tested first, so ties go to red.
		// Example: (0,0,255) gives 4, times 60, hue 240.
		if (s != 0)
		{
			// Находим Хю (в диапазоне от 0 до 360):
			if (r == max)
				h = ((double)(g - b)) / v;
			else if (b == max)
				h = 4 + ((double)(r - g)) / v;
			else if (g == max)
				h = 2 + ((double)(b - r)) / v;

			h *= 60;
			if (h < 0)
				h = h + 360;
		}//Eof if

		hsv.H = h;
		hsv.S = s;
		hsv.V = (max / 255);

		return hsv;
	}

	/// <summary>
	/// HSV в RGB
	/// </summary>
	/// <param name="H">Цветовой тон, 0-360</param>
	/// <param name="S">Насыщенность цвета, 0-1</param>
	/// <param name="V">Яркость цвета, 0-1</param>
	/// <returns>Color</returns>
	public static Color FromHsv(double H, double S, double V)
	{
		double r = 0;
		double g = 0;
		double b = 0;

		if (S == 0)
		{
			r = V;
			g = V;
			b = V;
		}
		else
		{
			// Hue 360 becomes 0. Other hues become a sector 0 to 6: the integer part picks the
			// case and f blends. Example: H 120 gives sector 2 and f 0, so (0,1,0), green.
			if (H == 360)
				H = 0;
			else
				H /= 60;

			int i = (int)Math.Truncate(H);
			double f = H - i;

			double x = V * (1 - S);
			double y = V * (1 - S * f);
			double z = V * (1 - S * (1 - f));
			switch (i)
			{
				case 0:
					{
						r = V;
						g = z;
						b = x;
						break;
					}//Eof case
				case 1:
					{
						r = y;
						g = V;
						b = x;
						break;
					}//Eof case
				case 2:
					{
						r = x;
						g = V;
						b = z;
						break;
					}//Eof case
				case 3:
					{
						r = x;
						g = y;
						b = V;
						break;
					}//Eof case
				case 4:
					{
						r = z;
						g = x;
						b = V;
						break;
					}//Eof case
				default:
					{
						r = V;
						g = x;
						b = y;
						break;
					}//Eof default
			}//Eof switch

		}//Eof else

		// The byte cast truncates each scaled channel. Alpha is always opaque.
		return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
	}

	public static string ToColorName(this Color color)
	{
		// Linear scan in which the first matching name wins. With no match, the color's own string
		// form is returned.
		var keyValuePair = ColorHelper.NamedColors
			.Where(cN => cN.Value == color);

		var str = keyValuePair.Select(p => p.Key).FirstOrDefault();
		if (String.IsNullOrEmpty(str))
			str = color.ToString();

		return str;
	}

	public static List<Color> CreateHuePalette()
	{
		var result = new List<Color>(8);

		// Gives 29 hues 12 degrees apart, from 0 to 336. Red is then added again at the end,
		// making 30 colors.
		var countOfValues = 30 - 1;

		for (int i = 0; i < countOfValues; i++)
		{
			result.Add(ColorHelper.FromHsv(i * 12, 1, 1));
		}

		result.Add(ColorHelper.FromHsv(0.0, 1, 1));
		return result;
	}

	public static Color AdjustBrightness(Color color, float correctionFactor)
	{
		var alpha = color.A;
		var red = (float)color.R;
		var green = (float)color.G;
		var blue = (float)color.B;

		// Negative factors scale toward black, and positive ones move toward 255. Example: -0.25
		// turns R 200 into 150, and 0.5 turns R 100 into 177.
		if (correctionFactor < 0)
		{
			// Darker color
			correctionFactor = 1 + correctionFactor;
			red *= correctionFactor;
			green *= correctionFactor;
			blue *= correctionFactor;
		}
		else
		{
			// Lighter color
			red = (255 - red) * correctionFactor + red;
			green = (255 - green) * correctionFactor + green;
			blue = (255 - blue) * correctionFactor + blue;
		}

		return Color.FromArgb(alpha, (byte)red, (byte)green, (byte)blue);
	}

	#endregion
}
