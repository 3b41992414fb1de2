using UnityEngine;

/// <summary>
/// The music switch button; its shield covers the button while a reward panel is shown.
/// </summary>
public class MusicController : MonoBehaviour
{
    public GameObject shield;

    public void ShieldOnEnable()
    {
        shield.SetActive(true);
        Singleton<GameMgr>.Instance.Audios.EnabledBgm(TechMgr.Datastore.GameDb.enableBgm);
    }
}
