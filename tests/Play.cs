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

        // What lies under the ball after the tower turns by turn degrees: 0 a gap, 1 a plain piece, 2 a kill piece.
        public static int Under((float angle, bool kill)[] pieces, float turn)
        {
            int worst = 0;
            foreach (var piece in pieces)
                if (Mathf.Abs(Mathf.DeltaAngle(piece.angle - turn, 0f)) < 5.625f + 8.2f + 2f)
                    worst = Math.Max(worst, piece.kill ? 2 : 1);
            return worst;
        }

        /// <summary>
        /// Turns the tower by dragging, at most limit degrees, choosing where the ball will land:
        /// on what it wants (0 a gap, 2 a kill piece) if that can be reached, else on the safe spot
        /// nearest to it. Returns the turn.
        /// </summary>
        public float Steer(int floor, int wanted, float limit = 60f)
        {
            var pieces = Pieces(floor);
            var targets = Enumerable.Range(-180, 360).Where(a => Under(pieces, a) == wanted).ToArray();
            float best = 0f, bestScore = float.MaxValue;
            for (float turn = -limit; turn <= limit && targets.Length > 0; turn += 1f)
            {
                int landing = Under(pieces, turn);
                if (landing == 2 && wanted != 2)
                    continue;
                float score = targets.Min(a => Mathf.Abs(Mathf.DeltaAngle(a, turn))) * 10f + Mathf.Abs(turn);
                if (score < bestScore)
                {
                    bestScore = score;
                    best = turn;
                }
            }
            if (Mathf.Abs(best) >= 1f)
                Do(FormattableString.Invariant($"drag {-best / DegreesPerPixel} {Mathf.Max(Mathf.Abs(best) / 90f, 0.05f)}"));
            else
                EngineHost.Frame();
            return best;
        }

        /// <summary>
        /// Steers gaps under the ball until it has passed the given number of floors, turning as it
        /// rises from a bounce or as it falls towards a new floor.
        /// </summary>
        public bool DropFloors(int count, float seconds = 60f)
        {
            int target = Math.Min(Tower.CurrentFloor + count, Tower.FloorCount);
            float end = Time.time + seconds;
            int steeredFor = -1;
            while (Tower.CurrentFloor < target && Ball.Live && Time.time < end)
            {
                float vy = Ball.Physics.Rigidbody.velocity.y;
                float height = Ball.transform.position.y - FloorTop(Tower.CurrentFloor);
                if (vy > 0f && height < 0.6f || vy < 0f && height > 1.2f && steeredFor != Tower.CurrentFloor)
                {
                    steeredFor = Tower.CurrentFloor;
                    Steer(Tower.CurrentFloor, 0, vy > 0f ? 60f : 40f);
                }
                else
                    EngineHost.Frame();
                if (vy > 0f && height >= 0.6f)
                    steeredFor = -1;
            }
            return Tower.CurrentFloor >= target;
        }

        public static float FloorTop(int floor) { return Tower.Floors[floor].transform.position.y; }
    }
}
