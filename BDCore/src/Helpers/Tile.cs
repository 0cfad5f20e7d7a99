/*
 * Refers to one 32-by-32 cell of a Tileset by 1-based column and row, and copies that cell onto a
 * target Texture at a given point.
 */
using System.Drawing;

namespace BDCore.Helpers
{
	public class Tile : ISprite
	{
		public Tile (Tileset s, int x, int y)
		{
			this.TileSet = s;
			this.TileX = x;
			this.TileY = y;
		}

		public const int TILE_HEIGHT = 32;

		public const int TILE_WIDTH = 32;

		public Tileset TileSet{ get; private set; }

		public int TileX { get; private set; }

		public int TileY { get; private set; }

		#region ISprite implementation
		public void Render (Texture t, int elapsed, Point position)
		{
			// Coordinates are 1-based: tile (2, 3) takes pixels starting at x 32, y 64.
			Rectangle src = new Rectangle ((TileX - 1) * TILE_WIDTH, (TileY - 1) * TILE_HEIGHT, TILE_WIDTH,
						     TILE_HEIGHT);
			Rectangle dst = new Rectangle (position.X, position.Y, src.Width, src.Height);
			Draw.Blit2D (this.TileSet.Source, t, src, dst);
		}
		#endregion
	}
}
