/*
 * Holds the scanner and queue settings, loads them when constructed and writes them back with
 * Save. They are stored in LordeVo.ini in the base directory, one "Name: value" line each. If that
 * file is missing, the constructor imports the older per-setting .txt files, writes the ini and
 * then removes them. Values are assigned through the property setters, which replace out-of-range
 * numbers and unknown handling strings with defaults instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using DravaTor;

namespace DorsaVo
{
    internal class UserSettings
    {
        /// <summary>
        /// Defaults serve both as starting values and as the fallback each setter applies to
        /// invalid input.
        /// </summary>
        private const string defaultHandling = "Feeder";
        private const int defaultLimit = 20;
        private const int defaultResolution = 200;
        private const int defaultQuality = 50;
        private const int defaultBrightness = -99;
        private const int defaultContrast = 99;

        /// <summary>
        /// Public, static and writable, so changing it redirects both loading and Save for every
        /// instance created afterwards.
        /// </summary>
        public static string ConfigPath = AppDomain.CurrentDomain.BaseDirectory + "LordeVo.ini";

        private static string defaultQueueDirectory = AppDomain.CurrentDomain.BaseDirectory + "Queue";

        private string device = string.Empty;
        private string handling = defaultHandling;
        private string queueDirectory = defaultQueueDirectory;
        private int limit = defaultLimit;
        private int resolution = defaultResolution;
        private int quality = defaultQuality;
        private int brightness = defaultBrightness;
        private int contrast = defaultContrast;

        public UserSettings()
        {
            if (File.Exists(ConfigPath))
            {
                // Each line is split at its first colon, so a value may contain colons:
                // "QueueDirectory: C:\Scans" gives name "QueueDirectory" and value "C:\Scans".
                // Lines without a colon and unknown names are ignored. Names are matched
                // case-sensitively after trimming, and a repeated name lets the later line win.
                foreach (var lineString in Files.ReadLines(ConfigPath))
                {
                    int separatorPosition = lineString.IndexOf(':');
                    if (separatorPosition != -1)
                    {
                        string name = lineString.Substring(0, separatorPosition).Trim();
                        string value = lineString.Substring(separatorPosition + 1).Trim();

                        switch (name)
                        {
                            case "Device":
                                Device = value;
                                break;
                            case "Handling":
                                Handling = value;
                                break;
                            case "Limit":
                                // Numbers pass through Parser.ToInt32 and then the Limit setter,
                                // which turns any result of zero or less into 20.
                                Limit = Parser.ToInt32(value);
                                break;
                            case "Resolution":
                                Resolution = Parser.ToInt32(value);
                                break;
                            case "Quality":
                                Quality = Parser.ToInt32(value);
                                break;
                            case "Brightness":
                                Brightness = Parser.ToInt32(value);
                                break;
                            case "Contrast":
                                Contrast = Parser.ToInt32(value);
                                break;
                            case "QueueDirectory":
                                QueueDirectory = value;
                                break;
                        }
                    }
                }
            }
            else
            {
                // Without the ini, each older per-setting file found in the base directory is
                // read. There is none for Limit, which keeps its default.
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string oldSettingsPath;
                List<string> filesToDelete = new List<string>();
                if (File.Exists(oldSettingsPath = baseDirectory + "Device.txt"))
                {
                    Device = Files.Read(oldSettingsPath);
                    filesToDelete.Add(oldSettingsPath);
                }
                if (File.Exists(oldSettingsPath = baseDirectory + "Handling.txt"))
                {
                    Handling = Files.Read(oldSettingsPath);
                    filesToDelete.Add(oldSettingsPath);
                }
                if (File.Exists(oldSettingsPath = baseDirectory + "Resolution.txt"))
                {
                    Resolution = Parser.ToInt32(Files.Read(oldSettingsPath));
                    filesToDelete.Add(oldSettingsPath);
                }
                if (File.Exists(oldSettingsPath = baseDirectory + "Quality.txt"))
                {
                    Quality = Parser.ToInt32(Files.Read(oldSettingsPath));
                    // A stored quality of 99 from the old file is mapped to 50, the current
                    // default.
                    if (Quality == 99)
                    {
                        Quality = 50;
                    }
                    filesToDelete.Add(oldSettingsPath);
                }
                if (File.Exists(oldSettingsPath = baseDirectory + "Brightness.txt"))
                {
                    Brightness = Parser.ToInt32(Files.Read(oldSettingsPath));
                    filesToDelete.Add(oldSettingsPath);
                }
                if (File.Exists(oldSettingsPath = baseDirectory + "Contrast.txt"))
                {
                    Contrast = Parser.ToInt32(Files.Read(oldSettingsPath));
                    filesToDelete.Add(oldSettingsPath);
                }
                if (File.Exists(oldSettingsPath = baseDirectory + "QueueDirectory.txt"))
                {
                    QueueDirectory = Files.Read(oldSettingsPath);
                    filesToDelete.Add(oldSettingsPath);
                }

                // The old files are removed only after Save reports success by returning null, so
                // a failed write leaves them to be imported again next time. Errors while deleting
                // them are ignored.
                if (filesToDelete.Count > 0 && Save() == null)
                {
                    foreach (var path in filesToDelete)
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Writes all eight settings in the same "Name: value" form the constructor reads. Returns
        /// null on success or an error message instead of throwing.
        /// </summary>
        public string Save()
        {
            StringBuilder lines = new StringBuilder();
            lines.AppendLine("Device: " + Device);
            lines.AppendLine("Handling: " + Handling);
            lines.AppendLine("Limit: " + Limit);
            lines.AppendLine("Resolution: " + Resolution);
            lines.AppendLine("Quality: " + Quality);
            lines.AppendLine("Brightness: " + Brightness);
            lines.AppendLine("Contrast: " + Contrast);
            lines.AppendLine("QueueDirectory: " + QueueDirectory);
            try
            {
                Files.Write(ConfigPath, lines.ToString());
                return null;
            }
            catch (Exception ex)
            {
                return "Během ukládání konfiguračního souboru '" + ConfigPath + "' došlo k chybě! " + ex.Message;
            }
        }

        public string Device
        {
            get { return device; }
            set { device = value; }
        }

        /// <summary>
        /// Zero or negative limits fall back to 20.
        /// </summary>
        public int Limit
        {
            get { return limit; }
            set
            {
                if (value <= 0)
                {
                    limit = defaultLimit;
                }
                else
                {
                    limit = value;
                }
            }
        }

        /// <summary>
        /// Only the exact strings "Feeder" and "FlatBed" are kept; anything else, including
        /// "flatbed" or null, becomes "Feeder".
        /// </summary>
        public string Handling
        {
            get { return handling; }
            set
            {
                if (value != defaultHandling && value != "FlatBed")
                {
                    handling = defaultHandling;
                }
                else
                {
                    handling = value;
                }
            }
        }

        /// <summary>
        /// Non-positive resolutions become 200, and no upper bound is checked.
        /// </summary>
        public int Resolution
        {
            get { return resolution; }
            set
            {
                if (value <= 0)
                {
                    resolution = defaultResolution;
                }
                else
                {
                    resolution = value;
                }
            }
        }

        /// <summary>
        /// Accepted range is 1 to 100, so 0 or 150 becomes 50. Scan treats exactly 100 as using the
        /// scanned image without re-encoding.
        /// </summary>
        public int Quality
        {
            get { return quality; }
            set
            {
                if (value <= 0 || value > 100)
                {
                    quality = defaultQuality;
                }
                else
                {
                    quality = value;
                }
            }
        }

        /// <summary>
        /// Accepted range is -100 to 100 inclusive; outside it the value becomes -99, not zero.
        /// </summary>
        public int Brightness
        {
            get { return brightness; }
            set
            {
                if (value < -100 || value > 100)
                {
                    brightness = defaultBrightness;
                }
                else
                {
                    brightness = value;
                }
            }
        }

        /// <summary>
        /// Uses the same -100 to 100 range as Brightness, with 99 as the fallback.
        /// </summary>
        public int Contrast
        {
            get { return contrast; }
            set
            {
                if (value < -100 || value > 100)
                {
                    contrast = defaultContrast;
                }
                else
                {
                    contrast = value;
                }
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input selects the Queue folder under the base directory;
        /// any other value is stored trimmed.
        /// </summary>
        public string QueueDirectory
        {
            get { return queueDirectory; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    queueDirectory = defaultQueueDirectory;
                }
                else
                {
                    queueDirectory = value.Trim();
                }
            }
        }
    }
}
