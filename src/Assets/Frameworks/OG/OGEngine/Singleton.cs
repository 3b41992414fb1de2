using UnityEngine;

/// <summary>
/// Finds or creates one T on first use, and keeps it across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Unity's == treats a destroyed object as null, so a destroyed instance is looked up
            // or created again.
            if (_instance == null)
            {
                // The scene's own object comes first (it holds the inspector references).
                _instance = (T)FindObjectOfType(typeof(T));

                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.name = typeof(T).Name;
                    _instance = obj.AddComponent<T>();
                }

                // Lives on through the scene loads.
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }
}
