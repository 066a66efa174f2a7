using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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
                s.PlayTutorial();
                string tutorial = s.Do(() => s.Map.Title);
                s.ResumeSavedLevel(1);
                s.Do(() =>
                {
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
                s.Until(() => s.State == "BOOT", "boot");
                s.Press(512, 384);
                s.Until(() => s.State == "MENU", "menu");
                s.PressKey(Keys.Escape);
                s.Do(() => { });
                Assert.Equal("MENU", s.Do(() => s.State));
            });
        }

        [Fact]
        public void ACameraInTheSouthWestCornerSpotsALitPlayer()
        {
            GameSession.Play(s =>
            {
                s.PlayLevel(1);
                // A SW camera sweeps from -150 to -21 degrees, up across its room.
                SecurityCamera camera = null;
                int room = 0;
                s.Do(() =>
                {
                    for (int i = 0; i < s.Map.Rooms.Count && camera == null; i++)
                    {
                        camera = s.Map.Rooms[i].Cameras.FirstOrDefault(c => s.Get<Constants.Orientation>("Orientation", c) == Constants.Orientation.SW);
                        room = i;
                    }
                });
                Assert.NotNull(camera);
                s.Place(camera.Position + new Vector2(0, -120), room);
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                s.Until(() => s.State == "LOSE_GAME", "the camera to catch the player", 20);
                Assert.Equal(string.Format(Constants.LOSE_MESSAGE, camera.FriendlyName).ToUpper(), s.Do(() => s.Message.Message));
            });
        }

        [Fact]
        public void TheTutorialShowsItsTipsAgainAfterAStealAndACatch()
        {
            GameSession.Play(s =>
            {
                s.PlayTutorial();
                // The alarm is taken as disarmed (a 20 s action) so the steal completes.
                s.Do(() => s.Map.Rooms.First(r => r.Alarm != null).Alarm.Disarmed = true);
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                s.StealPainting(true);
                s.Until(() => s.Player.StolenObjective != null, "the steal", 90);
                s.CaughtByTheCamera();
                s.Press(512, 384);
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
                s.PlayTutorial();
                s.Do(() => s.Map.Rooms.First(r => r.Alarm != null).Alarm.Disarmed = true);
                s.StealPainting(false);
                s.Until(() => s.Player.StolenObjective != null, "the steal", 90);
                int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.Windows.Any(w => w.IsEscapeRoute)));
                Vector2 window = s.Do(() =>
                {
                    BoundingSphere sphere = s.Map.Rooms[room].Windows.First(w => w.IsEscapeRoute).GetBoundingSphere();
                    return new Vector2(sphere.Center.X, sphere.Center.Y);
                });
                s.StandBy(window, 30, room);
                s.Press(s.Screen(window));
                s.Until(() => s.State == "LOSE_GAME", "the loss");
                Assert.Equal(Constants.OBJECTIVE_FAIL_MESSAGE.ToUpper(), s.Do(() => s.Message.Message));
            });
        }

        [Fact]
        public void AfterACatchWithAnActionArmedTheNextLevelTakesClicksToWalk()
        {
            GameSession.Play(s =>
            {
                s.PlayTutorial();
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                // Pick lock waits for a door to be clicked.
                s.ChooseAction(ui => ui.GetLockPickBoundingBox(s.Player));
                Assert.True(s.Do(() => s.Get<bool>("awaitingTarget")));
                s.CaughtByTheCamera();
                s.Press(512, 384);
                s.Until(() => s.State == "MENU", "menu", 20);
                s.StartFromMenu();
                Vector2 start = s.Do(() => s.Player.Position);
                Vector2 middle = s.Do(() => s.Get<Vector2>("Midpoint", s.Map.Rooms[s.Player.CurrentRoom]));
                s.Press(s.Screen(middle));
                s.Until(() => Vector2.Distance(s.Player.Position, start) > 10, "the player to walk", 15);
            });
        }
    }

    /// <summary>Presses that wait for the game to see them, the ways into a level, and the moves the slip tests share.</summary>
    static class SlipPlay
    {
        /// <summary>Holds the button until a frame has run with it down, then until one has run with it up.</summary>
        public static void Press(this GameSession s, float x, float y, int button = 1)
        {
            Xdotool(string.Format("mousemove {0} {1} mousedown {2}", (int)x, (int)y, button));
            s.Until(() => IsDown(button), "the game to see the button down");
            s.Do(() => { });
            Xdotool("mouseup " + button);
            s.Until(() => !IsDown(button), "the game to see the button up");
            s.Do(() => { });
        }

        public static void Press(this GameSession s, Vector2 at)
        {
            s.Press(at.X, at.Y);
        }

        public static void Press(this GameSession s, Rectangle target)
        {
            s.Press(target.Center.X, target.Center.Y);
        }

        public static void PressKey(this GameSession s, Keys key)
        {
            Xdotool("keydown " + key);
            s.Until(() => Keyboard.GetState().IsKeyDown(key), "the game to see " + key);
            Xdotool("keyup " + key);
        }

        /// <summary>Boot, menu, Start (the menu always starts the tutorial), intro, play.</summary>
        public static void PlayTutorial(this GameSession s)
        {
            s.Until(() => s.State == "BOOT", "boot");
            s.Press(512, 384);
            s.Until(() => s.State == "MENU", "menu");
            s.StartFromMenu();
        }

        public static void StartFromMenu(this GameSession s)
        {
            s.Press(700, 480);
            s.Until(() => s.State == "DIALOG", "intro");
            s.Press(512, 698);
            s.Until(() => s.State == "GAME", "play");
        }

        /// <summary>A later level as a returning player reaches it: the tutorial, then the Load icon resumes the saved level.</summary>
        public static void PlayLevel(this GameSession s, int level)
        {
            s.PlayTutorial();
            s.ResumeSavedLevel(level);
        }

        public static void ResumeSavedLevel(this GameSession s, int level)
        {
            s.Do(() => s.Get<LoadScreen>("load").SaveGame(level));
            s.Press(s.Do(() => s.Get<PlayerInterface>("ui").GetLoadBoundingBox()));
            s.Until(() => s.State == "SAVE" && s.Get<LoadScreen>("load").GetLoadBoundingBox().Width > 0, "the save slot");
            s.Press(s.Do(() => s.Get<LoadScreen>("load").GetLoadBoundingBox()));
            s.Until(() => s.State == "DIALOG", "the intro of level " + level);
            s.Press(512, 698);
            s.Until(() => s.State == "GAME", "play");
        }

        public static void Place(this GameSession s, Vector2 position, int room)
        {
            s.Do(() =>
            {
                s.Player.Position = position;
                s.Player.LastPosition = position;
                s.Player.CurrentRoom = (byte)room;
            });
        }

        /// <summary>Right click opens the action ring around the player; a click on an icon chooses.</summary>
        public static void ChooseAction(this GameSession s, Func<PlayerInterface, Rectangle> icon)
        {
            s.Press(512, 300, 3);
            s.Until(() => s.Player.ActionMenu, "the action ring");
            s.Press(s.Do(() => icon(s.Get<PlayerInterface>("ui"))));
        }

        /// <summary>Stands in reach of a painting (the target or not), chooses Steal and clicks the painting.</summary>
        public static void StealPainting(this GameSession s, bool target)
        {
            int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.ObjectiveList.Any(o => o.IsObjective == target)));
            Assert.True(room >= 0, "the level has no " + (target ? "target" : "other") + " painting");
            Vector2 painting = s.Do(() =>
            {
                BoundingSphere sphere = s.Map.Rooms[room].ObjectiveList.First(o => o.IsObjective == target).GetBoundingSphere(s.Map.MissionType);
                return new Vector2(sphere.Center.X, sphere.Center.Y);
            });
            s.StandBy(painting, 35, room);
            s.ChooseAction(ui => ui.GetActionBoundingBox(s.Player));
            s.Press(s.Screen(painting));
        }

        /// <summary>Places the player the given distance from a thing on a wall, towards the middle of its room.</summary>
        public static void StandBy(this GameSession s, Vector2 thing, float distance, int room)
        {
            Vector2 inward = Vector2.Normalize(s.Do(() => s.Get<Vector2>("Midpoint", s.Map.Rooms[room])) - thing);
            s.Place(thing + inward * distance, room);
        }

        /// <summary>Stands the lit player under the first camera of the map, which is the tutorial's NE hallway camera.</summary>
        public static void CaughtByTheCamera(this GameSession s)
        {
            int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.Cameras.Count > 0));
            s.Place(s.Do(() => s.Map.Rooms[room].Cameras[0].Position) + new Vector2(0, 100), room);
            s.Until(() => s.State == "LOSE_GAME", "the catch", 20);
        }

        private static bool IsDown(int button)
        {
            MouseState mouse = Mouse.GetState();
            return (button == 1 ? mouse.LeftButton : mouse.RightButton) == ButtonState.Pressed;
        }

        private static void Xdotool(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }
    }
}
