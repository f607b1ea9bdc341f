/*
 * Runs the game headless from text commands. The constructor resets EngineHost, registers the
 * NoCollision layer and the checker execution order, builds Assets and the scenes, and loads and
 * activates GameAssembler. Execute strips # comments, splits the line into words and dispatches
 * through Run to helpers. These feed synthetic touches, press keys, set UI controls or step time
 * through EngineHost, and the input and UI helpers end by running frames. Show reads singletons
 * and scene instances to print one state line. After quit, any further command is refused, and a
 * badly formatted number comes back as an error message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Does the engine's part: boots the game from GameAssembler, runs frames and feeds a phone's
    /// input, one command at a time (the table of shared/design.md). Used by Program and the tests.
    /// </summary>
    public class GameRunner
    {
        /// <summary>
        /// Numbers are parsed and printed with a dot whatever the machine's locale, so "0.5" means
        /// the same everywhere.
        /// </summary>
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>Layers the project settings name; the game moves floor debris to NoCollision.</summary>
        public const int NoCollisionLayer = 8;

        /// <summary>
        /// Set once in the constructor; Scenes takes the same instance.
        /// </summary>
        public Assets Assets { get; private set; }
        /// <summary>
        /// Set by the quit command and never cleared, so a runner cannot be reused after quitting.
        /// </summary>
        public bool Quit { get; private set; }

        public GameRunner(string prefsPath = null, int? seed = null)
        {
            // Reset comes before anything is created, so the Assets and scenes below belong to
            // this runner's boot.
            EngineHost.Reset();
            EngineHost.PrefsPath = prefsPath;
            if (seed.HasValue)
            {
                // With a seed, UnityEngine.Random gives the same sequence on every run; without
                // one, its state is left as it is.
                UnityEngine.Random.InitState(seed.Value);
            }

            // Project settings: the NoCollision layer collides with nothing, debris included.
            EngineHost.AddLayer("NoCollision", NoCollisionLayer);
            // Layer 8 is set to ignore all 32 layers, itself included.
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(NoCollisionLayer, layer, true);
            }

            // Project settings: the ball's checkers look before BallPhysics reads them in a physics step.
            EngineHost.SetExecutionOrder(typeof(ColliderChecker), -100);

            // Assets must exist before Scenes, which takes it.
            Assets = Assets.Make();
            new Scenes(Assets).Register();

            // The first scene of the build: loaded on the next frame, then active.
            SceneManager.LoadSceneAsync(Globals.SceneNames.GameAssembler);
            // The loop waits at most 10 frames for GameAssembler to finish loading before making
            // it the active scene.
            for (int i = 0; i < 10 && !SceneManager.GetSceneByName(Globals.SceneNames.GameAssembler).isLoaded; i++)
            {
                EngineHost.Frame();
            }
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(Globals.SceneNames.GameAssembler));
        }

        static Vector2 ScreenCentre
        {
            // For example, a 1080 × 1920 screen gives (540, 960).
            get { return new Vector2(Screen.width / 2f, Screen.height / 2f); }
        }

        /// <summary>
        /// Runs one command line; returns what it prints (the state line of show, or a message for
        /// a bad command), or null.
        /// </summary>
        public string Execute(string line)
        {
            // A # anywhere starts a comment: "wait 2 # settle" leaves the words wait and 2.
            int comment = line.IndexOf('#');
            if (comment >= 0)
            {
                line = line.Substring(0, comment);
            }
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank and comment-only lines return null before the Quit check, so they stay silent
            // even after quit.
            if (words.Length == 0)
            {
                return null;
            }
            if (Quit)
            {
                return "error: the game has quit";
            }

            try
            {
                // Only the command word is lower-cased; arguments keep their case, which matters
                // for object names.
                return Run(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
            }
            catch (FormatException)
            {
                // Only FormatException becomes a message, which quotes the line with its comment
                // already removed.
                return "error: bad number in '" + line.Trim() + "'";
            }
        }

        /// <summary>Arguments each command needs at least.</summary>
        static readonly Dictionary<string, int> ArgumentCounts = new Dictionary<string, int>
        {
            { "wait", 1 }, { "frames", 1 }, { "drag", 2 }, { "hold", 2 }, { "click", 1 }, { "slide", 2 },
            { "type", 1 }, { "key", 1 },
        };

        string Run(string command, string[] args)
        {
            int needed;
            // Commands missing from ArgumentCounts skip this check. Extra arguments are ignored,
            // except by type, which joins them.
            if (ArgumentCounts.TryGetValue(command, out needed) && args.Length < needed)
            {
                // "drag 40" gives "error: drag needs 2 arguments", and "click" gives "error: click
                // needs 1 argument".
                return "error: " + command + " needs " + needed + " argument" + (needed > 1 ? "s" : "");
            }
            switch (command)
            {
                case "wait":
                    EngineHost.RunSeconds(Number(args[0]));
                    return null;
                case "frames":
                    EngineHost.RunFrames(int.Parse(args[0], Invariant));
                    return null;
                case "tap":
                    return Tap(args);
                case "drag":
                    Drag(Number(args[0]), Number(args[1]));
                    return null;
                case "hold":
                    Hold(Number(args[0]), Number(args[1]));
                    return null;
                case "click":
                    return Click(args[0]);
                case "slide":
                    return Slide(args[0], Number(args[1]));
                case "type":
                    // The first word names the field, and the rest are joined with single spaces,
                    // so runs of spaces or tabs in the text collapse to one.
                    return Type(args[0], string.Join(" ", args.Skip(1)));
                case "key":
                    // The button is pressed, then one frame runs so scripts can read it.
                    EngineHost.PressButton(args[0]);
                    EngineHost.Frame();
                    return null;
                case "pause":
                    EngineHost.ApplicationPause(true);
                    return null;
                case "resume":
                    EngineHost.ApplicationPause(false);
                    return null;
                case "quit":
                    EngineHost.ApplicationQuit();
                    Quit = true;
                    return null;
                case "show":
                    return Show();
                default:
                    return "error: unknown command '" + command + "'";
            }
        }

        static float Number(string text)
        {
            // NumberStyles.Float accepts surrounding whitespace, a sign, a decimal point and an
            // exponent, but no thousands separators.
            return float.Parse(text, NumberStyles.Float, Invariant);
        }

        // Touches ------------------------------------------------------------------------------

        static Touch NewTouch(TouchPhase phase, Vector2 position, Vector2 delta, float deltaTime)
        {
            // Every touch uses finger 0, so the commands model one finger.
            return new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta, deltaTime = deltaTime };
        }

        /// <summary>One frame with a Began touch at X, Y (the centre by default), one with Ended.</summary>
        string Tap(string[] args)
        {
            // A trailing "ui", in any case, marks the tap as over UI for its two frames: "tap 100
            // 200 ui". Numbers past the second are ignored.
            bool overUi = args.Length > 0 && args[args.Length - 1].ToLowerInvariant() == "ui";
            string[] numbers = overUi ? args.Take(args.Length - 1).ToArray() : args;
            Vector2 position = ScreenCentre;
            if (numbers.Length == 1)
            {
                // A lone X is rejected before any frame runs.
                return "error: tap takes X and Y, or neither";
            }
            if (numbers.Length >= 2)
            {
                position = new Vector2(Number(numbers[0]), Number(numbers[1]));
            }

            EngineHost.PointerOverUi = overUi;
            EngineHost.SetTouches(NewTouch(TouchPhase.Began, position, Vector2.zero, 0f));
            EngineHost.Frame();
            // Began carries deltaTime 0, and Ended carries one frame's time.
            EngineHost.SetTouches(NewTouch(TouchPhase.Ended, position, Vector2.zero, EngineHost.FrameDeltaTime));
            EngineHost.Frame();
            // Calling SetTouches with no arguments clears the touches, so later frames see no
            // finger, and the UI flag is reset with it.
            EngineHost.SetTouches();
            EngineHost.PointerOverUi = false;
            return null;
        }

        /// <summary>Began at the centre, Moved for S seconds covering DX pixels, then Ended.</summary>
        void Drag(float dx, float seconds)
        {
            float dt = EngineHost.FrameDeltaTime;
            Vector2 position = ScreenCentre;
            EngineHost.SetTouches(NewTouch(TouchPhase.Began, position, Vector2.zero, 0f));
            EngineHost.Frame();

            // With dt = 0.02, "drag 100 0.5" gives 25 Moved frames of 100 × 0.02 / 0.5 = 4 px, 100
            // px in all. A zero duration gives one frame that moves the whole dx.
            int frames = Math.Max(1, (int)Math.Round(seconds / dt));
            // The drag is horizontal only and always starts at the screen centre.
            Vector2 step = new Vector2(seconds > 0f ? dx * dt / seconds : dx, 0f);
            for (int i = 0; i < frames; i++)
            {
                position += step;
                EngineHost.SetTouches(NewTouch(TouchPhase.Moved, position, step, dt));
                EngineHost.Frame();
            }

            EngineHost.SetTouches(NewTouch(TouchPhase.Ended, position, Vector2.zero, dt));
            EngineHost.Frame();
            EngineHost.SetTouches();
        }

        /// <summary>Began at (X, centre y), Stationary for S seconds, then Ended.</summary>
        void Hold(float x, float seconds)
        {
            float dt = EngineHost.FrameDeltaTime;
            // Only x is chosen; y is always the screen's centre.
            Vector2 position = new Vector2(x, ScreenCentre.y);
            EngineHost.SetTouches(NewTouch(TouchPhase.Began, position, Vector2.zero, 0f));
            EngineHost.Frame();

            // Frames are counted as in Drag, at least one, each a Stationary touch at the same
            // point.
            int frames = Math.Max(1, (int)Math.Round(seconds / dt));
            for (int i = 0; i < frames; i++)
            {
                EngineHost.SetTouches(NewTouch(TouchPhase.Stationary, position, Vector2.zero, dt));
                EngineHost.Frame();
            }

            EngineHost.SetTouches(NewTouch(TouchPhase.Ended, position, Vector2.zero, dt));
            EngineHost.Frame();
            EngineHost.SetTouches();
        }

        // UI -----------------------------------------------------------------------------------

        /// <summary>
        /// The T on the active object NAME: GameObject.Find's object if it has one, else the first
        /// active object of that name that has (names repeat across scenes: the Settings manager and
        /// the lobby's Settings button).
        /// </summary>
        static T FindActive<T>(string name) where T : Component
        {
            // GameObject.Find returns only active objects, and the object must also carry a T.
            GameObject go = GameObject.Find(name);
            T found = go == null ? null : go.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            // The fallback searches loaded scenes in SceneOrder, then root order.
            // GetComponentsInChildren without includeInactive skips inactive objects, so the first
            // active match wins.
            foreach (string sceneName in SceneOrder)
            {
                Scene scene = SceneManager.GetSceneByName(sceneName);
                if (!scene.isLoaded)
                {
                    continue;
                }
                foreach (GameObject root in scene.GetRootGameObjects())
                {
                    foreach (T component in root.GetComponentsInChildren<T>())
                    {
                        if (component.gameObject.name == name)
                        {
                            return component;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>Invokes the Button on the active object NAME if it is interactable, then runs a frame.</summary>
        string Click(string name)
        {
            Button button = FindActive<Button>(name);
            if (button == null)
            {
                return "error: no active Button '" + name + "'";
            }
            // A button that is not interactable, active and enabled gets no invoke, yet the frame
            // still runs and no error is returned.
            if (button.IsInteractable() && button.isActiveAndEnabled)
            {
                // As the engine's event system: an exception in a click handler is logged and the game goes on.
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(name + " click: " + e);
                }
            }
            EngineHost.Frame();
            return null;
        }

        string Slide(string name, float value)
        {
            Slider slider = FindActive<Slider>(name);
            if (slider == null)
            {
                return "error: no active Slider '" + name + "'";
            }
            // Unlike Click, there is no interactable check; the value is set directly, then a
            // frame runs.
            slider.value = value;
            EngineHost.Frame();
            return null;
        }

        string Type(string name, string text)
        {
            InputField field = FindActive<InputField>(name);
            if (field == null)
            {
                return "error: no active InputField '" + name + "'";
            }
            // The text is set directly with no interactable check, then a frame runs.
            field.text = text;
            EngineHost.Frame();
            return null;
        }

        // State --------------------------------------------------------------------------------

        static readonly string[] SceneOrder =
        {
            Globals.SceneNames.GameAssembler, Globals.SceneNames.PersistentObjects, Globals.SceneNames.PersistentUi,
            Globals.SceneNames.Lobby, Globals.SceneNames.Level,
        };

        /// <summary>
        /// Two fixed decimals in invariant form: 3.14159 prints as "3.14".
        /// </summary>
        static string F(float value)
        {
            return value.ToString("0.00", Invariant);
        }

        /// <summary>One line of the game's state, as shared/design.md lists it.</summary>
        public string Show()
        {
            // Show reads state only and runs no frame.
            StringBuilder s = new StringBuilder();
            s.Append("t=").Append(F(Time.time));

            string active = SceneManager.GetActiveScene().name;
            List<string> scenes = new List<string>();
            foreach (string name in SceneOrder)
            {
                if (SceneManager.GetSceneByName(name).isLoaded)
                {
                    // Loaded scenes are listed in SceneOrder, and the active one is prefixed with
                    // "*".
                    scenes.Add(name == active ? "*" + name : name);
                }
            }
            s.Append(" scenes=[").Append(string.Join(",", scenes)).Append(']');

            s.Append(" level=").Append(((long)GameManager.Level).ToString(Invariant));
            // Time played is printed with one decimal, unlike the two used by F.
            s.Append(" played=").Append(GameManager.TimePlayedSinceAd.ToString("0.0", Invariant));
            s.Append(" curtains=").Append(CurtainsState());
            s.Append(" ball=").Append(BallState());
            s.Append(" tower=").Append(TowerState());
            s.Append(" menus=[").Append(string.Join(",", OpenMenus())).Append(']');
            s.Append(" settings={vol=").Append(F(Settings.Volume))
                .Append(" sound=").Append(Settings.SoundEnabled ? "on" : "off")
                .Append(" quality=").Append(Settings.Quality)
                .Append(" input=").Append(Settings.TouchInputType)
                .Append(" axis=").Append(Settings.JoystickAxisType)
                .Append(" sens=").Append(F(Settings.InputSensitivity)).Append('}');
            s.Append(" balls=").Append(BallsState());
            s.Append(" errors=").Append(EngineHost.ErrorCount.ToString(Invariant));
            return s.ToString();
        }

        static string CurtainsState()
        {
            UiCurtains curtains = UiCurtains.Instance;
            if (curtains == null)
            {
                return "none";
            }
            // Opening is checked before Closing, and both before IsOpen. A curtain that is neither
            // open nor closed prints "between".
            if (curtains.Opening)
            {
                return "opening";
            }
            if (curtains.Closing)
            {
                return "closing";
            }
            if (curtains.IsOpen)
            {
                return "open";
            }
            return curtains.IsClosed ? "closed" : "between";
        }

        /// <summary>The level's ball, else any ball in play (the lobby's), else none.</summary>
        static Ball FindBall()
        {
            // The level's ball wins. Otherwise the first object tagged Player is used, which every
            // ball built by Assets.MakeBall is.
            LevelManager levelManager = LevelManager.SceneInstance;
            if (levelManager != null && levelManager.Ball != null)
            {
                return levelManager.Ball;
            }
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            return player == null ? null : player.GetComponent<Ball>();
        }

        static string BallState()
        {
            Ball ball = FindBall();
            if (ball == null)
            {
                return "none";
            }
            Vector3 p = ball.transform.position;
            // Removing "(Clone)" prints an instantiated prefab under its prefab name, such as
            // "Clown".
            string name = ball.gameObject.name.Replace("(Clone)", "");
            return "{" + name + " (" + F(p.x) + "," + F(p.y) + "," + F(p.z) + ")"
                + (ball.gameObject.activeInHierarchy ? "" : " hidden")
                + (ball.Live ? " live" : " dead") + "}";
        }

        static string TowerState()
        {
            Tower tower = Tower.SceneInstance;
            if (tower == null)
            {
                return "none";
            }
            // eulerAngles.y lies in 0 to 360, and the floor prints as current/count.
            return "{rot=" + F(tower.transform.eulerAngles.y)
                + " floor=" + tower.CurrentFloor.ToString(Invariant) + "/" + tower.FloorCount.ToString(Invariant)
                + (tower.Completed ? " completed" : "")
                + (tower.TurningAllowed ? " turning" : " still") + "}";
        }

        static List<string> OpenMenus()
        {
            List<string> menus = new List<string>();
            GameObject lobbyObject = GameObject.Find("Lobby");
            LobbyController lobby = lobbyObject == null ? null : lobbyObject.GetComponent<LobbyController>();
            if (lobby != null && lobby.MenuOpen)
            {
                menus.Add("lobby");
            }
            UiLevel level = UiLevel.SceneInstance;
            if (level != null && level.MenuOpen)
            {
                menus.Add("level");
            }
            UiSettings settings = UiSettings.Instance;
            // Settings and the ball menu count as open while still opening.
            if (settings != null && (settings.IsOpen || settings.Opening))
            {
                menus.Add("settings");
            }
            UiBallMenu ballMenu = UiBallMenu.Instance;
            if (ballMenu != null && (ballMenu.AnimatedOpener.IsOpen || ballMenu.AnimatedOpener.Opening))
            {
                menus.Add("balls");
            }
            GameObject testing = GameObject.Find("Testing");
            UiTesting testingUi = testing == null ? null : testing.GetComponent<UiTesting>();
            if (testingUi != null && testingUi.Options.activeSelf)
            {
                menus.Add("testing");
            }
            return menus;
        }

        static string BallsState()
        {
            BallsDataManager data = BallsDataManager.Instance;
            if (data == null)
            {
                return "none";
            }
            // The selection prints as its enum name. With a specific selection it adds ":" and the
            // ball's name, or the index when GetData returns null.
            string selection = data.Selection.ToString();
            if (data.SpecificSelection)
            {
                BallData chosen = data.GetData(data.Selection, data.SpecificSelectionIndex);
                selection += ":" + (chosen == null ? data.SpecificSelectionIndex.ToString(Invariant) : chosen.Name);
            }
            // Unlocked balls are listed in order, the default ones first and then the progress
            // ones.
            IEnumerable<string> unlocked = data.DefaultBallsData.Concat(data.ProgressBallsData)
                .Where(x => x.Unlocked).Select(x => x.Name);
            return "{" + selection + " unlocked=[" + string.Join(",", unlocked) + "]}";
        }
    }
}
