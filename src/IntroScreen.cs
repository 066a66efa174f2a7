/*
 * A level intro screen shows a background, a continue button near the bottom and three text lines:
 * title, intro body and tip. Update stores the strings and recomputes the centred positions. Draw
 * paints both textures in one batch, ends it, then draws the texts through Text. GetBoundingBox
 * returns the continue button's rectangle in the same coordinates it is drawn at.
 * InitializeStaticMembers must run before construction, because the constructor hands the fonts to
 * Text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Minetix.Slink
{
    class IntroScreen
    {
        private string title = string.Empty;
        public string Title
        {
            get { return this.title; }
            // The setter upper-cases the value; a null value makes ToUpper throw
            // NullReferenceException. Intro behaves the same way.
            set { this.title = value.ToUpper(); }
        }

        private string intro = string.Empty;
        public string Intro
        {
            get { return this.intro; }
            set { this.intro = value.ToUpper(); }
        }

        /// <summary>
        /// Tints the continue button; it starts black.
        /// </summary>
        private Color contColor = Color.Black;
        public Color ContColor
        {
            get { return this.contColor; }
            set { this.contColor = value; }
        }

        private string Hint = string.Empty;

        static Texture2D Texture;
        static Texture2D ContTexture;
        static SpriteBatch SpriteBatch;
        static SpriteFont Font;
        static SpriteFont TitleFont;
        Text text;
        Text titleText;
        Text hint;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, SpriteFont font, SpriteFont titleFont, Texture2D contTexture)
        {
            IntroScreen.SpriteBatch = spriteBatch;
            IntroScreen.Texture = texture;
            IntroScreen.Font = font;
            IntroScreen.TitleFont = titleFont;
            IntroScreen.ContTexture = contTexture;
        }

        public IntroScreen()
        {
            this.titleText = new Text(TitleFont);
            this.text = new Text(Font);
            // The intro body stays at (55, 100) and is never centred.
            this.text.Position = new Vector2(55.0f, 100);
            this.hint = new Text(Font);
        }

        /// <summary>
        /// Title and Intro go through their upper-casing setters, but the tip keeps its case. The
        /// title is measured after upper-casing, so its centring matches the text as drawn.
        /// </summary>
        public void Update(string sTitle, string sIntro, string sHint)
        {
            this.Intro = sIntro;
            this.Title = sTitle;
            // The tip, with its "TIP: " prefix, and the upper-cased title are centred by the
            // widths of the lines as drawn.
            this.Hint = "TIP: " + sHint;
            this.titleText.Position = new Vector2((Constants.FIXED_DRAWING_WIDTH / 2.0f) - (TitleFont.MeasureString(this.Title).X / 2.0f), 20.0f);
            // The tip sits 200 above the bottom edge and the continue button 100 above it, both
            // centred horizontally.
            this.hint.Position = new Vector2((Constants.FIXED_DRAWING_WIDTH / 2.0f) - (Font.MeasureString(this.Hint).X / 2.0f), Constants.FIXED_DRAWING_HEIGHT - 200);
        }

        public void Draw()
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
            SpriteBatch.Draw(Texture, Vector2.Zero, Color.White);
            // Drawn at the same spot that GetBoundingBox reports, so hit tests match what is
            // shown.
            SpriteBatch.Draw(ContTexture, new Vector2((Constants.FIXED_DRAWING_WIDTH / 2.0f) - (ContTexture.Width / 2.0f), Constants.FIXED_DRAWING_HEIGHT - 100), this.ContColor);
            SpriteBatch.End();
            
            this.text.Draw(this.Intro, Color.WhiteSmoke);
            this.hint.Draw(this.Hint, Color.Orange);
            this.titleText.Draw(this.Title, Color.Yellow);
        }

        public Rectangle GetBoundingBox()
        {
            // The cast truncates the fractional half-width: a 101-wide button on an 800-wide area
            // gives 349.5, which becomes 349.
            return new Rectangle((int)((Constants.FIXED_DRAWING_WIDTH / 2.0f) - (ContTexture.Width / 2.0f)),
                                 Constants.FIXED_DRAWING_HEIGHT - 100,
                                 ContTexture.Width,
                                 ContTexture.Height);
        }
    }
}
