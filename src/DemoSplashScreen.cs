/*
 * Draws a static end-of-demo screen in one sprite batch: a caption near the bottom and a logo
 * centred in the fixed drawing area. InitializeStaticMembers must supply the batch, font and logo
 * before Draw. In full screen the batch applies SlinkGame.matrix, so all positions here are in
 * fixed drawing coordinates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    class DemoSplashScreen
    {
        static SpriteBatch SpriteBatch;
        static SpriteFont Font;
        static Texture2D Logo;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, SpriteFont font, Texture2D logo)
        {
            DemoSplashScreen.SpriteBatch = spriteBatch;
            DemoSplashScreen.Font = font;
            DemoSplashScreen.Logo = logo;
        }

        public void Draw()
        {
            if (SlinkGame.IsFullScreen == true)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                                    BlendState.NonPremultiplied,
                                    null, null, null, null,
                                    SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                                  BlendState.NonPremultiplied,
                                  null, null, null, null);
            }
            // Caption is centred by its own width.
            SpriteBatch.DrawString(Font, "END OF DEMO SCREEN", new Vector2((Constants.FIXED_DRAWING_WIDTH / 2.0f) - (Font.MeasureString("END OF DEMO SCREEN").X / 2.0f), Constants.FIXED_DRAWING_HEIGHT - 60.0f), Color.White);
            // The logo is centred on both axes by subtracting half its size from half the drawing
            // area. Under Deferred sorting the 1.0 layer depth does not change the draw order.
            SpriteBatch.Draw(Logo, new Vector2((Constants.FIXED_DRAWING_WIDTH / 2.0f) - (Logo.Width / 2.0f), (Constants.FIXED_DRAWING_HEIGHT / 2.0f) - (Logo.Height / 2.0f)), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            SpriteBatch.End();
        }
    }
}
