/*
 * Sets WIA properties by name on a device or an item through WiaProperties.SetValue, which skips a
 * missing name and stores an enum as its number.
 */
using DravaTor;
using WIA;

namespace LordeVo
{
   public partial class WiaController
   {
      #region Properties

      private static void SetPropertyValue(Device device, string name, object value)
      {
         WiaProperties.SetValue(device.Properties, name, value);
      }

      private static void SetPropertyValue(Item item, string name, object value)
      {
         WiaProperties.SetValue(item.Properties, name, value);
      }

      #endregion Properties
   }
}
