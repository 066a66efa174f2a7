/*
 * Draws a rotating ring under the player with a two-digit number from Time beside it.
 * InitializeStaticMembers must run before construction, because the constructor builds its Text
 * from the static Font. Each frame, Update should come before Draw. Update stores the
 * player-relative screen position and advances the spin by one degree, and Draw renders the ring
 * and then the number in a second pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Minetix.Slink
{
    class ProgressBar
    {
        private static Texture2D Texture;
        private static SpriteBatch SpriteBatch;
        private static SpriteFont Font;
        Vector2 position = Vector2.Zero;
        public Vector2 Position
        {
            get{return position;}
            set{ position = value; }
        }
        int globalX;
        int globalY;
        int time;
        public int Time
        {
            get { return time; }
            set { time = value; }
        }
        float rotation;
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        Text text;
        #region STATIC MEMBERS
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture,SpriteFont font)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            Font = font;
        }
        #endregion
        #region CONSTRUCTOR
        public ProgressBar()
        {
            text = new Text(Font);
        }
        #endregion
        #region PUBLIC METHODS
        public void Update(Player player,int globalX,int globalY)
        {
            this.globalX = globalX;
            this.globalY = globalY;
            // Centres the texture horizontally on the player, 20 pixels below them, and adds the
            // global offsets to give screen coordinates.
            position = new Vector2(
                (player.Position.X - Texture.Width / 2f) + globalX,
                (player.Position.Y + 20) + globalY);
            // Rotation grows by one degree per Update call, so the spin speed follows the update
            // rate.
            Rotation += MathHelper.ToRadians(1.0f);
        }
        public void Draw()
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null);
            // position is the top-left corner, so half the texture size is added and the origin is
            // set to the centre. This makes the ring spin in place.
            SpriteBatch.Draw(Texture,
                new Vector2(position.X + Texture.Width / 2f, position.Y + Texture.Height / 2f),
                null, Color.White, Rotation,
                new Vector2(Texture.Width / 2f, Texture.Height / 2f),
                1.0f,SpriteEffects.None, 0.0f);
            SpriteBatch.End();
            // The text opens its own pass after End, so it is drawn over the ring.
            text.Position = new Vector2(position.X + 6, position.Y + 12);
            // The format pads to at least two digits: a Time of 7 shows ":07" and 123 shows
            // ":123".
            text.Draw(":"+string.Format("{0:00}", time), 
                Color.Gold);
        }
        #endregion
    }
}
