/*
 * Loads an image into a Texture, counts the whole 32-pixel tiles that fit across and down, and
 * hands out Tile objects clamped to that grid. Loaded tilesets are kept in a static dictionary
 * keyed by file name without extension, and Get looks them up there.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections.Generic;

namespace BDCore.Helpers
{
	public sealed class Tileset : IDisposable
	{
		private Tileset (String file)
		{
			Log.Line ("  $ Loading Tileset '" + file + "'..");
			this.File = Path.GetFileNameWithoutExtension (file);
			this.Source = new Texture (System.Drawing.Image.FromFile (file));
			// Integer division drops partial tiles, so a 100-pixel-wide image gives 3 columns.
			this.WidthTiles = Source.Width / Tile.TILE_WIDTH;
			this.HeightTiles = Source.Height / Tile.TILE_HEIGHT;
		}

		public string File{ get; private set; }

		public Texture Source{ get; private set; }

		public int WidthTiles { get; private set; }

		public int HeightTiles { get; private set; }

		#region IDisposable implementation
		public void Dispose ()
		{
			this.Source.Dispose ();
		}
		#endregion

		public Tile GetTile (int x, int y)
		{
			// Out-of-range coordinates are clamped to the nearest edge tile, so an x of 0 becomes
			// 1.
			return new Tile (this, Utils.Bound (x, 1, WidthTiles), Utils.Bound (y, 1, HeightTiles));
		}

		#region Static

		static Tileset()
		{
			Tilesets = new Dictionary<String, Tileset> ();
		}

		public static Dictionary<String, Tileset> Tilesets{ get; private set; }

		public static Tileset LoadTileset (String file)
		{
			if (!System.IO.File.Exists (file))
				return null;
			Tileset t = new Tileset (file);
			// Dictionary.Add throws if a tileset with the same name is already loaded.
			Tilesets.Add (t.File, t);
			return t;
		}

		public static Tile Get (string tileset, int x, int y)
		{
			if (!Tilesets.ContainsKey (tileset))
				throw new ArgumentNullException ("tileset", "Tileset not found: " + tileset);
			return Tilesets [tileset].GetTile(x, y);
		}

		#endregion
	}
}
