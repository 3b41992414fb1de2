// Plain stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, EventTrigger); touches arrive from the host.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public int pixelDragThreshold { get; set; } = 10;
    }

    public class EventTrigger : MonoBehaviour
    {
    }
}
