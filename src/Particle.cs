/*
 * A single particle belongs to an Aerosol emitter. Initialize draws its start position, velocity,
 * acceleration, lifetime, colour and size at random from the parent's ranges. Update ages it,
 * moves it, and marks it dead once its age reaches its lifetime. Draw renders a centred, scaled
 * sprite shifted by the offsets from the last Update. The colour-timing fields are internal, and
 * SetColor is the only way shown to change the colour after Initialize.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BMGLibrary;

namespace Minetix.Slink
{
    class Particle
    {
        static SpriteBatch SpriteBatch;
        static Texture2D Texture;

        Vector2 Position = Vector2.Zero;
        Vector2 velocity;
        Vector2 acceleration;
        float lifetime;
        float Size;
        Color PointColor;
        int globalX, globalY;
        Aerosol Parent;
        internal float Age;
        internal bool IsAlive;
        internal float ColorChangeRate;
        internal float CurrentColorTime;
        internal int CurrentColorIndex;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture)
        {
            Particle.SpriteBatch = spriteBatch;
            Particle.Texture = texture;
        }

        /// <summary>
        /// The particle stays not alive, with zero velocity and acceleration, until Initialize
        /// runs.
        /// </summary>
        public Particle(Aerosol parent)
        {
            this.Age = 0.0f;
            this.CurrentColorIndex = 0;
            this.CurrentColorTime = 0.0f;

            this.Parent = parent;
        }

        internal void Update(float elapsedTime, int globalX, int globalY)
        {
            this.Age += elapsedTime;
            this.CurrentColorTime += elapsedTime;

            this.globalX = globalX;
            this.globalY = globalY;

            // Once dead it stops moving, though Age and CurrentColorTime keep growing on each
            // call.
            if (this.Age >= this.lifetime)
            {
                this.IsAlive = false;
            }
            else
            {
                // Acceleration is added once per call and not scaled by elapsed time. An
                // acceleration of (0, 1) over 3 calls adds 3 to velocity whatever the frame times.
                // Position does use elapsed time.
                velocity += acceleration;
                Position += velocity * elapsedTime;
            }
        }

        /// <summary>
        /// Passing false resets the particle without making it visible.
        /// </summary>
        internal void Initialize(bool makeAlive)
        {
            this.Age = 0.0f;
            this.IsAlive = makeAlive;

            // EmitRange is the full size of a box centred on EmitPosition: a range of (20, 10) at
            // (100, 100) spans 90..110 by 95..105.
            Vector2 min = this.Parent.EmitPosition - (this.Parent.EmitRange * 0.50f),
                    max = this.Parent.EmitPosition + (this.Parent.EmitRange * 0.50f);

            Position = Utility.GetRandomVector2(min, max);

            // A nonzero EmitRadius shifts only X, by sin(angle) * EmitRadius.X, so an angle of π/2
            // adds the whole EmitRadius.X. The radius's Y part is not used.
            if(Parent.EmitRadius != Vector2.Zero)
            {
                float angle = Utility.GetRandomFloat(0.0f, (float)(2 * Math.PI));

                Position = new Vector2(Position.X + (float)Math.Sin(angle) * this.Parent.EmitRadius.X,
                                       Position.Y);
            }

            velocity = Utility.GetRandomVector2(this.Parent.MinimumVelocity, this.Parent.MaximumVelocity);
            acceleration = Utility.GetRandomVector2(this.Parent.MinimumAcceleration, this.Parent.MaximumAcceleration);
            lifetime = Utility.GetRandomFloat(this.Parent.MinimumLifetime, this.Parent.MaximumLifetime);

            // In-order mode starts on the first colour and spreads the lifetime evenly over the
            // colours: a 2-second life with 4 colours gives 0.5 seconds each. Colors must be
            // non-empty in both modes.
            if (this.Parent.DisplayColorsInOrder == true)
            {
                PointColor = this.Parent.Colors[0];
                ColorChangeRate = lifetime / this.Parent.Colors.Length;
            }
            else
            {
                PointColor = this.Parent.Colors[Utility.GetRandomInt(0, this.Parent.Colors.Length)];
            }

            Size = Utility.GetRandomFloat(this.Parent.MinimumSize, this.Parent.MaximumSize);
        }

        public void Draw(float rotation)
        {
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

            // The origin is the texture's centre, so rotation and Size scaling work about the
            // particle's position.
            SpriteBatch.Draw(Texture, new Vector2(Position.X + this.globalX, Position.Y + this.globalY), null, PointColor, rotation, new Vector2(Texture.Width / 2.0f, Texture.Height / 2.0f), Size, SpriteEffects.None, 0.0f);
            SpriteBatch.End();
        }

        internal void SetColor(Color color)
        {
            PointColor = color;
        }
    }
}
