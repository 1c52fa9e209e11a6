using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DravaTor
{
	/// <summary>
	/// Nastroje pro praci se ZIPem
	/// </summary>
	class Zip
	{
		/// <summary>
		/// Zabali soubory do noveho ZIPu
		/// </summary>
		/// <param name="zipPath">Cesta k zipu</param>
		/// <param name="paths">Cesty k souborum</param>
		/// <param name="storePaths">true: polozka nese celou cestu souboru, false: jen jeho jmeno</param>
		public static void ZipFiles( string zipPath, string[] paths, bool storePaths ) 
		{
			// Disposing the stream finishes the zip, writing its central directory.
			using ( ZipOutputStream zipStream = new ZipOutputStream( File.Create( zipPath ) ) ) 
			{
				zipStream.SetLevel( 6 );
				foreach ( string path in paths ) 
				{
					zipStream.PutNextEntry( new ZipEntry( storePaths ? ZipEntry.CleanName( path ) : Path.GetFileName( path ) ) );
					using ( FileStream fileStream = File.OpenRead( path ) ) 
					{
						fileStream.CopyTo( zipStream );
					}
				}
			}
		}
	}
}
