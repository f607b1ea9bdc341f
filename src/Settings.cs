/*
 * Static player settings read by the rest of the game. Save copies the persisted fields into a
 * SaveContent, serializes it to JSON with Json.NET and stores it in PlayerPrefs under the Settings
 * key. Load reverses this and does nothing when the key is absent. Hdr, Antialiasing and the mouse
 * and touch support flags are not in the saved content; they are set at runtime.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public static class Settings
{
    [System.Serializable]
    class SaveContent : Pelrolor.SaveContent
    {
        public float Volume = 1f;
        public bool SoundEnabled = true;
        public QualityEnum Quality = QualityEnum.Medium;
        public TouchInputTypeEnum TouchInputType;
        public JoystickAxisTypeEnum JoystickAxisType = JoystickAxisTypeEnum.Middle;
        public float InputSensitivity = 1f;

        public SaveContent() { }

        /// <summary>
        /// On save.
        /// </summary>
        public override void SetFrom()
        {
            Volume = Settings.Volume;
            SoundEnabled = Settings.SoundEnabled;
            Quality = Settings.Quality;
            TouchInputType = Settings.TouchInputType;
            JoystickAxisType = Settings.JoystickAxisType;
            InputSensitivity = Settings.InputSensitivity;
        }

        /// <summary>
        /// On load.
        /// </summary>
        public override void FillTo()
        {
            Settings.Volume = Volume;
            Settings.SoundEnabled = SoundEnabled;
            Settings.Quality = Quality;
            Settings.TouchInputType = TouchInputType;
            Settings.JoystickAxisType = JoystickAxisType;
            Settings.InputSensitivity = InputSensitivity;
        }
    }

    public enum QualityEnum
    {
        /// <summary>
        /// Lowest sits below Unity quality level 0, while Low, Medium and High match quality level
        /// indices 0 to 2. SettingsManager relies on this when it casts between them.
        /// </summary>
        Lowest = -1,
        Low = 0,
        Medium = 1,
        High = 2
    }

    public static float Volume = 1f;
    public static bool SoundEnabled = true;
    public static QualityEnum Quality = QualityEnum.Medium;
    public static bool Hdr = true;
    public static bool Antialiasing = true;

    public enum TouchInputTypeEnum
    {
        SlideSpeed,
        Joystick,
    }

    public enum JoystickAxisTypeEnum
    {
        Left,
        Middle,
        Right
    }

    public static TouchInputTypeEnum TouchInputType = TouchInputTypeEnum.SlideSpeed;
    public static JoystickAxisTypeEnum JoystickAxisType = JoystickAxisTypeEnum.Middle;
    public static float InputSensitivity = 1f;
    /// <summary>
    /// Bounds for InputSensitivity, used as the settings slider's range; nothing here clamps to
    /// them.
    /// </summary>
    public static float MinInputSensitivity = 0.5f;
    public static float MaxInputSensitivity = 2f;
    public static bool MouseSupported = false;
    public static bool TouchSupported = false;

    private const string SaveKey = "Settings";

    public static void Save()
    {
        var saveContent = new SaveContent();
        saveContent.SetFrom();
        // With Json.NET's default settings, the enum fields are written as their integer values.
        var content = JsonConvert.SerializeObject(saveContent);
        PlayerPrefs.SetString(SaveKey, content);
        PlayerPrefs.Save();
    }

    public static void Load()
    {
        string content = null;
        // With no stored value, the current static values stay as they are.
        if (PlayerPrefs.HasKey(SaveKey))
        {
            content = PlayerPrefs.GetString(SaveKey);
        }
        if (content != null)
        {
            var saveContent = JsonConvert.DeserializeObject<SaveContent>(content);
            saveContent.FillTo();
        }
    }
}
