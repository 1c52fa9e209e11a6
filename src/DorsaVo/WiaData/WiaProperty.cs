/*
 * Presents one WIA property's ID, name, type and value as plain values, reading each from the
 * wrapped property on every access.
 */
namespace DorsaVo.WiaData
{
    public class WiaProperty
    {
        WIA.Property _property;
        
        public int ID
        {
            get { return _property.PropertyID; }
        }

        public string Name
        {
            get { return _property.Name; }
        }

        public string Type
        {
            get
            {
                // Drops the "PropertyType" suffix from the enum name, so
                // VectorOfStringsPropertyType gives "VectorOfStrings". A type number with no named
                // member would make LastIndexOf return -1, and Remove would then throw.
                string type = ((WIA.WiaPropertyType)_property.Type).ToString();
                return type.Remove(type.LastIndexOf("PropertyType"));
            }
        }

        public string Value
        {
            get { return _property.Value.ToString(); }
        }

        public WiaProperty(WIA.Property property)
        {
            _property = property;
        }
    }
}
