/*
 * A settings panel that opens and closes through Animator triggers and writes straight into the
 * static Settings store. The Open and Close calls set flags, and Update polls the animator to move
 * from Opening to IsOpen and from Closing back to closed, raising an event at each start and end.
 * Button and slider callbacks change one setting and move the matching marker onto the pressed
 * button. Settings.Save runs on close, on pause while the panel is open and on quit.
 */
using UnityEngine;
using UnityEngine.UI;
using Pelrolor;

public class UiSettings : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and never cleared, so it points at the last instance that woke.
    /// </summary>
    public static UiSettings Instance { get; private set; }

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Animator Animator;
    public AnimationEventHelpers AnimationEvents;
    public Slider VolumeSlider;
    public ToggleButton SoundToggle;
    public Transform LowestQualityButtonTransform;
    public Transform LowQualityButtonTransform;
    public Transform MediumQualityButtonTransform;
    public Transform HighQualityButtonTransform;
    public Transform QualityMarkerTransform;
    public Transform SlideSpeedButtonTransform;
    public Transform JoystickButtonTransform;
    public Transform InputTypeMarkerTransform;
    public Transform LeftJoystickAxisButtonTransform;
    public Transform MiddleJoystickAxisButtonTransform;
    public Transform RightJoystickAxisButtonTransform;
    public Transform JoystickAxisMarkerTransform;
    public Slider InputSensitivitySlider;

    public event EventWithSelf<UiSettings> OnOpenStart;
    public event EventWithSelf<UiSettings> OnOpen;
    public event EventWithSelf<UiSettings> OnCloseStart;
    public event EventWithSelf<UiSettings> OnClose;

    public bool Opening { get; private set; }
    private static string TriggerEnter = "Enter";
    /// <summary>
    /// IsOpen stays true while Closing runs and is cleared only when the exit animation ends.
    /// </summary>
    public bool IsOpen { get; private set; }
    private static string TriggerExit = "Exit";
    public bool Closing { get; private set; }
    /// <summary>
    /// The Exit trigger is not acted on until the animator next evaluates. Without this flag, the
    /// first Update after Close would see no Exit state playing and finish the close at once.
    /// </summary>
    private bool WaitingExitAnimation;
    
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!IsOpen && !Opening)
        {
            // Keeps the animator from evaluating while the panel is closed; Open enables it again.
            Animator.enabled = false;
        }

        UpdateValues();
    }

    void Update()
    {
        UpdateOpenState();
        UpdateHotkeys();
    }

    private void UpdateOpenState()
    {
        // Before the Enter trigger takes effect, the current state is not named Enter, so this
        // stays false until that state reaches normalizedTime 1.
        if (Opening && Animator.IsFinished("Enter"))
        {
            IsOpen = true;
            Opening = false;
            OnOpen?.Invoke(this);
        }

        if (Closing)
        {
            // The close completes once the exit animation has been seen playing and then no longer
            // reports playing.
            if (!WaitingExitAnimation && !Animator.IsPlaying("Exit"))
            {
                IsOpen = false;
                Closing = false;
                Animator.enabled = false;
                OnClose?.Invoke(this);
            }
            else if (Animator.IsPlaying("Exit"))
            {
                WaitingExitAnimation = false;
            }
        }
    }

    private void UpdateValues()
    {
        VolumeSlider.value = Settings.Volume;
        SoundToggle.IsOn = Settings.SoundEnabled;
        UpdateQualityMarker();
        UpdateInputTypeMarker();
        UpdateJoystickAxisMarker();
        // The range is set before the value because Slider clamps value to its current range. A
        // stored sensitivity of 2 would become 1 under a 0–1 range.
        InputSensitivitySlider.minValue = Settings.MinInputSensitivity;
        InputSensitivitySlider.maxValue = Settings.MaxInputSensitivity;
        InputSensitivitySlider.value = Settings.InputSensitivity;
    }

    private void UpdateHotkeys()
    {
        // GetButton is true every frame while held; Close ignores repeats, and does nothing while
        // the panel is still opening.
        if (Input.GetButton("Cancel"))
        {
            Close();
        }
    }

    public void Open()
    {
        if (!IsOpen && !Opening)
        {
            Animator.enabled = true;
            // Clearing the opposite trigger keeps a pending Exit from firing right after Enter.
            Animator.ResetTrigger(TriggerExit);
            Animator.SetTrigger(TriggerEnter);
            Opening = true;

            // Refreshes the controls so each opening shows the current Settings.
            UpdateValues();

            OnOpenStart?.Invoke(this);
        }
    }

    public void Close()
    {
        if (IsOpen && !Closing)
        {
            // Saves before the exit animation, so the values are stored even if the app stops
            // during it.
            Save();

            Animator.ResetTrigger(TriggerEnter);
            Animator.SetTrigger(TriggerExit);
            Closing = true;
            WaitingExitAnimation = true;

            OnCloseStart?.Invoke(this);
        }
    }

    private void UpdateQualityMarker()
    {
        Transform targetTransform = null;
        switch (Settings.Quality)
        {
            case Settings.QualityEnum.Lowest:
                targetTransform = LowestQualityButtonTransform;
                break;

            case Settings.QualityEnum.Low:
                targetTransform = LowQualityButtonTransform;
                break;

            case Settings.QualityEnum.Medium:
                targetTransform = MediumQualityButtonTransform;
                break;

            case Settings.QualityEnum.High:
                targetTransform = HighQualityButtonTransform;
                break;
        }
        // Each QualityEnum value needs a case above; an unmatched value leaves targetTransform
        // null, and reading its position throws. The same holds for the two marker methods below.
        QualityMarkerTransform.position = targetTransform.position;
    }

    private void UpdateInputTypeMarker()
    {
        Transform targetTransform = null;
        switch (Settings.TouchInputType)
        {
            case Settings.TouchInputTypeEnum.SlideSpeed:
                targetTransform = SlideSpeedButtonTransform;
                break;

            case Settings.TouchInputTypeEnum.Joystick:
                targetTransform = JoystickButtonTransform;
                break;
        }
        InputTypeMarkerTransform.position = targetTransform.position;
    }

    private void UpdateJoystickAxisMarker()
    {
        Transform targetTransform = null;
        switch (Settings.JoystickAxisType)
        {
            case Settings.JoystickAxisTypeEnum.Left:
                targetTransform = LeftJoystickAxisButtonTransform;
                break;

            case Settings.JoystickAxisTypeEnum.Middle:
                targetTransform = MiddleJoystickAxisButtonTransform;
                break;

            case Settings.JoystickAxisTypeEnum.Right:
                targetTransform = RightJoystickAxisButtonTransform;
                break;
        }
        JoystickAxisMarkerTransform.position = targetTransform.position;
    }

    private void Save()
    {
        Settings.Save();
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Close already saves, so a pause while closing or closed skips a second save.
            if (IsOpen && !Closing)
            {
                Save();
            }
        }
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    public void SliderVolumeChange(float volume)
    {
        // Writes straight to Settings; nothing is saved until close, pause or quit.
        Settings.Volume = volume;
    }

    public void ToggleButtonSound(bool enabled)
    {
        Settings.SoundEnabled = enabled;
    }

    public void ButtonLowestQuality()
    {
        // Each quality button stores its level, then moves the marker onto that button.
        Settings.Quality = Settings.QualityEnum.Lowest;
        UpdateQualityMarker();
    }

    public void ButtonLowQuality()
    {
        Settings.Quality = Settings.QualityEnum.Low;
        UpdateQualityMarker();
    }

    public void ButtonMediumQuality()
    {
        Settings.Quality = Settings.QualityEnum.Medium;
        UpdateQualityMarker();
    }

    public void ButtonHighQuality()
    {
        Settings.Quality = Settings.QualityEnum.High;
        UpdateQualityMarker();
    }

    public void ButtonSlideSpeedInput()
    {
        // The input type buttons follow the same pattern, with their own marker.
        Settings.TouchInputType = Settings.TouchInputTypeEnum.SlideSpeed;
        UpdateInputTypeMarker();
    }

    public void ButtonJoystickInput()
    {
        Settings.TouchInputType = Settings.TouchInputTypeEnum.Joystick;
        UpdateInputTypeMarker();
    }

    public void ButtonLeftJoystickAxis()
    {
        Settings.JoystickAxisType = Settings.JoystickAxisTypeEnum.Left;
        UpdateJoystickAxisMarker();
    }

    public void ButtonMiddleJoystickAxis()
    {
        Settings.JoystickAxisType = Settings.JoystickAxisTypeEnum.Middle;
        UpdateJoystickAxisMarker();
    }

    public void ButtonRightJoystickAxis()
    {
        Settings.JoystickAxisType = Settings.JoystickAxisTypeEnum.Right;
        UpdateJoystickAxisMarker();
    }

    public void SliderSensitivityChange(float sensitivity)
    {
        // The value arrives already limited to the slider range that UpdateValues set from
        // Settings.
        Settings.InputSensitivity = sensitivity;
    }

    public void ButtonClose()
    {
        Close();
    }
}
