/*
 * Carries the name of a property whose setter was called while a properties object was frozen, as
 * an Exception that survives binary serialisation. GetObjectData writes the name under one fixed
 * key and the protected constructor reads it back, so both must use the same key.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Utils;

using WELLERO.Visuals.Editable;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
	#region PropertiesFreezedException

	/// <summary>
	/// Exception type thronw if code tries to set properties while Properties is freezed
	/// </summary>
	[Serializable]
	public class PropertiesFreezedException : Exception
	{
        /// <summary>
        /// Backing field for AccessedPropertyName; it stays null unless a caller sets the property
        /// after construction.
        /// </summary>
        string fPropertyAccessedName;

        #region constructors

		public PropertiesFreezedException()
			{
			}

		public PropertiesFreezedException( string message )
			: base( message)
		{
		}

		public PropertiesFreezedException( string message, Exception innerException )
			: base( message, innerException )
		{
		}

		/// <summary>
		/// Runs during deserialisation after the base has restored message and inner exception; a
		/// null info skips restoring the name.
		/// </summary>
		protected PropertiesFreezedException( SerializationInfo info, StreamingContext context )
			: base( info, context)
		{
			if ( info != null )
			{
                this.AccessedPropertyName = info.GetString( "fPropertyAccessedName" );
			}
		}
		#endregion cotnructors

		#region overrides

		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData (info, context );

			if ( info != null )
			{
                info.AddValue( "fPropertyAccessedName", this.AccessedPropertyName );
			}
		}
		#endregion overrides

		#region properties

		/// <summary>
		/// the name of the property which was accessed while visual was freezed
		/// </summary>
		public string AccessedPropertyName
		{
			get{ return this.fPropertyAccessedName; }
			set{ fPropertyAccessedName = value; }
		}

		#endregion
	}
	#endregion PropertiesFreezedException
}
