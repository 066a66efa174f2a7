namespace Minetix.Slink
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Tutorial tip box: a translucent panel with a speaker picture and the current tip drawn as
    /// shadowed text.
    /// </summary>
    class GameMessage
    {
        #region Class Variables

        private static Texture2D Texture, SpeakerTexture;
        private static SpriteBatch SpriteBatch;
        private static SpriteFont Font;
        /// <summary>
        /// Position is static, so every GameMessage built moves the box for all of them.
        /// </summary>
        private static Vector2 Position;
        private string message = String.Empty;
        private Text text;
        private bool bDisplayMessage;
        private int tipIndex;
        #endregion //Class Variables

        #region Constructors

        /// <summary>
        /// The Constructor for a game message.
        /// </summary>
        public GameMessage()
        {
            // InitializeStaticMembers must be called first, because Font and Texture are read
            // here.
            text = new Text(Font);
            // The text sits 50 pixels right of the box's left edge and 30 pixels below its top.
            text.Position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - Texture.Width / 2f + 50, 486);
            Position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - Texture.Width / 2f, 456);
        }//end Constructor

        #endregion //Constructors

        #region Static Members

        /// <summary>
        /// This method allows a game to initialize all of the classes static members from here instead of
        /// in every object in the game. Note this will allow flexable use of the classes where we can
        /// use one piece of art in different games.
        /// </summary>
        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, Texture2D speakerTexture, SpriteFont font)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            SpeakerTexture = speakerTexture;
            Font = font;
        }
        #endregion //Static Members
        #region Properties
        /// <summary>
        /// The String that contains the tip.
        /// </summary>
        public String Message
        {
            get { return message; }
            // Tips are stored in upper case. Assigning null throws, because ToUpper is called on
            // the value.
            set { message = value.ToUpper(); }
        }//end Message

        /// <summary>
        /// Determines whether or not to draw a tip.
        /// </summary>
        public bool DisplayMessage
        {
            get { return bDisplayMessage; }
            set { bDisplayMessage = value; }
        }//end DisplayMessage

        /// <summary>
        /// The tips index.
        /// </summary>
        public int TipIndex
        {
            get { return tipIndex; }
            set { tipIndex = value; }
        }//end TipIndex
        #endregion //Properties

        #region Inherited

        /// <summary>
        /// This method should be called once a frame to update this object.
        /// </summary>
        /// <param name="gameTime">The game time object from the main game.</param>
        /// <param name="gameMode">The mode in which the game is currently in.</param>
        /// <param name="playerCaught">Whether or not the player is caught.</param>
        /// <param name="failedSteal">Whether or not the player has failed her steal.</param>
        public void Update(GameTime gameTime, Constants.GameModes gameMode, bool playerCaught, bool failedSteal)
        {
            // A new tip is only picked up in tutorial mode while the player is neither caught nor
            // failing a steal. An index past the end of TIPS leaves the last message in place.
            if (TipIndex < Constants.TIPS.GetLength(0) && gameMode.Equals(Constants.GameModes.TUTORIAL) && !playerCaught && !failedSteal)
            {
                Message = Constants.TIPS[TipIndex];
            }
        }//end Update

        /// <summary>
        /// This method should be called once a frame to draw the object.
        /// </summary>
        public void Draw()
        {
            if (SlinkGame.IsFullScreen) SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            //Highlight
            SpriteBatch.Draw(Texture, Position, null, new Color(255, 255, 255, 200), 0, Vector2.Zero, 1, SpriteEffects.None, 1);
            // The speaker is scaled to 0.85 and shifted up and left, by a third of its width and a
            // quarter of its height, so it overlaps the box corner.
            SpriteBatch.Draw(SpeakerTexture, new Vector2(Position.X - SpeakerTexture.Width / 3f, Position.Y - SpeakerTexture.Height / 4f), null, Color.White, 0, Vector2.Zero, .85f, SpriteEffects.None, 1);

            // The batch is ended before the text is drawn, because Text.Draw starts its own Begin
            // on the same SpriteBatch.
            SpriteBatch.End();

            text.Draw(Message, Color.White);

        }//end Draw

        #endregion //Methods
    }//end Class
}//end Namespace
