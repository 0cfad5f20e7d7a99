using System;
using System.Threading;
using System.Windows.Forms;
using BDCore;
using BDGame.Helpers;

namespace BDGame {
    /// <summary>
    ///     Starts the game: a form holding the game control, the core and the game itself.
    /// </summary>
    internal static class Program {
        /// <summary>
        ///     Entry point; an optional first argument is new, random, migrate, remigrate or a map path.
        /// </summary>
        [STAThread]
        internal static void Main(string[] args) {
            var control = new GameControl {Dock = DockStyle.Fill};
            var form = new Form {ClientSize = control.Size, Text = "BDGame"};
            form.Controls.Add(control);

            Core.Init(control);
            Game.Init();

            if(args.Length > 0)
                switch(args[0]) {
                case "new":
                    Game.DoNewGame();
                    break;
                case "random":
                    Game.DoRandomLevel();
                    break;
                case "migrate":
                    Migration.MigrateMaps();
                    Game.DoQuit();
                    break;
                case "remigrate":
                    Migration.ReMigrateMaps();
                    Game.DoQuit();
                    break;
                default:
                    Game.DoLoadLevel(args[0]);
                    break;
                }

            while(Game.Running && Core.FormShown)
                Thread.Sleep(100);

            Game.Deinit();
            Core.Deinit();
        }
    }
}
