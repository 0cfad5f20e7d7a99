using System.Drawing;
using System.Drawing.Imaging;

namespace BDCore.Helpers
{
	internal static class Draw
	{
		public const PixelFormat FORMAT = PixelFormat.Format32bppPArgb;

		/// <summary>
		/// Gets a CI Image from a Image.
		/// </summary>
		/// <param name="src">The source Image.</param>
		public static Image GetCompatible (Image src)
		{
			// Copied into premultiplied ARGB, which GDI+ draws faster.
			Bitmap bmp = new Bitmap (src.Width, src.Height, FORMAT);
			using (Graphics g = Graphics.FromImage (bmp)) {
				g.DrawImage (src, 0, 0, src.Width, src.Height);
			}
			// The source image is disposed, so callers must not use it afterwards.
			src.Dispose ();
			return bmp;
		}

		/// <summary>
		/// Blits one Texture to another.
		/// </summary>
		/// <param name="source">The source Texture.</param>
		/// <param name="dest">The destination Texture.</param>
		/// <param name="srcRect">The area of the source Texture to take.</param>
		/// <param name="destRect">The area of the dest Texture to draw into.</param>
		public static void Blit2D (Texture source, Texture dest, RectangleF srcRect, RectangleF destRect)
		{
			// Draws that raise ArgumentException are silently dropped.
			try {
				dest.Graphics.DrawImage (source.Bitmap, destRect, srcRect, GraphicsUnit.Pixel);
			} catch (System.ArgumentException) {
				// Something is out of bounds.....
			}
		}
	}
}
