using System;

namespace DravaTor
{
	/// <summary>
	/// Log: pripoji datovany radek s urovni (N = zaznam, V = podrobnost, E = chyba) do souboru
	/// Log.txt vedle programu
	/// </summary>
	class L
	{
		private static readonly string LogPath = AppDomain.CurrentDomain.BaseDirectory + "Log.txt";

		public static void N( string text ) 
		{
			Write( "N", text );
		}

		public static void V( string text ) 
		{
			Write( "V", text );
		}

		public static void E( string text, Exception ex ) 
		{
			Write( "E", text + " " + ex );
		}

		private static void Write( string level, string text ) 
		{
			// A failing write must never stop the program, so any error is swallowed.
			try 
			{
				Files.WriteLine( LogPath, DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + " " + level + " " + text );
			} 
			catch {}
		}
	}
}
