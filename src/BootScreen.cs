/*
 * Shows a boot screen with a centred logo and three centred lines of text near the bottom of the
 * fixed drawing area. The logo fades out once fading is requested. The sprite batch, font and logo
 * are shared statics that InitializeStaticMembers must set before any Draw. Update lowers the
 * alpha that Draw applies to the logo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    internal class BootScreen
    {
        #region Fields

        static SpriteBatch SpriteBatch;
        static SpriteFont Font;
        static Texture2D Logo;

        /// <summary>
        /// Logo opacity, starting fully opaque; each fade step removes 15, so 17 steps take it from
        /// 255 to 0.
        /// </summary>
        byte alpha = byte.MaxValue;
        float time = 0;

        #endregion

        #region Initilization

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, SpriteFont font, Texture2D logo)
        {
            SpriteBatch = spriteBatch;
            Font = font;
            Logo = logo;
        }

        #endregion

        #region Update

        public void Update(GameTime gameTime, bool startFade)
        {
            if (startFade)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (time > 0.1f)
                {
                    alpha -= 15;
                    // Resetting to zero, instead of subtracting 0.1, drops the overshoot, so each
                    // step takes a little over 0.1 s and the whole fade takes over 1.7 s.
                    time = 0;
                }
            }
        }

        #endregion

        #region Draw

        public void Draw()
        {
            if (SlinkGame.IsFullScreen)
            {
                // Full screen drawing goes through SlinkGame.matrix; NonPremultiplied blending
                // makes the straight alpha in the logo's tint control its opacity.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            }

            // Each string is centred by subtracting half its measured width from the horizontal
            // centre; the lines sit 60, 50 and 40 units above the bottom and stay opaque while the
            // logo fades.
            SpriteBatch.DrawString(Font, "SLINK", new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - Font.MeasureString("SLINK").X / 2,
                Constants.FIXED_DRAWING_HEIGHT - 60), Color.White);
            SpriteBatch.DrawString(Font, "COPYRIGHT (c) 2008 NORTHWIND STUDIOS", new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f -
                Font.MeasureString("COPYRIGHT (c) 2008 NORTHWIND STUDIOS").X / 2, Constants.FIXED_DRAWING_HEIGHT - 50), Color.White);
            SpriteBatch.DrawString(Font, "ALL RIGHTS RESERVED.", new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f -
                Font.MeasureString("ALL RIGHTS RESERVED.").X / 2, Constants.FIXED_DRAWING_HEIGHT - 40), Color.White);

            SpriteBatch.Draw(Logo, new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - Logo.Width / 2f, Constants.FIXED_DRAWING_HEIGHT / 2f -
                Logo.Height / 2f), null, new Color(byte.MaxValue, byte.MaxValue, byte.MaxValue, alpha), 0, Vector2.Zero, 1,
                SpriteEffects.None, 1);

            SpriteBatch.End();
        }

        #endregion
    }
}
