/*
 * A mouse cursor sprite shows a frame that matches the current action type. Update clamps X,
 * stores the position and picks the frame from Type. Draw then paints that 32×32 frame from a
 * horizontal strip in its own batch. InitializeStaticMembers must set the batch and texture before
 * Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Minetix.Slink
{
    class GameCursor
    {
        const int WIDTH = 32;
        const int HEIGHT = 32;

        static Texture2D Texture;
        static SpriteBatch SpriteBatch;

        private int curFrame = 0;
        public Vector2 Position;
        private Constants.CursorTypes type;
        public Constants.CursorTypes Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture)
        {
            GameCursor.SpriteBatch = spriteBatch;
            GameCursor.Texture = texture;
        }

        public void Update(int x, int y, Player player)
        {
            // Only X is clamped, to the range 0 to FIXED_DRAWING_WIDTH; Y is stored as given.
            x = (int)MathHelper.Clamp((float)x, 0, Constants.FIXED_DRAWING_WIDTH);
            Position = new Vector2(x, y);
            
            // Frames: STEAL 1, PICKLOCK 2, DISARM 3, OPEN_CLOSE_DOOR 4, anything else 0. The
            // source rectangle starts at frame * 32, so DISARM reads from x = 96.
            if(Type.Equals(Constants.CursorTypes.STEAL))
            {
                curFrame = 1;
            }
            else if(Type.Equals(Constants.CursorTypes.PICKLOCK))
            {
                curFrame = 2;
            }
            else if(Type.Equals(Constants.CursorTypes.DISARM))
            {
                curFrame = 3;
            }
            else if(Type.Equals(Constants.CursorTypes.OPEN_CLOSE_DOOR))
            {
                curFrame = 4;
            }
            else
            {
                curFrame = 0;
            }
        }

        public void Draw()
        {
            if (SlinkGame.IsFullScreen == true)
            {
                SpriteBatch.Begin(SpriteSortMode.FrontToBack,
                                    BlendState.NonPremultiplied,
                                    null, null, null, null,
                                    SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.FrontToBack,
                                  BlendState.NonPremultiplied,
                                  null, null, null, null);
            }

            // The frame is drawn with its top-left corner at Position, at scale 1 with no tint.
            SpriteBatch.Draw(Texture, Position, new Rectangle(curFrame * WIDTH, 0, WIDTH, HEIGHT), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            SpriteBatch.End();
        }
    }
}
