/*
 * A debug overlay that counts frames in Update and turns the count into a frames-per-second figure
 * every half second of real time. OnGUI draws FPS and memory labels when the stats flags allow,
 * stacked 40 pixels apart.
 */
using UnityEngine;

public class OGStatsOnGUI : MonoBehaviour
{
    /// <summary>
    /// This is static, so every instance of the overlay shares one sample time.
    /// </summary>
    public static float m_LastUpdateShowTime = 0f;
    public static GUIStyle guiStyle = CreateStyle();

    const float UpdateShowDeltaTime = 0.5f;

    int m_FrameUpdate = 0;
    float m_FPS = 0f;
    long m_MemoryInBytes = 0;

    static GUIStyle CreateStyle()
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = 28;
        style.normal.textColor = Color.white;
        return style;
    }

    void Update()
    {
        m_FrameUpdate++;

        float now = Time.realtimeSinceStartup;
        if (now - m_LastUpdateShowTime >= UpdateShowDeltaTime)
        {
            // Frames divided by the real time since the last sample, so 30 frames in 0.5 s gives
            // 60.0.
            m_FPS = m_FrameUpdate / (now - m_LastUpdateShowTime);
            m_FrameUpdate = 0;
            m_LastUpdateShowTime = now;
        }
    }

    // Called every second (InvokeRepeating) while the memory is shown.
    public void Refresh()
    {
        // false means no garbage collection is forced first. The figure is the managed heap size
        // in bytes.
        m_MemoryInBytes = System.GC.GetTotalMemory(false);
    }

    void OnGUI()
    {
        float y = 10f;

        if (TechMgr.Stats.canShowFps)
        {
            GUI.Label(new Rect(10f, y, Screen.width, 40f), string.Format("FPS: {0:0.0}", m_FPS), guiStyle);
            y += 40f;
        }

        if (TechMgr.Stats.canShowMemory)
        {
            GUI.Label(new Rect(10f, y, Screen.width, 40f), string.Format("Memory: {0:0.00} MB", m_MemoryInBytes / (1024f * 1024f)), guiStyle);
        }
    }
}
