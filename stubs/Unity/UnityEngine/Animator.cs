// Plain stand-in for Unity's Animator: no animation runs; it records the layers a state was played on and the parameters set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly HashSet<int> m_Layers = new HashSet<int>();
        readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        // The base layer, plus any higher layer a state was played on.
        public int layerCount
        {
            get
            {
                int count = 1;
                foreach (int layer in m_Layers)
                    if (layer + 1 > count)
                        count = layer + 1;
                return count;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_Layers.Add(layer < 0 ? 0 : layer);
        }

        public void SetInteger(string name, int value) { m_Integers[name] = value; }

        public int GetInteger(string name)
        {
            int value;
            m_Integers.TryGetValue(name, out value);
            return value;
        }
    }
}
