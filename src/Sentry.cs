#region File Description
//////////////////////////////////////////////////
//
// Sentry.cs
//
// Handles the specific tasks for the Sentry enemy.
// Contains patrolling, tracking and drawing methods. 
//
// Inherits from the Security class.
//////////////////////////////////////////////////
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BMGLibrary;
#endregion

namespace Minetix.Slink
{
    /// <summary>
    /// Security guard enemy that patrols between rooms with a flashlight.
    /// </summary>
    class Sentry : Security 
    {
        #region Field Region
        //shared among the Sentry objects so we don't have
        // to reload the texture for each one in every difficulty
        private static Texture2D Texture;
        /// <summary>
        /// These statics are shared by every Sentry. InitializeStaticMembers must run before any
        /// Sentry is constructed, or the base call gets a zero hear radius and the flashlight gets
        /// a null texture.
        /// </summary>
        private static SpriteBatch SpriteBatch;
        private static float HearRadius;
        /// <summary>
        /// AdjustFlashlight resets the range to this each update, so the Constants.FLASHLIGHT_RANGE
        /// given to the constructor only lasts until the first update.
        /// </summary>
        private const float FLASHLIGHT_RANGE = 125f;
        private static Texture2D FlashlightTexture;
        private static Texture2D FootprintTexture;
        private static Texture2D SonarTexture;
        private static SoundManager Sound;
        private LightSource flashlight;

        //friendly unique name~
        private string friendlyName = "SECURITY GUARD";

        // The current position of the Sentry
        private Vector2 position = Vector2.Zero;

        // List of way-points
        private List<Vector2> patrolPath;

        //info for the maze ai so that it can figure out when they transition from one room to the next
        //it can also determine if the player is in the next room and chase it if the audio is close
        private List<int> roomIndexes;
        public byte CurrentRoom = 0;    // room we are currently in
        public int CurrentLevel = 0;

        /// <summary>
        /// nextNodeIndex wraps to 0 at the end of the path; nextRoomIndex runs from 1 to the room
        /// count and wraps to 1. Paths longer than 255 nodes overflow the byte.
        /// </summary>
        private byte nextNodeIndex = 0;
        private byte nextRoomIndex = 0;

        //keep track of which frame we are on in the texture
        private byte curFrame = 0;
        private byte curRow = 0;

        //direction the enemy is facing
        private float direction = 0f;
        //current action that the enemy is making
        private Constants.EnemyActions currentAction = Constants.EnemyActions.PATROL;

        //keep track of time
        private float time = 0.0f;
        //keep track of time for sonar effect
        private float footstepTime = 0f;
        //keep track of where the sound came from aka player
        private Vector2 soundLocation = new Vector2();

        //shadow variables
        private float shadowRotation = 0f;

        //where the sentry is looking
        private Ray viewRay;
        // for sonar effect
        private SpriteEffects footstepAxis;
        private byte frameCount = 0;
        private byte playerRoom;

        // properties
        //friendly unique name~
        public string FriendlyName { get { return friendlyName; } }
        public LightSource Flashlight { get { return flashlight; } }


        /// <summary>
        /// Position when the Sentry is spawned
        /// </summary>
        public Vector2 Position { get { return position; } set { position = value; } }

        public List<Vector2> PatrolPath { get { return patrolPath; } set { patrolPath = value; } }

        public List<int> RoomIndexes { get { return roomIndexes; } set { roomIndexes = value; } }

        /// <summary>
        /// Normalized direction of the enemy (angle in radians)
        /// </summary>
        public float Direction { get { return direction; } set { direction = value; } }

        public Constants.EnemyActions CurrentAction { get { return currentAction; } set { currentAction = value; } }

        /// <summary>
        /// All properties related to sweeping angles for scanning routine
        /// </summary>
        private int leftSweepAngle = 60;
        private int rightSweepAngle = 120;
        private int centerSweepAngle = 60;

        //adjust shadows so that they look right when directional lighting is used
        private Vector2 shadowScale = new Vector2(1.0f, 1.0f);

        /// <summary>
        /// Holds null when the view ray misses a sphere. A null never compares below the range, so
        /// it leaves the flashlight range unchanged.
        /// </summary>
        private float? wallIntersect = 0;

