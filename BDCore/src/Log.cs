/*
 * Writes timestamped lines to the console and to a log file named after the executable. It first
 * tries the current directory and falls back to the application-data folder if opening the file
 * there fails.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BDCore
{
	public static class Log
	{
		private static readonly String m_LogFile = Path.GetFileNameWithoutExtension (Application.ExecutablePath) + ".log";

		private static StreamWriter m_Log;

		public static void Init ()
		{
			string loc = "";
			try {
				m_Log = new StreamWriter (loc + m_LogFile, false);
			} catch (Exception) {
				loc = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData) + "\\";
				m_Log = new StreamWriter (loc + m_LogFile, false);
			}
			Log.Line ("=====================");
			Log.Line ("+ Boulderdash Init");
			Log.Line ("=====================");
		}

		public static void Deinit ()
		{
			Log.Line ("=====================");
			Log.Line ("- Boulderdash Deinit");
			Log.Line ("=====================");
			Log.Line ("I'm done.");
			lock (m_Log) {
				m_Log.Flush ();
				m_Log.Close ();
			}
			m_Log = null;
		}

		public static Boolean Line (Object l)
		{
			// Before Init or after Deinit, lines are dropped and false is returned.
			if (m_Log == null)
				return false;
			String line = "[" + Core.TimeString + "] " + (l ?? "(null)");
			Console.WriteLine (line);
			// The lock keeps writes from different threads from interleaving.
			lock (m_Log) {
				m_Log.WriteLine (line);
				m_Log.Flush ();
			}
			return true;
		}
	}
}
