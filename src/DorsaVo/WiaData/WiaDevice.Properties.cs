using DravaTor;

namespace DorsaVo.WiaData
{
    public partial class WiaDevice
    {
        /// <summary>
        /// The value, as text, of the device description's property with that name; null when it
        /// has none. No connection is opened.
        /// </summary>
        public string GetProperty(string name)
        {
            WIA.Property property = WiaProperties.Find(_deviceInfo.Properties, name);
            return property == null ? null : property.Value.ToString();
        }
    }
}
