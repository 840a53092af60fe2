/*
 * Stores a color as hue, saturation and luminosity fractions in the range 0 to 1, and exposes them
 * through properties scaled to 0 to 240. Conversion from System.Drawing.Color reads the color's
 * GetHue, GetBrightness and GetSaturation values, and SetFromRgb goes through that same
 * conversion. The conversions back to a Drawing color and to a WPF Media color share the same
 * HSL-to-RGB math. GetTemp2, and the temp1 value derived from it, set the bounds for each channel.
 * GetColorComponent then maps each channel's hue offset, wrapped by MoveIntoRange, onto a
 * piecewise ramp between those bounds.
 */
#region Using directives

using System.Drawing;

#endregion

/// <summary>
/// Type of HSL color
/// </summary>
public sealed class HslColor
{
    #region Private fields

    /// <summary>
    /// Fractions are stored here. With the defaults of 1.0, a parameterless instance converts to
    /// white.
    /// </summary>
    private double _hue = 1.0;
    private double _saturation = 1.0;
    private double _luminosity = 1.0;

    #endregion

    public HslColor() {}
    /// <summary>
    /// Constructor using System.Drawing.Color
    /// </summary>
    /// <param name="color">Color to populate from</param>
    public HslColor(Color color)
    {
        SetFromRgb(color.R, color.G, color.B);
    }

    /// <summary>
    /// Constructor using RGB
    /// </summary>
    /// <param name="red">R</param>
    /// <param name="green">G</param>
    /// <param name="blue">B</param>
    public HslColor(int red, int green, int blue)
    {
        SetFromRgb(red, green, blue);
    }

    /// <summary>
    /// Ctor using HSL
    /// </summary>
    public HslColor(double hue, double saturation, double luminosity)
    {
        Hue = hue;
        Saturation = saturation;
        Luminosity = luminosity;
    }

    /// <summary>
    /// Hue
    /// </summary>
    public double Hue
    {
        // The setter divides by 240 and clamps the result, so setting Hue to 300 stores 1.0 and
        // reads back as 240, and setting it to -10 reads back as 0.
        get { return _hue * 240; }
        set { _hue = CheckRange(value / 240); }
    }

    /// <summary>
    /// Saturation
    /// </summary>
    public double Saturation
    {
        get { return _saturation * 240; }
        set { _saturation = CheckRange(value / 240); }
    }

    /// <summary>
    /// Luminosity
    /// </summary>
    public double Luminosity
    {
        get { return _luminosity * 240; }
        set { _luminosity = CheckRange( value / 240 ); }
    }

    /// <summary>
    /// Check input range for HSL components
    /// </summary>
    private double CheckRange(double value)
    {
        if (value < 0.0)
        {
            value = 0.0;
        }
        else if (value > 1.0)
        {
            value = 1.0;
        }
        return value;
    }

    /// <summary>
    /// ToString()
    /// </summary>
    public override string ToString()
    {
        return string.Format("H:{0:#0.##} S:{1:#0.##} L:{2:#0.##}", Hue, Saturation, Luminosity);
    }

    /// <summary>
    /// RGB string
    /// </summary>
    public string ToRgbString()
    {
        Color color = this;

        return string.Format("R:{0:#0.##} G:{1:#0.##} B:{2:#0.##}", color.R, color.G, color.B);
    }

    /// <summary>
    /// Conversion to Color
    /// </summary>
    public static implicit operator Color(HslColor color)
    {
        double r = 0.0;
        double g = 0.0;
        double b = 0.0;

        // Zero luminosity leaves every channel at 0, giving black whatever the hue or saturation.
        if (color._luminosity != 0)
        {
            // Zero saturation gives a grey in which all three channels equal the luminosity.
            if (color._saturation == 0)
            {
                r = g = b = color._luminosity;
            }
            else
            {
                // temp2 is the upper channel bound and temp1 the lower one; for example, L=0.25
                // and S=1 give temp2=0.5 and temp1=0.
                double temp2 = GetTemp2(color);
                double temp1 = 2.0 * color._luminosity - temp2;

                // Red samples the hue one third ahead and blue one third behind, and
                // GetColorComponent wraps these offsets back into 0 to 1.
                r = GetColorComponent(temp1, temp2, color._hue + 1.0 / 3.0);
                g = GetColorComponent(temp1, temp2, color._hue);
                b = GetColorComponent(temp1, temp2, color._hue - 1.0 / 3.0);
            }
        }

        // The product is truncated toward zero, so a channel value of 0.5 becomes 127, not 128.
        return Color.FromArgb(255, (int)(byte)(255 * r), (int)(byte)(255 * g), (int)(byte)(255 * b));
    }

