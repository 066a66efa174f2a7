/*
 * A door, archway, stairway or wall gap holds its link data, picks a sprite-sheet frame from its
 * type, and derives a facing angle and light anchor from its orientation. Draw renders that frame
 * shifted by the offsets passed in, and DrawMessage shows a stairs prompt above it.
 * GetBoundingSphere gives the sphere that Beam uses for its proximity test.
 * InitializeStaticMembers must run before construction, because the constructor reads
 * LightTexture, DoorTexture.Height and Font. Each draw method opens and closes its own sprite
 * batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Minetix.Slink
{
    class Door
    {
        /// <summary>
        /// Used as a 10-unit downward offset for both the door sprite and its light.
        /// </summary>
        const float WALL_BOUNDING_SPHERE_DIAMETER = 10.0f;
        /// <summary>
        /// DoorTexture holds its frames side by side, each 48 pixels wide, so frame n starts at x =
        /// n * 48; frame 4, for example, starts at 192.
        /// </summary>
        const int FRAME_WIDTH = 48;

        static SpriteBatch SpriteBatch;
        static Texture2D MessageTexture, DoorTexture, LightTexture;
        static SpriteFont Font;
        int globalX, globalY;
        GameTime gameTime;
        Text text;
        BoundingSphere boundingSphere;
        private bool bDrawText;
        private byte connectsTo;
        private bool bUnlocked;
        private bool bIsOpen;
        private bool bActivateLight;
        private int PositionIndex;
        public int DestinationLevel;

        private Vector2 position = Vector2.Zero;
        private Vector2 stairDestination = Vector2.Zero;
        private Constants.Orientation orientation;
        private float direction;
        private Constants.DoorTypes type;
        private LightSource light;
        private Color highlightColor = Color.White;
        private List<BoundingSphere> sphereList;
        /// <summary>
        /// The sprite frame column. The constructor sets it from the type, and Draw rewrites it for
        /// closed doors and closed archways.
        /// </summary>
        private int index = 0;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D doorTexture, Texture2D messageTexture, Texture2D lightTexture, SpriteFont font)
        {
            Door.SpriteBatch = spriteBatch;
            Door.DoorTexture = doorTexture;
            Door.LightTexture = lightTexture;
            Door.MessageTexture = messageTexture;
            Door.Font = font;
        }

        public bool DrawText
        {
            get { return this.bDrawText; }
            set { this.bDrawText = value; }
        }

        public byte ConnectsTo
        {
            get { return this.connectsTo; }
            set { this.connectsTo = value; }
        }

        public bool Unlocked
        {
            get { return this.bUnlocked; }
            set { this.bUnlocked = value; }
        }

        public bool IsOpen
        {
            get { return this.bIsOpen; }
            set { this.bIsOpen = value; }
        }

        public bool ActivateLight
        {
            get { return this.bActivateLight; }
            set { this.bActivateLight = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { this.position = value; }
        }

        public Vector2 StairDestination
        {
            get { return stairDestination; }
            set { this.stairDestination = value; }
        }

        public Constants.Orientation Orientation
        {
            get { return orientation; }
            set { this.orientation = value; }
        }

        public float Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        public Constants.DoorTypes Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public LightSource Light
        {
            get { return this.light; }
            set { this.light = value; }
        }

        public List<BoundingSphere> SphereList
        {
            get { return this.sphereList; }
            set { this.sphereList = value; }
        }

        public Color HighlightColor
        {
            get { return this.highlightColor; }
            set { this.highlightColor = value; }
        }

        public Door(Constants.Orientation orientation, Constants.DoorTypes doorType, Vector2 position, int positionIndex, byte connectIndex, Vector2 destination, bool isUnlocked, int destinationLevel)
        {
            this.Orientation = orientation;
            this.Position = position;
            this.ConnectsTo = connectIndex;
            this.PositionIndex = positionIndex;
            this.Type = doorType;
            this.Unlocked = isUnlocked;
            this.StairDestination = destination;
            this.DestinationLevel = destinationLevel;
            // Starts empty; other code fills it through SphereList.
            this.sphereList = new List<BoundingSphere>();
            // The light has radius 24 and sits 10 units below Position, matching the sprite's
            // downward offset.
            this.light = new LightSource(LightTexture, Color.White, 24.0f, new Vector2(Position.X, Position.Y + WALL_BOUNDING_SPHERE_DIAMETER), false);

            // Frames by type: CLOSED_DOOR 0, GLASS_DOOR 1, OPEN_ARCHWAY 3, CLOSED_ARCHWAY 4,
            // STAIRS_UP 5, STAIRS_DOWN 6, NO_WALL 7. Frame 2, the open door, is only chosen in
            // Draw, and any other type keeps 0.
            if(type.Equals(Constants.DoorTypes.CLOSED_ARCHWAY))
            {
                this.index = 4;
            }
            else if(type.Equals(Constants.DoorTypes.CLOSED_DOOR))
            {
                this.index = 0;
            }
            else if(type.Equals(Constants.DoorTypes.OPEN_ARCHWAY))
            {
                this.index = 3;
            }
            else if(type.Equals(Constants.DoorTypes.NO_WALL))
            {
                this.index = 7;
            }
            else if(type.Equals(Constants.DoorTypes.STAIRS_UP))
            {
                this.index = 5;
            }
            else if(type.Equals(Constants.DoorTypes.STAIRS_DOWN))
            {
                this.index = 6;
            }
            else if (type.Equals(Constants.DoorTypes.GLASS_DOOR))
            {
                this.index = 1;
            }

            // Direction in radians: NE 315°, NW 225°, SE 45°, SW 135°; any other orientation
            // leaves it at 0. NE and SW mirror the light and anchor it at the frame's bottom-right
            // (48, texture height); NW and SE anchor it at the bottom-left.
            if (orientation.Equals(Constants.Orientation.NE))
            {
                this.Direction = MathHelper.ToRadians(315);
                this.light.Axis = SpriteEffects.FlipHorizontally;
                this.light.Origin = new Vector2(FRAME_WIDTH, DoorTexture.Height);
            }
            else if (orientation.Equals(Constants.Orientation.NW))
            {
                this.Direction = MathHelper.ToRadians(225);
                this.light.Origin = new Vector2(0, DoorTexture.Height);
            }
            else if (orientation.Equals(Constants.Orientation.SE))
            {
                this.Direction = MathHelper.ToRadians(45);
                this.light.Origin = new Vector2(0, DoorTexture.Height);
            }
            else if (orientation.Equals(Constants.Orientation.SW))
            {
                this.Direction = MathHelper.ToRadians(135);
                this.light.Axis = SpriteEffects.FlipHorizontally;
                this.light.Origin = new Vector2(FRAME_WIDTH, DoorTexture.Height);
            }

            this.text = new Text(Font);
        }

        /// <summary>
        /// Only records its arguments; Draw takes its own offsets.
        /// </summary>
        public void Update(int globalX, int globalY, GameTime gameTime)
        {
            this.globalX = globalX;
            this.globalY = globalY;
            this.gameTime = gameTime;
        }

        public void Draw(int globalX, int globalY)
        {
            SpriteEffects effects = SpriteEffects.None;
            // With the origin at the frame's bottom-left corner, pos marks where the sprite's
            // bottom edge sits.
            Vector2 origin = new Vector2(0, DoorTexture.Height);
            Vector2 pos = new Vector2(Position.X + globalX, Position.Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER);

            // NE and SW sprites are mirrored, anchored at the bottom-right corner, and nudged 5
            // right and 2.5 down.
            if (orientation.Equals(Constants.Orientation.NE) || orientation.Equals(Constants.Orientation.SW))
            {
                effects = SpriteEffects.FlipHorizontally;
                origin = new Vector2(FRAME_WIDTH, DoorTexture.Height);
                pos = new Vector2(Position.X + globalX + 5, Position.Y + globalY + WALL_BOUNDING_SPHERE_DIAMETER + 2.5f);
            }

            if (SlinkGame.IsFullScreen == true)
            {
                SpriteBatch.Begin   (SpriteSortMode.Deferred,
                                     BlendState.NonPremultiplied,
                                     null, null, null, null,
                                     SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin   (SpriteSortMode.Deferred,
                                     BlendState.NonPremultiplied,
                                     null, null, null, null);
            }

            // A closed door's frame follows IsOpen and is rewritten on every draw: 2 when open, 0
            // when shut. Every visible type is tinted with HighlightColor at alpha 190.
            if (type.Equals(Constants.DoorTypes.CLOSED_DOOR) && IsOpen)
            {
                this.index = 2;
                SpriteBatch.Draw(DoorTexture, pos, new Rectangle(index * FRAME_WIDTH, 0, FRAME_WIDTH, DoorTexture.Height), new Color(highlightColor.R, highlightColor.G, highlightColor.B, (byte)190), 0.0f, origin, 1.0f, effects, 0.0f);
            }
            else if (type.Equals(Constants.DoorTypes.CLOSED_DOOR) && !IsOpen)
            {
                this.index = 0;
                SpriteBatch.Draw(DoorTexture, pos, new Rectangle(index * FRAME_WIDTH, 0, FRAME_WIDTH, DoorTexture.Height), new Color(highlightColor.R, highlightColor.G, highlightColor.B, (byte)190), 0.0f, origin, 1.0f, effects, 0.0f);
            }
            else if (type.Equals(Constants.DoorTypes.CLOSED_ARCHWAY))
            {
                this.index = 4;
                SpriteBatch.Draw(DoorTexture, pos, new Rectangle(index * FRAME_WIDTH, 0, FRAME_WIDTH, DoorTexture.Height), new Color(highlightColor.R, highlightColor.G, highlightColor.B, (byte)190), 0.0f, origin, 1.0f, effects, 0.0f);
            }
            else if (type.Equals(Constants.DoorTypes.NO_WALL))
            {
                // NO_WALL draws its frame with alpha 0, so nothing shows under non-premultiplied
                // blending.
                SpriteBatch.Draw(DoorTexture, pos, new Rectangle(index * FRAME_WIDTH, 0, FRAME_WIDTH, DoorTexture.Height), new Color(255, 255, 255, 0), 0.0f, origin, 1.0f, effects, 0.0f);
            }
            else
            {
                // The remaining types use the frame chosen in the constructor.
                SpriteBatch.Draw(DoorTexture, pos, new Rectangle(index * FRAME_WIDTH, 0, FRAME_WIDTH, DoorTexture.Height), new Color(highlightColor.R, highlightColor.G, highlightColor.B, (byte)190), 0.0f, origin, 1.0f, effects, 0.0f);
            }

            SpriteBatch.End();
        }

        public void DrawMessage(int globalX, int globalY)
        {
            // The prompt is anchored at the door's X and one texture height above its Y, plus the
            // scroll offsets. The panel is centred on this point through its origin.
            Vector2 pos = new Vector2(Position.X + globalX, (Position.Y - DoorTexture.Height) + globalY);
            // Every type except STAIRS_UP, including non-stair types, shows the downstairs
            // wording.
            string message = "GO DOWNSTAIRS";
            if(type.Equals(Constants.DoorTypes.STAIRS_UP))
            {
                message = "GO UPSTAIRS";
            }

            Vector2 alignFont = Font.MeasureString(message);
            // Centres the text on the same point as the panel by subtracting half its measured
            // size.
            text.Position = new Vector2(pos.X - alignFont.X / 2.0f, pos.Y - alignFont.Y / 2.0f);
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

            SpriteBatch.Draw(MessageTexture,
                             pos,
                             null,
                             new Color(255, 255, 255, 100),
                             0.0f,
                             new Vector2(MessageTexture.Width / 2.0f, MessageTexture.Height / 2.0f),
                             1.0f,
                             SpriteEffects.None, 0.0f);
            SpriteBatch.End();

            // Text draws after the backing panel's batch, so the words sit on the panel.
            text.Draw(message, Color.Gold);
        }

        /// <summary>
        /// The sphere has radius 22 and its centre is 14 above Position: 21 left for SW and NE, 21
        /// right for NW and SE. A door at (100, 200) facing NE gives a centre of (79, 186). Any
        /// other orientation centres the sphere at (0, 0). The result is also stored in
        /// boundingSphere, replacing it on each call.
        /// </summary>
        public BoundingSphere GetBoundingSphere()
        {
            Vector2 origin = Vector2.Zero;
            
            if (orientation.Equals(Constants.Orientation.SW) || orientation.Equals(Constants.Orientation.NE))
            {
                origin = new Vector2(Position.X - 21.0f, Position.Y - 14.0f);
            }
            else if(orientation.Equals(Constants.Orientation.NW) || orientation.Equals(Constants.Orientation.SE))
            {
                origin = new Vector2(Position.X + 21.0f, Position.Y - 14.0f);
            }

            boundingSphere = new BoundingSphere(new Vector3(origin, 0), 22.0f);
            return boundingSphere;
        }
    }
}
