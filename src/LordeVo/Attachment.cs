/*
 * Holds one file to upload as a name and its bytes, either read from disk or supplied directly.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.IO;

namespace LordeVo
{
	internal class Attachment
	{
		public string Path;
		public string FileName;
		public byte[] ContentBytes;

		public Attachment(string path)
		{
			this.Path = path;
			this.FileName = System.IO.Path.GetFileName(path);
			this.ContentBytes = DravaTor.Files.ReadStream(path);
		}

		/// <summary>
		/// Path stays null here, so only FileName and ContentBytes are set on every instance.
		/// </summary>
		public Attachment(string fileName, byte[] contentBytes)
		{
			this.FileName = fileName;
			this.ContentBytes = contentBytes;
		}
	}
}
