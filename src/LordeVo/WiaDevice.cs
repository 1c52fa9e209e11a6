/*
 * Wraps one WIA DeviceInfo: ID reads the device's ID straight from it, while Name is looked up
 * through GetProperty with the key "Name".
 */
using WIA;

namespace LordeVo
{
   public partial class WiaDevice
   {
      #region Fields & Properties

      public string ID
      {
         get { return DeviceInfo.DeviceID; }
      }

      public WIA.DeviceInfo DeviceInfo;

      public string Name
      {
         get { return GetProperty("Name"); }
      }

      #endregion Fields & Properties

      #region Constructor

      public WiaDevice(DeviceInfo deviceInfo)
      {
         DeviceInfo = deviceInfo;
      }

      #endregion Constructor
   }
}
