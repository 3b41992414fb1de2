// Plain stand-in for Unity's AudioSource and AudioClip: no sound is output; a source keeps its settings and its play state (a non-loop clip ends after its length).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency;

        /// <summary>
        /// No code in this class assigns m_Samples or m_Frequency, so while they stay unset the
        /// length is 0, where Unity gives the clip's duration in seconds.
        /// </summary>
        public float length
        {
            get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
        }
    }

    public class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }

        State m_State = State.Stopped;
        float m_Position;       // seconds of the clip played before m_ResumedAt
        float m_ResumedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float panStereo { get; set; }

        float m_Volume = 1f;
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Math.Clamp(value, 0f, 1f); }
        }

        float m_Pitch = 1f;
        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                m_Position = Position();
                m_ResumedAt = Time.realtimeSinceStartup;
                m_Pitch = value;
            }
        }

        float Position()
        {
            if (m_State != State.Playing)
                return m_Position;
            return m_Position + (Time.realtimeSinceStartup - m_ResumedAt) * Math.Abs(m_Pitch);
        }

        public bool isPlaying
        {
            get
            {
                if (m_State != State.Playing || clip == null)
                    return false;
                return loop || Position() < clip.length;
            }
        }

        // Play resumes a paused source, otherwise starts the clip from its beginning.
        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_State != State.Paused || !(loop || m_Position < (clip == null ? 0f : clip.length)))
                m_Position = 0f;
            // No sound is output: playing only starts the clock that Position and isPlaying read.
            m_ResumedAt = Time.realtimeSinceStartup;
            m_State = State.Playing;
        }

        public void Pause()
        {
            if (m_State != State.Playing)
                return;
            m_Position = Position();
            m_State = State.Paused;
        }

        // UnPause resumes a paused source only.
        public void UnPause()
        {
            if (m_State != State.Paused)
                return;
            m_ResumedAt = Time.realtimeSinceStartup;
            m_State = State.Playing;
        }

        public void Stop()
        {
            m_State = State.Stopped;
            m_Position = 0f;
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
