/*
 * Holds a file name and its bytes, either read from disk at construction or given directly, in
 * which case Path stays null.
 */
using System.IO;

using DravaTor;

namespace DorsaVo
{
	/// <summary>
	/// Summary description for Attachment.
	/// </summary>
	class Attachment
	{
        public string Path;
        public string FileName;
        public byte[] Content;

        public Attachment( string path ) 
        {
            this.Path = path;
            this.FileName = System.IO.Path.GetFileName( path );
            // The whole file is read now, and any error opening it is thrown to the caller.
            this.Content = Files.ReadStream( path );
        }

        public Attachment( string filename, byte[] content ) 
        {
            this.Path = null;
            this.FileName = filename;
            this.Content = content;
        }
	}
}
