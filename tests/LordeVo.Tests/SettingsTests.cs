/*
 * Tests LordeVo's settings window, running on its own STA thread, and the load and save rules of
 * both programs' UserSettings. UseConfigFolder points the static config paths of both programs at
 * one new temporary folder, so each test calls it before touching settings. The same OddSettings
 * text feeds both load tests, so their results match value for value.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LordeVo.Tests
{
    /// <summary>
    /// LordeVo's settings window and the rules by which both programs load and save their settings.
    /// They point the programs' static config paths at a folder of their own, so they run one by
    /// one.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Both programs share one file path. These are static, so each call replaces the paths of
        /// any earlier test.
        /// </summary>
        static string UseConfigFolder()
        {
            string folder = Temp.Folder();
            UserSettings.ConfigFolderPath = folder;
            UserSettings.ConfigPath = Path.Combine(folder, "LordeVo.ini");
            DorsaVo.UserSettings.ConfigPath = UserSettings.ConfigPath;
            return folder;
        }

        /// <summary>
        /// Covers each load rule: lowercase handling, a zero limit, text given for a number, and
        /// Quality and Brightness one past their ranges. It also has Contrast 100, a padded path
        /// with a colon, a line without a colon, an unknown name, and Device given twice.
        /// </summary>
        const string OddSettings = "Device: ScanB\nHandling: flatbed\nLimit: 0\nResolution: x\nQuality: 101\nBrightness: -101\nContrast: 100\nQueueDirectory:  C:\\Scan \nno colon\nColour: red\nDevice: ScanA\n";

        [Fact]
        public void SettingsWindowListsTheScannersAndSavesTheChosenOne()
        {
            Scanners.Use();
            UseConfigFolder();
            string[] listed = null;
            Exception error = null;

            // ShowDialog blocks, so the window runs on its own thread and a Timer on that thread
            // drives it.
            Thread ui = new Thread(() =>
            {
                try
                {
                    using (Controller controller = new Controller())
                    {
                        ListBox devices = (ListBox)controller.Controls["lbDevices"];
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                        timer.Tick += (sender, e) =>
                        {
                            // The window is disabled while it loads in the background.
                            if (!controller.Enabled || devices.Items.Count == 0) return;
                            timer.Stop();
                            listed = devices.Items.Cast<string>().ToArray();
                            // Index 1 is ScanB, the second name listed.
                            devices.SelectedIndex = 1;
                            controller.Controls["cbQuality"].Text = "75";
                            ((Button)controller.Controls["btnOK"]).PerformClick();
                        };
                        timer.Start();
                        // ShowDialog returns once OK closes the dialog, and the using then
                        // disposes the window.
                        controller.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is kept and asserted after Join, because one thrown on this
                    // thread would not fail the test.
                    error = ex;
                }
            });
            // Windows Forms dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            // The 60-second limit makes a window that never finishes loading fail the test instead
            // of hanging it.
            Assert.True(ui.Join(60000));
            Assert.Null(error);
            Assert.Equal(new[] { "ScanA", "ScanB" }, listed);
            UserSettings saved = new UserSettings();
            Assert.Equal("ScanB", saved.Device);
            Assert.Equal(75, saved.Quality);
            // Brightness wasn't set in the window and no file existed, so it keeps the default
            // -99.
            Assert.Equal(-99, saved.Brightness);
        }

        [Fact]
        public void LordeVoSettingsLoadThroughTheirRulesAndSaveToBeReadAgain()
        {
            string folder = UseConfigFolder();
            File.WriteAllText(UserSettings.ConfigPath, OddSettings);

            // Out of range, unparsable or unknown values give the defaults; the last of a repeated
            // name wins; a value keeps its colons.
            UserSettings settings = new UserSettings();
            // "flatbed" gives Feeder and "x" gives Resolution 200. Quality 101 becomes 50 and
            // Brightness -101 becomes -99, while Contrast 100 is kept. Device is ScanA from the
            // later line, and the padded path is trimmed to C:\Scan.
            Assert.Equal(new object[] { "ScanA", "Feeder", 20, 200, 50, -99, 100, "C:\\Scan" }, new object[] { settings.Device, settings.Handling, settings.Limit, settings.Resolution, settings.Quality, settings.Brightness, settings.Contrast, settings.QueueDirectory });

            settings.Handling = "FlatBed";
            settings.Limit = 40;
            // A blank queue folder reads back as the Queue folder under the AppDomain's base
            // directory.
            settings.QueueDirectory = " ";
            // Save returns null on success and an error message otherwise.
            Assert.Null(settings.Save());
            UserSettings again = new UserSettings();
            Assert.Equal(new object[] { "ScanA", "FlatBed", 40, 100, AppDomain.CurrentDomain.BaseDirectory + "Queue" }, new object[] { again.Device, again.Handling, again.Limit, again.Contrast, again.QueueDirectory });

            // The "missing" folder doesn't exist in the new temporary folder, so this save fails.
            UserSettings.ConfigPath = Path.Combine(folder, "missing", "LordeVo.ini");
            Assert.StartsWith("Během ukládání konfiguračního souboru", settings.Save());
        }

        [Fact]
        public void DorsaVoSettingsLoadThroughTheirRulesAndSaveToBeReadAgain()
        {
            string folder = UseConfigFolder();
            File.WriteAllText(DorsaVo.UserSettings.ConfigPath, OddSettings);

            DorsaVo.UserSettings settings = new DorsaVo.UserSettings();
            Assert.Equal(new object[] { "ScanA", "Feeder", 20, 200, 50, -99, 100, "C:\\Scan" }, new object[] { settings.Device, settings.Handling, settings.Limit, settings.Resolution, settings.Quality, settings.Brightness, settings.Contrast, settings.QueueDirectory });

            settings.Handling = "FlatBed";
            // DorsaVo's test changes Resolution and Brightness instead, and both read back
            // unchanged.
            settings.Resolution = 600;
            settings.Brightness = 100;
            Assert.Null(settings.Save());
            DorsaVo.UserSettings again = new DorsaVo.UserSettings();
            // QueueDirectory wasn't changed, so it still reads back as C:\Scan from the loaded
            // file.
            Assert.Equal(new object[] { "ScanA", "FlatBed", 600, 100, "C:\\Scan" }, new object[] { again.Device, again.Handling, again.Resolution, again.Brightness, again.QueueDirectory });

            DorsaVo.UserSettings.ConfigPath = Path.Combine(folder, "missing", "LordeVo.ini");
            Assert.StartsWith("Během ukládání konfiguračního souboru", settings.Save());
        }
    }
}
