/*
 * Tests the world's rules without starting the program. Build makes a level of the given objects,
 * Play makes it Game.World, and Tick advances it in 20 ms steps. Each test sets a few cells and
 * reads them back through the level's indexer.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using BDGame.Helpers;
using BDGame.World;
using BDGame.World.Abstract;
using BDGame.World.Items;
using BDGame.World.Livings;
using BDGame.World.Misc;
using BDGame.World.Solids;
using BDGame.World.Stones;
using Xunit;
using static BDGame.Tests.Harness;

namespace BDGame.Tests {
    /// <summary>
    ///     The rules of the world, on levels built and ticked by hand.
    /// </summary>
    public class WorldTests {
        [Fact]
        public void TheIndexerClampsCoordinatesToTheEdge() {
            // Coordinates past an edge are pulled onto it: 9,9 lands on the far corner 2,1 of this
            // 3 by 2 level, and -5,0 lands on 0,0.
            var corner = new Wall(2, 1);
            Level l = Build(3, 2, new Wall(0, 0), corner);
            Assert.Same(corner, l[9, 9]);
            Assert.Same(l[0, 0], l[-5, 0]);
        }

        [Fact]
        public void AFallingStoneCrushesButARestingOneDoesNot() {
            var player = new Player(1, 1);
            // The stone at 1,0 starts on the player. The one at 3,0 falls through an empty cell
            // onto the diamond stone resting on a wall. 500 ms is 25 ticks.
            Level l = Play(5, 4, new Stone(1, 0), player, new Stone(3, 0), new DiamondStone(3, 2), new Wall(3, 3));
            Tick(500);
            // The resting stone only tries to slip off the player; the falling one cracks the diamond stone.
            Assert.Same(player, l[1, 1]);
            Assert.Null(Game.Dialog);
            Assert.IsType<Diamond>(l[3, 2]);
        }

        [Fact]
        public void AStoneSlipsOffAStoneRightBeforeLeft() {
            var a = new Stone(1, 1);
            // The lower stone stands on a wall, so the top one slips; with both sides open it goes
            // right in one tick.
            Play(3, 4, a, new Stone(1, 2), new Wall(1, 3));
            Tick(20);
            Assert.Equal(2, a.TileX);

            a = new Stone(1, 1);
            // A wall at 2,2 fills the cell below on the right, so the stone slips left instead.
            Play(3, 4, a, new Stone(1, 2), new Wall(1, 3), new Wall(2, 2));
            Tick(20);
            Assert.Equal(0, a.TileX);
        }

        [Fact]
        public void ThePlayerPushesOnlySidewaysIntoAFreeCell() {
            // Returns where the player and the stone stand after the player's step; the stone rests on a floor.
            Point[] Push(Point player, Point stone, Point step, params GameObject[] rest) {
                var p = new Player(player.X, player.Y);
                var s = new Stone(stone.X, stone.Y);
                Play(5, 3, rest.Concat(new GameObject[] {p, s, new Wall(2, 2), new Wall(3, 2)}).ToArray());
                p.Move(step);
                return new[] {new Point(p.TileX, p.TileY), new Point(s.TileX, s.TileY)};
            }

            Assert.Equal(new[] {new Point(2, 1), new Point(3, 1)}, Push(new Point(1, 1), new Point(2, 1), Direction.Right));
            // A wall behind the stone stops both. Pushing up into a stone with a free cell above
            // it moves neither.
            Assert.Equal(new[] {new Point(1, 1), new Point(2, 1)}, Push(new Point(1, 1), new Point(2, 1), Direction.Right, new Wall(3, 1)));
            Assert.Equal(new[] {new Point(1, 2), new Point(1, 1)}, Push(new Point(1, 2), new Point(1, 1), Direction.Up));
        }

        [Fact]
        public void PickupsCountAndDynamiteIsLitOnlyOnAStartedMove() {
            var player = new Player(2, 1);
            Level l = Play(7, 3, new Wall(0, 1), new Dynamite(1, 1), player, new Diamond(3, 1), new Diamond(5, 1),
                    new Wall(1, 2), new Wall(2, 2), new Wall(3, 2), new Wall(4, 2), new Wall(5, 2));
            Assert.Equal(2, l.DiamondsRemaining);
            player.Move(Direction.Right);
            // Stepping onto a diamond takes it at once, before any tick.
            Assert.Equal(1, l.DiamondsRemaining);
            // The ticks let each step finish. The two steps left carry the player back over 2,1
            // onto the dynamite.
            Tick(200);
            player.Move(Direction.Left);
            Tick(200);
            player.Move(Direction.Left);
            Tick(200);
            Assert.Equal(1, Dynamite.DynamiteRemaining);

            // With Control held, Left meets the wall at 0,1, so no move starts and the stick stays
            // unlit.
            Key(Keys.ControlKey, true);
            Key(Keys.Left, true);
            Tick(40);
            Key(Keys.Left, false);
            Assert.Equal(1, Dynamite.DynamiteRemaining);
            Assert.Equal(1, player.TileX);

            // Control with Right starts a move into a free cell, which lights the stick on the
            // cell the player leaves.
            Key(Keys.Right, true);
            Tick(20);
            Key(Keys.Right, false);
            Assert.Equal(0, Dynamite.DynamiteRemaining);
            Assert.IsType<BurningDynamite>(l[1, 1]);
        }

        [Fact]
        public void BurningDynamiteExplodesAfterItsTimer() {
            Level l = Play(3, 3, new BurningDynamite(1, 1));
            // Tick runs whole 20 ms steps, so the first call stops short of TIMER and the second
            // passes it.
            Tick(BurningDynamite.TIMER - 100);
            Assert.IsType<BurningDynamite>(l[1, 1]);
            Tick(100);
            Assert.IsType<Explosion>(l[1, 1]);
        }

        [Fact]
        public void AnExplosionSpreadsKeepingTheLargerSaturationAndSparingWalls() {
            // The blast starts at saturation 1 in the middle. After nine ticks the corner wall
            // remains, the sand and the empty cell hold saturation 0, and the flint's cell holds
            // 2.
            Level l = Play(3, 3, new Wall(0, 0), new Sand(1, 0), new Flint(2, 2), new Explosion(1, 1, 1));
            Tick(180);
            Assert.IsType<Wall>(l[0, 0]);
            Assert.Equal(0, ((Explosion)l[1, 0]).Saturation);
            Assert.Equal(0, ((Explosion)l[0, 1]).Saturation);
            Assert.Equal(2, ((Explosion)l[2, 2]).Saturation);
        }

        [Fact]
        public void EnemiesTurnInTheirOwnOrder() {
            // The left-turning enemy's order: the first Walls entries get a wall beside the enemy
            // at 1,1, and it must step into the first free one.
            Point[] around = {Direction.Down, Direction.Left, Direction.Up, Direction.Right};
            // Each row: the cells walled around the enemy, then the step it takes.
            foreach(var c in new[] {
                    new {Left = true, Walls = 0, Step = Direction.Down},
                    new {Left = true, Walls = 1, Step = Direction.Left},
                    new {Left = true, Walls = 2, Step = Direction.Up},
                    new {Left = true, Walls = 3, Step = Direction.Right},
                    new {Left = false, Walls = 1, Step = Direction.Right},
                    new {Left = false, Walls = 2, Step = Direction.Up},
                    new {Left = false, Walls = 3, Step = Direction.Left}
            }) {
                // The right-turning enemy tries Down, Right, Up, Left, so with walls below and
                // right it steps Up.
                var order = c.Left ? around : new[] {Direction.Down, Direction.Right, Direction.Up, Direction.Left};
                AbstractEnemy e = c.Left ? (AbstractEnemy)new GoLeftEnemy(1, 1) : new GoRightEnemy(1, 1);
                Play(3, 3, order.Take(c.Walls).Select(d => (GameObject)new Wall(1 + d.X, 1 + d.Y)).Concat(new[] {e}).ToArray());
                Tick(20);
                Assert.Equal(c.Step, e.Velocity);
            }
        }

        [Fact]
        public void PlantsSpreadIntoFreeAndDiggableCellsAndFlintPlantsLeaveFlint() {
            // Row 1 alternates plants on even columns with sand on odd ones, over a row of walls
            // and under an empty row, so growth into free cells, into sand and against walls can
            // be told apart.
            var objects = Enumerable.Range(0, 21).Select(x => x % 2 == 0 ? (GameObject)new Plant(x, 1) : new Sand(x, 1))
                    .Concat(Enumerable.Range(0, 21).Select(x => new Wall(x, 2)));
            Level l = Play(21, 3, objects.ToArray());
            Tick(8000);
            Assert.Contains(Enumerable.Range(0, 21), x => l[x, 0] is Plant);
            Assert.Contains(Enumerable.Range(0, 21), x => x % 2 == 1 && l[x, 1] is Plant);
            Assert.All(Enumerable.Range(0, 21), x => Assert.IsType<Wall>(l[x, 2]));

            // The flint plant is boxed in by eight walls; after 10020 ms its cell holds flint.
            l = Play(3, 3, Enumerable.Range(0, 9).Select(i => i == 4 ? (GameObject)new PlantFlint(1, 1) : new Wall(i % 3, i / 3)).ToArray());
            Tick(10020);
            Assert.IsType<Flint>(l[1, 1]);
        }

        [Fact]
        public void WinningShowsTheDialogThenTheNextMap() {
            // With no win.1.bdm written, the level after win.0 is the end map.
            Map("win.end.bdm", 4, 3, new Player(1, 1));
            string first = Map("win.0.bdm", 4, 3, new Player(1, 1), new Diamond(2, 1));
            Game.DoLoadLevel(first);
            ((Player)Game.World[1, 1]).Move(Direction.Right);
            // Taking the only diamond pauses the game with the win dialog, and DoPause closes it
            // and loads the next map.
            Assert.True(Game.Paused);
            Assert.Equal("You found enough Diamonds!", Game.Dialog);
            Game.DoPause();
            Assert.Equal(Path.Combine(Temp, "win.end.bdm"), Game.World.FileName);
            Assert.False(Game.Paused);
        }

        [Fact]
        public void DyingShowsTheDialogThenResetsTheLevel() {
            // Crushed by a stone that falls one tile.
            Game.DoLoadLevel(Map("crush.bdm", 3, 6, new Stone(1, 1), new Player(1, 3)));
            // Dying reloads the map as a new object with the player back at its start.
            Level before = Game.World;
            Tick(500);
            Assert.Equal("You just died!", Game.Dialog);
            Game.DoPause();
            Assert.NotSame(before, Game.World);
            Assert.IsType<Player>(Game.World[1, 3]);

            // Caught by an enemy.
            Game.DoLoadLevel(Map("caught.bdm", 5, 3, new Player(1, 1), new GoLeftEnemy(2, 1)));
            // An enemy beside the player kills it on the first tick.
            Tick(20);
            Assert.Equal("You just died!", Game.Dialog);
            Game.DoPause();
            Assert.IsType<Player>(Game.World[1, 1]);
        }

        [Fact]
        public void ASavedMapLoadsWithTheSameObjectsAndAMissingOrForeignOneLoadsNothing() {
            Level l = Play(6, 3, new Sand(1, 1), new Stone(2, 2), new Wall(0, 0), new Diamond(3, 2), new Player(4, 1),
                    new Dynamite(5, 2), new GoRightEnemy(5, 0));
            string layout = Layout(l);
            string path = Path.Combine(Temp, "saved.bdm");
            File.Delete(path);
            l.Save(path);
            Game.DoLoadLevel(path);
            Assert.NotSame(l, Game.World);
            Assert.Equal(layout, Layout(Game.World));

            // A missing file loads as null, and DoLoadLevel then keeps the current level.
            Assert.Null(Level.Load(Path.Combine(Temp, "missing.bdm")));
            Game.DoLoadLevel(Path.Combine(Temp, "missing.bdm"));
            Assert.Equal(path, Game.World.FileName);

            // A damaged file keeps the level; one that holds no level is refused before any of its objects is made.
            string other = Path.Combine(Temp, "other.bdm");
            File.WriteAllBytes(other, new byte[0]);
            Game.DoLoadLevel(other);
            Assert.Equal(path, Game.World.FileName);
            using(var fs = File.Create(other))
                new BinaryFormatter().Serialize(fs, new ArrayList {"x"});
            Assert.Null(Level.Load(other));
        }

        [Fact]
        public void NextLevelGoesToTheNextNumberElseTheEndAndNoFurther() {
            string first = Map("serial.0.bdm", 3, 3);
            string second = Map("serial.1.bdm", 3, 3);
            string end = Map("serial.end.bdm", 3, 3);
            Game.DoLoadLevel(first);
            // NextLevel goes from 0 to 1, then, with no 2, to the end map, and from the end map it
            // stays put.
            Game.NextLevel();
            Assert.Equal(second, Game.World.FileName);
            Game.NextLevel();
            Assert.Equal(end, Game.World.FileName);
            Level last = Game.World;
            Game.NextLevel();
            Assert.Same(last, Game.World);
        }

        [Fact]
        public void TheShippedFirstMapCountsItsDiamondsAndLeadsToTheEnd() {
            Sheets();
            Game.Mode = eGameMode.Play;
            Game.DoLoadLevel(Path.Combine("maps", "Boulderdash.0.bdm"));
            // The shipped first map holds five diamonds, none taken yet, and NextLevel goes
            // straight to its end map.
            Assert.Equal(5, Game.World.DiamondsTotal);
            Assert.Equal(5, Game.World.DiamondsRemaining);
            Game.NextLevel();
            Assert.Equal(Path.Combine("maps", "Boulderdash.end.bdm"), Game.World.FileName);
        }
    }
}
