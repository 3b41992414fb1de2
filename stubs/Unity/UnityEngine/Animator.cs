// Plain stand-in for Unity's Animator: no animation runs; it records the state played on each layer and the parameters set.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;

        public bool IsName(string name) { return m_Name == name; }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        // The base layer, plus any higher layer a state was played on.
        public int layerCount
        {
            get
            {
                int count = 1;
                foreach (int layer in m_States.Keys)
                    if (layer + 1 > count)
                        count = layer + 1;
                return count;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = layer < 0 ? 0 : layer;
            float time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_States[index] = new AnimatorStateInfo { m_Name = stateName, m_NormalizedTime = time };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            m_States.TryGetValue(layerIndex, out info);
            return info;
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
