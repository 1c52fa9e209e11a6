using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using WIA;

namespace LordeVo
{
   public partial class WiaController
   {
      #region Enums

      /// <summary>
      /// Values passed to the device's "Document Handling Select" property.
      /// </summary>
      public enum Handling
      {
         Feeder = 1,
         FlatBed = 2,
      }

      #endregion Enums

      #region Fields & Properties

      WIA.DeviceManager deviceManager;

      #endregion Fields & Properties

      #region Constructor

      public WiaController()
      {
         deviceManager = new WIA.DeviceManager(); // Vytvoříme pracovní instanci.
      }

      #endregion Constructor

      #region Methods

      /// <summary>
      /// Returns only scanner devices, skipping cameras and video devices.
      /// </summary>
      public List<LordeVo.WiaDevice> GetScanners()
      {
         List<WiaDevice> result = new List<WiaDevice>();

         // Pohodlně s foreach nad kolekcí DeviceInfos.
         foreach (DeviceInfo info in deviceManager.DeviceInfos)
         {
            // Ze všech nalezených zařízení odfiltrujeme pouze takové, co mají typ deviceType.
            // Typy neznámá(0)/skener(1)/fotoaparát(2)/video kamera(3)
            if (info.Type == WIA.WiaDeviceType.ScannerDeviceType) // chceme skener
            {
               // Do seznamu result přidáme instanci třídy WiaDevice.
               result.Add(new WiaDevice(info));
            }
         }

         return result;
      }

      /// <summary>
      /// Naskenuje dokumenty ve formátu JPEG.
      /// Parametr handling zadáváme proto, že při skenování nejdříve skenujeme z podavače. Protože je chyba, pokud např. 
      /// člověk nevloží dokumenty do podavače a chce spustit skenování z plátna, tak následně skenujeme z plátna.
      /// </summary>
      /// <returns>Seznam nalezených a zpracovaných obrázků</returns>
      public List<Image> ScanImages(string deviceID, int resolution, int brightness, int contrast, Handling handling)
      {
         DeviceInfo info = null;
         foreach (DeviceInfo item in deviceManager.DeviceInfos)
         {
            if (item.DeviceID == deviceID)
            {
               info = item;
               break;
            }
         }

         // The stored device ID no longer matches any connected device.
         if (info == null)
         {
            throw new ArgumentException("Skener ID " + deviceID + " se nepodařilo nalézt.");
         }

         Device device = info.Connect(); // Vytvoříme vazbu s vybraným zařízením

         SetPropertyValue(device, "Document Handling Select", handling);

         // WIA item collections are 1-based, so index 1 is the first item.
         Item item1 = device.Items[1]; // Získáme položku k načtení

         SetPropertyValue(item1, "Horizontal Resolution", resolution); // Horizontální rozlišení skenování
         SetPropertyValue(item1, "Vertical Resolution", resolution);   // Vertikální rozlišení skenování

         SetPropertyValue(item1, "Brightness", brightness); // Intenzita světla
         SetPropertyValue(item1, "Contrast", contrast);     // Kontrast

         List<Image> images = new List<Image>();
         CommonDialog dialog = new CommonDialog();

         if (handling == Handling.FlatBed)
         {
            try // Pokud se naskenuje na plátně, skener vyvolá: Document Feeder is empty
            {
               // Exactly one page is taken from the glass; an empty feeder is ignored and the list
               // may come back empty, any other error propagates.
               ScanImage(dialog, item1, images);
            }
            catch (Exception ex)
            {
               if (!ex.Message.Contains("0x80210003")) // Document Feeder is empty
               {
                  throw;
               }
            }
         }
         else
         {
            // The feeder is read page by page until the device reports an empty feeder.
            while (true)
            {
               try
               {
                  ScanImage(dialog, item1, images);
               }
               catch (Exception ex)
               {
                  if (ex.Message.Contains("0x80210003")) // Document Feeder is empty
                  {
                     break;
                  }

                  // An invalid JPEG error also ends the loop, keeping the pages scanned so far.
                  if (ex.Message.Contains("0x801901F4")) // Invalid JPEG, pokud se load item vnoří.
                  {
                     break;
                  }

                  // Any other error propagates, discarding pages already scanned.
                  throw;
               }
            }

            if (images.Count == 0) // Pokud jsme nic z podavače nenaskenovali, zkusíme naskenovat z plátna.
            {
               // Recursion happens at most once, because the flatbed branch never recurses.
               return ScanImages(deviceID, resolution, brightness, contrast, Handling.FlatBed);
            }
         }

         return images;
      }

      private void ScanImage(CommonDialog dlg, Item item, List<Image> images)
      {
         // Transfers one page as JPEG without showing a progress dialog.
         ImageFile image = (ImageFile)dlg.ShowTransfer(item, FormatID.wiaFormatJPEG, false);
         byte[] content = image.FileData.BinaryData;
         // The stream is not disposed because the image needs it for as long as the image lives.
         images.Add(Image.FromStream(new MemoryStream(content)));
      }

      #endregion Methods
   }
}
