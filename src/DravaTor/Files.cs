#region Header
//-----------------------------------------------------
// Project  : LordeVo
// Name     : Files  
//-----------------------------------------------------
#endregion
using System.IO;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace DravaTor
{
	/// <summary>
	/// Summary description: Nastroje pro praci se textovymi soubory
	/// </summary>
	class Files
	{
		/// <summary>
		/// Precte textovy soubor
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <param name="encoding">Kodovani souboru</param>
		/// <returns></returns>
		public static string Read( string path, Encoding encoding ) 
		{
			// A missing or unreadable file gives an empty string instead of an exception.
			string data = "";

			if ( File.Exists(path) ) 
			{
				// Any read error is swallowed, so an empty result cannot tell a failure apart from
				// an empty file.
				try 
				{
					using ( StreamReader sr = new StreamReader( path, encoding ) ) 
					{
						data = sr.ReadToEnd();
					}
				} 
				catch {}
			}
			return data;
		}
		/// <summary>
		/// Precte textovy soubor, pouzije kodovani systemovych nastaveni
		/// </summary>
        /// <param name="path">Umisteni souboru</param>
        /// <returns></returns>
        public static string Read( string path ) 
		{
			// Encoding.Default is the system ANSI code page, so text in another encoding may
			// decode wrongly.
			return Read( path, Encoding.Default );
		}
        
		/// <summary>
		/// Precte radky textoveho souboru, pouzije kodovani systemovych nastaveni
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <returns></returns>
		public static string[] ReadLines( string path ) 
		{
			return ReadLines ( path, Encoding.Default );
		}
        
		
		/// <summary>
		/// Precte radky textoveho souboru
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <param name="encoding">Kodovani souboru</param>
		/// <returns></returns>
		public static string[] ReadLines( string path, Encoding encoding ) 
		{
			List<string> list = new List<string>();

			// A missing or unreadable file gives an empty array; an error partway through still
			// returns the lines read so far.
			if ( File.Exists(path) ) 
			{
				try 
				{
					using ( StreamReader sr = new StreamReader( path, encoding ) ) 
					{
						// Peek returns -1 at end of stream, which ends the loop.
						while ( sr.Peek() >= 0 ) 
						{
							list.Add( sr.ReadLine() );
						}
					}
				} catch {}
			}
			return list.ToArray();
		}



		/// <summary>
		/// Precte textovy soubor, pri chybe vrati prazdny retezec
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <returns></returns>
		public static string ReadTryCatch( string path ) 
		{
			return Read( path );
		}

		/// <summary>
		/// Precte radky textoveho souboru, pri chybe vrati prectene radky
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <returns></returns>
		public static List<string> ReadLinesTryCatch( string path ) 
		{
			return new List<string>( ReadLines( path ) );
		}

		/// <summary>
		/// Smaze soubor, chyba mazani je ignorovana
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		public static void DeleteTryCatch( string path ) 
		{
			try 
			{
				File.Delete( path );
			} 
			catch {}
		}



		/// <summary>
		/// Precte obsah stream
		/// </summary>
		/// <param name="path">Plna cesta k souboru</param>
		/// <returns></returns>
		public static byte[] ReadStream( string path ) 
		{
			// Unlike Read, this throws when the file is missing or locked.
			using ( FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read) ) 
			{
				byte[] ds = new byte[fs.Length];
				fs.Read( ds, 0, ds.Length );
				return ds;
			}
		}



		/// <summary>
		/// Zapise hodnotu do textoveho souboru
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <param name="value">Vkladana hodnota</param>
		/// <param name="encoding">Kodovani souboru</param>
		public static void Write( string path, string value, Encoding encoding ) 
		{
			// The append flag false truncates any existing file.
			using ( StreamWriter fs = new StreamWriter( path, false, encoding ) ) 
			{
				fs.Write( value );
			}
		}
		/// <summary>
		/// Zapise hodnotu do textoveho souboru, zadne BOM, puvodni data budou smazana
		/// </summary>
		/// <param name="path"></param>
		/// <param name="value"></param>
		public static void Write( string path, string value ) 
		{
			Write( path, value, Encoding.Default );
		}

		/// <summary>
		/// Pripoji radek na konec textoveho souboru
		/// </summary>
		/// <param name="path">Umisteni souboru</param>
		/// <param name="value">Vkladana hodnota</param>
		/// <param name="encoding">Kodovani souboru</param>
		public static void WriteLine( string path, string value, Encoding encoding ) 
		{
			// The append flag true creates the file if needed and keeps the existing text.
			using ( StreamWriter fs = new StreamWriter( path, true, encoding ) ) 
			{
				fs.WriteLine( value );
			}
		}
		/// <summary>
		/// Pripoji radek na konec textoveho souboru, zadne BOM, puvodni data zustanou zachovana
		/// </summary>
		/// <param name="path"></param>
		/// <param name="value"></param>
		public static void WriteLine( string path, string value ) 
		{
			WriteLine( path, value, Encoding.Default );
		}


		/// <summary>
		/// Zabali soubor pomoci ZIPu
		/// </summary>
		/// <param name="zipfile">Cesta k zipu</param>
		/// <param name="file">Cesta k souboru</param>
		public static void ZipFile( string zipfile, string file ) 
		{
			// The file is copied in 4096-byte chunks, so large files are never held in memory
			// whole.
			byte[] buffer = new byte[4096];
			using ( ZipOutputStream zipStream = new ZipOutputStream( File.Create( zipfile ) ) ) 
			{
				// Level 6 trades speed against size on a 0 to 9 scale.
				zipStream.SetLevel( 6 );
        
				string filename = Path.GetFileName( file );
				using ( FileStream fileStream = File.OpenRead( file ) ) 
				{
					// The entry is named after the file only, without its folder path.
					zipStream.PutNextEntry( new ZipEntry( filename ) );
					long sourceBytes = 0;
					while ( sourceBytes < fileStream.Length ) 
					{
						int read = fileStream.Read( buffer, 0, buffer.Length );
						zipStream.Write( buffer, 0, read );
						sourceBytes += read;
					}
				}
				// Finish writes the zip central directory; without it the archive cannot be opened.
				zipStream.Finish();
				zipStream.Close();
			}
		}
	}
}
