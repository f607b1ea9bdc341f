/*
 * Integration tests for the menu flow: boot, the lobby and its submenus, the lobby lift, starting
 * a level, the in-level menu and the settings screen. Tests drive the game with Play.Do commands
 * such as "click" and "key" with a name, "slide" with a value, "tap", "wait" in seconds and
 * "frames" as a count, then poll with Until under a timeout. AtHalfwayOf checks that one panel's
 * opening begins when the other panel's Exit animation is about halfway through. The settings
 * tests check the mixer level, quality level, post-processing and fog toggles, joystick choices,
 * and that prefs are written only when settings close.
 */
using System;
using Pelrolor;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 1 Boot, 2 Lobby, 3 Start a level, 10 Level menu, 11 Settings.</summary>
    public class MenuTests
    {
        /// <summary>
        /// A name that matches no loaded scene gives an invalid scene whose isLoaded is false, so
        /// an unloaded or unknown scene both read as false.
        /// </summary>
        static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

        /// <summary>
        /// Only animator layer 0 is checked.
        /// </summary>
        static AnimatorStateInfo State(Animator animator) { return animator.GetCurrentAnimatorStateInfo(0); }

        /// <summary>Runs frames until the condition holds, then checks the exiting panel is halfway through its Exit.</summary>
        static void AtHalfwayOf(Play play, Animator exiting, Func<bool> condition, string what)
        {
            // The condition must come true within 3 seconds; on that same frame the exiting
            // animator must be in Exit with normalizedTime between 0.5 and 0.6.
            Assert.True(play.Until(condition, 3f), what);
            Assert.True(State(exiting).IsName("Exit"), what + ": exit playing");
            Assert.InRange(State(exiting).normalizedTime, 0.5f, 0.6f);
        }

        /// <summary>
        /// Read fresh from the current level's UiLevel each time, so it follows a reloaded level
        /// scene.
        /// </summary>
        static UiAnimatedOpener LevelWindow { get { return UiLevel.SceneInstance.AnimatedMenuOpener; } }

        static float MixerVolume(Play play)
        {
            float db;
            // GetFloat returns false when "Volume" is not an exposed mixer parameter; asserting it
            // keeps a missing parameter from passing as 0 dB.
            Assert.True(play.Game.Assets.Mixer.GetFloat("Volume", out db));
            return db;
        }

        // Job 1 -----------------------------------------------------------------------------------

        [Fact]
        public void BootScalesTheScreenLoadsTheSaveAndTheScenesThenUnloadsItself()
        {
            using (var play = new Play(1))
            {
                // Waits up to 5 seconds for the assembler scene to unload itself, with Show() as
                // the failure message.
                Assert.True(play.Until(() => !Loaded(Globals.SceneNames.GameAssembler), 5f), play.Game.Show());
                // After boot the screen must be 576 by 1280 at a 60 fps target.
                Assert.Equal(576, Screen.width);
                Assert.Equal(1280, Screen.height);
                Assert.Equal(60, Application.targetFrameRate);
                Assert.True(GameManager.SaveLoaded);
                Assert.True(Loaded(Globals.SceneNames.PersistentObjects));
                Assert.True(Loaded(Globals.SceneNames.PersistentUi));
                Assert.True(Loaded(Globals.SceneNames.Lobby));
                Assert.Equal(Globals.SceneNames.Lobby, SceneManager.GetActiveScene().name);
                play.NoErrors();
            }
        }

        // Job 2 -----------------------------------------------------------------------------------

        [Fact]
        public void LobbyTapSpawnsABallAndSubmenusOpenAtTheButtonsHalfwayAndBringThemBack()
        {
            using (var play = new Play(2))
            {
                // The lobby is ready only once it is initialized, the curtains are open and the
                // tap panel shows.
                Assert.True(play.Until(() => Play.Lobby != null && Play.Lobby.Initialized && UiCurtains.Instance.IsOpen && Play.Lobby.TapPanel.activeSelf));
                LobbyController lobby = Play.Lobby;
                Assert.False(lobby.MenuOpen);
                Assert.Null(GameObject.FindGameObjectWithTag("Player"));

                play.Do("tap");
                Assert.True(play.Until(() => lobby.MenuOpen), play.Game.Show());
                Assert.False(lobby.TapPanel.activeSelf);
                Assert.True(State(lobby.CameraAnimator).IsName("Menu"));
                Assert.True(State(lobby.ButtonAnimator).IsName("Enter"));
                Assert.True(play.Until(() => GameObject.FindGameObjectWithTag("Player") != null, 2f), "ball spawned");
                Ball ball = GameObject.FindGameObjectWithTag("Player").GetComponent<Ball>();
                // The spawned ball is one of these two clone names.
                Assert.Contains(ball.gameObject.name, new[] { "Basic(Clone)", "Clown(Clone)" });
                Assert.True(ball.Live);
                play.Do("wait 1");

                UiSettings settings = UiSettings.Instance;
                play.Do("click Settings");
                // The settings panel must start opening while the lobby buttons are halfway
                // through their exit.
                AtHalfwayOf(play, lobby.ButtonAnimator, () => settings.Opening, "settings opening");
                Assert.True(play.Until(() => settings.IsOpen, 2f));
                Assert.True(UiBackground.Instance.Canvas.gameObject.activeSelf);
                play.Do("click SettingsClose");
                // Going back, the buttons return when the settings panel is halfway out, and then
                // play Enter.
                AtHalfwayOf(play, settings.Animator, () => lobby.MenuOpen, "buttons back from settings");
                Assert.True(State(lobby.ButtonAnimator).IsName("Enter"));
                Assert.True(play.Until(() => !UiBackground.Instance.Canvas.gameObject.activeSelf, 2f), "backdrop faded");

                play.Do("wait 1", "click Balls");
                UiAnimatedOpener balls = UiBallMenu.Instance.AnimatedOpener;
                AtHalfwayOf(play, lobby.ButtonAnimator, () => balls.Opening, "ball menu opening");
                Assert.True(play.Until(() => balls.IsOpen, 2f));
                play.Do("click BallMenuClose");
                AtHalfwayOf(play, balls.Animator, () => lobby.MenuOpen, "buttons back from balls");
                play.Do("wait 1");
                Assert.False(balls.IsOpen);
                // Single with a predicate needs exactly one Player root in the lobby scene, so
                // opening and closing submenus spawned no second ball.
                Assert.Single(SceneManager.GetSceneByName(Globals.SceneNames.Lobby).GetRootGameObjects(), go => go.CompareTag("Player"));
                play.NoErrors();
            }
        }

        // The lobby's lift keeps to its marks when its parent is moved and turned.
        [Fact]
        public void LiftUnderAMovedAndTurnedParentRunsBetweenItsMarks()
        {
            using (var play = new Play(2))
            {
                Assert.True(play.Until(() => Play.Lobby != null && Play.Lobby.Initialized));
                Transform root = GameObject.Find("LobbyLift").transform;
                // The lift's parent is moved and turned 90 degrees so its marks no longer line up
                // with the world axes.
                root.position = new Vector3(1f, 2f, 0f);
                root.rotation = Quaternion.Euler(0f, 90f, 0f);
                Transform lift = root.Find("Lift"), top = root.Find("Top"), bottom = root.Find("Bottom");
                float low = float.MaxValue, high = float.MinValue;
                // Over 180 frames the lift must stay on the vertical line through Top within 0.01,
                // and its lowest and highest points must fall within 0.05 of Bottom and Top.
                for (int i = 0; i < 180; i++)
                {
                    play.Do("frames 1");
                    low = Mathf.Min(low, lift.position.y);
                    high = Mathf.Max(high, lift.position.y);
                    Assert.True(Vector3.Distance(new Vector3(top.position.x, lift.position.y, top.position.z), lift.position) < 0.01f, "under its marks");
                }
                Assert.InRange(low, bottom.position.y - 0.05f, bottom.position.y + 0.05f);
                Assert.InRange(high, top.position.y - 0.05f, top.position.y + 0.05f);
                play.NoErrors();
            }
        }

        // Job 3 -----------------------------------------------------------------------------------

        [Fact]
        public void PlayClosesTheButtonsAndCurtainsReplacesLobbyWithTowerAndOpens()
        {
            using (var play = new Play(3))
            {
                play.ToLobbyMenu();
                LobbyController lobby = Play.Lobby;
                play.Do("click Play");
                // Checked on the same frame as the click: the buttons exit and the curtains start
                // closing at once.
                Assert.True(State(lobby.ButtonAnimator).IsName("Exit"));
                Assert.True(UiCurtains.Instance.Closing);
                Assert.True(play.Until(() => UiCurtains.Instance.IsClosed, 3f), "curtains closed");
                Assert.True(play.Until(() => Loaded(Globals.SceneNames.Level), 3f), "tower loaded");
                // By the time the level is loaded the lobby scene is gone and the level is the
                // active scene.
                Assert.False(Loaded(Globals.SceneNames.Lobby));
                Assert.Equal(Globals.SceneNames.Level, SceneManager.GetActiveScene().name);
                Assert.True(play.Until(() => UiCurtains.Instance.IsOpen, 5f), "curtains open " + play.Game.Show());
                play.NoErrors();
            }
        }

        [Fact]
        public void PlayIsIgnoredWhenClickedAgainOrWhileSwitchingToASubmenu()
        {
            using (var play = new Play(4))
            {
                play.ToLobbyMenu();
                // Play pressed while settings are opening is ignored: settings open, the curtains
                // stay open and never start closing.
                play.Do("click Settings", "click Play", "wait 1");
                Assert.True(UiSettings.Instance.IsOpen);
                Assert.True(UiCurtains.Instance.IsOpen);
                Assert.False(UiCurtains.Instance.Closing);

                play.Do("click SettingsClose", "wait 1");
                Assert.True(Play.Lobby.MenuOpen);
                int loads = 0;
                // Counts scene loads from here on, so the repeated Play clicks below must give
                // exactly one load.
                SceneLoader.Instance.OnLoad += sender => loads++;
                play.Do("click Play", "click Play", "frames 5", "click Play");
                Assert.True(play.Until(() => LevelManager.SceneInstance != null && LevelManager.SceneInstance.Started, 15f), "level start");
                play.Do("wait 2");
                Assert.Equal(1, loads);
                Assert.True(UiCurtains.Instance.IsOpen);
                play.NoErrors();
            }
        }

        // Job 10 ----------------------------------------------------------------------------------

        [Fact]
        public void LevelMenuStopsTheTowerClosesAtHalfwayOnCancelAndComesBackFromSubmenus()
        {
            using (var play = new Play(5))
            {
                play.ToLevel();
                UiLevel menu = UiLevel.SceneInstance;
                // Turning is allowed in play, stopped while the menu is open.
                Assert.True(Play.Tower.TurningAllowed);

                play.Do("click MenuButton");
                Assert.True(menu.MenuOpen);
                Assert.True(menu.MenuRootObject.activeSelf);
                Assert.False(Play.Tower.TurningAllowed);
                play.Do("wait 1", "key Cancel");
                // Turning resumes when the menu window is halfway through its exit, and the menu
                // root hides afterwards.
                AtHalfwayOf(play, LevelWindow.Animator, () => Play.Tower.TurningAllowed, "turning resumes");
                Assert.True(play.Until(() => !menu.MenuRootObject.activeSelf, 2f), "menu root hidden");
                Assert.False(menu.MenuOpen);

                play.Do("click MenuButton", "wait 1", "click LevelSettings");
                AtHalfwayOf(play, LevelWindow.Animator, () => UiSettings.Instance.Opening, "settings opening");
                Assert.True(play.Until(() => UiSettings.Instance.IsOpen, 2f));
                play.Do("click SettingsClose");
                // On closing settings the level menu starts reopening when settings are halfway
                // out.
                AtHalfwayOf(play, UiSettings.Instance.Animator, () => LevelWindow.Opening, "menu back from settings");

                play.Do("wait 1", "click LevelBalls");
                UiAnimatedOpener balls = UiBallMenu.Instance.AnimatedOpener;
                AtHalfwayOf(play, LevelWindow.Animator, () => balls.Opening, "ball menu opening");
                Assert.True(play.Until(() => balls.IsOpen, 2f));
                play.Do("click BallMenuClose");
                // Same hand-back from the ball menu, after which the menu is open again and the
                // tower still cannot turn.
                AtHalfwayOf(play, balls.Animator, () => LevelWindow.Opening, "menu back from balls");
                Assert.True(play.Until(() => LevelWindow.IsOpen, 2f));
                Assert.True(menu.MenuOpen);
                Assert.False(Play.Tower.TurningAllowed);

                // Resume is what closes the menu and lets the tower turn again.
                play.Do("click Resume");
                Assert.True(play.Until(() => Play.Tower.TurningAllowed, 2f));
                play.NoErrors();
            }
        }

        [Fact]
        public void CancelInASubmenuClosesOnlyTheSubmenuAndTheLevelMenuComesBack()
        {
            using (var play = new Play(6))
            {
                play.ToLevel();
                UiLevel menu = UiLevel.SceneInstance;
                UiAnimatedOpener balls = UiBallMenu.Instance.AnimatedOpener;
                play.Do("click MenuButton", "wait 1", "click LevelSettings");
                Assert.True(play.Until(() => UiSettings.Instance.IsOpen, 3f));
                // Cancel here closes only the settings panel; the level menu comes back open.
                play.Do("key Cancel");
                Assert.True(play.Until(() => LevelWindow.IsOpen, 3f), "menu back from settings");
                Assert.False(UiSettings.Instance.IsOpen);

                play.Do("wait 0.5", "click LevelBalls");
                Assert.True(play.Until(() => balls.IsOpen, 3f));
                // Same for the ball menu: Cancel returns to the level menu, not to play.
                play.Do("key Cancel");
                Assert.True(play.Until(() => LevelWindow.IsOpen, 3f), "menu back from balls");
                Assert.False(balls.IsOpen);

                // After settling, the menu is still open and turning still stopped.
                play.Do("wait 1");
                Assert.True(menu.MenuOpen);
                Assert.True(menu.MenuRootObject.activeSelf);
                Assert.False(Play.Tower.TurningAllowed);
                play.NoErrors();
            }
        }

        // Job 11 ----------------------------------------------------------------------------------

        [Fact]
        public void SettingsChangeWhatTheyNameAndAreSavedOnClose()
        {
            using (var play = new Play(7))
            {
                play.ToLobbyMenu();
                play.Do("click Settings");
                Assert.True(play.Until(() => UiSettings.Instance.IsOpen, 3f));
                // Before any change the mixer volume reads 0 dB.
                Assert.Equal(0f, MixerVolume(play));
                Bloom bloom = play.Game.Assets.Profile.GetSetting<Bloom>();

                play.Do("slide VolumeSlider 0.5", "frames 1");
                Assert.Equal(0.5f, Settings.Volume);
                // Volume 0.5 is checked against -6.0206 dB to three decimal places.
                Assert.Equal(-6.0206f, MixerVolume(play), 3);
                play.Do("click SoundToggle", "frames 1");
                Assert.False(Settings.SoundEnabled);
                // With sound off the mixer goes to -80 dB whatever the slider says.
                Assert.Equal(-80f, MixerVolume(play));

                play.Do("click HighQuality", "frames 1");
                Assert.Equal(Settings.QualityEnum.High, Settings.Quality);
                // High quality is level 2 with bloom on; Low is level 0 with bloom off.
                Assert.Equal(2, QualitySettings.GetQualityLevel());
                Assert.True(bloom.enabled.value);
                play.Do("click LowQuality", "frames 1");
                Assert.Equal(0, QualitySettings.GetQualityLevel());
                Assert.False(bloom.enabled.value);

                // The axis picked while sliding still moves the anchor once the joystick is chosen.
                play.Do("click LeftAxis", "click JoystickInput", "frames 1");
                Assert.Equal(Settings.TouchInputTypeEnum.Joystick, Settings.TouchInputType);
                Assert.Equal(Settings.JoystickAxisTypeEnum.Left, Settings.JoystickAxisType);
                // Choosing the left axis before the joystick still sets the anchor to 0.35.
                Assert.Equal(0.35f, Joystick.Anchor);
                play.Do("slide SensitivitySlider 1.5");
                Assert.Equal(1.5f, Settings.InputSensitivity);
                // Nothing is written to prefs while settings are open; the "Settings" key appears
                // only after close.
                Assert.False(PlayerPrefs.HasKey("Settings"));

                play.Do("click SettingsClose", "wait 1");
                Assert.True(PlayerPrefs.HasKey("Settings"));
                play.NoErrors();
            }
        }

        [Fact]
        public void LowestQualityTurnsOffVignetteNoiseFogAndAntialiasingAndHalvesNoiseSpeedUntilRaised()
        {
            using (var play = new Play(8))
            {
                play.ToLevel();
                Material noise = play.Game.Assets.NoiseMaterial;
                Vignette vignette = play.Game.Assets.Profile.GetSetting<Vignette>();
                GameObject cameraObject = GameObject.Find("MainCamera");
                PostProcessLayer layer = cameraObject.GetComponent<PostProcessLayer>();
                RenderTextureKeeper keeper = cameraObject.GetComponent<RenderTextureKeeper>();
                // The four camera behaviours for textured fog, all switched off at Lowest and back
                // on at Medium.
                Behaviour[] fog =
                {
                    cameraObject.GetComponent<TexturedFog>(), cameraObject.GetComponent<FogCycle>(),
                    cameraObject.GetComponent<RenderTextureToTexturedFog>(), keeper,
                };
                Assert.True(vignette.enabled.value);
                Assert.Equal(PostProcessLayer.Antialiasing.FastApproximateAntialiasing, layer.antialiasingMode);

                play.Do("click MenuButton", "wait 1", "click LevelSettings");
                Assert.True(play.Until(() => UiSettings.Instance.IsOpen, 3f));
                // The render-texture keeper stops rendering at once and switches itself off a frame later.
                play.Do("click LowestQuality");
                // Read on the click frame: rendering to texture has stopped but the keeper is
                // still enabled.
                Assert.False(keeper.RenderToTexture);
                Assert.True(keeper.enabled);
                play.Do("frames 5");
                Assert.Equal(0, QualitySettings.GetQualityLevel());
                Assert.False(vignette.enabled.value);
                // Lowest turns off the 4D noise and sets noise speed to 0.5.
                Assert.Equal(0f, noise.GetFloat("_Use4Dimensions"));
                Assert.Equal(0.5f, noise.GetFloat("_NoiseSpeed"));
                Assert.All(fog, b => Assert.False(b.enabled));
                Assert.False(layer.enabled);
                Assert.Equal(PostProcessLayer.Antialiasing.None, layer.antialiasingMode);
                Assert.False(cameraObject.GetComponent<Camera>().allowMSAA);

                // Medium puts back vignette, 4D noise, speed 1, fog, render texture,
                // post-processing, FXAA and MSAA.
                play.Do("click MediumQuality", "frames 5");
                Assert.Equal(1, QualitySettings.GetQualityLevel());
                Assert.True(vignette.enabled.value);
                Assert.Equal(1f, noise.GetFloat("_Use4Dimensions"));
                Assert.Equal(1f, noise.GetFloat("_NoiseSpeed"));
                Assert.All(fog, b => Assert.True(b.enabled));
                Assert.True(keeper.RenderToTexture);
                Assert.True(layer.enabled);
                Assert.Equal(PostProcessLayer.Antialiasing.FastApproximateAntialiasing, layer.antialiasingMode);
                Assert.True(cameraObject.GetComponent<Camera>().allowMSAA);

                // A second drop to Lowest shuts the render texture down again; the noise speed halves the default once.
                play.Do("click LowestQuality", "frames 5");
                Assert.All(fog, b => Assert.False(b.enabled));
                Assert.Equal(0.5f, noise.GetFloat("_NoiseSpeed"));

                // Saved at Lowest, the persistent scene loaded again: its new manager halves the default, not the already halved speed.
                play.Do("click SettingsClose", "wait 1");
                // The persistent scene is unloaded, given two frames, then loaded again
                // additively, so its manager starts anew from the saved Lowest setting.
                SceneManager.UnloadSceneAsync(Globals.SceneNames.PersistentObjects);
                play.Do("frames 2");
                SceneManager.LoadSceneAsync(Globals.SceneNames.PersistentObjects, LoadSceneMode.Additive);
                play.Do("frames 5");
                Assert.Equal(Settings.QualityEnum.Lowest, Settings.Quality);
                Assert.Equal(0.5f, noise.GetFloat("_NoiseSpeed"));
                play.NoErrors();
            }
        }
    }
}
