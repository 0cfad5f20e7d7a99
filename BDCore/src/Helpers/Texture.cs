using System;
using System.Drawing;

namespace BDCore.Helpers
{
	/// <summary>
	/// Texture class for the managed renderer.
	/// </summary>
	public sealed class Texture : IDisposable
	{
		/// <summary>
		/// The image passed in is converted and then disposed.
		/// </summary>
		public Texture (Image i)
		{
			this.Bitmap = Draw.GetCompatible (i);
			this.Width = Bitmap.Width;
			this.Height = Bitmap.Height;
			this.Graphics = Graphics.FromImage (Bitmap);
		}

		/// <summary>
		/// The new bitmap is converted and disposed by the other constructor, then cleared to
		/// black.
		/// </summary>
		public Texture (Size size) : this(new Bitmap (size.Width, size.Height))
		{
			this.Graphics.Clear (Color.Black);
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		public int Width{ get; private set; }

		/// <summary>
		/// Gets the height.
		/// </summary>
		public int Height{ get; private set; }

		/// <summary>
		/// Gets the bitmap that is being rendered.
		/// </summary>
		public Image Bitmap{ get; private set; }

		/// <summary>
		/// Gets the graphics surface.
		/// </summary>
		public Graphics Graphics{ get; private set; }

		public void Dispose ()
		{
			this.Bitmap.Dispose ();
			this.Graphics.Dispose ();
			// No finalizer is declared, so this call has no effect.
			GC.SuppressFinalize (this);
		}
	}
}
