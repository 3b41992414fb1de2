// Plain stand-in for Unity's UnityEngine.UI.Selectable and Button: a click (the host's `send <button> Press`) invokes onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // As in Unity, a CanvasGroup above with interactable off disables the control.
        public virtual bool IsInteractable()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                        continue;
                    if (!group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        return true;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void Press()
        {
            if (!IsInteractable())
                return;
            onClick.Invoke();
        }
    }
}
