/*
 * A red light sprite sits beside a door, bobs up and down, and reports whether the player is close
 * to both it and the door. The constructor places it relative to a Door. Each Update moves it,
 * copies its position to the light and recomputes IsBeamTripped through BeamTripped. ShowBeam
 * raises the draw flag and arms a one-shot timer whose callback clears it on a thread-pool thread.
 * InitializeStaticMembers must run before any Beam is built, because the constructor reads
 * Texture.Width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace Minetix.Slink
{
    class Beam
    {
        /// <summary>
        /// Compared against a squared distance, so the player must be within sqrt(324) = 18 units
        /// of the beam.
        /// </summary>
        const float BEAM_DISTANCE = 324.0f;
        /// <summary>
        /// Also a squared limit, so the player must be within 10 units of the door sphere's centre.
        /// </summary>
        const float PARENT_DISTANCE = 100.0f;
        static Texture2D Texture;
        LightSource beamlight;
        private bool isBeamTripped, bDrawBeam;
        private int count;
        /// <summary>
        /// When true, Update subtracts from Y; when false, it adds to Y.
        /// </summary>
        private bool bMovingDown;
        private float time;
        public Door ParentDoor;
        /// <summary>
        /// Kept so a repeated ShowBeam can dispose of the previous timer before starting a new one.
        /// </summary>
        System.Threading.Timer drawTimer;
        
        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public LightSource Beamlight
        {
            get { return this.beamlight; }
        }

        public bool IsBeamTripped
        {
            get { return this.isBeamTripped; }
        }

        public bool DrawBeam
        {
            get { return this.bDrawBeam; }
            set { this.bDrawBeam = value; }
        }

        public static void InitializeStaticMembers(Texture2D texture)
        {
            Beam.Texture = texture;
        }

        Vector2 position = Vector2.Zero;
        Vector2 movement = Vector2.Zero;

        public Beam(Door door)
        {
            // The light is built before Position is assigned, so it starts at Vector2.Zero and
            // only follows the beam once Update copies Position across. Its radius is half the
            // texture width.
            this.beamlight = new LightSource(Texture, Color.Red, Texture.Width / 2.0f, this.Position, false);

            // SW and NE doors put the beam 22 units left of the door and mirror the light; every
            // other orientation puts it 22 units right. In both cases it sits 44 units above the
            // door.
            if(door.Orientation.Equals(Constants.Orientation.SW) || door.Orientation.Equals(Constants.Orientation.NE))
            {
                this.Position = new Vector2(door.Position.X - 22, door.Position.Y - 44);
                this.beamlight.Axis = SpriteEffects.FlipHorizontally;
            }
            else
            {
                this.Position = new Vector2(door.Position.X + 22, door.Position.Y - 44);
            }
            this.ParentDoor = door; 
        }

        /// <summary>
        /// Matches the TimerCallback signature; the state argument is the null passed in ShowBeam.
        /// </summary>
        private void TurnOffBeam(Object state)
        {
            this.bDrawBeam = false;
        }

        public void Update(GameTime gameTime, Player player)
        {
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The beam moves 0.25 units per call and reverses every 176 calls, so it travels 44
            // units each way. The speed is tied to the call count, not to elapsed time.
            if (bMovingDown == true)
            {
                this.Position = new Vector2(this.Position.X, this.Position.Y - 0.25f);
            }
            else
            {
                this.Position = new Vector2(this.Position.X, this.Position.Y + 0.25f);
            }
            count++;

            if (count % 176 == 0)
            {
                bMovingDown = !bMovingDown;
                count = 0;
            }

            this.beamlight.Position = this.Position;

            this.isBeamTripped = BeamTripped(player);
        }

        public bool BeamTripped(Player player)
        {
            float distanceToBeam = Vector2.DistanceSquared(player.Position, Position);
            // Both squared distances must be under their limits at once. GetBoundingSphere builds
            // a new sphere on each call, so it runs twice here.
            float distanceToDoor = Vector2.DistanceSquared(player.Position, new Vector2(ParentDoor.GetBoundingSphere().Center.X, ParentDoor.GetBoundingSphere().Center.Y));
            
            if (distanceToDoor < PARENT_DISTANCE && distanceToBeam < BEAM_DISTANCE )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void ShowBeam()
        {
            this.bDrawBeam = true;

            // One shot: fires once after SHOW_BEAM_DURATION ms. Calling again cancels the previous
            // timer, so the beam shows for the full time from the last call.
            if (drawTimer != null)
                drawTimer.Dispose();
            // A period of Timeout.Infinite makes the timer fire only once.
            drawTimer = new System.Threading.Timer(TurnOffBeam, null, Constants.SHOW_BEAM_DURATION, Timeout.Infinite);
        }
    }
}
