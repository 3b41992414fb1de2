/*
 * Parses hex colour strings into Unity Colors; e.g. "#FF8000" gives (1, 0.502, 0, 1), since
 * 128/255 ≈ 0.502.
 */
using System.Globalization;
using UnityEngine;

public static class OGGameUtil
{
    /// <summary>
    /// "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed) to a Color.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        // Six digits leave alpha at 255, fully opaque; fewer than six make Substring throw.
        byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
}
