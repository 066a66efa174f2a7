using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BMGLibrary;

namespace Minetix.Slink
{
    /// <summary>
    /// Guards are our basic enemies.
    /// </summary>
    class Guard : Security
    {
        // Static Members : Game wide constants
        private static SpriteBatch SpriteBatch;  // sprite manager draws guard and flashlight
        private static Texture2D Texture;  // enemy texture
        private static Texture2D FlashlightTexture;  // light beam texture
        private static Texture2D FootprintTexture;  // footprint texture
        private static Texture2D SonarTexture;
        /// <summary>
        /// HearRadius is handed to the Security base constructor, so InitializeStaticMembers must
        /// run before the first Guard is built or every guard gets a hearing range of zero.
        /// </summary>
        private static float HearRadius;  // the range that the guard can hear players make noise
        /// <summary>
        /// This local range drives the beam each frame and can differ from
        /// Constants.FLASHLIGHT_RANGE, which the constructor and the open-door check use.
        /// </summary>
        private const float FLASHLIGHT_RANGE = 125.0f;  // the range that the flashlight shines

        // Instance members
        #region "Public Properties"
        public string FriendlyName { get { return friendlyName; } }
        private string friendlyName = "SECURITY GUARD";
        public LightSource Flashlight { get { return flashlight; } }
        private LightSource flashlight;  // the light beam from the flashlight
        public bool FlashlightOff;

        public Vector2 Position
        {
            get { return position; }
            set { this.position = value; }
        }
        private Vector2 position = Vector2.Zero;  // the position of a guard
        /// <summary>
        /// The scan counters count down in one-degree steps and are restored to these same values
        /// when a scan ends, so changing a start value here also means changing the reset in Scan.
        /// </summary>
        private int leftSweepAngle = 60;  // the first sweep angle for a scanning
        private int rightSweepAngle = 120;  // second sweep angle for a scanning
        private int centerSweepAngle = 60;  // the final sweep angle for a scanning

        public List<Vector2> PatrolPath
        {
            get { return patrolPath; }
            set { this.patrolPath = value; }
        }
        private List<Vector2> patrolPath;

        public float Direction
        {
            get { return direction; }
            set { this.direction = value; }
        }
        /// <summary>
        /// Patrol indexes PatrolPath with this, so a path must hold at least one node; the byte
        /// also caps usable paths at 256 nodes.
        /// </summary>
        private byte nextNodeIndex;
        /// <summary>
        /// curFrame and curRow are bytes, so decrementing past zero wraps to 255; the animation
        /// code treats 255 as "one below zero" and wraps it to the last row.
        /// </summary>
        private byte curFrame;  // current animation frame
        private byte curRow;  // current animation row
        private float direction;  // direction in which the guard is traveling

        public Constants.EnemyActions CurrentAction
        {
            get { return currentAction; }
            set { this.currentAction = value; }
        }
        private Constants.EnemyActions currentAction;  // the current action of the guard
        // we track things on different time deltas sometimes
        private float time;  // timing related
        private float footstepTime;  // when to animate footprints
        private Vector2 soundLocation;  // the last place we heard a noise
        // shadow-related variables
        private Vector2 shadowScale = new Vector2(1.0f, 1.0f);  // scale of the ellipse shadow
        private float shadowRotation;  // rotation of the ellipse shadow
        private Ray viewRay;
        /// <summary>
        /// Nullable because Ray.Intersects returns null when the ray misses a sphere.
        /// </summary>
        private float? wallIntersect = new float? (0.0f);  // wall+1 distance from enemy projected along view ray
        private SpriteEffects footstepAxis;

        // Sonar effect
        private float sonarScale = 0.2f;  // the scaling factor for the sonar
        /// <summary>
        /// Counts quarter-second sonar steps; at 5 the ring resets, so alpha never drops below 50
        /// (250 - 4 * 50).
        /// </summary>
        private byte frameCount;  // when to end the sonar effect
        private Color sonarColor = new Color((byte)255, (byte)0, (byte)0, (byte)250);

        //Cone-related variables
        private byte alpha = 250;

        #endregion
        #region "Constructors, Destructors"

