/*
 * Wraps a WIA device description and connects to the device only when first needed, then caches
 * its properties and items as wrapper lists. Properties and Items both read through Device, so the
 * first read of either one opens the connection. Each list is filled once, and later reads return
 * that same list.
 */
using System.Collections.Generic;

namespace DorsaVo.WiaData
{
    public partial class WiaDevice
    {
        private List<WiaProperty> _properties;
        private List<WiaItem> _items;
        protected WIA.DeviceInfo _deviceInfo;
        /// <summary>
        /// Stays null until the Device getter first connects.
        /// </summary>
        protected WIA.Device _device;

        #region Public Members

        public string ID
        {
            // Reads the stored description, so getting the ID never connects to the device.
            get { return _deviceInfo.DeviceID; }
        }

        public string Name
        {
            get { return GetProperty("Name"); }
        }

        public IEnumerable<WiaProperty> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new List<WiaProperty>();
                    foreach (WIA.Property property in this.Device.Properties)
                        _properties.Add(new WiaProperty(property));
                }

                return _properties;
            }
        }

        public IEnumerable<WiaItem> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new List<WiaItem>();
                    foreach (WIA.Item item in this.Device.Items)
                        _items.Add(new WiaItem(item));
                }

                return _items;
            }
        }

        #endregion

        #region Internal Members

        internal WIA.DeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
        }

        internal WIA.Device Device
        {
            get
            {
                // Connects on first use, and later reads reuse the stored connection.
                if (_device == null)
                    _device = _deviceInfo.Connect();

                return _device;
            }
        }

        #endregion

        #region Constructor

        public WiaDevice(WIA.DeviceInfo deviceInfo)
        {
            // Only stores the description; no connection is made here.
            _deviceInfo = deviceInfo;
        }

        #endregion
    }
}
