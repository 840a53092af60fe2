/*
 * Compares doubles and WPF geometry values within a small tolerance instead of by exact equality.
 * AlmostEqual scales its tolerance with the operands' magnitudes, and the ordering and range
 * checks build on it. IsOne and IsZero use a fixed tolerance, and IsNaN inspects the raw bit
 * pattern.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

internal static class DoubleComparison {
    const double Epsilon = 2.220446049250313e-16;

    public static bool AlmostEqual(double value1, double value2) {
        if (value1 == value2) {
            return true;
        }
        // The tolerance grows with magnitude, and the +10 keeps it non-zero near zero. Example:
        // for 1.0 and 1.0 + 1e-15 it is 12 × Epsilon ≈ 2.66e-15, so the pair counts as equal.
        double num1 = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
        double num2 = value1 - value2;
        return (-num1 < num2 && num1 > num2);
    }
    public static bool IsLessThan(double value1, double value2) {
        // These are strict only when the gap exceeds the tolerance, so nearly equal values are
        // neither less nor greater.
        return ((value1 < value2) && !AlmostEqual(value1, value2));
    }
    public static bool IsGreaterThan(double value1, double value2) {
        return ((value1 > value2) && !AlmostEqual(value1, value2));
    }
    public static bool IsLessThanOrEqual(double value1, double value2) {
        return ((value1 < value2) || AlmostEqual(value1, value2));
    }
    public static bool IsGreaterThanOrEqual(double value1, double value2) {
        return ((value1 > value2) || AlmostEqual(value1, value2));
    }
    public static bool IsOne(double value) {
        return (Math.Abs((double)(value - 1.0)) < (10.0 * Epsilon));
    }
    public static bool IsZero(double value) {
        return (Math.Abs(value) < (10.0 * Epsilon));
    }
    public static bool AlmostEqual(Point point1, Point point2) {
        return (AlmostEqual(point1.X, point2.X) && AlmostEqual(point1.Y, point2.Y));
    }
    public static bool AlmostEqual(Rect rect1, Rect rect2) {
        // Two empty rects are equal, and an empty rect never equals a non-empty one.
        if (rect1.IsEmpty) {
            return rect2.IsEmpty;
        }
        return !rect2.IsEmpty && AlmostEqual(rect1.X, rect2.X) && AlmostEqual(rect1.Y, rect2.Y) && AlmostEqual(rect1.Height, rect2.Height) && AlmostEqual(rect1.Width, rect2.Width);
    }
    public static bool AlmostEqual(Size size1, Size size2) {
        return (AlmostEqual(size1.Width, size2.Width) && AlmostEqual(size1.Height, size2.Height));
    }
    public static bool AlmostEqual(Vector vector1, Vector vector2) {
        return (AlmostEqual(vector1.X, vector2.X) && AlmostEqual(vector1.Y, vector2.Y));
    }
    public static bool IsInZeroToOne(double val) {
        // The range is tolerant at both ends, e.g. -1e-17 counts as inside.
        return (IsGreaterThanOrEqual(val, 0.0) && IsLessThanOrEqual(val, 1.0));
    }
    public static int RoundToInt(double value) {
        if (value >= 0.0) {
            // Halves round away from zero because the cast truncates toward zero: 2.5 gives 3 and
            // -2.5 gives -3.
            return (int)(value + 0.5);
        }
        return (int)(value - 0.5);
    }
    public static bool ContainsNaN(Rect rect) {
        if ((IsNaN(rect.X) || IsNaN(rect.Y)) || (IsNaN(rect.Height) || IsNaN(rect.Width))) {
            return true;
        }
        return false;
    }
    public static bool IsNaN(double value) {
        // Reads the value's 64 bits through DoubleBits and decides by masking them, without any
        // floating-point comparison.
        DoubleBits num = new DoubleBits();
        num.Value = value;
        ulong num2 = num.Bits & 18442240474082181120L;
        ulong num3 = num.Bits & 4503599627370495L;
        return (((num2 == 9218868437227405312L) || (num2 == 18442240474082181120L)) && (num3 != 0L));
    }
    /// <summary>
    /// Both fields start at offset 0, so writing Value and then reading Bits yields the same eight
    /// bytes as an unsigned integer.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct DoubleBits {
        [FieldOffset(0)]
        internal double Value;
        [FieldOffset(0)]
        internal ulong Bits;
    }
}