        #endregion
        #region "Public Methods"
        /// <summary>
        /// Lets us put a pointer to our shared device in this class.
        /// </summary>
        /// <param name="spriteBatch"></param>
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture,
            Texture2D flashlightTexture, Texture2D footprintTexture, Texture2D sonarTexture,
                float hearRadius)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            HearRadius = hearRadius;
            FlashlightTexture = flashlightTexture;
            FootprintTexture = footprintTexture;
            SonarTexture = sonarTexture;
        }

        /// <summary>
        /// Initializes the Guard class.
        /// </summary>
        /// <param name="patrolPath"></param>
        public Guard(List<Vector2> patrolPath, bool flashlightOff) : base (HearRadius)
        {
            // create the guard
            this.Position = patrolPath[0];

            // create the patrol path
            this.PatrolPath = patrolPath;

            //Create flashlight
            flashlight = new LightSource(FlashlightTexture, Color.White,
                Constants.FLASHLIGHT_RANGE, new Vector2(Position.X, Position.Y + 6),
                false);
            // Marking the light as a flashlight lets other code treat it differently from room
            // lights.
            flashlight.IsFlashlight = true;
            this.FlashlightOff = flashlightOff;
        }

        /// <summary>
        /// Handles updating the guard's position and his direction.
        /// </summary>
        public void Update(GameTime gameTime, Player player, Room room,
            GameMessage gameMessage, SoundManager sound)
        {
            // add to our timer variables
            this.time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.footstepTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // guard's behavior state machine
            if (CurrentAction.Equals(Constants.EnemyActions.PATROL))
            {
                // Footsteps only play when the player is in this guard's room; the check below
                // stops them once the player leaves.
                if (!sound.IsPlaying(Constants.GUARD_FOOTSTEPS_CUE) &&
                    player.CurrentRoom.Equals(room.Index))
                {
                    sound.Play(Constants.GUARD_FOOTSTEPS_CUE);
                }

                Patrol(gameTime, player, room);
            }
            else if (CurrentAction.Equals(Constants.EnemyActions.HEARD_SOUND))
            {
                if (!sound.IsPlaying(Constants.GUARD_FOOTSTEPS_CUE) &&
                    player.CurrentRoom.Equals(room.Index))
                {
                    sound.Play(Constants.GUARD_FOOTSTEPS_CUE);
                }

                // we heard sound last time through, track player
                TrackPlayer(gameTime, (player.CurrentRoom == room.Index), player, room);
            }
            // we're finished tracking and must now do some scanning like we were in
            // patrol mode again
            else if (CurrentAction.Equals(Constants.EnemyActions.SCAN))
            {
                // A scanning guard stands still, so its footsteps are stopped.
                if (sound.IsPlaying(Constants.GUARD_FOOTSTEPS_CUE) &&
                    player.CurrentRoom.Equals(room.Index))
                {
                    sound.Stop(Constants.GUARD_FOOTSTEPS_CUE);
                }

                Scan(player, room);
            }
            //Player was caught
            else if (CurrentAction.Equals(Constants.EnemyActions.SAW_PLAYER))
            {
                gameMessage.Message = string.Format(Constants.LOSE_MESSAGE, this.FriendlyName);
                room.IsAlertSounded = true;
                // Returning early freezes the guard: no flashlight, shadow or sonar updates happen
                // after the player is caught.
                return;
            }

            if (sound.IsPlaying(Constants.GUARD_FOOTSTEPS_CUE) &&
                !player.CurrentRoom.Equals(room.Index))
            {
                sound.Stop(Constants.GUARD_FOOTSTEPS_CUE);
            }

            //Adjust Flashlight/flashlight hitbox
            Ray flashlightRay = AdjustFlashlight(room);

            //Update shadow
            GenerateShadow(room);

            //Update Sonar effect/sound
            UpdateListen();

            //Check if we've seen the player.
            this.PlayerCheck(Position, player, this.Direction, room, true, flashlightRay);
        }

        /// <summary>
        /// Determines the direction that the enemy is facing.
        /// </summary>
        /// <param name="currDirection"></param>
        /// <returns></returns>
        public override Vector3 GetFacingVector(float currDirection)
        {
            // Facing follows the flashlight, not the Direction field, so it only matches movement
            // once AdjustFlashlight or TrackPlayer has copied Direction into the light.
            Vector3 directionVec = new Vector3(
                (float)Math.Cos(this.flashlight.Rotation),
                (float)Math.Sin(this.flashlight.Rotation), 0.0f);
            return Vector3.Normalize(directionVec);
        }

        #endregion
        #region "Private Methods"
        private Ray AdjustFlashlight(Room currentRoom)
        {
            this.flashlight.Position = new Vector2(
                this.Position.X, this.Position.Y + 6);
            flashlight.Rotation = this.Direction;
            flashlight.Range = FLASHLIGHT_RANGE;

            //Create view ray
            Vector3 dirVec = new Vector3((float)Math.Cos(this.flashlight.Rotation),
                (float)Math.Sin(this.flashlight.Rotation), 0.0f);
            viewRay = new Ray(new Vector3(this.position, 0.0f),
                Vector3.Normalize(dirVec));

            // Each wall sphere the ray hits nearer than the beam's end shortens the beam, so the
            // nearest wall is kept. The beam never drops below 15% of full range, e.g. a hit at 10
            // units on a 125 range gives 125 * 0.15 = 18.75.
            for (int i = 0; i < currentRoom.RoomBoundingSpheres.Count; i++)
            {
                wallIntersect = viewRay.Intersects(currentRoom.RoomBoundingSpheres[i]);
                if (wallIntersect < flashlight.Range && wallIntersect != null)
                {
                    flashlight.Range = FLASHLIGHT_RANGE * MathHelper.Clamp((
                        wallIntersect.Value / FLASHLIGHT_RANGE), 0.15f, 1.0f);
                }
            }

            return viewRay;
        }

        private Ray CreateRay()
        {
            Vector3 rayDirection;
            // Only exact multiples of 45 degrees after rounding choose a diagonal or axis; any
            // other angle falls through to Right. The diagonal vectors are not normalised.
            float dirDegrees = (float)Math.Round(MathHelper.ToDegrees(this.Direction));      

            if (dirDegrees.Equals(45.0f) || dirDegrees.Equals(-315.0f))
            {
                rayDirection = new Vector3(1.0f, 1.0f, 0.0f);
            }
            else if (dirDegrees.Equals(90.0f) || dirDegrees.Equals(-270.0f))
            {
                rayDirection = Vector3.Up;
            }
            else if (dirDegrees.Equals(135.0f) || dirDegrees.Equals(-225.0f))
            {
                rayDirection = new Vector3(-1.0f, 1.0f, 0.0f);
            }
            else if (dirDegrees.Equals(180.0f) || dirDegrees.Equals(-180.0f))
            {
                rayDirection = Vector3.Left;
            }
            else if (dirDegrees.Equals(225.0f) || dirDegrees.Equals(-135.0f))
            {
                rayDirection = new Vector3(-1.0f, -1.0f, 0.0f);
            }
            else if (dirDegrees.Equals(270.0f) || dirDegrees.Equals(-90.0f))
            {
                rayDirection = Vector3.Down;
            }
            else if (dirDegrees.Equals(315.0f) || dirDegrees.Equals(-45.0f))
            {
                rayDirection = new Vector3(1.0f, -1.0f, 0.0f);
            }
            else
            {
                rayDirection = Vector3.Right;
            }

            return new Ray(new Vector3(this.position, 0.0f), rayDirection);
        }

        /// <summary>
        /// This handles tracking the player by his noise generation.
        /// </summary>
        /// <param name="gameTime"></param>
        private void TrackPlayer(GameTime gameTime, bool InSameRoom, Player player,
            Room room)
        {
            Vector2 velocityVec;
            velocityVec.X = 0.0f;
            velocityVec.Y = 0.0f;

            // The guard walks toward the noise only while it is farther than the track distance
            // and the player is in this room; otherwise it starts scanning.
            if (Vector2.DistanceSquared(soundLocation, this.Position) > Constants.TRACK_DISTANCE_SQUARED && InSameRoom.Equals(true))
            {
                // Calculates the X and Y units of velocity tracked on the player.
                velocityVec = this.soundLocation - this.Position;  // calculate the difference
                velocityVec.Normalize();  // normalize it to get a vector

                // Determine our animation frame.
                if (this.time > 0.3f)
                {
                    this.curFrame++;
                    this.time = 0.0f;
                }
                // A row of 255 is a wrapped-under zero, so it becomes row 7; any other row above 7
                // wraps to 0.
                if (this.curRow.Equals(255))
                {
                    this.curRow = 7;
                }
                else if (this.curRow > 7)
                {
                    this.curRow = 0;
                }

                // Frames 1 to 6 are walking frames; frame 0 is only reached through the wrap
                // rules.
                if (this.curFrame > 6)
                {
                    this.curFrame = 1;
                }
                else if (this.curFrame < 1)
                {
                    this.curFrame = 6;
                }

                // Since velocity units are real numbers, we must cast the
                // X and Y units to determine the direction we're facing.
                if (velocityVec.Length() > 0.0f)
                {
                    velocityVec.Normalize();
                }
                // Each rounded component is -1, 0 or 1. Casting -1 to byte gives 255, which is why
                // DetermineDirection compares against 255. If both round to 0, no branch matches
                // and the direction stays the same.
                this.DetermineDirection((byte)Math.Round(velocityVec.X),
                    (byte)Math.Round(velocityVec.Y));

                this.Flashlight.Rotation = this.Direction;
                // Speed is 50 units per second, independent of frame rate.
                this.Position += (velocityVec * (float)gameTime.ElapsedGameTime.TotalSeconds *
                    50.0f);

                // Check to see if we've seen or heard the player.
                this.PlayerCheck(this.Position, player, this.Direction, room,
                    true, viewRay);
                // A fresh noise moves the target to the player's current position, so tracking
                // keeps following them.
                if (this.HeardPlayer)
                {
                    this.soundLocation = player.Position;
                    this.CurrentAction = Constants.EnemyActions.HEARD_SOUND;
                }
                // Checked after HeardPlayer so that being seen wins over being heard.
                if (this.SawPlayer)
                {
                    this.CurrentAction = Constants.EnemyActions.SAW_PLAYER;
                }
            }
            else  // We're at the player's position so now scan
            {
                CurrentAction = Constants.EnemyActions.SCAN;
            }
        }

        /// <summary>
        /// Sets the properties for our DetermineDirection() function.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        private void DetermineDirection(byte X, byte Y)
        {
            // right
            if (X.Equals(1) &&
                Y.Equals(0))
            {
                this.direction = 0.0f;
                this.curRow = 0;
            }
                // top right
            else if (X.Equals(1) &&
                     Y.Equals(255))
            {
                this.direction = MathHelper.ToRadians(315);
                this.curRow = 1;
            }
                // top
            else if (X.Equals(0) &&
                     Y.Equals(255))
            {
                this.direction = MathHelper.ToRadians(270);
                this.curRow = 2;
            }
                // top left
            else if (X.Equals(255) &&
                     Y.Equals(255))
            {
                this.direction = MathHelper.ToRadians(225);
                this.curRow = 3;
            }
                // left
            else if (X.Equals(255) &&
                     Y.Equals(0))
            {
                this.direction = MathHelper.ToRadians(180);
                this.curRow = 4;
            }
                // bottom left
            else if (X.Equals(255) &&
                     Y.Equals(1))
            {
                this.direction = MathHelper.ToRadians(135);
                this.curRow = 5;
            }
                // bottom
            else if (X.Equals(0) &&
                     Y.Equals(1))
            {
                this.direction = MathHelper.ToRadians(90);
                this.curRow = 6;
            }
                // bottom right
            else if (X.Equals(1) &&
                     Y.Equals(1))
            {
                this.direction = MathHelper.ToRadians(45);
                this.curRow = 7;
            }
        }

        /// <summary>
        /// Allows the guard to look around if no player is spotted during his
        /// tracking.
        /// </summary>
        /// <returns></returns>
        private void Scan(Player player, Room room)
        {
            bool bFinished = false;

            // Left sweep
            if (leftSweepAngle >= 0)
            {
                direction -= MathHelper.ToRadians(1);
                leftSweepAngle--;
            }
                // right sweep
            else if (rightSweepAngle >= 0)
            {
                direction += MathHelper.ToRadians(1);
                rightSweepAngle--;
            }
                // finally scan center
            else if (centerSweepAngle >= 0)
            {
                direction -= MathHelper.ToRadians(1);
                centerSweepAngle--;
            }
                // else reset the scans, go to the next patrol node, start patrolling again
            else
            {
                leftSweepAngle = 60;
                rightSweepAngle = 120;
                centerSweepAngle = 60;

                bFinished = true;

                // A finished scan moves on to the next node. Because Patrol can also call Scan on
                // a wall hit, a node can be skipped this way.
                nextNodeIndex++;
                // path is circular so keep looking at list
                if (nextNodeIndex >= PatrolPath.Count)
                {
                    nextNodeIndex = 0;
                }
            }

            // check to see if guard touched player
            PlayerCheck(Position, player, Direction, room, true, viewRay);
            // Seeing the player takes priority over returning to patrol.
            if (SawPlayer)
            {
                CurrentAction = Constants.EnemyActions.SAW_PLAYER;
            }
            else if (bFinished)  // switch back to patrol mode if we're done scanning
            {
                CurrentAction = Constants.EnemyActions.PATROL;
            }
        }
        /// <summary>
        /// This handles the guard's patrolling of the map.
        /// </summary>
        /// <param name="gameTime"></param>
        private void Patrol(GameTime gameTime, Player player, Room room)
        {
            Vector2 velocityVec = Vector2.Zero;  // our final velocity
            Vector2 playerPos = player.Position;  // player's position to see if we hear

            // check to see if we've hit a wall
            if (room.CheckCollision(this))
            {
                Scan(player, room);
            }

            // find our path and replenish nodes if necessary
            Vector2 diff = Vector2.Subtract(this.Position,
                                            this.PatrolPath[nextNodeIndex]);
            // The unit differences in vectors are not always 2 specific ints so we need
            // to create approximations.
            // below -> top right
            if (Math.Round(diff.Y) < 0 &&
                Math.Round(diff.X) > 0)
            {
                velocityVec.Y = velocityVec.Y + 1.0f;
                velocityVec.X = velocityVec.X - 1.0f;
                this.direction = (float)(3.0f * Math.PI / 4.0f);
                this.curRow = 5;
            }
                // below -> bottom left
            else if (Math.Round(diff.Y) < 0 &&
                     Math.Round(diff.X) < 0)
            {
                velocityVec.Y = velocityVec.Y + 1.0f;
                velocityVec.X = velocityVec.X + 1.0f;
                this.direction = (float)(Math.PI / 4.0f);
                this.curRow = 7;
            }
                // above -> bottom left
            else if (Math.Round(diff.Y) > 0 &&
                     Math.Round(diff.X) < 0)
            {
                velocityVec.Y = velocityVec.Y - 1.0f;
                velocityVec.X = velocityVec.X + 1.0f;
                this.direction = (float)(7.0f * Math.PI / 4.0f);
                this.curRow = 1;
            }
                // above -> top right
            else if (Math.Round(diff.Y) > 0 &&
                     Math.Round(diff.X) > 0)
            {
                velocityVec.Y = velocityVec.Y - 1.0f;
                velocityVec.X = velocityVec.X - 1.0f;
                this.direction = (float)(5.0f * Math.PI / 4.0f);
                this.curRow = 3;
            }
            else
            {
                // below -> bottom
                if (Math.Round(diff.Y) < 0 &&
                    Math.Round(diff.X).Equals(0))
                {
                    velocityVec.Y = velocityVec.Y + 1;
                    this.direction = (float)Math.PI / 2;
                    this.curRow = 6;
                }
                    // above -> left
                else if (Math.Round(diff.X) > 0 &&
                         Math.Round(diff.Y).Equals(0))
                {
                    velocityVec.X = velocityVec.X - 1;
                    this.direction = (float)Math.PI;
                    this.curRow = 4;
                }
                    // below -> right
                else if (Math.Round(diff.X) < 0 &&
                         Math.Round(diff.Y).Equals(0))
                {
                    velocityVec.X = velocityVec.X + 1;
                    this.direction = 0.0f;
                    this.curRow = 0;
                }
                    // above -> top
                else if (Math.Round(diff.Y) > 0 &&
                         Math.Round(diff.X).Equals(0))
                {
                    velocityVec.Y = velocityVec.Y - 1;
                    this.direction = 3.0f * ((float)Math.PI / 2.0f);
                    this.curRow = 2;
                }
                else
                {
                    this.CurrentAction = Constants.EnemyActions.SCAN;
                }
            }

            // Determine our animation frame.
            if (this.time > 0.3f)
            {
                this.curFrame++;
                this.time = 0.0f;
            }
            if (this.curRow.Equals(255))
            {
                this.curRow = 7;
            }
            else if (this.curRow > 7)
            {
                this.curRow = 0;
            }

            if (this.curFrame > 6)
            {
                this.curFrame = 1;
            }
            else if (this.curFrame < 1)
            {
                this.curFrame = 6;
            }

            // Since vector units are real numbers, we must give them a normalized
            // vector of unit length 1
            if (velocityVec.Length() > 0.0f)
            {
                velocityVec.Normalize();
            }

            //update position
            this.Position += (velocityVec * (float)gameTime.ElapsedGameTime.TotalSeconds *
                50.0f);

            // check to see if we've seen or heard the player
            if (this.HeardPlayer)
            {
                this.soundLocation = playerPos;
                this.CurrentAction = Constants.EnemyActions.HEARD_SOUND;
            }
            if (this.SawPlayer)
            {
                this.CurrentAction = Constants.EnemyActions.SAW_PLAYER;
            }

            // A nearby open door alerts the guard even without a noise. This runs last, so it
            // overrides an earlier HEARD_SOUND or SAW_PLAYER result.
            if (CheckForOpenDoors(room))
            {
                if (room.Index.Equals(player.CurrentRoom))
                {
                    this.CurrentAction = Constants.EnemyActions.HEARD_SOUND;
                }
                else
                {
                    this.CurrentAction = Constants.EnemyActions.SCAN;
                }
            }
        }

        private bool CheckForOpenDoors(Room room)
        {
            // First, check to see if there is an open door close to us
            for (int i = 0; i < room.Doors.Count; i++)
            {
                float temp = Vector2.DistanceSquared(Position, 
                    new Vector2(room.Doors[i].GetBoundingSphere().Center.X, room.Doors[i].GetBoundingSphere().Center.Y));
                // Only doors of the closed-door type that are currently open count, within the
                // shared flashlight range, using squared distances to avoid a square root.
                if (room.Doors[i].Type.Equals(Constants.DoorTypes.CLOSED_DOOR) &&
                    room.Doors[i].IsOpen &&
                    (temp <= Constants.FLASHLIGHT_RANGE * Constants.FLASHLIGHT_RANGE))
                {
                    return true;
                }
            }

            return false;
        }

        private void GenerateShadow(Room room)
        {
            // Find closest light source, and calculate ellipse shadow accordingly
                // 1. Find closest light source
            float closestDistance = Single.MaxValue;
            LightSource closestSource = null;
            for (int i = 0; i < room.Lights.Count; i++)
            {
                float temp = Vector2.DistanceSquared(this.position, room.Lights[i].Position);
                // closestDistance holds a plain distance while temp is squared, so the distance is
                // squared before comparing. It starts at MaxValue, and squaring that gives
                // infinity, so the first light always wins.
                if (temp < closestDistance * closestDistance)
                {
                    closestDistance = (float)Math.Sqrt(temp);
                    closestSource = room.Lights[i];
                }
            }

            if (closestSource != null)
            {
                // 2. Calculate ellipse shadow
                float calculatedRotation = (float)Math.Atan2(
                    closestSource.Position.Y - this.Position.Y,
                    closestSource.Position.X - this.Position.X);
                // If the guard is on top of the light, Atan2 returns 0 rather than NaN in .NET, so
                // this guard rarely triggers.
                if (!Single.IsNaN(calculatedRotation))
                {
                    this.shadowRotation = calculatedRotation - MathHelper.PiOver2;
                    // The shadow stretches with distance: at one frame height away the scale is 1,
                    // clamped between 0.2 and 3.
                    this.shadowScale = new Vector2(1.0f,
                        MathHelper.Clamp(closestDistance / Constants.SECURITY_FRAME_HEIGHT,
                            0.2f, 3.0f));
                }
            }
        }

        /// <summary>
        /// Draws the guard to the client.
        /// </summary>
        public void Draw(int globalX, int globalY)
        {
            // Sets the origin of the rotation around the center of our sprite.
            Vector2 origin = new Vector2(Constants.FRAME_WIDTH,
                Constants.SECURITY_FRAME_HEIGHT) / 2.0f;
            // Draws the guard to the screen at the appropriate animation frame.
            if (SlinkGame.IsFullScreen)
            {
                // In full screen the shared matrix scales the fixed drawing space to fit the
                // display.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                    null, null, null, null);
            }

            // The shadow is the same frame tinted and drawn from its bottom-centre so it pivots at
            // the feet, at layer depth 1. Deferred sorting ignores depth, so draw order puts it
            // under the guard.
            SpriteBatch.Draw(Texture, new Vector2(this.Position.X + globalX,
                this.Position.Y + globalY),
                new Rectangle(this.curFrame * Constants.FRAME_WIDTH, this.curRow *
                    Constants.SECURITY_FRAME_HEIGHT, Constants.FRAME_WIDTH,
                    Constants.SECURITY_FRAME_HEIGHT), Constants.SHADOW_COLOR,
                    this.shadowRotation, new Vector2(Constants.FRAME_WIDTH / 2,
                    Constants.SECURITY_FRAME_HEIGHT), this.shadowScale, 
                    SpriteEffects.None, 1.0f);
            SpriteBatch.Draw(Texture, new Vector2(this.Position.X + globalX,
                this.Position.Y + globalY),
                new Rectangle(this.curFrame * Constants.FRAME_WIDTH, this.curRow *
                    Constants.SECURITY_FRAME_HEIGHT, Constants.FRAME_WIDTH,
                    Constants.SECURITY_FRAME_HEIGHT), Color.White, 0.0f, 
                    origin, 1.0f, SpriteEffects.None, 0.0f);
            SpriteBatch.End();
        }

        /// <summary>
        /// Obtains the guard's bounding sphere.
        /// </summary>
        /// <returns></returns>
        public BoundingSphere GetBoundingSphere()
        {
            // The formula to obtain the bounding sphere.
            // The guard's bounding sphere is defined by a location x, y, z, and the radius
            // of the sphere.
            return new BoundingSphere(new Vector3(this.position, 0),
                Constants.FRAME_WIDTH / 2.0f);
        }

        /// <summary>
        /// Updates our listening sound effects.
        /// </summary>
        public void UpdateListen()
        {
            // Alternating frames mirror the footprint to suggest left and right steps.
            if (curFrame % 2 == 0)
            {
                footstepAxis = SpriteEffects.None;
            }
            else
            {
                footstepAxis = SpriteEffects.FlipHorizontally;
            }

            // update the sonar effect
            if (footstepTime >= (1.0f / 4.0f))
            {
                // Four steps of 50 take alpha from 250 to 50 before the reset at frameCount 5, so
                // the byte never wraps.
                alpha -= 50;
                sonarScale += 0.2f;
                frameCount++;
                footstepTime = 0.0f; // reset our frame timer

            }
            // reset our sonar effect
            if (frameCount.Equals(5))
            {
                alpha = 250;
                sonarScale = 0.2f;
                frameCount = 0;
            }
            sonarColor = new Color((byte)255, (byte)0, (byte)0, alpha);
        }

        /// <summary>
        /// Draws our footsteps and sonar effect.
        /// </summary>
        /// <param name="globalX"></param>
        /// <param name="globalY"></param>
        public void DrawFootsteps(int globalX, int globalY)
        {
            // first, footsteps on the floor
            if (SlinkGame.IsFullScreen)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);

            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            }
            SpriteBatch.Draw(FootprintTexture, new Vector2(this.Position.X + globalX,
                this.Position.Y + globalY), null, new Color((byte)255, (byte)69, (byte)0,
                (byte)200), Flashlight.Rotation + (MathHelper.PiOver4),
                new Vector2(FootprintTexture.Width / 2f, FootprintTexture.Height / 2f),
                .75f, footstepAxis, 1.0f);

            // next, the sonar effect
            SpriteBatch.Draw(SonarTexture, new Vector2(this.Position.X + globalX, 
                this.Position.Y + globalY), null, sonarColor, 0.0f,
                new Vector2(SonarTexture.Width / 2f, SonarTexture.Height / 2f),
                sonarScale, SpriteEffects.None, 1.0f);
            SpriteBatch.End();
        }

        #endregion
    }
}
