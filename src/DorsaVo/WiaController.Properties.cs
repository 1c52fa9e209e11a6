/*
 * Sets WIA properties by name on a device or an item through WiaProperties.SetValue, which skips a
 * missing name and stores an enum as its number, and reads feeder readiness from the device's
 * status property.
 */
using System;
using DravaTor;
using WIA;

namespace DorsaVo
{
    public partial class WiaController
    {
        private static void SetPropertyValue(Device device, string name, object value)
        {
            WiaProperties.SetValue(device.Properties, name, value);
        }

        private static void SetPropertyValue(Item item, string name, object value)
        {
            WiaProperties.SetValue(item.Properties, name, value);
        }

        /// <summary>
        /// True while the device's Document Handling Status has the feed-ready bit set.
        /// </summary>
        private static bool IsScannerFeederReady(Device device)
        {
            foreach (Property property in device.Properties)
            {
                if (property.PropertyID == DeviceProperties.DocumentHandlingStatus)
                {
                    // The status is a bit mask: other bits are ignored.
                    return (Convert.ToInt32(property.Value) & DeviceProperties.DocumentHandlingStatus_FeedReady) != 0;
                }
            }

            // A device that lists no such property counts as not ready.
            return false;
        }
    }
}
