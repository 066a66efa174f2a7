using System;
using System.Xml;
using System.Collections.Generic;

using BMGLibrary;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    /// <summary>
    /// A basic structure of a Level in Slink.
    /// </summary>
    class Room
    {
        // Constants

        private const float WALL_HEIGHT = 24f;
        private const int WALL_TEXTURE_WIDTH = 48;
        private const int WALL_TEXTURE_HEIGHT = 76;
        /// <summary>
        /// The floor sheet is cut into strips of this width, one strip per wall type.
        /// </summary>
        private const int FLOOR_WIDTH = 44 * 2; // This must be evenly divisible by 44.

        private const float LIGHT_OFFSET = 24f; // How much a sublight rotates the origin away from the top of the wall
        
        // This is in screenspace
        private const float WALL_BOUNDING_SPHERE_DIAMETER = 10f; // The bounding sphere radius of the bounding spheres that comprise a wall
        private const float WALL_BOUNDING_SPHERE_SIZE = 10f;
        
        ////

        public Vector2[] NE_Wall;
        public Vector2[] NW_Wall;
        public Vector2[] SE_Wall;
        public Vector2[] SW_Wall;
        private Vector2 NE_Corner;
        private Vector2 NW_Corner;
        private Vector2 SW_Corner;
        private Vector2 SE_Corner;
        private Vector2 Midpoint;

        public List<Vector2> NW_Positions;
        public List<Vector2> NE_Positions;
        public List<Vector2> SW_Positions;
        public List<Vector2> SE_Positions;
        public List<Vector2> Floor_Positions;

        public byte Index;

        private float NE_SW_Width;
        private float NW_SE_Width;

        /// <summary>
        /// The amount of pixels used in a rise.
        /// </summary>
        private float Width;

        /// <summary>
        /// The amount of pixels used in a run.
        /// </summary>
        private float Height;

        /// <summary>
        /// The name of the floor of the Level containing this Room.
        /// </summary>
        string levelName;
        
        /// <summary>
        /// The name of this Level.
        /// </summary>
        string subLevelName;

        /// <summary>
        /// The 0-based index of the Level floor containing this Room.
        /// </summary>
        int level;

        /// <summary>
        /// A collection of alarm bells.
        /// </summary>
        AlarmSystem alarm;

        /// <summary>
        /// A collection of game objects.
        /// </summary>
        List<GameObject> objects;

        /// <summary>
        /// A collection of doors.
        /// </summary>
        List<Door> doors;

        /// <summary>
        /// A collection of guards.
        /// </summary>
        List<Guard> guards;

        /// <summary>
        /// A collection of cameras.
        /// </summary>
        List<SecurityCamera> cameras;

        /// <summary>
        /// A collection of thefit objectives.
        /// </summary>
        List<Objective> objectiveList;

        /// <summary>
        /// A collection of windows.
        /// </summary>
        List<Window> windows;

        /// <summary>
        /// A collection of lightsources.
        /// </summary>
        List<LightSource> lights;

        /// <summary>
        /// A collection of beams (lasers, acid, etc.).
        /// </summary>
        List<Beam> beams;

        /// <summary>
        /// The unique alert light in this Room. The point is to make a rotating, ominous light that shines when an alarm is sounded.
        /// </summary>
        LightSource alertLight;

        /// <summary>
        /// Whether or not the alert was sounded by an alarm panel.
        /// </summary>
        bool isAlertSounded;


        
        
        ////

        /// <summary>
        /// The Floor's top-left X value.
        /// </summary>
        int globalX;

        /// <summary>
        /// The Floor's top-left Y value.
        /// </summary>
        int globalY;

        /// <summary>
        /// A vector holding the top-left origin of the Floor. All points will be drawn relative to this.
        /// </summary>
        Vector2 Origin = Vector2.Zero;

        /// <summary>
        /// The type of mission this level will hold. Different Walls will be allowed in each.
        /// </summary>
        Constants.MissionTypes MissionType;

        GameTime gameTime;

        /// <summary>
        /// The type of wall used through this Floor.
        /// </summary>
        Constants.WallTypes WallType;

        GameMessage localGameMessage;

        List<LightSource> blueprint;

        Vector2 floorPosition = Vector2.Zero;

        // These get set during InitializeStaticMembers:
        static Texture2D CeilingLightTexture;
        static Texture2D SkylightTexture;
        static Texture2D DoorLightTexture;
        static Texture2D BasementLightTexture;
        static Texture2D WindowLightTexture;
        static Texture2D FlourescentLightTexture;
        static Texture2D WallLightTexture;
        static Texture2D AlertTexture;
        static Texture2D WallTexture;

        static Texture2D DebugTexture;
        static Texture2D DoorTexture;
        static Texture2D FloorTexture;
        static Texture2D ExitSignLightTexture;

        static SpriteBatch SpriteBatch;
        static Game Game;

        /// <summary>
        /// A list of positions on a Wall that are blocked.
        /// </summary>
        public List<BoundingSphere> RoomBoundingSpheres;

        /// <summary>
        /// Must be called before any Room is built or drawn. The constructor reads AlertTexture and
        /// the draw methods use the static SpriteBatch and textures.
        /// </summary>
        public static void InitializeStaticMembers(Game game, SpriteBatch spriteBatch, Texture2D ceilingLightTexture, Texture2D skylightTexture, Texture2D wallLightTexture, Texture2D doorLightTexture,
            Texture2D flourescentLightTexture, Texture2D windowLightTexture, Texture2D basementLightTexture, Texture2D wallTexture, Texture2D doorHighlightTexture, Texture2D decalTexture,
            Texture2D artTexture, Texture2D missingObjectiveTexture, Texture2D alarmTexture, Texture2D doorTexture, Texture2D debugTexture, Texture2D pillarTexture, Texture2D displayTexture,
            Texture2D plantTexture, Texture2D deskTexture, Texture2D chairTexture, Texture2D exitSignTexture, Texture2D signTexture, Texture2D fileCabinetTexture, Texture2D velvetRopeTexture,
            Texture2D smallRugTexture, Texture2D largeRugTexture, Texture2D paintingTexture, Texture2D beamTexture, Texture2D alertTexture, Texture2D floorTexture, Texture2D windowTexture,
            Texture2D exitSignLightTexture, Texture2D alarmLightTexture, Texture2D messageTexture, Texture2D sign2Texture, Texture2D warningTexture, Texture2D staticWindowTexture, Texture2D postitTexture,
            SpriteFont font, SpriteFont writtenFont, Texture2D tapestryTexture)
        {
            Room.SpriteBatch = spriteBatch;
            Room.CeilingLightTexture = ceilingLightTexture;
            Room.SkylightTexture = skylightTexture;
            Room.WallLightTexture = wallLightTexture;
            Room.DoorLightTexture = doorLightTexture;
            Room.FlourescentLightTexture = flourescentLightTexture;
            Room.WindowLightTexture = windowLightTexture;
            Room.BasementLightTexture = basementLightTexture;
            Room.WallTexture = wallTexture;
            Room.DebugTexture = debugTexture;
            Room.DoorTexture = doorTexture;
            Room.AlertTexture = alertTexture;
            Room.ExitSignLightTexture = exitSignLightTexture;
            Room.FloorTexture = floorTexture;

            AlarmSystem.InitializeStaticMembers(spriteBatch, alarmTexture, alarmLightTexture);
            Objective.InitializeStaticMembers(spriteBatch, artTexture, missingObjectiveTexture);
            Door.InitializeStaticMembers(spriteBatch, DoorTexture, messageTexture, doorHighlightTexture, font);
            Beam.InitializeStaticMembers(beamTexture);
            GameObject.InitializeStaticMembers(spriteBatch, pillarTexture, displayTexture, plantTexture, alarmTexture, deskTexture, chairTexture, fileCabinetTexture, exitSignTexture, smallRugTexture, largeRugTexture,
                paintingTexture, signTexture, velvetRopeTexture, decalTexture,sign2Texture, warningTexture, staticWindowTexture, tapestryTexture);
            Window.InitializeStaticMembers(spriteBatch, windowTexture, DoorTexture, messageTexture, doorHighlightTexture, font);

            Game = game;
        }

        public Room(XmlNode node, int floorIndex, string floorName)
        {
            Level = floorIndex;
            LevelName = floorName;
            Initialize();
            ParseXml(node);

            // Created after ParseXml because Midpoint is only set in CreateWalls. AlertTexture
            // must already be set by InitializeStaticMembers.
            alertLight = new LightSource(AlertTexture, Color.DarkRed, AlertTexture.Width / 2f, Midpoint, false);
        }

        /// <summary>
        /// Setup an empty shell of a Room.
        /// </summary>
        private void Initialize()
        {
            NE_Wall = new Vector2[4];
            NW_Wall = new Vector2[4];
            SE_Wall = new Vector2[4];
            SW_Wall = new Vector2[4];
            NW_Positions = new List<Vector2>();
            NE_Positions = new List<Vector2>();
            SW_Positions = new List<Vector2>();
            SE_Positions = new List<Vector2>();
            RoomBoundingSpheres = new List<BoundingSphere>();
        }

        /// <summary>
        /// Update the Room's logic.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="globalX"></param>
        /// <param name="globalY"></param>
        /// <param name="gameTime"></param>
        /// <param name="gameMessage"></param>
        /// <param name="missionType"></param>
        public void Update(Player player, int globalX, int globalY, GameTime gameTime, GameMessage gameMessage, Constants.MissionTypes missionType, SoundManager sound)
        {
            // These are kept so the Draw methods, which take no arguments, use this frame's
            // offsets and message.
            this.globalX = globalX;
            this.globalY = globalY;
            this.MissionType = missionType;
            this.gameTime = gameTime;
            localGameMessage = gameMessage;

            for (int i = 0; i < guards.Count; i++)
            {
                guards[i].Update(gameTime, player, this, gameMessage, sound);
            }

            for (int i = 0; i < cameras.Count; i++)
            {
                cameras[i].Update(gameTime, globalX, globalY, player, this, gameMessage);
            }

            for (int i = 0; i < beams.Count; i++)
            {
                beams[i].Update(gameTime, player);

                if (beams[i].IsBeamTripped)
                {
                    gameMessage.Message = Constants.BEAM_MESSAGE;
                    gameMessage.DisplayMessage = true;

                    // A tripped beam raises the alert. Nothing in this class clears IsAlertSounded
                    // again.
                    this.IsAlertSounded = true;
                }
            }

            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Update(globalX, globalY, player);
            }
            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].Update();
            }

            if (IsAlertSounded == true)
            {
                // The alert light turns 5 degrees per Update call, so its speed follows the update
                // rate, not elapsed time.
                alertLight.Rotation += MathHelper.ToRadians(5f);

                for (int i = 0; i < this.Doors.Count; i++)
                {
                    if (this.Doors[i].Type == Constants.DoorTypes.OPEN_ARCHWAY)
                    {
                        // The type changes to CLOSED_ARCHWAY, so on later alert frames this branch
                        // no longer matches. That keeps CloseDoorway from adding the same spheres
                        // again every frame.
                        this.Doors[i].Unlocked = false;
                        this.Doors[i].IsOpen = false;
                        this.Doors[i].Type = Constants.DoorTypes.CLOSED_ARCHWAY;

                        this.CloseDoorway(this.Doors[i], player, false);
                    }
                    else if (this.Doors[i].Type == Constants.DoorTypes.CLOSED_DOOR)
                    {
                        // Only unlocked doors are closed, and they are then marked locked. Each
                        // door is closed once per alert, and locked doors, whose spheres were
                        // never removed, are left alone.
                        if (this.Doors[i].Unlocked == true)
                        {
                            this.Doors[i].Unlocked = false;
                            this.Doors[i].IsOpen = false;

                            this.CloseDoorway(this.Doors[i], player, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check to see if this Room has any light sources in it.
        /// </summary>
        /// <returns>Returns true if there are lights. Returns false if this Room must be blue.</returns>
        public bool HasLights()
        {
            if (this.Lights.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Check to see if the player is actively within range of each Guard's flashlight.
        /// </summary>
        /// <param name="player">A reference to the Player.</param>
        /// <returns>Returns true if the player is in the path of the light.</returns>
        public bool CheckRanges(Player player)
        {
            float dist;

            for (int i = 0; i < guards.Count; i++)
            {
                dist = Vector2.DistanceSquared(player.Position, guards[i].Position);

                // Squared values are compared so no square root is needed. The player counts as in
                // range when exactly at FLASHLIGHT_RANGE.
                if (dist <= Constants.FLASHLIGHT_RANGE * Constants.FLASHLIGHT_RANGE)
                {
                    return true;
                }
            }

            return false;
        }


        // These are only here for cool effects. Drawing pillars and security after smart-drawing makes it look a lot better when they are behind thin walls. Otherwise they float.
        public void DrawPillars()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].Type == Constants.ObjectTypes.PILLAR || objects[i].Type == Constants.ObjectTypes.DISPLAY)
                    objects[i].Draw();
            }
            for (int i = 0; i < cameras.Count; i++)
            {
                cameras[i].Draw();
            }
        }

        public void DrawSouthWindows()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].Type == Constants.ObjectTypes.STATIC_WINDOW)
                {
                    if (objects[i].Orientation == Constants.Orientation.SE || objects[i].Orientation == Constants.Orientation.SW)
                        objects[i].Draw();
                }
            }
        }

        /// <summary>
        /// Draw the Room.
        /// </summary>
        public void Draw()
        {
            DrawFloor(Color.White);

            DrawNorthWalls();

            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].Type != Constants.ObjectTypes.PILLAR && objects[i].Type != Constants.ObjectTypes.DISPLAY &&
                    !(objects[i].Type == Constants.ObjectTypes.STATIC_WINDOW &&
                    (objects[i].Orientation == Constants.Orientation.SE || objects[i].Orientation == Constants.Orientation.SW)))
                    objects[i].Draw();
            }
            for (int i = 0; i < guards.Count; i++)
            {
                guards[i].Draw(globalX, globalY);
            }
            if (MissionType == Constants.MissionTypes.THEFT)
                for (int i = 0; i < objectiveList.Count; i++)
                {
                    objectiveList[i].Draw(globalX, globalY);
                }
            if (alarm != null)
                alarm.Draw(globalX, globalY);
        }

        public void DrawFloor(Color color)
        {
            // Find wall type of the Level
            int wallTypeInt = (int)WallType;

            float zRotation = 0f;
            int floorPosX = 0, floorPosY = 0; // the floor position.
            // This is the number of diagonal floor rows, Height divided by the tile height and
            // rounded to the nearest whole number. A Height of 100 with a 44 px tile gives 2 with
            // 12 left over. That remainder is under half a tile, so it stays 2.
            int startPoint = (int)(Height / FloorTexture.Height);
            
            if ((Height % FloorTexture.Height) > (FloorTexture.Height / 2f))
                startPoint++;

            if (SlinkGame.IsFullScreen) Room.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null,
                SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            
            for (int i = 0; i < startPoint; i++)
            {
                // Each row moves down half a tile and right half of FLOOR_WIDTH, stepping along
                // the SW direction.
                floorPosY = (int) (i * (FloorTexture.Height / 2f));
                floorPosX = (int) (i * (FLOOR_WIDTH / 2f));

                for (int j = 0; j < Floor_Positions.Count - 1; j++)
                {
                    // The source column is picked by wall type. The floor texture holds one
                    // FLOOR_WIDTH strip per wall type.
                    SpriteBatch.Draw(FloorTexture, new Vector2(Floor_Positions[j].X + this.globalX + floorPosX, Floor_Positions[j].Y + this.globalY + floorPosY - 10), new Rectangle(wallTypeInt * FLOOR_WIDTH, 0, FLOOR_WIDTH, FloorTexture.Height), color, zRotation, Vector2.Zero, 1f, SpriteEffects.None, 1);
                }
            }
            
            SpriteBatch.End();
        }

        /// <summary>
        /// Draw door positions that are on the north portion of the Room.
        /// </summary>
        public void DrawNorthDoors()
        {
            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i].Orientation == Constants.Orientation.NE || doors[i].Orientation == Constants.Orientation.NW)
                {
                    doors[i].Draw(globalX, globalY);
                }
            }
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].Orientation == Constants.Orientation.NE || windows[i].Orientation == Constants.Orientation.NW)
                {
                    windows[i].Draw(globalX, globalY);
                }
            }
        }

        /// <summary>
        /// Draw door positions that are on the south portion of the Room.
        /// </summary>
        public void DrawSouthDoors()
        {
            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i].Orientation == Constants.Orientation.SE || doors[i].Orientation == Constants.Orientation.SW)
                {
                    doors[i].Draw(globalX, globalY);
                }
            }
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].Orientation == Constants.Orientation.SE || windows[i].Orientation == Constants.Orientation.SW)
                {
                    windows[i].Draw(globalX, globalY);
                }
            }
        }

        /// <summary>
        /// Create the walls of the Room.
        /// </summary>
        private void CreateWalls()
        {
            SW_Wall[0] = Origin;
            SW_Wall[1].X = Origin.X;
            SW_Wall[1].Y = Origin.Y - WALL_HEIGHT;
            SW_Wall[2].X = FindRun(NE_SW_Width) + Origin.X;
            SW_Wall[2].Y = FindRise(NE_SW_Width) - WALL_HEIGHT + Origin.Y;
            SW_Wall[3].X = FindRun(NE_SW_Width) + Origin.X;
            SW_Wall[3].Y = FindRise(NE_SW_Width) + Origin.Y;

            NW_Wall[0] = Origin;
            NW_Wall[1].X = Origin.X;
            NW_Wall[1].Y = Origin.Y - WALL_HEIGHT;
            NW_Wall[2].X = FindRun(NW_SE_Width) + Origin.X;
            NW_Wall[2].Y = -1 * FindRise(NW_SE_Width) + Origin.Y;
            NW_Wall[3].X = FindRun(NW_SE_Width) + Origin.X;
            NW_Wall[3].Y = -1 * (FindRise(NW_SE_Width) - WALL_HEIGHT) + Origin.Y;

            // NE_Wall
            NE_Wall[0] = NW_Wall[3];
            NE_Wall[1] = NW_Wall[2];
            // Width times the square root of 3 equals twice FindRun of the same width. For a width
            // of 100 that is 173.2 px right of the origin, the far corner where NE and SE meet.
            NE_Wall[2].X = NE_SW_Width * (float)Math.Sqrt(3) + Origin.X;
            NE_Wall[2].Y = Origin.Y - WALL_HEIGHT;
            NE_Wall[3].X = NE_SW_Width * (float)Math.Sqrt(3) + Origin.X;
            NE_Wall[3].Y = Origin.Y;

            SE_Wall[0] = SW_Wall[3];
            SE_Wall[1] = SW_Wall[2];
            SE_Wall[2] = NE_Wall[2];
            SE_Wall[3] = NE_Wall[3];
            // Must run before SE_Corner is read, because that corner is the last SE slot, which
            // only exists once the spheres are made.
            CreateBoundingSpheres();

            NE_Corner = NE_Wall[1];
            NW_Corner = NW_Wall[1];
            SE_Corner = SE_Positions[SE_Positions.Count - 1];
            SW_Corner = SW_Wall[2];
            // The midpoint is the average of the four corners. It anchors the alert light, the
            // guard patrol nodes and MID-placed objects.
            Midpoint.X = (NW_Corner.X + NE_Corner.X + SW_Corner.X + SE_Corner.X) / 4f;
            Midpoint.Y = (NW_Corner.Y + NE_Corner.Y + SW_Corner.Y + SE_Corner.Y) / 4f;
        }

        /// <summary>
        /// Create the doors of the Room
        /// </summary>
        /// <param name="doorList">An XmlNodeList representing all of the Doors in a Room.</param>
        private void CreateDoors(XmlNodeList doorList)
        {
            Vector2 pos = Vector2.Zero;
            beams = new List<Beam>();
            doors = new List<Door>(doorList.Count);
            for (int i = 0; i < doorList.Count; i++)
            {
                Constants.Orientation location = (Constants.Orientation)Convert.ToInt32(doorList[i].SelectSingleNode("LOCATION").InnerText);
                int connection = Convert.ToInt32(doorList[i].SelectSingleNode("CONNECTS").InnerText);
                int index = Convert.ToInt32(doorList[i].SelectSingleNode("INDEX").InnerText);
                Constants.DoorTypes type = (Constants.DoorTypes)Convert.ToInt32(doorList[i].SelectSingleNode("TYPE").InnerText);
                bool unlocked = Convert.ToBoolean(Convert.ToInt32(doorList[i].SelectSingleNode("UNLOCKED").InnerText));
                bool beam = Convert.ToBoolean(Convert.ToInt32(doorList[i].SelectSingleNode("BEAM").InnerText));
                Vector2 destination = Vector2.Zero;
                int newLevelIndex = 0; // Non-zero only if the XML says so, for stair points and other point of access positions

                if (location == Constants.Orientation.NE)
                {
                    // RemoveAt shifts the later slots down. An INDEX in the XML refers to the
                    // wall's slot list as left by every earlier door and window, not to the
                    // original list.
                    pos = NE_Positions[index];
                    NE_Positions.RemoveAt(index);
                }
                else if (location == Constants.Orientation.NW)
                {
                    pos = NW_Positions[index];
                    NW_Positions.RemoveAt(index);
                }
                else if (location == Constants.Orientation.SE)
                {
                    pos = SE_Positions[index];
                    SE_Positions.RemoveAt(index);
                }
                else if (location == Constants.Orientation.SW)
                {
                    pos = SW_Positions[index];
                    SW_Positions.RemoveAt(index);
                }

                if (type == Constants.DoorTypes.STAIRS_UP || type == Constants.DoorTypes.STAIRS_DOWN) // Create a point of transit
                {
                    destination.X = Convert.ToInt32(doorList[i].SelectSingleNode("DEST_X").InnerText);
                    destination.Y = Convert.ToInt32(doorList[i].SelectSingleNode("DEST_Y").InnerText);

                    newLevelIndex = Convert.ToInt32(doorList[i].SelectSingleNode("DEST_LVL").InnerText);
                }

                Door newDoor = new Door(location, type, pos, index, (byte)connection, destination, unlocked, newLevelIndex);

                if (type == Constants.DoorTypes.OPEN_ARCHWAY || type == Constants.DoorTypes.NO_WALL)
                {
                    // Open archways and wall-less doors start passable, so their wall spheres are
                    // removed at load time.
                    OpenDoorway(newDoor);
                }

                if (beam == true)
                {
                    // Beams exist only on doors, and the beam list is created here. CreateDoors
                    // must run before any Update.
                    beams.Add(new Beam(newDoor));
                }

                doors.Add(newDoor);
            }
        }



        /// <summary>
        /// Open up a way between a Door's position and the rest of the Room by removing BoundingSpheres.
        /// </summary>
        /// <param name="door">The Door to open.</param>
        public void OpenDoorway(Door door)
        {
            for (int i = 0; i < RoomBoundingSpheres.Count; i++)
            {
                float dist = Vector3.Distance(door.GetBoundingSphere().Center, RoomBoundingSpheres[i].Center);

                if (dist < door.GetBoundingSphere().Radius)
                {
                    // Takes the first wall sphere whose center lies inside the door's sphere plus
                    // the four after it. The door keeps them so CloseDoorway can put them back.
                    // Five spheres spaced 10 apart span 50 px, the same spacing as the wall slots.
                    // GetRange throws if fewer than five spheres remain from i onward.
                    door.SphereList = RoomBoundingSpheres.GetRange(i, 5);
                    RoomBoundingSpheres.RemoveRange(i, 5);
                    break;
                }
            }
        }

        /// <summary>
        /// Closes up a way between a Door's previously opened position and the rest of the Room by setting the removed BoundingSpheres back into position. If the Door's closure was the result of sister Door syncrynicity, the player must be removed from the closing Door's threat range.
        /// </summary>
        /// <param name="door">The Door to close.</param>
        /// <param name="player">The player, to be repositioned.</param>
        /// <param name="isSister">Whether or not this closing should jolt the player out of the door radius.</param>
        public void CloseDoorway(Door door, Player player, bool isSister)
        {
            // A door closed because its sister door closed does not move the player. Only a direct
            // close pushes the player out of its radius.
            if (isSister == false)
            {
                float dist = Vector2.DistanceSquared(new Vector2(door.GetBoundingSphere().Center.X, door.GetBoundingSphere().Center.Y), player.Position);

                if (door.Orientation == Constants.Orientation.NW && dist < door.GetBoundingSphere().Radius * door.GetBoundingSphere().Radius)
                {
                    // The push equals the distance to the door center on each axis, away from the
                    // wall the door sits on. The player moves only when inside the door's radius.
                    player.Position = new Vector2(player.Position.X + (float)Math.Sqrt(dist), player.Position.Y + (float)Math.Sqrt(dist));
                }
                else if (door.Orientation == Constants.Orientation.NE && dist < door.GetBoundingSphere().Radius * door.GetBoundingSphere().Radius)
                {
                    player.Position = new Vector2(player.Position.X - (float)Math.Sqrt(dist), player.Position.Y + (float)Math.Sqrt(dist));
                }
                else if (door.Orientation == Constants.Orientation.SW && dist < door.GetBoundingSphere().Radius * door.GetBoundingSphere().Radius)
                {
                    player.Position = new Vector2(player.Position.X + (float)Math.Sqrt(dist), player.Position.Y - (float)Math.Sqrt(dist));
                }
                else if (door.Orientation == Constants.Orientation.SE && dist < door.GetBoundingSphere().Radius * door.GetBoundingSphere().Radius)
                {
                    player.Position = new Vector2(player.Position.X - (float)Math.Sqrt(dist), player.Position.Y - (float)Math.Sqrt(dist));
                }
            }

            // The door's spheres go back at the end of the list, not at their old index. Sphere
            // order is therefore not stable across open and close, and collision tests must not
            // depend on it.
            RoomBoundingSpheres.AddRange(door.SphereList);
        }

        /// <summary>
        /// Create the lightsources of the Room.
        /// </summary>
        /// <param name="lightList">An XmlNodeList representing all of the LightSources in a Room.</param>
        private void CreateLights(XmlNodeList lightList)
        {
            Color color = Color.White;
            Texture2D texture = null;
            float size = 0f;
            Vector2 pos = Vector2.Zero;

            lights = new List<LightSource>(lightList.Count);
            for (int i = 0; i < lightList.Count; i++)
            {
                Constants.Orientation location = (Constants.Orientation)Convert.ToInt32(lightList[i].SelectSingleNode("LOCATION").InnerText);
                pos.X = Convert.ToInt32(lightList[i].SelectSingleNode("POS_X").InnerText);
                pos.Y = Convert.ToInt32(lightList[i].SelectSingleNode("POS_Y").InnerText);
                Constants.LightTypes type = (Constants.LightTypes)Convert.ToInt32(lightList[i].SelectSingleNode("TYPE").InnerText);

                float rotation = 0f;
                SpriteEffects axis = SpriteEffects.None;
                bool isFlourescent = false;

                if (location == Constants.Orientation.NE)
                {
                    axis = SpriteEffects.FlipHorizontally;
                }
                else if (location == Constants.Orientation.SE)
                {
                    rotation = MathHelper.PiOver2 * 2;
                }
                else if (location == Constants.Orientation.SW)
                {
                    axis = SpriteEffects.FlipVertically;
                }

                if (type == Constants.LightTypes.GLASS_DOOR)
                {
                    color = Color.LightBlue;
                    texture = DoorLightTexture;
                    size = Constants.LightSizes.DOOR;
                }
                else if (type == Constants.LightTypes.SKYLIGHT)
                {
                    color = Color.CornflowerBlue;
                    texture = SkylightTexture;
                    size = Constants.LightSizes.SKYLIGHT;
                }
                else if (type == Constants.LightTypes.WALL)
                {
                    color = Color.WhiteSmoke;
                    texture = WallLightTexture;
                    size = Constants.LightSizes.WALL;
                }
                else if (type == Constants.LightTypes.NORMAL_WINDOW)
                {
                    color = Color.CornflowerBlue;
                    texture = WindowLightTexture;
                    size = Constants.LightSizes.WINDOW;
                }
                else if (type == Constants.LightTypes.BASEMENT_WINDOW)
                {
                    color = Color.CornflowerBlue;
                    texture = BasementLightTexture;
                    size = Constants.LightSizes.WINDOW;
                }
                else if (type == Constants.LightTypes.LG_CEILING)
                {
                    color = Color.LightGoldenrodYellow;
                    texture = CeilingLightTexture;
                    size = Constants.LightSizes.LG_CEILING;
                }
                else if (type == Constants.LightTypes.SM_CEILING) //these are basically in here for the hell of it. they can be just
                {                                                 //defined within the XML file as lights with different textures
                    color = Color.LightGoldenrodYellow;           //altogether. That's it. There's no reason for them to be a special case.
                    texture = CeilingLightTexture;
                    size = Constants.LightSizes.SM_CEILING;
                }
                else if (type == Constants.LightTypes.FLOURESCENT)
                {
                    color = Color.PowderBlue;
                    texture = FlourescentLightTexture;
                    size = Constants.LightSizes.LG_CEILING;
                    isFlourescent = true;
                }


                LightSource newLightSource = new LightSource(texture, color, size, pos, isFlourescent);
                newLightSource.Rotation = rotation;
                newLightSource.Axis = axis;
                lights.Add(newLightSource);
            }
        }

        /// <summary>
        /// Create the security devices of the Room.
        /// </summary>
        /// <param name="security">An XmlNodeList representing all of the SecurityObjects in a Room.</param>
        private void CreateSecurity(XmlNodeList security)
        {
            Vector2 pos = Vector2.Zero;

            guards = new List<Guard>();
            cameras = new List<SecurityCamera>();

            for (int i = 0; i < security.Count; i++)
            {
                Constants.SecurityTypes type = (Constants.SecurityTypes)Convert.ToInt32(security[i].SelectSingleNode("TYPE").InnerText);

                if (type == Constants.SecurityTypes.CAMERA)
                {
                    // Cameras mount on the room corners found in CreateWalls. The XML gives only
                    // the corner.
                    Constants.Orientation location = (Constants.Orientation)Convert.ToInt32(security[i].SelectSingleNode("LOCATION").InnerText);
                    if (location == Constants.Orientation.NE)
                        pos = NE_Corner;
                    else if (location == Constants.Orientation.NW)
                        pos = NW_Corner;
                    else if (location == Constants.Orientation.SE)
                        pos = SE_Corner;
                    else if (location == Constants.Orientation.SW)
                        pos = SW_Corner;

                    cameras.Add(new SecurityCamera(pos, location));
                }
                else if (type == Constants.SecurityTypes.GUARD)
                {
                    // Guards patrol between two nodes mirrored about the midpoint, a third of the
                    // width sideways and 15% of the height up or down. With a width of 200 and a
                    // height of 100 the nodes are at (Mid.X+66, Mid.Y-15) and (Mid.X-66,
                    // Mid.Y+15).
                    float widthNode = Width * 0.33f;
                    float heightNode = Height * 0.15f;

                    List<Vector2> guardNodes = new List<Vector2>(2);
                    guardNodes.Add(new Vector2(Midpoint.X + widthNode, Midpoint.Y - heightNode));
                    guardNodes.Add(new Vector2(Midpoint.X - widthNode, Midpoint.Y + heightNode));

                    guards.Add(new Guard(guardNodes, Convert.ToBoolean(Convert.ToInt32(security[i].SelectSingleNode("FLASHLIGHTOFF").InnerText))));
                }
            }
        }

        /// <summary>
        /// Create the objects of the Room.
        /// </summary>
        /// <param name="objectList">An XmlNodeList representing all of the GameObjects in a Room.</param>
        private void CreateRoomContents(XmlNodeList objectList)
        {
            Vector2 pos = Vector2.Zero;
            
            objects = new List<GameObject>();
            objectiveList = new List<Objective>();

            for (int i = 0; i < objectList.Count; i++)
            {
                Constants.Orientation location = (Constants.Orientation)Convert.ToInt32(objectList[i].SelectSingleNode("LOCATION").InnerText);
                Constants.ObjectTypes type = (Constants.ObjectTypes)Convert.ToInt32(objectList[i].SelectSingleNode("TYPE").InnerText);

                if (type != Constants.ObjectTypes.ART && type != Constants.ObjectTypes.STATIC_WINDOW)
                {
                    pos.X = Convert.ToInt32(objectList[i].SelectSingleNode("POS_X").InnerText);
                    pos.Y = Convert.ToInt32(objectList[i].SelectSingleNode("POS_Y").InnerText);

                    // Only one alarm is kept per room. A later ALARM entry replaces the earlier
                    // one.
                    if (type == Constants.ObjectTypes.ALARM)
                        alarm = new AlarmSystem(pos, location);
                    else if (type == Constants.ObjectTypes.EXIT_SIGN)
                        objects.Add(new GameObject(location, pos, type, this, ExitSignLightTexture));
                    else
                        objects.Add(new GameObject(location, pos, type, this, null));
                }
                else if (type == Constants.ObjectTypes.STATIC_WINDOW) // Has to differentiate in case it is STATIC WINDOW, which is a type of GameObject
                {
                    // Static windows take a wall slot by index but, unlike Window, leave it in the
                    // list. Later entries still see that slot.
                    int index = Convert.ToInt32(objectList[i].SelectSingleNode("INDEX").InnerText);

                    if (location == Constants.Orientation.NE)
                        pos = new Vector2(NE_Positions[index].X - 24, NE_Positions[index].Y - 38 + 10);
                    else if (location == Constants.Orientation.NW)
                        pos = new Vector2(NW_Positions[index].X, NW_Positions[index].Y + 10);
                    else if (location == Constants.Orientation.SE)
                        pos = new Vector2(SE_Positions[index].X, SE_Positions[index].Y + 10);
                    else if (location == Constants.Orientation.SW)
                        pos = new Vector2(SW_Positions[index].X - 24, SW_Positions[index].Y - 38 + 10);
                    else if (location == Constants.Orientation.MID)
                        pos = new Vector2(Midpoint.X - 100, Midpoint.Y - 75);

                    objects.Add(new GameObject(location, pos, type, this, null));
                }
                else if (type == Constants.ObjectTypes.ART) // Has to differentiate in case of scenario missions
                {
                    // Art objectives sit on a wall slot without removing it. MID places them at a
                    // fixed offset from the midpoint.
                    int index = Convert.ToInt32(objectList[i].SelectSingleNode("INDEX").InnerText);

                    if (location == Constants.Orientation.NE)
                        pos = NE_Positions[index];
                    else if (location == Constants.Orientation.NW)
                        pos = NW_Positions[index];
                    else if (location == Constants.Orientation.SE)
                        pos = SE_Positions[index];
                    else if (location == Constants.Orientation.SW)
                        pos = SW_Positions[index];
                    else if (location == Constants.Orientation.MID)
                        pos = new Vector2(Midpoint.X - 100, Midpoint.Y - 75);

                    objectiveList.Add(new Objective(pos, location));

                }
            }
        }

        /// <summary>
        /// Create the windows of the Room.
        /// </summary>
        /// <param name="windowList">An XmlNodeList representing all of the Windows in a Room.</param>
        private void CreateWindows(XmlNodeList windowList)
        {
            Vector2 pos = Vector2.Zero;
            windows = new List<Window>(windowList.Count);
            for (int i = 0; i < windowList.Count; i++)
            {
                Constants.Orientation location = (Constants.Orientation)Convert.ToInt32(windowList[i].SelectSingleNode("LOCATION").InnerText);
                int index = Convert.ToInt32(windowList[i].SelectSingleNode("INDEX").InnerText);
                bool closeEscape = Convert.ToBoolean(Convert.ToInt32(windowList[i].SelectSingleNode("ESCAPE").InnerText));
                bool startingEgress = Convert.ToBoolean(Convert.ToInt32(windowList[i].SelectSingleNode("START").InnerText));
                Constants.EgressTypes type = (Constants.EgressTypes)Convert.ToInt32(windowList[i].SelectSingleNode("TYPE").InnerText);

                if (location == Constants.Orientation.NE)
                {
                    pos = NE_Positions[index];
                    NE_Positions.RemoveAt(index);
                }
                else if (location == Constants.Orientation.NW)
                {
                    pos = NW_Positions[index];
                    NW_Positions.RemoveAt(index);
                }
                else if (location == Constants.Orientation.SE)
                {
                    pos = SE_Positions[index];
                    SE_Positions.RemoveAt(index);
                }
                else if (location == Constants.Orientation.SW)
                {
                    pos = SW_Positions[index];
                    SW_Positions.RemoveAt(index);
                }

                windows.Add(new Window(pos, location, closeEscape, startingEgress, type));
            }
        }

        /// <summary>
        /// Grabs all of the required data from an XmlNode and sets the relevant Level fields to them.
        /// </summary>
        /// <param name="node">The node containing the Level data.</param>
        private void ParseXml(XmlNode node)
        {
            Width = (float)Convert.ToDouble((node.SelectSingleNode("WIDTH").InnerText));
            Height = (float)Convert.ToDouble(node.SelectSingleNode("HEIGHT").InnerText);
            Index = (byte)Convert.ToInt32(node.SelectSingleNode("ID").InnerText);
            // Origin is the room's corner in level space. All walls, slots and spheres are built
            // relative to it, and globalX/Y are added only when drawing.
            Origin = new Vector2((float)Convert.ToDouble(node.SelectSingleNode("X").InnerText), (float)Convert.ToDouble(node.SelectSingleNode("Y").InnerText));
            WallType = (Constants.WallTypes)Convert.ToInt32(node.SelectSingleNode("TYPE").InnerText);
            SubLevelName = node.SelectSingleNode("NAME").InnerText.ToUpper();
            // The NE and SW walls run along HEIGHT, and the NW and SE walls run along WIDTH.
            NE_SW_Width = Height;
            NW_SE_Width = Width;

            // The order matters. Walls build the spheres, the slot lists and the corners that
            // everything else uses. The blueprint is built before doors and windows remove slots,
            // so it outlines the full walls. Objects index the slot lists after doors have removed
            // theirs but before windows do.
            CreateWalls();
            CreateBlueprint();
 
            XmlNodeList nodeList = node.SelectNodes("DOORS//DOOR");
            CreateDoors(nodeList);

            nodeList = node.SelectNodes("LIGHTS//LIGHT");
            CreateLights(nodeList);

            nodeList = node.SelectNodes("SECURITYOBJECTS//SECURITYOBJECT");
            CreateSecurity(nodeList);

            nodeList = node.SelectNodes("OBJECTS//OBJECT");
            CreateRoomContents(nodeList);

            nodeList = node.SelectNodes("WINDOWS//WINDOW");
            CreateWindows(nodeList);
        }

        /// <summary>
        /// Convenience method for finding vertical displacement if all you have is a width.
        /// </summary>
        /// <param name="width">The width of the wall.</param>
        /// <returns>90 degrees counter-clockwise in that it is height</returns>
        private float FindRun(float width)
        {
            float run = 0;
            try
            {
                // Isometric run at 30 degrees is width times cos 30. For example, a width of 100
                // gives a run of about 86.6.
                run = (float)(width * (Math.Sqrt(3) / 2));
            }
            catch
            { }

            return run;
        }

        /// <summary>
        /// Convenience method for finding the height of the Wall after calculating its horizontal distance if all you have is its width.
        /// </summary>
        /// <param name="width">The width of the wall to take into account.</param>
        /// <returns>Returns the vertical rise of the Wall.</returns>
        private float FindRise(float width)
        {
            float rise = 0;
            try
            {
                // Isometric rise is width times sin 30, so a width of 100 gives a rise of 50.
                rise = width / 2f;
            }
            catch
            { }

            return rise;
        }

        /// <summary>
        /// Create the Wall's BoundingSpheres to prevent the Player from going through walls.
        /// </summary>
        private void CreateBoundingSpheres()
        {
            Vector3 pos;
            Vector2 wallPos; 
            int iter = 0;

            // A sphere every 10 px along the wall, counting both ends. A width of 200 gives iter
            // 20, so 21 spheres of radius 10 that overlap, leaving no gap to slip through.
            iter = (int)(NW_SE_Width / WALL_BOUNDING_SPHERE_SIZE);
            {
                for (int i = 0; i <= iter; i++)
                {
                    wallPos = new Vector2(FindRun(i * WALL_BOUNDING_SPHERE_SIZE), -1 * FindRise(i * WALL_BOUNDING_SPHERE_SIZE) - 12f);
                    wallPos = new Vector2(wallPos.X + Origin.X, wallPos.Y + Origin.Y);

                    // Every fifth sphere, one every 50 px, becomes a slot where a door, window or
                    // object can sit. A width of 200 gives slots at i = 0, 5, 10, 15 and 20, which
                    // is 5 slots.
                    if (i % (5f) == 0) NW_Positions.Add(wallPos);

                    pos = new Vector3(new Vector2(wallPos.X, wallPos.Y - 12f), 0);
                    RoomBoundingSpheres.Add(new BoundingSphere(pos, WALL_BOUNDING_SPHERE_SIZE));
                }
            }

            iter = (int)(NW_SE_Width / WALL_BOUNDING_SPHERE_SIZE);
            {
                for (int i = 0; i <= iter; i++)
                {
                    wallPos = new Vector2(FindRun(i * WALL_BOUNDING_SPHERE_SIZE), -1 * FindRise(i * WALL_BOUNDING_SPHERE_SIZE) - 12f);
                    wallPos = new Vector2(wallPos.X + SE_Wall[0].X, wallPos.Y + SE_Wall[0].Y);

                    if (i % (5f) == 0) SE_Positions.Add(wallPos);

                    // The south walls shift their spheres down, while the north walls shift them
                    // up, which puts each row on the room side of its wall.
                    pos = new Vector3(new Vector2(wallPos.X, wallPos.Y + 6f), 0);
                    RoomBoundingSpheres.Add(new BoundingSphere(pos, WALL_BOUNDING_SPHERE_SIZE));
                }
            }

            iter = (int)(NE_SW_Width / WALL_BOUNDING_SPHERE_SIZE);
            {
                for (int i = 0; i <= iter; i++)
                {
                    wallPos = new Vector2(FindRun(i * WALL_BOUNDING_SPHERE_SIZE), FindRise(i * WALL_BOUNDING_SPHERE_SIZE) - 12f);
                    wallPos = new Vector2(wallPos.X + NE_Wall[1].X, wallPos.Y + NE_Wall[1].Y);

                    if (i % (5f) == 0) NE_Positions.Add(wallPos);

                    pos = new Vector3(new Vector2(wallPos.X, wallPos.Y - 12f), 0);
                    RoomBoundingSpheres.Add(new BoundingSphere(pos, WALL_BOUNDING_SPHERE_SIZE));
                }
            }

            iter = (int)(NE_SW_Width / WALL_BOUNDING_SPHERE_SIZE);
            {
                for (int i = 0; i <= iter; i++)
                {
                    wallPos = new Vector2(FindRun(i * WALL_BOUNDING_SPHERE_SIZE), FindRise(i * WALL_BOUNDING_SPHERE_SIZE) - 12f);
                    wallPos = new Vector2(wallPos.X + SW_Wall[0].X, wallPos.Y + SW_Wall[0].Y);

                    if (i % (5f) == 0) SW_Positions.Add(wallPos);

                    pos = new Vector3(new Vector2(wallPos.X, wallPos.Y + 6f), 0);
                    RoomBoundingSpheres.Add(new BoundingSphere(pos, WALL_BOUNDING_SPHERE_SIZE));
                }

                // Floor tiles are anchored to the NW slots, raised 4 px. They are taken here,
                // before doors or windows remove any NW slot.
                Floor_Positions = new List<Vector2>();

                foreach (Vector2 vec in NW_Positions)
                {
                    Floor_Positions.Add(new Vector2(vec.X, vec.Y - 4));
                }
            }
        }

        /// <summary>
        /// Create the blueprint of a Room, which will look like a "Planning Stage" of a Room in Slink.
        /// </summary>
        private void CreateBlueprint()
        {
            blueprint = new List<LightSource>();

            // This sets the color of the walls during the planning state
            Color color = Color.Blue;
            // Column 3 of the wall sheet is used for the blueprint, whatever the room's wall type.
            Rectangle sourceRect = new Rectangle(WALL_TEXTURE_WIDTH * 3, 0, WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT);

            // Go in reverse order. Length - 1 to 0
            for (int i = NW_Positions.Count - 2; i >= 0; i--)
            {
                // The blueprint reuses LightSource to draw wall outlines tinted blue, with the
                // same placement offsets that DrawNorthWalls uses.
                LightSource wall = new LightSource(WallTexture, color, WALL_TEXTURE_WIDTH + 48, new Vector2(NW_Positions[i].X, NW_Positions[i].Y + WALL_BOUNDING_SPHERE_DIAMETER), false);
                wall.Origin = new Vector2(0, WALL_TEXTURE_HEIGHT);
                wall.SourceRect = sourceRect;
                blueprint.Add(wall);
            }

            // Go in regular order. 1 to Length
            for (int i = 1; i < NE_Positions.Count; i++)
            {
                LightSource wall = new LightSource(WallTexture, color, WALL_TEXTURE_WIDTH + 48,
                    new Vector2(NE_Positions[i].X + WALL_BOUNDING_SPHERE_DIAMETER / 2, NE_Positions[i].Y + WALL_BOUNDING_SPHERE_DIAMETER + (WALL_BOUNDING_SPHERE_DIAMETER / 4)), false);
                wall.Axis = SpriteEffects.FlipHorizontally;
                wall.Origin = new Vector2(WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT);
                wall.SourceRect = sourceRect;
                blueprint.Add(wall);
            }



            for (int i = SE_Positions.Count - 2; i >= 0; i--)
            {
                LightSource wall = new LightSource(WallTexture, color, WALL_TEXTURE_WIDTH + 48, new Vector2(SE_Positions[i].X, SE_Positions[i].Y + WALL_BOUNDING_SPHERE_DIAMETER), false);
                wall.Origin = new Vector2(0, WALL_TEXTURE_HEIGHT);
                wall.SourceRect = sourceRect;
                blueprint.Add(wall);
            }
            for (int i = 1; i < SW_Positions.Count; i++)
            {
                LightSource wall = new LightSource(WallTexture, color, WALL_TEXTURE_WIDTH + 48,
                    new Vector2(SW_Positions[i].X + WALL_BOUNDING_SPHERE_DIAMETER / 2, SW_Positions[i].Y + WALL_BOUNDING_SPHERE_DIAMETER + (WALL_BOUNDING_SPHERE_DIAMETER / 4)), false);
                wall.Axis = SpriteEffects.FlipHorizontally;
                wall.Origin = new Vector2(WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT);
                wall.SourceRect = sourceRect;
                blueprint.Add(wall);
            }
        }

        /// <summary>
        /// Draw the Room's walls and doors.
        /// </summary>
        public void DrawNorthWalls()
        {
            int wallTypeInt = (int)WallType;

            if (SlinkGame.IsFullScreen) Room.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null,
                SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            for (int i = NW_Positions.Count - 2; i >= 0; i--)
            {
                // The wall sheet has one 48 px column per wall type. North walls use its first
                // row.
                SpriteBatch.Draw(WallTexture, new Vector2(NW_Positions[i].X + globalX, NW_Positions[i].Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER), new Rectangle(wallTypeInt * WALL_TEXTURE_WIDTH, 0, WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT), Color.White, 0f, new Vector2(0, WALL_TEXTURE_HEIGHT), 1.0f, SpriteEffects.None, 0f);
            }

            for (int i = 1; i < NE_Positions.Count; i++)
            {
                SpriteBatch.Draw(WallTexture, new Vector2(NE_Positions[i].X + globalX + WALL_BOUNDING_SPHERE_DIAMETER / 2, NE_Positions[i].Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER + (WALL_BOUNDING_SPHERE_DIAMETER / 4)), new Rectangle(wallTypeInt * WALL_TEXTURE_WIDTH, 0, WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT), Color.White, 0f, new Vector2(WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT), 1f, SpriteEffects.FlipHorizontally, 0f);
            }
            SpriteBatch.End();

            DrawNorthDoors();
        }

        /// <summary>
        /// Draw the Room's southern walls and doors.
        /// </summary>
        public void DrawSouthWalls()
        {
            int wallTypeInt = (int)WallType;
            if (SlinkGame.IsFullScreen) Room.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null,
                SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            for (int i = SE_Positions.Count - 2; i >= 0; i--)
            {
                // South walls use the second texture row and alpha 190, so they stay see-through
                // in front of the player.
                SpriteBatch.Draw(WallTexture, new Vector2(SE_Positions[i].X + globalX, SE_Positions[i].Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER), new Rectangle(wallTypeInt * WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT, WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT), new Color(255, 255, 255, 190), 0f, new Vector2(0, WALL_TEXTURE_HEIGHT), 1.0f, SpriteEffects.None, 0f);
            }

            for (int i = 1; i < SW_Positions.Count; i++)
            {
                SpriteBatch.Draw(WallTexture, new Vector2(SW_Positions[i].X + globalX + WALL_BOUNDING_SPHERE_DIAMETER / 2, SW_Positions[i].Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER + (WALL_BOUNDING_SPHERE_DIAMETER / 4)), new Rectangle(wallTypeInt * WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT, WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT), new Color(255, 255, 255, 190), 0f, new Vector2(WALL_TEXTURE_WIDTH, WALL_TEXTURE_HEIGHT), 1f, SpriteEffects.FlipHorizontally, 0f);
            }

            SpriteBatch.End();
            DrawSouthDoors();
        }

        /// <summary>
        /// Check if the Player is colliding with any walls, doors, or objects in the Room.
        /// </summary>
        /// <param name="player">A reference to the Player.</param>
        /// <returns>Returns true if the player is in a wall or object of this Room.</returns>
        public bool CheckCollision(Player player, Map map)
        {
            for (int i = 0; i < guards.Count; i++)
            {
                // Touching a guard's sphere catches the player. It sets the loss message, the
                // alert and the caught flag, and returns before the wall test.
                float dist = Vector3.DistanceSquared(guards[i].GetBoundingSphere().Center, new Vector3(player.Position, 0));


                if (dist <= guards[i].GetBoundingSphere().Radius * guards[i].GetBoundingSphere().Radius)
                {
                    localGameMessage.Message = String.Format(Constants.LOSE_MESSAGE, guards[i].FriendlyName);
                    IsAlertSounded = true;
                    map.PlayerCaught = true;
                    return true;
                }
            }
            // Walls, doors and objects are shared with the guard and sentry overloads through
            // CollisionHelper.
            return CollisionHelper(new Vector3(player.Position, 0));
        }

        /// <summary>
        /// Check if the Guard is colliding with any walls, doors, or objects in the Room.
        /// </summary>
        /// <param name="guard">A reference to the Guard.</param>
        /// <returns>Returns true if the guard is in a wall or object of this Room.</returns>
        public bool CheckCollision(Guard guard)
        {
            return CollisionHelper(new Vector3(guard.Position, 0));
        }

        /// <summary>
        /// Check if the Sentry is colliding with any walls, doors, or objects in the Room.
        /// </summary>
        /// <param name="sentry">A reference to the Sentry.</param>
        /// <returns>Returns true if the guard is in a wall or object of this Room.</returns>
        public bool CheckCollision(Sentry sentry)
        {
            return CollisionHelper(new Vector3(sentry.Position, 0));
        }

        /// <summary>
        /// Based on the positions of BoundingSpheres in a Room, check to see if a Position is going to cause a collision.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        private bool CollisionHelper(Vector3 pos)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                // Passable objects never block. The rest block when the position lies inside or on
                // their sphere. Comparing squared distances avoids a square root.
                if (!objects[i].IsPassable)
                {
                    float dist = Vector3.DistanceSquared(objects[i].GetBoundingSphere().Center, pos);

                    if (dist <= objects[i].GetBoundingSphere().Radius * objects[i].GetBoundingSphere().Radius)
                    {
                        return true;
                    }
                }
            }

            // The wall spheres include door spheres that are put back when a door closes. A
            // doorway blocks only while its spheres are in this list.
            for (int i = 0; i < RoomBoundingSpheres.Count; i++)
            {

                float dist = Vector3.DistanceSquared(RoomBoundingSpheres[i].Center, pos);

                if (dist <= RoomBoundingSpheres[i].Radius * RoomBoundingSpheres[i].Radius)
                {
                    return true;
                }
            }
            return false;
        }

        #region Properties

        public string LevelName
        {
            get { return levelName; }
            set { levelName = value; }
        }

        public string SubLevelName
        {
            get { return subLevelName; }
            set { subLevelName = value; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        public AlarmSystem Alarm
        {
            get { return alarm; }
            set { alarm = value; }
        }

        public List<GameObject> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        public List<Door> Doors
        {
            get { return doors; }
            set { doors = value; }
        }
        
        public List<Guard> Guards
        {
            get { return guards; }
            set { guards = value; }
        }

        public List<SecurityCamera> Cameras
        {
            get { return cameras; }
            set { cameras = value; }
        }

        public List<Objective> ObjectiveList
        {
            get { return objectiveList; }
            set { objectiveList = value; }
        }

        public List<Window> Windows
        {
            get { return windows; }
            set { windows = value; }
        }

        public List<LightSource> Lights
        {
            get { return lights; }
            set { lights = value; }
        }

        public List<Beam> Beams
        {
            get { return beams; }
            set { beams = value; }
        }

        public LightSource AlertLight
        {
            get { return alertLight; }
            set { alertLight = value; }
        }

        /// <summary>
        /// Once true, it stays true for this Room as far as this class goes. Update keeps locking
        /// doors and turning the alert light.
        /// </summary>
        public bool IsAlertSounded
        {
            get { return isAlertSounded; }
            set { isAlertSounded = value; }
        }

        public List<LightSource> Blueprint
        {
            get { return blueprint; }
            set { blueprint = value; }
        }

        #endregion
    }
}
