using System;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Minetix.Slink;
using Xunit;

namespace Slink.Tests
{
    /// <summary>
    /// Play through the levels of Data/levels.dat with the mouse: walking, doors, lock picking,
    /// stairs, listening, the theft and the escapes. Click targets come from the loaded map's
    /// objects; the player is set down beside an object only to save the walk, and the action
    /// itself is clicked.
    /// </summary>
    public class PlayTests
    {
        [Fact]
        public void AClickWalksThePlayerTheCameraFollowsAWallStopsHimAndTheWheelTurnsHim()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                Room room = s.Do(() => s.Map.Rooms[s.Player.CurrentRoom]);
                Vector2 start = s.Do(() => s.Player.Position);
                int startX = s.Get<int>("globalX");
                Vector2 target = Toward(start, Middle(s, room), 60);

                ClickWorld(s, target);
                s.Until(() => !s.Player.bMove && Vector2.Distance(s.Player.Position, start) > 30, "the end of the walk");
                Vector2 end = s.Do(() => s.Player.Position);
                // He stops short by at most the step of one slow frame.
                Assert.True(Vector2.Distance(end, target) < 20, "he stopped at " + end + ", not at " + target + " from " + start);
                // The camera follows a frame behind: it centres the player before he moves.
                s.Until(() => s.Get<int>("globalX") == (int)(Constants.FIXED_DRAWING_WIDTH / 2 - s.Player.Position.X)
                    && s.Get<int>("globalY") == (int)(Constants.FIXED_DRAWING_HEIGHT / 2 - s.Player.Position.Y), "the camera to centre the player", 5);
                Assert.NotEqual(startX, s.Get<int>("globalX"));

                // A click far beyond the south-east wall: he stops at the wall, inside the room.
                float width = s.Get<float>("Width", room);
                float height = s.Get<float>("Height", room);
                ClickWorld(s, RoomPoint(s, room, width / 2, height + 150));
                s.Until(() => !s.Player.bMove, "the stop at the wall", 20);
                s.Do(() =>
                {
                    Vector2 at = RoomCoordinates(s, room, s.Player.Position);
                    Assert.InRange(at.Y, height - 40, height);
                    Assert.InRange(at.X, 0, width);
                    Assert.Same(room, s.Map.Rooms[s.Player.CurrentRoom]);
                });

