// Stand-in for the game engine (no engine runs here): audio sources and clips (silent): play state and position only.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return samples / (float)frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0)
                throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (frequency <= 0)
                throw new ArgumentException("Frequency in created clip must be greater than 0.");
            if (lengthSamples <= 0)
                throw new ArgumentException("Length of created clip must be larger than 0.");
            // The channels count is checked but not kept, and stream is ignored, while a Unity
            // clip reports its channel count through the channels property.
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    // Plays in real time (unscaled), faster or slower with |pitch|; a disabled or inactive source does not play.
    public sealed class AudioSource : Behaviour, IAwake, IFrameTick
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;

        [NonSerialized] bool playing;
        [NonSerialized] float position;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled)
                    playing = false;
                return playing;
            }
        }

        public float time { get { return position; } set { position = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length); } }

        // Starts the clip from its beginning, also when it was already playing.
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null)
                return;
            playing = true;
            position = 0f;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        void IAwake.EngineAwake()
        {
            if (m_PlayOnAwake && enabled)
                Play();
        }

        void IFrameTick.FrameTick(float deltaTime)
        {
            if (!playing || m_Clip == null)
                return;
            if (!enabled)
            {
                Stop();
                return;
            }
            // A negative pitch still moves the position forward here, by its size, while Unity
            // plays the clip backwards when pitch is below zero.
            position += Time.unscaledDeltaTime * Math.Abs(m_Pitch);
            if (position >= m_Clip.length)
            {
                if (m_Loop)
                    position %= m_Clip.length;
                else
                    Stop();
            }
        }
    }
}
