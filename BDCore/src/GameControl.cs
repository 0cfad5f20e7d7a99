using System;
using System.ComponentModel;
using System.Windows.Forms;
using BDCore.Helpers;

namespace BDCore
{
	/// <summary>
	/// A self-built WinForms control class for direct rendering and input.
	/// </summary>
	public class GameControl : Control
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Releases designer components before the base control handle is released.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.SuspendLayout ();
			// 
			// Control
			// 
			this.BackColor = System.Drawing.Color.DimGray;
			this.MinimumSize = new System.Drawing.Size (800, 600);
			this.Size = new System.Drawing.Size (800, 600);
			this.ClientSizeChanged += new System.EventHandler (this.GameControl_ClientSizeChanged);
			this.ResumeLayout (false);
		}



		#endregion
		public GameControl ()
		{
			InitializeComponent ();
			// UserPaint lets OnPaint and Paint handlers draw the control themselves.
			this.SetStyle (ControlStyles.UserPaint, true);
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);
			// At design time no core is attached, so the background is cleared here instead.
			if (DesignMode) {
				e.Graphics.Clear (this.BackColor);
			}
		}

		/// <summary>
		/// Skipping the background erase avoids a flicker between the clear and the back buffer
		/// blit.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs pevent)
		{
			// DON'T CALL BASE!!!!
		}

		private void GameControl_ClientSizeChanged (object sender, EventArgs e)
		{
			// Only sets a flag; the back buffer is rebuilt on the next tick by the loop thread.
			Graphic.ResizeRequired = true;
		}
	}
}
