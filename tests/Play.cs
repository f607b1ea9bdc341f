using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One run of the game as example/ starts it, with a fresh prefs file, driven by the start's
    /// commands. The steering helpers play as a person would: they look at the floor under the ball
    /// and drag the screen to turn the tower.
    /// </summary>
    public sealed class Play : IDisposable
    {
        // Degrees the tower turns for each pixel dragged, at the default sensitivity.
        public const float DegreesPerPixel = 1000f * 0.02f / 576f;

        public readonly string Prefs;
        public readonly GameRunner Game;

        public Play(int seed = 1, string prefs = null)
        {
            Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
            Game = new GameRunner(Prefs, seed);
        }

        public void Dispose()
        {
            if (File.Exists(Prefs))
                File.Delete(Prefs);
        }

        public void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                string output = Game.Execute(command);
                Assert.False(output != null && output.StartsWith("error"), command + ": " + output);
            }
        }

        /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
        public bool Until(Func<bool> condition, float seconds = 10f)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                if (Time.time > end)
                    return false;
                EngineHost.Frame();
            }
            return true;
        }

        public void NoErrors() { Assert.Equal(0, EngineHost.ErrorCount); }

        /// <summary>A component on the active object of that name.</summary>
        public static T Find<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        public static LobbyController Lobby { get { return Find<LobbyController>("Lobby"); } }

        /// <summary>From the boot to the lobby's menu: the logo's tap panel, a tap, the buttons in.</summary>
        public void ToLobbyMenu()
        {
            Assert.True(Until(() => Lobby != null && Lobby.Initialized && UiCurtains.Instance.IsOpen && Lobby.TapPanel.activeSelf), "tap panel");
            Do("tap");
            Assert.True(Until(() => Lobby.MenuOpen && Lobby.InLobby), "lobby menu " + Game.Show());
            Do("wait 1");
        }

        /// <summary>From the boot into a level whose ball has spawned.</summary>
        public void ToLevel()
        {
            ToLobbyMenu();
            Do("click Play");
            Assert.True(Until(() => LevelManager.SceneInstance != null && LevelManager.SceneInstance.Started, 15f), "level start");
        }

        public static Ball Ball { get { return LevelManager.SceneInstance.Ball; } }
        public static Tower Tower { get { return Tower.SceneInstance; } }

        /// <summary>Angles (around the tower, 0 under the ball) of the current floor's pieces.</summary>
        public static (float angle, bool kill)[] Pieces(int floor)
        {
            Floor f = Tower.Floors[floor];
            return f.PlatformsContainer.GetComponentsInChildren<BoxCollider>(true)
                .Select(box =>
                {
                    Vector3 c = box.transform.TransformPoint(box.center);
                    return (Mathf.Atan2(c.x, -c.z) * Mathf.Rad2Deg, box.GetComponentInParent<Killer>() != null);
                }).ToArray();
        }

        // What lies under the ball after the tower turns by turn degrees: 0 a gap, 1 a plain piece that
        // holds it, 2 a kill piece it may touch, -1 a plain piece only at its edge (it may fall or not).
        public static int Under((float angle, bool kill)[] pieces, float turn)
        {
            // A piece is 11.25 degrees wide and the ball's radius spans 8.2 degrees at its path.
            const float touch = 5.625f + 8.2f;
            int worst = 0;
            foreach (var piece in pieces)
            {
                float off = Mathf.Abs(Mathf.DeltaAngle(piece.angle - turn, 0f));
                if (piece.kill && off < touch + 2f)
                    return 2;
                if (off < touch - 2f)
                    worst = 1;
                else if (off < touch + 2f && worst == 0)
                    worst = -1;
            }
            return worst;
        }

        /// <summary>
        /// Turns the tower by dragging, at most limit degrees, choosing where the ball will land:
        /// on what it wants (0 a gap, 2 a kill piece) if that can be reached, else on the safe spot
        /// nearest to it. The drag is slow enough for the tower to follow it without its speed cap.
        /// </summary>
        public float Steer(int floor, int wanted, float limit = 60f)
        {
            var pieces = Pieces(floor);
            var targets = Enumerable.Range(-180, 360).Where(a => Under(pieces, a) == wanted).ToArray();
            // Dropping where the fall ends on a kill piece is avoided while another drop is to be had.
            bool safeDrop = wanted == 0 && targets.Any(a => SafeBelow(floor + 1, a));
            if (safeDrop)
                targets = targets.Where(a => SafeBelow(floor + 1, a)).ToArray();
            float best = 0f, bestScore = float.MaxValue;
            for (float turn = -limit; turn <= limit && targets.Length > 0; turn += 1f)
            {
                int landing = Under(pieces, turn);
                if (landing == 2 && wanted != 2 || landing == -1 || landing == 0 && safeDrop && !SafeBelow(floor + 1, turn))
                    continue;
                float score = targets.Min(a => Mathf.Abs(Mathf.DeltaAngle(a, turn))) * 10f + Mathf.Abs(turn);
                if (score < bestScore)
                {
                    bestScore = score;
                    best = turn;
                }
            }
            if (Mathf.Abs(best) >= 1f)
            {
                // Faster than a degree a frame, the physics steps that gather two frames hit the tower's
                // speed cap: of every six frames' turn one frame's is lost, so the drag asks for more.
                float perFrame = DragDegreesPerSecond * EngineHost.FrameDeltaTime;
                float efficiency = perFrame <= 1f ? 1f : (4f * perFrame + Mathf.Min(2f * perFrame, 2f)) / (6f * perFrame);
                Do(FormattableString.Invariant($"drag {-best / efficiency / DegreesPerPixel} {Mathf.Abs(best) / DragDegreesPerSecond}"));
            }
            else
                EngineHost.Frame();
            return best;
        }

        // A ball dropped at this turn lands on no kill piece further down.
        static bool SafeBelow(int floor, float turn)
        {
            if (floor >= Tower.FloorCount)
                return true;
            int under = Under(Pieces(floor), turn);
            return under == 1 || under == 0 && SafeBelow(floor + 1, turn);
        }

        const float DragDegreesPerSecond = 90f;

        /// <summary>How far the tower can turn before the ball next lands on the current floor.</summary>
        public static float TurnBeforeLanding()
        {
            float vy = Ball.Physics.Rigidbody.velocity.y;
            float h = Mathf.Max(0f, Ball.transform.position.y - 0.25f - FloorTop(Tower.CurrentFloor));
            float t = (vy + Mathf.Sqrt(vy * vy + 2f * 9.81f * h)) / 9.81f;
            return Mathf.Clamp((t - 0.12f) * DragDegreesPerSecond, 0f, 90f);
        }

        /// <summary>
        /// Steers gaps under the ball until it has passed the given number of floors: once in each
        /// flight, as it leaves a floor or falls towards a new one, the tower turns as far as it can
        /// before the ball lands.
        /// </summary>
        public bool DropFloors(int count, float seconds = 60f)
        {
            int target = Math.Min(Tower.CurrentFloor + count, Tower.FloorCount);
            float end = Time.time + seconds;
            int floor = -1;
            bool steered = false;
            while (Tower.CurrentFloor < target && Ball.Live && Time.time < end)
            {
                if (Ball.Physics.TouchingGround || Tower.CurrentFloor != floor)
                {
                    // Falling onto a floor whose landing was planned safe at the drop, the tower stays.
                    steered = !Ball.Physics.TouchingGround && floor >= 0 && SafeBelow(Tower.CurrentFloor, 0f);
                    floor = Tower.CurrentFloor;
                }
                if (!steered && !Ball.Physics.TouchingGround && !Ball.Physics.Rebouncing)
                {
                    steered = true;
                    Steer(Tower.CurrentFloor, 0, TurnBeforeLanding());
                }
                else
                    EngineHost.Frame();
            }
            return Tower.CurrentFloor >= target;
        }

        public static float FloorTop(int floor) { return Tower.Floors[floor].transform.position.y; }
    }
}
