/*
 * Integration tests that run the game through frames and check its effects: tower and skybox
 * colours taken from the ColorSetsData.json palette, sky, sun, fog and ember values that follow
 * the descent, shared materials restored once the level scene unloads, the ball's glow, trails,
 * push and camera shake, chosen ball cosmetics, and landing pitches with unbroken music. Each test
 * opens a Play in a using block, advances it with Until, Do and DropFloors, and ends with
 * NoErrors. EveryFrame samples state in LateUpdate for values that only show mid-run, and
 * SavedAtLevel writes a temporary prefs file so a Play can start from a saved level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Impulse;
using Newtonsoft.Json;
using Pelrolor;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace Tests
{
    public class EffectsTests
    {
        /// <summary>Calls Each after every frame's updates, for watching values that only show mid-run.</summary>
        sealed class EveryFrame : MonoBehaviour
        {
            /// <summary>
            /// Must be set before the component's first LateUpdate, which calls it without a null
            /// check; Watch sets it straight after AddComponent.
            /// </summary>
            public Action Each;

            /// <summary>
            /// LateUpdate runs after every Update of the frame, so the callback sees that frame's
            /// settled positions, colours and playing states.
            /// </summary>
            void LateUpdate() { Each(); }

            /// <summary>
            /// The new GameObject goes into the active scene and dies with it; acrossScenes marks
            /// it DontDestroyOnLoad so the callback keeps running through level loads and unloads.
            /// </summary>
            public static EveryFrame Watch(Action each, bool acrossScenes = false)
            {
                EveryFrame watch = new GameObject("EveryFrame").AddComponent<EveryFrame>();
                watch.Each = each;
                if (acrossScenes)
                    DontDestroyOnLoad(watch.gameObject);
                return watch;
            }
        }

        /// <summary>
        /// Each of r, g, b and a must differ by strictly less than the tolerance: with the default
        /// 0.01, channels of 0.500 and 0.509 pass.
        /// </summary>
        static bool Near(Color a, Color b, float tolerance = 0.01f)
        {
            return Mathf.Abs(a.r - b.r) < tolerance && Mathf.Abs(a.g - b.g) < tolerance
                && Mathf.Abs(a.b - b.b) < tolerance && Mathf.Abs(a.a - b.a) < tolerance;
        }

        static void AssertNear(Color expected, Color actual, float tolerance = 0.01f)
        {
            // The message prints both colours, so a failure shows which channel drifted.
            Assert.True(Near(expected, actual, tolerance), "expected " + expected + ", got " + actual);
        }

        static void AssertNear(float expected, float actual, float tolerance = 0.01f)
        {
            // InRange is inclusive, so a difference of exactly the tolerance still passes.
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        /// <summary>
        /// Looked up by name on every read, so it returns the camera of whatever scenes are loaded
        /// at that moment.
        /// </summary>
        static GameObject MainCamera { get { return GameObject.Find("MainCamera"); } }

        [Fact]
        public void LookTakesItsPaletteFromTheDataFileAndFollowsTheDepth()
        {
            using (var play = new Play(3))
            {
                play.ToLevel();
                var assets = play.Game.Assets;
                // The expected palette comes from the JSON file under the test's base directory,
                // not from the game's own objects.
                var data = JsonConvert.DeserializeObject<ColorSetsData>(
                    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "ColorSetsData.json")));
                var sky = MainCamera.GetComponent<SkyboxCycle>();
                var fog = MainCamera.GetComponent<TexturedFog>();
                var sun = GameObject.Find("Sun").GetComponent<Light>();
                var embers = GameObject.Find("Embers").GetComponent<ParticleSystem>();
                // Waits until the colourer and the skybox cycle have both finished setting up; the
                // two extra frames run before any material is read.
                Assert.True(play.Until(() => Play.Find<Colorer>("Colorer").Initialized && sky.SetupDone));
                play.Do("frames 2");

                // Three different palette colours on the tower; one background preset on the skybox's own copy.
                var towerColors = assets.TowerMaterials.Select(m => m.color).ToList();
                // Each tower colour must be within 0.01 of some palette colour, and Distinct uses
                // exact Color equality, so the three materials hold three different colours.
                Assert.All(towerColors, c => Assert.Contains(data.TowerColors, p => Near(p, c)));
                Assert.Equal(3, towerColors.Distinct().Count());
                // Single throws if no preset, or more than one, has this primary start colour, so
                // the sky's start colour must pick out exactly one preset.
                var preset = data.BackgroundColors.Single(b => Near(b.PrimaryBackgroundColor.Start, sky.StartColor));
                AssertNear(preset.PrimaryBackgroundColor.End, sky.EndColor);
                AssertNear(preset.SecondaryBackgroundColor.End, sky.SecondaryEndColor);
                // The Skybox component uses the cycle's Material, which is a separate object from
                // the shared skybox asset.
                Assert.Same(sky.Material, MainCamera.GetComponent<Skybox>().material);
                Assert.NotSame(assets.SkyboxMaterial, sky.Material);
                // At the top, _Color2 holds the cycle's start colour and _Color1 the preset's
                // secondary start.
                AssertNear(sky.StartColor, sky.Material.GetColor("_Color2"));
                AssertNear(preset.SecondaryBackgroundColor.Start, sky.Material.GetColor("_Color1"));
                // Top-of-tower values are kept to show that each one moves the right way after the
                // descent.
                float topIntensity = sun.intensity, topFog = fog.DepthStart, topEmbers = embers.emission.rateOverTime.constant;
                Assert.Same(MainCamera.GetComponent<RenderTextureKeeper>().Output, assets.TexturedFogMaterial.GetTexture("_FogTexture"));
                var core = Play.Tower.GetComponentInChildren<RendererNoiseMaterial>();
                var block = new MaterialPropertyBlock();
                core.Renderer.GetPropertyBlock(block, core.MaterialIndex);
                // The noise matrix in the renderer's property block must equal the object's
                // local-to-world matrix exactly.
                Assert.Equal(core.transform.localToWorldMatrix, block.GetMatrix("_NoiseMatrix"));

                // Down at the finish the camera holds still; every cycle stands at the same depth.
                Assert.True(play.DropFloors(Play.Tower.FloorCount));
                play.Do("wait 0.5");
                // Each check below is a Lerp at this cycle percent: at p = 0.25 the sun is 1 -
                // 0.6·0.25 = 0.85, fog depth start is 8.75 and the ember rate is 6.5.
                float p = sky.CyclePercent;
                Assert.InRange(p, 0.1f, 0.5f);
                Color c1 = sky.Material.GetColor("_Color1"), c2 = sky.Material.GetColor("_Color2");
                AssertNear(Color.Lerp(sky.StartColor, sky.EndColor, p), c2);
                AssertNear(Mathf.Lerp(1f, 0.4f, p), sun.intensity);
                Assert.True(sun.intensity < topIntensity);
                AssertNear(Mathf.Lerp(10f, 5f, p), fog.DepthStart);
                Assert.True(fog.DepthStart < topFog);
                AssertNear(fog.DepthStart, assets.TexturedFogMaterial.GetFloat("_DepthStart"));
                // Ember rate gets a wider 0.05 tolerance than the other values.
                AssertNear(Mathf.Lerp(2f, 20f, p), embers.emission.rateOverTime.constant, 0.05f);
                Assert.True(embers.emission.rateOverTime.constant > topEmbers);
                // The expected ember colour mixes the two skybox colours and halves the
                // brightness, with alpha forced to 1.
                Color ember = ColorManipulator.ChangeBrightness(ColorManipulator.MixColors(c1, c2), 0.5f);
                ember.a = 1f;
                AssertNear(ember, embers.main.startColor.colorMax);
                // Color times float scales alpha as well, so alpha is put back: c1 (0.8, 0.4, 0.2,
                // 1) gives (0.6, 0.3, 0.15, 1).
                Color vignette = c1 * 0.75f;
                vignette.a = c1.a;
                AssertNear(vignette, assets.Profile.GetSetting<Vignette>().color.value);
                play.NoErrors();
            }
        }

        [Fact]
        public void ColorersPutTheSharedMaterialsBackWhenTheLevelIsUnloaded()
        {
            using (var play = new Play(3))
            {
                var assets = play.Game.Assets;
                // These colours are read before any level loads, as the shared assets hold them at
                // start.
                var editor = assets.TowerMaterials.Select(m => m.color).ToList();
                Color wind = assets.WindMaterial.color, vignette = assets.Profile.GetSetting<Vignette>().color.value;
                play.ToLevel();
                var colorer = Play.Find<Colorer>("Colorer");
                Assert.True(play.DropFloors(Play.Tower.FloorCount));
                Assert.NotEqual(editor, assets.TowerMaterials.Select(m => m.color).ToList());
                Assert.NotEqual(wind, assets.WindMaterial.color);
                Assert.NotEqual(vignette, assets.Profile.GetSetting<Vignette>().color.value);
                Assert.NotEqual(Color.white, assets.BallMaterial.GetColor("_EmissionColor"));

                // The level ends and its scene unloads: the next one has not coloured anything yet.
                Assert.True(play.Until(() => colorer == null, 20f));
                // List equality compares each Color exactly, so the restored values must be
                // bit-for-bit the ones read at start.
                Assert.Equal(editor, assets.TowerMaterials.Select(m => m.color).ToList());
                Assert.Equal(vignette, assets.Profile.GetSetting<Vignette>().color.value);
                Assert.Equal(Color.white, assets.BallMaterial.GetColor("_EmissionColor"));
                Assert.Equal(wind, assets.WindMaterial.color);
                // The spiral material's emission is not read at start; after unload it must be
                // white.
                Assert.Equal(Color.white, assets.SpiralMaterial.GetColor("_EmissionColor"));
                play.NoErrors();
            }
        }

        [Fact]
        public void BallGlowsTrailsAndPushesWhileTheCameraFollowsItDownAndShakes()
        {
            // Seed 3: the driver's path lands once on a floor while the heavy trail runs, which the push needs.
            using (var play = new Play(3))
            {
                play.ToLevel();
                var ball = Play.Ball;
                var glow = ball.GetComponent<BallSpeedGlow>();
                var wind = ball.GetComponent<BallWindEffect>();
                var root = GameObject.Find("CameraRoot").transform;
                var camera = MainCamera.transform;
                var impulses = GameObject.Find("Impulses").GetComponent<ImpulseEvents>();
                Assert.True(play.Until(() => glow.Initialized));
                // rise is the largest upward step of the camera root between two frames; it must
                // stay 0, so the camera only ever moves down or holds.
                float startY = root.position.y, lastY = startY, rise = 0f, brightest = 0f, shake = 0f;
                bool light = false, heavy = false, push = false, impulse = false;
                EveryFrame.Watch(() =>
                {
                    brightest = Mathf.Max(brightest, glow.Intensity);
                    light |= wind.LightTrailEffect.isPlaying;
                    heavy |= wind.HeavyTrailEffect.isPlaying;
                    // The push effect is detected by the name its instantiated clone gets.
                    push |= GameObject.Find("PushEffect(Clone)") != null;
                    // An impulse counts only on a frame where the event list is non-empty and the
                    // impulse material also reports at least one point.
                    impulse |= impulses.Impulses.Count > 0 && play.Game.Assets.ImpulseMaterial.GetInt("_PointsCount") > 0;
                    rise = Mathf.Max(rise, root.position.y - lastY);
                    lastY = root.position.y;
                    // The main camera's local offset from its parent is taken as the shake; any
                    // frame above 0.001 passes.
                    shake = Mathf.Max(shake, camera.localPosition.magnitude);
                });

                Assert.True(play.DropFloors(Play.Tower.FloorCount));
                play.Do("wait 1");
                // The glow must have reached at least 0.3 above its minimum and never above 1.
                Assert.InRange(brightest, glow.MinIntensity + 0.3f, 1f);
                AssertNear(glow.Color, play.Game.Assets.BallMaterial.GetColor("_EmissionColor"));
                // Each flag is set if its effect was seen on any frame of the run, not necessarily
                // at the same time.
                Assert.True(light && heavy && push && impulse, $"light {light} heavy {heavy} push {push} impulse {impulse}");
                Assert.Equal(0f, rise);
                Assert.True(shake > 0.001f);
                // Held 3 above the finish.
                AssertNear(Play.Tower.FinishFloorObject.transform.position.y + 3f, root.position.y, 0.001f);
                play.NoErrors();
            }
        }

        /// <summary>
        /// Resets the engine host, points prefs at a new temp file named with a GUID so runs never
        /// share a save, stores the level and saves; the returned path is handed to Play.
        /// </summary>
        static string SavedAtLevel(long level)
        {
            string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
            EngineHost.Reset();
            EngineHost.PrefsPath = prefs;
            // Level is stored as ObscuredInt64, so the plain long is cast before saving.
            GameManager.Level = (ObscuredInt64)level;
            GameManager.Save();
            return prefs;
        }

        [Fact]
        public void ChosenBallsBlinkFlapFlashAndWearTheirHeadband()
        {
            // Each predicate is a visible sign of that ball's animation, polled for up to 12
            // seconds after the level starts.
            var shows = new Dictionary<string, Func<Ball, bool>>
            {
                { "Clown", b => b.transform.Find("Model/RightEye").localScale.y < 0.06f * 0.75f },
                { "Angel", b => Quaternion.Angle(b.transform.Find("Wings").rotation, b.transform.Find("WingPoseRest").rotation) > 10f },
                { "Police", b => Near(b.transform.Find("Light").GetComponent<Light>().color, Color.red, 0.05f) },
                { "Hippie", b => b.transform.Find("Headband").localPosition.y > 0.16f },
            };
            foreach (var show in shows)
            {
                // A fresh Play per ball, each from its own save at level 7.
                using (var play = new Play(3, SavedAtLevel(7)))
                {
                    play.ToLobbyMenu();
                    play.Do("click Balls");
                    Assert.True(play.Until(() => UiBallMenu.Instance.AnimatedOpener.IsOpen, 3f));
                    play.Do("click " + show.Key, "click BallMenuClose");
                    Assert.True(play.Until(() => Play.Lobby.MenuOpen, 3f));
                    play.Do("click Play");
                    Assert.True(play.Until(() => LevelManager.SceneInstance != null && LevelManager.SceneInstance.Started, 15f));
                    // The spawned ball's name must begin with the chosen key, showing the
                    // selection carried into the level.
                    Assert.StartsWith(show.Key, Play.Ball.name);
                    Assert.True(play.Until(() => show.Value(Play.Ball), 12f), show.Key);
                    play.NoErrors();
                }
            }
        }

        [Fact]
        public void SoundsFollowLandingsFloorsAndTheFinishWhileTheMusicKeepsPlaying()
        {
            using (var play = new Play(3))
            {
                Assert.True(play.Until(() => GameObject.Find("Music") != null));
                var music = GameObject.Find("Music").GetComponents<AudioSource>();
                // silent counts the current run of frames with no music source playing,
                // longestSilence its maximum, and starts the tracks begun.
                int silent = 0, longestSilence = 0, starts = 0;
                AudioSource playing = null;
                float lastTime = 0f;
                EveryFrame.Watch(() =>
                {
                    AudioSource now = music.FirstOrDefault(m => m.isPlaying);
                    silent = now == null ? silent + 1 : 0;
                    longestSilence = Math.Max(longestSilence, silent);
                    // A start counts when a different source plays or the same one's time goes
                    // backwards: times 118.9 then 0.02 on one source add one; the first frame with
                    // music counts too, as playing starts null.
                    starts += now != null && (now != playing || now.time < lastTime) ? 1 : 0;
                    playing = now;
                    lastTime = now == null ? 0f : now.time;
                }, acrossScenes: true);
                play.ToLevel();

                // The spawn effect outlives its particles until its sound is over.
                GameObject effect = GameObject.Find("SpawnEffect(Clone)");
                AudioSource spawnSound = effect.GetComponent<AudioSource>();
                GameObject effectRoot = effect.transform.Find("EffectRoot").gameObject;
                Assert.True(play.Until(() => !effectRoot.activeSelf, 2f));
                Assert.True(effect != null && spawnSound.isPlaying);
                bool soundOver = false;
                // soundOver is updated only while the effect exists, so it holds the state from
                // the effect's last live frame.
                Assert.True(play.Until(() => { if (effect != null) soundOver = !spawnSound.isPlaying; return effect == null; }, 2f));
                Assert.True(soundOver);

                var sounds = Play.Ball.GetComponent<BallSounds>();
                var pitches = new List<float>();
                // On each ground touch exactly one light sound must be playing, else Single throws
                // inside the event; its pitch is recorded.
                Play.Ball.Physics.OnStartingTouchingGround += b => pitches.Add(sounds.LightSounds.Single(s => s.isPlaying).pitch);
                var towerSounds = Play.Tower.GetComponent<TowerSounds>();
                bool floorSound = false;
                EveryFrame.Watch(() => floorSound |= towerSounds.PlatformCompletedSound.isPlaying);
                Assert.True(play.DropFloors(Play.Tower.FloorCount));
                Assert.True(play.Until(() => towerSounds.CompleteSound.isPlaying, 3f));
                Assert.True(floorSound);
                // At least 8 landings with at least 3 distinct pitches, each within the min and
                // max pitch.
                Assert.True(pitches.Count >= 8 && pitches.Distinct().Count() >= 3, string.Join(" ", pitches));
                Assert.All(pitches, p => Assert.InRange(p, sounds.MinPitch, sounds.MaxPitch));
                // Consecutive landings may change pitch by at most MaxChange, with 0.001 slack for
                // float error.
                for (int i = 1; i < pitches.Count; i++)
                    Assert.InRange(Mathf.Abs(pitches[i] - pitches[i - 1]), 0f, sounds.MaxChange + 0.001f);

                // Past the end of the first track, on into the next level: the mixer sees a track
                // has ended on its next update and starts one at once.
                Assert.True(play.Until(() => starts >= 2, 45f));
                // The music may fall silent for at most one frame between tracks.
                Assert.InRange(longestSilence, 0, 1);
                play.NoErrors();
            }
        }
    }
}
