/*
 * Loads settings from an XML file in the user's application-data folder when the type is first
 * used, or creates defaults and writes them there when no file exists. Instance holds the single
 * shared settings object. Reset restores defaults in memory only, and Save rewrites the file from
 * Instance.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BDCore
{
	/// <summary>
	/// Customizable program configuration.
	/// </summary>
	[Serializable]
	public sealed class Config
	{
		static Config ()
		{
			Load ();
		}

		/// <summary>
		/// Initializes an empty instance of the <see cref="Config"/> sealed class.
		/// </summary>
		private Config ()
		{
			this.SetDefaultSettings ();
		}

		/// <summary>
		/// The current instance of config.
		/// </summary>
		public static Config Instance { get; private set; }

		/// <summary>
		/// The filename where the config is saved.
		/// </summary>
		private static String FileName {
			get {
				string rtn = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData) + "\\";
				// For example, an executable named Boulder.exe gives Boulder.cfg in the
				// application-data folder.
				return rtn + Path.GetFileNameWithoutExtension (Application.ExecutablePath) + ".cfg";
			}
		}

		public static void Load ()
		{
			if (File.Exists (FileName)) {
				// Config exists, load
				using (FileStream f = new FileStream (FileName, FileMode.Open, FileAccess.Read)) {
					Log.Line ("  $ Loading Config from " + Path.GetFileName (FileName) + " ..");
					Instance = (Config)new XmlSerializer (typeof(Config)).Deserialize (f);
				}
			} else {
				// Create standard config
				Log.Line ("  $ Creating standard Config at " + Path.GetFileName (FileName) + " ..");
				Instance = new Config ();
				// Writes the defaults at once so the next Load finds a file.
				Save ();
			}
		}

		public static void Reset ()
		{
			Log.Line ("  $ Resetting Config " + Path.GetFileName (FileName) + " ..");
			// Changes only the in-memory values; the file keeps the old ones until Save runs.
			Instance.SetDefaultSettings ();
		}

		public static void Save ()
		{
			// Truncate
			using (FileStream f = new FileStream (FileName, FileMode.Create, FileAccess.Write)) {
				Log.Line ("  $ Saving Config to " + Path.GetFileName (FileName) + " ..");
				// FileMode.Create empties any existing file first, so the written XML fully
				// replaces the old settings.
				new XmlSerializer (typeof(Config)).Serialize (f, Instance);
				f.Flush ();
			}
		}

		public Boolean RenderBackground{ get; set; }

		public String LastLevel { get; set; }

		public int MaximumGameFPS { get; set; }

		public int MaximumRenderFPS { get; set; }

		public float TimeScale { get; set; }

		private void SetDefaultSettings ()
		{
			this.RenderBackground = false;
			this.LastLevel = "maps\\Boulderdash.0.bdm";
			this.MaximumGameFPS = 66;
			this.MaximumRenderFPS = 33;
			this.TimeScale = 1;
		}
	}
}
