using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Minetix.Slink;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Slink.Tests
{
    /// <summary>
    /// Runs the real game with Run() in a window on the test display (DISPLAY, Xvfb) and drives it
    /// from another thread as a player would: xdotool moves, clicks and presses keys, and the
    /// game's private state is read through reflection. The window sits at (0,0), so screen and
    /// game coordinates agree.
    /// </summary>
    sealed class GameSession : GameComponent
    {
        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        public new readonly SlinkGame Game;

        private GameSession(SlinkGame game) : base(game)
        {
            Game = game;
        }

        // MonoGame binds its graphics to the first thread that makes a game, so every game of
        // the test run is made and run on this one thread, one after another.
        private static readonly BlockingCollection<Action> gameThreadJobs = StartGameThread();

        // Every game stays referenced: a finalized one frees its graphics against a window that
        // is gone, which kills the test run with an X error.
        private static readonly List<SlinkGame> games = new List<SlinkGame>();

        private static BlockingCollection<Action> StartGameThread()
        {
            BlockingCollection<Action> jobs = new BlockingCollection<Action>();
            new Thread(() =>
            {
                foreach (Action job in jobs.GetConsumingEnumerable())
                {
                    job();
                }
            }) { IsBackground = true }.Start();
            return jobs;
        }

        /// <summary>
        /// Runs a new game on the game thread and the script on this one; the script's failure
        /// fails the test. The Data files start as shipped unless kept from the game before.
        /// </summary>
        public static void Play(Action<GameSession> script, bool keepData = false)
        {
            if (!keepData)
            {
                ResetFiles();
            }
            GameSession session = null;
            Exception gameFailure = null;
            ManualResetEventSlim started = new ManualResetEventSlim();
            gameThreadJobs.Add(() =>
            {
                try
                {
                    // Not disposed: disposing a game shuts SDL down, and the next game's GL
                    // context then crashes in Mesa when it is made on this same thread.
                    SlinkGame game = new SlinkGame();
                    games.Add(game);
                    session = new GameSession(game);
                    game.Components.Add(session);
                    started.Set();
                    game.Run();
                }
                catch (Exception e)
                {
                    gameFailure = e;
                }
                started.Set();
                session?.ended.Set();
            });
            started.Wait();
            Exception scriptFailure = null;
            try
            {
                if (gameFailure == null)
                {
                    session.WaitFor(() => true, 60);
                    script(session);
                }
            }
            catch (Exception e)
            {
                scriptFailure = e;
            }
            xdotool("keyup Escape mouseup 1 mouseup 3");
            if (session != null)
            {
                session.queue.Enqueue(session.Game.Exit);
                session.ended.Wait();
            }
            // A failure of the game itself explains the script's, so it is the one reported.
            if (gameFailure != null)
            {
                throw new Exception("the game failed", gameFailure);
            }
            if (scriptFailure != null)
            {
                ExceptionDispatchInfo.Capture(scriptFailure).Throw();
            }
        }

        /// <summary>Settings and the save slot start each test as shipped.</summary>
        public static void ResetFiles()
        {
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            File.WriteAllText(Path.Combine(data, "settings.dat"),
                "<SETTINGS><MUSIC>0.5</MUSIC><SOUND>0.5</SOUND><FULLSCREEN>False</FULLSCREEN></SETTINGS>");
            File.Delete(Path.Combine(data, "saves.dat"));
        }

        /// <summary>
        /// Runs the actions queued before this update only: one queued while they run waits for
        /// the next update, so that two calls of Do in a row always span a frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Action action;
            for (int waiting = queue.Count; waiting > 0 && queue.TryDequeue(out action); waiting--)
            {
                action();
            }
        }

        /// <summary>
        /// Runs an action on the game's thread between two updates and waits for it; once the
        /// game has ended (Run returned), nothing runs and the default is returned.
        /// </summary>
        public T Do<T>(Func<T> action)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            queue.Enqueue(() =>
            {
                try { result = action(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            WaitHandle.WaitAny(new[] { done.WaitHandle, ended.WaitHandle }, TimeSpan.FromSeconds(60));
            Assert.True(done.IsSet || ended.IsSet, "the game stopped updating");
            if (error != null)
            {
                throw new Exception("action on the game thread failed", error);
            }
            return result;
        }

        public void Do(Action action)
        {
            Do(() => { action(); return 0; });
        }

        public string State => Get<object>("CurrentState").ToString();

        /// <summary>A private field of the game (or of an object given as owner).</summary>
        public T Get<T>(string name, object owner = null)
        {
            owner = owner ?? Game;
            return (T)Field(owner, name).GetValue(owner);
        }

        public void Set(string name, object value, object owner = null)
        {
            owner = owner ?? Game;
            Field(owner, name).SetValue(owner, value);
        }

        /// <summary>Calls a private method of the game on its thread.</summary>
        public object Call(string name, params object[] args)
        {
            return Do(() => Game.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(Game, args));
        }

        private static FieldInfo Field(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public Player Player => Get<Player>("player");
        public Map Map => Get<Map>("map");
        public GameMessage Message => Get<GameMessage>("gameMessage");
        public BMGLibrary.SoundManager Sound => Get<BMGLibrary.SoundManager>("sound");

        /// <summary>Polls until the condition holds; false when the time runs out.</summary>
        public bool WaitFor(Func<bool> condition, double seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (Do(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Until(Func<bool> condition, string what, double seconds = 30)
        {
            Assert.True(WaitFor(condition, seconds), "timed out waiting for " + what + " (state " + State + ")");
        }

        /// <summary>
        /// A click the game cannot miss however slowly it runs: the move, the press and the
        /// release are each held over two updates, so that at least one whole update reads each.
        /// </summary>
        public void Click(float x, float y, int button = 1)
        {
            Input(string.Format("mousemove {0} {1}", (int)x, (int)y));
            Input("mousedown " + button);
            Input("mouseup " + button);
        }

        public void Click(Vector2 at, int button = 1)
        {
            Click(at.X, at.Y, button);
        }

        public void Click(Rectangle box, int button = 1)
        {
            Click(box.Center.X, box.Center.Y, button);
        }

        public void Move(float x, float y)
        {
            Input(string.Format("mousemove {0} {1}", (int)x, (int)y));
        }

        public void Key(string key)
        {
            Input("keydown " + key);
            Input("keyup " + key);
        }

        /// <summary>Turns the mouse wheel: button 4 is up, 5 is down.</summary>
        public void Wheel(int button, int clicks)
        {
            for (int i = 0; i < clicks; i++)
            {
                Input("click " + button);
            }
        }

        private void Input(string step)
        {
            xdotool(step);
            Do(() => { });
            Do(() => { });
        }

        /// <summary>The screen position of a world point, from the camera that centres the player.</summary>
        public Vector2 Screen(Vector2 world)
        {
            return Do(() => new Vector2(world.X + Get<int>("globalX"), world.Y + Get<int>("globalY")));
        }

        public PlayerInterface Ui => Get<PlayerInterface>("ui");

        /// <summary>
        /// From the boot screen and the menu's Start (which always loads level 0) into play of the
        /// given level: a later level is loaded from the intro as the end-of-level click does.
        /// </summary>
        public void StartLevel(int level)
        {
            Until(() => State == "BOOT", "boot");
            Click(512, 384);
            Until(() => State == "MENU", "menu");
            Click(Do(() => Get<MenuScreen>("menu").GetStartBoundingBox()));
            Until(() => State == "DIALOG", "intro");
            if (level > 0)
            {
                Do(() => { Set("CurrentLevel", level); Set("CurrentState", Constants.GameStates.LOAD); });
                Until(() => State == "DIALOG", "intro of level " + level);
            }
            Click(Do(() => Get<IntroScreen>("intro").GetBoundingBox()));
            Until(() => State == "GAME", "play");
        }

        /// <summary>Sets the player down, standing, at a point of a room.</summary>
        public void Place(Vector2 position, int room)
        {
            Do(() =>
            {
                Player.bMove = false;
                Player.Position = position;
                Player.LastPosition = position;
                Player.CurrentRoom = (byte)room;
            });
        }

        /// <summary>Sets the player down in a room, on its floor, the given distance from a point towards the room's middle.</summary>
        public void PlaceNear(Vector2 point, float distance, int room)
        {
            Vector2 middle = Do(() => Get<Vector2>("Midpoint", Map.Rooms[room]));
            Place(point + Vector2.Normalize(middle - point) * distance, room);
            Do(() => Player.CurrentLevel = Map.Rooms[room].Level);
        }

        /// <summary>A right click on the player opens the action ring; a click on an icon chooses.</summary>
        public void ChooseAction(Func<PlayerInterface, Rectangle> icon)
        {
            Click(512, 384, 3);
            Until(() => Player.ActionMenu, "the action ring");
            Click(Do(() => icon(Ui)));
        }

        /// <summary>
        /// The pixels of an area of the next frame drawn, after an optional change made on the
        /// game's thread just before that frame.
        /// </summary>
        public Color[] Grab(Rectangle area, Action before = null)
        {
            FrameGrab grab = Do(() =>
            {
                before?.Invoke();
                FrameGrab g = new FrameGrab(Game, area);
                Game.Components.Add(g);
                return g;
            });
            Assert.True(grab.Done.Wait(TimeSpan.FromSeconds(10)), "no frame drawn");
            Do(() => Game.Components.Remove(grab));
            return grab.Pixels;
        }

        private sealed class FrameGrab : DrawableGameComponent
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public Color[] Pixels;
            private readonly Rectangle area;

            public FrameGrab(Game game, Rectangle area) : base(game)
            {
                this.area = area;
            }

            public override void Draw(GameTime gameTime)
            {
                if (!Done.IsSet)
                {
                    Pixels = new Color[area.Width * area.Height];
                    GraphicsDevice.GetBackBufferData(area, Pixels, 0, Pixels.Length);
                    Done.Set();
                }
            }
        }

        private static void xdotool(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }
    }
}
