// Stand-in for Unity's ParticleSystem: no particles, only play state and the settings the game writes.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Like Unity's module, a struct that writes through to its particle system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public float startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public float startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public Color startColor { get => ps.startColor; set => ps.startColor = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] float m_StartSpeed = 5f;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_Playing;
        bool m_Paused;

        public MainModule main => new MainModule(this);

        // Legacy setters that src/ still uses.
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public float startLifetime { get => m_StartLifetime; set => m_StartLifetime = value; }
        public float startSpeed { get => m_StartSpeed; set => m_StartSpeed = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float duration => m_Duration;

        public bool isPlaying => m_Playing && !m_Paused;

        public void Play() { m_Playing = true; m_Paused = false; }
        /// <summary>
        /// Each withChildren argument is ignored, so child systems are left alone, unlike Unity,
        /// where true includes them.
        /// </summary>
        public void Play(bool withChildren) { Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void Pause(bool withChildren) { Pause(); }
        /// <summary>
        /// Clear and Simulate do nothing here, unlike Unity's, which remove the particles and
        /// fast-forward the system.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
    }
}
