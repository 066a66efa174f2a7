/*
 * Loads one level from the levels data file into rooms and sentries, then runs the per-frame
 * updates, collision and sight checks, and drawing over them. LoadLevel reads the file, passes its
 * text through Utility.DecryptData, picks one LEVEL element by position and hands it to
 * ParseLevelData. ParseLevelData fills Rooms floor by floor, builds each sentry, and finally marks
 * one art piece as the objective through ParseObjective. Each frame, Update caches the camera
 * offsets and the game message that DrawSentry and CheckCollision use later, so Update should run
 * before them. The adjacent-room flag and index choose a second room that is drawn and tested
 * alongside the player's current one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using BMGLibrary;

namespace Minetix.Slink
{
    class Map
    {
        #region Fields

        /// <summary>
        /// Resolved against the application's base directory, so the Data folder is found wherever
        /// the process was started from.
        /// </summary>
        private static readonly string FILENAME = Path.Combine(AppContext.BaseDirectory, "Data", "levels.dat");

        /// <summary>
        /// Camera offsets cached by Update and used by DrawSentry, which has no offset parameters
        /// of its own.
        /// </summary>
        private int globalX;
        private int globalY;

        /// <summary>
        /// Position in Rooms of the room holding the objective, set by ParseObjective.
        /// </summary>
        private int objectiveRoomIndex;
        /// <summary>
        /// Position within that room's ObjectiveList of the piece flagged IsObjective.
        /// </summary>
        private int objectiveArtIndex;

        private bool isAlertSounded;

        /// <summary>
        /// Pool of art indices not yet handed out; ParseObjective rebuilds it for each level load.
        /// </summary>
        private List<int> artIndices;

        private List<Sentry> sentries;
        /// <summary>
        /// Shared by ParseObjective for both art assignment and objective choice.
        /// </summary>
        private Random random;

        public string Title = string.Empty;
        public string Intro = string.Empty;
        public string MissionText = string.Empty;
        private string ID = string.Empty;
        public int TimeLimit = 0;
        public Constants.MissionTypes MissionType;

        public List<Room> Rooms;

        public bool bDrawAdjacentRoom = false;

        /// <summary>
        /// Only read while bDrawAdjacentRoom is true; ResetMap parks it at 255, the largest byte
        /// value.
        /// </summary>
        public byte AdjacentRoomIndex;

        public Door ConnectingDoor;

        public bool PlayerCaught = false;

        private SoundManager localSound;

        /// <summary>
        /// Set on every Update call; CheckCollision writes the lose message through it.
        /// </summary>
        private GameMessage localGameMessage;
        #endregion

        #region Properties

        public int ObjectiveRoomIndex
        {
            get { return objectiveRoomIndex; }
            set { objectiveRoomIndex = value; }
        }

        public int ObjectiveArtIndex
        {
            get { return objectiveArtIndex; }
            set { objectiveArtIndex = value; }
        }

        public bool IsAlertSounded
        {
            get { return isAlertSounded; }
            set { isAlertSounded = value; }
        }

        public List<Sentry> Sentries
        {
            get { return sentries; }
            set { sentries = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Rooms and sentries stay null until LoadLevel succeeds, so the update, draw and collision
        /// methods need a loaded level first.
        /// </summary>
        public Map(SoundManager sound)
        {
            random = new Random();
            localSound = sound;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Should only be called after Mission Parameters are set
        /// </summary>
        /// <param name="index">Level to load from list of levels</param>
        /// <returns>True if level was loaded, false if not</returns>
        public bool LoadLevel(int index)
        {
            try
            {
                // Clears the map-wide alert and the adjacent-room drawing before any room is
                // rebuilt.
                IsAlertSounded = false;
                bDrawAdjacentRoom = false;

                // Rooms is replaced before the file is read, so a failed load leaves an empty list
                // rather than the previous level.
                Rooms = new List<Room>();

                string data = File.ReadAllText(FILENAME,  Encoding.UTF8);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(Utility.DecryptData(data));

                // Each LEVEL child of the LEVELS root is one level; index selects by document
                // order, so index 0 is the first LEVEL.
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("LEVELS/LEVEL");

                if (index < xmlNodeList.Count)
                {
                    // Scans to the matching position and parses only that level.
                    for (int i = 0; i < xmlNodeList.Count; i++)
                    {
                        if (i.Equals(index))
                        {
                            ParseLevelData(xmlNodeList[i].OuterXml);
                            break;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Parse individual level data into map definition
        /// </summary>
        /// <param name="levelData">XML data defining a level of the Map</param>
        private void ParseLevelData(string levelData)
        {
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(levelData);

            // Each single-value tag is read as the first match in document order, so a missing tag
            // throws and fails the whole load.
            TimeLimit = Convert.ToInt32(xmlDoc.GetElementsByTagName("TIME")[0].InnerText);

            MissionType = (Constants.MissionTypes)Convert.ToInt32(xmlDoc.GetElementsByTagName("TYPE")[0].InnerText);

            XmlNodeList node = xmlDoc.GetElementsByTagName("NAME");
            // NAME also occurs on floors, so the title is whichever NAME comes first in the
            // level's XML.
            Title = node[0].InnerText.ToUpper();

            node = xmlDoc.GetElementsByTagName("INTRO");
            Intro = node[0].InnerText.ToUpper();

            // After ToUpper a stored "\r\n" is the literal text \R\N; a doubled one becomes a real
            // line break and a single one is removed. Example: "A\R\N\R\NB\R\NC" becomes "A", line
            // break, "BC".
            Intro = Intro.Replace("\\R\\N\\R\\N", "\r\n");
            Intro = Intro.Replace("\\R\\N", "");

            //Get the Floors
            XmlNodeList floors = xmlDoc.GetElementsByTagName("FLOOR");

            for (int i = 0; i < floors.Count; i++)
            {
                // Get the rooms
                XmlNodeList rooms = floors[i].SelectNodes("ROOMS//ROOM");

                for (int j = 0; j < rooms.Count; j++)
                {
                    // Rooms are appended in floor order then file order, and that position is the
                    // room index that sentry rooms, door ConnectsTo and player.CurrentRoom are
                    // used with throughout this class.
                    BuildRoom(rooms[j], Convert.ToInt32(floors[i].SelectSingleNode("INDEX").InnerText), floors[i].SelectSingleNode("NAME").InnerText.ToUpper());
                }
            }

            if (MissionType.Equals(Constants.MissionTypes.NON_THEFT))
            {
                // Only non-theft missions carry objective text; here every \R\N becomes a line
                // break, unlike the intro rule above.
                MissionText = xmlDoc.GetElementsByTagName("OBJECTIVE")[0].InnerText.ToUpper();
                MissionText = MissionText.Replace("\\R\\N", "\r\n");
            }

            // The list must exist before ParseSentry appends to it.
            sentries = new List<Sentry>();
            XmlNodeList sentryNode = xmlDoc.GetElementsByTagName("SENTRY");
            for (int i = 0; i < sentryNode.Count; i++)
            {
                ParseSentry(sentryNode[i].OuterXml);
            }

            // Runs last because it walks the rooms built above.
            ParseObjective();
        }

        /// <summary>
        /// Parse sentry data into in-game object
        /// </summary>
        /// <param name="sentryData">XML data defining a sentry</param>
        private void ParseSentry(string sentryData)
        {
            List<Vector2> waypoints = new List<Vector2>();
            List<int> roomIndices = new List<int>();

            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(sentryData);

            // Each POINT yields one waypoint and its room, so both lists stay the same length and
            // pair up by position.
            XmlNodeList points = xmlDoc.SelectNodes("SENTRY//POINTS//POINT");

            for (int i = 0; i < points.Count; i++)
            {
                waypoints.Add(new Vector2((float)Convert.ToDouble(points[i].SelectSingleNode("X").InnerText), (float)Convert.ToDouble(points[i].SelectSingleNode("Y").InnerText)));
                roomIndices.Add(Convert.ToInt32(points[i].SelectSingleNode("ROOM").InnerText));
            }

            // The sentry's level comes from the single LEVEL element of its SENTRY block.
            sentries.Add(new Sentry(waypoints, roomIndices, Convert.ToInt32(xmlDoc.SelectSingleNode("SENTRY//LEVEL").InnerText)));
        }

        /// <summary>
        /// Update information about which room the player is in, how each room should react to gameplay, etc.
        /// </summary>
        /// <param name="player">The human player</param>
        /// <param name="globalX">Horizontal camera offset that centres the view on the player</param>
        /// <param name="globalY">Vertical camera offset that centres the view on the player</param>
        /// <param name="gameTime"></param>
        public void Update(Player player, int globalX, int globalY, GameTime gameTime, GameMessage gameMessage)
        {
            // Stored for DrawSentry, which runs later in the frame.
            this.globalX = globalX;
            this.globalY = globalY;

            localGameMessage = gameMessage;

            for (int i = 0; i < Rooms.Count; i++)
            {
                // Each room is updated with the mission type and sound manager held by the map.
                Rooms[i].Update(player, globalX, globalY, gameTime, gameMessage, MissionType, localSound);

                if (CheckAlertState(Rooms[i]))
                {
                    // When any room reports an alert, the player's current room is the one
                    // flagged, and the map-wide flag stays true until LoadLevel clears it.
                    Rooms[player.CurrentRoom].IsAlertSounded = true;
                    IsAlertSounded = true;
                }
            }
        }

        public void UpdateSentry(Player player, GameTime gameTime, GameMessage gameMessage, SoundManager sound)
        {
            for (int i = 0; i < sentries.Count; i++)
            {
                // The sound argument is not passed on; each sentry gets the full room list for its
                // own movement and checks.
                sentries[i].Update(gameTime, player, Rooms, gameMessage);
            }
        }

        /// <summary>
        /// True when any sentry on the player's level, in the current room or in the drawn adjacent
        /// room, is within flashlight range.
        /// </summary>
        public bool CheckSentryRange(Player player)
        {
            for (int i = 0; i < sentries.Count; i++)
            {
                if (player.CurrentLevel.Equals(sentries[i].CurrentLevel))
                {
                    if (sentries[i].CurrentRoom.Equals(player.CurrentRoom) || (bDrawAdjacentRoom && sentries[i].CurrentRoom.Equals(AdjacentRoomIndex)))
                    {
                        // Squared distances avoid a square root; with a range of 125, anything up
                        // to 15625 counts.
                        float distance = Vector2.DistanceSquared(player.Position, sentries[i].Position);
                        if (distance <= (Constants.FLASHLIGHT_RANGE * Constants.FLASHLIGHT_RANGE))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool CheckAlertState(Room room)
        {
            if (room.IsAlertSounded)
            {
                return true;
            }

            return false;
        }

        public bool CheckRoomRange(int RoomIndex, Player player)
        {
            // ROOM_RANGE is compared with squared distances, so it acts as a squared radius around
            // four corner points of the room's walls.
            if (Vector2.DistanceSquared(Rooms[RoomIndex].SW_Wall[2], player.Position) < Constants.ROOM_RANGE ||
                Vector2.DistanceSquared(Rooms[RoomIndex].NE_Wall[1], player.Position) < Constants.ROOM_RANGE ||
                Vector2.DistanceSquared(Rooms[RoomIndex].NW_Wall[1], player.Position) < Constants.ROOM_RANGE ||
                Vector2.DistanceSquared(Rooms[RoomIndex].SE_Positions[Rooms[RoomIndex].SE_Positions.Count - 1], player.Position) < Constants.ROOM_RANGE)
            {
                return true;
            }

            return false;
        }

        public void DrawFirstPass(Player player)
        {
            // The adjacent room is drawn before the current one, so the current room is painted
            // over it where they overlap.
            if (bDrawAdjacentRoom)
            {
                Rooms[AdjacentRoomIndex].Draw();
            }

            Rooms[player.CurrentRoom].Draw();
        }

        /// <summary>
        /// Pillars, south walls and south windows go in a second pass, after the first pass, so
        /// they are drawn over what that pass drew.
        /// </summary>
        public void DrawSecondPass(Player player)
        {
            if (bDrawAdjacentRoom)
            {
                Rooms[AdjacentRoomIndex].DrawPillars();
                Rooms[AdjacentRoomIndex].DrawSouthWalls();
                Rooms[AdjacentRoomIndex].DrawSouthWindows();
            }

            Rooms[player.CurrentRoom].DrawPillars();
            Rooms[player.CurrentRoom].DrawSouthWalls();
            Rooms[player.CurrentRoom].DrawSouthWindows();
        }

        public void DrawFloors(Player player)
        {
            for (int i = 0; i < Rooms.Count; i++)
            {
                // Skips the current room and the adjacent room while it is drawn, which
                // DrawFirstPass draws in full.
                if (!i.Equals(player.CurrentRoom) && !(bDrawAdjacentRoom && i.Equals(AdjacentRoomIndex)))
                {
                    // Only rooms on the player's floor get a floor drawn.
                    if (Rooms[i].Level.Equals(player.CurrentLevel))
                    {
                        // Black with alpha 120 gives the other rooms a dimmed floor.
                        Rooms[i].DrawFloor(new Color(0, 0, 0, 120));
                    }
                }
            }
        }

        public void DrawSentry(Player player)
        {
            for (int i = 0; i < sentries.Count; i++)
            {
                // Sentries are drawn only in the rooms that are visible, using the offsets cached
                // by Update.
                if (sentries[i].CurrentRoom.Equals(player.CurrentRoom) || 
                    (bDrawAdjacentRoom && sentries[i].CurrentRoom.Equals(AdjacentRoomIndex)))
                {
                    sentries[i].Draw(globalX, globalY);
                }
            }
        }

        private void ParseObjective()
        {
            // Starts from 0 to ART_COUNT - 1 and draws without replacement, so no two objectives
            // in the level share an art index.
            artIndices = new List<int>();

            // add all art indexes
            for (int i = 0; i < Constants.ART_COUNT; i++)
            {
                artIndices.Add(i);
            }

            // assign indexes to art pieces
            int index;
            foreach (Room room in Rooms)
            {
                foreach (Objective objective in room.ObjectiveList)
                {
                    index = random.Next(0, artIndices.Count);
                    objective.Index = artIndices[index];
                    artIndices.RemoveAt(index);
                }
            }

            // choose a room and art piece for the objective
            ObjectiveRoomIndex = random.Next(0, Rooms.Count);
            // Redraws until a room with at least one objective is hit.
            while (Rooms[ObjectiveRoomIndex].ObjectiveList.Count == 0)
            {
                ObjectiveRoomIndex = random.Next(0, Rooms.Count);
            }
            ObjectiveArtIndex = random.Next(0, Rooms[ObjectiveRoomIndex].ObjectiveList.Count);
            Rooms[ObjectiveRoomIndex].ObjectiveList[ObjectiveArtIndex].IsObjective = true;
        }

        private void BuildRoom(XmlNode node, int floorIndex, string floorName)
        {
            Rooms.Add(new Room(node, floorIndex, floorName));
        }

        /// <summary>
        /// Returns the Disarmed state of the first room in list order that has an alarm, or false
        /// when no room has one.
        /// </summary>
        public bool IsAlarmDisarmed()
        {
            for (int i = 0; i < Rooms.Count; i++)
            {
                if (Rooms[i].Alarm != null)
                {
                    return Rooms[i].Alarm.Disarmed;
                }
            }
            return false;
        }

        public void ResetMap()
        {
            bDrawAdjacentRoom = false;
            AdjacentRoomIndex = 255;
            PlayerCaught = false;

            // Guarded because ResetMap can run before any level has been loaded.
            if (Rooms != null)
            {
                for (int i = 0; i < Rooms.Count; i++)
                {
                    Rooms[i].IsAlertSounded = false;
                    if (Rooms[i].Alarm != null)
                    {
                        Rooms[i].Alarm.Disarmed = false;
                    }
                }
            }
        }

        public byte GetCurrentRoom(Player player)
        {
            return player.CurrentRoom;
        }

        /// <summary>
        /// Looks in the room named by door.ConnectsTo for a door whose bounding sphere touches or
        /// contains this door's sphere; the first match is returned and null means none overlap.
        /// </summary>
        public Door GetSisterDoor(Door door)
        {
            byte adjacentRoomIndex = door.ConnectsTo;

            for (int i = 0; i < Rooms[adjacentRoomIndex].Doors.Count; i++)
            {
                ContainmentType cont = Rooms[adjacentRoomIndex].Doors[i].GetBoundingSphere().Contains(door.GetBoundingSphere());

                if (!cont.Equals(ContainmentType.Disjoint))
                {
                    return Rooms[adjacentRoomIndex].Doors[i];
                }
            }

            return null;
        }

        public bool CheckCollision(Player player)
        {
            // Cleared on every call, so it only reports a catch found during this check.
            PlayerCaught = false;

            for (int i = 0; i < sentries.Count; i++)
            {
                // The player's 2D position is lifted to z = 0 and compared with the sentry
                // sphere's squared radius.
                float distance = Vector3.DistanceSquared(sentries[i].GetBoundingSphere().Center, new Vector3(player.Position, 0));
                if (distance <= (sentries[i].GetBoundingSphere().Radius * sentries[i].GetBoundingSphere().Radius))
                {
                    localGameMessage.Message = string.Format(Constants.LOSE_MESSAGE, sentries[i].FriendlyName);
                    PlayerCaught = true;
                    // A catch alerts the room the sentry is in, and returns before the room's own
                    // collision test runs.
                    Rooms[sentries[i].CurrentRoom].IsAlertSounded = true;
                    return true;
                }
            }

            // The current room's check gets this map, so it can call back into it.
            if (Rooms[player.CurrentRoom].CheckCollision(player, this))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
