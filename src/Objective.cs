/*
 * Represents a mission target drawn from a shared sprite sheet, along with its light and its
 * collision sphere. InitializeStaticMembers must run before any instance is built, because the
 * constructor reads Texture.Width and every draw call uses the static batch. Draw places an empty
 * base sprite at the target's world position shifted by the global offsets. It then draws the item
 * frame chosen by Index on top until Accomplished is set. NE orientation mirrors the sprites and
 * moves their origin and offsets. DrawObjective draws a larger frame of the same item at a fixed
 * screen spot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    class Objective
    {
        /// <summary>
        /// Size of the item frames in the second row of Texture, which starts at y
        /// OBJECTIVE_HEIGHT. With Index 2 the frame is at x 84, y 108 and is 42 by 68.
        /// </summary>
        const int WIDTH = 42;
        const int HEIGHT = 68;
        /// <summary>
        /// Only EMPTY_HEIGHT is read, to put EmptyTexture's origin at its bottom or at its middle.
        /// </summary>
        const int EMPTY_WIDTH = 52;
        const int EMPTY_HEIGHT = 77;
        /// <summary>
        /// Size of the large frames in the top row of Texture, read by DrawObjective. The height
        /// also serves as the y start of the second row.
        /// </summary>
        const int OBJECTIVE_WIDTH = 105;
        const int OBJECTIVE_HEIGHT = 108;
        private static Texture2D Texture;
        private static Texture2D EmptyTexture;
        private static SpriteBatch SpriteBatch;
        /// <summary>
        /// Holds the last sphere GetBoundingSphere computed and is returned unchanged when no case
        /// recomputes it.
        /// </summary>
        private BoundingSphere boundingSphere;
        Vector2 position = Vector2.Zero;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        SpriteEffects axis;
        bool bAccomplished;
        public bool Accomplished
        {
            get { return bAccomplished; }
            set { bAccomplished = value; }
        }
        bool isObjective;
        public bool IsObjective
        {
            get { return isObjective; }
            set { isObjective = value; }
        }
        int index;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        Constants.Orientation orientation;
        public Constants.Orientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        bool bActivateLight;
        public bool ActivateLight
        {
            get { return bActivateLight; }
            set { bActivateLight = value; }
        }
        LightSource light;
        public LightSource Light
        {
            get{ return light;}
            set { light = value; }
        }
        #region STATIC MEMBERS
        public static void InitializeStaticMembers(SpriteBatch spriteBatch,
            Texture2D texture, Texture2D emptyTexture)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            EmptyTexture = emptyTexture;
        }
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Gives the light the same placement Draw uses for the item: a +10, -1 offset with a
        /// bottom-left origin, or under NE a mirror, a mid-height origin and a -6 y offset. The
        /// light position is in world coordinates, without the global offsets.
        /// </summary>
        public Objective(Vector2 position, Constants.Orientation orientation)
        {
            this.Position = position;
            this.Orientation = orientation;
            light = new LightSource(Texture, Color.White,
                Texture.Width / 2f,
                new Vector2(Position.X + 10, Position.Y - 1), false);
            light.Axis = SpriteEffects.None;
            light.Origin = new Vector2(0, HEIGHT);
            light.SourceRect = new Rectangle(Index * WIDTH, OBJECTIVE_HEIGHT, WIDTH, HEIGHT);
            if (Orientation.Equals(Constants.Orientation.NE))
            {
                light.Axis = SpriteEffects.FlipHorizontally;
                light.Origin = new Vector2(0, HEIGHT / 2);
                light.Position = new Vector2(Position.X, Position.Y - 6);
            }
        }
        #endregion
        #region PUBLIC METHODS
        public void Draw(int globalX, int globalY)
        {
            Vector2 origin = new Vector2(0, HEIGHT);
            Vector2 emptyOrigin = new Vector2(0, EMPTY_HEIGHT);
            Vector2 drawPosition = new Vector2(Position.X + globalX + 10,
                Position.Y + globalY - 1);
            Vector2 emptyPosition = new Vector2(Position.X + globalX + 5,
                Position.Y + globalY + 5);
            axis = SpriteEffects.None;
            if (Orientation.Equals(Constants.Orientation.NE))
            {
                axis = SpriteEffects.FlipHorizontally;
                origin = new Vector2(0, HEIGHT / 2);
                emptyOrigin = new Vector2(0,EMPTY_HEIGHT/2f);
                drawPosition = new Vector2(Position.X + globalX, 
                    Position.Y + globalY - 6);
                emptyPosition = new Vector2(Position.X + globalX - 5,
                    Position.Y + globalY - 4);
            }
            // In full screen the batch applies SlinkGame.matrix to every sprite. Each Draw call
            // opens and closes its own Begin/End pair.
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied, 
                    null, null, null, null);
            // Deferred mode draws in call order, so the empty base goes first and the item covers
            // it.
            SpriteBatch.Draw(EmptyTexture, emptyPosition,
                null, Color.White, 0, emptyOrigin, 1.0f, axis, 0f);
            // Once Accomplished is true, only the empty base remains visible.
            if(!Accomplished)
            SpriteBatch.Draw(Texture, drawPosition,
                new Rectangle(Index*WIDTH,
                    OBJECTIVE_HEIGHT, WIDTH, HEIGHT),
                Color.White, 0, origin, 1.0f, axis, 0f);
            SpriteBatch.End();
        }//method
        /// <summary>
        /// Only THEFT missions recompute the sphere, with radius 34 (half of HEIGHT) centred 21
        /// (half of WIDTH) across the sprite. NW's centre is 34 above Position because its origin
        /// is at the sprite's bottom. NE's centre is at Position because its origin is at
        /// mid-height. Any other case returns the previous sphere, or a zero-radius one at the
        /// origin if none was ever set.
        /// </summary>
        public BoundingSphere GetBoundingSphere(Constants.MissionTypes MissionType)
        {
            if (MissionType.Equals(Constants.MissionTypes.THEFT))
            {
                if (Orientation.Equals(Constants.Orientation.NW))
                {
                    Vector3 center = new Vector3(Position.X + 21, Position.Y - 34, 0);
                    boundingSphere = new BoundingSphere(center, 34);
                }
                else if (Orientation.Equals(Constants.Orientation.NE))
                {
                    Vector3 center = new Vector3(Position.X + 21, Position.Y, 0);
                    boundingSphere = new BoundingSphere(center, 34);
                }
            }
            return boundingSphere;
        }//method
        public void DrawObjective()
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.NonPremultiplied,
                    null, null, null, null);
            SpriteEffects axis = SpriteEffects.None;
            if (Orientation.Equals(Constants.Orientation.NE))
                axis = SpriteEffects.FlipHorizontally;
            // Takes the top-row frame at x Index * 105, tints it to alpha 200 and tilts it -5
            // degrees about its top-left corner. The global offsets are not added, so the frame
            // does not scroll with the level.
            SpriteBatch.Draw(Texture, new Vector2(857, 28),
                new Rectangle(Index * OBJECTIVE_WIDTH, 0, OBJECTIVE_WIDTH, OBJECTIVE_HEIGHT),
                new Color(255, 255, 255, 200), MathHelper.ToRadians(-5), Vector2.Zero,
                1.0f, axis, 0.0f);
            SpriteBatch.End();
        }
        #endregion
        #region PRIVATE METHODS
        #endregion
    }//class
}
