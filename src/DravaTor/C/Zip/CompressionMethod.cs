namespace DravaTor.C.Zip
{
    /// <summary>
    /// The compression method used for an entry.
    /// </summary>
    ///<remarks>
    /// The definitions for these values are an amalgum of information found
    /// scattered through the Net and from specification 6.3.2 at
    /// <see cref="ftp://ftp.pkware.com/appnote.txt">pkware's site</see>.
    ///</remarks>
    enum CompressionMethod
    {
        /// <summary>
        /// Compression method: The file is stored (no compression)
        /// </summary>
        Stored       = 0,

        /// <summary>
        /// Compression method: The file is Deflated
        /// </summary>
        Deflated     = 8,

        /// <summary>
        /// Compression method: File is compressed using Deflate64.
        /// </summary>
        Deflate64    = 9,

        /// <summary>
        /// Compression method: BZip2.
        /// </summary>
        BZip2        = 11,

        /// <summary>
        /// Compression method: WinZip AES
        /// </summary>
        WinZipAES    = 99,
    }
}
