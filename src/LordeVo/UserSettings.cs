/*
 * Holds the scanner settings and loads them when constructed: Config/LordeVo.ini is read as "Name:
 * value" lines, and every value passes through a property setter that replaces out-of-range input
 * with a default. When that file is missing, settings are imported from older one-value text files
 * in the program folder and saved into the new file; the old files are deleted only if that save
 * worked. Save writes all eight settings back in the same format and reports failure as a returned
 * message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using DravaTor;

namespace LordeVo
{
   class UserSettings
   {
      #region Fields & Properties

      /// <summary>
      /// BaseDirectory normally ends with a directory separator, so plain concatenation yields a
      /// Config folder beside the executable.
      /// </summary>
      public static string ConfigFolderPath = AppDomain.CurrentDomain.BaseDirectory + "Config";
      public static string ConfigPath = Path.Combine(ConfigFolderPath, "LordeVo.ini");

      const string defaultHandling = "Feeder";
      /// <summary>
      /// Both the brightness and contrast defaults sit inside the -100..100 range their setters
      /// accept.
      /// </summary>
      const int defaultBrightness = -99;
      const int defaultContrast = 99;
      const int defaultLimit = 20;
      const int defaultQuality = 50;
      const int defaultResolution = 200;
      static string defaultQueueDirectory = AppDomain.CurrentDomain.BaseDirectory + "Queue";

      /// <summary>
      /// Device is the only setting stored without any check; whatever string is assigned, null
      /// included, is kept as is.
      /// </summary>
      private string device = String.Empty;
      private string handling = defaultHandling;
      private string queueDirectory = defaultQueueDirectory;
      private int limit = defaultLimit;
      private int resolution = defaultResolution;
      private int quality = defaultQuality;
      private int brightness = defaultBrightness;
      private int contrast = defaultContrast;

      public string Device
      {
         get { return device; }
         set { device = value; }
      }

      public int Limit
      {
         get { return limit; }
         set
         {
            // Zero or negative limits fall back to 20, e.g. Limit = 0 stores 20, while Limit = 5
            // stores 5.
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

      public string Handling
      {
         get { return handling; }
         set
         {
            // Only the exact, case-sensitive enum names pass; "flatbed", an empty string or null
            // all become "Feeder".
            if (value != WiaController.Handling.Feeder.ToString() && value != WiaController.Handling.FlatBed.ToString())
            {
               handling = defaultHandling;
            }
            else
            {
               handling = value;
            }
         }
      }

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

      public int Quality
      {
         get { return quality; }
         set
         {
            // The accepted range is 1..100 inclusive, so 0 or 101 is stored as 50.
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

      public int Brightness
      {
         get { return brightness; }
         set
         {
            // The accepted range is -100..100 inclusive; e.g. -101 is stored as -99, and -100 is
            // kept.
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

      public string QueueDirectory
      {
         get { return queueDirectory; }
         set
         {
            // Null, empty or blank input selects the Queue folder beside the executable; any other
            // path is stored trimmed.
            if (String.IsNullOrWhiteSpace(value))
            {
               queueDirectory = defaultQueueDirectory;
            }
            else
            {
               queueDirectory = value.Trim();
            }
         }
      }

      #endregion Fields & Properties

      #region Constructor

      public UserSettings()
      {
         // An exception anywhere below silently ends loading, leaving the values already read in
         // place and defaults for the rest.
         try
         {
            // The folder is created up front so it exists when Save later writes the config file
            // into it.
            if (!Directory.Exists(ConfigFolderPath))
            {
               Directory.CreateDirectory(ConfigFolderPath);
            }

            if (File.Exists(ConfigPath))
            {
               List<string> lines = Files.ReadLinesTryCatch(ConfigPath);

               foreach (string line in lines)
               {
                  // Splits only at the first colon, so values may contain colons: "QueueDirectory:
                  // C:\Scans" gives the name "QueueDirectory" and the value "C:\Scans". Lines
                  // without a colon are skipped.
                  int index = line.IndexOf(':');
                  if (index != -1)
                  {
                     string name = line.Substring(0, index).Trim();
                     string value = line.Substring(index + 1).Trim();

                     // Assigning through the properties applies their validation, and if a name is
                     // repeated in the file, the later line wins.
                     switch (name)
                     {
                        case "Device":
                           this.Device = value;
                           break;

                        case "Handling":
                           this.Handling = value;
                           break;

                           case "Limit":
                              this.Limit = Parser.ToInt32(value);
                              break;

                           case "Resolution":
                              this.Resolution = Parser.ToInt32(value);
                              break;

                           case "Quality":
                              this.Quality = Parser.ToInt32(value);
                              break;

                           case "Brightness":
                              this.Brightness = Parser.ToInt32(value);
                              break;

                           case "Contrast":
                              this.Contrast = Parser.ToInt32(value);
                              break;

                           case "QueueDirectory":
                              this.QueueDirectory = value;
                              break;

                        default:
                           // Inside the foreach, this simply moves on to the next line, so unknown
                           // names are ignored.
                           continue;
                     }
                  }
               }
            }
            else // Pokud jsme provedli upgrade ze staré verze, nahrajeme a smažeme již nepotřebné soubory "ručně".
            {
               // Reached only when no config file exists, which happens on a first start or when
               // the folder still holds the old per-setting text files.
               string appDir = AppDomain.CurrentDomain.BaseDirectory;
               string filePath;
               List<string> deleteFiles = new List<string>();

               // The assignment inside the condition reuses filePath both for the existence check
               // and for the deletion list.
               if (File.Exists(filePath = appDir + "Device.txt"))
               {
                  this.Device = Files.ReadTryCatch(filePath);

                  deleteFiles.Add(filePath);
               }

               if (File.Exists(filePath = appDir + "Handling.txt"))
               {
                  this.Handling = Files.ReadTryCatch(filePath);

                  deleteFiles.Add(filePath);
               }

               if (File.Exists(filePath = appDir + "Resolution.txt"))
               {
                  this.Resolution = Parser.ToInt32(Files.ReadTryCatch(filePath));

                  deleteFiles.Add(filePath);
               }

               if (File.Exists(filePath = appDir + "Quality.txt"))
               {
                  this.Quality = Parser.ToInt32(Files.ReadTryCatch(filePath));

                  // 99 lies within the accepted 1..100 range, so the setter keeps it and the reset
                  // has to be done here.
                  if (Quality == 99)
                  {
                     // Pro případ, když došlo k nastavení contrastu na 99 (kód defaultContrast), ale i přesto se zapsal souboru Quality.txt.
                     Quality = defaultQuality;
                  }

                  deleteFiles.Add(filePath);
               }

               if (File.Exists(filePath = appDir + "Brightness.txt"))
               {
                  this.Brightness = Parser.ToInt32(Files.ReadTryCatch(filePath));

                  deleteFiles.Add(filePath);
               }

               if (File.Exists(filePath = appDir + "Contrast.txt"))
               {
                  this.Contrast = Parser.ToInt32(Files.ReadTryCatch(filePath));

                  deleteFiles.Add(filePath);
               }

               if (File.Exists(filePath = appDir + "QueueDirectory.txt"))
               {
                  this.QueueDirectory = Files.ReadTryCatch(filePath);

                  deleteFiles.Add(filePath);
               }

               // Nothing is written when no legacy file was found, so a fresh start with none of
               // them creates no config file.
               if (deleteFiles.Count > 0)
               {
                  // Save returns null on success or an error message otherwise; the name ex refers
                  // to that message.
                  string ex = this.Save();

                  if (ex == null)
                  {
                     // Smažeme pouze soubory, pokud uložení konfigurace proběhlo úspěšně.
                     foreach (string deleteFile in deleteFiles)
                     {
                        // A file that cannot be deleted is skipped, so the others are still
                        // removed.
                        try
                        {
                           File.Delete(deleteFile);
                        }
                        catch { }
                     }
                  }
               }
            }
         }
         catch { }
      }

      #endregion Constructor

      #region Methods

      /// <summary>
      /// Builds the whole file in memory in the same "Name: value" layout the constructor parses,
      /// then writes it to ConfigPath. Exceptions from the write are caught and turned into a
      /// message containing the path; a null return means success.
      /// </summary>
      public string Save()
      {
         StringBuilder builder = new StringBuilder();

         builder.AppendLine("Device: " + Device);
         builder.AppendLine("Handling: " + Handling);

         builder.AppendLine("Limit: " + Limit);
         builder.AppendLine("Resolution: " + Resolution);
         builder.AppendLine("Quality: " + Quality);
         builder.AppendLine("Brightness: " + Brightness);
         builder.AppendLine("Contrast: " + Contrast);

         builder.AppendLine("QueueDirectory: " + QueueDirectory);

         try
         {
            Files.Write(ConfigPath, builder.ToString());

            return null;
         }
         catch (Exception ex)
         {
            return "Během ukládání konfiguračního souboru '" + ConfigPath + "' došlo k chybě! " + ex.Message;
         }
      }

      #endregion Methods
   }
}
