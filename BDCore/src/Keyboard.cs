using System;
using System.Windows.Forms;
using BDCore.Helpers;
using System.Runtime.CompilerServices;

namespace BDCore
{
	/// <summary>
	/// Provides keyboard input.
	/// </summary>
	public static class Keyboard
	{
		/// <summary>
		/// Synchronized accessors lock the subscriber lists during add and remove.
		/// </summary>
		public static event PreviewKeyDownEventHandler KeyPress {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				kP += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				kP -= value;
			}
		}

		public static event KeyEventHandler KeyDown {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				kD += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				kD -= value;
			}
		}

		public static event KeyEventHandler KeyUp {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				kU += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				kU -= value;
			}
		}

		/// <summary>
		/// Initialize keyboard interface.
		/// </summary>
		public static void Init ()
		{
			Log.Line ("+ Keyboard Init");
			// Requires Core.GameControl to be set, so this runs after Core assigns it.
			Core.GameControl.PreviewKeyDown += OnPreviewKeyDown;
			Core.GameControl.KeyDown += OnKeyDown;
			Core.GameControl.KeyUp += OnKeyUp;
		}

		private static event PreviewKeyDownEventHandler kP;

		private static void OnPreviewKeyDown (object sender, PreviewKeyDownEventArgs e)
		{
			if (kP != null)
				kP (sender, e);
		}

		private static event KeyEventHandler kD;

		/// <summary>
		/// Called when a key is downed.
		/// </summary>
		private static void OnKeyDown (object sender, KeyEventArgs e)
		{
			if (kD != null)
				kD (sender, e);
			// On Unix PreviewKeyDown handlers are raised from KeyDown instead, after KeyDown
			// subscribers.
			if (Environment.OSVersion.Platform == PlatformID.Unix && kP != null) {
				// Mono doesn't call PreviewKeyDown events.. I'm pretty sure
				// that this is standard behaviour if an event is subscribed 
				// manually outside of WinForms tellings
				kP (sender, new PreviewKeyDownEventArgs (e.KeyCode));
			}
		}

		private static event KeyEventHandler kU;

		/// <summary>
		/// Called when a key is upped.
		/// </summary>
		private static void OnKeyUp (object sender, KeyEventArgs e)
		{
			if (kU != null)
				kU (sender, e);
		}

		/// <summary>
		/// Deinitializes keyboard interface.
		/// </summary>
		public static void Deinit ()
		{
			Log.Line ("- Keyboard Deinit");
			Core.GameControl.KeyDown -= OnKeyDown;
			Core.GameControl.KeyUp -= OnKeyUp;
			Core.GameControl.PreviewKeyDown -= OnPreviewKeyDown;
		}
	}
}
