// Stand-in for Windows' WIA scanner library (namespace WIA), so that the project runs where there
// is no WIA and no scanner. It holds only the members that the project calls; WiaPropertyType
// stands in src/WIA.
//
// The folder named by the environment variable WIA_SCANNERS holds one subfolder a scanner: the
// subfolder's name is the device's ID and its Name, and its image files, in name order, are the
// sheets in the feeder. A transfer with "Document Handling Select" 1 (feeder) takes the next sheet
// and, after the last one, throws a COMException holding 0x80210003 (feeder empty); with 2
// (flatbed) it gives the first sheet. The JPEG it hands back carries the item's resolution. A file
// that is no image is a jammed sheet: its transfer throws a COMException holding 0x80210002 (paper
// jam), and it stays in the feeder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        ScannerDeviceType = 1,
    }

    public class FormatID
    {
        public const string wiaFormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
    }

    public class Property
    {
        private object value;

        /// <summary>
        /// Set for a property that the device reads live, such as its feeder's status.
        /// </summary>
        internal Func<object> Read;

        public int PropertyID { get; private set; }
        public string Name { get; private set; }
        public int Type { get; private set; }

        public object Value
        {
            get { return Read != null ? Read() : value; }
            set { this.value = value; }
        }

        internal Property(int id, string name, object value)
        {
            PropertyID = id;
            Name = name;
            // The numbers of WiaPropertyType: StringPropertyType, LongPropertyType.
            Type = value is string ? 16 : 5;
            this.value = value;
        }
    }

    public class Properties : List<Property>
    {
        internal int Number(string name)
        {
            return Convert.ToInt32(Find(property => property.Name == name).Value);
        }
    }

    /// <summary>
    /// Numbered from 1, as WIA numbers its collections.
    /// </summary>
    public class Items : List<Item>
    {
        public new Item this[int index]
        {
            get { return base[index - 1]; }
        }
    }

    public class DeviceManager
    {
        public List<DeviceInfo> DeviceInfos { get; private set; }

        /// <summary>
        /// Reads the scanners and their sheets once.
        /// </summary>
        public DeviceManager()
        {
            string folder = Environment.GetEnvironmentVariable("WIA_SCANNERS");
            DeviceInfos = new List<DeviceInfo>();
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                foreach (string scanner in Directory.GetDirectories(folder).OrderBy(path => path, StringComparer.Ordinal))
                {
                    DeviceInfos.Add(new DeviceInfo(scanner));
                }
            }
        }
    }

    public class DeviceInfo
    {
        internal readonly string[] Sheets;

        /// <summary>
        /// The next sheet in the feeder, shared by every Device that Connect gives.
        /// </summary>
        internal int Next;

        public string DeviceID { get; private set; }
        public WiaDeviceType Type { get; private set; }
        public Properties Properties { get; private set; }

        internal DeviceInfo(string folder)
        {
            DeviceID = Path.GetFileName(folder);
            Type = WiaDeviceType.ScannerDeviceType;
            Properties = new Properties { new Property(7, "Name", DeviceID) };
            Sheets = Directory.GetFiles(folder).OrderBy(path => path, StringComparer.Ordinal).ToArray();
        }

        public Device Connect()
        {
            return new Device(this);
        }
    }

    public class Device
    {
        internal readonly DeviceInfo Info;

        public Properties Properties { get; private set; }
        public Items Items { get; private set; }

        internal Device(DeviceInfo info)
        {
            Info = info;
            Properties = new Properties
            {
                info.Properties[0],
                new Property(3087, "Document Handling Status", 0) { Read = () => info.Next < info.Sheets.Length ? 1 : 0 },
                new Property(3088, "Document Handling Select", 1),
                new Property(3096, "Pages", 1),
            };
            Items = new Items { new Item(this) };
        }
    }

    public class Item
    {
        internal readonly Device Device;

        public string ItemID { get; private set; }
        public Properties Properties { get; private set; }

        internal Item(Device device)
        {
            Device = device;
            ItemID = device.Info.DeviceID + "\\0000";
            Properties = new Properties
            {
                new Property(6147, "Horizontal Resolution", 200),
                new Property(6148, "Vertical Resolution", 200),
                new Property(6154, "Brightness", 0),
                new Property(6155, "Contrast", 0),
            };
        }
    }

    public class Vector
    {
        public byte[] BinaryData { get; private set; }

        internal Vector(byte[] data)
        {
            BinaryData = data;
        }
    }

    public class ImageFile
    {
        public Vector FileData { get; private set; }

        internal ImageFile(byte[] data)
        {
            FileData = new Vector(data);
        }
    }

    public class CommonDialog
    {
        /// <summary>
        /// Scans one sheet, always as JPEG.
        /// </summary>
        public object ShowTransfer(Item item, string formatID, bool cancelError)
        {
            DeviceInfo info = item.Device.Info;
            bool feeder = item.Device.Properties.Number("Document Handling Select") == 1;
            string sheet;
            if (feeder)
            {
                if (info.Next >= info.Sheets.Length)
                {
                    throw new COMException("Exception from HRESULT: 0x80210003", unchecked((int)0x80210003));
                }
                sheet = info.Sheets[info.Next];
            }
            else
            {
                if (info.Sheets.Length == 0)
                {
                    throw new COMException("The scanner " + info.DeviceID + " has no sheet on its glass.");
                }
                sheet = info.Sheets[0];
            }

            byte[] jpeg;
            try
            {
                jpeg = Jpeg(sheet, item.Properties.Number("Horizontal Resolution"), item.Properties.Number("Vertical Resolution"));
            }
            catch (Exception)
            {
                throw new COMException("Exception from HRESULT: 0x80210002", unchecked((int)0x80210002));
            }
            if (feeder)
            {
                info.Next++;
            }
            return new ImageFile(jpeg);
        }

        private static byte[] Jpeg(string path, int dpiX, int dpiY)
        {
            MemoryStream stream = new MemoryStream();
            using (Image image = Image.FromFile(path))
            {
                image.Save(stream, ImageFormat.Jpeg);
            }
            byte[] jpeg = stream.ToArray();

            // Mono's encoder writes no density, so a JFIF APP0 segment in dots per inch takes the
            // place of the one it wrote, if any, right after the start marker.
            int skip = jpeg[2] == 0xFF && jpeg[3] == 0xE0 ? 2 + (jpeg[4] << 8 | jpeg[5]) : 0;
            byte[] app0 = { 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 1, (byte)(dpiX >> 8), (byte)dpiX, (byte)(dpiY >> 8), (byte)dpiY, 0, 0 };
            return jpeg.Take(2).Concat(app0).Concat(jpeg.Skip(2 + skip)).ToArray();
        }
    }
}
