/*
 * Draws a quit confirmation panel centered on the fixed drawing area with YES and NO options, and
 * reports each option's screen rectangle for hit testing. InitializeStaticMembers must run before
 * Draw or the bounding-box methods, since all instances share its sprite batch, texture and font.
 * The option colors are public so the caller can change how each option is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Minetix.Slink
{
    class QuitScreen
    {
        private static SpriteBatch SpriteBatch;
        private static Texture2D ScreenTexture;
        private static SpriteFont Font;

        private Color yesColor = Color.White;
        public Color YesColor
        {
            get { return yesColor; }
            set { yesColor = value; }
        }
        private Color noColor = Color.White;
        public Color NoColor
        {
            get { return noColor; }
            set { noColor = value; }
        }

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, 
            Texture2D screenTexture, SpriteFont font)
        {
            SpriteBatch = spriteBatch;
            ScreenTexture = screenTexture;
            Font = font;
        }

        public void Draw()
        {
            // Full screen drawing applies the SlinkGame.matrix transform, and windowed drawing
            // uses none.
            if (SlinkGame.IsFullScreen)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                    null, null, null, null);
            }
            // Centers the texture on the fixed drawing area, then lifts it 28 units.
            SpriteBatch.Draw(ScreenTexture, new Vector2(
                Constants.FIXED_DRAWING_WIDTH / 2f - ScreenTexture.Width / 2f,
                Constants.FIXED_DRAWING_HEIGHT / 2f - ScreenTexture.Height / 2f - 28), null,
                Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            SpriteBatch.DrawString(Font, "YES, QUIT.", new Vector2(465, 350), YesColor);
            SpriteBatch.DrawString(Font, "NO, RETURN TO GAME.", new Vector2(465, 380),
                NoColor);
            SpriteBatch.End();
        }

        public Rectangle GetYesBoundingBox()
        {
            // The hit box matches the text drawn at 465, 350. Its width is the measured string and
            // its height a fixed 30, which is the gap to the NO line at 380.
            return new Rectangle(465, 350, (int)Font.MeasureString("YES, QUIT.").X, 30);
        }

        public Rectangle GetNoBoundingBox()
        {
            return new Rectangle(465, 380, (int)Font.MeasureString("NO, RETURN TO GAME.").X, 30);
        }
    }
}
