using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    /// <summary>
    /// The screen that contains buttons for the user to click on.
    /// </summary>
    class MenuScreen
    {
        #region Class Variables
        /// <summary>
        /// Width used to centre the menu frame. The highlight's start x is 640 - 200 + 90 when the
        /// width is 1280.
        /// </summary>
        const int FRAME_WIDTH = 400;
        static Texture2D Texture, SlinkLogoTexture, StartTexture, HighlightTexture, QuitTexture;
        static SpriteBatch SpriteBatch;
        static SpriteFont Font;
        Color startColor = Color.Black, quitColor = Color.Black;
        /// <summary>
        /// Start position of the sweeping highlight. Update returns it here after each pass.
        /// </summary>
        Vector2 position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - FRAME_WIDTH / 2f + 90, 198);
        int count = 0;
        #endregion

        #region Constructors
        #endregion

        #region Static Members
        /// <summary>
        /// This method allows a game to initialize all of the classes static members from here instead of
        /// in every object in the game. Note this will allow flexable use of the classes where we can
        /// use one piece of art in different games.
        /// </summary>
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, Texture2D slinkLogoTexture, Texture2D startTexture, Texture2D quitTexture, Texture2D highlightTexture, SpriteFont font)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            SlinkLogoTexture = slinkLogoTexture;
            StartTexture = startTexture;
            HighlightTexture = highlightTexture;
            QuitTexture = quitTexture;
            Font = font;
        }
        #endregion
        #region Properties

        /// <summary>
        /// The color of when the mouse moves over the Start text.
        /// </summary>
        public Color StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }//end StartColor

        /// <summary>
        /// The color of when the mouse moves over the Quit text.
        /// </summary>
        public Color QuitColor
        {
            get { return quitColor; }
            set { quitColor = value; }
        }//end QuitColor

        #endregion
        #region Inherited

        /// <summary>
        /// This function updates stuff.
        /// </summary>
        /// <param name="gameTime">GameTime that comes from main</param>
        public void Update(GameTime gameTime)
        {
            position.X += 5;
            //reset the position based on the delay count
            count+=5;
            // The count goes up in steps of 5 and starts at 0, so it hits exactly 230 after 46
            // frames. The highlight then snaps back after moving 230 pixels.
            if (count.Equals(230))
            {
                this.position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - FRAME_WIDTH / 2f + 90, 198);
                count = 0;
            }
        }//end Update

        /// <summary>
        /// This function draws stuff.
        /// </summary>
        public void Draw()
        {
            if (SlinkGame.IsFullScreen) SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            SpriteBatch.Draw(Texture, Vector2.Zero, Color.White);
            SpriteBatch.Draw(SlinkLogoTexture, new Vector2(Constants.FIXED_DRAWING_WIDTH/2f - 200, -10), Color.White);
            SpriteBatch.Draw(StartTexture, new Vector2(600, 450), StartColor);
            SpriteBatch.Draw(QuitTexture, new Vector2(600, 550), QuitColor);
            // Shows the version of the assembly that called Draw.
            SpriteBatch.DrawString(Font, "DEMO VERSION: "+Assembly.GetCallingAssembly().GetName().Version.ToString(), new Vector2(Constants.FIXED_DRAWING_WIDTH-200, Constants.FIXED_DRAWING_HEIGHT-30), Color.White);
            SpriteBatch.Draw(HighlightTexture, position, null, new Color(255,255,255, 190), 0, Vector2.Zero, .5f, SpriteEffects.None, 1);
            SpriteBatch.End();
        }//end Draw
        #endregion
        #region Methods

        /// <summary>
        /// This function is used to get start's bounding box.
        /// </summary>
        /// <returns>Bounding box based on start dimensions</returns>
        public Rectangle GetStartBoundingBox()
        {
            // Must match where StartTexture is drawn in Draw.
            return new Rectangle(600, 450, StartTexture.Width, StartTexture.Height);
        }//end GetStartBoundingBox

        /// <summary>
        /// This function is used to get Quit's bounding box.
        /// </summary>
        /// <returns>Bounding box based on Quit dimensions</returns>
        public Rectangle GetQuitBoundingBox()
        {
            return new Rectangle(600, 550, QuitTexture.Width, QuitTexture.Height);
        }//end GetQuitBoundingBox
        #endregion
    }//end Class
}//end Namespace
