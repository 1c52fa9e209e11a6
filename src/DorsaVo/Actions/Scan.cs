/*
 * Scans pages with the configured WIA device and sends them as one PDF attachment. Settings come
 * from UserSettings, and WiaController returns a list of images. Each image may be re-encoded, is
 * scaled to fit inside 210 by 297 mm, and is drawn on its own page. The finished document goes to
 * ImportXmlAspx as "01.pdf". Failures during scanning or page building are passed to
 * ng.AppendError. The upload runs only when ng.ContainsError is false. Once a device is set,
 * ShowErrors is called at the end.
 */
using DravaTor;
using DravaTor.C.Zip;
using O2S.Components.PDF4NET;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorsaVo.Actions
{
    class Scan
    {
        public static void Go(string url)
        {
            UserSettings us = new UserSettings();

            // Without a chosen device the method stops after the message box, before any NG object
            // or ticket call.
            if (string.IsNullOrWhiteSpace(us.Device))
            {
                TopMostMessageBox.Show("Skener není nastaven. Spusťte prosím aplikaci LordeVo a vyberte požadovaný skener.");
                return;
            }

            int resolution = us.Resolution;
            int quality = us.Quality;
            int brightness = us.Brightness;
            int contrast = us.Contrast;
            // Any stored value other than "Feeder" selects the flatbed, although the UserSettings
            // setter already limits it to these two strings.
            WiaController.DeviceDocumentHandling handling = us.Handling == "Feeder" ? WiaController.DeviceDocumentHandling.Feeder : WiaController.DeviceDocumentHandling.FlatBed;

            PDFDocument doc = new PDFDocument();
            doc.PageSize = (PageSize)4; //A4 210mm x 297mm
            PDFMMLogicalUnit unit = new PDFMMLogicalUnit();

            DorsaVo.NG ng = new NG(url);
            ng.ngefAspx_LordeVo_CreateTicket(null, null);

            try
            {
                WiaController wiaController = new WiaController();
                var images = wiaController.ScanImages(us.Device, resolution, brightness, contrast, handling);
                if (images.Count() == 0)
                {
                    throw new ApplicationException("Skener nevrátil žádné obrázky.");
                }

                foreach (var item in images)
                {
                    System.Drawing.Image image = null;

                    // At quality 100 the scanner's image is used as is. Otherwise Parser.ToJpeg
                    // produces a new image and the original is disposed at once. Either way, image
                    // holds the one bitmap that is disposed after drawing.
                    if (quality == 100)
                    {
                        image = item;
                    }
                    else
                    {
                        image = Parser.ToJpeg(item, quality);
                        item.Dispose();
                    }

                    // Pixels divided by dots per inch give inches, and multiplying by 25.4 gives
                    // millimetres; e.g. 1654 pixels at 200 dpi give 8.27 inches, about 210 mm.
                    float imageWidth = unit.ToPDFUnitX(image.Width / image.HorizontalResolution * 25.4f);
                    float imageHeight = unit.ToPDFUnitY(image.Height / image.VerticalResolution * 25.4f);

                    float maxWidth = unit.ToPDFUnitX(210);
                    float maxHeight = unit.ToPDFUnitY(297);
                    // Shrinks the image to the A4 box while keeping its aspect ratio, and images
                    // that already fit are never enlarged. If only one side is too large, that
                    // side is clamped. If both are, the larger overflow ratio decides: a width 1.5
                    // times and a height 1.2 times the limit clamps the width and divides the
                    // height by 1.5.
                    if (imageWidth > maxWidth && imageHeight <= maxHeight)
                    {
                        imageHeight = maxWidth * imageHeight / imageWidth;
                        imageWidth = maxWidth;
                    }
                    else if (imageHeight > maxHeight && imageWidth <= maxWidth)
                    {
                        imageWidth = maxHeight * imageWidth / imageHeight;
                        imageHeight = maxHeight;
                    }
                    else if (imageWidth > maxWidth && imageHeight > maxHeight)
                    {
                        if (imageWidth / maxWidth > imageHeight / maxHeight)
                        {
                            imageHeight = maxWidth * imageHeight / imageWidth;
                            imageWidth = maxWidth;
                        }
                        else
                        {
                            imageWidth = maxHeight * imageWidth / imageHeight;
                            imageHeight = maxHeight;
                        }
                    }

                    doc.Pages.Add().Canvas.DrawImage(image, 0, 0, imageWidth, imageHeight);
                    image.Dispose();
                }
            }
            catch (Exception ex)
            {
                // A NullReferenceException is reported with a fixed cancellation message instead
                // of its own text; any other exception adds its own message.
                ng.AppendError("Během stahování naskenovaných dokumentů z ovladače skeneru došlo k chybě! " + ((ex is NullReferenceException) ? "Skenování bylo stornováno." : ex.Message));
            }

            // Saving and upload run only while ng.ContainsError is false, and the whole document
            // is sent as a single attachment named "01.pdf".
            if (!ng.ContainsError)
            {
                MemoryStream stream = new MemoryStream();
                doc.SaveToStream(stream);

                List<Attachment> attachments = new List<Attachment>();
                attachments.Add(new Attachment("01.pdf", stream.ToArray()));

                ng.ImportXmlAspx(attachments);
            }

            ng.ShowErrors();
        }
    }
}
