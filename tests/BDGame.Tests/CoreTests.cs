/*
 * Checks the helpers the world is built on, namely tile lookup, inclusive random numbers and
 * quarter-turn directions, plus the editor's embedded images. Each test calls them directly on the
 * test thread, without starting the game.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BDCore.Helpers;
using BDGame.Helpers;
using Xunit;
using static BDGame.Tests.Harness;

namespace BDGame.Tests {
    /// <summary>
    ///     The helpers that the world rests on, and the editor's resources.
    /// </summary>
    public class CoreTests {
        [Fact]
        public void TilesetRefusesAnUnknownSheetAndClampsTilesIntoTheSheet() {
            // Tileset.Get needs the sheets registered, so Sheets loads them once through Game's
            // own data loader.
            Sheets();
            Assert.Throws<ArgumentNullException>(() => Tileset.Get("unknown", 1, 1));
            // The asked position 9,0 is expected back as 2,1, a tile inside the walls sheet.
            Tile t = Tileset.Get("walls", 9, 0);
            Assert.Equal(2, t.TileX);
            Assert.Equal(1, t.TileY);
        }

        [Fact]
        public void RandomIncludesBothBounds() {
            // With 2000 draws each of the three values is all but sure to appear, so a missing 3
            // would show an exclusive upper bound.
            var seen = Enumerable.Range(0, 2000).Select(i => Utils.Random(1, 3)).Distinct().OrderBy(i => i);
            Assert.Equal(new[] {1, 2, 3}, seen);
        }

        [Fact]
        public void GetDirectionTurnsClockwiseByQuarters() {
            // Each quarter turns clockwise: Right plus one is Down, Up minus one is Left, four
            // quarters come back to the start, and None turned once gives Down.
            Assert.Equal(Direction.Down, Direction.GetDirection(Direction.Right, 1));
            Assert.Equal(Direction.Left, Direction.GetDirection(Direction.Up, -1));
            Assert.Equal(Direction.Up, Direction.GetDirection(Direction.Down, -2));
            Assert.Equal(Direction.Left, Direction.GetDirection(Direction.Left, 4));
            Assert.Equal(Direction.Down, Direction.GetDirection(Direction.None, 1));
            Assert.Equal(Direction.None, Direction.GetDirection(Direction.None, 0));
        }

        [Fact]
        public void TheEditorFormFindsItsResources() {
            using(var editor = new Editor()) {
                Assert.NotNull(editor.Icon);
                Assert.NotNull(Find<RadioButton>(editor, "bFill").Image);
                Assert.NotNull(Find<Button>(editor, "bSave").Image);
            }
            Assert.NotNull(ResourceMgr.OptionsHS);
            Assert.NotNull(ResourceMgr.ThumbnailView);
        }
    }
}
