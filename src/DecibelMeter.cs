/*
 * Draws a five-bar noise gauge above the player. Update copies the player's noise level and a
 * position taken from the player, shifted by the global offset and raised 65 pixels. Draw then
 * tints the bars from that level. InitializeStaticMembers must run before Draw, since Draw uses
 * the shared sprite batch and bar texture that it sets.
 */
#region Libraries

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Minetix.Slink
{
    class DecibelMeter
    {
        #region Fields
        #region Static Members

        private static Texture2D Texture;
        private static SpriteBatch SpriteBatch;

        /// <summary>
        /// Width in pixels of one bar frame; Draw reads five such frames side by side, where bar i
        /// starts at x = 13 * i.
        /// </summary>
        private const int FRAME_WIDTH = 13;

        /// <summary>
        /// Alpha of unlit bars, 102 of 255, so they show as faint translucent gray.
        /// </summary>
        private const byte ALPHA_OFF = 102;

        #endregion
        #region Instance Members

        private Vector2 position = Vector2.Zero;

        private int globalX;
        private int globalY;

        private byte noiseLevel;
        #endregion
        #endregion
        #region Properties
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        #endregion
        #region Constructors and Initializers
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
        }
        #endregion
        #region Methods
        /// <summary>
        /// The global offsets are added here, so Position already includes them and Draw adds none.
        /// </summary>
        public void Update(Player player, int globalX, int globalY)
        {
            this.globalX = globalX;
            this.globalY = globalY;
            position = new Vector2(player.Position.X + globalX, player.Position.Y - 65 + globalY);
            noiseLevel = player.NoiseLevel;
        }

        /// <summary>
        /// Lights the first noiseLevel bars, left to right, in colours from green to red. A level
        /// of 5 or more lights all five, and 0 lights none; for example, level 3 gives green, lime,
        /// yellow and two gray bars. No Begin or End is called here, so the caller must already
        /// have the sprite batch begun.
        /// </summary>
        public void Draw()
        {
            Color gray = new Color((byte)128, (byte)128, (byte)128, ALPHA_OFF);
            Color color1 = gray;
            Color color2 = gray;
            Color color3 = gray;
            Color color4 = gray;
            Color color5 = gray;

            if (noiseLevel >= 5)
            {
                color1 = Color.Green;
                color2 = Color.Lime;
                color3 = Color.Yellow;
                color4 = Color.OrangeRed;
                color5 = Color.Red;
            }
            else if (noiseLevel >= 4)
            {
                color1 = Color.Green;
                color2 = Color.Lime;
                color3 = Color.Yellow;
                color4 = Color.OrangeRed;
            }
            else if (noiseLevel >= 3)
            {
                color1 = Color.Green;
                color2 = Color.Lime;
                color3 = Color.Yellow;
            }
            else if (noiseLevel >= 2)
            {
                color1 = Color.Green;
                color2 = Color.Lime;
            }
            else if (noiseLevel >= 1)
            {
                color1 = Color.Green;
            }
            
            // At scale 0.6 each 13-pixel frame is 7.8 pixels wide, so bars spaced 8 pixels apart,
            // from -16 to +16, sit almost edge to edge around Position.
            SpriteBatch.Draw(Texture, new Vector2(Position.X - 16, Position.Y), new Rectangle(0, 0, FRAME_WIDTH, Texture.Height), color1, 0, Vector2.Zero, .6f, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, new Vector2(Position.X - 8, Position.Y), new Rectangle(FRAME_WIDTH, 0, FRAME_WIDTH, Texture.Height), color2, 0, Vector2.Zero, .6f, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, Position, new Rectangle(FRAME_WIDTH * 2, 0, FRAME_WIDTH, Texture.Height), color3, 0, Vector2.Zero, .6f, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, new Vector2(Position.X + 8, Position.Y), new Rectangle(FRAME_WIDTH * 3, 0, FRAME_WIDTH, Texture.Height), color4, 0, Vector2.Zero, .6f, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, new Vector2(Position.X + 16, Position.Y), new Rectangle(FRAME_WIDTH * 4, 0, FRAME_WIDTH, Texture.Height), color5, 0, Vector2.Zero, .6f, SpriteEffects.None, 0);
        }
        #endregion
    }
}
