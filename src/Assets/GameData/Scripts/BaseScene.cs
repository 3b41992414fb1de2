/*
 * Base for scene views: SetViewActive(true) calls OnViewEnable, SetViewActive(false) calls
 * OnViewDisable, and both do nothing by default.
 */
using UnityEngine;

public abstract class BaseScene : MonoBehaviour
{
    public virtual void InitStage() { }
    protected virtual void OnViewDisable() { }
    protected virtual void OnViewEnable() { }

    public void SetViewActive(bool active)
    {
        if (active) OnViewEnable();
        else OnViewDisable();
    }

}
