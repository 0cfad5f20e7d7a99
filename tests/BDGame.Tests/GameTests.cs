/*
 * Runs the whole program as a player would. Start launches Program.Main on a background thread and
 * waits for its first level. Keys and mouse events are raised on Core's thread through the
 * harness, and Until polls the static Game state for up to twenty seconds. The tests end the game
 * through Stop, Escape or closing the form, so the next Start finds Core stopped.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BDCore;
using BDGame.Helpers;
using BDGame.World;
using BDGame.World.Livings;
using BDGame.World.Solids;
using Xunit;
using static BDGame.Tests.Harness;

namespace BDGame.Tests {
    /// <summary>
    ///     The jobs of the running game, started through Program.Main and driven by its keys.
    /// </summary>
    public class GameTests {
        [Fact]
        public void ThePlayerDigsSandAndMoves() {
            var t = Start(Map("dig.bdm", 6, 3, new Player(1, 1), new Sand(2, 1)));
            Key(Keys.Right, true);
            // Right is held until the player has stepped past the sand's cell, so the sand is dug
            // out on the way.
            Until(() => Game.Controller.TileX > 2);
            Key(Keys.Right, false);
            Assert.False(Game.World[2, 1] is Sand);
            Stop(t);
        }

        [Fact]
        public void EnterPausesAndResumesTheGameTime() {
            var t = Start(Map("pause.bdm", 4, 3));
            Until(() => Game.GameTime > 0);
            // Return pauses, so the game time read here must not move during the 200 ms sleep; a
            // second Return lets it run on.
            Press(Keys.Return);
            int time = Game.GameTime;
            System.Threading.Thread.Sleep(200);
            Assert.Equal(time, Game.GameTime);
            Press(Keys.Return);
            Until(() => Game.GameTime > time);
            Stop(t);
        }

        [Fact]
        public void DeleteBringsARandomLevelBackFromItsSeedAndKeepsOneWhoseMapIsGone() {
            var t = Start("random");
            Press(Keys.Return);
            Level before = Game.World;
            // Delete reloads the current level as a new object under the same file name. Its cells
            // must match a fresh Level.Load of that name, which for a random level rebuilds it
            // from the name.
            Press(Keys.Delete);
            Assert.NotSame(before, Game.World);
            Assert.Equal(before.FileName, Game.World.FileName);
            Assert.Equal(Layout(Level.Load(before.FileName)), Layout(Game.World));

            // Once this map's file is deleted, Delete has nothing to reload and the very same
            // level object stays.
            string path = Map("gone.bdm", 4, 3);
            OnUi(() => Game.DoLoadLevel(path));
            File.Delete(path);
            before = Game.World;
            Press(Keys.Delete);
            Assert.Same(before, Game.World);
            Stop(t);
        }

        [Fact]
        public void EscapeQuitsAndClosesTheWindow() {
            var t = Start(Map("quit.bdm", 4, 3));
            Press(Keys.Escape);
            // Escape in play mode ends Main within twenty seconds and hides the form.
            Assert.True(t.Join(20000));
            Assert.False(Core.FormShown);
        }

        [Fact]
        public void TheSettingsKeepTheLastLevelAcrossStartsAndResetRestoresDefaults() {
            string path = Map("settings.bdm", 4, 3);
            var t = Start(path);
            // Closing the form ends the first run. The second Start, given no argument, rereads
            // the saved settings and opens the level last played.
            OnUi(() => Core.GameForm.Close());
            Assert.True(t.Join(20000));

            t = Start();
            Assert.Equal(path, Game.World.FileName);
            Stop(t);

            // Reset puts LastLevel back to the first shipped map.
            Config.Reset();
            Assert.Equal("maps\\Boulderdash.0.bdm", Config.Instance.LastLevel);
        }

        [Fact]
        public void ResizingTheWindowResizesTheBackBuffer() {
            var t = Start(Map("resize.bdm", 4, 3));
            OnUi(() => Core.GameForm.ClientSize = new Size(900, 700));
            // The back buffer is rebuilt on Core's thread, so it is read there.
            var size = Size.Empty;
            Until(() => {
                OnUi(() => size = new Size(Graphic.Width, Graphic.Height));
                return size == new Size(900, 700);
            });
            Stop(t);
        }

        private static Editor OpenEditor() {
            // Tab switches from play to the editor; the helper waits for the mode and then for the
            // visible Editor form.
            Press(Keys.Tab);
            Until(() => Game.Mode == eGameMode.Editor);
            return Form<Editor>();
        }

        [Fact]
        public void TheEditorListsTheObjectsAndDrawsARectangle() {
            var t = Start(Map("editor.bdm", 7, 5));
            Editor editor = OpenEditor();
            Assert.True(Core.GameControl.Focused);

            TreeNode root = Find<TreeView>(editor, "bObjects").Nodes["root"];
            Assert.NotNull(root.Nodes["Stones"].Nodes[typeof(World.Stones.Diamond).FullName]);
            Assert.NotNull(root.Nodes["Livings"].Nodes[typeof(Player).FullName]);
            OnUi(() => {
                Find<TreeView>(editor, "bObjects").SelectedNode = root.Nodes["Solids"].Nodes[typeof(Sand).FullName];
                Find<RadioButton>(editor, "bRect").Checked = true;
                Find<TreeView>(editor, "bObjects").Focus();
            });
            // Focusing the tree takes focus from the game control, and pressing the mouse on the
            // map gives it back.
            Assert.False(Core.GameControl.Focused);
            Mouse("OnMouseDown", 1, 1);
            Assert.True(Core.GameControl.Focused);
            // Dragging from tile 1,1 to 5,3 with the rectangle tool lays sand on the outline only,
            // so edge cells are Sand and the middle cell 3,2 stays empty.
            Mouse("OnMouseUp", 5, 3);
            Assert.IsType<Sand>(Game.World[1, 1]);
            Assert.IsType<Sand>(Game.World[5, 2]);
            Assert.IsType<Sand>(Game.World[3, 3]);
            Assert.Null(Game.World[3, 2]);

            // In the editor Escape goes back to play instead of quitting, so the game still runs.
            Press(Keys.Escape);
            Until(() => Game.Mode == eGameMode.Play);
            Assert.True(Game.Running);
            Stop(t);
        }

        [Fact]
        public void TheNewMapDialogRefusesBadInputAndBuildsAWalledMap() {
            var t = Start(Map("newmap.bdm", 4, 3));
            Editor editor = OpenEditor();
            Level before = Game.World;

            // An empty name and a width that is not a number each raise an Error form, which is
            // closed, and the level is left as it was.
            NewMap("", "10", "10");
            OnUi(() => Form<Form>(f => f.Text == "Error").Close());
            NewMap("bad", "ten", "10");
            OnUi(() => Form<Form>(f => f.Text == "Error").Close());
            Assert.Same(before, Game.World);

            NewMap("made", "6", "4");
            Until(() => Game.World.Name == "made");
            Assert.Equal(6, Game.World.Width);
            // A 6 by 4 map has 24 cells, and its border holds 6 + 6 + 2 + 2 = 16 walls.
            Assert.Equal(16, Enumerable.Range(0, 24).Count(i => Game.World[i % 6, i / 6] is Wall));
            Assert.Null(Game.World[1, 1]);
            Until(() => !Application.OpenForms.OfType<NewMap>().Any());
            Press(Keys.Escape);
            Until(() => Game.Mode == eGameMode.Play);
            Stop(t);

            void NewMap(string name, string w, string h) {
                Until(() => !Application.OpenForms.OfType<NewMap>().Any());
                // BeginInvoke does not wait for the click to finish, so this thread can go on to
                // find the dialog while it is open.
                Core.GameControl.BeginInvoke((MethodInvoker)Find<Button>(editor, "bNew").PerformClick);
                NewMap dialog = Form<NewMap>();
                Core.GameControl.BeginInvoke((MethodInvoker)(() => {
                    Find<TextBox>(dialog, "bName").Text = name;
                    Find<TextBox>(dialog, "bWidth").Text = w;
                    Find<TextBox>(dialog, "bHeight").Text = h;
                    Find<Button>(dialog, "bCreate").PerformClick();
                }));
            }
        }
    }
}
