/*
 * Reports from Environment.OSVersion whether the OS is at least a given Windows version.
 * RunningOnVista checks only the major version, while the others also require the Win32NT
 * platform.
 */
using Fb2Library;
using System;

internal static class WindowsVersion {
    public static bool RunningOnXP {
        get {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 5;
        }
    }
    public static bool RunningOnVista {
        get {
            return Environment.OSVersion.Version.Major >= 6;
        }
    }
    public static bool RunningOnWin7 {
        get {
            // The full version is compared, so 6.0 gives false while 6.1 and later give true.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.CompareTo(new Version(6, 1)) >= 0;
        }
    }
}
