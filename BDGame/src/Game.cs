/*
 * Runs the game: Init loads the tilesets, starts a background thread that ticks the current Level
 * at a capped rate, hooks rendering and keyboard input, and then loads the start level. The game
 * thread (TickGame) and the render callback (RenderGame) both lock the current level, and the
 * World setter locks the old and new level while swapping, so ticking and drawing wait while a
 * swap is in progress. Every level change goes through the World setter, which unloads the old
 * level, clears the dialog and GameTime, and prepares the new one. Deinit clears Running, which
 * ends the game thread's loop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BDCore;
using BDCore.Helpers;
using BDGame.Helpers;
using BDGame.World;
using BDGame.World.Items;
using BDGame.World.Livings;
using BDGame.World.Solids;
using BDGame.World.Stones;

namespace BDGame {
    /// <summary>
    ///     Static class handling the overall game functions.
    /// </summary>
    public static class Game {
        /// <summary>
        ///     Proposed horizontal viewport offset, default: 0px.
        /// </summary>
        internal const int VIEWPORT_OFFSET_X = 0;

        /// <summary>
        ///     Proposed vertical viewport offset, default: 66px.
        /// </summary>
        internal const int VIEWPORT_OFFSET_Y = 66;

        /// <summary>
        ///     Provides means to modularize levels.
        /// </summary>
        private static Level m_World;

        /// <summary>
        ///     Counts the current FPS for the game thread.
        /// </summary>
        internal static double FPS { get; private set; }

        /// <summary>
        ///     Determins if this game instance is active.
        /// </summary>
        public static bool Running { get; private set; }

        /// <summary>
        ///     Holds the current state of the game field including all tiles.
        /// </summary>
        internal static Level World {
            get { return m_World; }
            private set {
                // When no level is loaded yet, a fresh object stands in for the old lock so the
                // nesting stays the same; the new level is always locked, which holds off TickGame
                // and RenderGame until Prepare has run.
                lock(m_World ?? new object())
                lock(value) {
                    if(m_World != null)
                        m_World.Unload();

                    // A dialog belongs to the level it was raised in, so it is dropped on every
                    // switch, as is the shown play time.
                    Dialog = null;
                    Log.Line("  Changing to world '" + value.Name + "'..");
                    GameTime = 0;
                    m_World = value;
                    m_World.Prepare();
                }
            }
        }

        /// <summary>
        ///     Determines if game time is scaled by the game loop.
        /// </summary>
        internal static bool Paused { get; set; }

        /// <summary>
        ///     Next controller to which will be hooked to key events.
        /// </summary>
        internal static Player Controller { get; set; }

        /// <summary>
        ///     Next editor's camera
        /// </summary>
        internal static Point EditorCamera { get; set; }

        /// <summary>
        ///     Last editor's viewport
        /// </summary>
        internal static Point EditorLastViewport { get; set; }

        /// <summary>
        ///     Time which was spent in the game loop.
        /// </summary>
        internal static int GameTime { get; private set; }

        /// <summary>
        ///     Mode in which the game is active.
        /// </summary>
        internal static eGameMode Mode { get; set; }

        /// <summary>
        ///     Next dialog message which will be render on top of BD's playfield.
        /// </summary>
        internal static String Dialog { get; set; }

        /// <summary>
        ///     Dialog closing event handler to continue level editing
        /// </summary>
        internal static EventHandler DialogClosedEvent { get; set; }

        /// <summary>
        ///     Returns the pixels horizontal in the viewport cropping panel.
        /// </summary>
        internal static int ViewportPixelsX {
            get { return Graphic.Width; }
        }

        /// <summary>
        ///     Returns the pixels vertical in the viewport cropping panel.
        /// </summary>
        internal static int ViewportPixelsY {
            // The viewport starts VIEWPORT_OFFSET_Y below the top, and 22 more pixels are held
            // back at the bottom, where RenderGame draws the status line.
            get { return Graphic.Height - VIEWPORT_OFFSET_Y - 22; }
        }

        /// <summary>
        ///     Returns the horizontal amount of tiles in the viewport.
        /// </summary>
        internal static int ViewportTilesX {
            // Integer division drops a partly visible tile at the edge; RenderGame adds one tile
            // to its drawing range to cover it.
            get { return ViewportPixelsX / Tile.TILE_WIDTH; }
        }

        /// <summary>
        ///     Returns the vertical amount of tiles in the viewport.
        /// </summary>
        internal static int ViewportTilesY {
            get { return ViewportPixelsY / Tile.TILE_HEIGHT; }
        }

        /// <summary>
        ///     Inits the game environment and overall stuff.
        /// </summary>
        public static void Init() {
            // A second Init while running would start another game thread and hook every handler
            // twice.
            if(Running)
                return;

            Log.Line("+ Game Init()");
            Running = true;

            // Tilesets must be loaded before any level, because game objects fetch their sprites
            // from Tileset in Load().
            LoadData();
            Log.Line("  Starting Game Thread..");
            // The thread is started before a level exists; TickGame returns early while World is
            // null. IsBackground keeps it from holding the process open.
            new Thread(GameThread) {IsBackground = true}.Start();

            Log.Line("  Hooking Graphic Thread..");
            Graphic.Render += RenderGame;
            Log.Line("  Hooking Keyboard..");
            Keyboard.KeyPress += OnKeyPress;

            // The level is loaded last, after the thread and hooks are in place.
            LoadStartLevel();
        }

        /// <summary>
        ///     Deinits the game and unloads itself.
        /// </summary>
        public static void Deinit() {
            if(!Running)
                return;

            // Unloading deactivates the level's objects; it takes the level lock so the game
            // thread is not ticking at the same moment.
            if(World != null)
                lock(m_World)
                    World.Unload();

            Log.Line("- Game Deinit()");
            Log.Line("  Unhooking Keyboard");
            Keyboard.KeyPress -= OnKeyPress;
            Log.Line("  Unhooking Graphic Thread..");
            Graphic.Render -= RenderGame;
            Log.Line("  Stopping Game Thread..");

            // The game thread checks Running at the top of each pass, so it ends after at most one
            // more tick.
            Running = false;
        }

        /// <summary>
        ///     Continuous loop of game thread.
        /// </summary>
        private static void GameThread() {
            // The minimum frame time in milliseconds, e.g. a MaximumGameFPS of 50 gives 20 ms per
            // frame.
            int minFixedDelta = 1000 / Config.Instance.MaximumGameFPS;
            Log.Line("  Game Thread Start {" + Thread.CurrentThread.ManagedThreadId + "}");

            // The first tick receives 0 ms; afterwards each tick receives the full length of the
            // previous pass, sleep included.
            int timeElapsed = 0;

            while(Running) {
                long now = Core.Time;

                TickGame(timeElapsed);

                int used = (int)(Core.Time - now);
                // Sleeps off the rest of the frame budget: with 20 ms allowed and 6 ms spent
                // ticking, it sleeps 14 ms.
                Core.Sleep(minFixedDelta - used);

                timeElapsed = (int)(Core.Time - now);
                // Smoothed FPS: 90 % of the old value plus 10 % of this frame's rate, e.g. old 60
                // and a 20 ms frame give (540 + 50) / 10 = 59. Math.Max avoids dividing by zero on
                // a 0 ms frame.
                FPS = ((9 * FPS) + (1000d / Math.Max(timeElapsed, 1))) / 10;
            }
            Log.Line("  Game Thread Stop {" + Thread.CurrentThread.ManagedThreadId + "}");
        }

        /// <summary>
        ///     Loads data from the <c>data</c> folder.
        /// </summary>
        private static void LoadData() {
            Log.Line("  Loading Data..");
            // Every PNG in the data folder is handed to Tileset, whatever its name.
            foreach(var tile in Directory.GetFiles("data", "*.png"))
                Tileset.LoadTileset(tile);
        }

        /// <summary>
        ///     Loads the starting level by configuration or fallback
        /// </summary>
        private static void LoadStartLevel() {
            // Tries the last played level from the configuration, then the first bundled map, and
            // finally an empty 1x1 level, so World is never null after start-up. Level.Load
            // returns null for a missing or unreadable file and builds random levels for "random"
            // and "rnd<seed>".
            LoadLevel(
                    Level.Load(Config.Instance.LastLevel) ??
                            Level.Load("maps" + Path.DirectorySeparatorChar + "Boulderdash.0.bdm") ??
                                    new Level(1, 1, "(null)"));
        }

        /// <summary>
        ///     Activates the specified level by also loading and context routing.
        /// </summary>
        /// <param name="l">Level to load</param>
        internal static void LoadLevel(Level l) {
            // A failed load leaves the current level running.
            if(l == null)
                return;

            // Stored so the next start reopens this level; for random levels this is "rnd<seed>",
            // which Level.Load turns back into the same layout.
            Config.Instance.LastLevel = l.FileName;
            World = l;

            // The dynamite count is kept per level, so a switch starts it at zero.
            Dynamite.DynamiteRemaining = 0;
        }

        /// <summary>
        ///     Resets the current level and restores a fresh instance of it.
        /// </summary>
        internal static void ResetLevel() {
            // Reset rebuilds the level from its file name: a saved map is read from disk again,
            // and an "rnd<seed>" name regenerates the same random layout.
            if(String.IsNullOrEmpty(World.FileName))
                return;

            Level l = Level.Load(World.FileName);
            if(l == null)
                return;

            World = l;
            Dynamite.DynamiteRemaining = 0;
        }

        /// <summary>
        ///     Loads the next level in a serial sort of way
        /// </summary>
        internal static void NextLevel() {
            if(String.IsNullOrEmpty(World.FileName))
                return;

            // A random level is followed by a new random level with a new seed, not a numbered
            // map.
            if(World.FileName.StartsWith("rnd")) {
                LoadLevel(Level.GenerateRandomLevel(null));
                return;
            }

            string path = World.FileName;
            string file = Path.GetFileNameWithoutExtension(path);
            // Numbered maps are named "<base>.<n>.<ext>". For "maps/Boulderdash.0.bdm" the name
            // without extension is "Boulderdash.0", the suffix "0" parses as 0, and the format
            // path becomes "maps/Boulderdash.{0}.bdm".
            if(file.Contains(".")) {
                int lastIndex = file.LastIndexOf('.');
                string level = file.Substring(lastIndex + 1);
                int levelId;

                if(Int32.TryParse(level, out levelId)) {
                    string final = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar +
                                   file.Substring(0, lastIndex) + ".{0}" + Path.GetExtension(path);
                    // Loads "maps/Boulderdash.1.bdm" if it exists, otherwise
                    // "maps/Boulderdash.end.bdm"; if neither exists, or the suffix is not a
                    // number, the current level stays.
                    if(File.Exists(String.Format(final, levelId + 1)))
                        LoadLevel(Level.Load(String.Format(final, levelId + 1)));
                    else if(File.Exists(String.Format(final, "end")))
                        LoadLevel(Level.Load(String.Format(final, "end")));
                }
            }
        }

        /// <summary>
        ///     Presents a level loading dialog interface for users.
        /// </summary>
        internal static void ShowLoadDialog() {
            using(OpenFileDialog openDialog = new OpenFileDialog()) {
                openDialog.DefaultExt = "bdm";
                openDialog.Filter = "Boulderdash Map|*.bdm";
                openDialog.RestoreDirectory = true;
                openDialog.Title = "Load Map...";
                openDialog.InitialDirectory = Path.GetFullPath("maps");
                // The current file name is preset so the dialog opens on the running map.
                openDialog.FileName = World == null ? "" : World.FileName;

                if(openDialog.ShowDialog() == DialogResult.OK)
                    LoadLevel(Level.Load(openDialog.FileName));
                // Focus goes back to the game control afterwards so key presses reach OnKeyPress
                // again.
                Core.GameControl.Focus();
            }
        }

        /// <summary>
        ///     Presents a level saving dialog interface for users.
        /// </summary>
        internal static void ShowSaveDialog() {
            using(SaveFileDialog saveDialog = new SaveFileDialog()) {
                saveDialog.DefaultExt = "bdm";
                saveDialog.Filter = "Boulderdash Map|*.bdm";
                saveDialog.RestoreDirectory = true;
                saveDialog.Title = "Save Map...";
                saveDialog.InitialDirectory = Path.GetFullPath("maps");
                // Level.Save takes the chosen path as the level's new FileName, so Reset and
                // NextLevel then work from the saved file.
                saveDialog.FileName = World.FileName;

                if(saveDialog.ShowDialog() == DialogResult.OK)
                    World.Save(saveDialog.FileName);
                Core.GameControl.Focus();
            }
        }

        /// <summary>
        ///     Advances the current world by the scaled elapsed time while playing.
        /// </summary>
        /// <param name="elapsed"></param>
        private static void TickGame(int elapsed) {
            // The world only moves in Play mode and while unpaused; GameTime stops in the same
            // cases.
            if(Paused || Mode != eGameMode.Play || World == null)
                return;

            lock(m_World) {
                // Scales wall time for the world, e.g. 20 ms at a TimeScale of 0.5 ticks 10 ms;
                // the cast truncates fractions.
                int scaledElapsed = (int)(elapsed * Config.Instance.TimeScale);
                World.Tick(scaledElapsed);
                GameTime += scaledElapsed;
            }
        }

        /// <summary>
        ///     Returns a text representation of the elapsed time
        /// </summary>
        /// <param name="elapsed">The milliseconds to display</param>
        /// <returns>The rendered time as string</returns>
        private static string GetTimeString(int elapsed) {
            // The milliseconds become a TimeSpan, e.g. 3 723 000 ms shows as "01:02:03"; whole
            // days are not shown.
            var span = new TimeSpan(0, 0, 0, 0, elapsed);

            return String.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        }

        /// <summary>
        ///     Repaints the whole game panel under consideration of all viewports etc.
        /// </summary>
        /// <param name="t">Next available texture to render on</param>
        private static void RenderGame(Texture t) {
            Color color = Color.FromArgb(32, 32, 32);

            System.Drawing.Graphics g = t.Graphics;
            g.Clear(color);

            // The level lock keeps the game thread from ticking while the playfield is drawn; the
            // texts below the block are drawn without it.
            if(World != null)
                lock(m_World) {
                    RectangleF bounds = new RectangleF(0, VIEWPORT_OFFSET_Y, ViewportPixelsX, ViewportPixelsY);

                    // Clipping keeps tiles that stick out of the viewport from painting over the
                    // header and status text.
                    g.SetClip(bounds);
                    g.Clear(Color.Black);

                    float viewportX = 0;
                    float viewportY = 0;

                    // In Play mode the camera centres on the controlled player; in Editor mode it
                    // comes from EditorCamera; otherwise it stays at the top-left.
                    if(Mode == eGameMode.Play) {
                        if(Controller != null) {
                            float playerX = Controller.RealX + 16;
                            float playerY = Controller.RealY + 16;

                            viewportX = playerX - bounds.Width / 2;
                            viewportY = playerY - bounds.Height / 2;
                        }
                    } else if(Mode == eGameMode.Editor) {
                        viewportX = EditorCamera.X;
                        viewportY = EditorCamera.Y;
                    }

                    //modifying bounds
                    viewportX = viewportX.Bound(0, Math.Max(0, World.Width * Tile.TILE_WIDTH - ViewportPixelsX));
                    viewportY = viewportY.Bound(0, Math.Max(0, World.Height * Tile.TILE_HEIGHT - ViewportPixelsY));

                    //map offset for table
                    if(Mode != eGameMode.Editor) {
                        // Outside the editor a map narrower or shorter than the viewport is
                        // centred: with an 800 px viewport and a 600 px map, viewportX is -100, so
                        // the offset below moves the map 100 px right.
                        if(World.Width < ViewportTilesX)
                            viewportX = (-ViewportPixelsX + World.Width * Tile.TILE_WIDTH) / 2f;
                        if(World.Height < ViewportTilesY)
                            viewportY = (-ViewportPixelsY + World.Height * Tile.TILE_HEIGHT) / 2f;
                    }

                    // The offset places tile (x, y) at offset + (x * TILE_WIDTH, y * TILE_HEIGHT)
                    // on the texture.
                    int offsetX = (int)(bounds.X - viewportX);
                    int offsetY = (int)(bounds.Y - viewportY);
                    Point offset = new Point(offsetX, offsetY);

                    int startX = (int)(viewportX / Tile.TILE_WIDTH);
                    int startY = (int)(viewportY / Tile.TILE_HEIGHT);
                    // One extra tile on each axis covers a tile that is only partly scrolled into
                    // view.
                    int endX = startX + ViewportTilesX + 1;
                    int endY = startY + ViewportTilesY + 1;

                    // Clamping keeps the range inside the map when it is centred (negative camera)
                    // or smaller than the viewport.
                    startX = Math.Max(0, startX);
                    startY = Math.Max(0, startY);
                    endX = Math.Min(World.Width, endX);
                    endY = Math.Min(World.Height, endY);

                    //stuff
                    World.Render(t, offset, startX, startY, endX, endY, 0);

                    if(Mode == eGameMode.Editor) {
                        // The top-left visible tile is stored for the editor.
                        EditorLastViewport = new Point(startX, startY);

                        var pen = Pens.Gray;

                        // Grid lines start at 1, so none is drawn on the outer edges, and there
                        // are only as many as the smaller of viewport and map allows, each cut at
                        // the map's end.
                        for(int i = 1; i < Math.Min(ViewportTilesX, World.Width); i++) {
                            float x = i * Tile.TILE_WIDTH + bounds.X;
                            g.DrawLine(pen, x, bounds.Y, x, bounds.Y + Math.Min(ViewportPixelsY, World.Height * Tile.TILE_HEIGHT));
                        }
                        for(int j = 1; j < Math.Min(ViewportTilesY, World.Height); j++) {
                            float y = j * Tile.TILE_HEIGHT + bounds.Y;
                            g.DrawLine(pen, bounds.X, y, bounds.X + Math.Min(ViewportPixelsX, World.Width * Tile.TILE_WIDTH), y);
                        }
                    }

                    // The clip is lifted first, because the white frame lies one pixel outside the
                    // viewport bounds.
                    g.ResetClip();
                    g.DrawRectangle(Pens.White, bounds.X - 1, bounds.Y - 1, bounds.Width + 2, bounds.Height + 2);
                }

            g.DrawString(
                    "Game   FPS: " + FPS.ToString("N1") + " // " + Config.Instance.MaximumGameFPS + "\r\n" +
                    "Render FPS: " + Core.FPS.ToString("N1") + " // " + Config.Instance.MaximumRenderFPS + "\r\n" +
                    "© 2008/09 M. Calrolor", Fonts.Comic10, Brushes.White, 6, 4);

            String title = Mode != eGameMode.Editor ? "Boulderdash" : "BD (Editor)";
            var x1 = Graphic.Width / 2 - (int)g.MeasureString(title, Fonts.Comic33).Width / 2;
            g.DrawString(title, Fonts.Comic33, Brushes.Gray, x1 + 2, 4);
            g.DrawString(title, Fonts.Comic33, Brushes.White, x1, 2);
            g.DrawString("Enter - Pause\r\nDel - Reset\r\nTab - Editor", Fonts.Comic10, Brushes.White, Graphic.Width - 200, 4);
            g.DrawString("Esc - Quit\r\nF1 - Load\r\n", Fonts.Comic10, Brushes.White, Graphic.Width - 100, 4);

            // A dialog takes precedence over the pause notice; both appear only in Play mode with
            // a level loaded.
            String txt = Dialog ?? (Paused ? "~ Paused ~" : null);
            if(World != null && Mode == eGameMode.Play && !String.IsNullOrEmpty(txt)) {
                SizeF size = g.MeasureString(txt, Fonts.Comic25);
                float x = Graphic.Width / 2f - size.Width / 2;
                float y = Graphic.Height / 2f - size.Height / 2;

                // The panel uses the background grey at alpha 196, so the playfield shows faintly
                // through it.
                using(var brush = new SolidBrush(Color.FromArgb(196, color)))
                    g.FillRectangle(brush, x - 2, y - 2, size.Width + 2, size.Height + 2);
                g.DrawRectangle(Pens.Orange, x - 1, y - 1, size.Width + 1, size.Height + 1);
                g.DrawString(txt, Fonts.Comic25, Brushes.Orange, x, y);
            }

            if(World != null)
                g.DrawString(
                        String.Format(
                                "Name: {0} -- Diamonds: d-{1:00} -- Dynamite: {2} -- Time: {3}",
                                World.Name + (String.IsNullOrEmpty(World.FileName) ? "" : " (" + Path.GetFileName(World.FileName) + ")"),
                                World.DiamondsRemaining,
                                Dynamite.DynamiteRemaining,
                                GetTimeString(GameTime)),
                        Fonts.Comic10, Brushes.White, 2, Graphic.Height - 2 - Fonts.Comic10.Height);
        }

        private static void OnKeyPress(object sender, PreviewKeyDownEventArgs e) {
            switch(e.KeyCode) {
            case Keys.P:
            case Keys.Space:
            case Keys.Return:
                DoPause();
                break;
            case Keys.Q:
            case Keys.Escape:
                // Escape does nothing in the editor, so leaving the editor does not quit the game.
                if(Mode == eGameMode.Editor)
                    break;
                DoQuit();
                break;
            case Keys.R:
            case Keys.Delete:
                DoResetLevel();
                break;
            case Keys.Tab:
            case Keys.F12:
                DoShowEditor();
                break;
            case Keys.L:
            case Keys.F1:
                DoLoadLevel();
                break;
            case Keys.F5:
            case Keys.S:
                DoSaveLevel();
                break;
            }
        }

        public static void DoPause() {
            // While a dialog is shown, the pause key only closes it and fires DialogClosedEvent
            // once, clearing the handler so it cannot fire again; pause is not toggled.
            if(!String.IsNullOrEmpty(Dialog)) {
                Dialog = null;
                if(DialogClosedEvent != null) {
                    DialogClosedEvent.Invoke(null, EventArgs.Empty);
                    DialogClosedEvent = null;
                }
            } else {
                Paused = !Paused;
            }
        }

        public static void DoQuit() {
            Deinit();
        }

        public static void DoResetLevel() {
            ResetLevel();
        }

        public static void DoShowEditor() {
            // A new editor is opened only when the game is not already in Editor mode.
            if(Mode != eGameMode.Editor)
                new Editor().Show();
            Core.GameControl.Focus();
        }

        public static void DoLoadLevel() {
            ShowLoadDialog();
        }

        public static void DoLoadLevel(String lvl) {
            // Only existing files are loaded here, so the "random" and "rnd<seed>" names that
            // Level.Load otherwise accepts do not pass unless a file of that name exists.
            if(File.Exists(lvl)) {
                Level level = Level.Load(lvl);
                if(level != null)
                    LoadLevel(level);
            }
        }

        public static void DoSaveLevel() {
            ShowSaveDialog();
        }

        public static void DoNextLevel() {
            NextLevel();
        }

        public static void DoNewGame() {
            // If the bundled first map is missing, Level.Load returns null and LoadLevel keeps the
            // current level.
            LoadLevel(Level.Load("maps" + Path.DirectorySeparatorChar + "Boulderdash.0.bdm"));
        }

        public static void DoRandomLevel() {
            LoadLevel(Level.GenerateRandomLevel(null));
        }
    }
}
