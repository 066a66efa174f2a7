/*
 * Draws the in-game interface: a ring of six action icons that follows the player, a highlight on
 * the chosen action, the HUD with its running-state strip and four on-screen buttons, the
 * objective polaroid, the floor and room banner, and centred messages. The textures, the shared
 * SpriteBatch and two fonts are static and are set once by InitializeStaticMembers, which must run
 * before any instance is built because the constructor reads StencilFont. Update stores an offset
 * that SetActiveIconPosition, Draw and the per-icon bounding-box getters all add to the player
 * position, so it should be called before them each frame. The getters rebuild the same rectangles
 * the draw methods paint, so input can be hit-tested against what is on screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Minetix.Slink
{
    /// <summary>
    /// Each draw method opens and closes its own SpriteBatch pass in Deferred mode, so sprites
    /// appear in the order they are submitted and later calls paint over earlier ones.
    /// </summary>
    class PlayerInterface
    {
        static Texture2D Texture, PolaroidTexture, PaperclipTexture, HUDTexture, LevelTexture, 
            StateTexture, ListenTexture, JoystickTexture, ControlsTexture, SettingsTexture,
            AbortTexture, NonTheftTexture, SidebarTexture, BottombarTexture, LoadTexture;
        static SpriteBatch SpriteBatch;
        static SpriteFont StencilFont, ObjectiveFont;
        /// <summary>
        /// Icons are 64-pixel square cells laid side by side in one row of Texture, so column n
        /// starts at x = n * ICON_SIZE.
        /// </summary>
        private const int ICON_SIZE = 64;
        Color ICON_COLOR = Color.White;
        /// <summary>
        /// Every icon is drawn at 0.75 scale, so it covers 48 by 48 pixels, and that 48 sets all
        /// ring offsets and hit-box sizes.
        /// </summary>
        float ICON_SCALE = 0.75f;

        Vector2 position = Vector2.Zero;
        Color joystickColor = Color.White, loadColor = Color.White, 
            settingsColor = Color.White, abortColor = Color.White;

        /// <summary>
        /// Vector2.Zero means no action is highlighted, and DrawIcons skips the highlight while it
        /// holds that value.
        /// </summary>
        Vector2 activeIconPosition = Vector2.Zero;
        /// <summary>
        /// Scratch field that every Get...BoundingBox call overwrites; Rectangle is a struct
        /// returned by value, so rectangles callers already hold do not change.
        /// </summary>
        Rectangle boundingBox;
        /// <summary>
        /// Offset added to every player-relative icon position and hit box; only Update sets it.
        /// </summary>
        int globalX, globalY;

        /// <summary>
        /// Location and State use Font, SubLocation uses SubFont and SprayCount uses the static
        /// StencilFont; DrawText and DrawLocation measure with the matching font so their centring
        /// fits the Text that draws it.
        /// </summary>
        Text Location, SubLocation, SprayCount, State;
        SpriteFont Font, SubFont;

        public static void InitializeStaticMembers(SpriteBatch spriteBatch, Texture2D texture, Texture2D polaroidTexture, Texture2D paperclipTexture,
            Texture2D hudTexture, Texture2D levelTexture, Texture2D stateTexture, Texture2D listenTexture, Texture2D joystickTexture,
            Texture2D controlsTexture, Texture2D settingsTexture, SpriteFont stencilFont, SpriteFont objectiveFont, Texture2D nonTheftTexture,
            Texture2D abortTexture, Texture2D sidebarTexture, Texture2D bottombarTexture, Texture2D loadTexture)
        {
            SpriteBatch = spriteBatch;
            Texture = texture;
            PolaroidTexture = polaroidTexture;
            PaperclipTexture = paperclipTexture;
            HUDTexture = hudTexture;
            LevelTexture = levelTexture;
            StateTexture = stateTexture;
            StencilFont = stencilFont;
            ListenTexture = listenTexture;
            JoystickTexture = joystickTexture;
            ControlsTexture = controlsTexture;
            SettingsTexture = settingsTexture;
            ObjectiveFont = objectiveFont;
            NonTheftTexture = nonTheftTexture;
            AbortTexture = abortTexture;
            SidebarTexture = sidebarTexture;
            BottombarTexture = bottombarTexture;
            LoadTexture = loadTexture;
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Color JoystickColor
        {
            get { return joystickColor; }
            set { joystickColor = value; }
        }

        public Color LoadColor
        {
            get { return loadColor; }
            set { loadColor = value; }
        }

        public Color SettingsColor
        {
            get { return settingsColor; }
            set { settingsColor = value; }
        }

        public Color AbortColor
        {
            get { return abortColor; }
            set { abortColor = value; }
        }


        public PlayerInterface(SpriteFont font, SpriteFont subFont, GraphicsDevice graphics)
        {
            Font = font;
            SubFont = subFont;
            Location = new Text(font);
            SubLocation = new Text(subFont);
            State = new Text(font);
            // StencilFont is static and still null until InitializeStaticMembers has been called,
            // so the order of setup matters here.
            SprayCount = new Text(StencilFont);
        }

        public void Update(int x, int y)
        {
            globalX = x;
            globalY = y;
        }

        /// <summary>
        /// Places the highlight with the same offsets Draw hands to DrawIcons, so it lands exactly
        /// on one icon. With a 48-pixel icon these are FLASHLIGHT (-48, +20), RUN (0, +20), DISARM
        /// (+48, 0), PICKLOCK (-96, 0), STEAL on the action slot (-96, -48) and SPRAY (+48, -48).
        /// Each is relative to the player position plus globalX and globalY.
        /// </summary>
        public void SetActiveIconPosition(Player player, Constants.PlayerActions action)
        {
            float iconSize = ICON_SIZE * ICON_SCALE;

            // Reset first so an action with no case below hides the highlight instead of leaving
            // it on the previous icon.
            activeIconPosition = Vector2.Zero;

            switch (action)
            {
                case Constants.PlayerActions.FLASHLIGHT:
                    activeIconPosition = new Vector2(player.Position.X - iconSize + globalX, player.Position.Y + 20f + globalY);
                    break;
                case Constants.PlayerActions.RUN:
                    activeIconPosition = new Vector2(player.Position.X + globalX, player.Position.Y + 20f + globalY);
                    break;
                case Constants.PlayerActions.DISARM:
                    activeIconPosition = new Vector2(player.Position.X + ICON_SIZE * ICON_SCALE + globalX, player.Position.Y + globalY);
                    break;
                case Constants.PlayerActions.PICKLOCK:
                    activeIconPosition = new Vector2(player.Position.X - 2f * (ICON_SIZE * ICON_SCALE) + globalX, player.Position.Y + globalY);
                    break;
                case Constants.PlayerActions.STEAL:
                    activeIconPosition = new Vector2(player.Position.X - 2f * (ICON_SIZE * ICON_SCALE) + globalX,
                        player.Position.Y - ICON_SIZE * ICON_SCALE + globalY);
                    break;
                case Constants.PlayerActions.SPRAY:
                    activeIconPosition = new Vector2(player.Position.X + ICON_SIZE * ICON_SCALE + globalX,
                        player.Position.Y - ICON_SIZE * ICON_SCALE + globalY);
                    break;
            }
        }

        private void DrawPillarBox()
        {
            // Bars are drawn only when the game is both full screen and widescreen; otherwise the
            // method draws nothing.
            if (SlinkGame.IsFullScreen && SlinkGame.IsWideScreen)
            {
                // No transform matrix is passed here, so the bars are placed directly in the
                // widescreen fixed drawing size.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                SpriteBatch.Draw(SidebarTexture, new Vector2(0, 0),
                            null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                // The right bar's x is the screen width minus the bar width, so its right edge
                // meets the right screen edge.
                SpriteBatch.Draw(SidebarTexture, new Vector2(Constants.FIXED_DRAWING_WIDESCREEN_WIDTH - SidebarTexture.Width, 0),
                            null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                // The bottom bar starts where the left bar ends and sits flush with the bottom
                // edge.
                SpriteBatch.Draw(BottombarTexture, new Vector2(SidebarTexture.Width, Constants.FIXED_DRAWING_WIDESCREEN_HEIGHT - BottombarTexture.Height),
                            null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                SpriteBatch.End();
            }
        }

        public void Draw(Player player)
        {
            float iconSize = ICON_SIZE * ICON_SCALE;

            // In full screen the batch uses SlinkGame.matrix as its transform, so the coordinates
            // below are in the fixed drawing space; windowed draws use them untransformed. The
            // same choice repeats in every draw method.
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            // Arguments follow DrawIcons' parameter order: action, lockpick, flashlight, run,
            // disarm, spray. With iconSize 48, action (-96) and spray (+48) sit on the row at Y
            // -48. Lockpick (-96) and disarm (+48) sit at Y 0, and flashlight (-48) and run (0)
            // sit 20 pixels lower.
            DrawIcons(new Vector2(player.Position.X - 2f * iconSize + globalX, player.Position.Y - iconSize + globalY),
                new Vector2(player.Position.X - 2f * iconSize + globalX, player.Position.Y + globalY),
                new Vector2(player.Position.X - iconSize + globalX, player.Position.Y + 20f + globalY),
                new Vector2(player.Position.X + globalX, player.Position.Y + 20f + globalY),
                new Vector2(player.Position.X + iconSize + globalX, player.Position.Y + globalY),
                new Vector2(player.Position.X + iconSize + globalX, player.Position.Y - iconSize + globalY));
            SpriteBatch.End();

            // The spray icon spans +48 to +96 in X, so the count starts just past its right edge.
            // It is 10 pixels below that icon's top: -48 + 10 = -38.
            SprayCount.Position = new Vector2(player.Position.X + 2f * iconSize + globalX, player.Position.Y - iconSize + 10f + globalY);
            // Yellow at alpha 190 of 255, which the non-premultiplied blend shows as partly
            // transparent.
            SprayCount.Draw(" x " + player.SprayCount.ToString(), new Color((byte)255, (byte)255, (byte)0, (byte)190));
        }

        public void DrawHUD(Player player)
        {
            // The bars are drawn in their own pass first, so the HUD sprites below paint over
            // them.
            DrawPillarBox();
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            // DRAW HUD
            SpriteBatch.Draw(HUDTexture, new Vector2(10, 10),
                            null, new Color((byte)255, (byte)255, (byte)255, (byte)128), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            // StateTexture holds two equal halves side by side: the left half is used when not
            // running, the right half when running. For example, a 200-pixel-wide texture gives a
            // source x of 0 or 100 and a width of 100.
            int state = 0;
            if (player.IsRunning)
                state = StateTexture.Width / 2;
            // The y of -8 places the strip 8 pixels above the top edge, so that part of the source
            // falls off screen.
            SpriteBatch.Draw(StateTexture, new Vector2(10, -8),
                            new Rectangle(state, 0, StateTexture.Width / 2, StateTexture.Height), new Color((byte)255, (byte)255, (byte)255, (byte)200),
                            0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            // DRAW Joystick
            SpriteBatch.Draw(JoystickTexture,
                new Vector2(Constants.FIXED_DRAWING_WIDTH - 100f, Constants.FIXED_DRAWING_HEIGHT - 175), null, JoystickColor);

            // DRAW Settings
            SpriteBatch.Draw(SettingsTexture,
                new Vector2(Constants.FIXED_DRAWING_WIDTH - 100f, Constants.FIXED_DRAWING_HEIGHT - 100), null, SettingsColor);

            // DRAW Load
            SpriteBatch.Draw(LoadTexture,
                new Vector2(25, Constants.FIXED_DRAWING_HEIGHT - 175), null, LoadColor);

            // DRAW Abort
            SpriteBatch.Draw(AbortTexture,
                new Vector2(25, Constants.FIXED_DRAWING_HEIGHT - 100), null, AbortColor);

            SpriteBatch.End();
        }

        public void DrawControls()
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            // Centres the controls image on both axes, at half the drawing size minus half the
            // texture size.
            SpriteBatch.Draw(ControlsTexture, new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - ControlsTexture.Width / 2f, 
                Constants.FIXED_DRAWING_HEIGHT / 2f - ControlsTexture.Height / 2f),
                null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.End();
        }


        public void DrawText(string text)
        {
            // Centres the text horizontally by subtracting half its measured width from the screen
            // centre; a 200-pixel-wide string starts 100 pixels left of centre. The text sits 20
            // pixels above the vertical centre.
            State.Position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - Font.MeasureString(text).X / 2f, Constants.FIXED_DRAWING_HEIGHT / 2f - 20f);
            State.Draw(text, Color.OrangeRed);
        }

        private void DrawLevelHUD()
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            // The banner is centred at the top, 3 pixels down, at alpha 128 of 255, so it is about
            // half transparent.
            SpriteBatch.Draw(LevelTexture, new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - LevelTexture.Width / 2f, 3f),
                null, new Color((byte)255, (byte)255, (byte)255, (byte)128), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.End();
        }

        public void DrawListen()
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            // Fixed position in drawing space, not tied to the player or to globalX/globalY.
            SpriteBatch.Draw(ListenTexture, new Vector2(108f, 45f),
                null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.End();
        }

        public void DrawObjective(Objective objective)
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
            
            // The polaroid, the non-theft picture and the text all share the same -5 degree tilt.
            // Their positions step 2 and then 4 pixels per layer so they stay stacked on the photo.
            SpriteBatch.Draw(PolaroidTexture, new Vector2(850f, 20f),
                null, new Color((byte)255, (byte)255, (byte)255, (byte)200), MathHelper.ToRadians(-5f), Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            // The batch ends here so objective.DrawObjective can do its own drawing over the
            // polaroid. The paperclip then goes on in a new pass above both.
            SpriteBatch.End();
            objective.DrawObjective();

            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            // The paperclip is untilted and 8 pixels higher than the polaroid, so it overlaps the
            // photo's top edge.
            SpriteBatch.Draw(PaperclipTexture, new Vector2(850f, 12f),
                null, new Color((byte)255, (byte)255, (byte)255, (byte)200), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.End();
        }

        /// <summary>
        /// Same polaroid and paperclip as DrawObjective, but the middle layer is a fixed picture
        /// plus the given text, so one batch covers all four layers in order.
        /// </summary>
        public void DrawNonTheftObjective(string objectiveText)
        {
            if (SlinkGame.IsFullScreen)
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, SlinkGame.matrix);
            else
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

            SpriteBatch.Draw(PolaroidTexture, new Vector2(850f, 20f),
                null, new Color((byte)255, (byte)255, (byte)255, (byte)200), MathHelper.ToRadians(-5f), Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.Draw(NonTheftTexture, new Vector2(852f, 22f),
                null, Color.White, MathHelper.ToRadians(-5f), Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            // The text uses the same rotation as the photo, so it tilts with it.
            SpriteBatch.DrawString(ObjectiveFont, objectiveText, new Vector2(856f, 26f),
                Color.DarkRed, MathHelper.ToRadians(-5f), Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.Draw(PaperclipTexture, new Vector2(850f, 12f),
                null, new Color((byte)255, (byte)255, (byte)255, (byte)200), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            SpriteBatch.End();
        }

        /// <summary>
        /// The level banner is drawn first so the floor and room names paint over it.
        /// </summary>
        public void DrawLocation(string floor, string room)
        {
            DrawLevelHUD();

            // Centred like DrawText, but measured with Font for the floor at y 38. The room below
            // is measured with SubFont at y 70.
            Location.Position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - Font.MeasureString(floor).X / 2f, 38f);
            Location.Draw(floor, Color.Gold);

            SubLocation.Position = new Vector2(Constants.FIXED_DRAWING_WIDTH / 2f - SubFont.MeasureString(room).X / 2f, 70f);
            SubLocation.Draw(room, Color.WhiteSmoke);
        }

        /// <summary>
        /// Draws the six action icons from one sprite sheet, each a 64-pixel cell scaled to
        /// ICON_SCALE, and then the highlight cell if one is set.
        /// </summary>
        private void DrawIcons(Vector2 actionPosition, Vector2 lockpickPosition, Vector2 flashlightPosition, Vector2 runPosition, 
            Vector2 disarmPosition, Vector2 sprayPosition)
        {
            // Source columns: 0 spray, 1 flashlight, 2 lockpick, 3 run, 4 action, 5 disarm, 6
            // highlight.
            SpriteBatch.Draw(Texture, flashlightPosition, new Rectangle(ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                ICON_COLOR, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, runPosition, new Rectangle(3 * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                ICON_COLOR, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, disarmPosition, new Rectangle(5 * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                ICON_COLOR, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, lockpickPosition, new Rectangle(2 * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                ICON_COLOR, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, actionPosition, new Rectangle(4 * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                ICON_COLOR, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);
            SpriteBatch.Draw(Texture, sprayPosition, new Rectangle(0 * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                ICON_COLOR, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);

            // The highlight is drawn last so it overlays whichever icon it matches.
            if (!activeIconPosition.Equals(Vector2.Zero))
                SpriteBatch.Draw(Texture, activeIconPosition, new Rectangle(6 * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE),
                    Color.White, 0.0f, Vector2.Zero, ICON_SCALE, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Each button box uses the same position its sprite has in DrawHUD and the texture's full
        /// size. If a position in DrawHUD changes, the matching getter has to change with it.
        /// </summary>
        public Rectangle GetJoystickBoundingBox()
        {
            boundingBox = new Rectangle(Constants.FIXED_DRAWING_WIDTH - 100, Constants.FIXED_DRAWING_HEIGHT - 175,
                JoystickTexture.Width, JoystickTexture.Height);

            return boundingBox;
        }

        public Rectangle GetSettingsBoundingBox()
        {
            boundingBox = new Rectangle(Constants.FIXED_DRAWING_WIDTH - 100, Constants.FIXED_DRAWING_HEIGHT - 100,
                SettingsTexture.Width, SettingsTexture.Height);

            return boundingBox;
        }

        public Rectangle GetAbortBoundingBox()
        {
            boundingBox = new Rectangle(25, Constants.FIXED_DRAWING_HEIGHT - 100,
                AbortTexture.Width, AbortTexture.Height);

            return boundingBox;
        }

        public Rectangle GetLoadBoundingBox()
        {
            boundingBox = new Rectangle(25, Constants.FIXED_DRAWING_HEIGHT - 175,
                LoadTexture.Width, LoadTexture.Height);

            return boundingBox;
        }

        /// <summary>
        /// Matches the action slot in Draw: (-96, -48) from the player plus the offset, 48 pixels
        /// square. The int casts truncate, so a player at X 100.7 with globalX 10 gets a left edge
        /// of 14, not 14.7.
        /// </summary>
        public Rectangle GetActionBoundingBox(Player player)
        {
            boundingBox = new Rectangle((int)(player.Position.X - 2 * (ICON_SIZE * ICON_SCALE) + (globalX)),
                (int)(player.Position.Y - ICON_SIZE * ICON_SCALE + (globalY)),
                (int)(ICON_SIZE * ICON_SCALE), (int)(ICON_SIZE * ICON_SCALE));

            return boundingBox;
        }

        /// <summary>
        /// Matches the run icon at (0, +20) from the player plus the offset.
        /// </summary>
        public Rectangle GetRunBoundingBox(Player player)
        {
            boundingBox = new Rectangle((int)(player.Position.X + (globalX)),
                (int)(player.Position.Y + 20f + (globalY)),
                (int)(ICON_SIZE * ICON_SCALE), (int)(ICON_SIZE * ICON_SCALE));

            return boundingBox;
        }

        /// <summary>
        /// Matches the flashlight icon at (-48, +20), directly left of run.
        /// </summary>
        public Rectangle GetFlashLightBoundingBox(Player player)
        {
            boundingBox = new Rectangle((int)(player.Position.X - (ICON_SIZE * ICON_SCALE) + (globalX)),
                (int)(player.Position.Y + 20f + (globalY)),
                (int)(ICON_SIZE * ICON_SCALE), (int)(ICON_SIZE * ICON_SCALE));

            return boundingBox;
        }

        /// <summary>
        /// Matches the disarm icon at (+48, 0).
        /// </summary>
        public Rectangle GetDisarmBoundingBox(Player player)
        {
            boundingBox = new Rectangle((int)(player.Position.X + (ICON_SIZE * ICON_SCALE) + (globalX)),
                (int)(player.Position.Y + (globalY)),
                (int)(ICON_SIZE * ICON_SCALE), (int)(ICON_SIZE * ICON_SCALE));

            return boundingBox;
        }

        /// <summary>
        /// Matches the lockpick icon at (-96, 0), directly below the action slot.
        /// </summary>
        public Rectangle GetLockPickBoundingBox(Player player)
        {
            boundingBox = new Rectangle((int)(player.Position.X - 2 * (ICON_SIZE * ICON_SCALE) + (globalX)),
                (int)(player.Position.Y + (globalY)),
                (int)(ICON_SIZE * ICON_SCALE), (int)(ICON_SIZE * ICON_SCALE));

            return boundingBox;
        }

        /// <summary>
        /// Matches the spray icon at (+48, -48), directly above disarm.
        /// </summary>
        public Rectangle GetSprayBoundingBox(Player player)
        {
            boundingBox = new Rectangle((int)(player.Position.X + (ICON_SIZE * ICON_SCALE) + (globalX)),
                (int)(player.Position.Y - ICON_SIZE * ICON_SCALE + (globalY)),
                (int)(ICON_SIZE * ICON_SCALE), (int)(ICON_SIZE * ICON_SCALE));

            return boundingBox;
        }
    }
}
