using UnityEngine;

/// <summary>
/// Base of every plug-in TechMgr creates. Init runs only for core plug-ins, or for plug-ins whose
/// OGKey switch is on.
/// </summary>
public abstract class BasePlugin : MonoBehaviour
{
    protected bool m_logEnabled;

    public bool LogEnabled
    {
        get { return m_logEnabled; }
        set { m_logEnabled = value; }
    }

    /// <summary>
    /// Set by TechMgr.AddPlugin. Core plug-ins are initialized whatever the OGKey switches say.
    /// </summary>
    public bool IsCorePlugin { get; set; }

    // Called by the TechMgr when initialized
    public abstract void Init();

    // Called by the TechMgr on pause (true) and resume (false); plug-ins that keep no state across it leave it as is.
    public virtual void _OnApplicationPause(bool pauseStatus)
    {
    }

    // Called by the TechMgr once the backdoor is authorized; plug-ins without backdoor commands add nothing.
    public virtual void _RegisterBackdoor()
    {
    }
}