    /// <summary>
    /// Conversion to Media.Color
    /// </summary>
    public static implicit operator System.Windows.Media.Color(HslColor color)
    {
        double r = 0.0;
        double g = 0.0;
        double b = 0.0;

        if (color._luminosity != 0)
        {
            if (color._saturation == 0)
            {
                r = g = b = color._luminosity;
            }
            else
            {
                double temp2 = GetTemp2(color);
                double temp1 = 2.0 * color._luminosity - temp2;

                r = GetColorComponent(temp1, temp2, color._hue + 1.0 / 3.0);
                g = GetColorComponent(temp1, temp2, color._hue);
                b = GetColorComponent(temp1, temp2, color._hue - 1.0 / 3.0);
            }
        }

        return System.Windows.Media.Color.FromArgb(255, (byte)(255 * r), (byte)(255 * g), (byte)(255 * b));
    }

    /// <summary>
    /// The ramp rises linearly from temp1 to temp2 over the first sixth, holds at temp2 until one
    /// half, falls back to temp1 by two thirds, then stays at temp1. For hue 0, S=1 and L=0.5, red
    /// samples 1/3 and gets 1, green samples 0 and gets 0, and blue wraps from -1/3 to 2/3 and gets
    /// 0, which gives pure red.
    /// </summary>
    private static double GetColorComponent(double temp1, double temp2, double temp3)
    {
        temp3 = MoveIntoRange(temp3);

        if (temp3 < (1.0 / 6.0))
        {
            return temp1 + (temp2 - temp1) * 6.0 * temp3;
        }

        if (temp3 < 0.5)
        {
            return temp2;
        }

        if (temp3 < 2.0 / 3.0)
        {
            return temp1 + ((temp2 - temp1) * ((2.0 / 3.0) - temp3) * 6.0);
        }

        return temp1;
    }

    #region Private methods

    /// <summary>
    /// Convert from RGB to HSL
    /// </summary>
    public void SetFromRgb(int red, int green, int blue)
    {
        // Goes through the implicit Color-to-HslColor operator, so the components must be valid
        // arguments to Color.FromArgb.
        HslColor hsl = Color.FromArgb(red, green, blue);

        _hue = hsl._hue;
        _saturation = hsl._saturation;
        _luminosity = hsl._luminosity;
    }

    /// <summary>
    /// A single shift is enough because a hue in 0 to 1 plus or minus one third stays between -1/3
    /// and 4/3.
    /// </summary>
    private static double MoveIntoRange(double temp3)
    {
        if (temp3 < 0.0)
        {
            temp3 += 1.0;
        }
        else if (temp3 > 1.0)
        {
            temp3 -= 1.0;
        }
        return temp3;
    }

    private static double GetTemp2(HslColor hSlColor)
    {
        double temp2;
        // Below half luminosity, temp2 scales luminosity up by saturation; at or above half, it
        // blends toward 1.
        if (hSlColor._luminosity < 0.5)
        {
            temp2 = hSlColor._luminosity * (1.0 + hSlColor._saturation);
        }
        else
        {
            temp2 = (hSlColor._luminosity + hSlColor._saturation) - (hSlColor._luminosity * hSlColor._saturation);
        }

        return temp2;
    }

    #endregion

    /// <summary>
    /// Conversion from color
    /// </summary>
    public static implicit operator HslColor(Color color)
    {
        // GetHue returns degrees, so it is divided by 360, while brightness and saturation are
        // already fractions. These assignments bypass CheckRange.
        HslColor hSlColor = new HslColor
        {
            _hue = color.GetHue() / 360.0,
            _luminosity = color.GetBrightness(),
            _saturation = color.GetSaturation(),
        };

        return hSlColor;
    }
}
