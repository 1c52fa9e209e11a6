/*
 * Exposes a WIA item's ID and its properties as WiaProperty wrappers. The wrapper list is built on
 * the first read of Properties and cached, so every later read returns that same list.
 */
using System.Collections.Generic;

namespace DorsaVo.WiaData
{
    public class WiaItem
    {
        List<WiaProperty> _properties;
        WIA.Item _item;

        public string ID
        {
            get { return _item.ItemID; }
        }

        public IEnumerable<WiaProperty> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new List<WiaProperty>();
                    foreach (WIA.Property property in _item.Properties)
                    {
                        _properties.Add(new WiaProperty(property));
                    }
                }
                return _properties;
            }
        }

        public WiaItem(WIA.Item item)
        {
            _item = item;
        }
    }
}
