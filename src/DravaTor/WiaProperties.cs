using System;

namespace DravaTor
{
	/// <summary>
	/// Nastroje pro praci s vlastnostmi zarizeni WIA
	/// </summary>
	class WiaProperties
	{
		/// <summary>
		/// Najde vlastnost podle jmena, null pokud ji zarizeni nema
		/// </summary>
		public static WIA.Property Find( WIA.Properties properties, string name ) 
		{
			foreach ( WIA.Property property in properties ) 
			{
				if ( property.Name == name ) 
					return property;
			}
			return null;
		}

		/// <summary>
		/// Nastavi hodnotu vlastnosti podle jmena; vyctovy typ se zapise jako cislo
		/// </summary>
		public static void SetValue( WIA.Properties properties, string name, object value ) 
		{
			// A name the device does not have is passed over.
			WIA.Property property = Find( properties, name );
			if ( property != null ) 
				property.Value = value is Enum ? Convert.ToInt32( value ) : value;
		}
	}
}
