// The engine stand-in (UnityEngine): particle systems (the current and the legacy emitter). Their play state is kept
// and emitted particles count as alive for their lifetime (Time.time); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private bool m_Paused;

        public int maxParticles { get; set; } = 1000;

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { ForEach(withChildren, p => { p.m_Playing = true; p.m_Paused = false; }); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { ForEach(withChildren, p => { p.m_Playing = false; p.m_Paused = false; }); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { ForEach(withChildren, p => { if (p.m_Playing) p.m_Paused = true; }); }

        private void ForEach(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren || gameObject == null) { act(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }

    // The legacy emitter: Emit() sends a burst between minEmission and maxEmission particles that live
    // between minEnergy and maxEnergy seconds.
    public class ParticleEmitter : Component
    {
        [System.NonSerialized] private readonly List<float> m_DeathTimes = new List<float>();

        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;

        public int particleCount
        {
            get
            {
                float now = Time.time;
                m_DeathTimes.RemoveAll(t => t <= now);
                return m_DeathTimes.Count;
            }
        }

        public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

        public void Emit(int count)
        {
            float now = Time.time;
            for (int i = 0; i < count; i++) m_DeathTimes.Add(now + Random.Range(minEnergy, maxEnergy));
        }
    }
}
