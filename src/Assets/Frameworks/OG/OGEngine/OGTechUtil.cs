/*
 * Two helpers: one turns a model object into XML text through XmlSerializer, the other parses a
 * comma-separated list of integers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class OGTechUtil
{
    // Serializes obj (a model of type T) to an XML string; title heads the text, print logs it.
    public static string ConvertObjectToXmlString<T>(object obj, string title = null, bool print = false)
    {
        string xml = null;

        try
        {
            // The runtime type is used when obj is set, so a subclass passed as T keeps its own
            // fields in the XML.
            var serializer = new XmlSerializer(obj != null ? obj.GetType() : typeof(T));
            var textWriter = new StringWriter();
            serializer.Serialize(textWriter, obj);
            xml = textWriter.ToString();
        }
        catch (Exception e)
        {
            // On failure xml stays null, and that null is what the caller gets back and what print
            // logs.
            Debug.LogError("[OGTechUtil] ConvertObjectToXmlString() :: Unable to serialize [ " + typeof(T).Name + " ], error=" + e.Message);
        }

        if (print)
            Debug.LogFormat("[ {0} ]\n{1}\n", string.IsNullOrEmpty(title) ? typeof(T).Name : title, xml);

        return xml;
    }

    // "1, 2,3" => {1, 2, 3}
    public static int[] ConvertStringtoIntArray(string str)
    {
        List<int> values = new List<int>();

        if (string.IsNullOrEmpty(str))
            return values.ToArray();

        foreach (string part in str.Split(','))
        {
            string trimmed = part.Trim();
            // Empty pieces, as in "1,,2" or a trailing comma, are skipped, but a piece like "a"
            // makes int.Parse throw.
            if (trimmed.Length > 0)
                values.Add(int.Parse(trimmed));
        }

        return values.ToArray();
    }
}
