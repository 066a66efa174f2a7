using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    /// <summary>
    /// A line of text drawn twice, first a shadow copy offset by TEXT_SHADOW_OFFSET and then the
    /// text itself on top.
    /// </summary>
    class Text
    {
        #region Class Variables

        private static SpriteBatch SpriteBatch;
        private SpriteFont Font;
        public Vector2 Position;
        public float Rotation;
        private string message;
        private Vector2 ShadowPosition;
        #endregion //Class Variables

        #region Constructors

        /// <summary>
        /// Position is left as (0,0) by the one-argument constructor, so callers using it set
        /// Position themselves.
        /// </summary>
        public Text(SpriteFont font, Vector2 position)
        {
            Font = font;
            Position = position;
        }//end Constructor

        public Text(SpriteFont font)
        {
            Font = font;
        }
        #endregion //Constructors

        #region Static Members

        /// <summary>
        /// This method allows a game to initialize all of the classes static members from here instead of
        /// in every object in the game. Note this will allow flexable use of the classes where we can
        /// use one piece of art in different games.
        /// </summary>
        public static void InitializeStaticMembers(SpriteBatch spriteBatch)
        {
            SpriteBatch = spriteBatch;
        }
        #endregion //Static Members
        #region Static Properties

        #endregion //Static Properties
        #region Properties

        /// <summary>
        /// The text message to display.
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }//end Message

        #endregion //Properties
        #region Inherited

        #endregion //Inherited

        #region Methods

        public void Draw(string text, Color color)
        {
            // The shadow position is worked out again on every draw, so moving Position takes
            // effect straight away.
            ShadowPosition.X = Position.X + Constants.TEXT_SHADOW_OFFSET;
            ShadowPosition.Y = Position.Y + Constants.TEXT_SHADOW_OFFSET;
            // Each call runs its own Begin and End, so Draw must not be called while this
            // SpriteBatch is already inside a Begin.
            if (SlinkGame.IsFullScreen) SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            // The shadow is drawn first so the main text ends up on top of it.
            SpriteBatch.DrawString(Font, text, ShadowPosition, Constants.TEXT_SHADOW_COLOR, Rotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            SpriteBatch.DrawString(Font, text, Position, color, Rotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            SpriteBatch.End();
        }//end Draw
        #endregion //Methods
    }//end Class
}//end Namespace
