/*
 * Holds the current format and engine versions and classifies a file's format version against the
 * current one by major.minor number. Same major with an equal or lower minor is supported. A
 * higher major, or the same major with a higher minor, is a future version. Anything unparsable is
 * neither.
 */
using System;

namespace PME.Storage;

public static class UpmxFormatInfo
{
    public const string CurrentFormatVersion = "1.0";

    public const string CurrentEngineVersion = "0.1.0";

    /// <summary>
    /// With current 1.0: "1.0" is true, "0.9" is false because the majors differ, and "1.2" is
    /// false.
    /// </summary>
    public static bool IsSupportedFormat(string? formatVersion)
    {
        return TryParseVersion(formatVersion, out var major, out var minor) &&
               TryParseVersion(CurrentFormatVersion, out var currentMajor, out var currentMinor) &&
               major == currentMajor &&
               minor <= currentMinor;
    }

    public static bool IsFutureVersion(string? formatVersion)
    {
        return TryParseVersion(formatVersion, out var major, out var minor) &&
               TryParseVersion(CurrentFormatVersion, out var currentMajor, out var currentMinor) &&
               (major > currentMajor ||
                (major == currentMajor && minor > currentMinor));
    }

    /// <summary>
    /// Needs a strictly lower minor within the same major; with current 1.0 nothing qualifies,
    /// since a minor below 0 is rejected.
    /// </summary>
    public static bool IsOlderCompatibleVersion(string? formatVersion)
    {
        return TryParseVersion(formatVersion, out var major, out var minor) &&
               TryParseVersion(CurrentFormatVersion, out var currentMajor, out var currentMinor) &&
               major == currentMajor &&
               minor < currentMinor;
    }

    /// <summary>
    /// Requires exactly two dot-separated integer parts after trimming, so "1.0" parses while "1"
    /// and "1.0.0" do not. int.TryParse accepts surrounding spaces and a sign, so "1 . 0" parses,
    /// while "-1.0" parses but is rejected by the final non-negative check.
    /// </summary>
    private static bool TryParseVersion(string? value, out int major, out int minor)
    {
        major = 0;
        minor = 0;

        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var parts = value.Trim().Split('.');

        if (parts.Length != 2)
        {
            return false;
        }

        if (!int.TryParse(parts[0], out major))
        {
            return false;
        }

        if (!int.TryParse(parts[1], out minor))
        {
            return false;
        }

        return major >= 0 && minor >= 0;
    }
}
