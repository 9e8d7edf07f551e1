/*
 * Wraps an array of PropertiesOfVisual for XML so that a whole VisualCollection can be saved and
 * rebuilt. InitializeFrom collects each visual's properties, XmlSerializer writes or reads the
 * array under a VectorSubElement root, and Fill turns the array back into new visuals of type T.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Markup;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Utils;

namespace WELLERO.PropertiesOfVisuals
{
	/// <summary>
	/// this class is necessary for the creation of XAML from HDVLIbrary objects<br></br>
	/// an object of this type need to be presented in its inherited form in the XML to load XAML
	/// </summary>
	[ XmlRoot( "VectorSubElement" ) ]
	public class PropertiesSerializationHelper
	{
		#region public interface
		public PropertiesSerializationHelper() { }

		/// <summary>
		/// Every item must be a T, or the cast throws InvalidCastException; the array holds what
		/// each Properties returns, with no cloning here.
		/// </summary>
		public void InitializeFrom< T >( VisualCollection visCol ) where T : Visuals.DisplayOnly.DisplayOnlyVisual
		{
			List< PropertiesOfVisual > propList = new List< PropertiesOfVisual >();
			foreach( Visual vis in visCol )
			{
				T disVis = ( T )( object )vis;
				propList.Add( disVis.Properties );
			}

			this.Properties = propList.ToArray();
		}

		/// <summary>
		/// Properties must be set first; new visuals are appended, so items already in visCol stay.
		/// </summary>
		public void Fill< T >( VisualCollection visCol ) where T : Visuals.DisplayOnly.DisplayOnlyVisual
		{
			foreach( PropertiesOfVisual prop in this.Properties )
			{
				T disVis = prop.CreateVisual< T >();
				visCol.Add( disVis );
			}
		}
		#endregion public interface

		#region properties

        /// <summary>
        /// XmlSerializer can read and write this array polymorphically only for the concrete types
        /// listed here, each element named after its type.
        /// </summary>
        [ XmlArrayItem( typeof( PropertiesOfText ) ),
          XmlArrayItem( typeof( PropertiesOfLine ) ),
          XmlArrayItem( typeof( PropertiesOfRectangle ) ),
          XmlArrayItem( typeof( PropertiesOfEllipse ) ),
          XmlArrayItem( typeof( PropertiesOfPolyline ) ),
          XmlArrayItem( typeof( PropertiesOfTriangle ) ),
          XmlArrayItem( typeof( PropertiesOfBezier ) ) ]
		public PropertiesOfVisual[] Properties
		{
			get { return this.fProperties; }
			set { this.fProperties = value; }
		} private PropertiesOfVisual[] fProperties;
		#endregion properties
	}
}
