// Replacement for the PDF4NET library (namespace O2S.Components.PDF4NET), which is not to be had
// here: the members that the project calls, handing on to PDFsharp. Units are points, measured
// from the page's top left corner.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace O2S.Components.PDF4NET
{
    public enum PageSize
    {
        A4 = 4,
    }

    /// <summary>
    /// Turns millimetres into points.
    /// </summary>
    public class PDFMMLogicalUnit
    {
        public float ToPDFUnitX(float value)
        {
            return value * 72 / 25.4f;
        }

        public float ToPDFUnitY(float value)
        {
            return value * 72 / 25.4f;
        }
    }

    public class PDFDocument
    {
        internal readonly PdfDocument Document = new PdfDocument();

        /// <summary>
        /// The size of the pages added from now on.
        /// </summary>
        public PageSize PageSize { get; set; }

        public PDFPages Pages { get; private set; }

        public PDFDocument()
        {
            PageSize = PageSize.A4;
            Pages = new PDFPages(this);
        }

        public void SaveToStream(Stream stream)
        {
            Document.Save(stream, false);
        }
    }

    public class PDFPages
    {
        private readonly PDFDocument document;

        internal PDFPages(PDFDocument document)
        {
            this.document = document;
        }

        public PDFPage Add()
        {
            PdfPage page = document.Document.AddPage();
            page.Size = (PdfSharp.PageSize)Enum.Parse(typeof(PdfSharp.PageSize), document.PageSize.ToString());
            return new PDFPage(page);
        }
    }

    public class PDFPage
    {
        public PDFCanvas Canvas { get; private set; }

        internal PDFPage(PdfPage page)
        {
            Canvas = new PDFCanvas(page);
        }
    }

    public class PDFCanvas
    {
        private readonly PdfPage page;

        internal PDFCanvas(PdfPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// The caller may dispose the image right after, so its pixels are taken at once.
        /// </summary>
        public void DrawImage(Image image, float x, float y, float width, float height)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            using (XGraphics graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
            {
                graphics.DrawImage(XImage.FromStream(stream), x, y, width, height);
            }
        }
    }
}
