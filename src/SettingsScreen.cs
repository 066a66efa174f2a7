/*
 * Draws a settings panel with up and down buttons for music and sound volume plus a fullscreen
 * checkbox, and holds the values those controls change. Textures, font and sprite batch are static
 * and must be supplied through InitializeStaticMembers before Draw or any bounding-box method
 * runs, since both read them. Each bounding-box rectangle sits exactly where Draw places its
 * control, so the two must be changed together. The color properties only store the tints Draw
 * applies.
 */
namespace Minetix.Slink
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml.Serialization;

    class SettingsScreen
    {
        #region Class Variables

        static Texture2D ScreenTexture, FullscreenOnTexture, FullscreenBoxTexture, ButtonTexture;
        static SpriteBatch SpriteBatch;
        static SpriteFont Font;
        Color musicUpColor = Color.White, musicDownColor = Color.White, soundUpColor = Color.White, soundDownColor = Color.White, fullscreenColor = Color.White;
        /// <summary>
        /// Volumes are kept as fractions from 0 to 1 and start at the midpoint.
        /// </summary>
        public float SoundValue = 0.5f, MusicValue = 0.5f;
        /// <summary>
        /// Whole-number percentages shown on screen; the volume methods recompute them from the
        /// fractions, so 0.5 shows as 50.
        /// </summary>
        public int MusicDisplay = 50, SoundDisplay = 50;
        /// <summary>
        /// Set by ToggleFullScreen and read by Draw to show the check mark; it is separate from
        /// SlinkGame.IsFullScreen, which picks the draw transform.
        /// </summary>
        public bool IsFullScreen;

        #endregion //Class Variables
        #region Constructors

        #endregion //Constructors

        #region Static Members

        /// <summary>
        /// This method allows a game to initialize all of the classes static members from here instead of
        /// in every object in the game. Note this will allow flexable use of the classes where we can
        /// use one piece of art in different games.
        /// </summary>
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D screenTexture, Texture2D fullscreenOnTexture, Texture2D buttonTexture, Texture2D fullscreenBoxTexture, SpriteFont font)
        {
            SpriteBatch = spriteBatch;
            ScreenTexture = screenTexture;
            FullscreenOnTexture = fullscreenOnTexture;
            ButtonTexture = buttonTexture;
            FullscreenBoxTexture = fullscreenBoxTexture;
            Font = font;
        }
        #endregion //Static Members.

        #region Properties

        /// <summary>
        /// Tint for the music up button; Draw applies it, and nothing in this class changes it.
        /// </summary>
        public Color MusicUpColor
        {
            get { return musicUpColor; }
            set { musicUpColor = value; }
        }//end MusicUpColor

        public Color MusicDownColor
        {
            get { return musicDownColor; }
            set { musicDownColor = value; }
        }//end MusicDownColor

        public Color SoundUpColor
        {
            get { return soundUpColor; }
            set { soundUpColor = value; }
        }//end SoundUpColor

        public Color SoundDownColor
        {
            get { return soundDownColor; }
            set { soundDownColor = value; }
        }//end SoundDownColor

        public Color FullscreenColor
        {
            get { return fullscreenColor; }
            set { fullscreenColor = value; }
        }//end FullscreenColor
        #endregion //Properties

        #region Inherited

        #endregion //Inherited

        #region Methods

        public void Draw()
        {
            // In fullscreen the batch uses SlinkGame.matrix as its transform, so the fixed
            // coordinates below are drawn through that matrix.
            if (SlinkGame.IsFullScreen) SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            // The panel is centred on the fixed drawing area and lifted 28 units.
            SpriteBatch.Draw(ScreenTexture, new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - ScreenTexture.Width / 2f, Constants.FIXED_DRAWING_HEIGHT / 2f - ScreenTexture.Height / 2f - 28), Color.White);

            SpriteBatch.Draw(ButtonTexture, new Vector2(462, 300), MusicUpColor);
            // The down buttons reuse the up texture flipped vertically, placed 64 units lower.
            SpriteBatch.Draw(ButtonTexture, new Vector2(462, 364), null, MusicDownColor, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
            // The value text sits between its up and down buttons.
            SpriteBatch.DrawString(Font, MusicDisplay.ToString(), new Vector2(467, 330), Color.Black);

            SpriteBatch.Draw(ButtonTexture, new Vector2(604, 300), SoundUpColor);
            SpriteBatch.Draw(ButtonTexture, new Vector2(604, 364), null, SoundDownColor, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
            SpriteBatch.DrawString(Font, SoundDisplay.ToString(), new Vector2(608, 330), Color.Black);

            SpriteBatch.Draw(FullscreenBoxTexture, new Vector2(550, 409), FullscreenColor);
            // The check mark is drawn 3 units inside the box, and only while IsFullScreen is set.
            if (IsFullScreen) SpriteBatch.Draw(FullscreenOnTexture, new Vector2(553, 412), Color.White);

            SpriteBatch.End();
        }//end Draw

        public void ToggleFullScreen(GraphicsDeviceManager graphics)
        {
            // The flag flips first and decides which back-buffer size the new mode gets.
            IsFullScreen = !IsFullScreen;
            if (IsFullScreen)
            {
                // The widescreen size is tried only when SlinkGame.IsWideScreen is set; if
                // assigning it throws, the flag is cleared and the next block falls back to the
                // fixed size.
                if (SlinkGame.IsWideScreen)
                {
                    try
                    {
                        graphics.PreferredBackBufferWidth = Constants.FIXED_DRAWING_WIDESCREEN_WIDTH;
                        graphics.PreferredBackBufferHeight = Constants.FIXED_DRAWING_WIDESCREEN_HEIGHT;
                    }
                    catch
                    {
                        SlinkGame.IsWideScreen = false;
                    }
                }
                if (!SlinkGame.IsWideScreen)
                {
                    graphics.PreferredBackBufferWidth = Constants.FIXED_DRAWING_WIDTH;
                    graphics.PreferredBackBufferHeight = Constants.FIXED_DRAWING_HEIGHT;
                }
            }
            else
            {
                graphics.PreferredBackBufferWidth = Constants.FIXED_DRAWING_WIDTH;
                graphics.PreferredBackBufferHeight = Constants.FIXED_DRAWING_HEIGHT;
            }
            // Sizes are set before the device toggles, and ApplyChanges commits both.
            graphics.ToggleFullScreen();
            graphics.ApplyChanges();
        }//end ToggleFullScreen

        public void RaiseMusicVolume()
        {
            // Each step is 0.05; rounding to two places removes float drift before clamping to
            // 0..1. From 0.5 a raise gives 0.55 and display 55; from 1.0 it gives 1.05, clamped to
            // 1, display 100.
            MusicValue += .05f;
            MusicValue = MathHelper.Clamp((float)Math.Round(MusicValue, 2), 0, 1);
            MusicDisplay = Convert.ToInt32(MusicValue * 100);
        }//end RaiseMusicVolume

        public void LowerMusicVolume()
        {
            // Lowering from 0 gives -0.05, which clamps back to 0, display 0.
            MusicValue -= .05f;
            MusicValue = MathHelper.Clamp((float)Math.Round(MusicValue, 2), 0, 1);
            MusicDisplay = Convert.ToInt32(MusicValue * 100);
        }//end LowerMusicVolume

        public void RaiseSoundVolume()
        {
            // Same step, rounding and clamping as the music volume.
            SoundValue += .05f;
            SoundValue = MathHelper.Clamp((float)Math.Round(SoundValue, 2), 0, 1);
            SoundDisplay = Convert.ToInt32(SoundValue * 100);
        }//end RaiseSoundVolume

        public void LowerSoundVolume()
        {
            SoundValue -= .05f;
            SoundValue = MathHelper.Clamp((float)Math.Round(SoundValue, 2), 0, 1);
            SoundDisplay = Convert.ToInt32(SoundValue * 100);
        }//end LowerSoundVolume

        public Rectangle GetMusicUpBoundingBox()
        {
            // Matches the music up button drawn at (462, 300).
            return new Rectangle(462, 300, ButtonTexture.Width, ButtonTexture.Height);
        }//end GetMusicUpBoundingBox

        public Rectangle GetMusicDownBoundingBox()
        {
            // Covers the flipped down button at (462, 364); flipping leaves its size unchanged.
            return new Rectangle(462, 364, ButtonTexture.Width, ButtonTexture.Height);
        }//end GetMusicDownBoundingBox

        public Rectangle GetSoundUpBoundingBox()
        {
            return new Rectangle(604, 300, ButtonTexture.Width, ButtonTexture.Height);
        }//end GetSoundUpBoundingBox

        public Rectangle GetSoundDownBoundingBox()
        {
            return new Rectangle(604, 364, ButtonTexture.Width, ButtonTexture.Height);
        }//end GetSoundDownBoundingBox

        public Rectangle GetFullscreenBoundingBox()
        {
            // Covers the checkbox frame rather than the smaller check mark inside it.
            return new Rectangle(550, 409, FullscreenBoxTexture.Width, FullscreenBoxTexture.Height);
        }//end GetFullscreenBoundingBox
        #endregion //Methods

    }//end Class
}//end Namespace
