/*
 * Represents a placed room object whose kind fixes its texture, passability and shadow, plus a
 * light for exit signs. InitializeStaticMembers must run before any object is built, because the
 * constructor copies one of the shared textures into the instance. Each frame, Update records the
 * global scroll offset and, for shadow-casting kinds, aims the shadow at the nearest light in the
 * parent room or at the player's flashlight. Draw then renders the shadow and the sprite with
 * those offsets. GetBoundingSphere gives a per-kind circle around the object in room coordinates,
 * without the offsets.
 */
#region Libraries

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Minetix.Slink
{
    internal class GameObject
    {
        #region Fields
        #region Static Members

        private static SpriteBatch SpriteBatch;

        private static Texture2D Pillar;
        private static Texture2D Display;
        private static Texture2D Plant;
        private static Texture2D Alarm;
        private static Texture2D Desk;
        private static Texture2D Chair;
        private static Texture2D FileCabinet;
        private static Texture2D ExitSign;
        private static Texture2D SmallRug;
        private static Texture2D LargeRug;
        private static Texture2D Painting;
        private static Texture2D Sign;
        private static Texture2D Sign2;
        private static Texture2D VelvetRope;
        private static Texture2D Decal;
        private static Texture2D Warning;
        private static Texture2D StaticWindow;
        private static Texture2D Tapestry;

        #endregion

        #region Instance Members

        /// <summary>
        /// Chosen in the constructor from the static textures; Draw and GetBoundingSphere read its
        /// width and height for origins, shadow placement and radius.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// Only the exit sign creates one in the constructor; other kinds leave it null unless it
        /// is set through Light.
        /// </summary>
        private LightSource light;

        /// <summary>
        /// False by default; the constructor sets it for exit signs, rugs, paintings, tapestries,
        /// signs, decals, warnings and static windows.
        /// </summary>
        private bool isPassable;

        private Vector2 position = Vector2.Zero;
        /// <summary>
        /// Vertical stretch of the shadow sprite; it stays 1 until GenerateShadow finds a light,
        /// then lies between 1.5 and 3.
        /// </summary>
        private Vector2 shadowScale = new Vector2(1, 1);

        public Constants.Orientation Orientation;

        /// <summary>
        /// Set only for pillars and displays; it gates both the shadow recomputation in Update and
        /// the shadow drawing in Draw.
        /// </summary>
        private bool HasShadow;
        /// <summary>
        /// In radians; it keeps its last value when no light is found or the angle is NaN.
        /// </summary>
        private float shadowRotation;

		private Room ParentRoom;

        /// <summary>
        /// Screen offset from the last Update, added to Position only when drawing.
        /// </summary>
        private int globalX;
        private int globalY;
        public Constants.ObjectTypes Type;
        #endregion
        #endregion
        #region Properties

        #endregion
        #region Constructors and Initializers

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D pillar, Texture2D display, 
            Texture2D plant, Texture2D alarm, Texture2D desk, Texture2D chair, Texture2D fileCabinet, Texture2D exitSign,
            Texture2D smallRug, Texture2D largeRug, Texture2D painting, Texture2D sign, Texture2D velvetRope, Texture2D decal,
            Texture2D sign2, Texture2D warning, Texture2D staticWindow, Texture2D tapestry)
        {
            SpriteBatch = spriteBatch;
            Pillar = pillar;
            Display = display;
            Plant = plant;
            Alarm = alarm;
            Desk = desk;
            Chair = chair;
            FileCabinet = fileCabinet;
            ExitSign = exitSign;
            SmallRug = smallRug;
            LargeRug = largeRug;
            Painting = painting;
            Sign = sign;
            VelvetRope = velvetRope;
            Decal = decal;
            Sign2 = sign2;
            Warning = warning;
            StaticWindow = staticWindow;
            Tapestry = tapestry;
        }

        /// <summary>
        /// Kinds are tested in order, and the first match sets the texture and, where needed, the
        /// shadow flag, passability or light.
        /// </summary>
        public GameObject(Constants.Orientation orientation, Vector2 position, Constants.ObjectTypes type, 
            Room parentRoom, Texture2D lightTexture)
        {
            Type = type;
            Orientation = orientation;
            Position = position;
            ParentRoom = parentRoom;

            if (type.Equals(Constants.ObjectTypes.PILLAR))
            {
                texture = Pillar;
                HasShadow = true;
            }
            else if (type.Equals(Constants.ObjectTypes.DISPLAY))
            {
                texture = Display;
                HasShadow = true;
            }
            else if (type.Equals(Constants.ObjectTypes.PLANT))
            {
                texture = Plant;
            }
            else if (type.Equals(Constants.ObjectTypes.DESK))
            {
                texture = Desk;
            }
            else if (type.Equals(Constants.ObjectTypes.CHAIR))
            {
                texture = Chair;
            }
            else if (type.Equals(Constants.ObjectTypes.FILE_CABINET))
            {
                texture = FileCabinet;
            }
            else if (type.Equals(Constants.ObjectTypes.EXIT_SIGN))
            {
                texture = ExitSign;
                // The light is placed at the sign's position with its origin at the bottom-left of
                // the light texture, matching how Draw anchors non-flipped sprites; half the light
                // texture's width is passed as the third argument.
                light = new LightSource(lightTexture, Color.White, lightTexture.Width / 2f,
                    Position, false);
                light.Origin = new Vector2(0, lightTexture.Height);
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.SMALL_RUG))
            {
                texture = SmallRug;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.LARGE_RUG))
            {
                texture = LargeRug;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.PAINTING))
            {
                texture = Painting;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.TAPESTRY))
            {
                texture = Tapestry;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.SIGN))
            {
                texture = Sign;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.VELVET_ROPE))
            {
                texture = VelvetRope;
            }
            else if (type.Equals(Constants.ObjectTypes.DECAL))
            {
                texture = Decal;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.SIGN_2))
            {
                texture = Sign2;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.WARNING))
            {
                texture = Warning;
                isPassable = true;
            }
            else if (type.Equals(Constants.ObjectTypes.STATIC_WINDOW))
            {
                texture = StaticWindow;
                isPassable = true;
            }
        }
        #endregion
        #region Methods

        #region Accessor Methods

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public LightSource Light
        {
            get { return light; }
            set { light = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool IsPassable
        {
            get { return isPassable; }
            set { isPassable = value; }
        }
        #endregion
        #region Other Methods

        /// <summary>
        /// Must run before Draw each frame, since Draw uses the offsets and shadow values stored
        /// here.
        /// </summary>
        public void Update(int globalX, int globalY, Player player)
        {
            this.globalX = globalX;
            this.globalY = globalY;

            if(HasShadow)
            {
                GenerateShadow(ParentRoom, player);
            }
        }

        /// <summary>
        /// Begins and ends its own sprite batch, so it must not be called while the shared batch is
        /// already begun, and each object costs one batch.
        /// </summary>
        public void Draw()
        {
            SpriteEffects effects = SpriteEffects.None;
            Color color = Color.White;
            Vector2 origin = new Vector2(0, Texture.Height);


            // NE and SW use the mirrored sprite centred on Position; other orientations anchor the
            // sprite's bottom-left corner at Position.
            if (Orientation.Equals(Constants.Orientation.NE) || Orientation.Equals(Constants.Orientation.SW))
            {
                effects = SpriteEffects.FlipHorizontally;
                origin = new Vector2(Texture.Width / 2f, Texture.Height / 2f);
            }

            // In full screen, the batch applies SlinkGame.matrix to every draw.
            if (SlinkGame.IsFullScreen)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            }

            // The shadow is drawn before the sprite. Deferred mode keeps call order, so the shadow
            // lies under the object and its layer depth of 1 has no effect.
            if (HasShadow)
            {
                Rectangle? shadowSourceRectangle = null;
                // Texture.Width / 2 is integer division here, so a width of 45 gives 22, unlike
                // the float halves used elsewhere.
                Vector2 shadowOrigin = new Vector2(Texture.Width / 2, Texture.Height / 2f);
                Vector2 shadowPosition = new Vector2(Position.X + (Texture.Width / 2f) + globalX, Position.Y - (Texture.Width / 2f) + 5 + globalY);
                if (Type.Equals(Constants.ObjectTypes.PILLAR))
                {
                    // Pillars cast only a 68-pixel-tall band of the texture, starting 35 pixels
                    // down; the position on the next line equals the default.
                    shadowSourceRectangle = new Rectangle(0, 35, Texture.Width, 68);
                    shadowPosition = new Vector2(Position.X + (Texture.Width / 2f) + globalX, Position.Y - (Texture.Width / 2f) + globalY + 5);
                }

                // The shadow is the sprite flipped vertically and tinted with SHADOW_COLOR, then
                // rotated and stretched about its centre by GenerateShadow's values.
                SpriteBatch.Draw(Texture, shadowPosition, shadowSourceRectangle, Constants.SHADOW_COLOR,
                shadowRotation, shadowOrigin, shadowScale, SpriteEffects.FlipVertically, 1f);
            }

            if (Type.Equals(Constants.ObjectTypes.PILLAR) || Type.Equals(Constants.ObjectTypes.DISPLAY))
            {
                // Alpha 150 of 255 makes pillars and displays partly see-through; NonPremultiplied
                // blending uses this alpha directly.
                color = new Color(255, 255, 255, 150);
            }

            SpriteBatch.Draw(Texture, new Vector2(Position.X + globalX, Position.Y + globalY), null, color, 0, origin, 1, effects, 0f);

            SpriteBatch.End();
        }
        #endregion

        /// <summary>
        /// Finds the nearest room light and uses the flashlight instead if it is closer and in
        /// range. It then turns the shadow toward that light and sets the shadow's length from the
        /// distance.
        /// </summary>
        private void GenerateShadow(Room room, Player player)
        {
            // distance holds a real distance while candidates are squared, so the test squares it.
            // float.MaxValue squared becomes positive infinity, so the first light is always
            // taken.
            float distance = float.MaxValue;
            LightSource closestLight = null;

            for (int i = 0; i < room.Lights.Count; i++)
            {
                float lightDistance = Vector2.DistanceSquared(position, room.Lights[i].Position);
                if (lightDistance < distance * distance)
                {
                    distance = (float)Math.Sqrt(lightDistance);
                    closestLight = room.Lights[i];
                }
            }

            // The flashlight wins only if it is nearer than every room light and within its Range,
            // both checked on squared values.
            float flashlightDistance = Vector2.DistanceSquared(position, player.Flashlight.Position);
            if (flashlightDistance < distance * distance && flashlightDistance <= player.Flashlight.Range * player.Flashlight.Range)
            {
                distance = (float)Math.Sqrt(flashlightDistance);
                closestLight = player.Flashlight;
            }

            // With no room lights and the flashlight out of range, rotation and scale keep their
            // previous values.
            if (closestLight != null)
            {
                // Angle from the object to the light; subtracting π/2 turns the sprite's local
                // downward axis toward the light.
                float rotation = (float)Math.Atan2(closestLight.Position.Y - Position.Y, closestLight.Position.X - Position.X);
                if (!float.IsNaN(rotation))
                {
                    shadowRotation = rotation - (float)Math.PI / 2;
                }
                // The stretch is the distance divided by texture height, then clamped. With a
                // height of 100, a light 200 away gives 2, one 50 away gives 1.5 and one 500 away
                // gives 3.
                shadowScale = new Vector2(1, MathHelper.Clamp(distance / Texture.Height, 1.5f, 3f));
            }
        }

        /// <summary>
        /// Returns a circle with z of 0, so only X and Y matter. By default it centres on Position
        /// with half the larger texture side as radius, so a 40 by 60 texture gives 30. The kinds
        /// below move the centre, and some reset the radius to half the width.
        /// </summary>
        public BoundingSphere GetBoundingSphere()
        {
            Vector3 center = new Vector3(position, 0);
            float radius = Texture.Width / 2f;

            if (Texture.Height > Texture.Width)
            {
                radius = Texture.Height / 2f;
            }

            // Pillars use half the width as radius and a centre 30 pixels above Position, whatever
            // their height.
            if (Type.Equals(Constants.ObjectTypes.PILLAR))
            {
                radius = Texture.Width / 2f;
                center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y - 30), 0);
            }
            else if (Type.Equals(Constants.ObjectTypes.DESK))
            {
                // NW and SE sprites are drawn from their bottom-left corner, so (X + W/2, Y − H/2)
                // is the middle of the drawn image. NE and SW use centres near Position, because
                // Draw centres those sprites there.
                if (Orientation.Equals(Constants.Orientation.NW) || Orientation.Equals(Constants.Orientation.SE))
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y - Texture.Height / 2f), 0);
                }
                else
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y), 0);
                }
            }
            else if (Type.Equals(Constants.ObjectTypes.VELVET_ROPE))
            {
                if (Orientation.Equals(Constants.Orientation.NW) || Orientation.Equals(Constants.Orientation.SE))
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y - Texture.Height / 2f), 0);
                }
                else
                {
                    center = new Vector3(new Vector2(Position.X, Position.Y), 0);
                }
            }
            else if (Type.Equals(Constants.ObjectTypes.PLANT))
            {
                radius = Texture.Width / 2f;

                if (Orientation.Equals(Constants.Orientation.NW) || Orientation.Equals(Constants.Orientation.SE))
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y - 20), 0);
                }
                else
                {
                    center = new Vector3(new Vector2(Position.X, Position.Y + Texture.Height / 2f - 20), 0);
                }
            }
            else if (Type.Equals(Constants.ObjectTypes.DISPLAY))
            {
                radius = Texture.Width / 2f;

                if (Orientation.Equals(Constants.Orientation.NW) || Orientation.Equals(Constants.Orientation.SE))
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y + Texture.Height), 0);
                }
                else
                {
                    center = new Vector3(new Vector2(Position.X, Position.Y + Texture.Height / 2f - 20), 0);
                }
            }
            else if (Type.Equals(Constants.ObjectTypes.CHAIR))
            {
                if (Orientation.Equals(Constants.Orientation.NW) || Orientation.Equals(Constants.Orientation.SE))
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y - Texture.Height / 2f), 0);
                }
                else
                {
                    center = new Vector3(new Vector2(Position.X, Position.Y - Texture.Height / 2f), 0);
                }
            }
            else if (Type.Equals(Constants.ObjectTypes.FILE_CABINET))
            {
                // File cabinets facing NE or SW keep the default centre and radius.
                if (Orientation.Equals(Constants.Orientation.NW) || Orientation.Equals(Constants.Orientation.SE))
                {
                    center = new Vector3(new Vector2(Position.X + Texture.Width / 2f, Position.Y - Texture.Height / 2f), 0);
                }
            }

            return new BoundingSphere(center, radius);
        }
        #endregion
    }
}
