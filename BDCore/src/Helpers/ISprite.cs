/*
 * Contract for anything that draws itself onto a Texture at a given point.
 */
using System.Drawing;
namespace BDCore.Helpers
{
	public interface ISprite
	{
		void Render (Texture t, int elapsed, Point position);
	}
}
