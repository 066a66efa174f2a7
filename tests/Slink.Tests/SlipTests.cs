/*
 * Drives a running game through GameSession to check six player-facing behaviours: loading a later
 * level, Escape on the menu, a south-west camera's sight, tips after a restart, the wrong
 * painting's loss message, and walking after a catch. Each test hands a script to
 * GameSession.Play, reads game state inside s.Do and waits on s.Until with a description and, at
 * times, a larger limit. The SlipPlay extensions bundle the shared moves: starting from the menu,
 * resuming a saved level, stealing a painting and being caught. Each move ends by waiting for the
 * state it expects, so the next step starts from a known screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Minetix.Slink;
using Xunit;

namespace Slink.Tests
{
    /// <summary>
    /// One test per slip mended in f0a5a3f, each through the job the slip broke.
    /// </summary>
    public class SlipTests
    {
        [Fact]
        public void ALevelAfterTheTutorialLoads()
        {
            GameSession.Play(s =>
            {
                // The tutorial has a sentry, whose LEVEL child once counted as a level.
                s.StartLevel(0);
                // The tutorial's title is kept so the level loaded later can be shown to differ
                // from it.
                string tutorial = s.Do(() => s.Map.Title);
                s.ResumeSavedLevel(1);
                s.Do(() =>
                {
                    // Level index 1, a different title, at least one room and GAME mode together
                    // show that the saved level really loaded and play began.
                    Assert.Equal(1, s.Get<int>("CurrentLevel"));
                    Assert.NotEqual(tutorial, s.Map.Title);
                    Assert.NotEmpty(s.Map.Rooms);
                    Assert.Equal("GAME", s.Get<object>("CurrentMode").ToString());
                });
            });
        }

        [Fact]
        public void EscapeOnTheMenuLeavesTheGameInTheMenu()
        {
            GameSession.Play(s =>
            {
                // Waits for BOOT before the centre-screen click at 512, 384 leads on to MENU.
                s.Until(() => s.State == "BOOT", "boot");
                s.Click(512, 384);
                s.Until(() => s.State == "MENU", "menu");
                s.Key("Escape");
                // The empty Do gives the game a turn to process Escape, so the State read that
                // follows does not run before the key has had any effect.
                s.Do(() => { });
                Assert.Equal("MENU", s.Do(() => s.State));
            });
        }

        [Fact]
        public void ACameraInTheSouthWestCornerSpotsALitPlayer()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                // A SW camera sweeps from -150 to -21 degrees, up across its room.
                SecurityCamera camera = null;
                int room = 0;
                s.Do(() =>
                {
                    // The loop condition stops at the first room with an SW camera, so room keeps
                    // that room's index; if no room has one, camera stays null and the assert
                    // below fails.
                    for (int i = 0; i < s.Map.Rooms.Count && camera == null; i++)
                    {
                        camera = s.Map.Rooms[i].Cameras.FirstOrDefault(c => s.Get<Constants.Orientation>("Orientation", c) == Constants.Orientation.SW);
                        room = i;
                    }
                });
                Assert.NotNull(camera);
                // Puts the player 120 units up the screen (negative Y) from the camera, inside the
                // sweep described above.
                s.Place(camera.Position + new Vector2(0, -120), room);
                // Choosing the flashlight is what makes the player lit.
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                s.Until(() => s.State == "LOSE_GAME", "the camera to catch the player", 20);
                // The expected text is LOSE_MESSAGE formatted with the camera's FriendlyName, then
                // upper-cased as the message box shows it.
                Assert.Equal(string.Format(Constants.LOSE_MESSAGE, camera.FriendlyName).ToUpper(), s.Do(() => s.Message.Message));
            });
        }

        [Fact]
        public void TheTutorialShowsItsTipsAgainAfterAStealAndACatch()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                // The alarm is taken as disarmed (a 20 s action) so the steal completes.
                s.Do(() => s.Map.Rooms.First(r => r.Alarm != null).Alarm.Disarmed = true);
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                s.StealPainting(true);
                // A limit of 90 allows for the time the steal action takes.
                s.Until(() => s.Player.StolenObjective != null, "the steal", 90);
                s.CaughtByTheCamera();
                s.Click(512, 384);
                // The click on screen centre after the catch leads back to MENU; restarting from
                // there must show TIPS[0] again.
                s.Until(() => s.State == "MENU", "menu", 20);
                s.StartFromMenu();
                s.Until(() => s.Message.DisplayMessage && s.Message.Message == Constants.TIPS[0].ToUpper(), "the first tip at the start", 10);
            });
        }

        [Fact]
        public void TheWrongPaintingInTheTutorialEndsWithTheFailureMessage()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                s.Do(() => s.Map.Rooms.First(r => r.Alarm != null).Alarm.Disarmed = true);
                s.StealPainting(false);
                s.Until(() => s.Player.StolenObjective != null, "the steal", 90);
                // FindIndex gives -1 when no room has an escape-route window, and Rooms[-1] below
                // would then throw.
                int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.Windows.Any(w => w.IsEscapeRoute)));
                Vector2 window = s.Do(() =>
                {
                    BoundingSphere sphere = s.Map.Rooms[room].Windows.First(w => w.IsEscapeRoute).GetBoundingSphere();
                    return new Vector2(sphere.Center.X, sphere.Center.Y);
                });
                // Standing within 30 units of the escape window and clicking its screen position
                // leaves the level carrying the non-target painting.
                s.PlaceNear(window, 30, room);
                s.Click(s.Screen(window));
                s.Until(() => s.State == "LOSE_GAME", "the loss");
                Assert.Equal(Constants.OBJECTIVE_FAIL_MESSAGE.ToUpper(), s.Do(() => s.Message.Message));
            });
        }

        [Fact]
        public void AfterACatchWithAnActionArmedTheNextLevelTakesClicksToWalk()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                // Pick lock waits for a door to be clicked.
                s.ChooseAction(ui => ui.GetLockPickBoundingBox(s.Player));
                // A true awaitingTarget shows the lock pick is still armed when the catch happens.
                Assert.True(s.Do(() => s.Get<bool>("awaitingTarget")));
                s.CaughtByTheCamera();
                s.Click(512, 384);
                s.Until(() => s.State == "MENU", "menu", 20);
                s.StartFromMenu();
                Vector2 start = s.Do(() => s.Player.Position);
                // The current room's Midpoint gives a click target; the walk counts once the
                // player is more than 10 units from start.
                Vector2 middle = s.Do(() => s.Get<Vector2>("Midpoint", s.Map.Rooms[s.Player.CurrentRoom]));
                s.Click(s.Screen(middle));
                s.Until(() => Vector2.Distance(s.Player.Position, start) > 10, "the player to walk", 15);
            });
        }
    }

    /// <summary>The ways back into a level and the moves the slip tests share.</summary>
    static class SlipPlay
    {
        public static void StartFromMenu(this GameSession s)
        {
            // The first click leads from MENU to the intro DIALOG and the second from DIALOG to
            // GAME.
            s.Click(700, 480);
            s.Until(() => s.State == "DIALOG", "intro");
            s.Click(512, 698);
            s.Until(() => s.State == "GAME", "play");
        }

        public static void ResumeSavedLevel(this GameSession s, int level)
        {
            // Writes a save for the level straight through the load screen, then opens it with the
            // UI's load button as a player would.
            s.Do(() => s.Get<LoadScreen>("load").SaveGame(level));
            s.Click(s.Do(() => s.Get<PlayerInterface>("ui").GetLoadBoundingBox()));
            // Waits for a slot box of non-zero width as well as SAVE, since the slot can only be
            // clicked once it has a size.
            s.Until(() => s.State == "SAVE" && s.Get<LoadScreen>("load").GetLoadBoundingBox().Width > 0, "the save slot");
            s.Click(s.Do(() => s.Get<LoadScreen>("load").GetLoadBoundingBox()));
            s.Until(() => s.State == "DIALOG", "the intro of level " + level);
            s.Click(512, 698);
            s.Until(() => s.State == "GAME", "play");
        }

        /// <summary>Stands in reach of a painting (the target or not), chooses Steal and clicks the painting.</summary>
        public static void StealPainting(this GameSession s, bool target)
        {
            // Finds the first room holding a painting whose IsObjective equals target; the assert
            // turns a -1 into a readable failure before Rooms[room] is used.
            int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.ObjectiveList.Any(o => o.IsObjective == target)));
            Assert.True(room >= 0, "the level has no " + (target ? "target" : "other") + " painting");
            Vector2 painting = s.Do(() =>
            {
                BoundingSphere sphere = s.Map.Rooms[room].ObjectiveList.First(o => o.IsObjective == target).GetBoundingSphere(s.Map.MissionType);
                return new Vector2(sphere.Center.X, sphere.Center.Y);
            });
            // Standing within 35 units keeps the painting in reach before Steal is chosen and the
            // painting clicked.
            s.PlaceNear(painting, 35, room);
            s.ChooseAction(ui => ui.GetActionBoundingBox(s.Player));
            s.Click(s.Screen(painting));
        }

        /// <summary>Stands the lit player under the first camera of the map, which is the tutorial's NE hallway camera.</summary>
        public static void CaughtByTheCamera(this GameSession s)
        {
            int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.Cameras.Count > 0));
            // Places the player 100 units below the first camera of the first room that has one,
            // then waits up to 20 for LOSE_GAME.
            s.Place(s.Do(() => s.Map.Rooms[room].Cameras[0].Position) + new Vector2(0, 100), room);
            s.Until(() => s.State == "LOSE_GAME", "the catch", 20);
        }
    }
}
