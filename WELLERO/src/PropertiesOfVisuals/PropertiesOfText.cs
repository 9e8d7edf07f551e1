/*
 * Describes a text visual: a string with font size, family, style, weight and stretch, laid out in
 * a rectangle from PropertiesOfRectangleBase and drawn with a pen, with a null brush handed to the
 * base. Style, weight and stretch are stored as strings, the form both GetObjectData and
 * XmlSerializer save, and the typed properties convert on every read and write. Each setter of a
 * stored value throws while Freezed is true. CreateVisual builds a display-only or editable text
 * visual, Clone copies everything, and FormattedTextWidth measures the laid-out text with WPF's
 * FormattedText.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Utils;

using WELLERO.Visuals.Editable;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
	#region PropertiesOfText
	/// <summary>
	/// Serialisation poperties of Text-visuals
	/// </summary>
	[Serializable]
	public class PropertiesOfText : PropertiesOfRectangleBase
	{
		/// <summary>
		/// Reads back the six text values under the keys GetObjectData writes; the font parts are
		/// restored in their string forms.
		/// </summary>
		protected PropertiesOfText( SerializationInfo info, StreamingContext context )
			: base(info, context) 
		{
			this.Text = info.GetString( "Text" );
			this.TextFontSize = info.GetDouble( "TextFontSize" );
			this.TextFontFamilyName = info.GetString( "TextFontFamilyName" );
			this.TextFontStyleAsString = info.GetString( "TextFontStyleAsString" );
			this.TextFontWeightAsString = info.GetString( "TextFontWeightAsString" );
			this.TextFontStretchAsString = info.GetString( "TextFontStretchAsString" );
		}

		public PropertiesOfText()
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfText( Pen pen, double left, double top, double right, double bottom, 
			string text, double textFontSize, string textFontFamilyName, FontStyle textFontStyle, FontWeight textFontWeight, FontStretch textFontStretch, int id )
			: this( pen, left, top, right, bottom, 
				text, textFontSize, textFontFamilyName, textFontStyle, textFontWeight, textFontStretch, 
				null, null, true, id )
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfText( Pen pen, double left, double top, double right, double bottom, 
			string text, double textFontSize, string textFontFamilyName, FontStyle textFontStyle, FontWeight textFontWeight, FontStretch textFontStretch, 
			string shapeName, string groupName, bool visible, int id )
			: base( pen, null, left, top, right, bottom, shapeName, groupName, visible, id )
		{
			// Typed font values pass through the typed setters, which convert them to the stored
			// strings.
			this.Text = text;
			this.TextFontSize = textFontSize;
			this.TextFontFamilyName = textFontFamilyName;
			this.TextFontStyle = textFontStyle;
			this.TextFontWeight = textFontWeight;
			this.TextFontStretch = textFontStretch;
		}

		#region overrides

		/// <summary>
		/// Only the string forms of style, weight and stretch are written, matching what the
		/// protected constructor reads.
		/// </summary>
		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{  base.GetObjectData( info, context );

			info.AddValue( "Text", this.Text );
			info.AddValue( "TextFontSize", this.TextFontSize );
			info.AddValue( "TextFontFamilyName", this.TextFontFamilyName );
			info.AddValue( "TextFontStyleAsString", this.TextFontStyleAsString );
			info.AddValue( "TextFontWeightAsString", this.TextFontWeightAsString );
			info.AddValue( "TextFontStretchAsString", this.TextFontStretchAsString );
		}

		/// <summary>
		/// The display-only type is tested first, so a T that both text classes can be assigned to
		/// gets a DisplayOnlyText; any other T throws. Both visual constructors take the pen but no
		/// brush.
		/// </summary>
		public override T CreateVisual< T >()
		{
			if( typeof( T ).IsAssignableFrom( typeof( DisplayOnlyText ) ) )
			{
				DisplayOnlyText mt = new DisplayOnlyText( this.Pen, this.Left, this.Top, this.Right, this.Bottom,
					this.Text, this.TextFontSize, this.TextFontFamilyName, this.TextFontStyle, this.TextFontWeight, this.TextFontStretch, 
					this.ShapeName, this.GroupName, this.Visible );

				// Values the constructor does not take are copied before RefreshDrawing, so the
				// first drawing already uses them.
				mt.Properties.Scale = this.Scale;
				mt.Properties.TranslateVector = this.TranslateVector;
				mt.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				mt.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				mt.Properties.IsAntiAliased = this.IsAntiAliased;
				mt.Properties.SharedBrushName = this.SharedBrushName;
				mt.Properties.SharedPenName = this.SharedPenName;
				mt.RefreshDrawing( false );

				return mt as T;
			}
			else
			if( typeof( T ).IsAssignableFrom( typeof( EditableText ) ) )
			{
				EditableText mt = new EditableText( this.Pen, this.Left, this.Top, this.Right, this.Bottom,
					this.Text, this.TextFontSize, this.TextFontFamilyName, this.TextFontStyle, this.TextFontWeight, this.TextFontStretch, 
					this.ShapeName, this.GroupName, this.Visible );

				mt.Properties.Scale = this.Scale;
				mt.Properties.TranslateVector = this.TranslateVector;
				mt.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				mt.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				mt.Properties.IsAntiAliased = this.IsAntiAliased;
				mt.Properties.SharedBrushName = this.SharedBrushName;
				mt.Properties.SharedPenName = this.SharedPenName;
				mt.RefreshDrawing( false );

				return mt as T;
			}
			else
				throw new Exception( "PropertiesOfText.Create<T> invalid type argument passed. Type " + typeof( T ) + " is not correct.");
		}

		public override PropertiesOfVisual Clone()
		{  return this.CloneAsPropertiesOfText();
		}
		#endregion overrides

		/// <summary>
		/// Only the pen is cloned, because the constructor hands a null brush to the base. The ID
		/// is kept, and Freezed is copied last because guarded setters throw once it is true.
		/// </summary>
		public PropertiesOfText CloneAsPropertiesOfText()
		{  PropertiesOfText pm = new PropertiesOfText( this.Pen.CloneCurrentValue(), this.Left, this.Top, this.Right, this.Bottom, 
				this.Text, this.TextFontSize, this.TextFontFamilyName, this.TextFontStyle, this.TextFontWeight, this.TextFontStretch,
				this.ShapeName, this.GroupName, this.Visible, this.ID );
			pm.Scale = this.Scale;
			pm.TranslateVector = this.TranslateVector;
			pm.SetRotate( this.RotateAngle, this.RotateOrigin );
			pm.SetMirror( this.MirrorType, this.MirrorOrigin );
			pm.IsAntiAliased = this.IsAntiAliased;
			pm.SharedBrushName = this.SharedBrushName;
			pm.SharedPenName = this.SharedPenName;
			pm.Freezed = this.Freezed;

			return pm;
		}

		public string Text
		{
			get{ return this.fText; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "PropertiesOfText.Text" );
			   
			   fText = value;
			}
		} private string fText;

		/// <summary>
		/// The font size in world coords
		/// </summary>
		public double TextFontSize
		{
			get{ return this.fTextFontSize; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "PropertiesOfText.TextFontSize" );
			   fTextFontSize = value;
			}
		} private double fTextFontSize;

		/// <summary>
		/// Size after scaling: the stored size when IsScaleSet is false, otherwise TextFontSize
		/// times Scale. Example: size 10 with Scale 1.5 gives 15. It is derived, hence XmlIgnore.
		/// </summary>
		[ XmlIgnore ]
		public double ActualTextFontSize
		{
			get{ return !this.IsScaleSet ? TextFontSize : TextFontSize*Scale; }
		}
		
		public string TextFontFamilyName
		{
			get{ return this.fTextFontFamilyName; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "PropertiesOfText.TextFontFamilyName" );
			   fTextFontFamilyName = value;
			}
		} private string fTextFontFamilyName;

		/// <summary>
		/// Converted from and to TextFontStyleAsString on every access through the FontConversions
		/// helpers, so its setter is guarded by that string property's Freezed check. XmlIgnore
		/// because the string form is what gets saved; weight and stretch below work the same way.
		/// </summary>
		[ XmlIgnore ]
		public System.Windows.FontStyle TextFontStyle
		{
			get { return HConvLib.FontConversions.FontStyleFromString( this.TextFontStyleAsString ); }

			set { this.TextFontStyleAsString = HConvLib.FontConversions.FontStyleToString( value ); }
		}

		/// <summary>
		/// The exception reports the typed property's name even when this string property is set
		/// directly.
		/// </summary>
		public string TextFontStyleAsString
		{
			get{ return this.fTextFontStyleAsString; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "PropertiesOfText.TextFontStyle" );
			   fTextFontStyleAsString = value;
			}
		} private string fTextFontStyleAsString;

		[ XmlIgnore ]
		public System.Windows.FontWeight TextFontWeight
		{
			get { return HConvLib.FontConversions.FontWeightFromString( this.TextFontWeightAsString ); }

			set { this.TextFontWeightAsString = HConvLib.FontConversions.FontWeightToString( value ); }
		}

		public string TextFontWeightAsString
		{
			get{ return this.fTextFontWeightAsString; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "PropertiesOfText.TextFontWeight" );
			   fTextFontWeightAsString = value;
			}
		} private string fTextFontWeightAsString;

		[ XmlIgnore ]
		public System.Windows.FontStretch TextFontStretch
		{
			get { return HConvLib.FontConversions.FontStretchFromString( this.TextFontStretchAsString ); }

			set { this.TextFontStretchAsString = HConvLib.FontConversions.FontStretchToString( value ); }
		}

		public string TextFontStretchAsString
		{
			get{ return this.fTextFontStretchAsString; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "PropertiesOfText.TextFontStretch" );
			   fTextFontStretchAsString = value;
			}
		} private string fTextFontStretchAsString;

		/// <summary>
		/// Width of the formatted text in World-coords
		/// </summary>
		public double FormattedTextWidth
		{
			// Measures in the same units as Rectangle, using stored, unscaled values. Missing
			// inputs get fallbacks so FormattedText can be built: an empty or null family becomes
			// Tahoma, a null text becomes the empty string, and a size of zero or less becomes 12.
			// Example: TextFontSize -1 is measured at 12.
			get
			{  string tffName = this.TextFontFamilyName;
				if( string.IsNullOrEmpty( this.TextFontFamilyName ) )
					tffName = "Tahoma";

				string text = this.Text;
				if( this.Text == null )
					text = "";

				double fontSize = this.TextFontSize;
				if( this.TextFontSize <= 0 )
					fontSize = 12;

				Typeface typeFace = new Typeface(
					// Font family.
					new FontFamily( tffName ),
					// Font style.
					this.TextFontStyle,
					// Font weight.
					this.TextFontWeight,
					// FontStretch
					this.TextFontStretch
					);

				// Invariant culture and left-to-right flow keep the result independent of the
				// current UI culture; the pen's brush only colours the text and does not affect
				// the width.
				FormattedText formattedText = new FormattedText(
					// Text to format.
					text,
					// Culture information.
					System.Globalization.CultureInfo.InvariantCulture,
					// Flow direction.
					FlowDirection.LeftToRight,
					// Typeface.
					typeFace,
					// Font size.
					fontSize,
					// Brush to use for text.
					this.Pen.Brush );
				// Limits lines to the rectangle width so long text wraps; Width then reports the
				// widest wrapped line rather than the whole string on one line.
				formattedText.MaxTextWidth = this.Rectangle.Width;

				return formattedText.Width;
			}
		}
	}
	#endregion PropertiesOfText
}
