/*
 * Applies the static Settings to the engine. Start records the bloom, vignette and noise-speed
 * defaults, loads saved settings and sets NeedRefresh. Each Update compares cached copies against
 * Settings and pushes any change to the audio mixer, QualitySettings, the post-processing profile,
 * the noise material and the joystick anchor. On the first Update after Start it pushes all of
 * them. OnDestroy restores the recorded defaults.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

using static Settings;

public class SettingsManager : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public UnityEngine.Audio.AudioMixer AudioMixer;
    public PostProcessProfile PostProcessingProfile;
    public Material NoiseMaterial;

    private bool NeedRefresh = false;
    private float Volume;
    private bool SoundEnabled;
    private Settings.QualityEnum Quality;
    private Settings.JoystickAxisTypeEnum JoystickAxisType = JoystickAxisTypeEnum.Middle;
    private Settings.TouchInputTypeEnum TouchInputType;
    private Bloom Bloom;
    private Vignette Vignette;
    private bool DefaultBloomState;
    private bool DefaultVignetteState;
    float DefaultNoiseSpeed;

    void Awake()
    {
        // Unity level 0 maps to Low, so Lowest never comes from here. A loaded value replaces this
        // in Start.
        Settings.Quality = (QualityEnum)QualitySettings.GetQualityLevel();
    }

    void Start()
    {
        Bloom = PostProcessingProfile.GetSetting<Bloom>();
        DefaultBloomState = Bloom.enabled.value;
        Vignette = PostProcessingProfile.GetSetting<Vignette>();
        DefaultVignetteState = Vignette.enabled.value;
        DefaultNoiseSpeed = NoiseMaterial.GetFloat("_NoiseSpeed");

        Load();
        Volume = Settings.Volume;
        SoundEnabled = Settings.SoundEnabled;
        Quality = Settings.Quality;
        JoystickAxisType = Settings.JoystickAxisType;
        SetUpInput();
        // Forces the first Update to apply every setting, even where the cached copy already
        // equals Settings.
        NeedRefresh = true;
    }

    private void SetUpInput()
    {
        bool mobilePlatform = Application.isMobilePlatform;

        // On mobile the method returns early and leaves MouseSupported at its existing value.
        if (mobilePlatform)
        {
            TouchSupported = true;
            return;
        }
        else
            TouchSupported = Input.touchSupported;
        MouseSupported = true;
    }

    void Update()
    {
        bool volumeSettingsChanged = false;
        if (Settings.Volume != Volume)
        {
            Volume = Settings.Volume;
            volumeSettingsChanged = true;
        }
        if (SoundEnabled != Settings.SoundEnabled)
        {
            SoundEnabled = Settings.SoundEnabled;
            volumeSettingsChanged = true;
        }

        if (volumeSettingsChanged || NeedRefresh)
        {
            // When sound is disabled, the linear volume becomes 0, which maps to -80 dB below.
            float volume = Settings.SoundEnabled ? Settings.Volume : 0f;
            AudioMixer.SetFloat("Volume", LinearToLogarithmicVolume(volume));
        }

        if (Quality != Settings.Quality || NeedRefresh)
        {
            UpdateQuality();
            Quality = Settings.Quality;
        }
        if (JoystickAxisType != Settings.JoystickAxisType || TouchInputType != Settings.TouchInputType || NeedRefresh)
        {
            UpdateInputType();
            JoystickAxisType = Settings.JoystickAxisType;
            TouchInputType = Settings.TouchInputType;
        }
        NeedRefresh = false;
    }

    void UpdateQuality()
    {
        // Lowest uses Unity level 0, the same as Low; it differs only through the effects switched
        // further down.
        int quality = (int)Settings.Quality;
        if (Settings.Quality == Settings.QualityEnum.Lowest)
        {
            quality = 0;
        }
        if (QualitySettings.GetQualityLevel() != quality)
        {
            QualitySettings.SetQualityLevel(quality);
        }

        // HDR, and with it bloom, is on only at High quality on a graphics tier other than Tier1.
        if (Graphics.activeTier == UnityEngine.Rendering.GraphicsTier.Tier1 || Settings.Quality != Settings.QualityEnum.High)
        {
            Settings.Hdr = false;
        }
        else
        {
            Settings.Hdr = true;
        }

        Settings.Antialiasing = Settings.Quality != QualityEnum.Lowest;

        Bloom.enabled.value = Settings.Hdr;
        Vignette.enabled.value = Settings.Quality != QualityEnum.Lowest;
        NoiseMaterial.SetFloat("_Use4Dimensions", Settings.Quality == QualityEnum.Lowest ? 0f : 1f);
        NoiseMaterial.SetFloat("_NoiseSpeed", Settings.Quality == QualityEnum.Lowest ? DefaultNoiseSpeed / 2f : DefaultNoiseSpeed);
    }

    void UpdateInputType()
    {
        // The anchor is written only for the joystick input type; with slide input it keeps its
        // last value.
        if (Settings.TouchInputType == TouchInputTypeEnum.Joystick)
        {
            if (JoystickAxisTypeEnum.Left == Settings.JoystickAxisType)
            {
                Pelrolor.Joystick.Anchor = 0.35f;
            }
            else if (Settings.JoystickAxisType == JoystickAxisTypeEnum.Middle)
            {
                Pelrolor.Joystick.Anchor = 0.5f;
            }
            else if (Settings.JoystickAxisType == JoystickAxisTypeEnum.Right)
            {
                Pelrolor.Joystick.Anchor = 0.65f;
            }
        }
    }

    float LinearToLogarithmicVolume(float volume)
    {
        if (volume == 0)
        {
            return -80; // Mathf.log10(0) is c# -Infinity
        }
        // Converts amplitude to decibels: 1 gives 0 dB, 0.5 gives about -6 dB and 0.1 gives -20
        // dB.
        return Mathf.Log10(volume) * 20f;
    }

    void OnDestroy()
    {
        // Restores the profile and material to the values read in Start, undoing the quality
        // changes made to them.
        Bloom.enabled.value = DefaultBloomState;
        Vignette.enabled.value = DefaultVignetteState;
        NoiseMaterial.SetFloat("_NoiseSpeed", DefaultNoiseSpeed);
    }

    void OnApplicationQuit()
    {
        if (!Application.isEditor)
        {
            Save();
        }
    }
}
