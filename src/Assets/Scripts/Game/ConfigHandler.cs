using System.Collections.Generic;

/// <summary>
/// Message texts by key, with the number they show filled in.
/// </summary>
public static class ConfigHandler
{
    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
    {
        { "msg.Revive.freeCoin", "You got {0} free coins!" },
    };

    public static string textTreats(string key, int value)
    {
        string text;
        if (!texts.TryGetValue(key, out text))
        {
            text = key + " {0}";
        }
        return string.Format(text, value);
    }
}
