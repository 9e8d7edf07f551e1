/*
 * Describes an ellipse by the bounding rectangle kept in PropertiesOfRectangleBase and adds no
 * fields of its own, so serialisation simply defers to the base. CreateVisual turns it into a
 * display-only or editable ellipse visual, copying transforms and style onto the new visual before
 * one redraw. Contains hit-tests the ellipse inscribed in the transformed rectangle, and Clone
 * produces a copy with its own pen and brush.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;

using WELLERO.Visuals.Editable;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
	#region PropertiesOfEllipse
	/// <summary>
	/// Serialisation poperties of ellipseVisual
	/// </summary>
	[Serializable]
	public class PropertiesOfEllipse : PropertiesOfRectangleBase
	{
		/// <summary>
		/// Nothing extra to read; the base restores the rectangle and the shared values.
		/// </summary>
		protected PropertiesOfEllipse( SerializationInfo info, StreamingContext context )
			: base(info, context) 
		{
		}

		public PropertiesOfEllipse()
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfEllipse( Pen pen, Brush brush, double left, double top, double right, double bottom, 
			int id )
			: this( pen, brush, left, top, right, bottom, null, null, true, id )
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfEllipse( Pen pen, Brush brush, double left, double top, double right, double bottom,
			string shapeName, string groupName, bool visible, int id )
			: base( pen, brush, left, top, right, bottom, shapeName, groupName, visible, id )
		{
		}

		#region overrides

		/// <summary>
		/// Only carries the permission demand; no ellipse-specific values are written.
		/// </summary>
		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{  base.GetObjectData( info, context );
		}

		/// <summary>
		/// The display-only type is tested first, so a T that both ellipse classes can be assigned
		/// to gets a DisplayOnlyEllipse; any other T throws.
		/// </summary>
		public override T CreateVisual< T >()
		{
			if( typeof( T ).IsAssignableFrom( typeof( DisplayOnlyEllipse ) ) )
			{
				DisplayOnlyEllipse me = new DisplayOnlyEllipse( this.Pen, this.Brush, this.Left, this.Top, this.Right, this.Bottom,
					this.ShapeName, this.GroupName, this.Visible );
				// Values the constructor does not take are copied onto the visual's properties
				// before RefreshDrawing, so the first drawing already uses them.
				me.Properties.Scale = this.Scale;
				me.Properties.TranslateVector = this.TranslateVector;
				me.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				me.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				me.Properties.IsAntiAliased = this.IsAntiAliased;
				me.Properties.SharedBrushName = this.SharedBrushName;
				me.Properties.SharedPenName = this.SharedPenName;
				me.RefreshDrawing( false );

				return me as T;
			}
			else
			if( typeof( T ).IsAssignableFrom( typeof( EditableEllipse ) ) )
			{
				EditableEllipse me = new EditableEllipse( this.Pen, this.Brush, this.Left, this.Top, this.Right, this.Bottom,
					this.ShapeName, this.GroupName, this.Visible );
				me.Properties.Scale = this.Scale;
				me.Properties.TranslateVector = this.TranslateVector;
				me.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				me.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				me.Properties.IsAntiAliased = this.IsAntiAliased;
				me.Properties.SharedBrushName = this.SharedBrushName;
				me.Properties.SharedPenName = this.SharedPenName;
				me.RefreshDrawing( false );

				return me as T;
			}
			else
				throw new Exception( "PropertiesOfEllipse.Create<T> invalid type argument passed. Type " + typeof( T ) + " is not correct.");
		}

		public override PropertiesOfVisual Clone()
		{  return this.CloneAsPropertiesOfEllipse();
		}

		/// <summary>
		/// Tests the ellipse inscribed in ActualRectangle: FillContains covers the interior and
		/// StrokeContains the outline as ActualPen would draw it.
		/// </summary>
		public override bool Contains( Point p )
		{
			EllipseGeometry geo = new EllipseGeometry( this.ActualRectangle );
			return geo.FillContains( p ) || geo.StrokeContains( this.ActualPen, p );
		}

		#endregion overrides

		/// <summary>
		/// Pen and brush are both cloned; a null Brush stays null in the copy.
		/// </summary>
		public PropertiesOfEllipse CloneAsPropertiesOfEllipse()
		{  PropertiesOfEllipse pm = new PropertiesOfEllipse( this.Pen.CloneCurrentValue(), this.Brush == null ? null : this.Brush.CloneCurrentValue(), this.Left, this.Top, this.Right, this.Bottom, 
				this.ShapeName, this.GroupName, this.Visible, this.ID );
			// Transform and style values are copied after construction; Freezed comes last because
			// guarded setters throw once it is true, and the ID is carried over unchanged.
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
	#endregion PropertiesOfEllipse
}
