/*
 * Models a security camera that sweeps its view back and forth and raises the alert once it has
 * seen the player. Update stores the scroll offsets that Draw uses, advances the sweep through
 * Scan while scanning, and then runs the base class's PlayerCheck along the current direction. In
 * SAW_PLAYER, Update posts the lose message and sounds the room alert instead. The sprite batch
 * and texture are shared statics that InitializeStaticMembers sets before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    internal class SecurityCamera : Security
    {
        #region Fields

        const float CAMERA_LIGHT_RADIUS = 256;
        /// <summary>
        /// A count of steps per sweep side, not degrees; each step turns the camera by ScanRate
        /// degrees.
        /// </summary>
        static float SWEEP_ANGLE = 120 * (1 + Constants.SCAN_RATE);

        static Texture2D Texture;
        static SpriteBatch SpriteBatch;

        string friendlyName = "SECURITY CAMERA";
        Vector2 position = Vector2.Zero;

        float direction;
        Constants.Orientation Orientation;
        Constants.EnemyActions currentAction = Constants.EnemyActions.SCAN;
        float ScanRate;

        /// <summary>
        /// Countdowns of the steps left in each half of the sweep, right first and then left.
        /// </summary>
        float leftSweepAngle = SWEEP_ANGLE;
        float rightSweepAngle = SWEEP_ANGLE;

        BoundingSphere viewSphere;

        int globalX = 0;
        int globalY = 0;

        #endregion

        #region Properties

        public string FriendlyName
        {
            get { return friendlyName; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Constants.EnemyActions CurrentAction
        {
            get { return currentAction; }
            set { currentAction = value; }
        }

        public float Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        #endregion

        #region Intialization

        public SecurityCamera(Vector2 position, Constants.Orientation orientation)
            : base(0)
        {
            Position = position;
            Orientation = orientation;

            // Start angles in radians are NE π/6, NW -π/6, SW -5π/6 and SE 5π/6. NW and SE turn at
            // half rate, so with the same step count they cover half the arc. Any other
            // orientation leaves direction and ScanRate at 0, so the camera does not turn.
            if (Orientation.Equals(Constants.Orientation.NE))
            {
                direction = MathHelper.PiOver2 / 3;
                ScanRate = Constants.SCAN_RATE;
            }
            else if (Orientation.Equals(Constants.Orientation.NW))
            {
                direction = -(MathHelper.PiOver2 / 3);
                ScanRate = Constants.SCAN_RATE / 2;

            }
            else if (Orientation.Equals(Constants.Orientation.SW))
            {
                direction = -(5 * MathHelper.PiOver2 / 3);
                ScanRate = Constants.SCAN_RATE;

            }
            else if (Orientation.Equals(Constants.Orientation.SE))
            {
                direction = 5 * MathHelper.PiOver2 / 3;
                ScanRate = Constants.SCAN_RATE / 2;
            }

            viewSphere = new BoundingSphere(new Vector3(Position.X + 125,
                Position.Y + 125, 0), 125);
        }

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
        }
        #endregion

        #region Update

        public void Update(GameTime gameTime, int globalX, int globalY, Player player, Room room, GameMessage gameMessage)
        {
            this.globalX = globalX;
            this.globalY = globalY;

            // Scan runs before this frame's PlayerCheck, so it reads SawPlayer as earlier calls
            // left it; its return value is not used here.
            if (CurrentAction.Equals(Constants.EnemyActions.SCAN))
            {
                Scan();
            }
            else if (CurrentAction.Equals(Constants.EnemyActions.SAW_PLAYER))
            {
                gameMessage.Message = string.Format(Constants.LOSE_MESSAGE, FriendlyName);
                room.IsAlertSounded = true;
                // While in SAW_PLAYER, PlayerCheck is skipped, and the message and alert are set
                // again on each frame.
                return;
            }

            PlayerCheck(position, player, Direction, room, false, new Ray());
        }

        private bool Scan()
        {
            // Each call lowers a counter by one until it drops below zero, so a side starting at
            // 2.5 takes three steps (2.5, 1.5, 0.5). Once both sides run out, one call resets them
            // without turning and returns true.
            if (rightSweepAngle >= 0)
            {
                direction += MathHelper.ToRadians(ScanRate);
                rightSweepAngle--;
            }

            else if (leftSweepAngle >= 0)
            {
                direction -= MathHelper.ToRadians(ScanRate);
                leftSweepAngle--;
            }
            else
            {
                leftSweepAngle = SWEEP_ANGLE;
                rightSweepAngle = SWEEP_ANGLE;
                return true;
            }

            // The reset call returns before this test, so a sighting is picked up only on a
            // turning step.
            if (SawPlayer)
            {
                CurrentAction = Constants.EnemyActions.SAW_PLAYER;
            }
            return false;
        }

        #endregion

        #region Draw

        public void Draw()
        {
            // The pivot is the texture's left edge at half its height, so the sprite swings about
            // that end; it is drawn at 0.9 scale, 30 units above Position and shifted by the last
            // Update's offsets.
            Vector2 rotationPoint = new Vector2(0, Texture.Height / 2f);

            if (SlinkGame.IsFullScreen)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            }

            SpriteBatch.Draw(Texture, new Vector2(position.X + globalX, position.Y - 30 + globalY), null, Color.White,
                Direction, rotationPoint, 0.9f, SpriteEffects.None, 0);

            SpriteBatch.End();
        }

        #endregion

    }
}