                // Wheel up turns him 45 degrees one way, wheel down back.
                float facing = s.Do(() => s.Player.Direction);
                s.Wheel(4, 1);
                s.Until(() => Math.Abs(Turn(s.Player.Direction, facing) - MathHelper.PiOver4) < 0.01f, "a turn on wheel up");
                s.Wheel(5, 1);
                s.Until(() => Math.Abs(Turn(s.Player.Direction, facing)) < 0.01f, "a turn back on wheel down");
            });
        }

        [Fact]
        public void ADoorOpensAndClosesWithItsSisterAndALockPickUnlocksBothSides()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                int room = FindDoor(s, true);
                Door door = s.Do(() => s.Map.Rooms[room].Doors.Find(d => d.Type == Constants.DoorTypes.CLOSED_DOOR && d.Unlocked));
                Door sister = s.Do(() => s.Map.GetSisterDoor(door));
                Vector2 doorCenter = Center(door.GetBoundingSphere());

                // Out of range a click on the door leaves it shut.
                s.PlaceNear(doorCenter, 80, room);
                ClickWorld(s, doorCenter);
                Assert.False(s.Do(() => door.IsOpen || sister.IsOpen), "a door opened out of range");

                s.PlaceNear(doorCenter, 30, room);
                ClickWorld(s, doorCenter);
                s.Until(() => door.IsOpen && sister.IsOpen, "the door and its sister to open");
                ClickWorld(s, doorCenter);
                s.Until(() => !door.IsOpen && !sister.IsOpen, "the door and its sister to close");

                room = FindDoor(s, false);
                door = s.Do(() => s.Map.Rooms[room].Doors.Find(d => d.Type == Constants.DoorTypes.CLOSED_DOOR && !d.Unlocked));
                sister = s.Do(() => s.Map.GetSisterDoor(door));
                doorCenter = Center(door.GetBoundingSphere());

                // The lock pick armed but out of range: nothing starts.
                s.PlaceNear(doorCenter, 80, room);
                s.ChooseAction(ui => ui.GetLockPickBoundingBox(s.Player));
                s.Until(() => s.Get<bool>("awaitingTarget"), "the lock pick to be armed");
                ClickWorld(s, doorCenter);
                Assert.False(s.Do(() => s.Player.bInAction || door.Unlocked), "a lock was picked out of range");

                s.PlaceNear(doorCenter, 30, room);
                DateTime picking = DateTime.Now;
                ClickWorld(s, doorCenter);
                Assert.True(s.Do(() => s.Player.bInAction && !door.Unlocked && !sister.Unlocked), "the lock pick did not start");
                s.Until(() => door.Unlocked && sister.Unlocked, "the lock to open on both sides", Constants.PICK_LOCK + 20);
                Assert.True((DateTime.Now - picking).TotalSeconds >= Constants.PICK_LOCK, "the lock opened after " + (DateTime.Now - picking));

                ClickWorld(s, doorCenter);
                s.Until(() => door.IsOpen && sister.IsOpen, "the picked door to open");
            });
        }

        [Fact]
        public void StairsTakeThePlayerToTheOtherFloorWhenTheActionTimerFires()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                System.Timers.Timer timer = s.Get<System.Timers.Timer>("actionTimer");
                int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.Doors.Exists(d => d.Type == Constants.DoorTypes.STAIRS_UP)));
                Door stairs = s.Do(() => s.Map.Rooms[room].Doors.Find(d => d.Type == Constants.DoorTypes.STAIRS_UP));
                Vector2 stairsCenter = Center(stairs.GetBoundingSphere());
                int floor = s.Do(() => s.Map.Rooms[room].Level);
                Assert.NotEqual(floor, stairs.DestinationLevel);

                // Out of range the stairs are not taken.
                s.PlaceNear(stairsCenter, 80, room);
                ClickWorld(s, stairsCenter);
                Assert.False(s.Do(() => timer.Enabled || s.Player.CurrentLevel != floor), "the stairs were taken out of range");

                // In range the click starts the timer and the player goes up when it fires; a
                // longer interval lets the test see him wait for it.
                s.PlaceNear(stairsCenter, 30, room);
                s.Do(() => timer.Interval = 3000);
                ClickWorld(s, stairsCenter);
                Assert.True(s.Do(() => timer.Enabled && s.Player.CurrentLevel == floor), "the stairs did not wait for the action timer");
                // The move waits for the game's own update: a frame that outlasts the timer sees no change.
                Assert.Equal(floor, s.Do(() => { Thread.Sleep(3500); return s.Player.CurrentLevel; }));
                s.Until(() => s.Player.CurrentLevel == stairs.DestinationLevel, "the other floor", 10);
                s.Do(() =>
                {
                    Assert.Equal(stairs.StairDestination, s.Player.Position);
                    Assert.Equal(stairs.ConnectsTo, s.Player.CurrentRoom);
                    Assert.False(timer.Enabled, "the stair timer keeps running");
                });
            });
        }

        [Fact]
        public void DisarmStealAndEscapeEndTheTheftLevelAndSaveTheNextChapter()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                int exitRoom = s.Do(() => s.Map.Rooms.FindIndex(r => r.Windows.Exists(w => w.IsEscapeRoute)));
                Window exit = s.Do(() => s.Map.Rooms[exitRoom].Windows.Find(w => w.IsEscapeRoute));

                // The escape window does nothing without the painting.
                s.PlaceNear(Center(exit.GetBoundingSphere()), 30, exitRoom);
                ClickWorld(s, Center(exit.GetBoundingSphere()));
                Assert.Equal("GAME", s.State);

                int alarmRoom = s.Do(() => s.Map.Rooms.FindIndex(r => r.Alarm != null));
                AlarmSystem alarm = s.Do(() => s.Map.Rooms[alarmRoom].Alarm);
                s.PlaceNear(Center(alarm.GetBoundingSphere()), 30, alarmRoom);
                s.ChooseAction(ui => ui.GetDisarmBoundingBox(s.Player));
                ClickWorld(s, Center(alarm.GetBoundingSphere()));
                s.Until(() => alarm.Disarmed, "the alarm to be disarmed", Constants.DISARM + 20);
                // An alarm on a north-east wall is drawn centred on its position, and is hit there.
                Assert.Equal(new Vector3(100, 50, 0), s.Do(() => new AlarmSystem(new Vector2(100, 50), Constants.Orientation.NE).GetBoundingSphere().Center));

                int artRoom = s.Do(() => s.Map.ObjectiveRoomIndex);
                Objective art = s.Do(() => s.Map.Rooms[artRoom].ObjectiveList[s.Map.ObjectiveArtIndex]);
                Assert.True(art.IsObjective);
                Vector2 artCenter = Center(art.GetBoundingSphere(Constants.MissionTypes.THEFT));
                // The target may hang where a guard patrols or a camera sweeps: they are sent off.
                s.Do(() => { s.Map.Rooms[artRoom].Guards.Clear(); s.Map.Rooms[artRoom].Cameras.Clear(); });
                s.PlaceNear(artCenter, 30, artRoom);
                s.ChooseAction(ui => ui.GetActionBoundingBox(s.Player));
                ClickWorld(s, artCenter);
                s.Until(() => s.Player.StolenObjective == art || s.State != "GAME", "the painting to be stolen", Constants.STEAL + 20);
                Assert.True(s.State == "GAME", s.Message.Message + " room " + artRoom);

                s.PlaceNear(Center(exit.GetBoundingSphere()), 30, exitRoom);
                ClickWorld(s, Center(exit.GetBoundingSphere()));
                s.Until(() => s.State == "END_LEVEL" && s.Message.DisplayMessage && s.Message.Message.ToUpper() == Constants.END_OBJECTIVE_MESSAGE.ToUpper(),
                    "the end of the level with the objective message");

                s.Click(512, 384);
                s.Until(() => s.State == "DIALOG" && s.Get<int>("CurrentLevel") == 2, "the next level's intro");
                LoadScreen slot = new LoadScreen();
                typeof(LoadScreen).GetMethod("LoadGame", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slot, null);
                Assert.Equal(2, slot.SaveLevel);
            });
        }

        [Fact]
        public void AStillPlayerAtAClosedDoorSeesTheFootprintsOfAGuardWithinHearingOnly()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(2);
                int room = s.Do(() => s.Map.Rooms.FindIndex(r => r.Doors.Exists(d =>
                    d.Type == Constants.DoorTypes.CLOSED_DOOR && s.Map.Rooms[d.ConnectsTo].Guards.Count > 0)));
                Door door = s.Do(() => s.Map.Rooms[room].Doors.Find(d => d.Type == Constants.DoorTypes.CLOSED_DOOR && s.Map.Rooms[d.ConnectsTo].Guards.Count > 0));
                Room next = s.Do(() => s.Map.Rooms[door.ConnectsTo]);
                Guard guard = s.Do(() => next.Guards[0]);
                Vector2 doorCenter = Center(door.GetBoundingSphere());
                Vector2 near = Toward(doorCenter, Middle(s, next), 60);

                // He walks up to the door and stands still: listening starts by itself.
                s.PlaceNear(doorCenter, 70, room);
                ClickWorld(s, Toward(doorCenter, Middle(s, s.Map.Rooms[room]), 30));
                s.Until(() => s.Player.IsListening, "the player to listen");
                Assert.False(s.Do(() => door.IsOpen), "the door is open");

                Assert.True(FootprintPixels(s, guard, near) > 20, "no footprints of the guard behind the door");
                float hearing = Constants.PLAYER_HEARING_RANGE;
                Vector2 far = s.Do(() => s.Player.Position + Vector2.Normalize(Middle(s, next) - s.Player.Position) * (hearing + 40));
                Assert.Equal(0, FootprintPixels(s, guard, far));
            });
        }

        [Fact]
        public void TheEscapeWindowEndsTheNonTheftLevelWithItsMessage()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(2);
                Assert.Equal(Constants.MissionTypes.NON_THEFT, s.Do(() => s.Map.MissionType));
                int exitRoom = s.Do(() => s.Map.Rooms.FindIndex(r => r.Windows.Exists(w => w.IsEscapeRoute)));
                Window exit = s.Do(() => s.Map.Rooms[exitRoom].Windows.Find(w => w.IsEscapeRoute));
                s.PlaceNear(Center(exit.GetBoundingSphere()), 30, exitRoom);
                ClickWorld(s, Center(exit.GetBoundingSphere()));
                s.Until(() => s.State == "END_LEVEL" && s.Message.DisplayMessage && s.Message.Message.ToUpper() == Constants.END_TASK_MESSAGE.ToUpper(),
                    "the end of the level with the task message");
            });
        }

        /// <summary>
        /// Puts the guard at a point and counts the orange-red pixels (footprint and sonar) drawn
        /// around it in the next frame.
        /// </summary>
        private static int FootprintPixels(GameSession s, Guard guard, Vector2 at)
        {
            s.Do(() => guard.Position = at);
            Vector2 screen = s.Screen(at);
            Rectangle area = new Rectangle((int)screen.X - 40, (int)screen.Y - 40, 80, 80);
            Color[] pixels = s.Grab(area, () => guard.Position = at);
            return Array.FindAll(pixels, c => c.R > 2 * c.G + 40 && c.R > 2 * c.B + 40).Length;
        }

        /// <summary>A room with a closed door, unlocked or locked, that has a sister.</summary>
        private static int FindDoor(GameSession s, bool unlocked)
        {
            return s.Do(() => s.Map.Rooms.FindIndex(r => r.Doors.Exists(d =>
                d.Type == Constants.DoorTypes.CLOSED_DOOR && d.Unlocked == unlocked && s.Map.GetSisterDoor(d) != null)));
        }

        private static void ClickWorld(GameSession s, Vector2 world)
        {
            s.Click(s.Screen(world));
        }

        private static Vector2 Middle(GameSession s, Room room)
        {
            return s.Get<Vector2>("Midpoint", room);
        }

        private static Vector2 Center(BoundingSphere sphere)
        {
            return new Vector2(sphere.Center.X, sphere.Center.Y);
        }

        private static Vector2 Toward(Vector2 from, Vector2 to, float distance)
        {
            return from + Vector2.Normalize(to - from) * distance;
        }

        /// <summary>The world point at the given distances along the room's NW wall and its SW wall from its west corner.</summary>
        private static Vector2 RoomPoint(GameSession s, Room room, float alongNorthWest, float alongSouthWest)
        {
            float r = (float)Math.Sqrt(3) / 2;
            return s.Get<Vector2>("Origin", room) + new Vector2(r * (alongNorthWest + alongSouthWest), (alongSouthWest - alongNorthWest) / 2);
        }

        /// <summary>The inverse of RoomPoint.</summary>
        private static Vector2 RoomCoordinates(GameSession s, Room room, Vector2 world)
        {
            float r = (float)Math.Sqrt(3) / 2;
            Vector2 d = world - s.Get<Vector2>("Origin", room);
            return new Vector2((d.X / r - 2 * d.Y) / 2, (d.X / r + 2 * d.Y) / 2);
        }

        /// <summary>The turn from one facing to another, in (-pi, pi].</summary>
        private static float Turn(float to, float from)
        {
            float turn = (to - from) % MathHelper.TwoPi;
            if (turn > MathHelper.Pi) turn -= MathHelper.TwoPi;
            if (turn <= -MathHelper.Pi) turn += MathHelper.TwoPi;
            return turn;
        }
    }
}
