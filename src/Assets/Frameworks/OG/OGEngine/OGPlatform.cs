/*
 * Wraps Unity's Application checks so callers can ask for the editor, Android or iOS by name; each
 * property is evaluated again on every read.
 */
using UnityEngine;

public static class OGPlatform
{
    public static bool IsEditor
    {
        get { return Application.isEditor; }
    }

    public static bool IsAndroid
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }

    public static bool IsIOS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }
}
