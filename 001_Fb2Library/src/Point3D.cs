using System.Runtime.InteropServices;

/// <summary>
/// A struct to hold three doubles as X, Y, Z.
/// </summary>       
[StructLayout(LayoutKind.Sequential)]
internal struct Point3D
{
    /// <summary>
    /// Sequential layout keeps X, Y, Z in declared order, 24 bytes in all, for interop.
    /// </summary>
    public Point3D(double p1, double p2, double p3)
    {
        this.X = p1;
        this.Y = p2;
        this.Z = p3;
    }

    /// <summary>
    /// X.
    /// </summary>
    public double X;

    /// <summary>
    /// Y.
    /// </summary>
    public double Y;

    /// <summary>
    /// Z.
    /// </summary>
    public double Z;
}
