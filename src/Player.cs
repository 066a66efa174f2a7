namespace Minetix.Slink
{
    #region Using Statements

    using System;

    using BMGLibrary;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    #endregion

    /// <summary>
    /// Summary description for Player.
    /// </summary>
    internal class Player
    {
        #region Private Statics

        private const float FLASHLIGHT_RANGE = 125f;
        private const float LOCATOR_HEIGHT = 16f;

        #endregion

        #region Statics (Public)

        // Reference to the player's texture map
        private static Texture2D Texture;
        private static Texture2D SprayTexture;
        private static Texture2D FlashlightTexture;

        // A reference to the spritebatch, used for drawing.
        private static SpriteBatch SpriteBatch;

        #endregion

        #region Public Variables

        // A vectors that represent the mouse's position, as well as 
        // the amount & direction that the player is to move.
        public Vector2 mousePosition = Vector2.Zero;

        // Used to flag whether the player is going to move
        public bool bMove;

        // Used to flag whether the player is performing some action
        public bool bInAction;

        // Used to flag whether the player, or the guard, can hear this player
        public bool IsListening;

        // The room the player is in currently
        public byte CurrentRoom;

        // The level the player is in
        public int CurrentLevel;

        // The currently stolen objective
        public Objective StolenObjective;

        #endregion

        #region Private Variables

        // Vectors that represent the current position of the player, 
        // and where the player is to go.
        private Vector2 position = Vector2.Zero;
        private Vector2 movement = Vector2.Zero;
        private Vector2 lastPosition = Vector2.Zero;

        // Used to determine how far the player is from his destination.
        private float distance;

        // A float to keep track of how long the player has performed the action

        private float actionDuration;

        // A Rectangle to represent the player's bounding box
        private Rectangle boundingBox;

        // A bounding sphere that represents the player's sound sphere
        private BoundingSphere soundSphere;

        // A bounding sphere that represents the player's view sphere
        private BoundingSphere viewSphere;

        // A bounding sphere that represents the player's listen sphere
        private BoundingSphere listenSphere;

        // A bounding sphere that represents the player's body
        private BoundingSphere boundingSphere;

        // Variables to determining the border needed for the player's
        // bounding sphere.  Needed for map scrolling.
        private int globalX;
        private int globalY;

        private Ray viewRay;
        private Nullable<float> wallIntersect = 0;

        private Vector2 shadowScale = new Vector2(1, 1);
        private float shadowRotation;

        // The player's aerosol cans
        public byte SprayCount = Constants.MAX_SPRAY;
        public Aerosol spray;
        public bool bUseSpray;

        private Map localMap;
        private SoundManager localSound;
        private bool PlayedSound;

        private LightSource flashlight;

        // The player's current action
        private Constants.PlayerActions currentAction;

        // The direction the player is facing
        private float direction;

        // The player's noise level
        private byte noiseLevel;

        // Various rows and frames used for animation
        private byte curRow;
        private byte curFrame;

        // Timer
        private float time;

        // Flags
        private bool bActionMenu;
        private bool bIsRunning;
        private bool bIsFlashlightOn;
        private bool bInLight;
        private bool bHasCode;

        // The display that shows the player's noise level.
        private DecibelMeter meter;

        // The object that the player is acting on
        private ProgressBar progressBar;
        private object actionObject;

        public Tutorial tutorial;

        #endregion

        #region Initialization Functions

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, Texture2D flashlightTexture, Texture2D sprayTexture)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            FlashlightTexture = flashlightTexture;
            SprayTexture = sprayTexture;
        }

        public Player(Vector2 position, int curLevel)
        {
            Position = position;
            CurrentLevel = curLevel; 
            this.meter = new DecibelMeter();
            this.progressBar = new ProgressBar();
            // The light sits 6 pixels below the player's position. AdjustFlashlight keeps the same
            // offset every frame.
            this.flashlight = new LightSource(FlashlightTexture, Color.White, FLASHLIGHT_RANGE, new Vector2(Position.X, Position.Y + 6), false);
            this.flashlight.IsFlashlight = true;
        }

        #endregion

        #region Property Accessors (Public)

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }

        public LightSource Flashlight
        {
            get { return flashlight; }
        }

        public Constants.PlayerActions CurrentAction
        {
            get { return currentAction; }
            set { currentAction = value; }
        }

        public float Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public byte NoiseLevel
        {
            get { return noiseLevel; }
            set { noiseLevel = value; }
        }

        public byte CurRow
        {
            get { return curRow; }
            set { curRow = value; }
        }

        public bool ActionMenu
        {
            get { return bActionMenu; }
            set { bActionMenu = value; }
        }

        public bool IsRunning
        {
            get { return bIsRunning; }
            set { bIsRunning = value; }
        }

        public bool IsFlashlightOn
        {
            get { return bIsFlashlightOn; }
            set { bIsFlashlightOn = value; }
        }

        public bool InLight
        {
            get { return bInLight; }
            set { bInLight = value; }
        }

        public bool HasCode
        {
            get { return bHasCode; }
            set { bHasCode = value; }
        }

        public ProgressBar ProgressBar
        {
            get { return progressBar; }
            set { progressBar = value; }
        }

        #endregion

        #region Movement Functions

        /// <summary>
        /// Move the player to the mouse's position.
        /// </summary>
        public void Move(Vector2 mPosition, int globalX, int globalY)
        {
            // The mouse position is in screen space, so the scroll offsets are added to the
            // player's map position before measuring.
            mousePosition = mPosition;
            distance = Vector2.Distance(mousePosition, new Vector2(Position.X + globalX, Position.Y + globalY));

            bMove = true;
        }

        #endregion

        #region Action Functions

        /// <summary>
        /// The progress state is cleared before the action runs. actionObject must be the type that
        /// matches currentAction, because it is cast without a check.
        /// </summary>
        private void CommitAction()
        {
            bInAction = false;

            // Clear the progress bar
            actionDuration = 0;
            progressBar.Time = 0;
            progressBar.Rotation = 0;

            switch (currentAction)
            {

                case Constants.PlayerActions.PICKLOCK:
                    PickLock((Door)actionObject);
                    break;

                case Constants.PlayerActions.STEAL:
                    Steal((Objective)actionObject);
                    break;

                case Constants.PlayerActions.DISARM:
                    DisarmAlarm((AlarmSystem)actionObject);
                    break;

            }

            actionObject = null;
        }

        #endregion

        #region View-Related Functions

        /// <summary>
        /// Create a ray from the player's position in the direction he is facing
        /// </summary>
        /// <returns></returns>
        private Ray CreateRay()
        {
            Vector3 rayDirection;

            float angle = (float)Math.Round(MathHelper.ToDegrees(Direction));

            // The angle is rounded to whole degrees, and both positive and negative forms are
            // accepted, so 315 and -45 map to the same diagonal. Any other angle, including 0 and
            // 360, falls back to Right.
            if (angle.Equals(45) || angle.Equals(-315))
                rayDirection = new Vector3(1, 1, 0);
            else if (angle.Equals(90) || angle.Equals(-270))
                rayDirection = Vector3.Up;
            else if (angle.Equals(135) || angle.Equals(-225))
                rayDirection = new Vector3(-1, 1, 0);
            else if (angle.Equals(180) || angle.Equals(-180))
                rayDirection = Vector3.Left;

            else if (angle.Equals(225) || angle.Equals(-135))
                rayDirection = new Vector3(-1, -1, 0);
            else if (angle.Equals(270) || angle.Equals(-90))
                rayDirection = Vector3.Down;
            else if (angle.Equals(315) || angle.Equals(-45))
                rayDirection = new Vector3(1, -1, 0);
            else
                rayDirection = Vector3.Right;

            return new Ray(new Vector3(position, 0), rayDirection);
        }

        private void AdjustFlashlight(Vector2 mousePos, Room currentRoom)
        {
            // Flashlight rotation restriction
            float minAngle = Direction - (45 * (float)(Math.PI / 180));
            float maxAngle = Direction + (45 * (float)(Math.PI / 180));

            // Special case check for easement in an angle change caused by the change from 360 to 0 degrees
            bool bSpecial = false;

            // Reset the flashlight & view beam's range
            this.flashlight.Range = FLASHLIGHT_RANGE;

            // Rotate the flashlight to point towards the mouse, taking care to make sure that the angle doesn't exceed the min/max restriction
            float angle = (float)Math.Atan2((mousePos.Y - Position.Y), (mousePos.X - Position.X));
            // Atan2 returns -π to π. Shifting it into 0 to 2π matches the range Direction is kept
            // in.
            if (angle < 0)
                angle += (float)(2 * Math.PI);

            // When the facing is 0 the plus or minus 45 degree window crosses the 0/2π wrap. Mouse
            // angles above 315 degrees (5.4978 rad) or below 45 degrees (0.7854 rad) would fail
            // the plain min/max test, so they are accepted here instead.
            if (Math.Round(Direction).Equals(0))
                if ((angle > 5.49778750d && angle < 6.28318548d) || (angle > 0 && angle < 0.78539819d))
                    bSpecial = true;

            // If the mouse is outside the 90 degree cone, the flashlight keeps its previous
            // rotation rather than snapping to the cone's edge.
            if (angle < maxAngle && angle > minAngle || bSpecial)
                this.flashlight.Rotation = angle;

            // Do some shizz to shorten the beam where it collides with walls



            // Do this by creating a ray that starts at the player's position
            Vector3 dir = new Vector3((float)Math.Cos(this.flashlight.Rotation), (float)Math.Sin(this.flashlight.Rotation), 0);
            this.viewRay = new Ray(new Vector3(position, 0), Vector3.Normalize(dir));

            // Go through each of the bounding spheres that make the room and
            // see if any of them intersect that ray, if they do, shorten the flashlight range
            float nearestWall = FLASHLIGHT_RANGE;
            for (int i = 0; i < currentRoom.RoomBoundingSpheres.Count; i++)
            {

                // Make sure the wall that was collided with is no
                // farther away than the max range of the flashlight
                wallIntersect = this.viewRay.Intersects(currentRoom.RoomBoundingSpheres[i]);
                // A null intersection (the ray misses) compares as false, so only a real hit
                // closer than the full range, and than any wall found before, shortens the beam.
                if (wallIntersect < nearestWall && wallIntersect.HasValue)
                {
                    nearestWall = wallIntersect.Value;

                    // Give the intersection distance a minimum of 15% of the light's initial range
                    this.flashlight.Range = 1.25f * (FLASHLIGHT_RANGE * MathHelper.Clamp(wallIntersect.Value / FLASHLIGHT_RANGE, .15f, 1f));

                }
            }

            // Move the flashlight to the player's position (with a height offset of 6 pixels)
            this.flashlight.Position = new Vector2(Position.X, Position.Y + 6);

        }

        private void CheckView(Map map)
        {
            map.bDrawAdjacentRoom = false;
            // 255 marks that no adjacent room is shown this frame. It is set again only if an open
            // doorway is within range.
            map.AdjacentRoomIndex = 255;
            map.ConnectingDoor = null;

            // Set the room the player is currently in
            for (int i = 0; i < map.Rooms[CurrentRoom].Doors.Count; i++)
            {

                // Compare the distance from the player to each door of the current room.
                float adjRoomDist = Vector3.DistanceSquared(new Vector3(Position, 0), map.Rooms[CurrentRoom].Doors[i].GetBoundingSphere().Center);

                // See if we are close enough to an open doorway that we
                // need to display the adjacent room
                if (adjRoomDist <= Constants.ADJACENT_ROOM_RANGE)
                {
                    if (map.Rooms[CurrentRoom].Doors[i].Type.Equals(Constants.DoorTypes.OPEN_ARCHWAY) ||
                        map.Rooms[CurrentRoom].Doors[i].Type.Equals(Constants.DoorTypes.CLOSED_DOOR) && map.Rooms[CurrentRoom].Doors[i].IsOpen)
                    {

                        // Show adjqacent room
                        map.bDrawAdjacentRoom = true;
                        map.AdjacentRoomIndex = map.Rooms[CurrentRoom].Doors[i].ConnectsTo;
                        map.ConnectingDoor = map.Rooms[CurrentRoom].Doors[i];
                    }
                }

                // Handle a door closing by this player

                if (map.Rooms[CurrentRoom].Doors[i].Type.Equals(Constants.DoorTypes.CLOSED_DOOR) &&
                    map.Rooms[CurrentRoom].Doors[i].IsOpen && adjRoomDist > Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                {
                    map.Rooms[CurrentRoom].Doors[i].IsOpen = false;
                    map.Rooms[CurrentRoom].CloseDoorway(map.Rooms[CurrentRoom].Doors[i], this, false);

                    Door sisterDoor = map.GetSisterDoor(map.Rooms[CurrentRoom].Doors[i]);
                    if (sisterDoor != null)
                    {
                        sisterDoor.IsOpen = false;
                        map.Rooms[map.Rooms[CurrentRoom].Doors[i].ConnectsTo].CloseDoorway(sisterDoor, this, true);
                    }
                }

                // Every door of the room is tested. A later door can override an earlier match,
                // and CurrentRoom may change before the next iteration indexes map.Rooms.
                CheckCurrentRoom(map.Rooms[CurrentRoom].Doors[i]);
            }
        }

        /// <summary>
        /// Determine the player's current room.
        /// </summary>
        private bool CheckCurrentRoom(Door door)
        {
            Vector2 doorPosition = new Vector2(door.GetBoundingSphere().Center.X, door.GetBoundingSphere().Center.Y);
            Vector2 positionToDoor = Vector2.Normalize(doorPosition - Position);

            // The player counts as having crossed into the connecting room when the unit vector to
            // the door points back in the door's opening direction. The 0.4 limit allows a
            // sideways component of up to about 66 degrees off the axis.
            if ((door.Orientation.Equals(Constants.Orientation.NE) && positionToDoor.X <= .4f && positionToDoor.Y >= 0) ||
               (door.Orientation.Equals(Constants.Orientation.NW) && positionToDoor.X >= -.4f && positionToDoor.Y >= 0) ||
               (door.Orientation.Equals(Constants.Orientation.SE) && positionToDoor.X <= .4 && positionToDoor.Y <= 0) ||
               (door.Orientation.Equals(Constants.Orientation.SW) && positionToDoor.X >= -.4 && positionToDoor.Y <= 0))
            {

                this.CurrentRoom = door.ConnectsTo;

                return true;
            }

            return false;
        }

        private void GenerateShadow(Map map)
        {
            float shortDist = float.MaxValue;
            LightSource curLight = null;

            // Find the closest light source and choose it as the locator's main projection source
            for (int i = 0; i < map.Rooms[CurrentRoom].Lights.Count; i++)
            {
                float dist = Vector2.DistanceSquared(position, map.Rooms[CurrentRoom].Lights[i].Position);
                // shortDist holds a plain distance and dist a squared one, so the test squares
                // shortDist. On the first light, MaxValue squared overflows to infinity, so any
                // light is accepted.
                if (dist < shortDist * shortDist)
                {
                    shortDist = (float)Math.Sqrt(dist);
                    curLight = map.Rooms[CurrentRoom].Lights[i];
                }
            }

            if (curLight != null)
            {
                float angle = (float)Math.Atan2(curLight.Position.Y - Position.Y, curLight.Position.X - Position.X);
                if (!float.IsNaN(angle))
                {
                    // Atan2 points toward the light. The quarter-turn offset aligns the frame's
                    // vertical axis with that line.
                    shadowRotation = angle - MathHelper.PiOver2;
                    // The shadow stretches with distance to the nearest light, measured in frame
                    // heights. It is clamped between 0.2 and 2 times the sprite height.
                    shadowScale = new Vector2(1, MathHelper.Clamp(shortDist / Constants.FRAME_HEIGHT, .2f, 2));
                }
            }

        }
        
        /// <summary>
        /// Determines the direction the player is facing, based on his position change.
        /// </summary>
        private void DetermineDirection(byte X, byte Y)
        {
            if (X.Equals(1) && Y.Equals(0))
            {
                direction = 0;
                curRow = 0;
            }

            else if (X.Equals(1) && Y.Equals(255))
            {
                direction = MathHelper.ToRadians(315);
                curRow = 1;
            }

            else if (X.Equals(0) && Y.Equals(255))
            {
                direction = MathHelper.ToRadians(270);
                curRow = 2;
            }

            else if (X.Equals(255) && Y.Equals(255))
            {
                direction = MathHelper.ToRadians(225);
                curRow = 3;
            }

            else if (X.Equals(255) && Y.Equals(0))
            {
                direction = MathHelper.ToRadians(180);
                curRow = 4;
            }

            else if (X.Equals(255) && Y.Equals(1))
            {
                direction = MathHelper.ToRadians(135);
                curRow = 5;
            }

            else if (X.Equals(0) && Y.Equals(1))
            {
                direction = MathHelper.ToRadians(90);
                curRow = 6;
            }

            else if (X.Equals(1) && Y.Equals(1))
            {
                direction = MathHelper.ToRadians(45);
                curRow = 7;
            }
        }

        /// <summary>
        /// Turns the player by one 45 degree step and points the flashlight the same way.
        /// </summary>
        /// <param name="diff">Positive or negative to choose the turning direction; zero only normalizes</param>
        public void SetRotation(int diff)
        {
            if (diff > 0)
            {
                Direction -= MathHelper.ToRadians(45);
                // curRow moves in the opposite sense to Direction, matching the row order in
                // DetermineDirection. Decrementing row 0 wraps the byte to 255, which is then
                // turned into 7.
                curRow++;
                NoiseLevel = (byte)Constants.NoiseValues.TURNING;
            }
            else if (diff < 0)
            {
                Direction += MathHelper.ToRadians(45);
                curRow--;
                NoiseLevel = (byte)Constants.NoiseValues.TURNING;
            }

            // A single 45 degree turn from 0 gives a negative value, which is brought back into
            // the 0 to 2π range.
            if (Direction < 0)
                Direction += 2 * (float)Math.PI;
            if (Direction.Equals(2 * (float)Math.PI))
                Direction = 0;

            if (curRow.Equals(255))
                curRow = 7;
            else if (curRow > 7)
                curRow = 0;

            bInAction = false;
            // This also catches values just under or over 2π that the exact equality test missed.
            Direction %= (2 * (float)Math.PI);

            flashlight.Rotation = Direction;
            CurrentAction = Constants.PlayerActions.NONE;

        }

        #endregion

        #region Frame Functions

        public void Update(GameTime gameTime, int globalX, int globalY, Map map, Vector2 mousePos, SoundManager sound)
        {
            this.globalX = globalX;
            this.globalY = globalY;

            localMap = map;
            localSound = sound;

            // Set the player's current room
            this.CurrentRoom = map.GetCurrentRoom(this);

            // Set the level the player is in.
            CurrentLevel = map.Rooms[CurrentRoom].Level;

           

            #region Animation Timing

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            #endregion

            #region Movement/Distance

            float waitTime;
            float moveSpeed;

            if (bMove)
            {
                // Set at zero - we don't want the initial setting to
                // be too fast or slow!
                waitTime = 0;

                // Likewise, the speed should be zero at first
                moveSpeed = 0;

                bInAction = false;

                // Make sure the player isn't using stairs
                if (CurrentAction.Equals(Constants.PlayerActions.USE_STAIRS))
                    CurrentAction = Constants.PlayerActions.NONE;

                // First check to see if the player is even going to move, so we don't have
                // to do any useless frame-setting.
                if (distance >= 0f && !map.CheckCollision(this))
                {
					if (IsRunning)
					{
						this.NoiseLevel = (byte)Constants.NoiseValues.RUNNING;
						waitTime = 0.1f;
						moveSpeed = Constants.PLAYER_RUN_RATE;

						if (!localSound.IsPlaying(Constants.PLAYER_FOOTSTEP_CUE))
							localSound.Play(Constants.PLAYER_FOOTSTEP_CUE);
					}
					else
					{
						this.NoiseLevel = (byte)Constants.NoiseValues.SNEAKING;
						waitTime = 0.2f;
						moveSpeed = Constants.PLAYER_SNEAK_RATE;

						if (localSound.IsPlaying(Constants.PLAYER_FOOTSTEP_CUE))
							localSound.Stop(Constants.PLAYER_FOOTSTEP_CUE);
					}
                    
                    // Get the direction to move
                    movement = mousePosition - new Vector2(Position.X + globalX, Position.Y + globalY);

                    // Animate
                    if (time > waitTime)
                    {
                        curFrame++;
                        time = 0.0f;
                    }

                    if (curRow.Equals(255))
                        curRow = 7;
                    else if (curRow > 7)
                        curRow = 0;

                    // Walking frames are 1 to 6, and frame 0 is reserved for standing still.
                    if (curFrame > 6)
                        curFrame = 1;
                    else if (curFrame < 1)
                        curFrame = 6;

                    if (movement.Length() > 0)
                        movement.Normalize();

                    // Each rounded component is 1, 0 or -1, and DetermineDirection takes -1 as
                    // 255. A normalized move of (0.7, 0.7) rounds to (1, 1) and gives 45 degrees
                    // and row 7. A move of (0.92, 0.38) rounds to (1, 0) and gives 0 degrees and
                    // row 0.
                    DetermineDirection((byte)Math.Round(movement.X), (byte)Math.Round(movement.Y));

                    // Move the player
                    LastPosition = Position;
                    Position += movement * (float)gameTime.ElapsedGameTime.TotalSeconds * moveSpeed;
                }
                else
                {
                    Position = LastPosition;
                    curFrame = 0;
                    NoiseLevel = (byte)Constants.NoiseValues.STILL;
                    bMove = false;

                }

                // distance is tracked in the same screen space as the mouse. Move adds the scroll
                // offsets for this reason. It shrinks by each step's length, and distance >= 0
                // keeps the player walking until it goes negative.
                distance -= (movement * (float)gameTime.ElapsedGameTime.TotalSeconds * moveSpeed).Length();
            }

            #endregion
            
            #region Action Duration

            else if (bInAction)
            {
                progressBar.Update(this, globalX, globalY);

                actionDuration += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // progressBar.Time counts whole seconds down. The action commits only when it
                // drops below zero, so a start value of N takes about N + 1 seconds.
                if (actionDuration >= 1)
                {
                    progressBar.Time -= 1;
                    actionDuration = 0;
                }

                // Ghetto method of having the action sound only play once
                // while the player performs the action
                if (progressBar.Time % 2 == 0 && !PlayedSound)
                {
                    PlaySound();
                    PlayedSound = true;
                }
                else if (progressBar.Time % 2 != 0)
                    PlayedSound = false;

                if (progressBar.Time < 0)
                    CommitAction();
            }

            #endregion

            if (IsFlashlightOn)
            {
                this.InLight = true;
                // Having the flashlight on marks the player as lit for sound and view checks.
                // Nothing here clears InLight afterwards.
                AdjustFlashlight(mousePos, map.Rooms[CurrentRoom]);
            }

            this.meter.Update(this, globalX, globalY);

            CheckView(map);
            GenerateShadow(map);

            #region Spray Update

            if (bUseSpray)
            {
                this.NoiseLevel = (byte)Constants.NoiseValues.SPRAY;
                this.spray.Update(gameTime, Direction, globalX, globalY);

                // Beams are revealed only after the can has emitted all its particles. They appear
                // only for doors within twice their sphere radius (compared squared) whose
                // orientation the spray direction covers.
                if (spray.totalParticlesEmitted >= spray.Capacity)
                {
                    // Show the beam of each doorway the spray reached
                    for (int i = 0; i < map.Rooms[CurrentRoom].Beams.Count; i++)
                    {

                        Vector2 doorPosition = new Vector2(map.Rooms[CurrentRoom].Beams[i].ParentDoor.GetBoundingSphere().Center.X, map.Rooms[CurrentRoom].Beams[i].ParentDoor.GetBoundingSphere().Center.Y);

                        float distance = Vector2.DistanceSquared(Position, doorPosition);
                        if (distance <= map.Rooms[CurrentRoom].Beams[i].ParentDoor.GetBoundingSphere().Radius * 2 * (map.Rooms[CurrentRoom].Beams[i].ParentDoor.GetBoundingSphere().Radius * 2) && DirectionIsCorrect(map.Rooms[CurrentRoom].Beams[i].ParentDoor.Orientation))
                        {
                            map.Rooms[CurrentRoom].Beams[i].ShowBeam();
                        }

                       
                    }

                    bUseSpray = false;
                }
            }

            #endregion
            
            #region Listening

            // Listening requires a fully idle player. Noise level 1 is only set when a move ends,
            // so listening waits until the player has stopped after moving.
            if (NoiseLevel.Equals((byte)Constants.NoiseValues.STILL) && !bMove && !bInAction && !IsRunning)
                IsListening = true;
            else
                IsListening = false;

            #endregion
        }

        /// <summary>
        /// A diagonal door orientation accepts the same diagonal spray or either of its two
        /// adjacent cardinal directions. For example, NW accepts NW, N or W. Any other door
        /// orientation always returns false.
        /// </summary>
        private bool DirectionIsCorrect(Constants.Orientation orientation)
        {
            bool bCorrect = false;

            if (orientation.Equals(Constants.Orientation.NW) && (spray.Orientation.Equals(Constants.Orientation.NW) || spray.Orientation.Equals(Constants.Orientation.N) || spray.Orientation.Equals(Constants.Orientation.W)))
                bCorrect = true;
            else if (orientation.Equals(Constants.Orientation.NE) && (spray.Orientation.Equals(Constants.Orientation.NE) || spray.Orientation.Equals(Constants.Orientation.N) || spray.Orientation.Equals(Constants.Orientation.E)))
                bCorrect = true;
            else if (orientation.Equals(Constants.Orientation.SE) && (spray.Orientation.Equals(Constants.Orientation.SE) || spray.Orientation.Equals(Constants.Orientation.S) || spray.Orientation.Equals(Constants.Orientation.E)))
                bCorrect = true;
            else if (orientation.Equals(Constants.Orientation.SW) && (spray.Orientation.Equals(Constants.Orientation.SW) || spray.Orientation.Equals(Constants.Orientation.S) || spray.Orientation.Equals(Constants.Orientation.W)))
                bCorrect = true;

            return bCorrect;
        }

        #endregion

        #region Drawing Functions

        /// <summary>
        /// Draw the player
        /// </summary>
        public void Draw()
        {
            Vector2 center = new Vector2(Constants.FRAME_WIDTH, Constants.FRAME_HEIGHT) / 2;

            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null);


            SpriteBatch.Draw(
                    Texture,
                    new Vector2(Constants.FIXED_DRAWING_WIDTH / 2, Constants.FIXED_DRAWING_HEIGHT / 2),
                    new Rectangle(
                    curFrame * Constants.FRAME_WIDTH,
                    curRow * Constants.FRAME_HEIGHT,
                    Constants.FRAME_WIDTH,
                    Constants.FRAME_HEIGHT),
                    Color.White,
                    0,
                    center,
                    1f,
                    SpriteEffects.None,
                    0f);

            SpriteBatch.Draw(
                    Texture,
                    new Vector2(Constants.FIXED_DRAWING_WIDTH / 2, Constants.FIXED_DRAWING_HEIGHT / 2),
                    new Rectangle(
                    curFrame * Constants.FRAME_WIDTH,
                    curRow * Constants.FRAME_HEIGHT,
                    Constants.FRAME_WIDTH,
                    Constants.FRAME_HEIGHT),
                    Constants.SHADOW_COLOR,
                    shadowRotation,
                    new Vector2(Constants.FRAME_WIDTH / 2, Constants.FRAME_HEIGHT),
                    shadowScale,
                    SpriteEffects.None,
                    0.5f);

            SpriteBatch.End();
        }

        /// <summary>
        /// Draw the locator
        /// </summary>
        public void DrawLocator()
        {
            // Red means the player is lit and lime means hidden.
            Color targetColor = Color.Red;
            if (!this.InLight)
                targetColor = Color.Lime;

            // The locator pivots 8 pixels above the bottom of its frame, which is taken from row 8
            // of the player texture.
            Vector2 center = new Vector2(Constants.FRAME_WIDTH / 2, Constants.FRAME_HEIGHT - 8);

            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, null, null);

            SpriteBatch.Draw(
                   Texture,
                   new Vector2(Constants.FIXED_DRAWING_WIDTH / 2, (Constants.FIXED_DRAWING_HEIGHT / 2) + LOCATOR_HEIGHT),
                   new Rectangle(0,
                   8 * Constants.FRAME_HEIGHT,
                   Constants.FRAME_WIDTH,
                   Constants.FRAME_HEIGHT),
                   targetColor,
                   this.direction - MathHelper.ToRadians(90),
                   center,
                   1f,
                   SpriteEffects.None,
                   1.0f);

            SpriteBatch.End();
        }

        /// <summary>
        /// Draw the decibel meter
        /// </summary>
        public void DrawDecibelMeter()
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            meter.Draw();
            SpriteBatch.End();
        }

        /// <summary>
        /// Draw the progress bar of an action
        /// </summary>
        public void DrawProgressBar()
        {
            progressBar.Draw();
        }

        #endregion

        #region Collision Checking Functions

        /// <summary>
        /// Return the player's sound bounding sphere.  Used for collision checking with
        /// sight and light; the player's sound sphere expands with greater noise.
        /// </summary>
        public BoundingSphere GetSoundSphere()
        {
            // While lit, the sound sphere uses a fixed level of 4 instead of the current noise
            // level.
            if (this.InLight)
                this.soundSphere = new BoundingSphere(new Vector3(position, 0), 4 * Constants.NOISE_MODIFIER);
            else
                this.soundSphere = new BoundingSphere(new Vector3(position, 0), NoiseLevel * Constants.NOISE_MODIFIER);

            return soundSphere;
        }

        /// <summary>
        /// Return the player's listen bounding sphere.  Used for determining if a player
        /// nearby has made a noise or not.
        /// </summary>
        public BoundingSphere GetListenSphere()
        {
            this.listenSphere = new BoundingSphere(new Vector3(Position, 0), Constants.PLAYER_HEARING_RANGE);

            return this.listenSphere;
        }

        /// <summary>
        /// Return the player's current bounding sphere.  This will be used to
        /// check for collisions.
        /// </summary>
        public BoundingSphere GetBoundingSphere()
        {
            this.boundingSphere = new BoundingSphere(new Vector3(position, 0), Constants.FRAME_WIDTH / 2f);

            return this.boundingSphere;
        }

        /// <summary>
        /// Return the player's viewsphere.  This will be used to check for collisions
        /// with the guards.
        /// </summary>
        public BoundingSphere GetViewSphere()
        {
            // Being lit or using the flashlight widens the view sphere from 16 to 64.
            if (this.InLight || this.IsFlashlightOn)
                this.viewSphere = new BoundingSphere(new Vector3(position, 0), 64f);
            else
                this.viewSphere = new BoundingSphere(new Vector3(position, 0), LOCATOR_HEIGHT);

            return this.viewSphere;
        }

        /// <summary>
        /// Return the player's current bounding box.  This will be used to check for
        /// collisions with other objects.
        /// </summary>
        public Rectangle GetBoundingBox()
        {
            boundingBox = new Rectangle((int)(Position.X - (Constants.FRAME_WIDTH / 2)),
                                        (int)(Position.Y - (Constants.FRAME_HEIGHT / 2)),
                                        Constants.FRAME_WIDTH,
                                        Constants.FRAME_HEIGHT);

            return boundingBox;
        }

        #endregion

        #region Action Commit Functions

        private void PlaySound()
        {
            string cue = string.Empty;

            if (this.CurrentAction.Equals(Constants.PlayerActions.DISARM))
                cue = "disarm";
            else if (this.CurrentAction.Equals(Constants.PlayerActions.STEAL))
                cue = "steal";
            else if (this.CurrentAction.Equals(Constants.PlayerActions.PICKLOCK))
                cue = "lockpick";

            if (!this.localSound.IsPlaying(cue))
                this.localSound.Play(cue);
        }

        private void ToggleFlashLight()
        {
           
            // The cue is not restarted if it is already playing.
            if (!localSound.IsPlaying("flashlight"))
                localSound.Play("flashlight");

            this.IsFlashlightOn = !this.IsFlashlightOn;
            this.Flashlight.Rotation = this.Direction;
        }

        private void ToggleRun()
        {
            this.localSound.Play(Constants.SELECT_CUE);
            // The animation timer restarts so the new frame rate takes effect from a clean count.
            this.time = 0;

            this.bIsRunning = !this.bIsRunning;

            // Reset the player's action if it was set to USE_STAIRS
            this.CurrentAction = Constants.PlayerActions.NONE;
        }

        private void DisarmAlarm(AlarmSystem alarm)
        {
            this.NoiseLevel = (byte)Constants.NoiseValues.DISARM;

            alarm.Disarmed = true;
            this.CurrentAction = Constants.PlayerActions.NONE;
        }

        private void PickLock(Door door)
        {

            this.NoiseLevel = (byte)Constants.NoiseValues.LOCKPICK;

            door.Unlocked = true;

            // Find the other side of the door and unlock that as well
            Door sisterDoor = localMap.GetSisterDoor(door);

            if (sisterDoor != null)
                sisterDoor.Unlocked = true;

            this.CurrentAction = Constants.PlayerActions.NONE;
        }

        private void Steal(Objective objective)
        {
            this.NoiseLevel = (byte)Constants.NoiseValues.STEAL;

            objective.Accomplished = true;
            this.StolenObjective = objective;
            this.CurrentAction = Constants.PlayerActions.NONE;

            // Stealing moves the tutorial, if any, to its escape step.
            if (tutorial != null)
                tutorial.SetEscape();
        }

        #endregion

        #region Player Action Functions

        public void PerformAction(object gameObject)
        {
            // Every new action cancels one in progress. Only the timed actions below set bInAction
            // again.
            this.bInAction = false;

            switch (currentAction)
            {
                case Constants.PlayerActions.FLASHLIGHT:
                    ToggleFlashLight();
                    this.NoiseLevel = 2;
                    break;

                case Constants.PlayerActions.RUN:
                    ToggleRun();
                    break;

                case Constants.PlayerActions.PICKLOCK:
                    Door door = (Door)gameObject;
                    // Picking is started only on a locked door. An unlocked one leaves the player
                    // idle.
                    if (!door.Unlocked)
                    {
                        this.bInAction = true;
                        actionObject = gameObject;
                        progressBar.Time = (int)Constants.PICK_LOCK;

                        this.NoiseLevel = (byte)Constants.NoiseValues.LOCKPICK;
                    }
                    break;

                case Constants.PlayerActions.STEAL:
                        this.bInAction = true;
                        actionObject = gameObject;
                        progressBar.Time = (int)Constants.STEAL;
                        
                        this.NoiseLevel = (byte)Constants.NoiseValues.STEAL;

                    break;

                case Constants.PlayerActions.DISARM:
                        this.bInAction = true;
                        actionObject = gameObject;
                        progressBar.Time = (int)Constants.DISARM;
                        
                        this.NoiseLevel = (byte)Constants.NoiseValues.DISARM;
                    
                    break;

                case Constants.PlayerActions.SPRAY:
                    // Each use consumes one can. With none left, the request is ignored and
                    // CurrentAction stays SPRAY.
                    if (SprayCount > 0)
                    {
                        // Stopping first restarts the cue from the beginning if a previous spray
                        // is still sounding.
                        if (this.localSound.IsPlaying("argon"))
                            this.localSound.Stop("argon");

                        this.localSound.Play("argon");
                        this.bUseSpray = true;
                        SprayCount--;
                        spray = new Aerosol(this, SpriteBatch, SprayTexture);

                        this.NoiseLevel = (byte)Constants.NoiseValues.SPRAY;

                        CurrentAction = Constants.PlayerActions.NONE;
                    }

                    break;
            }
        }

        #endregion
            
    }
}
