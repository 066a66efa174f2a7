/*
 * Models a window or door in a level wall, with its highlight, its optional light and its
 * collision sphere. InitializeStaticMembers must run before construction, because the constructor
 * builds its Text from the static Font. Update must be called before drawing; its first call sets
 * the window frame and, for escape routes, creates the light. Later calls do nothing. Draw sends
 * start and escape doors to DrawStartExit and draws everything else from the window strip.
 * DrawMessage draws the label above the window, and GetBoundingSphere gives the collision sphere.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    class Window
    {
        private static SpriteBatch SpriteBatch;
        private static Texture2D WindowTexture;
        private static Texture2D DoorTexture;
        private static Texture2D LightTexture;
        private static Texture2D MessageTexture;
        private static SpriteFont Font;
        /// <summary>
        /// Used as a fixed 10-pixel downward shift of the drawn sprite and of the light.
        /// </summary>
        const float WALL_BOUNDING_SPHERE_DIAMETER = 10.0f;
        /// <summary>
        /// Width of one frame column in the window and door strips. It is also the right-edge
        /// origin used for mirrored sprites.
        /// </summary>
        const float WINDOW_FRAME_WIDTH = 48;
        Vector2 position = Vector2.Zero;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        Vector2 startPosition = Vector2.Zero;
        public Vector2 StartPosition
        {
            get { return startPosition; }
            set { startPosition = value; }
        }
        public Constants.Orientation Orientation;
        public bool IsStart;
        public bool IsEscapeRoute;
        bool bDrawText;
        public bool DrawText
        {
            get { return bDrawText; }
            set { bDrawText = value; }
        }
        Constants.EgressTypes Type;
        bool bActivateLight;
        public bool ActivateLight
        {
            get { return bActivateLight; }
            set { bActivateLight = value; }
        }
        LightSource light;
        public LightSource Light
        {
            get { return light; }
            set { light = value; }
        }
        Color highlightColor = Color.White;
        public Color HighlightColor
        {
            get { return highlightColor; }
            set { highlightColor = value; }
        }
        Text text;
        /// <summary>
        /// The column in the window strip. It is set only for WINDOW types (0 for an escape route,
        /// 1 otherwise) and stays 0 for anything else.
        /// </summary>
        int index;
        bool Initialized;
        #region STATIC MEMBERS
        public static void InitializeStaticMembers(SpriteBatch spriteBatch,Texture2D windowTexture,
            Texture2D doorTexture, Texture2D messageTexture,Texture2D lightTexture,SpriteFont font)
        {
            SpriteBatch = spriteBatch;
            WindowTexture = windowTexture;
            DoorTexture = doorTexture;
            LightTexture = lightTexture;
            MessageTexture = messageTexture;
            Font = font;
        }
        #endregion
        #region CONSTRUCTOR
        public Window(Vector2 position, Constants.Orientation orientation,
            bool isEscapeRoute, bool isStart, Constants.EgressTypes type)
        {
            this.Position = position;
            this.IsEscapeRoute = isEscapeRoute;
            this.IsStart = isStart;
            this.Orientation = orientation;
            this.Type = type;
            // The start point sits 25 pixels above Position, or 25 pixels below it for NE and NW
            // walls.
            startPosition = new Vector2(Position.X, Position.Y - 25);
            if (Orientation.Equals(Constants.Orientation.NE) ||
                Orientation.Equals(Constants.Orientation.NW))
                startPosition = new Vector2(Position.X, Position.Y + 25);
            text = new Text(Font);
        }
        #endregion
        #region PUBLIC METHODS
        public void DrawStartExit(int globalX,int globalY)
        {
            SpriteEffects axis = SpriteEffects.None;
            Vector2 origin = new Vector2(0,DoorTexture.Height);
            Vector2 position = new Vector2(Position.X + globalX,
                Position.Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER);
            // Start and escape doors always use door frame 4, at x 192 (4 × 48) and 48 wide.
            int frameIndex = 4;
            // NE and SW mirror the sprite and move the origin to the frame's right edge, so the
            // mirrored door still hangs from the same point, shifted a further 5 right and 2.5
            // down.
            if (Orientation.Equals(Constants.Orientation.NE) ||
                Orientation.Equals(Constants.Orientation.SW))
            {
                axis = SpriteEffects.FlipHorizontally;
                origin = new Vector2(WINDOW_FRAME_WIDTH, DoorTexture.Height);
                position = new Vector2(Position.X + globalX + 5,
                    Position.Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER + 2.5f);
            }
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null);
            SpriteBatch.Draw(DoorTexture, position,
                new Rectangle((int)(frameIndex*WINDOW_FRAME_WIDTH),0,(int)WINDOW_FRAME_WIDTH,DoorTexture.Height),
                new Color(HighlightColor.R,HighlightColor.G,HighlightColor.B,(byte)190),
                0, origin, 1.0f, axis, 0f);
            SpriteBatch.End();
        }//method
        public void Update()
        {
            // The guard makes the setup run once. Light stays null unless this branch creates it
            // or it is assigned from outside.
            if (!Initialized)
            {
                if (Type.Equals(Constants.EgressTypes.WINDOW))
                {
                    if (IsEscapeRoute)
                    {
                        index = 0;
                    }
                    else
                    {
                        index = 1;
                    }
                }
                if (IsEscapeRoute)
                {
                    if (Type.Equals(Constants.EgressTypes.DOOR) ||
                        Type.Equals(Constants.EgressTypes.WINDOW))
                    {
                        // Only escape-route doors and windows get a light, placed at Position plus
                        // the 10-pixel shift without the global offsets. The origin rules copy the
                        // draw code: NE and SW mirror with a right-edge origin, and NW and SE use
                        // a bottom-left origin.
                        light = new LightSource(LightTexture, Color.White,
                        24,
                        new Vector2(Position.X, Position.Y + WALL_BOUNDING_SPHERE_DIAMETER),
                        false);
                        if (Orientation.Equals(Constants.Orientation.NE))
                        {
                            light.Axis = SpriteEffects.FlipHorizontally;
                            light.Origin = new Vector2(WINDOW_FRAME_WIDTH, DoorTexture.Height);
                        }
                        else if (Orientation.Equals(Constants.Orientation.NW))
                        {
                            light.Origin = new Vector2(0, DoorTexture.Height);
                        }
                        else if (Orientation.Equals(Constants.Orientation.SE))
                            light.Origin = new Vector2(0, DoorTexture.Height);
                        else if (Orientation.Equals(Constants.Orientation.SW))
                        {
                            light.Axis = SpriteEffects.FlipHorizontally;
                            light.Origin = new Vector2(WINDOW_FRAME_WIDTH, DoorTexture.Height);
                        }
                    }
                }//if
                Initialized = true;
            }
        }
        public void Draw(int globalX,int globalY)
        {
            // A door that is neither start nor escape route falls through to the window strip with
            // index 0.
            if (Type.Equals(Constants.EgressTypes.DOOR))
                if (IsEscapeRoute || IsStart)
                {
                    DrawStartExit(globalX,globalY);
                    return;
                }
            SpriteEffects axis = SpriteEffects.None;
            Vector2 origin = new Vector2(0,WindowTexture.Height);
            Vector2 position = new Vector2(Position.X + globalX,
                Position.Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER);
            // Same mirroring and offsets as DrawStartExit, but using the window texture and the
            // frame chosen in Update.
            if (Orientation.Equals(Constants.Orientation.NE) ||
                Orientation.Equals(Constants.Orientation.SW))
            {
                axis = SpriteEffects.FlipHorizontally;
                origin = new Vector2(WINDOW_FRAME_WIDTH, WindowTexture.Height);
                position = new Vector2(Position.X + globalX + 5,
                    Position.Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER + 2.5f);
            }
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null);
            SpriteBatch.Draw(WindowTexture, position,
                new Rectangle((int)(index*WINDOW_FRAME_WIDTH),0,(int)WINDOW_FRAME_WIDTH,WindowTexture.Height),
                new Color(HighlightColor.R, HighlightColor.G, HighlightColor.B, (byte)190),
                0, origin, 1.0f, axis, 0f);
            SpriteBatch.End();
        }//method
        public void DrawMessage(int globalX,int globalY,Constants.MissionTypes missionType)
        {
            // Theft missions label the exit "ESCAPE ROUTE", and NON_THEFT missions label it
            // "EXIT".
            string s = "ESCAPE ROUTE";
            if (missionType.Equals(Constants.MissionTypes.NON_THEFT))
                s = "EXIT";
            // The label point is one window-texture height above Position, in screen coordinates.
            Vector2 position = new Vector2(Position.X + globalX,
                Position.Y - (WindowTexture.Height) + globalY);
            Vector2 textSize = Font.MeasureString(s);
            // Subtracting half the measured size centres the text on that point. For a 120 by 20
            // string the text starts 60 left and 10 up.
            text.Position = new Vector2(position.X - textSize.X / 2,position.Y - textSize.Y/2);
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null);
            // The backing texture is also centred on the point, through an origin at half its
            // size.
            SpriteBatch.Draw(MessageTexture, position, null,
                new Color((byte)255, (byte)255, (byte)255, (byte)100), 0,
                new Vector2(MessageTexture.Width / 2f, MessageTexture.Height / 2f),
                1.0f, SpriteEffects.None, 0f);
            SpriteBatch.End();
            // The text is drawn after the batch above, in its own pass, so the backing texture,
            // at alpha 100, sits under it.
            text.Draw(s, Color.Gold);
        }//method
        /// <summary>
        /// The centre moves 21 pixels to the left for SW and NE walls and 21 to the right for NW
        /// and SE walls, always 14 pixels up. The radius is 24, which is half of
        /// WINDOW_FRAME_WIDTH. Any other orientation leaves the centre at the world origin.
        /// </summary>
        public BoundingSphere GetBoundingSphere()
        {
            Vector2 tempPosition = Vector2.Zero;
            if (Orientation.Equals(Constants.Orientation.SW) ||
               Orientation.Equals(Constants.Orientation.NE))
            {
                tempPosition = new Vector2(Position.X - 21, Position.Y - 14);
            }
            else if (Orientation.Equals(Constants.Orientation.NW) ||
                Orientation.Equals(Constants.Orientation.SE))
            {
                tempPosition = new Vector2(Position.X + 21, Position.Y - 14);
            }
            return new BoundingSphere(new Vector3(tempPosition, 0), 24);
        }//method
        #endregion
        #region PRIVATE METHODS
        #endregion
    }//class
}
