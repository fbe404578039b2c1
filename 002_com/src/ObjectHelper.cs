/*
 * Reads the named public property of an object by reflection and returns its ToString text.
 */
using System.Reflection;

public static class ObjectHelper
{
    public static string GetString(object o, string prop)
    {
        return o.GetType().GetProperty(prop).GetValue(o, null).ToString();
    }
}
