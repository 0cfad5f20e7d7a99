using System.Runtime.CompilerServices;
using BDCore.Helpers;
using System.Windows.Forms;
using System.Drawing;

namespace BDCore
{
	/// <summary>
	/// A delegate used for maintaining a render target.
	/// </summary>
	public delegate void RenderDelegate (Texture t);

	/// <summary>
	/// A static class to provide 2D graphics rendering to the game core.
	/// </summary>
	public static class Graphic
	{
		/// <summary>
		/// The backbuffer.
		/// </summary>
		private static Texture m_BackBuffer;

		/// <summary>
		/// Gets the surface that is being rendered.
		/// </summary>
		public static Graphics Surface { get { return m_BackBuffer.Graphics; } }

		/// <summary>
		/// Gets the backbuffer width.
		/// </summary>
		public static int Width { get { if (m_BackBuffer == null) return 0; return m_BackBuffer.Bitmap.Width; } }

		/// <summary>
		/// Gets the backbuffer height.
		/// </summary>
		public static int Height { get { if (m_BackBuffer == null) return 0; return m_BackBuffer.Bitmap.Height; } }

		/// <summary>
		/// The handler to post to when a re-draw should occur. Guaranteed thread safe.
		/// </summary>
		public static event RenderDelegate Render;

		/// <summary>
		/// Do the back buffer need to be refreshed due to a form resize?
		/// </summary>
		/// <value><c>true</c> if resize required; otherwise, <c>false</c>.</value>
		public static bool ResizeRequired { get; set; }

		/// <summary>
		/// Initializes 2D rendering on the game control.
		/// </summary>
		public static void Init ( )
		{
			// Requires Core.GameControl to be set before this runs.
			Log.Line ("+ Graphic Init()");
			// Create back buffer
			Resize (Core.GameControl);
			// Hook 
			Core.OnApplicationTick += OnAppTick;
			// Painting uses the same path as ticks, so a Paint from Windows redraws the frame.
			Core.GameControl.Paint += OnPaint;
		}

		/// <summary>
		/// (Re)Create the backing store.
		/// </summary>
		public static void Resize (Control ctrl)
		{
			// The old buffer is disposed first, so Surface must not be held across a resize.
			if (m_BackBuffer != null)
				m_BackBuffer.Dispose ();
			Log.Line ("  (Re)Creating Backbuffer... " + ctrl.ClientSize);
			m_BackBuffer = new Texture (ctrl.ClientSize);
		}

		/// <summary>
		/// Deinitializes 2D rendering on the game control.
		/// </summary>
		public static void Deinit ( )
		{
			Log.Line ("- Graphic Deinit()");
			Core.OnApplicationTick -= OnAppTick;
			Core.GameControl.Paint -= OnPaint;
			// Unload backbuffer
			Log.Line ("  Disposing Backbuffer...");
			m_BackBuffer.Dispose ();
			// Unload remaining images
			Log.Line ("  Unloading Tilesets...");
			// Tilesets are disposed but stay in the dictionary.
			foreach (Tileset t in Tileset.Tilesets.Values) {
				t.Dispose ();
			}
		}


		/// <summary>
		/// Renders the current back buffer contents to the graphics surface.
		/// </summary>
		public static void RenderToGraphics (Graphics target)
		{
			// Subscribers draw into the back buffer; without any, it is filled with the control
			// colour.
			if (Render != null)
				Render (m_BackBuffer);
			else
				m_BackBuffer.Graphics.Clear (Color.DimGray);
			// Copied at its own pixel size with no scaling.
			Graphic.Blit (m_BackBuffer, target);
		}

		/// <summary>
		/// Blit the specified target and g.
		/// </summary>
		private static void Blit (Texture t, Graphics g)
		{
			g.DrawImageUnscaled (t.Bitmap, 0, 0);
		}

		/// <summary>
		/// Called when a Paint() event occurs.
		/// </summary>
		private static void OnPaint (object sender, PaintEventArgs e)
		{
			RenderToGraphics (e.Graphics);
		}

		/// <summary>
		/// Called when a Tick() event occurs.
		/// </summary>
		private static void OnAppTick (GameControl c)
		{
			// Resize runs here on the loop thread rather than in the size change handler.
			if (ResizeRequired) {
				Resize (c);
				ResizeRequired = false;
			}
			// A Graphics object is created and disposed per tick to draw straight to the control.
			using (Graphics g = c.CreateGraphics ()) {
				RenderToGraphics (g);
			}
		}
	}
}
