using DravaTor;
using WIA;

namespace LordeVo
{
   public partial class WiaDevice
   {
      #region Methods

      /// <summary>
      /// The value, as text, of the device description's property with that name; null when it
      /// has none.
      /// </summary>
      public string GetProperty(string name)
      {
         Property property = WiaProperties.Find(DeviceInfo.Properties, name);
         return property == null ? null : property.Value.ToString();
      }

      #endregion Methods
   }
}
