/*
 * SchematicImage wraps a background bitmap for a floor as a single display visual.
 * AttachImageSource must run first, because it creates the image and a transform chain of rotate,
 * user scale, translate and view scale. MoveBy, RotateBy and ScaleBy then change those transforms
 * in place rather than rebuilding the visual. Opacity values are percentages and are converted to
 * the 0 to 1 range of the image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WELLERO.Model;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;

namespace VelviBex.Model
{
	public class SchematicImage : IVisualRepresentation
	{
		private Floor ParentFloor { get; set; }

		public SchematicImage(Floor parentFloor)
		{
			ParentFloor = parentFloor;
			Visible = true;
		}

		public void Clear()
		{
		}

        public int VisualRepresentationId
		{
			// The id is the parent floor's id plus a fixed offset, so the images of different
			// floors get different ids.
			get { return 0xEE0000 + ParentFloor.VisualRepresentationId; }
		}

		public bool Visible { get; set; }
		public VisualRepresentationState VisualRepresentationState { get; set; }
	    /// <summary>
	    /// The priority is fixed at 100 and cannot be set.
	    /// </summary>
	    public int DisplayZOrderPriority { get { return 100; } set { throw new NotSupportedException(); } }
	    public void ResetRepresentationState()
		{
			VisualRepresentationState = VisualRepresentationState.Unchanged;
		}

		public IList<DisplayOnlyVisual> CreateVisuals(double scale)
		{
			// The scale argument is not used here; scaling comes from the transforms set up in
			// AttachImageSource.
			return new List<DisplayOnlyVisual> { Image };
		}


		#region AdornerPaint

		public event EventHandler<AdornerPaintEventArgs> AdornerPaint;

		protected void OnAdornerPaint(AdornerPaintEventArgs ea)
		{
			if (AdornerPaint != null)
				AdornerPaint(this, ea);
		}

		#endregion

		public double Opacity
		{
			set
			{
				UpdateOpacity(value);
			}
		}

        public void AttachImageSource(ImageSource image, double parentOpacity, double currentScale)
        {
            this.Image = new DisplayOnlyImageSource(new Pen(Brushes.Black, 1), image, 0, 0, image.Width, image.Height);
            Image.RefreshDrawing(false);
            ImageTranslate = new TranslateTransform(0, 0);
            ImageRotate = new RotateTransform(0);
            ImageScale = new ScaleTransform(1, 1);
            // The transforms apply in the order they are added. Rotation and user scale, both
            // centred on the image, come before translation. The last entry is the view scale,
            // which MoveBy reads by index 3.
            ImageTransform = new TransformGroup();
            ImageTransform.Children.Add(ImageRotate);
            ImageTransform.Children.Add(ImageScale);
            ImageTransform.Children.Add(ImageTranslate);
        	ImageTransform.Children.Add(new ScaleTransform(currentScale, currentScale));
			Image.Transform = ImageTransform;
            ImageRotate.CenterX = image.Width / 2;
            ImageRotate.CenterY = image.Height / 2;
            ImageScale.CenterX = image.Width / 2;
            ImageScale.CenterY = image.Height / 2;
            Image.Tag = "VisualTagSpecialSchematicImage";
            UpdateOpacity(parentOpacity);
			
			Image.DisplayZOrderPriority = DisplayZOrderPriority;
        }

        public void MoveBy(double x, double y)
        {
            // Dividing by the view scale turns a screen delta into image units. At scale 2, a move
            // of 10 adds 5 to the translation, which the view scale draws as 10 again.
            double inverseScale = 1 / ((ScaleTransform) ImageTransform.Children[3]).ScaleX;
            ImageTranslate.X += x * inverseScale;
            ImageTranslate.Y += y * inverseScale;
        }

        public void RotateBy(double angle)
        {
            ImageRotate.Angle += angle;
        }

        public void ScaleBy(double scale)
        {
            // The scale step is added, not multiplied: a ScaleBy of 0.1 on 1 gives 1.1.
            ImageScale.ScaleX += scale;
            ImageScale.ScaleY += scale;
        }

        private void UpdateOpacity(double parentOpacity)
        {
            // For example, 50 becomes an opacity of 0.5.
            Image.Opacity = parentOpacity / 100;
        }

		private DisplayOnlyImageSource Image { get; set; }
        private TransformGroup ImageTransform { get; set; }
        private TranslateTransform ImageTranslate { get; set; }
        private RotateTransform ImageRotate { get; set; }
        private ScaleTransform ImageScale { get; set; }
	}
}
