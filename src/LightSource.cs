#region File Description
///////////////////////////////////
//
// LightSource.cs
//
// Preforms all tasks concerning a light source. It 
// also keeps track of it's own position, range, color,
// rotation, and the change in it's axis.
//
///////////////////////////////////
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Minetix.Slink
{
    /// <summary>
    /// Summary description for LightSource.
    /// </summary>
    class LightSource
    {
        private Vector2 position;
        private float range;
        private Color color;
        private float rotation;
        private SpriteEffects axis;
        private bool isFlashlight;
        private Vector2 origin;
        private Texture2D lightTexture;
        private bool Flicker;
        private Random rnd;
        /// <summary>
        /// The Light Source X and Y coordinates
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// The light source's area of review
        /// </summary>
        public float Range
        {
            get { return range; }
            set { range = value; }
        }

        /// <summary>
        /// Color of the Light source
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Direction of the light source
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Sprite effects applied when the light is drawn
        /// </summary>
        public SpriteEffects Axis
        {
            get { return axis; }
            set { axis = value; }
        }

        public bool IsFlashlight
        {
            get { return isFlashlight; }
            set { isFlashlight = value; }
        }

        /// <summary>
        /// Center of the light source
        /// </summary>
        public Vector2 Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// Texture of the Light Source
        /// </summary>
        public Texture2D LightTexture
        {
            get { return lightTexture; }
            set { lightTexture = value; }
        }

        /// <summary>
        /// Defines the area of the texture that you wish to shine
        /// </summary>
        public Rectangle? SourceRect
        {
            get { return sourceRect; }
            set { sourceRect = value; }
        }
        private Rectangle? sourceRect = null;

      
        /// <summary>
        /// Initializes the Light Source with the texture, color, the range(how far it can see),
        /// light's X-Y coordinates and whether it flickers
        /// </summary>
        public LightSource(Texture2D texture, Color color, float range, Vector2 position, bool flicker)
        {
            LightTexture = texture;
            this.color = color;
            this.range = range;
            this.position = position;
            // Integer division, so an odd-sized texture puts the origin half a pixel up and left
            // of its true centre. A null texture throws here.
            this.origin = new Vector2(LightTexture.Width / 2, LightTexture.Height / 2);

            this.Flicker = flicker;

            // Each light gets its own generator. On .NET Framework, lights made within the same
            // clock tick share a seed and flicker in step.
            rnd = new Random();
        }

        /// <summary>
        /// Draws the light and flickers it.
        /// If the light is a flashlight it is drawn half as tall,
        /// and it is rotated to show where the light source is shining.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, int globalX, int globalY)
        {
            Color drawColor = color;

            // Each Draw call has a one-in-two chance of drawing fully transparent. The flicker
            // rate therefore follows the frame rate, not time.
            if (Flicker == true)
            {
                int drawOrNot = rnd.Next(0, 2);
                if (drawOrNot.Equals(0))
                    drawColor = new Color(255, 255, 255, 0);
            }

            // Maps half the texture width onto Range, so the drawn radius equals Range. For
            // example, a 256-wide texture with Range 125 gives a scale of 125 / 128 ≈ 0.98.
            float scale = Range / (LightTexture.Width / 2f);
            Vector2 widthHeight = new Vector2(scale, scale);
            // Flashlights are squashed to half height, giving a narrower beam along the rotation
            // axis.
            if (IsFlashlight)
                widthHeight = new Vector2(scale, scale / 2);

            spriteBatch.Draw(LightTexture,
                       new Vector2(this.position.X + globalX, this.position.Y + globalY),
                       SourceRect, drawColor,
                       Rotation,
                       Origin,
                       widthHeight,
                       Axis,
                       1.0f);
        }


    }
}
