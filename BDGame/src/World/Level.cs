using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BDCore;
using BDCore.Helpers;
using BDGame.Helpers;
using BDGame.World.Interfaces;
using BDGame.World.Items;
using BDGame.World.Livings;
using BDGame.World.Solids;
using BDGame.World.Stones;

namespace BDGame.World {
    /// <summary>
    ///     A level is the actual game field, holds all the elements.
    /// </summary>
    [Serializable]
    internal sealed class Level {
        private GameObject[,] Tiles { get; set; }

        /// <summary>
        ///     Instances a new Level.
        /// </summary>
        /// <param name="w">Width in floor tiles</param>
        /// <param name="h">Height in floor tiles</param>
        /// <param name="name">The level name</param>
        public Level(int w, int h, String name) {
            Tiles = new GameObject[w, h];
            Name = name;
            Width = w;
            Height = h;
        }

        /// <summary>
        ///     The current level name.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        ///     Width in floor tiles.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        ///     Height in floor tiles.
        /// </summary>
        public int Height { get; private set; }


        /// <summary>
        ///     The total amount of diamonds in this level.
        /// </summary>
        public int DiamondsTotal { get; private set; }

        /// <summary>
        ///     The accessable amount of diamonds in this level.
        /// </summary>
        public int DiamondsRemaining { get; set; }

        /// <summary>
        ///     The current file name of the level.
        /// </summary>
        public String FileName { get; private set; }

        /// <summary>
        ///     Gets or sets a game object at a given position.
        /// </summary>
        public GameObject this[int x, int y] {
            get {
                x = x.Bound(0, Width - 1);
                y = y.Bound(0, Height - 1);

                return Tiles[x, y];
            }
            set {
                x = x.Bound(0, Width - 1);
                y = y.Bound(0, Height - 1);

                Tiles[x, y] = value;
            }
        }

        /// <summary>
        ///     Advances all active game objects by the elapsed time.
        /// </summary>
        /// <param name="elapsed"></param>
        public void Tick(int elapsed) {
            //heightwise because of falling gravity opposition.
            for(int y = Height - 1; y >= 0; y--)
                for(int x = 0; x < Width; x++) {
                    GameObject o = Tiles[x, y];
                    if(o == null || !o.Active)
                        continue;
                    o.Tick(elapsed);
                }
        }

        /// <summary>
        ///     Renders the complete game field considering a given offset.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="offset"></param>
        /// <param name="xStart"></param>
        /// <param name="yStart"></param>
        /// <param name="xEnd"></param>
        /// <param name="yEnd"></param>
        /// <param name="elapsed"></param>
        public void Render(Texture t, Point offset, int xStart, int yStart, int xEnd, int yEnd, int elapsed) {
            RenderBackground(t, offset, xStart, yStart, xEnd, yEnd);

            for(int y = yStart; y < yEnd; y++)
                for(int x = xStart; x < xEnd; x++) {
                    GameObject o = this[x, y];
                    if(o != null)
                        o.Render(t, offset, elapsed);
                }
        }

        private static void RenderBackground(Texture t, Point offset, int xStart, int yStart, int xEnd, int yEnd) {
            if(!Config.Instance.RenderBackground)
                return;

            Tile b = Tileset.Get("background", 1, 1);
            for(int y = yStart; y < yEnd; y++)
                for(int x = xStart; x < xEnd; x++) {
                    b.Render(t, 0, new Point(offset.X + x * Tile.TILE_WIDTH, offset.Y + y * Tile.TILE_HEIGHT));
                }
        }

        /// <summary>
        ///     Adds an object to the current game field and overrides the
        ///     cell with that game object.
        /// </summary>
        /// <param name="o"></param>
        public void AddEditor(GameObject o) {
            lock(Tiles) {
                o.World = this;
                o.Load();
                Tiles[o.TileX, o.TileY] = o;
            }
        }

        /// <summary>
        ///     Adds an object to the current game field and overrides the
        ///     cell with that game object.
        /// </summary>
        /// <param name="o"></param>
        public void AddRuntime(GameObject o) {
            lock(Tiles) {
                GameObject b = Tiles[o.TileX, o.TileY];
                if(b != null) {
                    b.Deactivate();
                    b.Remove();
                }

                o.World = this;
                o.Load();
                if(o.CanActivate())
                    o.Activate();

                Tiles[o.TileX, o.TileY] = o;
            }
        }

        /// <summary>
        ///     Adds by type a GameObject at a given position.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddEditor(Type t, int x, int y) {
            AddEditor((GameObject)Activator.CreateInstance(t, new object[] {x, y}));
        }

        public void Activate(int x, int y) {
            GameObject[] objects = new[] {
                    this[x - 1, y - 1], this[x, y - 1], this[x + 1, y - 1],
                    this[x - 1, y], this[x, y], this[x + 1, y],
                    this[x - 1, y + 1], this[x, y + 1], this[x + 1, y + 1]
            };
            foreach(var o in objects) {
                if(o == null || !o.CanActivate())
                    continue;
                o.Activate();
            }
        }

        /// <summary>
        ///     Prepares the current level object instance for game window
        ///     re-assignment.
        /// </summary>
        public void Prepare() {
            if(Game.Mode != eGameMode.Play)
                return;

            Log.Line("  Preparing World..");
            DiamondsTotal = 0;
            for(int y = 0; y < Height; y++)
                for(int x = 0; x < Width; x++) {
                    GameObject o = Tiles[x, y];
                    if(o is ICollectableDiamond)
                        DiamondsTotal++;
                    if(o == null || !o.CanActivate())
                        continue;
                    o.Activate();
                }
            DiamondsRemaining = DiamondsTotal - DiamondsTotal / 10;
            GC.Collect();
        }

