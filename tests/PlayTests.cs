/*
 * Drives whole runs of the game through Play to check tower generation, bouncing and turning,
 * dropping and breaking floors, finishing a level, death and retry, the floor-breaker skill and
 * ads between levels. Each test makes its own Play in a using block, so that run's temporary prefs
 * file is deleted when the test ends. Tests either reach a level through Play's helpers or through
 * ToLevelAt and DieOnFloorOne here. Each test ends by asserting that the engine logged no errors
 * during the run.
 */
using System.Collections.Generic;
using System.Linq;
using Pelrolor;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Seeds passed to each Play's GameRunner; DieOnFloorOne asserts that floor 1 holds a kill
        /// piece, which holds under DeathSeed, so changing a seed can change whether these tests
        /// can reach their goal.
        /// </summary>
        const int FinishSeed = 14, DeathSeed = 1, BreakerSeed = 2;

        /// <summary>Into a level after setting the level on the Testing panel, before the Tower loads.</summary>
        static void ToLevelAt(Play play, int level)
        {
            // The Testing panel is reached from the lobby's menu, so the level has to be set there
            // before Play builds the tower.
            play.ToLobbyMenu();
            // TestingSwitch is clicked twice, once to show the panel and once to hide it again
            // before Play is clicked.
            play.Do("click TestingSwitch", "type LevelInput " + level, "click LevelSet", "click TestingSwitch");
            Assert.Equal(level, (long)GameManager.Level);
            play.Do("click Play");
            Assert.True(play.Until(() => LevelManager.SceneInstance != null && LevelManager.SceneInstance.Started, 15f), "level start");
        }

        /// <summary>Job 4: the tower a level builds, at level 10 (15 floors).</summary>
        [Fact]
        public void TowerGenerationBuildsTheFloorsTheLevelAsksFor()
        {
            // The number of floors the test expects at level 10; level 1 gives 10 and level 2
            // gives 11 in the other tests.
            const int floors = 15;
            using (var play = new Play(1))
            {
                ToLevelAt(play, 10);

                Tower tower = Play.Tower;
                TowerGenerator generator = TowerGenerator.SceneInstance;
                Assert.Equal("StartFloor", tower.StartFloorObject.name);
                Assert.Equal("FinishFloor", tower.FinishFloorObject.name);
                // Floors are 2 apart: the start floor sits at local y 2 and the finish floor at
                // -15 × 2 = -30.
                Assert.Equal(2f, tower.StartFloorObject.transform.localPosition.y);
                Assert.Equal(-floors * 2f, tower.FinishFloorObject.transform.localPosition.y);
                Assert.Equal(floors, tower.FloorCount);
                Assert.Equal(floors, tower.Floors.Count);
                for (int i = 0; i < floors; i++)
                {
                    // Each piece sits on one of the ring's 32 slots, no two on the same one; the empty slots are the gaps.
                    var pieces = Play.Pieces(i);
                    // Each piece's slot relative to the first piece, found by dividing the angle
                    // between them by 11.25 degrees (360 / 32); a piece 22.5 degrees on gives slot
                    // 2 and one 33.75 degrees back gives -3.
                    float[] slots = pieces.Select(p => Mathf.DeltaAngle(pieces[0].angle, p.angle) / 11.25f).ToArray();
                    Assert.All(slots, k => Assert.Equal(Mathf.Round(k), k, 2));
                    // Adding 32 before the modulo maps negative slots into 0..31, so -3 becomes
                    // 29; a distinct count equal to the piece count means no two pieces share a
                    // slot.
                    Assert.Equal(pieces.Length, slots.Select(k => ((int)Mathf.Round(k) + 32) % 32).Distinct().Count());
                    // At least one piece, and at most 31 so at least one slot is left as a gap.
                    Assert.InRange(pieces.Length, 1, 31);
                }
                Assert.DoesNotContain(Play.Pieces(0), p => p.kill);
                Assert.Null(tower.Floors[0].GetComponentInChildren<Killer>());
                // The tower's starting yaw must be the negation of the generator's
                // TowerStartAngle, to two decimals.
                Assert.Equal(0f, Mathf.DeltaAngle(tower.transform.eulerAngles.y, -generator.TowerStartAngle), 2);
                // With no turn at all, Under reports a plain piece fully under the ball, so the
                // first floor holds it.
                Assert.Equal(1, Play.Under(Play.Pieces(0), 0f));
                play.NoErrors();
            }
        }

        /// <summary>Job 5: the ball bounces with squash and stretch, the slide turns the tower, floors drop, blow apart and are culled.</summary>
        [Fact]
        public void PlayBouncesTurnsDropsAndBlowsFloorsApart()
        {
            using (var play = new Play(1))
            {
                play.ToLevel();
                Ball ball = Play.Ball;
                Tower tower = Play.Tower;
                Assert.True(ball.Live && tower.TurningAllowed);
                // Squash: the ball flattens below 0.9 in y while widening past 1.05 in x, within 3
                // seconds.
                Assert.True(play.Until(() => ball.transform.localScale.y < 0.9f && ball.transform.localScale.x > 1.05f, 3f), "squash");
                // Then the bounce: upward speed above 3 with the scale back to exactly one.
                Assert.True(play.Until(() => ball.Physics.Rigidbody.velocity.y > 3f && ball.transform.localScale == Vector3.one, 3f), "bounce");

                float before = tower.transform.eulerAngles.y;
                // The three frames after the drag let the tower finish following it before the
                // angle is read.
                play.Do("drag -300 0.5", "frames 3");
                // A 300 pixel drag at 20 / 576 degrees per pixel is about 10.4 degrees; a negative
                // drag gives a positive yaw change.
                Assert.Equal(300f * Play.DegreesPerPixel, Mathf.DeltaAngle(before, tower.transform.eulerAngles.y), 1);

                Floor first = tower.Floors[0];
                // The pieces are captured before the drop, because a destroyed floor's container
                // ends up with no children.
                Transform[] pieces = first.PlatformsContainer.Cast<Transform>().ToArray();
                Rigidbody[] rubble = pieces.Select(t => t.GetComponent<Rigidbody>()).Where(r => r != null).ToArray();
                Assert.True(play.DropFloors(1), "drop 1");
                Assert.True(first.Completed && first.Destroyed);
                Assert.Equal(0, first.PlatformsContainer.childCount);
                Assert.True(ball.transform.position.y < Play.FloorTop(0));
                Assert.NotEmpty(rubble);
                // Each piece is detached from the floor and moved to the layer that collides with
                // nothing.
                Assert.All(pieces, t => Assert.True(t.parent == null && t.gameObject.layer == Example.GameRunner.NoCollisionLayer));
                Assert.All(rubble, r => Assert.False(r.isKinematic));
                Vector3 at = rubble[0].position;
                play.Do("frames 10");
                // Non-kinematic rubble must have moved more than 0.1 units within 10 frames.
                Assert.True(Vector3.Distance(at, rubble[0].position) > 0.1f, "rubble flies");

                Assert.True(play.DropFloors(1), "drop 2");
                // After two drops the ball is on floor 2.
                Assert.Equal(2, tower.CurrentFloor);
                // Floor 0 is switched off, floors 1 to 6 stay on, and floors 7 onward and the
                // finish floor are off.
                Assert.False(tower.Floors[0].gameObject.activeSelf);
                Assert.All(tower.Floors.Skip(1).Take(6), f => Assert.True(f.gameObject.activeSelf));
                Assert.All(tower.Floors.Skip(7), f => Assert.False(f.gameObject.activeSelf));
                Assert.False(tower.FinishFloorObject.activeSelf);
                // Floor 3 still has an enabled collider while floor 4's is disabled.
                Assert.True(tower.Floors[3].GetComponentInChildren<BoxCollider>().enabled);
                Assert.False(tower.Floors[4].GetComponentInChildren<BoxCollider>().enabled);
                // Unity's overloaded equality makes destroyed objects compare equal to null, so
                // this waits for every piece to be destroyed.
                Assert.True(play.Until(() => pieces.All(t => t == null), 5f), "rubble removed");
                play.NoErrors();
            }
        }

        /// <summary>Job 5's bounce rule: a soft bounce leaves the floor while the floor checker still touches it, with no second rebounce.</summary>
        [Fact]
        public void ASoftBounceLeavesTheFloorWithoutASecondRebounce()
        {
            using (var play = new Play(1))
            {
                // The lobby's ball bounces too, so no level is needed.
                play.ToLobbyMenu();
                BallPhysics physics = GameObject.FindGameObjectWithTag("Player").GetComponent<BallPhysics>();
                // The bounce force is lowered to 2 so that the upward bounce starts while the
                // floor checker still touches the floor.
                physics.BounceForce = 2f;
                Assert.True(play.Until(() => physics.Rigidbody.velocity.y > 0.5f && physics.FloorChecker.Touching, 3f), "soft bounce");
                // Until returning false means that in 3 seconds the ball never rebounced again
                // while moving up faster than 0.5.
                Assert.False(play.Until(() => physics.Rebouncing && physics.Rigidbody.velocity.y > 0.5f, 3f), "second rebounce");
                play.NoErrors();
            }
        }

        /// <summary>Job 5's checkers: a checker turned on its side looks in its own box, not in one turned twice.</summary>
        [Fact]
        public void ATurnedCheckerFindsWhatItsOwnBoxMeets()
        {
            using (var play = new Play(1))
            {
                Assert.True(play.Until(() => Play.Lobby != null && Play.Lobby.Initialized));
                // A pole 2 high standing on the lobby floor: its box lies along x before the turn.
                ColliderChecker pole = new GameObject("Pole").AddComponent<ColliderChecker>();
                // After the 90 degree turn about z, the 2 unit box spans y -0.2 to 1.8 around 0.8;
                // turned twice, it would lie along x from 0.5 to 2.5 at height 0.8.
                pole.Size = new Vector3(2f, 0.1f, 0.1f);
                pole.transform.position = new Vector3(1.5f, 0.8f, 1.5f);
                pole.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                play.Do("frames 3");
                Assert.True(pole.Touching);
                // Single also asserts that the checker meets exactly one collider.
                Assert.Equal("LobbyFloor", pole.Colliders.Single().name);
                play.NoErrors();
            }
        }

        /// <summary>Job 6: reaching the bottom completes the tower, saves level 2 and reloads the Tower at it.</summary>
        [Fact]
        public void FinishingALevelSavesTheNextAndReloadsAtIt()
        {
            using (var play = new Play(FinishSeed))
            {
                play.ToLevel();
                LevelManager level = LevelManager.SceneInstance;
                // Drops through every floor of the tower, with 90 seconds allowed.
                Assert.True(play.DropFloors(Play.Tower.FloorCount, 90f), "reach the bottom " + play.Game.Show());
                Assert.True(play.Until(() => Play.Tower.Completed && GameObject.Find("LevelCompleteEffect(Clone)") != null, 3f), "complete effect");
                Assert.True(play.Until(() => UiCurtains.Instance.IsClosed, 5f), "curtains close");
                Assert.Equal(2, (long)GameManager.Level);
                // The prefs file is a JSON dictionary of strings; GameData is stored shuffled and
                // must go through Encryption.Unshuffle before it parses.
                var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(play.Prefs));
                Assert.Equal(2, (long)Newtonsoft.Json.Linq.JObject.Parse(Encryption.Unshuffle(saved["GameData"]))["Level"]);
                // A reload is recognised by a new, started LevelManager instance.
                Assert.True(play.Until(() => LevelManager.SceneInstance != level && LevelManager.SceneInstance.Started, 15f), "reload");
                // The reloaded tower at level 2 has 11 floors.
                Assert.Equal(11, Play.Tower.FloorCount);
                play.NoErrors();
            }
        }

        /// <summary>Dies on a kill piece of floor 1: the returned level manager is the dead level's.</summary>
        static LevelManager DieOnFloorOne(Play play)
        {
            play.ToLevel();
            Assert.True(play.DropFloors(1), "drop 1");
            // The death depends on the seed giving floor 1 at least one kill piece.
            Assert.Contains(Play.Pieces(1), p => p.kill);
            // Wanted 2 asks Steer to land the ball on a kill piece, and a limit of 180 lets it
            // turn to any angle to find one.
            play.Steer(1, 2, 180f);
            Assert.True(play.Until(() => !Play.Ball.Live, 5f), "death " + play.Game.Show());
            // No tap has been given yet, so the scene's level manager is still the one for the
            // dead level.
            return LevelManager.SceneInstance;
        }

        /// <summary>Job 7: a kill piece kills the ball and stops the tower; a tap over UI does not reload, a plain tap does.</summary>
        [Fact]
        public void DeathStopsTheTowerAndAPlainTapRetriesTheLevel()
        {
            using (var play = new Play(DeathSeed))
            {
                LevelManager dead = DieOnFloorOne(play);
                Tower tower = Play.Tower;
                // A dead ball stops the tower from turning.
                Assert.False(tower.TurningAllowed);
                float rotation = tower.transform.eulerAngles.y;
                EngineHost.PointerOverUi = true; // a slide that starts on a button
                play.Do("drag -300 0.5");
                EngineHost.PointerOverUi = false;
                // Exact equality: the drag that starts over UI must not move the tower at all.
                Assert.Equal(rotation, tower.transform.eulerAngles.y);

                // 288, 640 is the centre of the 576 × 1280 screen, and the tap is marked as over
                // UI.
                play.Do("tap 288 640 ui", "wait 1");
                // The same manager and open curtains show that the tap over UI started no reload.
                Assert.Same(dead, LevelManager.SceneInstance);
                Assert.True(UiCurtains.Instance.IsOpen);

                int loads = 0;
                SceneLoader.Instance.OnLoad += loader => loads++;
                // Every OnLoad is counted, so a single load afterwards proves the second tap did
                // nothing.
                play.Do("tap", "tap"); // the second while the first reloads: ignored
                Assert.True(play.Until(() => LevelManager.SceneInstance != dead && LevelManager.SceneInstance.Started, 15f), "reload");
                play.Do("wait 2");
                Assert.Equal(1, loads);
                // A retry keeps level 1 and its 10 floors, with a live ball again.
                Assert.Equal(1, (long)GameManager.Level);
                Assert.Equal(10, Play.Tower.FloorCount);
                Assert.True(Play.Ball.Live);
                play.NoErrors();
            }
        }

        /// <summary>Job 8: three floors dropped in a row start the skill (spiral, sound); the next landing breaks that floor.</summary>
        [Fact]
        public void ThreeFloorsInARowBreakTheNextFloor()
        {
            using (var play = new Play(BreakerSeed))
            {
                play.ToLevel();
                Ball ball = Play.Ball;
                BallFloorBreakerSkill skill = ball.FloorBreakerSkill;
                BallSounds sounds = ball.GetComponent<BallSounds>();
                ParticleSystem spiral = ball.transform.Find("Spiral").GetComponent<ParticleSystem>();
                int landed = -1;
                // Records the floor of the first landing after landed is reset to -1 and keeps
                // that value for later landings.
                ball.Physics.OnStartingTouchingGround += p => landed = landed < 0 ? Play.Tower.CurrentFloor : landed;
                Assert.True(play.DropFloors(3), "three floors");
                // Reset after the three drops, so only the landing that follows them is recorded.
                landed = -1;
                Assert.True(skill.SkillActive);
                Floor below = Play.Tower.Floors[Play.Tower.CurrentFloor];
                // The floor below has its killers switched off, including those on inactive
                // objects.
                Assert.False(below.KillerActive);
                Assert.All(below.GetComponentsInChildren<Killer>(true), k => Assert.False(k.Active));
                // Stops waiting when either the spiral plays or the ball lands; the next assert
                // checks that the spiral came first.
                Assert.True(play.Until(() => spiral.isPlaying && sounds.SpiralSound.isPlaying || landed >= 0, 3f));
                Assert.True(spiral.isPlaying && sounds.SpiralSound.isPlaying, "spiral before the landing");

                Assert.True(play.Until(() => landed >= 0, 5f), "landing");
                Floor broken = Play.Tower.Floors[landed];
                // Destroyed but not Completed marks a floor broken by the skill, unlike a floor
                // passed through a gap.
                Assert.True(broken.Destroyed && !broken.Completed);
                Assert.False(skill.SkillActive);
                Assert.Contains(sounds.HeavySounds, a => a.isPlaying);
                // The ball falls through the broken floor and stays alive.
                Assert.True(play.Until(() => Play.Tower.CurrentFloor > landed, 3f), "falls through");
                Assert.True(ball.Live);
                play.NoErrors();
            }
        }

        /// <summary>Job 9: past AdInterval a reload pauses after the unload, the ad's Finished resets the play time, the load goes on.</summary>
        [Fact]
        public void AnAdShowsBetweenLevelsAndResetsThePlayTime()
        {
            using (var play = new Play(DeathSeed))
            {
                LevelManager dead = DieOnFloorOne(play);
                AdsPlacement placement = MonetizationManager.Instance.AdsPlacements[0];
                // One second past AdInterval makes the next reload show an ad.
                GameManager.TimePlayedSinceAd = MonetizationManager.Instance.AdInterval + 1;
                play.Do("tap");
                Assert.True(play.Until(() => SceneLoader.Instance.Paused, 5f), "paused");
                // The pause comes after the level scene has been unloaded.
                Assert.False(SceneManager.GetSceneByName(Globals.SceneNames.Level).isLoaded);
                Assert.True(play.Until(() => !SceneLoader.Instance.Paused, 2f), "ad done");
                Assert.Equal(ShowResult.Finished, placement.LatestResult);
                // A finished ad resets the play time to zero.
                Assert.Equal(0, GameManager.TimePlayedSinceAd);
                Assert.True(play.Until(() => LevelManager.SceneInstance != dead && LevelManager.SceneInstance.Started, 15f), "reload");
                play.NoErrors();
            }
        }

        /// <summary>Job 9, not ready in time: the placement gives up after its polls and the load goes on, the play time kept.</summary>
        [Fact]
        public void AnAdNotReadyInTimeLetsTheLoadGoOnWithoutResetting()
        {
            using (var play = new Play(DeathSeed))
            {
                LevelManager dead = DieOnFloorOne(play);
                AdsPlacement placement = MonetizationManager.Instance.AdsPlacements[0];
                // The engine host reports no ad ready, so every poll fails.
                EngineHost.AdsReady = false;
                GameManager.TimePlayedSinceAd = MonetizationManager.Instance.AdInterval + 1;
                play.Do("tap");
                Assert.True(play.Until(() => SceneLoader.Instance.Paused, 5f), "paused");
                float pausedAt = Time.time;
                Assert.True(play.Until(() => !SceneLoader.Instance.Paused, 2f), "timed out");
                // The pause lasts at least RequestRepeatDelay × RequestsToWaitForAd seconds and
                // less than one second.
                Assert.InRange(Time.time - pausedAt, placement.RequestRepeatDelay * placement.RequestsToWaitForAd, 1f);
                Assert.Equal(ShowResult.Failed, placement.LatestResult); // never shown
                // Play time is kept above AdInterval, so it was not reset.
                Assert.True(GameManager.TimePlayedSinceAd > MonetizationManager.Instance.AdInterval);
                Assert.True(play.Until(() => LevelManager.SceneInstance != dead && LevelManager.SceneInstance.Started, 15f), "reload");
                play.NoErrors();
            }
        }

        /// <summary>Job 5's turning rules: sensitivity scales the slide, MaxTurnSpeed clamps it, a wall at a side blocks that side only.</summary>
        [Fact]
        public void TurningScalesWithSensitivityIsClampedAndStopsAtAWall()
        {
            using (var play = new Play(1))
            {
                play.ToLevel();
                Tower tower = Play.Tower;
                // Returns the signed yaw change from one drag followed by three frames for the
                // tower to settle.
                System.Func<string, float> turn = drag =>
                {
                    float before = tower.transform.eulerAngles.y;
                    play.Do(drag, "frames 3");
                    return Mathf.DeltaAngle(before, tower.transform.eulerAngles.y);
                };
                Settings.InputSensitivity = 2f;
                // Doubling the sensitivity doubles the turn: 2 × 200 × 20 / 576 is about 13.9
                // degrees.
                Assert.Equal(2f * 200f * Play.DegreesPerPixel, turn("drag -200 0.5"), 1);
                Settings.InputSensitivity = 1f;
                // 2000 px in 0.2 s would be 69 degrees; at most MaxTurnSpeed for the slide's frames.
                Assert.InRange(-turn("drag 2000 0.2"), 10f, tower.MaxTurnSpeed * (0.2f + 2f / 60f) + 0.5f);

                // A wall at the ball's right side, as a floor's edge is when the ball is inside the floor.
                GameObject wall = new GameObject("Wall");
                BoxCollider box = wall.AddComponent<BoxCollider>();
                // A box 0.2 wide, 6 high and 1 deep, set 0.38 to the ball's right in x.
                box.size = new Vector3(0.2f, 6f, 1f);
                wall.transform.position = Play.Ball.transform.position + new Vector3(0.38f, 0f, 0f);
                // Six frames let the tower's checkers notice the new collider.
                play.Do("frames 6");
                Assert.False(tower.TurningRightAllowed);
                // A negative drag turns the tower in the blocked direction, so it gives no turn,
                // while the opposite drag still turns it fully.
                Assert.Equal(0f, turn("drag -200 0.3"));
                Assert.Equal(-200f * Play.DegreesPerPixel, turn("drag 200 0.3"), 1);
                // Moving the wall by 0.76 puts it 0.38 to the ball's left, mirroring the checks.
                wall.transform.position -= new Vector3(0.76f, 0f, 0f);
                play.Do("frames 6");
                Assert.True(tower.TurningRightAllowed && !tower.TurningLeftAllowed);
                Assert.Equal(0f, turn("drag 200 0.3"));
                Assert.Equal(200f * Play.DegreesPerPixel, turn("drag -200 0.3"), 1);
                Assert.True(Play.Ball.Live);
                play.NoErrors();
            }
        }
    }
}
