#region using

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

#endregion

namespace DravaTor
{
	/// <summary>
	/// Summary description for Parser.
	/// </summary>
	class Parser
	{
		/// <summary>
		/// Pretypuje hodnotu na Int32
		/// </summary>
		/// <param name="value">Prevadena hodnota</param>
		/// <returns></returns>
		public static int ToInt32(object value) 
		{
			// Null and DBNull both map to 0, as database values often arrive as DBNull.
			if ( value == null || value == DBNull.Value ) 
				return 0;
			if ( value is Int32 ) 
				return (Int32)value;

			string Temp = value.ToString();
			if ( Temp.Length > 0 ) 
			{
				try 
				{
					// Text that is not a whole number or does not fit in Int32 falls through and
					// yields 0.
					return Int32.Parse(Temp);
				}
				catch 
				{}
			}
			return 0;
		}		



		/// <summary>
		/// Nastavi uroven kompresni sily pro JPEG soubor
		/// </summary>
		/// <param name="image">Puvodni obrazek</param>
		/// <param name="quality">Hodnota 0 - 100, 100 = nejvyssi kvalita</param>
		/// <returns></returns>
		public static Image ToJpeg( Image image, int quality ) 
		{
			// The quality must be passed as long; the value is widened from int here.
			EncoderParameter quality_param = new EncoderParameter( Encoder.Quality, quality );
			ImageCodecInfo jpeg_codec = GetEncoderInfo("image/jpeg");
			// Create an EncoderParameters object
			EncoderParameters encoder_param = new EncoderParameters(1);
			encoder_param.Param[0] = quality_param;
			// Put the image data into a stream
			MemoryStream stream = new MemoryStream();
			// Saving through the JPEG encoder applies the lossy compression at the requested
			// quality.
			image.Save( stream, jpeg_codec, encoder_param);
			// Reload the image from the stream
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			// The stream stays open because GDI+ needs it for the life of the returned image.
			// Mono's encoder writes no resolution into the JPEG, so the source's is kept.
			Bitmap jpeg = (Bitmap)System.Drawing.Image.FromStream(stream);
			jpeg.SetResolution( image.HorizontalResolution, image.VerticalResolution );
			return jpeg;
		}

		/// <summary>
		/// Returns null when no encoder has the given MIME type.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo( String mimeType ) 
		{
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			for ( int j = 0; j < encoders.Length; ++j ) 
			{
				if ( encoders[j].MimeType == mimeType )
					return encoders[j];
			}
			return null;
		}

	}
}
