using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Minetix.Slink;
using Xunit;

namespace Slink.Tests
{
    /// <summary>
    /// Losing (caught, beam, alarm, time), the action ring's flashlight, run and argon spray,
    /// light and shadow, and the tutorial's tips and ending. Level 0 is the tutorial, level 1 the
    /// two-floor theft.
    /// </summary>
    public class DangerTests
    {
        [Fact]
        public void StealingWithTheAlarmArmedSoundsTheAlertAndLoses()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                Objective art = s.Do(() => s.Map.Rooms[s.Player.CurrentRoom].ObjectiveList[0]);
                Vector3 target = s.Do(() => art.GetBoundingSphere(s.Map.MissionType).Center);
                Walk(s, new Vector2(target.X, target.Y));
                s.ChooseAction(ui => ui.GetActionBoundingBox(s.Player));
                Vector2 click = s.Screen(new Vector2(target.X, target.Y));
                s.Click(click);
                s.Until(() => s.State == "LOSE_GAME", "the loss");
                s.Do(() =>
                {
                    Assert.Equal(Constants.DISARM_FAIL_MESSAGE.ToUpper(), s.Message.Message);
                    Assert.True(s.Message.DisplayMessage);
                    Assert.False(s.Get<GameTimer>("gameTimer").bTimeUp);
                    // The alert was started and not stopped (the placeholder sound lasts a second).
                    Assert.True(s.Get<Dictionary<string, SoundEffectInstance>>("playing", s.Sound).ContainsKey("alert"));
                });
            });
        }

        [Fact]
        public void TheGuardCatchesThePlayerWhoWalksUpToHim()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                Room room = s.Do(() => s.Map.Rooms.Find(r => r.Guards.Count > 0));
                Guard guard = s.Do(() => room.Guards[0]);
                // Set down in the guard's room, away from him, then walk at him.
                s.Place(s.Do(() => Inside(guard.Position, Centre(room), 90)), room.Index);
                Vector2 click = s.Screen(s.Do(() => guard.Position));
                s.Click(click);
                AssertPinched(s, "SECURITY GUARD");
                AssertTheBeamEndsAtTheNearestWall(s, guard, room, 1f);
            });
        }

        [Fact]
        public void TheCameraCatchesThePlayerWhoStepsIntoTheLightItWatches()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                Room room = s.Do(() => s.Map.Rooms.Find(r => r.Cameras.Count > 0));
                // From a dark spot of the room into the lamp's light, at the point of it in line
                // with the camera's corner, which the camera's sweep passes over most.
                Vector2 camera = s.Do(() => room.Cameras[0].Position);
                LightSource lamp = s.Do(() => room.Lights[0]);
                Vector2 lit = s.Do(() => new Vector2(MathHelper.Clamp(camera.X, lamp.Position.X - lamp.Range + 10, lamp.Position.X + lamp.Range - 10), lamp.Position.Y));
                s.Place(s.Do(() => Dark(s.Map, room)), room.Index);
                Walk(s, lit);
                AssertPinched(s, "SECURITY CAMERA");
            });
        }

        [Fact]
        public void TheSentryCatchesThePlayerWhoWalksUpToHim()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                Sentry sentry = s.Do(() => s.Map.Sentries[0]);
                // A round through the archway into the next room: on the way back from its last
                // waypoint a sentry is still in that waypoint's room.
                s.Do(() =>
                {
                    Room first = s.Map.Rooms[sentry.CurrentRoom];
                    Door arch = first.Doors.Find(d => d.Type == Constants.DoorTypes.OPEN_ARCHWAY);
                    Room second = s.Map.Rooms[arch.ConnectsTo];
                    Vector2 door = new Vector2(arch.GetBoundingSphere().Center.X, arch.GetBoundingSphere().Center.Y);
                    Sentry round = new Sentry(new List<Vector2> { Inside(door, Centre(first), 40), Inside(door, Centre(second), 40) },
                        new List<int> { first.Index, second.Index }, first.Level);
                    GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.01));
                    bool started = false;
                    for (int i = 0; i < 2000 && !(started && s.Get<byte>("nextNodeIndex", round) == 0); i++)
                    {
                        round.Update(step, s.Player, s.Map.Rooms, s.Message);
                        started |= s.Get<byte>("nextNodeIndex", round) == 1;
                    }
                    Assert.Equal(0, s.Get<byte>("nextNodeIndex", round));
                    round.Update(step, s.Player, s.Map.Rooms, s.Message);
                    Assert.Equal(second.Index, round.CurrentRoom);
                });
                s.Place(s.Do(() => Inside(sentry.Position, Centre(s.Map.Rooms[sentry.CurrentRoom]), 70)), sentry.CurrentRoom);
                Stopwatch watch = Stopwatch.StartNew();
                while (s.State == "GAME" && watch.Elapsed.TotalSeconds < 60)
                {
                    // He keeps walking his round, so the player heads for where he is now.
                    Vector2 click = s.Screen(s.Do(() => sentry.Position));
                    s.Click(click);
                    s.WaitFor(() => s.State != "GAME", 2);
                }
                AssertPinched(s, "SECURITY GUARD");
                AssertTheBeamEndsAtTheNearestWall(s, sentry, s.Do(() => s.Map.Rooms[sentry.CurrentRoom]), 1f);
            });
        }

        [Fact]
        public void CrossingASecurityBeamLoses()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                Room room;
                Beam beam;
                Vector2 doorway = BeamDoorway(s, out room, out beam);
                s.Place(Inside(doorway, s.Do(() => Centre(room)), 20), room.Index);
                // The beam bobs up and down the doorway (one step an update); step in while it is low.
                s.Until(() => Vector2.Distance(beam.Position, doorway) < 12, "the beam to come down", 90);
                Walk(s, doorway);
                s.Until(() => s.State == "LOSE_GAME", "the beam to trip", 60);
                s.Do(() =>
                {
                    Assert.Equal(Constants.BEAM_MESSAGE.ToUpper(), s.Message.Message);
                    Assert.False(s.Get<GameTimer>("gameTimer").bTimeUp);
                });
            });
        }

        [Fact]
        public void RunningOutOfTimeLosesAndTheLoseScreenWaitsFiveSecondsForAClick()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                // Two seconds left and a frame that takes seven, from 0:58 of game time to 1:05:
                // the clock stops at nought, and runs out.
                s.Do(() =>
                {
                    s.Get<GameTimer>("gameTimer").Time = new DateTime(1, 1, 1, 1, 0, 2);
                    s.Set("previousSecs", 58);
                    typeof(SlinkGame).GetMethod("HandleGameState", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(s.Game, new object[] { new GameTime(TimeSpan.FromSeconds(65), TimeSpan.FromSeconds(0.02)) });
                    Assert.Equal(new DateTime(1, 1, 1, 1, 0, 0), s.Get<GameTimer>("gameTimer").Time);
                });
                s.Until(() => s.State == "LOSE_GAME", "time to run out", 10);
                s.Do(() =>
                {
                    Assert.True(s.Get<GameTimer>("gameTimer").bTimeUp);
                    Assert.Equal(Constants.TIME_OUT_MESSAGE.ToUpper(), s.Message.Message);
                    Assert.True(s.Message.DisplayMessage);
                });
                // A click in the first five seconds does not leave the lose screen; one after does.
                s.Click(512, 384);
                Assert.True(s.Do(() => s.Get<float>("pauseTime") < 5f && s.State == "LOSE_GAME"), "the lose screen left within five seconds");
                s.Until(() => s.Get<float>("pauseTime") >= 5f || s.State == "MENU", "five seconds of the lose screen");
                s.Click(512, 384);
                s.Until(() => s.State == "MENU", "the menu", 5);
            });
        }

        [Fact]
        public void FlashlightAndRunAreSwitchedFromTheActionRing()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                s.Until(() => s.Player.IsFlashlightOn && s.Player.InLight, "the flashlight on");
                s.ChooseAction(ui => ui.GetFlashLightBoundingBox(s.Player));
                s.Until(() => !s.Player.IsFlashlightOn, "the flashlight off");

                s.ChooseAction(ui => ui.GetRunBoundingBox(s.Player));
                Assert.True(s.Do(() => s.Player.IsRunning));
                Vector2 to = s.Do(() => Centre(s.Map.Rooms[s.Player.CurrentRoom]));
                Vector2 click = s.Screen(to);
                s.Click(click);
                s.Until(() => s.Player.NoiseLevel == 20, "running footsteps");
                s.ChooseAction(ui => ui.GetRunBoundingBox(s.Player));
                Assert.False(s.Do(() => s.Player.IsRunning));
                // The flashlight's beam reaches a quarter past the nearest wall it meets.
                AssertTheBeamEndsAtTheNearestWall(s, s.Player, s.Do(() => s.Map.Rooms[s.Player.CurrentRoom]), 1.25f);
            });
        }

        [Fact]
        public void ArgonSprayShowsTheBeamAndRunsOutAfterFiveUses()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                Room room;
                Beam beam;
                Vector2 doorway = BeamDoorway(s, out room, out beam);
                // A step toward the doorway turns the player to face it (the spray only works
                // facing the door's way: south-west for a door on the south-west wall), short of the beam.
                Vector2[] from = { new Vector2(1, 1), new Vector2(-1, 1), new Vector2(-1, -1), new Vector2(1, -1) };
                Vector2 away = Vector2.Normalize(from[s.Do(() => (int)beam.ParentDoor.Orientation)]);
                s.Place(doorway + away * 40, room.Index);
                Walk(s, doorway + away * 25);
                for (int uses = 5; uses > 0; uses--)
                {
                    s.ChooseAction(ui => ui.GetSprayBoundingBox(s.Player));
                    Assert.Equal(uses - 1, s.Do(() => (int)s.Player.SprayCount));
                    s.Until(() => !s.Player.bUseSpray, "the spray to finish", 40);
                    Assert.True(s.Do(() => beam.DrawBeam), "the beam shows after spray " + (6 - uses));
                    // Each slot of the can's pool holds a particle of its own, and the live ones are counted.
                    s.Do(() =>
                    {
                        Assert.Equal(s.Player.spray.Capacity, s.Player.spray.particles.Distinct().Count());
                        Assert.Equal(s.Player.spray.particles.Count(p => p.IsAlive), s.Player.spray.numberOfActiveParticles);
                    });
                }
                s.ChooseAction(ui => ui.GetSprayBoundingBox(s.Player));
                s.Do(() =>
                {
                    Assert.Equal(0, s.Player.SprayCount);
                    Assert.False(s.Player.bUseSpray);
                });
            });
        }

        [Fact]
        public void ThePlayerIsLitUnderALampAndHiddenInShadow()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(1);
                Room room = s.Do(() => s.Map.Rooms[s.Player.CurrentRoom]);
                Walk(s, s.Do(() => Dark(s.Map, room)));
                s.Until(() => !s.Player.InLight, "the player hidden");
                Walk(s, s.Do(() => room.Lights[0].Position));
                s.Until(() => s.Player.InLight, "the player lit");

                // In a room that lists a fluorescent tube before a wall lamp, only the tube flickers.
                s.Do(() =>
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml("<ROOM><ID>0</ID><NAME>Hall</NAME><TYPE>0</TYPE><X>0</X><Y>0</Y><WIDTH>200</WIDTH><HEIGHT>200</HEIGHT><LIGHTS>" +
                        "<LIGHT><LOCATION>4</LOCATION><POS_X>100</POS_X><POS_Y>0</POS_Y><TYPE>7</TYPE></LIGHT>" +
                        "<LIGHT><LOCATION>0</LOCATION><POS_X>50</POS_X><POS_Y>-40</POS_Y><TYPE>0</TYPE></LIGHT></LIGHTS></ROOM>");
                    Room hall = new Room(doc.DocumentElement, 0, "Ground Floor");
                    Assert.True(s.Get<bool>("Flicker", hall.Lights[0]));
                    Assert.False(s.Get<bool>("Flicker", hall.Lights[1]));
                });
            });
        }

        [Fact]
        public void EachTutorialTipAppearsWhereThePlayerReachesItsSpot()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                // Watchers that see nobody (being caught has its own tests), restored below.
                float guardSight = Constants.ENEMY_SIGHT_RANGE_SQUARED, cameraSight = Constants.CAMERA_SIGHT_RANGE_SQUARED;
                s.Do(() => Constants.ENEMY_SIGHT_RANGE_SQUARED = Constants.CAMERA_SIGHT_RANGE_SQUARED = 0);
                try
                {
                    VisitTips(s);
                }
                finally
                {
                    s.Do(() => { Constants.ENEMY_SIGHT_RANGE_SQUARED = guardSight; Constants.CAMERA_SIGHT_RANGE_SQUARED = cameraSight; });
                }
            });
        }

        /// <summary>The first tip shows at the start; each later one where the player walks into its spot.</summary>
        private static void VisitTips(GameSession s)
        {
            s.Until(() => s.Message.DisplayMessage && s.Message.Message == Constants.TIPS[0].ToUpper(), "the first tip at the start");
            int count = s.Do(() => s.Get<Tutorial>("tutorial").SphereList.Count);
            for (int i = 1; i < count; i++)
            {
                BoundingSphere spot = s.Do(() => s.Get<Tutorial>("tutorial").SphereList[i]);
                Vector2 centre = new Vector2(spot.Center.X, spot.Center.Y);
                int room = s.Do(() => RoomAt(s.Map, centre));
                Vector2 from = s.Do(() => Inside(centre, Centre(s.Map.Rooms[room]), spot.Radius + 12));
                s.Place(from, room);
                s.Until(() => !s.Message.DisplayMessage, "no tip away from spot " + i);
                // Half way into the spot (the beam's doorway is at the middle of one).
                Vector2 click = s.Screen(Inside(centre, from, spot.Radius / 2));
                s.Click(click);
                s.Until(() => s.Message.DisplayMessage && s.Message.TipIndex == i && s.Message.Message == Constants.TIPS[i].ToUpper(), "tip " + i);
            }
        }

        [Fact]
        public void StealingThePaintingAndEscapingEndsTheTutorial()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                Objective art = s.Do(() => s.Map.Rooms[s.Map.ObjectiveRoomIndex].ObjectiveList[s.Map.ObjectiveArtIndex]);
                Vector3 target = s.Do(() => art.GetBoundingSphere(s.Map.MissionType).Center);
                Vector2 painting = new Vector2(target.X, target.Y);
                s.Do(() =>
                {
                    // The alarm is taken as disarmed (tested with the other actions).
                    s.Map.Rooms.Find(r => r.Alarm != null).Alarm.Disarmed = true;
                });
                int room = s.Do(() => s.Map.ObjectiveRoomIndex);
                s.Place(s.Do(() => Inside(painting, Centre(s.Map.Rooms[room]), 60)), room);
                Walk(s, painting);
                s.ChooseAction(ui => ui.GetActionBoundingBox(s.Player));
                Vector2 click = s.Screen(painting);
                s.Click(click);
                s.Until(() => s.Player.StolenObjective == art, "the painting stolen", 60);
                Assert.Equal("GAME", s.State);

                Window window = s.Do(() => s.Map.Rooms[0].Windows.Find(w => w.IsEscapeRoute));
                Vector3 sill = s.Do(() => window.GetBoundingSphere().Center);
                s.Place(s.Do(() => Inside(new Vector2(sill.X, sill.Y), Centre(s.Map.Rooms[0]), 35)), 0);
                click = s.Screen(new Vector2(sill.X, sill.Y));
                s.Click(click);
                s.Until(() => s.State == "END_LEVEL", "the end of the tutorial");
                s.Until(() => s.Message.DisplayMessage && s.Message.Message == Constants.END_TUTORIAL_MESSAGE.ToUpper(), "the end message");
            });
        }

        /// <summary>Walks with a click and waits until the player has stopped (or the walk ended the play).</summary>
        private static void Walk(GameSession s, Vector2 world)
        {
            Vector2 start = s.Do(() => s.Player.Position);
            Vector2 click = s.Screen(world);
            s.Click(click);
            s.Until(() => s.State != "GAME" || (!s.Player.bMove && s.Player.Position != start), "the walk to " + world, 60);
        }

        /// <summary>The middle of the first doorway that a beam guards, with its room and beam.</summary>
        private static Vector2 BeamDoorway(GameSession s, out Room room, out Beam beam)
        {
            Room beamRoom = s.Do(() => s.Map.Rooms.Find(r => r.Beams.Count > 0));
            beam = s.Do(() => beamRoom.Beams[0]);
            room = beamRoom;
            Beam doorBeam = beam;
            Vector3 centre = s.Do(() => doorBeam.ParentDoor.GetBoundingSphere().Center);
            return new Vector2(centre.X, centre.Y);
        }

        /// <summary>
        /// Stands a player, guard or sentry 60 units from a wall sphere of its room, facing it
        /// from the room's centre, where the view ray meets spheres at several distances; with the
        /// room's spheres listed either way round, the flashlight's range (125, times the stretch)
        /// is cut at the nearest of them.
        /// </summary>
        private static void AssertTheBeamEndsAtTheNearestWall(GameSession s, object watcher, Room room, float stretch)
        {
            s.Do(() =>
            {
                Type type = watcher.GetType();
                Vector2 target = Vector2.Zero, from = Vector2.Zero;
                foreach (BoundingSphere wall in room.RoomBoundingSpheres)
                {
                    target = new Vector2(wall.Center.X, wall.Center.Y);
                    from = Inside(target, Centre(room), 60);
                    Ray aim = new Ray(new Vector3(from, 0), Vector3.Normalize(new Vector3(target - from, 0)));
                    if (room.RoomBoundingSpheres.Select(b => aim.Intersects(b)).Where(h => h.HasValue).Select(h => Math.Round(h.Value, 1)).Distinct().Count() > 1)
                    {
                        break;
                    }
                }
                type.GetProperty("Position").SetValue(watcher, from);
                type.GetProperty("Direction").SetValue(watcher, (float)(Math.Atan2(target.Y - from.Y, target.X - from.X) + MathHelper.TwoPi) % MathHelper.TwoPi);
                MethodInfo adjust = type.GetMethod("AdjustFlashlight", BindingFlags.Instance | BindingFlags.NonPublic);
                object[] args = adjust.GetParameters().Length == 1 ? new object[] { room } : new object[] { target, room };
                for (int order = 0; order < 2; order++)
                {
                    adjust.Invoke(watcher, args);
                    Ray ray = s.Get<Ray>("viewRay", watcher);
                    List<float> hits = room.RoomBoundingSpheres.Select(b => ray.Intersects(b)).Where(h => h.HasValue).Select(h => h.Value).ToList();
                    Assert.True(hits.Max() - hits.Min() > 0.1f, "the beam meets walls at one distance only");
                    Assert.Equal(stretch * 125f * MathHelper.Clamp(hits.Min() / 125f, 0.15f, 1f), s.Get<LightSource>("flashlight", watcher).Range, 3);
                    room.RoomBoundingSpheres.Reverse();
                }
            });
        }

        private static void AssertPinched(GameSession s, string name)
        {
            s.Until(() => s.State == "LOSE_GAME", "the player caught", 60);
            s.Do(() =>
            {
                Assert.Equal(string.Format(Constants.LOSE_MESSAGE, name).ToUpper(), s.Message.Message);
                Assert.True(s.Message.DisplayMessage);
                Assert.False(s.Get<GameTimer>("gameTimer").bTimeUp);
            });
        }

        /// <summary>The first room whose floor holds the point (floors that overlap need the room named instead).</summary>
        private static int RoomAt(Map map, Vector2 p)
        {
            for (int i = 0; i < map.Rooms.Count; i++)
            {
                Room r = map.Rooms[i];
                Vector2 u = r.NW_Wall[2] - r.NW_Wall[0], v = r.SW_Wall[3] - r.SW_Wall[0], d = p - r.NW_Wall[0];
                float det = u.X * v.Y - u.Y * v.X;
                float a = (d.X * v.Y - d.Y * v.X) / det, b = (u.X * d.Y - u.Y * d.X) / det;
                if (a > 0 && a < 1 && b > 0 && b < 1)
                {
                    return i;
                }
            }
            throw new Exception("no room at " + p);
        }

        private static Vector2 Centre(Room r)
        {
            return (r.NW_Wall[2] + r.SW_Wall[3]) / 2;
        }

        /// <summary>The point at a distance from a spot, toward a room's centre.</summary>
        private static Vector2 Inside(Vector2 spot, Vector2 centre, float distance)
        {
            return spot + Vector2.Normalize(centre - spot) * distance;
        }

        /// <summary>A point of the room, on the way from its west corner to its centre, that no lamp reaches.</summary>
        private static Vector2 Dark(Map map, Room room)
        {
            for (float f = 0.15f; f < 1; f += 0.05f)
            {
                Vector2 p = Vector2.Lerp(room.NW_Wall[0], Centre(room), f);
                if (map.Rooms.TrueForAll(r => r.Level != room.Level || r.Lights.TrueForAll(l =>
                    Math.Max(Math.Abs(l.Position.X - p.X), Math.Abs(l.Position.Y - p.Y)) > l.Range + 20)))
                {
                    return p;
                }
            }
            throw new Exception("no dark spot");
        }
    }
}
