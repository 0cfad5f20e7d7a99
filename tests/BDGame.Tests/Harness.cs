using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BDCore;
using BDCore.Helpers;
using BDGame.World;
using BDGame.World.Solids;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BDGame.Tests {
    /// <summary>
    ///     Drives the game's own code: levels built and ticked by hand, keys raised where the game control raises
    ///     them, and Program.Main on a thread of its own.
    /// </summary>
    internal static class Harness {
        internal static readonly string Temp = Path.Combine(Path.GetTempPath(), "bdgame-tests");

        static Harness() {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Temp);
        }

        /// <summary>Loads the data sheets through Game.Init's own LoadData, unless they are loaded.</summary>
        internal static void Sheets() {
            if(Tileset.Tilesets.Count == 0)
                typeof(Game).GetMethod("LoadData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>A level of the given objects.</summary>
        internal static Level Build(int w, int h, params GameObject[] objects) {
            Sheets();
            Game.Mode = eGameMode.Play;
            Game.Paused = false;
            var l = new Level(w, h, "test");
            foreach(var o in objects)
                l.AddEditor(o);
            return l;
        }

        /// <summary>Makes the level the running world, as loading a map does.</summary>
        internal static Level Play(int w, int h, params GameObject[] objects) {
            Game.LoadLevel(Build(w, h, objects));
            return Game.World;
        }

        /// <summary>A walled map saved under the temporary folder; returns its path.</summary>
        internal static string Map(string name, int w, int h, params GameObject[] objects) {
            Level l = Build(w, h, objects);
            for(int x = 0; x < w; x++)
                for(int y = 0; y < h; y++)
                    if(x == 0 || y == 0 || x == w - 1 || y == h - 1)
                        l.AddEditor(new Wall(x, y));
            string path = Path.Combine(Temp, name);
            File.Delete(path);
            l.Save(path);
            return path;
        }

        internal static void Tick(int ms) {
            for(; ms > 0; ms -= 20)
                Game.World.Tick(20);
        }

        /// <summary>The object types of every cell, to compare two levels.</summary>
        internal static string Layout(Level l) {
            return String.Join(";", Enumerable.Range(0, l.Width * l.Height)
                    .Select(i => l[i % l.Width, i / l.Width])
                    .Select(o => o == null ? "-" : o.GetType().Name));
        }

        /// <summary>Raises a key on the game control's handlers in Keyboard, on Core's thread while it runs.</summary>
        internal static void Key(Keys k, bool down) {
            MethodInfo m = typeof(Keyboard).GetMethod(down ? "OnKeyDown" : "OnKeyUp", BindingFlags.NonPublic | BindingFlags.Static);
            OnUi(() => m.Invoke(null, new object[] {Core.GameControl, new KeyEventArgs(k)}));
        }

        internal static void Press(Keys k) {
            Key(k, true);
            Key(k, false);
        }

        /// <summary>Raises a mouse event of the game control, as a click on the map does.</summary>
        internal static void Mouse(string evt, int tileX, int tileY) {
            MethodInfo m = typeof(Control).GetMethod(evt, BindingFlags.NonPublic | BindingFlags.Instance);
            var e = new MouseEventArgs(MouseButtons.Left, 1, tileX * 32 + 16, Game.VIEWPORT_OFFSET_Y + tileY * 32 + 16, 0);
            OnUi(() => m.Invoke(Core.GameControl, new object[] {e}));
        }

        internal static void OnUi(Action a) {
            if(Core.Running) {
                Until(() => Core.GameControl.IsHandleCreated);
                Core.GameControl.Invoke(a);
            }
            else
                a();
        }

        internal static T Find<T>(Control c, string name) where T : Control {
            return (T)c.Controls.Find(name, true).Single();
        }

        internal static T Form<T>(Func<T, bool> which = null) where T : Form {
            T f = null;
            Until(() => (f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (which == null || which(x)))) != null);
            return f;
        }

        /// <summary>Runs Program.Main on its own thread until it has loaded the level it starts with.</summary>
        internal static Thread Start(params string[] args) {
            // A game left running by a failed test is ended first.
            if(Game.Running)
                Game.DoQuit();
            Until(() => !Core.Running);
            // A new process reads the saved settings; Game.Init loads every sheet again and Tileset refuses a
            // name twice.
            Config.Load();
            Tileset.Tilesets.Clear();
            Game.Mode = eGameMode.Play;
            Game.Paused = false;
            // With a start word or map path the game first loads a level that none of them loads, and the wait
            // lasts until the word's own level replaces it.
            if(args.Length > 0)
                Config.Instance.LastLevel = "rnd1";
            var t = new Thread(() => Program.Main(args)) {IsBackground = true};
            Level old = Game.World;
            t.Start();
            Until(() => Game.World != old && (args.Length == 0 || args[0].EndsWith("migrate") || Game.World.FileName != "rnd1"));
            return t;
        }

        internal static void Stop(Thread t) {
            if(Game.Running)
                Game.DoQuit();
            Assert.True(t.Join(20000), "Main did not return");
        }

        internal static void Until(Func<bool> condition) {
            DateTime end = DateTime.Now.AddSeconds(20);
            while(!condition()) {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
