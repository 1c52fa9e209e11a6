/*
 * Declares the WIA property type codes as a COM interop enum; the Guid and TypeIdentifier
 * attributes mark it as a local copy of the type from the WIA type library.
 */
using System;
using System.Runtime.InteropServices;

namespace WIA
{
    [Guid("652C190A-EEFA-4B91-B0FF-632139BE9BBA")]
    [TypeIdentifier("94a0e92d-43c0-494e-ac29-fd45948a5221", "WIA.WiaPropertyType")]
    public enum WiaPropertyType
    {
        /// <summary>
        /// Every member name ends in "PropertyType", which WiaProperty.Type strips to get its short
        /// name.
        /// </summary>
        UnsupportedPropertyType = 0,
        BooleanPropertyType = 1,
        BytePropertyType = 2,
        IntegerPropertyType = 3,
        UnsignedIntegerPropertyType = 4,
        LongPropertyType = 5,
        UnsignedLongPropertyType = 6,
        ErrorCodePropertyType = 7,
        LargeIntegerPropertyType = 8,
        UnsignedLargeIntegerPropertyType = 9,
        SinglePropertyType = 10,
        DoublePropertyType = 11,
        CurrencyPropertyType = 12,
        DatePropertyType = 13,
        FileTimePropertyType = 14,
        ClassIDPropertyType = 15,
        StringPropertyType = 16,
        ObjectPropertyType = 17,
        HandlePropertyType = 18,
        VariantPropertyType = 19,
        /// <summary>
        /// Each vector code is its scalar code plus 100, e.g. VectorOfStrings 116 against String
        /// 16. Unsupported, Object and Handle have no vector form, so 117 and 118 are unused.
        /// </summary>
        VectorOfBooleansPropertyType = 101,
        VectorOfBytesPropertyType = 102,
        VectorOfIntegersPropertyType = 103,
        VectorOfUnsignedIntegersPropertyType = 104,
        VectorOfLongsPropertyType = 105,
        VectorOfUnsignedLongsPropertyType = 106,
        VectorOfErrorCodesPropertyType = 107,
        VectorOfLargeIntegersPropertyType = 108,
        VectorOfUnsignedLargeIntegersPropertyType = 109,
        VectorOfSinglesPropertyType = 110,
        VectorOfDoublesPropertyType = 111,
        VectorOfCurrenciesPropertyType = 112,
        VectorOfDatesPropertyType = 113,
        VectorOfFileTimesPropertyType = 114,
        VectorOfClassIDsPropertyType = 115,
        VectorOfStringsPropertyType = 116,
        VectorOfVariantsPropertyType = 119,
    }
}
