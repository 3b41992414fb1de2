// Plain stand-in for Unity's Canvas and CanvasGroup: hold their sorting and group settings; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = System.Math.Clamp(value, 0f, 1f); }
        }

        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
