using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace BDCore
{
	/// <summary>
	/// Core static class for the game.
	/// </summary>
	public static class Core
	{
		/// <summary>
		/// The form has been shown.
		/// </summary>
		public static bool FormShown { get; private set; }
		/// <summary>
		/// The time that the framework was started, in ticks.
		/// </summary>
		private static Int64 StartTime { get; set; }
		/// <summary>
		/// The current framework time since StartTime, in ticks.
		/// </summary>
		public static Int64 Time { get { return GetTicks () - StartTime; } }
		/// <summary>
		/// The current framework time since StartTime as human-readable string.
		/// </summary>
		public static String TimeString { get { return new TimeSpan (0, 0, 0, 0, (int)Time).ToString (); } }
		/// <summary>
		/// The boolean flag for the game loop.
		/// </summary>
		public static Boolean Running { get; private set; }
		/// <summary>
		/// The average render FPS rate.
		/// </summary>
		public static Double FPS { get; private set; }
		/// <summary>
		/// The main device being used to display 2D graphics.
		/// </summary>
		public static GameControl GameControl { get; private set; }
		/// <summary>
		/// The form that GameControl belongs to.
		/// </summary>
		public static Form GameForm{ get; private set; }

		/// <summary>
		/// Initializes the core.
		/// </summary>
		public static void Init (GameControl c)
		{
			// A second Init while running is ignored.
			if (Running)
				return;
			// Without a parent form the core stays uninitialised and Running remains false.
			GameForm = c.FindForm ();
			if (GameForm == null)
				return;
			Running = true;
			GameControl = c;
			FormShown = true;
			// Log.Line reads Time, so StartTime is set before the log opens.
			StartTime = GetTicks ();
			Log.Init ();
			Log.Line ("+ Core Init()");
			Log.Line ("  Current Directory: " + Environment.CurrentDirectory + " (" + Path.GetFullPath (Environment.CurrentDirectory) + ")");
			// Setup events
			GameForm.FormClosing += OnFormClosing;
			// Official inits
			Graphic.Init ();
			// Graphic and Keyboard hook GameControl, so it must be assigned before these calls.
			Keyboard.Init ();
			// Start application thread
			Thread t = new Thread (ApplicationThread);
			// Background thread so it cannot keep the process alive after the main thread exits.
			t.IsBackground = true;
			// Windows Forms needs a single-threaded apartment for the form it shows.
			t.SetApartmentState (ApartmentState.STA);
			t.Start ();
			Thread.Sleep (0);
		}

		/// <summary>
		/// Deinitializes the core.
		/// </summary>
		public static void Deinit ()
		{
			if (!Running)
				return;
			// Deinit blocks until the form closing event clears FormShown, polling every 300 ms.
			Log.Line ("- Core Deinit()");
			Running = false;
			while (FormShown)
				Thread.Sleep (300);
			// Keyboard and Graphic unhook before Log closes so their lines still reach the file.
			GameForm.FormClosing -= OnFormClosing;
			Keyboard.Deinit ();
			Graphic.Deinit ();
			Config.Save ();
			Log.Deinit ();
		}

		/// <summary>
		/// Called whenever the application needs to tick.
		/// </summary>
		public static event TickDelegate OnApplicationTick;

		/// <summary>
		/// Handles the application thread - Main logic entry point.
		/// </summary>
		private static void ApplicationThread ()
		{
			// With the default of 33 this is 30 ms per tick; a value of 0 throws on division.
			Int32 minFixedDelta = 1000 / Config.Instance.MaximumRenderFPS;
			Thread.Sleep (0); // Yield
			Log.Line ("  Form Thread Start {" + Thread.CurrentThread.ManagedThreadId + "}");
			// Show form now
			GameForm.Show ();
			// Pumps pending messages so the form appears before the first tick.
			Application.DoEvents ();
			// Start loop AFTER form is shown
			// Start main application loop
			while (Running && FormShown) {
				// Call tick
				long startTick = Time;
				if (OnApplicationTick != null)
					OnApplicationTick (GameControl);
				// Messages for the form are pumped on this thread between ticks.
				Application.DoEvents ();
				int elapsed = (int)(Time - startTick);
				// Fix fps
				Sleep (Math.Max (minFixedDelta - elapsed, 0));
				// Running average weighting the newest frame by one tenth; the Max guards a zero
				// interval.
				FPS = (9 * FPS + 1000.0 / Math.Max (Time - startTick, 1)) / 10;
			}
			// Closes the form when the loop ended because Running was cleared rather than by the
			// user.
			if (FormShown && !GameForm.Disposing) {
				GameForm.Close ();
			}
			Application.DoEvents ();
			Log.Line ("  Form Thread Stop {" + Thread.CurrentThread.ManagedThreadId + "}");
		}

		private static void OnFormClosing (object sender, FormClosingEventArgs e)
		{
			FormShown = false;
		}

		/// <summary>
		/// Delay the application execution by the specified milliseconds.
		/// </summary>
		public static void Sleep (Int32 ms)
		{
			if (ms < 0) {
				return;
			}
			Thread.Sleep (ms);
		}


		/// <summary>
		/// Returns the current UTC time in milliseconds.
		/// </summary>
		private static Int64 GetTicks ()
		{
			// Milliseconds since year one in UTC; Time subtracts StartTime to make it relative.
			return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
		}
	}
}