        /// <summary>
        ///     Unloads the level from memory and deactivates all objects.
        /// </summary>
        public void Unload() {
            if(Game.Mode != eGameMode.Play)
                return;

            Log.Line("  Unloading World..");
            for(int y = 0; y < Height; y++)
                for(int x = 0; x < Width; x++) {
                    GameObject o = Tiles[x, y];
                    if(o == null || !o.Active)
                        continue;
                    o.Deactivate();
                }
        }

        /// <summary>
        ///     Reassigns sprites for all level objects in the current
        ///     level object register. Used after serializing a level object.
        /// </summary>
        public void ReloadObjects() {
            for(int x = Tiles.GetLowerBound(0), xMax = Tiles.GetUpperBound(0); x <= xMax; x++) {
                for(int y = Tiles.GetLowerBound(1), yMax = Tiles.GetUpperBound(1); y <= yMax; y++) {
                    GameObject go = Tiles[x, y];
                    if(go != null)
                        go.Load();
                }
            }
        }

        /// <summary>
        ///     Saves the model to a given file location.
        /// </summary>
        /// <param name="file"></param>
        public void Save(String file) {
            Unload();
            using(var fs = new FileStream(file, FileMode.Create, FileAccess.Write)) {
                FileName = file;
                var bf = new BinaryFormatter();
                bf.Serialize(fs, this);
                fs.Flush();
            }
            Prepare();
        }

        /// <summary>
        ///     Loads a level from a given file or seed.
        /// </summary>
        /// <param name="file"></param>
        public static Level Load(String file) {
            if(file == "random")
                return GenerateRandomLevel();

            int seed;
            if(file.StartsWith("rnd") && Int32.TryParse(file.Substring(3), out seed))
                return GenerateRandomLevel(seed);

            if(!File.Exists(file))
                return null;

            using(var fs = new FileStream(file, FileMode.Open, FileAccess.Read)) {
                var bf = new BinaryFormatter {Binder = new LevelBinder()};
                Level lvl;
                try {
                    lvl = (Level)bf.Deserialize(fs);
                } catch(SerializationException) {
                    // A damaged file, or one naming a type that no level holds, loads nothing.
                    return null;
                }

                lvl.FileName = file;
                lvl.ReloadObjects();
                return lvl;
            }
        }

        /// <summary>
        ///     Generates a kind of random level
        /// </summary>
        /// <returns></returns>
        public static Level GenerateRandomLevel(int? seed = null) {
            int s = seed ?? Environment.TickCount;
            var random = new Random(s);

            var lvl = new Level(random.Next(40, 100), random.Next(30, 75), "Random Level");
            lvl.FileName = "rnd" + s;

            //base fields
            for(int x = 0; x < lvl.Width; x++) {
                for(int y = 0; y < lvl.Height; y++) {
                    lvl.AddEditor(new Sand(x, y));
                }
            }

            //add stones
            int stoneBorder = (int)Math.Sqrt(lvl.Width * lvl.Height);
            for(int i = 1, len = stoneBorder * random.Next(7, 14); i <= len; i++) {
                lvl.AddEditor(new Stone(random.Next(1, lvl.Width - 1), random.Next(1, lvl.Height - 1)));
            }

            //add diggers and grids
            if(random.Next(0, 100) < 30) {
                for(int i = 1, len = stoneBorder / random.Next(1, 4); i <= len; i++) {
                    lvl.AddEditor(new Flint(random.Next(1, lvl.Width - 1), random.Next(1, lvl.Height - 1)));
                }
            } else {
                for(int i = 1, len = stoneBorder * random.Next(2, 6); i <= len; i++) {
                    lvl[random.Next(1, lvl.Width - 1), random.Next(1, lvl.Height - 1)] = null;
                }
            }

            //add diamonds
            for(int i = 1, len = stoneBorder * 2 / 3; i <= len; i++) {
                lvl.AddEditor(new Diamond(random.Next(1, lvl.Width - 1), random.Next(1, lvl.Height - 1)));
            }

            //add omni's
            if(random.Next(0, 100) < 30) {
                for(int i = 1, len = stoneBorder / 5; i <= len; i++) {
                    lvl.AddEditor(new DiamondStone(random.Next(1, lvl.Width - 1), random.Next(1, lvl.Height - 1)));
                }
            }

            //border walls
            for(int x = 0; x < lvl.Width; x++) {
                lvl.AddEditor(new Wall(x, 0));
                lvl.AddEditor(new Wall(x, lvl.Height - 1));
            }
            for(int y = 1; y < lvl.Height - 1; y++) {
                lvl.AddEditor(new Wall(0, y));
                lvl.AddEditor(new Wall(lvl.Width - 1, y));
            }

            //random point
            int spotX = random.Next(3, lvl.Width - 3);
            int spotY = random.Next(3, lvl.Height - 3);

            //dynamite
            for(int i = spotX - 1; i <= spotX + 1; i++) {
                for(int j = spotY - 1; j <= spotY + 1; j++) {
                    lvl.AddEditor(new Dynamite(i, j));
                }
            }

            //player
            lvl.AddEditor(new Player(spotX, spotY));

            return lvl;
        }

        /// <summary>
        ///     Lets a level file name only the game's own types and the points they hold.
        /// </summary>
        private sealed class LevelBinder : SerializationBinder {
            public override Type BindToType(String assemblyName, String typeName) {
                Type t = typeName == typeof(Point).FullName ? typeof(Point) : typeof(Level).Assembly.GetType(typeName);
                if(t == null)
                    throw new SerializationException("A level file may not hold the type '" + typeName + "'.");
                return t;
            }
        }
    }
}
