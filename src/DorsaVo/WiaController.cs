/*
 * Wraps the WIA device manager to list devices and to scan pages into System.Drawing images.
 * Device lookups search the DeviceInfos of the one DeviceManager each controller creates.
 * ScanImages connects to the chosen device, sets document handling and image properties, and pulls
 * one JPEG transfer per pass. With the feeder it keeps scanning while the feeder reports ready. It
 * falls back to a single flatbed scan when a feeder run yields no images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using WIA;

namespace DorsaVo
{
    public partial class WiaController
    {
        /// <summary>
        /// These values are written unchanged into the device's document handling property.
        /// </summary>
        public enum DeviceDocumentHandling
        {
            Feeder = 1,
            FlatBed = 2,
        }
        
        /// <summary>
        /// ScanImages looks for this text inside an exception message to tell a feeder without
        /// paper from other failures.
        /// </summary>
        public sealed class WiaErrorCodes
        {
            public const string NoPaperInFeeder = "0x80210003";
        }

        private sealed class FormatID
        {
            public const string wiaFormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";
            public const string wiaFormatGIF = "{B96B3CB0-0728-11D3-9D7B-0000F81EF32E}";
            public const string wiaFormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
            public const string wiaFormatPNG = "{B96B3CAF-0728-11D3-9D7B-0000F81EF32E}";
            public const string wiaFormatTIFF = "{B96B3CB1-0728-11D3-9D7B-0000F81EF32E}";
        }

        private sealed class DeviceProperties
        {
            public const string DocumentHandling = "Document Handling Select";
            public const string Pages = "Pages";
            public const int Pages_All = 0;
            public const int DocumentHandlingStatus = 3087;
            public const int DocumentHandlingStatus_FeedReady = 1;
        }

        private sealed class ImageItemProperties
        {
            public const string Brightness = "Brightness";
            public const string Contrast = "Contrast";
            public const string HorizontalResolution = "Horizontal Resolution";
            public const string VerticalResolution = "Vertical Resolution";
        }

        WIA.DeviceManager _deviceManager;

        public WiaController()
        {
            _deviceManager = new WIA.DeviceManager();
        }

        public List<WiaData.WiaDevice> GetAllAvailableDevices()
        {
            return GetDevices();
        }

        public List<WiaData.WiaDevice> GetAvailableScanners()
        {
            return GetDevices(WiaDeviceType.ScannerDeviceType);
        }

        /// <summary>
        /// Throws ArgumentException when no device has the given ID, so ScanImages fails before
        /// connecting.
        /// </summary>
        public WiaData.WiaDevice GetDevice(string deviceID)
        {
            DeviceInfo diV2 = GetDeviceInfo(deviceID);
            if (diV2 == null)
            {
                throw new ArgumentException(string.Format("Skener se nepodařilo nalézt (ID=[{0}])", deviceID));
            }

            return new WiaData.WiaDevice(diV2);
        }

        /// <summary>
        /// A null type returns every device; otherwise only devices whose Type equals it are
        /// returned.
        /// </summary>
        private List<WiaData.WiaDevice> GetDevices(WiaDeviceType? deviceType = null)
        {
            List<WiaData.WiaDevice> devices = new List<WiaData.WiaDevice>();

            foreach (DeviceInfo diV2 in _deviceManager.DeviceInfos)
            {
                if (deviceType == null || diV2.Type == deviceType.Value)
                {
                    devices.Add(new WiaData.WiaDevice(diV2));
                }
            }

            return devices;
        }

        public List<Image> ScanImages(string deviceID, int resolution, int brightness, int contrast, DeviceDocumentHandling handling)
        {
            DeviceInfo deviceInfoV2 = GetDevice(deviceID).DeviceInfo;

            List<Image> images = new List<Image>();

            bool doScan = true;
            
            while (doScan)
            {
                // The device is connected again and its properties set again on every pass of the
                // loop.
                Device device = deviceInfoV2.Connect();

                SetPropertyValue(device, DeviceProperties.DocumentHandling, handling);

                if (handling == DeviceDocumentHandling.Feeder)
                {
                    // all pages (scan till the feeder is empty)
                    SetPropertyValue(device, DeviceProperties.Pages, DeviceProperties.Pages_All);
                }

                // WIA collections are indexed from 1, so this is the device's first item, which
                // receives the resolution, brightness and contrast settings.
                Item item = device.Items[1];
                SetPropertyValue(item, ImageItemProperties.HorizontalResolution, resolution);
                SetPropertyValue(item, ImageItemProperties.VerticalResolution, resolution);
                SetPropertyValue(item, ImageItemProperties.Brightness, brightness);
                SetPropertyValue(item, ImageItemProperties.Contrast, contrast);

                CommonDialog cDlg = new CommonDialog();

                try
                {
                    ImageFile image = (ImageFile)cDlg.ShowTransfer(item, FormatID.wiaFormatJPEG, false);

                    byte[] imageData = image.FileData.BinaryData;

                    // The stream is not disposed because System.Drawing needs the stream behind
                    // Image.FromStream to stay open for the image's lifetime.
                    MemoryStream stream = new MemoryStream(imageData);

                    images.Add(System.Drawing.Image.FromStream(stream));
                }
                catch (Exception ex)
                {
                    // A no-paper error on the first feeder page restarts the whole scan on the
                    // flatbed. Any other failure ends the loop and keeps the pages already
                    // scanned.
                    if (handling == DeviceDocumentHandling.Feeder && ex.Message.Contains(WiaErrorCodes.NoPaperInFeeder) && images.Count == 0)
                    {
                        return ScanImages(deviceID, resolution, brightness, contrast, DeviceDocumentHandling.FlatBed);
                    }
                    break;
                }
                // A flatbed scan takes one page per call. With the feeder, another pass runs only
                // while IsScannerFeederReady reports true for the connected device.
                doScan = false;
                if (handling == DeviceDocumentHandling.Feeder)
                {
                    doScan = IsScannerFeederReady(device);
                }
            }
            // A feeder run that ends with no images falls back to a flatbed scan. The flatbed call
            // cannot recurse again, so at most one retry happens.
            if (images.Count == 0 && handling == DeviceDocumentHandling.Feeder)
            {
                return ScanImages(deviceID, resolution, brightness, contrast, DeviceDocumentHandling.FlatBed);
            }
            return images;
        }

        /// <summary>
        /// Searches for an exact ID match and returns null when nothing matches.
        /// </summary>
        private DeviceInfo GetDeviceInfo(string deviceID)
        {
            foreach (DeviceInfo currentDeviceInfo in _deviceManager.DeviceInfos)
            {
                if (currentDeviceInfo.DeviceID == deviceID)
                {
                    return currentDeviceInfo;
                }
            }

            return null;
        }
    }
}
