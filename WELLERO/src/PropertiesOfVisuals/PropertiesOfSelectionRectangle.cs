/*
 * Describes a selection rectangle by left, top, right and bottom coordinates from
 * PropertiesOfRectangleBase, and hands a null pen and brush to the base. CreateVisual builds a
 * display-only or editable selection-rectangle visual, copying transforms and style before a
 * single redraw. Clone produces a copy with the same values and ID.
 */
using System;

using WELLERO.Visuals.Editable;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
	#region PropertiesOfSelectionRectangle
	/// <summary>
	/// Serialisation poperties of SelectionRectangle
	/// </summary>
	public class PropertiesOfSelectionRectangle : PropertiesOfRectangleBase
	{
		public PropertiesOfSelectionRectangle()
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfSelectionRectangle( double left, double top, double right, double bottom, 
			int id )
			: this( left, top, right, bottom, null, null, true, id )
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfSelectionRectangle( double left, double top, double right, double bottom, 
			string shapeName, string groupName, bool visible, int id )
			: base( null, null, left, top, right, bottom, shapeName, groupName, visible, id )
		{
		}

        #region overrides

		/// <summary>
		/// The display-only type is checked first, so a T that both selection-rectangle classes can
		/// be assigned to gets a DisplayOnlySelectionRectangle; any other T throws. Neither visual
		/// constructor takes a pen or brush.
		/// </summary>
		public override T CreateVisual< T >()
		{
			if( typeof( T ).IsAssignableFrom( typeof( DisplayOnlySelectionRectangle ) ) )
			{
				DisplayOnlySelectionRectangle m = new DisplayOnlySelectionRectangle( this.Left, this.Top, this.Right, this.Bottom, 
					this.ShapeName, this.GroupName, this.Visible );
				// Transform, antialiasing and shared-name values go onto the new visual's
				// properties before RefreshDrawing, so the first drawing shows them.
				m.Properties.Scale = this.Scale;
				m.Properties.TranslateVector = this.TranslateVector;
				m.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				m.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				m.Properties.IsAntiAliased = this.IsAntiAliased;
				m.Properties.SharedBrushName = this.SharedBrushName;
				m.Properties.SharedPenName = this.SharedPenName;
				m.RefreshDrawing( false );

				return m as T;
			}
			else
			if( typeof( T ).IsAssignableFrom( typeof( EditableSelectionRectangle ) ) )
			{
				EditableSelectionRectangle m = new EditableSelectionRectangle( this.Left, this.Top, this.Right, this.Bottom, 
					this.ShapeName, this.GroupName, this.Visible );
				m.Properties.Scale = this.Scale;
				m.Properties.TranslateVector = this.TranslateVector;
				m.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				m.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				m.Properties.IsAntiAliased = this.IsAntiAliased;
				m.Properties.SharedBrushName = this.SharedBrushName;
				m.Properties.SharedPenName = this.SharedPenName;
				m.RefreshDrawing( false );

				return m as T;
			}
			else
				throw new Exception( "PropertiesOfSelectionRectangle.Create<T> invalid type argument passed. Type " + typeof( T ) + " is not correct.");
		}

		public override PropertiesOfVisual Clone()
		{  return this.CloneAsPropertiesOfSelectionRectangle();
		}

		#endregion overrides

		/// <summary>
		/// The constructor passes a null pen and brush to the base, so nothing is cloned here.
		/// Freezed is copied last because setters guarded by it throw once it is true.
		/// </summary>
		public PropertiesOfSelectionRectangle CloneAsPropertiesOfSelectionRectangle()
		{  PropertiesOfSelectionRectangle pm = new PropertiesOfSelectionRectangle( this.Left, this.Top, this.Right, this.Bottom, 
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
	}
	#endregion PropertiesOfSelectionRectangle
}
