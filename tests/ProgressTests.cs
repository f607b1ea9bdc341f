/*
 * Checks what lasts between levels and starts: the ball menu's group and specific choice, ball
 * unlocks when a level is reached, the prefs file that a second Play reads back, the Testing
 * panels, and play time across pause and resume. Tests that restart pass the first Play's prefs
 * path to a new Play, so the later run loads what the earlier one saved on quit or on the Save
 * button. The helpers at the end read the prefs file from disk, unshuffling every key except
 * Settings, find the new-ball notice in the level scene, and wait for a new level to start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelrolor;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProgressTests
    {
        // Job 12: a group or one ball is chosen, the markers follow, locked balls stay unclickable,
        // the choice is saved on pause and the next ball is made from it.
        [Fact]
        public void BallMenuChoiceMovesMarkersSkipsLockedBallsSavesAndMakesTheNextBall()
        {
            using (var play = new Play(1))
            {
                play.ToLobbyMenu();
                BallsDataManager balls = OpenBallMenu(play);
                // When the menu opens, the group marker sits on the All group.
                Assert.Equal(At("AllBalls"), Active("GroupMarker").position);

                play.Do("click DefaultBalls");
                Assert.Equal(BallsDataManager.SelectionEnum.Default, balls.Selection);
                Assert.False(balls.SpecificSelection);
                Assert.Equal(At("DefaultBalls"), Active("GroupMarker").position);

                // Locked balls have non-interactable buttons, and clicking them must leave the
                // selection unchanged.
                Assert.False(Play.Find<Button>("ProgressBalls").interactable);
                Assert.False(Play.Find<Button>("Angel").interactable);
                play.Do("click ProgressBalls", "click Angel");
                Assert.Equal(BallsDataManager.SelectionEnum.Default, balls.Selection);
                Assert.False(balls.SpecificSelection);

                // The frame lets the specific marker move to Clown before it is read.
                play.Do("click Clown", "frames 1");
                Assert.Equal("Clown", balls.GetData(balls.Selection, balls.SpecificSelectionIndex).Name);
                Assert.Equal(At("Clown"), Active("SpecificMarker").position);
                // GameObject.Find finds only active objects, so null shows the group marker is
                // hidden once a single ball is chosen.
                Assert.Null(GameObject.Find("GroupMarker"));

                play.Do("pause", "resume");
                // Pause writes the choice to disk: group Default with specific index 1, which is
                // Clown.
                Assert.Equal(BallsDataManager.SelectionEnum.Default, Saved(play, "BallsData")["Selection"].ToObject<BallsDataManager.SelectionEnum>());
                Assert.Equal(1, (int)Saved(play, "BallsData")["SpecificSelectionIndex"]);

                play.Do("click BallMenuClose");
                Assert.True(play.Until(() => Play.Lobby.MenuOpen && GameObject.Find("BallMenuCanvas") == null, 3f));
                play.Do("wait 1", "click Play");
                Assert.True(play.Until(() => LevelManager.SceneInstance != null && LevelManager.SceneInstance.Started, 15f));
                // The level's ball is made from Clown's prefab, so it carries Unity's Clone
                // suffix.
                Assert.Equal("Clown(Clone)", Play.Ball.name);
                play.NoErrors();
            }
        }

        // Job 13: finishing a level-2 tower (set through the Testing panel: the driver rarely
        // clears two towers in a row) makes level 3, which unlocks Angel; its name shows, then fades.
        [Fact]
        public void PassingLevelTwoUnlocksAngelAndTheNoticeNamesItThenFades()
        {
            using (var play = new Play(3))
            {
                play.ToLobbyMenu();
                play.Do("click TestingSwitch", "type LevelInput 2", "click LevelSet", "click TestingSwitch", "click Play");
                // Passing null as the old manager accepts the first level manager that starts.
                Assert.True(NextLevel(play, null, 2));
                Assert.Equal(11, Play.Tower.FloorCount);
                // At level 2 Angel is still locked and no notice shows.
                Assert.False(Angel.Unlocked);
                Assert.False(Notice.gameObject.activeSelf);

                Assert.True(play.DropFloors(11), play.Game.Show());
                // The new level after the finish must be 3.
                Assert.True(NextLevel(play, LevelManager.SceneInstance, 3), play.Game.Show());
                Assert.True(Angel.Unlocked);
                // The notice first fades fully in, reads "New ball: Angel", then hides within 4
                // seconds with its alpha back at 0.
                Assert.True(play.Until(() => Notice.gameObject.activeSelf && Notice.CanvasGroup.alpha >= 1f, 2f));
                Assert.Equal("New ball: Angel", NoticeText);
                Assert.True(play.Until(() => !Notice.gameObject.activeSelf, 4f));
                Assert.Equal(0f, Notice.CanvasGroup.alpha);
                play.NoErrors();
            }
        }

        // Several balls unlocked at once share one message; a ball unlocks only above its level.
        [Fact]
        public void JumpingToLevelFiveUnlocksTwoBallsUnderOneMessage()
        {
            using (var play = new Play(1))
            {
                play.ToLobbyMenu();
                play.Do("click TestingSwitch", "type LevelInput 5", "click LevelSet", "click TestingSwitch", "click Play");
                Assert.True(NextLevel(play, null, 5));
                // Both unlocks are listed in order; Hippie stays locked at level 5.
                Assert.Equal(new[] { "Angel", "Police" }, LevelManager.SceneInstance.UnlockedBalls.ConvertAll(b => b.Name));
                Assert.False(BallsDataManager.Instance.GetProgressData("Hippie").Unlocked);
                Assert.True(play.Until(() => Notice.gameObject.activeSelf && Notice.CanvasGroup.alpha >= 1f, 2f));
                // With more than one unlock, the notice shows a shared message in place of a
                // ball's name.
                Assert.Equal("New balls!", NoticeText);
                play.NoErrors();
            }
        }

        // Job 14: after a quit, a start with the same prefs brings back level, play time, settings
        // and ball choice; level and balls are stored encrypted, the settings as plain JSON.
        [Fact]
        public void QuitAndStartAgainBringsBackLevelPlayTimeSettingsAndBallChoice()
        {
            using (var first = new Play(1))
            {
                first.ToLobbyMenu();
                first.Do("click Settings");
                Assert.True(first.Until(() => UiSettings.Instance.IsOpen, 3f));
                first.Do("slide VolumeSlider 0.5", "click SoundToggle", "click HighQuality", "click JoystickInput",
                    "click LeftAxis", "slide SensitivitySlider 1.5", "click SettingsClose");
                Assert.True(first.Until(() => Play.Lobby.MenuOpen, 3f));
                first.Do("wait 1");
                OpenBallMenu(first);
                first.Do("click DefaultBalls", "click Clown", "click BallMenuClose");
                Assert.True(first.Until(() => Play.Lobby.MenuOpen, 3f));
                first.Do("wait 1", "click Play");
                // This run stays at level 1; level 4 is then set only through the panel, without
                // playing it.
                Assert.True(NextLevel(first, null, 1));
                first.Do("click TestingSwitch", "type LevelInput 4", "click LevelSet");
                GameManager.TimePlayedSinceAd = 42.5;
                // Quit writes every key to the prefs file, settings included.
                first.Do("quit");

                var stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(first.Prefs));
                // The shuffled values contain no brace, so they are not stored as raw JSON.
                Assert.DoesNotContain("{", stored["GameData"]);
                Assert.DoesNotContain("{", stored["BallsData"]);
                Assert.Equal(0.5f, (float)JObject.Parse(stored["Settings"])["Volume"]);

                // A different seed with the same prefs path, so everything checked below has to
                // come from the file.
                using (var second = new Play(2, first.Prefs))
                {
                    // Waits until the balls manager has loaded its data, then two more frames
                    // before anything is read.
                    Assert.True(second.Until(() => BallsDataManager.Instance != null && BallsDataManager.Instance.Initialized, 3f));
                    second.Do("frames 2");
                    Assert.Equal(4L, (long)GameManager.Level);
                    Assert.Equal(42.5, GameManager.TimePlayedSinceAd);
                    Assert.Equal(0.5f, Settings.Volume);
                    Assert.False(Settings.SoundEnabled);
                    Assert.Equal(Settings.QualityEnum.High, Settings.Quality);
                    // High quality corresponds to quality level index 2.
                    Assert.Equal(2, QualitySettings.GetQualityLevel());
                    Assert.Equal(Settings.TouchInputTypeEnum.Joystick, Settings.TouchInputType);
                    Assert.Equal(Settings.JoystickAxisTypeEnum.Left, Settings.JoystickAxisType);
                    Assert.Equal(1.5f, Settings.InputSensitivity);
                    Assert.Equal(0.35f, Joystick.Anchor);
                    float volume;
                    Assert.True(second.Game.Assets.Mixer.GetFloat("Volume", out volume));
                    // The mixer reads -80 even though Volume is 0.5, because sound was switched
                    // off.
                    Assert.Equal(-80f, volume);
                    BallsDataManager balls = BallsDataManager.Instance;
                    Assert.Equal("Clown", balls.GetData(balls.Selection, balls.SpecificSelectionIndex).Name);
                    second.ToLobbyMenu();
                    Assert.Equal("Clown(Clone)", GameObject.FindGameObjectWithTag("Player").name);
                    second.Do("click Settings");
                    Assert.True(second.Until(() => UiSettings.Instance.IsOpen, 3f));
                    // The settings screen shows the values that were loaded.
                    Assert.Equal(0.5f, UiSettings.Instance.VolumeSlider.value);
                    Assert.Equal(1.5f, UiSettings.Instance.InputSensitivitySlider.value);
                    Assert.False(UiSettings.Instance.SoundToggle.IsOn);
                    second.NoErrors();
                }
            }
        }

        // A saved Progress choice whose ball is locked again (the level set back) falls back to All.
        [Fact]
        public void SavedProgressChoiceWithNothingUnlockedFallsBackToAll()
        {
            using (var first = new Play(1))
            {
                first.ToLobbyMenu();
                // Save writes level 3 to disk before quit, so the second run starts at level 3.
                first.Do("click TestingSwitch", "type LevelInput 3", "click LevelSet", "click SaveButton", "quit");
                using (var second = new Play(1, first.Prefs))
                {
                    second.ToLobbyMenu();
                    BallsDataManager balls = OpenBallMenu(second);
                    Assert.True(Angel.Unlocked);
                    // Angel is chosen from the Progress group, then the level is set back to 1 and
                    // saved.
                    second.Do("click Angel", "click TestingSwitch", "type LevelInput 1", "click LevelSet", "click SaveButton", "quit");
                    Assert.Equal(BallsDataManager.SelectionEnum.Progress, balls.Selection);
                    // The Progress choice is still held in memory and on disk when the second run
                    // quits.
                    Assert.Equal(BallsDataManager.SelectionEnum.Progress, Saved(second, "BallsData")["Selection"].ToObject<BallsDataManager.SelectionEnum>());
                }
                using (var third = new Play(1, first.Prefs))
                {
                    third.ToLobbyMenu();
                    BallsDataManager balls = BallsDataManager.Instance;
                    // At level 1 Angel is locked again, so the third run falls back to All with no
                    // specific ball (index -1).
                    Assert.False(Angel.Unlocked);
                    Assert.Equal(BallsDataManager.SelectionEnum.All, balls.Selection);
                    Assert.False(balls.SpecificSelection);
                    Assert.Equal(-1, balls.SpecificSelectionIndex);
                    // Either ball is accepted as the lobby's ball under the All group.
                    Assert.Contains(GameObject.FindGameObjectWithTag("Player").name, new[] { "Basic(Clone)", "Clown(Clone)" });
                    third.NoErrors();
                }
            }
        }

        // Job 18: the Testing switch shows the panels; each shows and sets what it names.
        [Fact]
        public void TestPanelsShowAndSetWhatTheyName()
        {
            using (var play = new Play(1))
            {
                play.ToLevel();
                play.Do("click TestingSwitch", "frames 1");
                Assert.NotNull(GameObject.Find("TestingOptions"));
                Assert.Equal("1", TextOf("LevelText"));
                // The default screen is 576 × 1280 at 60 fps.
                Assert.Equal("w: 576 h: 1280", TextOf("ResolutionText"));
                Assert.Equal("60 fps", TextOf("TargetFpsText"));
                Assert.Equal("0", TextOf("TurnSpeedText"));
                Assert.Equal("Disabled", TextOf("ShowFpsText"));
                Assert.EndsWith(" / 300", TextOf("GameTimeText"));
                Assert.Equal("Latest ad result: " + AdsPlacementResult() + ". Is ready: True", TextOf("AdText"));

                // Level, resolution, frame rate, turn speed and the FPS display are each set
                // through their own input and button.
                play.Do("type LevelInput 7", "click LevelSet", "type WidthInput 720", "type HeightInput 1600", "click ResolutionSet",
                    "type FpsInput 30", "click FpsSet", "type TurnSpeedInput 20", "click TurnSpeedSet", "click ShowFpsSwitch", "frames 1");
                Assert.Equal(7L, (long)GameManager.Level);
                Assert.Equal("7", TextOf("LevelText"));
                Assert.Equal(new[] { 720, 1600 }, new[] { Screen.width, Screen.height });
                Assert.Equal("w: 720 h: 1600", TextOf("ResolutionText"));
                Assert.Equal(30, Application.targetFrameRate);
                Assert.Equal(20f, Play.Tower.TouchTurnSpeed);
                Assert.True(UiFps.Show);
                Assert.Equal("Enabled", TextOf("ShowFpsText"));
                Assert.EndsWith(" FPS", TextOf("FpsText"));

                // Save stores level 7; after level 2 is set, Load brings 7 back.
                play.Do("click SaveButton", "type LevelInput 2", "click LevelSet", "click LoadButton");
                Assert.Equal(7L, (long)GameManager.Level);
                play.Do("click TestingSwitch", "frames 1");
                // A second click on the switch hides the panels.
                Assert.Null(GameObject.Find("TestingOptions"));
                play.NoErrors();
            }
        }

        // Text that does not parse (as a whole number) sets nothing.
        [Fact]
        public void TestPanelsIgnoreBadInput()
        {
            using (var play = new Play(1))
            {
                play.ToLevel();
                play.Do("click TestingSwitch", "type LevelInput abc", "click LevelSet", "type WidthInput 800",
                    "type HeightInput tall", "click ResolutionSet", "type FpsInput sixty", "click FpsSet",
                    "type TurnSpeedInput 2.5", "click TurnSpeedSet");
                Assert.Equal(1L, (long)GameManager.Level);
                // Width 800 was valid, but the height text was not, so the whole resolution stays
                // 576 × 1280.
                Assert.Equal(new[] { 576, 1280 }, new[] { Screen.width, Screen.height });
                Assert.Equal(60, Application.targetFrameRate);
                // 2.5 is not a whole number, so the turn speed keeps its default of 10.
                Assert.Equal(10f, Play.Tower.TouchTurnSpeed);
                play.NoErrors();
            }
        }

        // Job 19: time in the background is not counted (an hour passes between pause and resume),
        // while running time is; pause saves level, play time and balls, quit the settings too.
        [Fact]
        public void PauseStopsPlayTimeAndPauseAndQuitSaveTheState()
        {
            using (var play = new Play(1))
            {
                play.ToLevel();
                // 100 seconds is set directly; the pause then adds the running time since play
                // started.
                GameManager.TimePlayedSinceAd = 100;
                play.Do("pause");
                Assert.True(GameManager.Suspended);
                double paused = GameManager.TimePlayedSinceAd;
                // After the pause, play time is between 100 and 160 seconds and matches what was
                // saved.
                Assert.InRange(paused, 100, 160);
                Assert.Equal(paused, (double)Saved(play, "GameData")["TimePlayedSinceAd"]);
                Assert.Equal(BallsDataManager.SelectionEnum.All, Saved(play, "BallsData")["Selection"].ToObject<BallsDataManager.SelectionEnum>());

                // An hour taken off the start time while paused must not count: resume restarts
                // the clock, so only about a second is added.
                GameManager.LastPlayStartTime -= TimeSpan.FromHours(1);
                play.Do("resume", "wait 1", "pause");
                Assert.InRange(GameManager.TimePlayedSinceAd, paused, paused + 60);

                play.Do("resume");
                // The same hour taken off while running is counted, so play time passes paused +
                // 3600.
                GameManager.LastPlayStartTime -= TimeSpan.FromHours(1);
                play.Do("pause");
                Assert.True(GameManager.TimePlayedSinceAd > paused + 3600);
                play.Do("resume", "quit");
                Assert.False(GameManager.Suspended);
                // Quit saves the settings, with the volume still at its default of 1.
                Assert.Equal(1f, (float)Saved(play, "Settings")["Volume"]);
                play.NoErrors();
            }
        }

        /// <summary>From the lobby's menu, the ball menu open.</summary>
        static BallsDataManager OpenBallMenu(Play play)
        {
            play.Do("click Balls");
            Assert.True(play.Until(() => UiBallMenu.Instance.AnimatedOpener.IsOpen, 3f));
            return BallsDataManager.Instance;
        }

        /// <summary>
        /// Fails with the object's name when it is not found; only active objects are found.
        /// </summary>
        static Transform Active(string name)
        {
            GameObject go = GameObject.Find(name);
            Assert.True(go != null, name + " shown");
            return go.transform;
        }

        static Vector3 At(string name) { return Active(name).position; }

        static string TextOf(string name) { return Play.Find<Text>(name).text; }

        static string AdsPlacementResult() { return MonetizationManager.Instance.AdsPlacements[0].LatestResult.ToString(); }

        /// <summary>What the prefs file on disk holds under the key, decrypted where the game encrypts it.</summary>
        static JObject Saved(Play play, string key)
        {
            // The prefs file is a JSON dictionary of strings; Settings is plain JSON, and every
            // other key is passed through Encryption.Unshuffle before parsing.
            string text = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(play.Prefs))[key];
            return JObject.Parse(key == "Settings" ? text : Encryption.Unshuffle(text));
        }

        static BallData Angel { get { return BallsDataManager.Instance.GetProgressData("Angel"); } }

        static UiFader Notice
        {
            get
            {
                // Searched among the level scene's root objects by name, so the notice is found
                // even while it is inactive, where GameObject.Find would miss it.
                GameObject[] roots = SceneManager.GetSceneByName(Globals.SceneNames.Level).GetRootGameObjects();
                return Array.Find(roots, go => go.name == "NewBallsFader").GetComponent<UiFader>();
            }
        }

        /// <summary>
        /// true includes inactive children, so the text can be read while the notice is hidden.
        /// </summary>
        static string NoticeText { get { return Notice.GetComponentInChildren<TextMeshProUGUI>(true).text; } }

        /// <summary>Waits for a level other than old to start, with its ball progress checked, at the level given.</summary>
        static bool NextLevel(Play play, LevelManager old, long level)
        {
            // Waits up to 20 seconds for a manager other than old that has started and finished
            // checking ball progress; false on timeout or on a different level.
            return play.Until(() => LevelManager.SceneInstance != null && LevelManager.SceneInstance != old
                && LevelManager.SceneInstance.Started && LevelManager.SceneInstance.BallProgressChecked, 20f)
                && (long)GameManager.Level == level;
        }
    }
}
