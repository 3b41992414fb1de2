/*
 * Reads saved values from PlayerPrefs. Ints default to 0, and strings are XORed per character with
 * a fixed key before being wrapped as a JSON value.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Values saved in PlayerPrefs: plain ints, and strings kept XOR-encrypted.
/// </summary>
public static class Data
{
    private const int CipherKey = 129;

    public static int Load(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static SimpleJSON.JSONNode Load_encryptDecrypt(string key)
    {
        return new SimpleJSON.JSONData(EncryptDecrypt(PlayerPrefs.GetString(key, string.Empty)));
    }

    private static string EncryptDecrypt(string text)
    {
        StringBuilder result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            // XOR with the same key undoes itself, so one method both encodes and decodes. For
            // example, 'A' (65) ^ 129 gives 192.
            result.Append((char)(c ^ CipherKey));
        }
        return result.ToString();
    }
}
