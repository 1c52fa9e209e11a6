/*
 * Drives each program's WiaController against the scanners that Scanners.Use sets up, and compares
 * pixel sizes through Scanners.Sizes. Every test calls Scanners.Use first. In the feeder tests the
 * first feeder scan empties ScanA's feeder, so the later scans in that test get the flatbed's
 * single sheet. DorsaVo's WiaController is also checked for a jam in ScanB's feeder and for how it
 * lists devices with their properties and items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace LordeVo.Tests
{
    /// <summary>
    /// Both programs' scanner calls on the stand-in scanners: ScanA has two sheets in its feeder.
    /// </summary>
    public class ScannerTests
    {
        [Fact]
        public void LordeVoScansTheWholeFeederThenFallsBackToTheFlatbed()
        {
            Scanners.Use();
            WiaController wia = new WiaController();

            // Feeder handling returns every sheet in the feeder, in order.
            var feeder = wia.ScanImages("ScanA", 150, 0, 0, WiaController.Handling.Feeder);
            Assert.Equal(new[] { "400x600", "600x400" }, Scanners.Sizes(feeder));
            // The resolution asked for is set on the returned images.
            Assert.Equal(150, feeder[1].HorizontalResolution);
            // The feeder is empty now, so the flatbed's one sheet is scanned instead.
            Assert.Equal(new[] { "400x600" }, Scanners.Sizes(wia.ScanImages("ScanA", 150, 0, 0, WiaController.Handling.Feeder)));
            // A new controller with FlatBed handling returns the flatbed's one sheet.
            Assert.Equal(new[] { "400x600" }, Scanners.Sizes(new WiaController().ScanImages("ScanA", 150, 0, 0, WiaController.Handling.FlatBed)));
            // An unknown device ID throws ArgumentException.
            Assert.Throws<ArgumentException>(() => wia.ScanImages("NoSuch", 150, 0, 0, WiaController.Handling.Feeder));
        }

        [Fact]
        public void DorsaVoScansTheWholeFeederThenFallsBackToTheFlatbed()
        {
            Scanners.Use();
            DorsaVo.WiaController wia = new DorsaVo.WiaController();

            var feeder = wia.ScanImages("ScanA", 300, 0, 0, DorsaVo.WiaController.DeviceDocumentHandling.Feeder);
            Assert.Equal(new[] { "400x600", "600x400" }, Scanners.Sizes(feeder));
            // This test checks the vertical resolution, where LordeVo's checks the horizontal.
            Assert.Equal(300, feeder[1].VerticalResolution);
            Assert.Equal(new[] { "400x600" }, Scanners.Sizes(wia.ScanImages("ScanA", 300, 0, 0, DorsaVo.WiaController.DeviceDocumentHandling.Feeder)));
            Assert.Equal(new[] { "400x600" }, Scanners.Sizes(new DorsaVo.WiaController().ScanImages("ScanA", 300, 0, 0, DorsaVo.WiaController.DeviceDocumentHandling.FlatBed)));
            Assert.Throws<ArgumentException>(() => wia.ScanImages("NoSuch", 300, 0, 0, DorsaVo.WiaController.DeviceDocumentHandling.Feeder));

            // A jammed sheet, with the feeder still ready, ends the scan with the sheets before it.
            Task<List<Image>> jammed = Task.Run(() => wia.ScanImages("ScanB", 300, 0, 0, DorsaVo.WiaController.DeviceDocumentHandling.Feeder));
            Assert.True(jammed.Wait(30000));
            // ScanB yields one 300x300 sheet before the jam.
            Assert.Equal(new[] { "300x300" }, Scanners.Sizes(jammed.Result));
        }

        [Fact]
        public void DorsaVoListsTheScannersWithTheirPropertiesAndItems()
        {
            Scanners.Use();
            DorsaVo.WiaController wia = new DorsaVo.WiaController();

            // Devices are listed as ID and name, which are the same for these scanners.
            Assert.Equal(new[] { "ScanA ScanA", "ScanB ScanB" }, wia.GetAllAvailableDevices().Select(device => device.ID + " " + device.Name));
            Assert.Equal(new[] { "ScanA", "ScanB" }, wia.GetAvailableScanners().Select(device => device.ID));
            Assert.Throws<ArgumentException>(() => wia.GetDevice("NoSuch"));

            DorsaVo.WiaData.WiaDevice scanner = wia.GetDevice("ScanB");
            // The device's own properties are matched on ID, name, type and string value together.
            Assert.Contains(scanner.Properties, property => property.ID == 3087 && property.Name == "Document Handling Status" && property.Type == "Long" && property.Value == "1");
            // Single() requires ScanB to have exactly one item, and that item reports a horizontal
            // resolution of 200.
            Assert.Contains(scanner.Items.Single().Properties, property => property.Name == "Horizontal Resolution" && property.Value == "200");
        }
    }
}
