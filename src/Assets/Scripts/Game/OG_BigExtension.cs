/*
 * Small helpers: parse loose vector text into a Vector3, and fetch a RectTransform.
 */
using System.Globalization;
using UnityEngine;

public static class OG_BigExtension
{
    /// <summary>
    /// "x,y,z" or "(x, y, z)" (missing parts are 0) to a Vector3.
    /// </summary>
    public static Vector3 RemarkToV3(string remark)
    {
        Vector3 result = Vector3.zero;
        if (string.IsNullOrEmpty(remark))
        {
            return result;
        }
        // For "(1.5, 2)" trimming leaves "1.5, 2", giving (1.5, 2, 0); parts beyond the third are
        // ignored.
        string[] parts = remark.Trim('(', ')', ' ').Split(',');
        for (int i = 0; i < parts.Length && i < 3; i++)
        {
            float value;
            // Invariant culture fixes '.' as the decimal mark; a part that fails to parse leaves
            // its axis 0.
            if (float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                result[i] = value;
            }
        }
        return result;
    }

    public static RectTransform GetRectTransform(this GameObject obj)
    {
        return obj.GetComponent<RectTransform>();
    }
}
