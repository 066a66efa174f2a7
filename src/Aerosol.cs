/*
 * Runs a fixed pool of particles that sprays from beside a player. The constructor picks an emit
 * point, hands the sprite batch and texture to Particle, and fills the pool. Each frame, Update
 * turns a heading into an orientation and an acceleration range, advances live particles, and
 * refills dead slots up to a per-frame quota derived from EmitPerSecond. CreateParticle picks the
 * slot to reuse by scanning in a circle from lastParticleIndex. ShouldCreateParticle caps the
 * per-frame count and, when RunOnce is set, the lifetime total. Draw renders only the slots that
 * are alive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    class Aerosol
    {
        public float RotateAmount;
        public bool RunOnce;
        /// <summary>
        /// EmitRadius starts at zero but Initialize replaces it with (0.5, 10); EmitRange keeps (1,
        /// 2) because Initialize does not touch it.
        /// </summary>
        public Vector2 EmitPosition, EmitRadius = Vector2.Zero, EmitRange = new Vector2(1, 2);
        public Constants.Orientation Orientation;
        /// <summary>
        /// Pool size; Initialize sets it to 3000 and allocates that many particles, and with
        /// RunOnce it is also the total emission budget.
        /// </summary>
        public int Capacity;
        /// <summary>
        /// Emission rate that Update turns into a per-frame quota.
        /// </summary>
        public int EmitPerSecond;
        public Vector2 MinimumVelocity;
        public Vector2 MaximumVelocity;
        public Vector2 MinimumAcceleration;
        public Vector2 MaximumAcceleration;
        public float MinimumLifetime;
        public float MaximumLifetime;
        public float MinimumSize;
        public float MaximumSize;
        /// <summary>
        /// Palette; when DisplayColorsInOrder is set, Update steps a particle through it one index
        /// at a time.
        /// </summary>
        public Color[] Colors;
        public bool DisplayColorsInOrder;
        #region Class Variables

        /// <summary>
        /// Preallocated pool; slots are reused rather than reallocated.
        /// </summary>
        public Particle[] particles;
        /// <summary>
        /// Count of live slots, adjusted by Update as particles die or are created; Draw skips its
        /// loop when it is zero.
        /// </summary>
        public int numberOfActiveParticles;
        /// <summary>
        /// Lifetime emission total compared with Capacity when RunOnce is set; nothing here resets
        /// it.
        /// </summary>
        public int totalParticlesEmitted;
        /// <summary>
        /// Starting point for the circular search in CreateParticle for a dead slot.
        /// </summary>
        public int lastParticleIndex;
        /// <summary>
        /// Grows by RotateAmount each Update and wraps to zero once it passes two pi.
        /// </summary>
        public float rotateAngle;
        private SpriteBatch spriteBatch;

        #endregion //Class Variables
        #region Constructors
        /// <summary>
        /// The Constructor for a ParticleEmitter.
        /// </summary>
        /// <param name="player">The Player the emitter will be emitting particles from.</param>
        /// <param name="spriteBatch">The SpriteBatch to use to draw the particles with.</param>
        /// <param name="texture">The Texture2D texture to use when drawing the individual particles.</param>
        public Aerosol(Player player, SpriteBatch spriteBatch, Texture2D texture)
        {
            // Emit point sits 5 units left of the player unless CurRow is 0, 1, 2 or 7, in which
            // case it moves 5 units right.
            EmitPosition = new Vector2(player.Position.X - 5, player.Position.Y);
            if (player.CurRow.Equals(0) || player.CurRow.Equals(1) || player.CurRow.Equals(7) || player.CurRow.Equals(2))
            {
                EmitPosition = new Vector2(player.Position.X + 5, player.Position.Y);
            }
            
            this.spriteBatch = spriteBatch;
            // Particle's shared sprite batch and texture are set before Initialize constructs the
            // pool.
            Particle.InitializeStaticMembers(spriteBatch, texture);
            Initialize();
        }//end Constructor
        #endregion //Constructors

        #region Static Members

        #endregion //Static Members

        #region Static Properties

        #endregion //Static Properties

        #region Properties

        #endregion //Properties

        #region Inherited

        #endregion //Inherited

        #region Methods
        /// <summary>
        /// Used to create the ParticleEmitter instance, this allows Constructors to call only one method.
        /// </summary>
        private void Initialize()
        {
            // With 3000 slots at 1000 per second and RunOnce, emission stops after about 3 seconds
            // of game time, and the last particles expire within their 1 to 1.5 second lifetime.
            Capacity = 3000;
            EmitPerSecond = 1000;
            EmitRadius = new Vector2(.5f, 10);

            MinimumVelocity = new Vector2(0, 0);
            // A zero velocity range leaves motion to the acceleration that Update sets from the
            // heading.
            MaximumVelocity = new Vector2(0, 0);

            MinimumLifetime = 1;
            MaximumLifetime = 1.5f;

            MinimumSize = 1;
            MaximumSize = 1;

            // A single YellowGreen entry with alpha 0.05, so each particle is nearly transparent.
            Colors = new Color[] {
                                         new Color(new Vector4(Color.YellowGreen.ToVector3(),.05f))
            };
            DisplayColorsInOrder = false;

            RotateAmount = .025f;

            RunOnce = true;

            // The pool is built once here; Update and CreateParticle only reuse these objects.
            particles = new Particle[Capacity];

            for (int i = 0; i < Capacity; i++)
            {
                particles[i] = new Particle(this);
                particles[i].Initialize(false);
            }
            numberOfActiveParticles = 0;
        }//end Initialize

        /// <summary>
        /// This method should be called once a frame to update all of the active particles, as well as
        /// create new particles if any are needed.
        /// </summary>
        /// <param name="gameTime">The game time object from the main game.</param>
        public void Update(GameTime gameTime, float dir, int globalX, int globalY)
        {
            // The heading arrives in radians and is rounded to whole degrees so it can be matched
            // against multiples of 45. For example, pi/2 becomes 90 and selects S. Any value that
            // matches no case, including 0, falls through to E.
            dir = (float)Math.Round(MathHelper.ToDegrees(dir));
            if (dir.Equals(45) || dir.Equals(-315))
            {
                this.Orientation = Constants.Orientation.SE;
                this.MinimumAcceleration = new Vector2(.3f, .3f);
                this.MaximumAcceleration = new Vector2(.1f, .1f);

            }
            else if (dir.Equals(90) || dir.Equals(-270))
            {
                this.Orientation = Constants.Orientation.S;
                this.MinimumAcceleration = new Vector2(.1f, .3f);
                this.MaximumAcceleration = new Vector2(-.1f, .3f);
            }
            else if (dir.Equals(135) || dir.Equals(-225))
            {
                this.Orientation = Constants.Orientation.SW;
                this.MinimumAcceleration = new Vector2(-.3f, .3f);
                this.MaximumAcceleration = new Vector2(-.1f, .1f);
            }
            else if (dir.Equals(180) || dir.Equals(-180))
            {
                this.Orientation = Constants.Orientation.W;
                this.MinimumAcceleration = new Vector2(-.3f, .1f);
                this.MaximumAcceleration = new Vector2(-.3f, -.1f);
            }
            else if (dir.Equals(225) || dir.Equals(-135))
            {
                this.Orientation = Constants.Orientation.NW;
                this.MinimumAcceleration = new Vector2(-.3f, -.3f);
                this.MaximumAcceleration = new Vector2(-.1f, -.1f);
            }
            else if (dir.Equals(270) || dir.Equals(-90))
            {
                this.Orientation = Constants.Orientation.N;
                this.MinimumAcceleration = new Vector2(.1f, -.3f);
                this.MaximumAcceleration = new Vector2(-.1f, -.3f);
            }
            else if (dir.Equals(315) || dir.Equals(-45))
            {
                this.Orientation = Constants.Orientation.NE;
                this.MinimumAcceleration = new Vector2(.3f, -.3f);
                this.MaximumAcceleration = new Vector2(.1f, -.1f);
            }
            else
            {
                this.Orientation = Constants.Orientation.E;
                this.MinimumAcceleration = new Vector2(.3f, .1f);
                this.MaximumAcceleration = new Vector2(.3f, -.1f);
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Adding 0.99 before truncating rounds most fractional counts up so short frames still
            // emit. At 60 frames per second dt is about 0.0167, giving 16.67 + 0.99 = 17.66, so 17
            // particles; a dt of zero gives 0.
            int particlesToEmitThisFrame = (int)(EmitPerSecond * dt + .99);
            int particlesEmittedThisFrame = 0;
            #region Emit Particles

            for (int i = 0; i < particles.Length; i++)
            {
                bool createParticle = false;

                // Each slot is visited once: live ones advance, and any slot that is dead, or died
                // during this update, may be refilled in the same pass.
                if (particles[i].IsAlive)
                {
                    particles[i].Update(dt, globalX, globalY);

                    if (!particles[i].IsAlive)
                    {
                        numberOfActiveParticles--;
                        // Color timing resets so a reused slot starts its palette from the first
                        // entry.
                        particles[i].CurrentColorTime = 0;
                        particles[i].CurrentColorIndex = 0;
                        createParticle = ShouldCreateParticle(particlesEmittedThisFrame, particlesToEmitThisFrame);
                    }
                    else if (DisplayColorsInOrder && particles[i].CurrentColorTime > particles[i].ColorChangeRate &&
                        particles[i].CurrentColorIndex < Colors.Length - 1)
                    {
                        particles[i].CurrentColorIndex++;
                        particles[i].SetColor(Colors[particles[i].CurrentColorIndex]);
                        particles[i].CurrentColorTime = 0;
                    }
                }
                else
                {
                    createParticle = ShouldCreateParticle(particlesEmittedThisFrame, particlesToEmitThisFrame);
                }

                if (createParticle)
                {
                    // Slot i is dead here, so CreateParticle, searching from lastParticleIndex,
                    // reuses slot i itself.
                    lastParticleIndex = i;
                    particles[i] = CreateParticle();
                    particlesEmittedThisFrame++;
                    numberOfActiveParticles++;
                    totalParticlesEmitted++;
                }

            }
            #endregion

            if (RotateAmount > 0)
            {
                rotateAngle += RotateAmount;
                if (rotateAngle > MathHelper.TwoPi)
                {
                    rotateAngle = 0;
                }
            }
        }//end Update

        /// <summary>
        /// This method should be called once a frame to render all of the active particles.
        /// </summary>
        public void Draw()
        {
            if (numberOfActiveParticles > 0)
            {
                for (int i = 0; i < particles.GetLength(0); i++)
                {
                    if (particles[i].IsAlive)
                    {
                        particles[i].Draw(RotateAmount);
                    }
                }
            }
        }//end Draw

        private bool ShouldCreateParticle(int particlesEmitted, int particlesToEmitThisFrame)
        {
            // Emission is allowed while under this frame's quota and, when RunOnce is set, only
            // until totalParticlesEmitted reaches Capacity; with RunOnce false the lifetime total
            // is ignored.
            return (!this.RunOnce || this.totalParticlesEmitted < this.Capacity) && particlesEmitted < particlesToEmitThisFrame;
        }//end ShouldCreateParticle

        /// <summary>
        /// This method is used to specify which particle should be used next and to obtain
        /// an instance of that particle.
        /// </summary>
        /// <returns>A Particle ready to be intialized and set to alive.</returns>
        private Particle CreateParticle()
        {
            int i = this.lastParticleIndex;
            // Scans at most one full lap from lastParticleIndex, wrapping to 0 at the end, and
            // stops at the first dead slot. If every slot is alive, the index comes back to where
            // it started and that slot is reinitialized.
            for (int j = 0; j < particles.Length; j++)
            {
                if (!particles[i].IsAlive)
                {
                    break;
                }
                i++;
                if (i >= particles.Length)
                {
                    i = 0;
                }
            }
         
                particles[i].Initialize(true);
                // Remembering the chosen slot lets the next search start there.
                lastParticleIndex = i;
                return particles[i];
         
           
        }//end CreateParticle
        #endregion //Methods
    }//end Class
}//end Namespace
