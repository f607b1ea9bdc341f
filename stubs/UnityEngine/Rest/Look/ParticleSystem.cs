// Stand-in for the game engine (no engine runs here): particle systems (no particles): play state, duration, stop action and module values.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    /// <summary>
    /// Unity also has StopEmittingAndClear as 0, which this stub lacks even though the duration
    /// setter's message points to it.
    /// </summary>
    public enum ParticleSystemStopBehavior { StopEmitting = 1 }
    /// <summary>
    /// Unity also has TwoColors as 2 and TwoGradients as 3, which this stub leaves out, so only
    /// plain-colour, single-gradient and random-colour modes can be named.
    /// </summary>
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, RandomColor = 4 }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component, IAwake, IFrameTick
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] ParticleSystemStopAction m_StopAction;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] MinMaxCurve m_RateOverDistance = 0f;
        [SerializeField] MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(new Gradient());
        [SerializeField] MeshRenderer m_ShapeMeshRenderer;

        [NonSerialized] bool playing;
        [NonSerialized] bool stopActionPending;
        [NonSerialized] float playTime;

        public bool isPlaying { get { return playing; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.playing)
                    ps.playTime = 0f;
                ps.playing = true;
                ps.stopActionPending = false;
            }
        }

        // Particles are not simulated, so the system counts as stopped at once; its stop action follows on the next tick.
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // stopBehavior is ignored, unlike Unity, where it chooses whether live particles are
            // cleared at once or left to expire. Here both cases act alike, since no particles
            // exist.
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.playing)
                    ps.stopActionPending = true;
                ps.playing = false;
                ps.playTime = 0f;
            }
        }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void IAwake.EngineAwake()
        {
            if (m_PlayOnAwake)
                Play(false);
        }

        void IFrameTick.FrameTick(float deltaTime)
        {
            if (playing)
            {
                playTime += deltaTime;
                if (playTime >= m_Duration)
                {
                    if (m_Loop)
                        playTime = m_Duration > 0f ? playTime % m_Duration : 0f;
                    else
                    {
                        playing = false;
                        stopActionPending = true;
                    }
                }
            }
            if (stopActionPending)
            {
                stopActionPending = false;
                switch (m_StopAction)
                {
                    case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                    case ParticleSystemStopAction.Destroy: Destroy(gameObject); break;
                    case ParticleSystemStopAction.Callback: Engine.SendMessage(gameObject, "OnParticleSystemStopped", null); break;
                }
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration
            {
                get { return ps.m_Duration; }
                set
                {
                    if (ps.playing)
                        Debug.LogError("Setting the duration while system is still playing is not supported. Please wait until the system has stopped and all particles have expired or call Stop with ParticleSystemStopBehavior.StopEmittingAndClear to stop the system and clear the particles.");
                    else
                        ps.m_Duration = value;
                }
            }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor.Copy(); } set { ps.m_StartColor = value.Copy(); } }
            public ParticleSystemStopAction stopAction { get { return ps.m_StopAction; } set { ps.m_StopAction = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return ps.m_RateOverDistance; } set { ps.m_RateOverDistance = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient color { get { return ps.m_ColorOverLifetime.Copy(); } set { ps.m_ColorOverLifetime = value.Copy(); } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public MeshRenderer meshRenderer { get { return ps.m_ShapeMeshRenderer; } set { ps.m_ShapeMeshRenderer = value; } }
        }

        // color and colorMax are one value.
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Gradient m_GradientMax;
            [SerializeField] Color m_ColorMin;
            [SerializeField] Color m_ColorMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMin = Color.black; m_ColorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Gradient gradient { get { return m_GradientMax; } set { m_GradientMax = value; } }

            // The system keeps its own copy of the gradients, as the engine keeps them natively.
            internal MinMaxGradient Copy()
            {
                MinMaxGradient copy = this;
                copy.m_GradientMax = m_GradientMax?.Copy();
                return copy;
            }
        }

        // Curves are not kept.
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_ConstantMax;

            public MinMaxCurve(float constant) : this() { m_ConstantMax = constant; }

            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
