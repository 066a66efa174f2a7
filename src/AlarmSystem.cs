/*
 * Draws one wall-mounted alarm sprite and owns two light sources for it: a small lime light and a
 * white highlight built from the alarm's own texture. The texture, light texture and sprite batch
 * are shared statics, so InitializeStaticMembers must run before any instance is constructed,
 * because the constructor reads their sizes. Orientation sets the sprite's origin and flipping in
 * both the constructor and Draw, and GetBoundingSphere uses the same origin rules to place the hit
 * sphere. Once Disarmed is set, Draw turns the light red.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Minetix.Slink;

namespace Minetix.Slink
{
    class AlarmSystem
    {
        private static Texture2D Texture = null;
        private static Texture2D LightTexture = null;
        private Vector2 position = Vector2.Zero;
        private BoundingSphere boundingSphere;
        private SpriteEffects axis;
        private LightSource light;
        private bool bDisarmed;
        private Constants.Orientation orientation;
        private bool bActivateLight;
        private LightSource highlight;

        private const float ALARM_LIGHT_RADIUS = 10.0f;
        private static SpriteBatch SpriteBatch = null;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, Texture2D lightTexture)
        {
            Minetix.Slink.AlarmSystem.SpriteBatch = spriteBatch;
            Minetix.Slink.AlarmSystem.Texture = texture;
            Minetix.Slink.AlarmSystem.LightTexture = lightTexture;
        }

        public AlarmSystem(Vector2 position, Constants.Orientation orientation)
        {
            this.Position = position;
            this.Orientation = orientation;

            // alarm light is always lime
            this.light = new LightSource(LightTexture, Color.Lime, ALARM_LIGHT_RADIUS,
                                         new Vector2(position.X, position.Y), false);

            if (this.Orientation.Equals(Constants.Orientation.NW))
            {
                // With NW the alarm sprite is drawn from its bottom-left corner, so the light's
                // origin moves to that corner too, using the alarm texture's height rather than
                // the light texture's.
                this.light.Origin = new Vector2(0, Texture.Height);
            }

            this.highlight = new LightSource(Texture, Color.White, Texture.Width / 2f,
                                             new Vector2(this.Position.X, this.Position.Y), false);
            this.highlight.Axis = SpriteEffects.None;
            // Left-middle origin; Draw replaces this origin with its own on every call.
            this.highlight.Origin = new Vector2(0, Texture.Height / 2f);

            if (this.Orientation.Equals(Constants.Orientation.NE) || this.Orientation.Equals(Constants.Orientation.SW))
            {
                this.highlight.Axis = SpriteEffects.FlipHorizontally;
                this.light.Axis = SpriteEffects.FlipHorizontally;
            }
        }

        public void Draw(int globalX, int globalY)
        {
            // The default origin is the bottom-left corner; NE draws from the centre and mirrored
            // instead, and only NE is flipped here even though the constructor also flips the
            // lights for SW.
            Vector2 origin = new Vector2(0, Texture.Height);
            this.axis = SpriteEffects.None;

            if (this.Orientation.Equals(Constants.Orientation.NE))
            {
                this.axis = SpriteEffects.FlipHorizontally;
                origin = new Vector2(Texture.Width / 2f, Texture.Height / 2f);
            }

            this.Highlight.Origin = origin;

            // Begin and End are paired inside this method, so Draw must not be called while the
            // shared SpriteBatch is already between Begin and End.
            if (SlinkGame.IsFullScreen)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            }

            // globalX and globalY shift the stored world position into screen space for this
            // frame.
            SpriteBatch.Draw(Texture, new Vector2(this.Position.X + globalX, this.Position.Y + globalY), null, Color.White, 0.0f, origin, 1.0f, this.axis, 0f);   // foreground

            SpriteBatch.End();

            // light is always lime when armed, but is red when disarmed
            if (this.Disarmed)
            {
                this.light.Color = Color.Red;
            }
        }

        public BoundingSphere GetBoundingSphere()
        {
            if (this.Orientation.Equals(Constants.Orientation.NW))
            {
                // Example: Position (100, 200) with a 20 by 30 texture drawn from its bottom-left
                // corner gives centre (110, 185) and radius 15.
                Vector3 center = new Vector3(Position.X + Texture.Width / 2f, Position.Y - Texture.Height / 2f, 0);
                boundingSphere = new BoundingSphere(center, Texture.Height / 2f);
            }
            else if (this.Orientation.Equals(Constants.Orientation.NE))
            {
                // NE sprites are drawn from their centre, so the sphere centre is Position.
                Vector3 center = new Vector3(Position.X, Position.Y, 0);
                boundingSphere = new BoundingSphere(center, Texture.Height / 2f);
            }

            // For orientations other than NW and NE nothing is recomputed, so this returns the
            // last sphere stored, or a default sphere if none was ever built.
            return this.boundingSphere;
        }

        public LightSource Light
        {
            get { return this.light; }
            set { this.light = value; }
        }

        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public bool Disarmed
        {
            get { return this.bDisarmed; }
            set { this.bDisarmed = value; }
        }

        public Constants.Orientation Orientation
        {
            get { return this.orientation; }
            set { this.orientation = value; }
        }

        public bool ActivateLight
        {
            get { return this.bActivateLight; }
            set { this.bActivateLight = value; }
        }

        public LightSource Highlight
        {
            get { return this.highlight; }
            set { this.highlight = value; }
        }
    }
}
