// The engine stand-in (UnityEngine): the legacy animation component. States are kept by name and their time runs
// with Time.time (speed, wrap mode, length from the clip); nothing is posed.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        // Seconds; a placeholder clip is empty (0 s) unless the host gives it a length.
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        private readonly Animation m_Owner;
        private bool m_Enabled;
        private float m_Time;
        private float m_Synced;

        internal AnimationState(Animation owner, string name, AnimationClip clip)
        {
            m_Owner = owner;
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        // As the engine's tracked reference: true for a state of a real clip; a state the stand-in made up for a
        // name the object has no clip of tests false (where the engine would have given null).
        public static implicit operator bool(AnimationState exists) { return exists != null && exists.clip != null; }

        public bool enabled
        {
            get { Advance(); return m_Enabled; }
            set { Advance(); m_Enabled = value; }
        }

        public float time
        {
            get
            {
                Advance();
                float l = length;
                return EffectiveWrap() == WrapMode.PingPong && l > 0f ? Mathf.PingPong(m_Time, l) : m_Time;
            }
            set { Advance(); m_Time = value; }
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        internal void Start(bool rewindIfStopped)
        {
            Advance();
            if (!m_Enabled && rewindIfStopped && (speed >= 0f ? m_Time >= length : m_Time <= 0f)) m_Time = speed >= 0f ? 0f : length;
            m_Enabled = true;
            weight = 1f;
        }

        internal void Halt() { Advance(); m_Enabled = false; m_Time = 0f; weight = 0f; }

        private WrapMode EffectiveWrap()
        {
            WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode;
            if (w == WrapMode.Default && clip != null) w = clip.wrapMode;
            return w;
        }

        // Brings the state's time up to Time.time.
        private void Advance()
        {
            float now = Time.time;
            float dt = now - m_Synced;
            m_Synced = now;
            if (!m_Enabled || dt <= 0f) return;
            m_Time += dt * speed;
            float l = length;
            WrapMode w = EffectiveWrap();
            if (w == WrapMode.Loop) { if (l > 0f) m_Time = Mathf.Repeat(m_Time, l); }
            else if (w == WrapMode.PingPong) { }
            else if (w == WrapMode.ClampForever) m_Time = Mathf.Clamp(m_Time, 0f, l);
            else if (speed >= 0f ? m_Time >= l : m_Time <= 0f)
            {
                // Once/Clamp: at the end the state stops and goes back to the start.
                m_Enabled = false;
                m_Time = 0f;
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // A state of that name; one is made (with no clip) when the object has none, so callers can go on.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = Find(name);
                if (s == null) { s = new AnimationState(this, name, null); m_States.Add(s); }
                return s;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = Find(newName);
            if (old != null) m_States.Remove(old);
            m_States.Add(new AnimationState(this, newName, clip));
            if (this.clip == null) this.clip = clip;
        }


        public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = this[animation];
            StopOthers(target, mode);
            target.Start(true);
            return true;
        }

        // No blending here: the target takes over at once (its time is kept, as a cross-fade keeps it).
        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState target = this[animation];
            StopOthers(target, mode);
            target.Start(true);
        }

        public void Stop() { foreach (AnimationState s in m_States) s.Halt(); }
        public void Stop(string name) { AnimationState s = Find(name); if (s != null) s.Halt(); }

        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = Find(name); if (s != null) s.time = 0f; }

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        private void StopOthers(AnimationState target, PlayMode mode)
        {
            foreach (AnimationState s in m_States)
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Halt();
        }
    }
}
