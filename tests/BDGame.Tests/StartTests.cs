/*
 * Checks the start words Program.Main accepts, running Main through Start and reading the level it
 * loads.
 */
using System.IO;
using BDCore;
using BDGame.World.Livings;
using Xunit;
using static BDGame.Tests.Harness;

namespace BDGame.Tests {
    /// <summary>
    ///     Program.Main and its start words.
    /// </summary>
    public class StartTests {
        [Fact]
        public void RandomStartsARandomLevelAndQuitEndsMain() {
            var t = Start("random");
            Assert.StartsWith("rnd", Game.World.FileName);
            // A quit from the test thread is enough to end Main, and the form it made ends up
            // closed and disposed.
            Game.DoQuit();
            Assert.True(t.Join(20000));
            Assert.False(Core.FormShown);
            Assert.True(Core.GameForm.IsDisposed);
        }

        [Fact]
        public void NewLoadsTheFirstMap() {
            var t = Start("new");
            Assert.Equal(Path.Combine("maps", "Boulderdash.0.bdm"), Game.World.FileName);
            Stop(t);
        }

        [Fact]
        public void AMapPathLoadsThatMap() {
            string path = Map("path.bdm", 5, 4, new Player(1, 1));
            var t = Start(path);
            Assert.Equal(path, Game.World.FileName);
            Stop(t);
        }

        [Fact]
        public void MigrateWritesTextThatRemigrateReadsBack() {
            string map = Path.Combine("maps", "Boulderdash.0.bdm");
            Sheets();
            string before = Layout(World.Level.Load(map));

            // A damaged map is passed over.
            string damaged = Path.Combine("maps", "damaged.bdm");
            // An empty map file sits among the shipped maps during migration and must get no text
            // copy.
            File.WriteAllBytes(damaged, new byte[0]);
            var t = Start("migrate");
            // Migrate quits by itself once done, so the thread is joined without Stop.
            Assert.True(t.Join(20000));
            File.Delete(damaged);
            Assert.False(File.Exists(damaged + ".migrate"));
            Assert.Contains("O=2,2,Player", File.ReadAllLines(map + ".migrate"));

            // The binary map is deleted, so remigrate has to rebuild it from the text copy, cell
            // for cell as before.
            File.Delete(map);
            t = Start("remigrate");
            Assert.True(t.Join(20000));
            Assert.Equal(before, Layout(World.Level.Load(map)));
        }
    }
}
