using System.IO;
using Pelrolor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SavedProgressTests
    {
        [Fact]
        public void GameManagerSaveThenLoadBringsBackLevelAndPlayTimeFromShuffledPrefs()
        {
            string prefs = Path.GetTempFileName();
            EngineHost.Reset();
            EngineHost.PrefsPath = prefs;
            GameManager.Level = (ObscuredInt64)7L;
            GameManager.TimePlayedSinceAd = 12.5;
            GameManager.Save();

            EngineHost.Reset();
            EngineHost.PrefsPath = prefs;
            Assert.Equal(1L, (long)GameManager.Level);
            GameManager.Load();

            Assert.Equal(7L, (long)GameManager.Level);
            Assert.Equal(12.5, GameManager.TimePlayedSinceAd);
            Assert.True(GameManager.SaveLoaded);
            string stored = PlayerPrefs.GetString("GameData");
            Assert.DoesNotContain("{", stored);
            Assert.DoesNotContain("Level", stored);
        }
    }
}
