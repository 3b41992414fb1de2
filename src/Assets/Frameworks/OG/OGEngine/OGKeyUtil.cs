/*
 * Lists every public static field and property of OGKey as "name = [ value ]" lines under a
 * header, using reflection, so new settings appear without changes here. Property getters run
 * during the listing, so environment-backed values reflect the current environment.
 */
using System.Reflection;
using System.Text;

public static class OGKeyUtil
{
    // Lists every OGKey setting as "name = value".
    public static string PrintOGKey()
    {
        StringBuilder sb = new StringBuilder("========== OGKey ==========\n\n");

        foreach (FieldInfo field in typeof(OGKey).GetFields(BindingFlags.Public | BindingFlags.Static))
            sb.AppendFormat("{0} = [ {1} ]\n", field.Name, field.GetValue(null));

        foreach (PropertyInfo property in typeof(OGKey).GetProperties(BindingFlags.Public | BindingFlags.Static))
            sb.AppendFormat("{0} = [ {1} ]\n", property.Name, property.GetValue(null, null));

        return sb.ToString();
    }
}