        //__________________________________begin properties and variables for mysonar effect
        /// <summary>
        /// Scale of the sonar image
        /// </summary>
        private float sonarScale = 0.2f;
        //opacity of the sonar
        private Color sonarColor = new Color(255, 0, 0, 250);
        /// <summary>
        /// Drops by 50 per sonar step and is reset after five steps (250 → 200 → 150 → 100 → 50),
        /// so the byte never wraps below zero.
        /// </summary>
        private byte alpha = 250;

        #endregion

        // perform static setup for all static members
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, 
                                                   Texture2D flashlightTexture, Texture2D footprintTexture, Texture2D sonarTexture,
                                                   float hearRadius, SoundManager sound)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            HearRadius = hearRadius;
            FlashlightTexture = flashlightTexture;
            FootprintTexture = footprintTexture;
            SonarTexture = sonarTexture;
            Sound = sound;
        }

        #region Constructor Region

        /// <summary>
        /// Initializes values for the Sentry
        /// </summary>
        public Sentry(List<Vector2> patrolPath, List<int> roomIndexes, int currentLevel) : base(HearRadius) 
        {
            // Both lists must be non-empty. The guard spawns on the first waypoint in the first
            // listed room.
            Position = patrolPath[0];
            CurrentRoom = (byte)roomIndexes[0];
            PatrolPath = patrolPath;
            RoomIndexes = roomIndexes;
            CurrentLevel = currentLevel;

            //assign the Flashlight here
            flashlight = new LightSource(FlashlightTexture, Color.White, Constants.FLASHLIGHT_RANGE, new Vector2(Position.X, Position.Y + 6), false);
            flashlight.IsFlashlight = true;
        }


        /// <summary>
        /// Runs and cancels the sound as necessary
        /// Sentry's Sound
        /// </summary>
        private void RunSound()
        {
            // Footsteps are only audible while the player shares the guard's room. Leaving the
            // room or starting a scan stops the cue.
            if (CurrentAction.Equals(Constants.EnemyActions.PATROL) || CurrentAction.Equals(Constants.EnemyActions.HEARD_SOUND))
                if (!Sound.IsPlaying(Constants.SENTRY_FOOTSTEPS_CUE) && playerRoom.Equals(CurrentRoom))
                    Sound.Play(Constants.SENTRY_FOOTSTEPS_CUE);

            if (CurrentAction.Equals(Constants.EnemyActions.SCAN) || !playerRoom.Equals(CurrentRoom))
                if (Sound.IsPlaying(Constants.SENTRY_FOOTSTEPS_CUE))
                    Sound.Stop(Constants.SENTRY_FOOTSTEPS_CUE);
        }
        #endregion

        #region Update Routines

        /// <summary>
        /// Updates the State of the Sentry object.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime, Player player, List<Room> rooms, GameMessage gameMessage)
        {
            // Both timers use elapsed seconds. time drives the animation frames and footstepTime
            // drives the sonar pulse.
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            footstepTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            //update player room
            playerRoom = player.CurrentRoom;

            //update the current room based on how far we've gone
            if (nextRoomIndex - 1 < 0)
                CurrentRoom = (byte)RoomIndexes[0];
            else
                CurrentRoom = (byte)RoomIndexes[nextRoomIndex - 1];


            //do the switch statemen for what we should be doing
            if (CurrentAction.Equals(Constants.EnemyActions.PATROL))
                Patrol(gameTime, player, rooms[CurrentRoom]);
            else if (CurrentAction.Equals(Constants.EnemyActions.HEARD_SOUND))
                TrackPlayer(gameTime, player.CurrentRoom.Equals(this.CurrentRoom), player, rooms[CurrentRoom]);
            else if (CurrentAction.Equals(Constants.EnemyActions.SCAN))
                Scan(player, rooms[CurrentRoom]);
            else if (CurrentAction.Equals(Constants.EnemyActions.SAW_PLAYER))
            {
                // Once the player is seen, nothing else runs. Sound, flashlight, listening and
                // shadows all freeze at their last state.
                gameMessage.Message = String.Format(Constants.LOSE_MESSAGE, FriendlyName);
                rooms[CurrentRoom].IsAlertSounded = true;
                return;
            }

            //run sound
            RunSound();

            Ray rayUpdate = AdjustFlashlight(rooms[CurrentRoom]);

            UpdateListen();

            //keep checking to see if the player can be seen each update
            PlayerCheck(this.Position, player, this.Direction, rooms[CurrentRoom], true, rayUpdate);

            //generate great shadows !
            GenerateShadow(rooms[CurrentRoom]);
            
        }//____________________________________________________________________

        /// <summary>
        /// The parameter is ignored. Facing always comes from the flashlight rotation, which Update
        /// sets from Direction.
        /// </summary>
        public override Vector3 GetFacingVector(float currDirection)
        {
            Vector3 result;
            result.X = (float)Math.Cos(flashlight.Rotation);
            result.Y = (float)Math.Sin(flashlight.Rotation);
            result.Z = 0.0f;
            return Vector3.Normalize(result);
        }

        /// <summary>
        /// Keeps position of flashlight the same as the sentry
        /// Keeps rotation of the flashlight the same as the sentry
        /// Adjusts range of flashlight when necessary
        /// </summary>
        private Ray AdjustFlashlight(Room room)
        {
            // The offset of 6 keeps the beam origin just below the sprite centre, the same offset
            // used in the constructor.
            flashlight.Position = new Vector2(Position.X, Position.Y + 6);
            flashlight.Rotation = Direction;
                        
            flashlight.Range = FLASHLIGHT_RANGE;

            Vector3 rayDirection;
            rayDirection.X = (float)Math.Cos(flashlight.Rotation);
            rayDirection.Y = (float)Math.Sin(flashlight.Rotation);
            rayDirection.Z = 0.0f;

            viewRay = new Ray(new Vector3(position, 0.0f), Vector3.Normalize(rayDirection));

            //check this ray against each room collection,
            //loop through all the collections too find the closest wall and adjust the flashlight appropriately
            for (int i = 0; i < room.RoomBoundingSpheres.Count; i++)
            {
                wallIntersect = viewRay.Intersects(room.RoomBoundingSpheres[i]);

                if (wallIntersect < flashlight.Range)
                {
                    // Shortens the beam to the wall distance but never below 15%. A wall at 30
                    // gives 125 × 0.24 = 30, and a wall at 10 gives 125 × 0.15 = 18.75. Each nearer
                    // wall shortens it again, so the nearest one is kept.
                    flashlight.Range = FLASHLIGHT_RANGE * MathHelper.Clamp((float)wallIntersect / FLASHLIGHT_RANGE, 0.15f, 1.0f);
                }
            }

            return viewRay;
        }//______________________________________________________________________

        // create a ray facing the current direction
        private Ray CreateRay()
        {
            Vector3 rayDirection;

            // Rounding to whole degrees lets exact comparisons match the eight compass headings in
            // both positive and negative form. Any other angle falls back to facing right.
            float actualDirection = (float)Math.Round(MathHelper.ToDegrees(Direction));

            // The diagonal vectors are not normalized, so their length is √2.
            if (actualDirection.Equals(45f) || actualDirection.Equals(-315f))
                rayDirection = new Vector3(1, 1, 0);
            else if (actualDirection.Equals(90f) || actualDirection.Equals(-270f))
                rayDirection = Vector3.Up;
            else if (actualDirection.Equals(135f) || actualDirection.Equals(-225f))
                rayDirection = new Vector3(-1, 1, 0);
            else if (actualDirection.Equals(180f) || actualDirection.Equals(-180f))
                rayDirection = Vector3.Left;
            else if (actualDirection.Equals(225f) || actualDirection.Equals(-135f))
                rayDirection = new Vector3(-1, -1, 0);
            else if (actualDirection.Equals(270f) || actualDirection.Equals(-90f))
                rayDirection = Vector3.Down;
            else if (actualDirection.Equals(315f) || actualDirection.Equals(-45f))
                rayDirection = new Vector3(1, -1, 0);
            else
                rayDirection = Vector3.Right;

            return new Ray(new Vector3(position, 0.0f), rayDirection);

        }//___________________________________________________________

        /// <summary>
        /// Called from Update. Behavior if the Sentry hears a sound (stops going to way point
        /// and starts looking for player.
        /// </summary>
        /// <param name="gameTime"></param>
        private void TrackPlayer(GameTime gameTime, bool InSameRoom, Player player, Room room)
        {
            Vector2 direction = Vector2.Zero;
            // The guard only walks toward the sound while it is farther than the tracking distance
            // and the player is in the same room. Otherwise it turns to face the sound and starts
            // a scan.
            if (Vector2.DistanceSquared(soundLocation, Position) > Constants.TRACK_DISTANCE_SQUARED && InSameRoom != false)
            {
                direction = soundLocation - Position;

                direction.Normalize();

                //advance the animation frame
                if (time > 0.3f)
                {
                    curFrame++;
                    time = 0;
                }


                // Catches a byte that has wrapped below zero and keeps the sprite row within 0–7
                // and the frame within 1–6.
                if (curRow.Equals(byte.MaxValue)) curRow = 7;
                else if (curRow > 7) curRow = 0;

                if (curFrame > 6) curFrame = 1;
                else if (curFrame < 1) curFrame = 6;


                if (direction.Length() > 0)
                    direction.Normalize();

                // Diagonal components round to ±1 (0.707 → 1). Casting -1 to a byte is relied on
                // to give byte.MaxValue, which DetermineDirection reads as a negative component.
                DetermineDirection((byte)Math.Round(direction.X), (byte)Math.Round(direction.Y));

                flashlight.Rotation = Direction;
                // Movement uses the unrounded unit vector at 50 pixels per second, even though the
                // facing is snapped to eight directions.
                Position = Position + direction * (float)gameTime.ElapsedGameTime.TotalSeconds * 50f;

                //keep checking to see if the player can be seen
                PlayerCheck(this.Position, player, this.Direction, room, true, viewRay);
                if (HeardPlayer)
                {
                    // A fresh sound retargets the chase to the player's current position.
                    soundLocation = player.Position;
                    CurrentAction = Constants.EnemyActions.HEARD_SOUND;
                }

                if (SawPlayer)
                    CurrentAction = Constants.EnemyActions.SAW_PLAYER;
            }
            else
            {
                Direction = (float)Math.Atan2(soundLocation.Y - Position.Y, soundLocation.X - Position.X);
                CurrentAction = Constants.EnemyActions.SCAN;
            }
        }//______________________________________________________________________________

        private void DetermineDirection(byte X, byte Y)
        {
            // Each (X, Y) pair picks a heading and the sprite row for that heading. A pair that
            // matches no case, such as (0, 0), leaves both unchanged.
            if (X.Equals(1) && Y.Equals(0))
            {
                direction = 0;
                this.curRow = 0;
            }
            else if (X.Equals(1) && Y.Equals(byte.MaxValue))
            {
                direction = MathHelper.ToRadians(315);
                this.curRow = 1;
            }
            else if (X.Equals(0) && Y.Equals(byte.MaxValue))
            {
                direction = MathHelper.ToRadians(270);
                this.curRow = 2;
            }
            else if (X.Equals(byte.MaxValue) && Y.Equals(byte.MaxValue))
            {
                direction = MathHelper.ToRadians(225);
                this.curRow = 3;
            }
            else if (X.Equals(byte.MaxValue) && Y.Equals(0))
            {
                direction = MathHelper.ToRadians(180);
                this.curRow = 4;
            }
            else if (X.Equals(byte.MaxValue) && Y.Equals(1))
            {
                direction = MathHelper.ToRadians(135);
                this.curRow = 5;
            }
            else if (X.Equals(0) && Y.Equals(1))
            {
                direction = MathHelper.ToRadians(90);
                this.curRow = 6;
            }
            else if (X.Equals(1) && Y.Equals(1))
            {
                direction = MathHelper.ToRadians(45);
                this.curRow = 7;
            }

        }//________________________________________________

        #region Scanning Routine

        /// <summary>
        /// Routine that covers sweeping in front of the Sentry when it stops
        /// patroling.
        /// </summary>
        private void Scan(Player player, Room room)
        {
            bool TaskComplete = false;

            // Each call turns one degree with no time scaling, so sweep speed follows the frame
            // rate. The >= test runs 61 left steps, 121 right steps and 61 back, ending one degree
            // left of the start.
            if (leftSweepAngle >= 0)
            {
                direction -= MathHelper.ToRadians(1);
                leftSweepAngle--;
            }
            else if (rightSweepAngle >= 0)
            {
                direction += MathHelper.ToRadians(1);
                rightSweepAngle--;
            }
            else if (centerSweepAngle >= 0)
            {
                direction -= MathHelper.ToRadians(1);
                centerSweepAngle--;
            }
            else
            {
                //reset the angles incase we get to another Scanning job
                leftSweepAngle = 60;
                rightSweepAngle = 120;
                centerSweepAngle = 60;

                TaskComplete = true;
            }

            //keep checking to see if the player can be seen
            PlayerCheck(this.Position, player, this.Direction, room, true, viewRay);
            if (SawPlayer)
                CurrentAction = Constants.EnemyActions.SAW_PLAYER;
            else if (TaskComplete)
                CurrentAction = Constants.EnemyActions.PATROL;

        }//__________________________________________________________


        #endregion

        /// <summary>
        /// Default enemy activity. Goes back and forth until it hears or sees objects.
        /// </summary>
        private void Patrol(GameTime gameTime, Player player, Room room)
        { 
            //so that we can track its movement
            Vector2 direction = Vector2.Zero;
            // The player's position is captured before movement so any heard sound points to where
            // the player was this frame.
            Vector2 before = player.Position;

            // Scanning on collision turns Direction, but the heading branches below then overwrite
            // it.
            if (room.CheckCollision(this))
            {
                Scan(player, room);
            }

            // so that we can track our position
            Vector2 dist = Vector2.Subtract(this.Position, PatrolPath[nextNodeIndex]);


            // if I put the conditions where the enemy has to move towards the point and check if they are close to the point
            // it reduced their movement speed. Now I think it needs and if and stop once at the point.
            if (Math.Round(dist.Y) < 0 && Math.Round(dist.X) > 0)
            {
                direction.Y = direction.Y + 1;
                direction.X = direction.X - 1;
                this.direction = MathHelper.ToRadians(135);
                curRow = 5;
            }
            else if (Math.Round(dist.Y) < 0 && Math.Round(dist.X) < 0)
            {
                direction.Y = direction.Y + 1;
                direction.X = direction.X + 1;
                this.direction = MathHelper.ToRadians(45);
                curRow = 7;
            }
            else if (Math.Round(dist.Y) > 0 && Math.Round(dist.X) < 0)
            {
                direction.Y = direction.Y - 1;
                direction.X = direction.X + 1;
                this.direction = MathHelper.ToRadians(315);
                curRow = 1;
            }
            else if (Math.Round(dist.Y) > 0 && Math.Round(dist.X) > 0)
            {
                direction.Y = direction.Y - 1;
                direction.X = direction.X - 1;
                this.direction = MathHelper.ToRadians(225);
                curRow = 3;
            }
            else if (Math.Round(dist.Y) < 0 && Math.Round(dist.X).Equals(0))
            {
                direction.Y = direction.Y + 1;
                this.direction = MathHelper.ToRadians(90);
                curRow = 6;
            }
            else if (Math.Round(dist.X) > 0 && Math.Round(dist.Y).Equals(0))
            {
                direction.X = direction.X - 1;
                this.direction = MathHelper.ToRadians(180);
                curRow = 4;
            }
            else if (Math.Round(dist.X) < 0 && Math.Round(dist.Y).Equals(0))
            {
                direction.X = direction.X + 1;
                this.direction = MathHelper.ToRadians(0);
                curRow = 0;
            }
            else if (Math.Round(dist.Y) > 0 && Math.Round(dist.X).Equals(0))
            {
                direction.Y = direction.Y - 1;
                this.direction = MathHelper.ToRadians(270);
                curRow = 2;
            }
            else
            {
                // Both offsets round to zero, so the waypoint counts as reached. The room index
                // advances once per waypoint reached.
                nextNodeIndex++;

                //can set to another room here since we know we make it to the door!
                //without actually writing any code to find out how far away it is.
                //because eventually we would know where the guy is
                nextRoomIndex++;

                if (nextNodeIndex >= PatrolPath.Count)
                    nextNodeIndex = 0;

                // The room index runs from 1 to the waypoint count, so on the way back to the
                // first waypoint the guard is still in the last waypoint's room.
                if (nextRoomIndex > RoomIndexes.Count)
                    nextRoomIndex = 1;
            }

            //advance the animation frame
            if (time > 0.3f)
            {
                curFrame++;
                time = 0;
            }


            if (curRow.Equals(byte.MaxValue)) curRow = 7;
            else if (curRow > 7) curRow = 0;

            if (curFrame > 6) curFrame = 1;
            else if (curFrame < 1) curFrame = 6;

            // Diagonal steps are normalized so they move at the same 50 pixels per second as
            // straight ones.
            if (direction.Length() > 0)
                direction.Normalize();

            //apply movement rate to position
            Position = Position + direction * (float)gameTime.ElapsedGameTime.TotalSeconds * 50f;

            //keep checking to see if the player can be heard or seen
            if (HeardPlayer)
            {
                soundLocation = before;
                CurrentAction = Constants.EnemyActions.HEARD_SOUND;
            }

            if (SawPlayer)
                CurrentAction = Constants.EnemyActions.SAW_PLAYER;

            // An opened door within flashlight range draws the guard in. It chases if the player
            // is in the guard's room and otherwise scans.
            if (CheckForOpenDoors(room, before))
                if (room.Index.Equals(player.CurrentRoom))
                    CurrentAction = Constants.EnemyActions.HEARD_SOUND;
                else
                    CurrentAction = Constants.EnemyActions.SCAN;

        }//______________________________________________________

        private bool CheckForOpenDoors(Room room, Vector2 playerPos)
        {
            for (int i = 0; i < room.Doors.Count; i++)
            {
                // Distances are compared squared to avoid a square root.
                float distance = Vector2.DistanceSquared(Position, new Vector2(room.Doors[i].GetBoundingSphere().Center.X, room.Doors[i].GetBoundingSphere().Center.Y));

                if (room.Doors[i].Type.Equals(Constants.DoorTypes.CLOSED_DOOR) && room.Doors[i].IsOpen && distance <= Constants.FLASHLIGHT_RANGE * Constants.FLASHLIGHT_RANGE)
                    return true;
            }

            return false;
        }//_________________________________________________

        /// <summary>
        /// Generates the shadow according to the closest light.
        /// </summary>
        private void GenerateShadow(Room room)
        {
            // Starting at float.MaxValue makes distance × distance overflow to infinity, so the
            // first light is always accepted. After that, distance holds the real distance of the
            // closest light so far.
            float distance = float.MaxValue;
            LightSource closestSource = null;

            //find the closest light
            for (int i = 0; i < room.Lights.Count; i++)
            {
                float test = Vector2.DistanceSquared(this.position, room.Lights[i].Position);

                if (test < distance * distance )
                {
                    distance = (float)Math.Sqrt(test);
                    closestSource = room.Lights[i];
                }
            }

            if (closestSource != null)
            {
                float tempShadowRot = (float)Math.Atan2(closestSource.Position.Y - this.Position.Y, closestSource.Position.X - this.Position.X);

                // Guards against NaN by keeping the previous shadow rather than storing an invalid
                // rotation.
                if (!float.IsNaN(tempShadowRot))
                {
                    // Atan2 points toward the light, and subtracting 90° turns the sprite's
                    // downward length away from it. The length grows with distance, clamped to
                    // 0.2–3 frame heights. A light two frame heights away gives a scale of 2.
                    shadowRotation = tempShadowRot - MathHelper.PiOver2;
                    shadowScale = new Vector2(1.0f, MathHelper.Clamp(distance / Constants.SECURITY_FRAME_HEIGHT, 0.2f, 3.0f));
                }
            }
        }//________________________________________________________


        #endregion

        #region Drawing Routines

        /// <summary>
        /// Draws the Sentry and its shadow
        /// seperated from the drawing of the footsteps in that the footsteps have to be drawn on top of the blocker_overlay
        /// while the Sentry doesnt
        /// </summary>
        public void Draw(int globalX, int globalY)
        {
            Vector2 center = new Vector2(Constants.FRAME_WIDTH, Constants.SECURITY_FRAME_HEIGHT) / 2.0f;

            // Fullscreen applies the game's scaling matrix so the sprites line up with the scaled
            // view.
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            //Drop shadow
            SpriteBatch.Draw(Texture, new Vector2(Position.X + globalX, Position.Y + globalY),
                                            new Rectangle(this.curFrame * Constants.FRAME_WIDTH,
                                                            this.curRow * Constants.SECURITY_FRAME_HEIGHT,
                                                            Constants.FRAME_WIDTH, 
                                                            Constants.SECURITY_FRAME_HEIGHT), Constants.SHADOW_COLOR,
                                            shadowRotation,
                                            new Vector2(Constants.FRAME_WIDTH / 2, Constants.SECURITY_FRAME_HEIGHT),
                                            shadowScale,
                                            SpriteEffects.None,
                                            1f);

            //Sentry
            SpriteBatch.Draw(Texture, new Vector2(Position.X + globalX, Position.Y + globalY),
                                            new Rectangle(this.curFrame * Constants.FRAME_WIDTH,
                                                            this.curRow * Constants.SECURITY_FRAME_HEIGHT,
                                                            Constants.FRAME_WIDTH,
                                                            Constants.SECURITY_FRAME_HEIGHT), Color.White,
                                            0f,
                                            center,
                                            1f,
                                            SpriteEffects.None,
                                            0f);
            
            SpriteBatch.End();
        }//___________________________________

        /// <summary>
        /// Gets this object position from a BoundingSphere
        /// </summary>
        /// <returns></returns>
        public BoundingSphere GetBoundingSphere()
        {
            // Uses half the frame width as the collision radius.
            return new BoundingSphere(new Vector3(position, 0.0f), Constants.FRAME_WIDTH / 2f);
        }//__________________________________________________

        public void UpdateListen()
        {
            //flip da clock!
            if (this.curFrame % 2 == 0)
                footstepAxis = SpriteEffects.None;
            else
                footstepAxis = SpriteEffects.FlipHorizontally;


            // Every 0.25 seconds the sonar ring fades by 50 alpha and grows by 0.2 in scale. After
            // five steps it resets, giving a 1.25-second pulse from 0.2 to 1.2 scale, and the
            // fully transparent step is never drawn.
            if (footstepTime >= 0.25f)
            {
                alpha -= 50;
                sonarScale += 0.2f;
                frameCount++;

                footstepTime = 0;
            }

            if (frameCount.Equals(5))
            {
                alpha = 250;
                sonarScale = 0.2f;
                frameCount = 0;
            }

            sonarColor = new Color((byte)255, (byte)0, (byte)0, alpha);
        }//____________________________________________ 

        public void DrawFootsteps(int globalX, int globalY)
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

                   // The footprint follows the flashlight heading, with a 45° offset that matches
                   // the texture's orientation.
                   SpriteBatch.Draw(FootprintTexture,
                               new Vector2(this.position.X + globalX, this.position.Y + globalY),
                               null, new Color(255, 69, 0, 200),
                               Flashlight.Rotation + MathHelper.PiOver4,
                               new Vector2(FootprintTexture.Width / 2f, FootprintTexture.Height / 2f),
                               0.75f,
                               footstepAxis,
                               1.0f);

                    //draw the sonar
                    SpriteBatch.Draw(SonarTexture,
                                new Vector2(this.position.X + globalX, this.position.Y + globalY),
                                null, sonarColor,
                                0,
                                new Vector2(SonarTexture.Width / 2f, SonarTexture.Height / 2f),
                                new Vector2(sonarScale, sonarScale),
                                SpriteEffects.None,
                                1.0f);

            SpriteBatch.End();
        }//__________________________________

        #endregion
    }
}
