/*
 * Builds the game's scenes as live object graphs. Register hands one builder per scene name to
 * EngineHost. Each builder creates root objects, adds components, and fills their fields with
 * literal values, with one another, and with prefabs, materials and sounds from the shared Assets
 * instance. Static helpers make RectTransform UI objects, image-backed buttons with click
 * listeners, texts, input fields, sliders and panel animators. Within a builder, a component has
 * to exist before a button or slider can bind one of its methods, and objects meant to start
 * hidden are switched off only after their children and fields are set.
 */
using System.Collections.Generic;
using Cheats;
using Impulse;
using Pelrolor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The five scenes of shared/scenes.md, built as the engine would load them from scene files:
    /// objects, components and every editor filled value. Registered under Globals.SceneNames.
    /// </summary>
    public class Scenes
    {
        /// <summary>
        /// Shared source of prefabs, materials, sounds and effects for the instance builders; the
        /// static helpers never touch it.
        /// </summary>
        readonly Assets assets;

        public Scenes(Assets assets)
        {
            this.assets = assets;
        }

        public void Register()
        {
            EngineHost.RegisterScene(Globals.SceneNames.GameAssembler, BuildGameAssembler);
            EngineHost.RegisterScene(Globals.SceneNames.PersistentObjects, BuildPersistentObjects);
            EngineHost.RegisterScene(Globals.SceneNames.PersistentUi, BuildPersistentUi);
            EngineHost.RegisterScene(Globals.SceneNames.Lobby, BuildLobby);
            // The Level scene name is served by BuildTower.
            EngineHost.RegisterScene(Globals.SceneNames.Level, BuildTower);
        }

        // Helpers ------------------------------------------------------------------------------

        static GameObject Root(string name)
        {
            // With no parent, the object sits at the scene root.
            return new GameObject(name);
        }

        static GameObject Root(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            // With no parent, the local position is also the world position.
            go.transform.localPosition = position;
            return go;
        }

        static GameObject Child(string name, GameObject parent)
        {
            return Assets.Child(name, parent.transform);
        }

        static GameObject Child(string name, GameObject parent, Vector3 localPosition)
        {
            return Assets.Child(name, parent.transform, localPosition);
        }

        /// <summary>A UI element: a RectTransform at a position in its canvas, in pixels.</summary>
        static GameObject Ui(string name, GameObject parent, float x = 0f, float y = 0f)
        {
            // Passing RectTransform at creation makes the transform a RectTransform, which the
            // cast in Zone relies on.
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                // worldPositionStays false keeps the local values, so the x and y set next are
                // offsets from the parent. Canvas roots pass a null parent and stay at the scene
                // root.
                go.transform.SetParent(parent.transform, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>A root canvas for a UI panel.</summary>
        static GameObject UiRoot(string name)
        {
            GameObject go = Ui(name, null);
            // Every canvas root is put on the layer named UI.
            go.layer = LayerMask.NameToLayer("UI");
            go.AddComponent<Canvas>();
            return go;
        }

        static Button AddButton(GameObject go, UnityAction onClick)
        {
            Image image = go.AddComponent<Image>();
            // An existing Button is reused instead of adding a second one, and the new Image
            // becomes its target graphic.
            Button button = go.GetComponent<Button>();
            if (button == null)
            {
                button = go.AddComponent<Button>();
            }
            button.targetGraphic = image;
            // A null onClick adds no listener; SoundToggle uses this, and its handler is hooked up
            // through ToggleButton.OnToggle instead.
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        static Button MakeButton(string name, GameObject parent, UnityAction onClick, float x = 0f, float y = 0f)
        {
            return AddButton(Ui(name, parent, x, y), onClick);
        }

        static Text MakeText(string name, GameObject parent, float x = 0f, float y = 0f)
        {
            return Ui(name, parent, x, y).AddComponent<Text>();
        }

        static InputField MakeInput(string name, GameObject parent, float x = 0f, float y = 0f)
        {
            GameObject go = Ui(name, parent, x, y);
            go.AddComponent<Image>();
            return go.AddComponent<InputField>();
        }

        static Slider MakeSlider(string name, GameObject parent, UnityAction<float> onChange, float min, float max, float x, float y)
        {
            // minValue and maxValue bound the value the listener receives, for example 0 to 1 for
            // volume.
            Slider slider = Ui(name, parent, x, y).AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        static Image MakeImage(string name, GameObject parent, float x = 0f, float y = 0f)
        {
            return Ui(name, parent, x, y).AddComponent<Image>();
        }

        /// <summary>
        /// The animator of a sliding panel: a resting Hidden state (the controller's default), Enter
        /// and Exit of 0.5 s, Exit calling AeHalfway halfway through.
        /// </summary>
        static Animator AddPanelAnimator(GameObject go)
        {
            Animator animator = go.AddComponent<Animator>();
            animator.AddState("Hidden");
            animator.AddState("Enter");
            animator.AddState("Exit");
            animator.AddEvent("Exit", 0.5f, "AeHalfway");
            return animator;
        }

        static Camera AddCamera(GameObject go)
        {
            return go.AddComponent<Camera>();
        }

        // GameAssembler ------------------------------------------------------------------------

        void BuildGameAssembler()
        {
            // This scene holds a single object carrying GameAssembler.
            Root("GameAssembler").AddComponent<GameAssembler>();
        }

        // PersistentObjects --------------------------------------------------------------------

        void BuildPersistentObjects()
        {
            Root("SceneLoader").AddComponent<SceneLoader>();

            GameObject transition = Root("SceneTransition");
            GameObject transitionCamera = Child("TransitionCamera", transition);
            // The camera lives on a child so that switching the child off leaves
            // SceneTransitionCamera active while its camera does not render until the child is
            // turned on again.
            SceneTransitionCamera sceneTransition = transition.AddComponent<SceneTransitionCamera>();
            sceneTransition.Camera = AddCamera(transitionCamera);
            transitionCamera.SetActive(false);

            GameObject ads = Root("Ads");
            // All three ad components share the Ads object. The same AdsPlacement instance is both
            // a component there and the only entry of the manager's AdsPlacements list.
            MonetizationInitializer initializer = ads.AddComponent<MonetizationInitializer>();
            initializer.GooglePlayStoreGameId = "1234567";
            initializer.AppleAppStoreGameId = "1234567";
            initializer.TestMode = true;
            AdsPlacement placement = ads.AddComponent<AdsPlacement>();
            placement.PlacementId = Globals.AdPlacementNames.Video;
            placement.RequestsToWaitForAd = 1;
            placement.RequestRepeatDelay = 0.25f;
            MonetizationManager monetization = ads.AddComponent<MonetizationManager>();
            monetization.AdInterval = 300;
            monetization.AdsPlacements = new List<AdsPlacement> { placement };

            BallsDataManager balls = Root("BallsData").AddComponent<BallsDataManager>();
            // Default balls start unlocked at required level 0; progress balls start locked with
            // required levels 2, 4 and 6. BuildBallMenu makes one selection item per name used
            // here, with the matching category, so these strings and those must stay in step.
            balls.DefaultBallsData = new List<BallData>
            {
                new BallData { Prefab = assets.Basic, Name = "Basic", RequiredLevel = 0, Unlocked = true },
                new BallData { Prefab = assets.Clown, Name = "Clown", RequiredLevel = 0, Unlocked = true },
            };
            balls.ProgressBallsData = new List<BallData>
            {
                new BallData { Prefab = assets.Angel, Name = "Angel", RequiredLevel = 2, Unlocked = false },
                new BallData { Prefab = assets.Police, Name = "Police", RequiredLevel = 4, Unlocked = false },
                new BallData { Prefab = assets.Hippie, Name = "Hippie", RequiredLevel = 6, Unlocked = false },
            };

            SettingsManager settings = Root("Settings").AddComponent<SettingsManager>();
            settings.AudioMixer = assets.Mixer;
            settings.PostProcessingProfile = assets.Profile;
            settings.NoiseMaterial = assets.NoiseMaterial;

            GameObject music = Root("Music");
            MusicMixer mixer = music.AddComponent<MusicMixer>();
            // Each AddSound call puts another AudioSource on the Music object, so the mixer gets
            // two tracks on one object.
            mixer.MusicList = new List<AudioSource>
            {
                Assets.AddSound(music, assets.Music1),
                Assets.AddSound(music, assets.Music2),
            };

            Root("GameManager").AddComponent<GameManagerBehaviour>();
        }

        // PersistentUi -------------------------------------------------------------------------

        void BuildPersistentUi()
        {
            // Each call makes a separate root with its own Canvas through UiRoot.
            BuildCurtains();
            BuildBackground();
            BuildSettingsMenu();
            BuildBallMenu();
            BuildFps();
            BuildTesting();
        }

        void BuildCurtains()
        {
            GameObject curtainsObject = UiRoot("Curtains");
            UiCurtains curtains = curtainsObject.AddComponent<UiCurtains>();
            // The CanvasGroup sits on the root beside UiCurtains, while the two fill images are
            // its children.
            curtains.CanvasGroup = curtainsObject.AddComponent<CanvasGroup>();
            // Open to start with (UiCurtains.Awake): both fills empty and hidden.
            curtains.Closer = MakeImage("Closer", curtainsObject);
            curtains.Opener = MakeImage("Opener", curtainsObject);
            foreach (Image image in new[] { curtains.Closer, curtains.Opener })
            {
                image.fillAmount = 0f;
                image.gameObject.SetActive(false);
            }
        }

        void BuildBackground()
        {
            GameObject backgroundObject = UiRoot("Background");
            UiBackground background = backgroundObject.AddComponent<UiBackground>();
            // UiBackground stays on the active root, while its child canvas starts fully
            // transparent and is switched off below.
            GameObject canvasObject = Ui("BackgroundCanvas", backgroundObject);
            background.Canvas = canvasObject.AddComponent<Canvas>();
            background.CanvasGroup = canvasObject.AddComponent<CanvasGroup>();
            background.CanvasGroup.alpha = 0f;
            MakeImage("BackgroundImage", canvasObject);
            canvasObject.SetActive(false);
        }

        void BuildSettingsMenu()
        {
            GameObject menu = UiRoot("SettingsMenu");
            UiSettings settings = menu.AddComponent<UiSettings>();
            // The animator and the event helpers sit on the same object as UiSettings.
            settings.Animator = AddPanelAnimator(menu);
            settings.AnimationEvents = menu.AddComponent<AnimationEventHelpers>();

            // The listeners are UiSettings methods, so that component is added first. Volume runs
            // from 0 to 1 and sensitivity between the Settings limits. The two sliders sit at the
            // top (y 400) and bottom (y -400) of the menu.
            settings.VolumeSlider = MakeSlider("VolumeSlider", menu, settings.SliderVolumeChange, 0f, 1f, 0f, 400f);
            settings.InputSensitivitySlider = MakeSlider("SensitivitySlider", menu, settings.SliderSensitivityChange,
                Settings.MinInputSensitivity, Settings.MaxInputSensitivity, 0f, -400f);

            // The sound toggle gets a Button with no click listener. UiSettings is hooked up
            // instead through the ToggleButton's OnToggle event built below.
            GameObject soundToggle = Ui("SoundToggle", menu, 0f, 300f);
            AddButton(soundToggle, null);
            ToggleButton toggle = soundToggle.AddComponent<ToggleButton>();
            toggle.OnText = "Sound on";
            toggle.OffText = "Sound off";
            toggle.Text = MakeText("SoundToggleText", soundToggle);
            toggle.OnToggle = new UnityBoolEvent();
            toggle.OnToggle.AddListener(settings.ToggleButtonSound);
            settings.SoundToggle = toggle;

            // Quality buttons form a row at y 150, 200 pixels apart from x -300 to 300. The marker
            // starts at x 100, on MediumQuality.
            settings.LowestQualityButtonTransform = MakeButton("LowestQuality", menu, settings.ButtonLowestQuality, -300f, 150f).transform;
            settings.LowQualityButtonTransform = MakeButton("LowQuality", menu, settings.ButtonLowQuality, -100f, 150f).transform;
            settings.MediumQualityButtonTransform = MakeButton("MediumQuality", menu, settings.ButtonMediumQuality, 100f, 150f).transform;
            settings.HighQualityButtonTransform = MakeButton("HighQuality", menu, settings.ButtonHighQuality, 300f, 150f).transform;
            settings.QualityMarkerTransform = MakeImage("QualityMarker", menu, 100f, 150f).transform;

            // Input type buttons sit at x -150 and 150 on y 0, and the marker starts on
            // SlideSpeedInput.
            settings.SlideSpeedButtonTransform = MakeButton("SlideSpeedInput", menu, settings.ButtonSlideSpeedInput, -150f, 0f).transform;
            settings.JoystickButtonTransform = MakeButton("JoystickInput", menu, settings.ButtonJoystickInput, 150f, 0f).transform;
            settings.InputTypeMarkerTransform = MakeImage("InputTypeMarker", menu, -150f, 0f).transform;

            // Axis buttons sit at x -200, 0 and 200 on y -150, and the marker starts on
            // MiddleAxis.
            settings.LeftJoystickAxisButtonTransform = MakeButton("LeftAxis", menu, settings.ButtonLeftJoystickAxis, -200f, -150f).transform;
            settings.MiddleJoystickAxisButtonTransform = MakeButton("MiddleAxis", menu, settings.ButtonMiddleJoystickAxis, 0f, -150f).transform;
            settings.RightJoystickAxisButtonTransform = MakeButton("RightAxis", menu, settings.ButtonRightJoystickAxis, 200f, -150f).transform;
            settings.JoystickAxisMarkerTransform = MakeImage("AxisMarker", menu, 0f, -150f).transform;

            // The close button is not stored; its only link is the ButtonClose listener.
            MakeButton("SettingsClose", menu, settings.ButtonClose, 0f, -550f);
        }

        void BuildBallMenu()
        {
            GameObject menuObject = UiRoot("BallMenu");
            UiBallMenu menu = menuObject.AddComponent<UiBallMenu>();

            // All menu content lives under this child canvas, which is switched off at the end,
            // while UiBallMenu stays on the active root.
            GameObject canvasObject = Ui("BallMenuCanvas", menuObject);
            menu.Canvas = canvasObject.AddComponent<Canvas>();
            UiAnimatedOpener opener = canvasObject.AddComponent<UiAnimatedOpener>();
            opener.Animator = AddPanelAnimator(canvasObject);
            opener.AnimationEvents = canvasObject.AddComponent<AnimationEventHelpers>();
            menu.AnimatedOpener = opener;

            // Group buttons run along y 500 at x -300, 0 and 300. GroupMarker starts on AllBalls
            // at x -300.
            menu.AllButtonTransform = MakeButton("AllBalls", canvasObject, menu.ButtonSelectAll, -300f, 500f).transform;
            menu.DefaultButtonTransform = MakeButton("DefaultBalls", canvasObject, menu.ButtonSelectDefault, 0f, 500f).transform;
            // ProgressBalls is the only group button kept as a Button as well as a transform.
            menu.ProgressButton = MakeButton("ProgressBalls", canvasObject, menu.ButtonSelectProgress, 300f, 500f);
            menu.ProgressButtonTransform = menu.ProgressButton.transform;
            MakeButton("BallMenuClose", canvasObject, menu.ButtonClose, 0f, -550f);

            menu.GroupSelectionMarker = MakeImage("GroupMarker", canvasObject, -300f, 500f).transform;
            // The specific marker starts hidden, at the canvas origin.
            menu.SpecificSelectionMarker = MakeImage("SpecificMarker", canvasObject).transform;
            menu.SpecificSelectionMarker.gameObject.SetActive(false);

            // Item x values are relative to their container. The default container sits at y 250
            // with two items at ±150; the progress container sits at y -50 with three items 300
            // apart.
            GameObject defaults = Ui("DefaultContainer", canvasObject, 0f, 250f);
            MakeBallItem(defaults, "Basic", BallsDataManager.SelectionEnum.Default, -150f);
            MakeBallItem(defaults, "Clown", BallsDataManager.SelectionEnum.Default, 150f);
            menu.DefaultContainer = defaults.transform;

            GameObject progress = Ui("ProgressContainer", canvasObject, 0f, -50f);
            MakeBallItem(progress, "Angel", BallsDataManager.SelectionEnum.Progress, -300f);
            MakeBallItem(progress, "Police", BallsDataManager.SelectionEnum.Progress, 0f);
            MakeBallItem(progress, "Hippie", BallsDataManager.SelectionEnum.Progress, 300f);
            menu.ProgressContainer = progress.transform;

            canvasObject.SetActive(false);
        }

        static void MakeBallItem(GameObject container, string ballName, BallsDataManager.SelectionEnum category, float x)
        {
            // The ball name becomes both the object's name and the item's BallName.
            GameObject itemObject = Ui(ballName, container, x, 0f);
            UiBallSelectionItem item = itemObject.AddComponent<UiBallSelectionItem>();
            item.Category = category;
            item.BallName = ballName;
            // The item component exists before AddButton, so its ButtonSelect can be bound. The
            // item's own transform doubles as its marker position.
            item.Button = AddButton(itemObject, item.ButtonSelect);
            item.MarkerPositionTransform = itemObject.transform;
            // The level label is a TextMeshProUGUI 80 pixels below the item.
            item.LevelText = Ui("LevelText", itemObject, 0f, -80f).AddComponent<TextMeshProUGUI>();
        }

        void BuildFps()
        {
            GameObject fpsObject = UiRoot("Fps");
            UiFps fps = fpsObject.AddComponent<UiFps>();
            GameObject canvasObject = Ui("FpsCanvas", fpsObject);
            // UiFps gets the child canvas and a text near the top left at (-200, 1100).
            fps.Canvas = canvasObject.AddComponent<Canvas>();
            fps.Text = MakeText("FpsText", canvasObject, -200f, 1100f);
            fps.StartVisible = false;
        }

        void BuildTesting()
        {
            GameObject testingObject = UiRoot("Testing");
            UiTesting testing = testingObject.AddComponent<UiTesting>();
            // The switch button sits on the root, outside Options, so it stays usable after
            // Options is switched off at the end.
            testing.SwitchButton = MakeButton("TestingSwitch", testingObject, testing.ButtonSwitch, 250f, 1150f);
            GameObject options = Ui("TestingOptions", testingObject);
            testing.Options = options;

            // Panels stack down the Options object 150 pixels apart, from y 600 to -150, with the
            // ad panel 200 below that. Most put a text at the left, an input in the centre and a
            // set button at the right.
            GameObject levelPanel = Ui("LevelCheat", options, 0f, 600f);
            LevelCheat levelCheat = levelPanel.AddComponent<LevelCheat>();
            levelCheat.Text = MakeText("LevelText", levelPanel, -200f);
            levelCheat.Input = MakeInput("LevelInput", levelPanel);
            MakeButton("LevelSet", levelPanel, levelCheat.ButtonSet, 200f);

            GameObject resolutionPanel = Ui("ResolutionCheck", options, 0f, 450f);
            ResolutionCheck resolution = resolutionPanel.AddComponent<ResolutionCheck>();
            resolution.Text = MakeText("ResolutionText", resolutionPanel, -250f);
            // The resolution panel needs two inputs, so its row spreads wider: text at -250, width
            // at -50, height at 100 and the button at 250.
            resolution.WidthInput = MakeInput("WidthInput", resolutionPanel, -50f);
            resolution.HeightInput = MakeInput("HeightInput", resolutionPanel, 100f);
            MakeButton("ResolutionSet", resolutionPanel, resolution.ButtonSetResolution, 250f);

            GameObject fpsPanel = Ui("TargetFpsCheck", options, 0f, 300f);
            TargetFpsCheck targetFps = fpsPanel.AddComponent<TargetFpsCheck>();
            targetFps.Text = MakeText("TargetFpsText", fpsPanel, -200f);
            targetFps.Input = MakeInput("FpsInput", fpsPanel);
            MakeButton("FpsSet", fpsPanel, targetFps.ButtonSet, 200f);

            GameObject turnPanel = Ui("TurnInputCheck", options, 0f, 150f);
            TurnInputCheck turnInput = turnPanel.AddComponent<TurnInputCheck>();
            turnInput.Text = MakeText("TurnSpeedText", turnPanel, -200f);
            turnInput.SpeedInput = MakeInput("TurnSpeedInput", turnPanel);
            MakeButton("TurnSpeedSet", turnPanel, turnInput.ButtonSetSpeed, 200f);

            GameObject showFpsPanel = Ui("ShowFps", options, 0f, 0f);
            ShowFps showFps = showFpsPanel.AddComponent<ShowFps>();
            showFps.Text = MakeText("ShowFpsText", showFpsPanel, -200f);
            MakeButton("ShowFpsSwitch", showFpsPanel, showFps.ButtonSwitch, 200f);

            GameObject savePanel = Ui("SaveCheck", options, 0f, -150f);
            SaveCheck save = savePanel.AddComponent<SaveCheck>();
            // SaveCheck has only Save and Load buttons, at x -150 and 150.
            MakeButton("SaveButton", savePanel, save.ButtonSave, -150f);
            MakeButton("LoadButton", savePanel, save.ButtonLoad, 150f);

            GameObject adPanel = Ui("AdTest", options, 0f, -350f);
            AdTest adTest = adPanel.AddComponent<AdTest>();
            // AdTest has no button, only three texts stacked 60 pixels apart.
            adTest.GameTimeText = MakeText("GameTimeText", adPanel, 0f, 60f);
            adTest.SupportedText = MakeText("SupportedText", adPanel, 0f, 0f);
            adTest.AdText = MakeText("AdText", adPanel, 0f, -60f);

            options.SetActive(false);
        }

        // Lobby --------------------------------------------------------------------------------

        void BuildLobby()
        {
            // The lobby and the tower scene each start with their own LevelAssembler object.
            Root("LevelAssembler").AddComponent<LevelAssembler>();

            // The lobby camera sits 2 up and 6 back, is pitched 10 degrees down, and carries the
            // MainCamera tag and a Fog with depth start 5 and distance 15.
            GameObject cameraObject = Root("LobbyCamera", new Vector3(0f, 2f, -6f));
            cameraObject.transform.localRotation = Quaternion.Euler(10f, 0f, 0f);
            cameraObject.tag = "MainCamera";
            AddCamera(cameraObject);
            Fog fog = cameraObject.AddComponent<Fog>();
            fog.Material = assets.FogMaterial;
            fog.Color = new Color(0.1f, 0.1f, 0.2f, 1f);
            fog.DepthStart = 5f;
            fog.DepthDistance = 15f;
            Animator cameraAnimator = cameraObject.AddComponent<Animator>();
            cameraAnimator.AddState("Logo");
            cameraAnimator.AddState("Menu");
            cameraAnimator.AddBoolRule("InLogo", false, "Menu");
            cameraAnimator.AddBehaviour("Menu", ScriptableObject.CreateInstance<LobbyCameraMenuStateBehaviour>());

            GameObject tapPanel = UiRoot("TapPanel");
            MakeText("TapText", tapPanel, 0f, -600f).text = "Tap to start";

            GameObject buttonPanel = UiRoot("ButtonPanel");
            // The button panel's animator is kept for LobbyController further down.
            Animator buttonAnimator = AddPanelAnimator(buttonPanel);
            buttonPanel.AddComponent<AnimationEventHelpers>();

            GameObject lobbyObject = Root("Lobby");
            LobbyController lobby = lobbyObject.AddComponent<LobbyController>();
            // The ball generator and spawner share the Lobby object with LobbyController, and the
            // spawner gets the same settings as in the tower scene. Balls spawn from a point 1
            // above the Lobby object.
            BallGenerator generator = lobbyObject.AddComponent<BallGenerator>();
            BallSpawner spawner = lobbyObject.AddComponent<BallSpawner>();
            spawner.BallSpawnDelay = 0.1f;
            spawner.StartBounceForce = 1f;
            spawner.SpawnEffectPrefab = assets.SpawnEffect;
            GameObject ballSpawn = Child("BallSpawn", lobbyObject, new Vector3(0f, 1f, 0f));

            // These buttons bind LobbyController methods, so the controller must already exist at
            // this point.
            MakeButton("Play", buttonPanel, lobby.ButtonPlay, 0f, -300f);
            MakeButton("Settings", buttonPanel, lobby.ButtonSettings, -250f, -550f);
            MakeButton("Balls", buttonPanel, lobby.ButtonBallMenu, 250f, -550f);

            GameObject impulses = Root("Impulses");
            // The impulse chain runs from registration to events to material helper to the shared
            // impulse material. The tower scene repeats it with GameRegistration.
            LobbyRegistration registration = impulses.AddComponent<LobbyRegistration>();
            ImpulseEvents impulseEvents = impulses.AddComponent<ImpulseEvents>();
            ImpulseMaterialHelper impulseHelper = impulses.AddComponent<ImpulseMaterialHelper>();
            impulseHelper.Material = assets.ImpulseMaterial;
            impulseEvents.ImpulseMaterialHelper = impulseHelper;
            registration.ImpulseEvents = impulseEvents;

            lobby.CameraAnimator = cameraAnimator;
            lobby.TapPanel = tapPanel;
            lobby.ButtonPanel = buttonPanel;
            lobby.ButtonAnimator = buttonAnimator;
            lobby.BallSpawn = ballSpawn.transform;
            lobby.BallGenerator = generator;
            lobby.BallSpawner = spawner;
            lobby.ImpulseRegistration = registration;

            GameObject floor = Root("LobbyFloor");
            BoxCollider floorBox = floor.AddComponent<BoxCollider>();
            // A box 4 wide and 0.1 thick, centred at y -0.05, puts the floor's top face at y 0 and
            // its edges at x ±2.
            floorBox.size = new Vector3(4f, 0.1f, 4f);
            floorBox.center = new Vector3(0f, -0.05f, 0f);
            Assets.AddRenderer(floor, assets.FloorMaterial);

            // The lift moves its own rigidbody between two fixed marks, so the marks stay put beside
            // it under the same parent.
            GameObject liftRoot = Root("LobbyLift");
            // The lift starts at Bottom (x 2.6, y -0.5), one unit below Top. Its 0.8-wide box
            // spans x 2.2 to 3.0, leaving a 0.2 gap past the floor's edge at x 2.
            GameObject liftObject = Child("Lift", liftRoot, new Vector3(2.6f, -0.5f, 0f));
            Lift lift = liftObject.AddComponent<Lift>();
            // Kinematic, so forces and collisions do not move it.
            liftObject.AddComponent<Rigidbody>().isKinematic = true;
            liftObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.1f, 0.8f);
            Assets.AddRenderer(liftObject, assets.FloorMaterial);
            lift.Top = Child("Top", liftRoot, new Vector3(2.6f, 0.5f, 0f)).transform;
            lift.Bottom = Child("Bottom", liftRoot, new Vector3(2.6f, -0.5f, 0f)).transform;
            lift.Direction = Lift.DirectionEnum.Up;

            GameObject testerObject = Root("ImpulseTester");
            // The tester has its own ImpulseMaterialHelper, fed the same impulse material as the
            // chain above.
            ImpulseTester tester = testerObject.AddComponent<ImpulseTester>();
            ImpulseMaterialHelper testerHelper = testerObject.AddComponent<ImpulseMaterialHelper>();
            testerHelper.Material = assets.ImpulseMaterial;
            tester.ImpulseMaterialHelper = testerHelper;
        }

        // Tower --------------------------------------------------------------------------------

        void BuildTower()
        {
            Root("LevelAssembler").AddComponent<LevelAssembler>();

            GameObject towerObject = Root("Tower");
            Tower tower = towerObject.AddComponent<Tower>();
            // Every tower component shares this object, and its rigidbody is kinematic so physics
            // does not move the tower.
            towerObject.AddComponent<Rigidbody>().isKinematic = true;
            TowerGenerator generator = towerObject.AddComponent<TowerGenerator>();
            FloorDestroyer destroyer = towerObject.AddComponent<FloorDestroyer>();
            TowerSounds towerSounds = towerObject.AddComponent<TowerSounds>();
            towerObject.AddComponent<TowerVisibilityCuller>();
            tower.FloorDestroyer = destroyer;
            generator.Platform1 = assets.Platform1;
            generator.Platform2 = assets.Platform2;
            generator.Platform3 = assets.Platform3;
            generator.Platform4 = assets.Platform4;
            generator.KillPlatform1 = assets.KillPlatform1;
            generator.KillPlatform2 = assets.KillPlatform2;
            generator.KillPlatform3 = assets.KillPlatform3;
            generator.KillPlatform4 = assets.KillPlatform4;
            generator.RoundPlatform = assets.RoundPlatform;
            generator.Bar = assets.Bar;
            generator.Core = assets.Core;
            generator.Floor = assets.Floor;
            generator.Tower = tower;
            // new List copies the asset list, so the generator and Colorer each hold their own
            // list of the same materials.
            generator.MaterialChoices = new List<Material>(assets.TowerMaterials);
            // Both tower sounds are AudioSources on the tower object itself.
            towerSounds.PlatformCompletedSound = Assets.AddSound(towerObject, assets.FloorComplete);
            towerSounds.CompleteSound = Assets.AddSound(towerObject, assets.LevelComplete);

            GameObject levelObject = Root("LevelManager");
            LevelManager levelManager = levelObject.AddComponent<LevelManager>();
            // The generator and spawner sit on the LevelManager object, and the spawner is set up
            // as in the lobby.
            levelManager.BallGenerator = levelObject.AddComponent<BallGenerator>();
            BallSpawner spawner = levelObject.AddComponent<BallSpawner>();
            spawner.BallSpawnDelay = 0.1f;
            spawner.StartBounceForce = 1f;
            spawner.SpawnEffectPrefab = assets.SpawnEffect;
            levelManager.BallSpawner = spawner;
            levelManager.LevelCompleteEffectPrefab = assets.LevelCompleteEffect;

            GameObject cameraRoot = Root("CameraRoot");
            // The root carries the FollowingCameraRoot tag and CameraFollow, and the main camera
            // is built as its child.
            cameraRoot.tag = "FollowingCameraRoot";
            CameraFollow follow = cameraRoot.AddComponent<CameraFollow>();
            follow.Offset = new Vector3(0f, 2.5f, -5f);
            // As high as the offset: the camera keeps 2.5 above a falling ball and stays put while it rises.
            follow.MaxHeightDifference = 2.5f;
            follow.OffsetFromFinish = 3f;
            // EmberParticleCycle and SkyboxCycle are looked up on the returned camera below, so
            // BuildMainCamera has to add them. If either were missing, GetComponent would return
            // null and the assignment after it would throw.
            Camera mainCamera = BuildMainCamera(cameraRoot);

            GameObject embersObject = Root("Embers", new Vector3(0f, -5f, 0f));
            // The embers sit 5 below the origin, and the same particle system is handed to
            // EmberParticleCycle and to Colorer.
            ParticleSystem embers = Assets.AddParticles(embersObject, assets.EffectMaterial, 5f, true, true, ParticleSystemStopAction.None);
            EmberParticleCycle emberCycle = mainCamera.GetComponent<EmberParticleCycle>();
            emberCycle.ParticleSystem = embers;

            GameObject sun = Root("Sun", new Vector3(0f, 10f, 0f));
            // The sun's initial yaw of -30 equals StartAngle. The cycle runs to 150 while dimming
            // intensity from 1 to 0.4 and shadow strength from 1 to 0.5.
            sun.transform.localRotation = Quaternion.Euler(50f, -30f, 0f);
            Light sunLight = sun.AddComponent<Light>();
            sunLight.intensity = 1f;
            sunLight.shadowStrength = 1f;
            LightCycle lightCycle = sun.AddComponent<LightCycle>();
            lightCycle.Camera = mainCamera;
            lightCycle.Light = sunLight;
            lightCycle.StartAngle = -30f;
            lightCycle.EndAngle = 150f;
            lightCycle.StartIntensity = 1f;
            lightCycle.EndIntensity = 0.4f;
            lightCycle.StartShadowStrength = 1f;
            lightCycle.EndShadowStrength = 0.5f;

            Colorer colorer = Root("Colorer").AddComponent<Colorer>();
            // Colorer gets the skybox cycle, embers, post-processing profile and a further copy of
            // the tower materials.
            colorer.SkyboxCycle = mainCamera.GetComponent<SkyboxCycle>();
            colorer.BallMaterial = assets.BallMaterial;
            colorer.ImpulseMaterial = assets.ImpulseMaterial;
            colorer.EmberParticles = embers;
            colorer.PostProcessingProfile = assets.Profile;
            colorer.TowerMaterials = new List<Material>(assets.TowerMaterials);

            // Each of these builds its own canvas root.
            BuildLevelUi();
            BuildLevelText();
            BuildNewBalls();
            BuildJoystickAxis();

            GameObject impulses = Root("Impulses");
            GameRegistration registration = impulses.AddComponent<GameRegistration>();
            ImpulseEvents impulseEvents = impulses.AddComponent<ImpulseEvents>();
            ImpulseMaterialHelper impulseHelper = impulses.AddComponent<ImpulseMaterialHelper>();
            impulseHelper.Material = assets.ImpulseMaterial;
            impulseEvents.ImpulseMaterialHelper = impulseHelper;
            registration.ImpulseEvents = impulseEvents;

            GameObject rubble = Root("Rubble");
            rubble.AddComponent<RubbleParticleBehaviour>().ParticleSystem =
                Assets.AddParticles(rubble, assets.EffectMaterial, 1f, false, false, ParticleSystemStopAction.None);

            // This is the same noise material that SettingsManager holds in the persistent scene.
            Root("Noise").AddComponent<NoiseMaterialHelper>().Material = assets.NoiseMaterial;
        }

        Camera BuildMainCamera(GameObject cameraRoot)
        {
            // The pitch set below is atan(2.5 / 5), about 26.57 degrees, rounded to 26.5.
            GameObject cameraObject = Child("MainCamera", cameraRoot);
            // Looks at the followed ball from CameraFollow's offset (2.5 up, 5 back).
            cameraObject.transform.localRotation = Quaternion.Euler(26.5f, 0f, 0f);
            cameraObject.tag = "MainCamera";
            Camera camera = AddCamera(cameraObject);
            cameraObject.AddComponent<Skybox>().material = assets.SkyboxMaterial;
            // The shaker and the HandheldCameraShake that references it share the camera object.
            EZCameraShake.CameraShaker shaker = cameraObject.AddComponent<EZCameraShake.CameraShaker>();
            cameraObject.AddComponent<HandheldCameraShake>().CameraShaker = shaker;

            SkyboxCycle skyboxCycle = cameraObject.AddComponent<SkyboxCycle>();
            skyboxCycle.Camera = camera;
            // The Skybox fetched here is the one added a few lines up, so that line must stay
            // before this one.
            skyboxCycle.Skybox = cameraObject.GetComponent<Skybox>();

            TexturedFog texturedFog = cameraObject.AddComponent<TexturedFog>();
            // The fog reads depth from this same camera. It starts at depth 10 over a distance of
            // 20, the values FogCycle starts from; the cycle halves both, to 5 and 10.
            texturedFog.DepthTextureCamera = camera;
            texturedFog.Material = assets.TexturedFogMaterial;
            texturedFog.DepthStart = 10f;
            texturedFog.DepthDistance = 20f;

            FogCycle fogCycle = cameraObject.AddComponent<FogCycle>();
            fogCycle.Camera = camera;
            fogCycle.Fog = texturedFog;
            fogCycle.StartDepth = 10f;
            fogCycle.EndDepth = 5f;
            fogCycle.StartDistance = 20f;
            fogCycle.EndDistance = 10f;

            EmberParticleCycle emberCycle = cameraObject.AddComponent<EmberParticleCycle>();
            emberCycle.Camera = camera;
            // Ember emission runs from 2 to 20.
            emberCycle.StartEmissionRate = 2f;
            emberCycle.EndEmissionRate = 20f;
            emberCycle.DistanceEmissionDivider = 10f;

            // RenderTextureKeeper feeds RenderTextureToTexturedFog, which feeds the fog. The
            // linkers are given the fog, its cycle and the keeper.
            RenderTextureKeeper keeper = cameraObject.AddComponent<RenderTextureKeeper>();
            keeper.RenderToTexture = true;
            RenderTextureToTexturedFog textureToFog = cameraObject.AddComponent<RenderTextureToTexturedFog>();
            textureToFog.RenderTextureKeeper = keeper;
            textureToFog.TexturedFog = texturedFog;

            FogSettingsLinker fogLinker = cameraObject.AddComponent<FogSettingsLinker>();
            fogLinker.TexturedFog = texturedFog;
            fogLinker.FogCycle = fogCycle;
            fogLinker.RenderTextureLinker = textureToFog;
            cameraObject.AddComponent<FogRenderTextureSettingsLinker>().RenderTextureKeeper = keeper;
            cameraObject.AddComponent<CameraSettingsLinker>();
            // The post-process layer is added before its settings linker on the same object.
            cameraObject.AddComponent<PostProcessLayer>();
            cameraObject.AddComponent<PostProcessLayerSettingsLinker>();
            return camera;
        }

        void BuildLevelUi()
        {
            GameObject levelUiObject = UiRoot("LevelUi");
            UiLevel levelUi = levelUiObject.AddComponent<UiLevel>();
            // The menu button sits on the root, outside LevelMenu, so it stays visible when
            // LevelMenu is switched off.
            MakeButton("MenuButton", levelUiObject, levelUi.ButtonOpenMenu, -230f, 1150f);

            GameObject menuRoot = Ui("LevelMenu", levelUiObject);
            GameObject window = Ui("LevelMenuWindow", menuRoot);
            // The animated opener sits on the window inside LevelMenu, whose root object UiLevel
            // also holds.
            UiAnimatedOpener opener = window.AddComponent<UiAnimatedOpener>();
            opener.Animator = AddPanelAnimator(window);
            opener.AnimationEvents = window.AddComponent<AnimationEventHelpers>();
            MakeButton("Resume", window, levelUi.ButtonCloseMenu, 0f, 200f);
            MakeButton("LevelSettings", window, levelUi.ButtonSettings, 0f, 0f);
            MakeButton("LevelBalls", window, levelUi.ButtonBallMenu, 0f, -200f);
            menuRoot.SetActive(false);

            levelUi.MenuRootObject = menuRoot;
            levelUi.AnimatedMenuOpener = opener;
        }

        void BuildLevelText()
        {
            GameObject levelTextObject = UiRoot("LevelText");
            LevelTextController controller = levelTextObject.AddComponent<LevelTextController>();
            // UiRoot already added a Canvas, so GetComponent picks up that one rather than adding
            // a second.
            controller.Canvas = levelTextObject.GetComponent<Canvas>();
            controller.TextMeshProText = levelTextObject.AddComponent<TextMeshProUGUI>();
            Animator animator = levelTextObject.AddComponent<Animator>();
            // Hidden is added first here too, followed by front and background enter and exit
            // states.
            animator.AddState("Hidden");
            animator.AddState("FrontEnter");
            animator.AddState("FrontExit");
            animator.AddState("BackgroundEnter");
            animator.AddState("BackgroundExit");
            controller.Animator = animator;
        }

        void BuildNewBalls()
        {
            // The notice shows in the fader's canvas; the notifier itself switches off once it has
            // looked, so the text lives under the fader.
            GameObject faderObject = UiRoot("NewBallsFader");
            UiFader fader = faderObject.AddComponent<UiFader>();
            fader.CanvasGroup = faderObject.AddComponent<CanvasGroup>();
            // The fader starts transparent and switched off, with a stay time of 2.
            fader.CanvasGroup.alpha = 0f;
            fader.StayTime = 2f;
            TextMeshProUGUI text = Ui("NewBallsText", faderObject, 0f, 300f).AddComponent<TextMeshProUGUI>();
            faderObject.SetActive(false);

            UiNewBallsNotifier notifier = Root("NewBalls").AddComponent<UiNewBallsNotifier>();
            notifier.Text = text;
            notifier.OneBallPrefix = "New ball:";
            notifier.MultipleBallString = "New balls!";
            notifier.UiFader = fader;
        }

        void BuildJoystickAxis()
        {
            GameObject axisObject = UiRoot("JoystickAxis");
            UiJoystickAxis axis = axisObject.AddComponent<UiJoystickAxis>();
            // All five zones are children of AxisVisuals, placed at its origin and listed left to
            // right, and they are hidden together with it.
            GameObject visuals = Ui("AxisVisuals", axisObject);
            axis.AxisVisuals = visuals;
            axis.LeftMaxZoneTransform = Zone("LeftMaxZone", visuals);
            axis.LeftActiveZoneTransform = Zone("LeftActiveZone", visuals);
            axis.DeadZoneTransform = Zone("DeadZone", visuals);
            axis.RightActiveZoneTransform = Zone("RightActiveZone", visuals);
            axis.RightMaxZoneTransform = Zone("RightMaxZone", visuals);
            visuals.SetActive(false);
        }

        static RectTransform Zone(string name, GameObject parent)
        {
            GameObject zone = Ui(name, parent);
            zone.AddComponent<Image>();
            // The cast holds because Ui always creates a RectTransform.
            return (RectTransform)zone.transform;
        }
    }
}
