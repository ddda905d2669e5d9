// Stand-in of the Unity engine: the legacy Animation component, its states, clips and clip events, played in virtual time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Clamp, which shares the value 1 with Once, and its ClampForever (8) are absent here,
    /// so a wrap mode can only be one of these four.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
    }

    // Nothing is sampled here: a clip is a name, a length, a wrap mode and its events (the host sets the length).
    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get { return m_Events.ToArray(); } }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip m_Clip;

        public string name { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return m_Clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { name = newName, m_Clip = clip, wrapMode = clip.wrapMode });
        }

        public AnimationState this[string name]
        {
            get { return m_States.Find(s => s.name == name); }
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.ToArray().GetEnumerator();
        }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

        // Stops the others; a state already playing goes on, a stopped one starts from its time (0 after Stop).
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in m_States)
            {
                if (s != state && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            state.enabled = true;
            return true;
        }

        // No blending here: the fade ends at once.
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        // Advances the playing states by one frame and fires the clip events passed on the way.
        internal override void Tick()
        {
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.enabled)
                {
                    continue;
                }
                float from = s.time, to = s.time + Time.deltaTime * s.speed, len = s.length;
                // PingPong is treated as a plain repeat here, so every cycle runs forward and
                // fires its events in rising time, whereas Unity plays every second PingPong cycle
                // backwards.
                bool repeats = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong;
                while (from < to)
                {
                    float cycle = repeats && len > 0f ? (float)Math.Floor(from / len) * len : 0f;
                    float end = repeats && len > 0f ? Math.Min(to, cycle + len) : to;
                    foreach (AnimationEvent e in s.m_Clip.events)
                    {
                        float at = cycle + e.time;
                        if (at >= from && (at < end || (!repeats && at <= len && len <= end)))
                        {
                            Fire(e);
                        }
                    }
                    from = end;
                    if (!repeats)
                    {
                        break;
                    }
                }
                s.time = to;
                if (!repeats && to >= len)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        void Fire(AnimationEvent e)
        {
            if (!EngineHost.SendToObject(gameObject, e.functionName, e, true))
            {
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + name + "' has no receiver!");
            }
        }
    }
}
