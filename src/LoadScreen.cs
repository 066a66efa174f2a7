/*
 * Shows the load-game panel with the single saved slot, and writes that slot to disk. SaveGame
 * builds a small XML record of the level and local time, passes it through
 * BMGLibrary.Utility.EncryptData and writes it out; LoadGame reverses this with DecryptData and
 * reads the LEVEL and DATETIME elements. The file is read on the first Draw rather than at
 * construction, and throughout the class a SaveLevel of 0 marks an empty slot. Draw builds the
 * displayed text, which GetLoadBoundingBox then measures for click testing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Minetix.Slink;

namespace Minetix.Slink
{
    class LoadScreen
    {
        /// <summary>
        /// In the Data folder beside the program; saving makes the folder if it does not exist, and
        /// loading failures are caught and treated as an empty slot.
        /// </summary>
        static readonly string FILENAME = Path.Combine(AppContext.BaseDirectory, "Data", "saves.dat");
        private static Texture2D ScreenTexture = null;
        private static SpriteBatch SpriteBatch = null;
        private static SpriteFont Font = null;

        private Color loadColor = Color.White;

        private bool dataLoaded;

        public int SaveLevel;
        private string SaveDateTime = String.Empty;
        private string SaveData = String.Empty;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D screenTexture, SpriteFont font)
        {
            LoadScreen.SpriteBatch = spriteBatch;
            LoadScreen.ScreenTexture = screenTexture;
            LoadScreen.Font = font;
        }

        public Color LoadColor
        {
            get { return this.loadColor; }
            set { this.loadColor = value; }
        }

        public bool DataLoaded
        {
            get { return this.dataLoaded; }
            set { this.dataLoaded = value; }
        }

        public void Draw()
        {
            // load last save data
            if(!this.DataLoaded)
            {
                this.LoadGame();
                // Set after LoadGame so the file is read only once; clearing DataLoaded makes the
                // next Draw read it again.
                this.DataLoaded = true;
            }

            // draw pause screen
            if (SlinkGame.IsFullScreen)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            }

            // Centred on the 1024 by 768 area and raised by 28: a 400 by 300 texture is drawn at
            // (312, 206).
            SpriteBatch.Draw(ScreenTexture, new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - ScreenTexture.Width / 2f,
                                                        (Constants.FIXED_DRAWING_HEIGHT / 2f - ScreenTexture.Height / 2f) - 28), null,
                                                         Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);

            if (this.SaveLevel.Equals(0))
            {
                this.SaveData = " - EMPTY -";   // flagget for empty in password portion
            }
            else
            {
                // Level 3 shows as CHAPTER 3 on one line and the saved time string on the next.
                this.SaveData = "CHAPTER " + SaveLevel.ToString() + "\r\n" + " - " + this.SaveDateTime;
            }

            SpriteBatch.DrawString(Font, SaveData, new Vector2(445,330), LoadColor);

            SpriteBatch.End();
        }

        // save the game to disk
        public void SaveGame(int CurrentLevel)
        {
            StringBuilder sb = new StringBuilder();
            // DateTime.Now.ToString() uses the current culture; LoadGame reads the time back only
            // as display text and never parses it.
            sb.AppendFormat("<SAVEDGAME><LEVEL>{0}</LEVEL><DATETIME>{1}</DATETIME></SAVEDGAME>", 
                             CurrentLevel, DateTime.Now.ToString());

            Directory.CreateDirectory(Path.GetDirectoryName(FILENAME));
            // WriteAllText replaces any earlier file, so only one save slot ever exists.
            File.WriteAllText(FILENAME, BMGLibrary.Utility.EncryptData(sb.ToString()), Encoding.UTF8);
        }

        // load the game from disk
        private void LoadGame()
        {
            // first, decrypt the save data
            try
            {
                string text = File.ReadAllText(FILENAME, Encoding.UTF8);

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, the document loads without fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(BMGLibrary.Utility.DecryptData(text));

                // If an element is missing, the [0] index returns null and InnerText throws, which
                // the catch below turns into an empty slot.
                this.SaveLevel = Convert.ToInt32(doc.GetElementsByTagName("LEVEL")[0].InnerText);
                this.SaveDateTime = doc.GetElementsByTagName("DATETIME")[0].InnerText;
            }
            catch
            {
                // Every failure ends here, whether a missing file, bad decryption, bad XML or a
                // non-number; SaveDateTime keeps its earlier value, which Draw ignores while
                // SaveLevel is 0.
                this.SaveLevel = 0;     // empty file, use this as a flag
            }
        }

        // used to test if the user has clicked on the LOAD GAME option. This beats messing with states.
        public Rectangle GetLoadBoundingBox()
        {
            if (!this.SaveLevel.Equals(0))
            {
                return new Rectangle(445, 330, (int)Font.MeasureString(this.SaveData).X, (int)Font.MeasureString(this.SaveData).Y);
            }

            // An empty slot returns a zero-size rectangle, which contains no point, so a click can
            // never select it.
            return new Rectangle();
        }
    }
}
