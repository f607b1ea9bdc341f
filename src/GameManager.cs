/*
 * Holds static progress and persists it in PlayerPrefs under one key. Save copies the statics into
 * a SaveContent via SetFrom, serializes it to JSON, runs it through Encryption.Shuffle and
 * flushes. Load reverses that with Unshuffle and FillTo. When no save exists, the statics keep
 * their initial values, and SaveLoaded is set true in both cases.
 */
using Pelrolor;
using Newtonsoft.Json;
using System;
using UnityEngine;

public class GameManager
{
    private const string SaveKey = "GameData";


    public static bool SaveLoaded = false;

    public static DateTime LastPlayStartTime;

    public static bool Suspended = false;

    /// <summary>
    /// Converted to and from the plain long in SaveContent, which is what ends up in the JSON.
    /// </summary>
    public static ObscuredInt64 Level = 1L;
    public static double TimePlayedSinceAd = 0;

    private class SaveContent : Pelrolor.SaveContent
    {
        public long Level = 1;
        public double TimePlayedSinceAd;

        public override void SetFrom()
        {
            Level = GameManager.Level;
            TimePlayedSinceAd = GameManager.TimePlayedSinceAd;
        }

        public override void FillTo()
        {
            GameManager.Level = Level;
            GameManager.TimePlayedSinceAd = TimePlayedSinceAd;
        }
    }

    public static void Save()
    {
        SaveContent saveContent = new SaveContent();
        saveContent.SetFrom();
        string serializedData = JsonConvert.SerializeObject(saveContent);

        serializedData = Encryption.Shuffle(serializedData);

        PlayerPrefs.SetString(SaveKey, serializedData);

        // Flushes PlayerPrefs to storage now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    public static void Load()
    {
        string serializedData = null;
        if (PlayerPrefs.HasKey(SaveKey))
        {
            serializedData = PlayerPrefs.GetString(SaveKey);
        }

        if (serializedData != null)
        {
            serializedData = Encryption.Unshuffle(serializedData);
            SaveContent deserializedData = JsonConvert.DeserializeObject<SaveContent>(serializedData);
            deserializedData.FillTo();
        }

        SaveLoaded = true;
    }
}
