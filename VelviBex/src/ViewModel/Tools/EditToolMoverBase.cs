using System.Windows;

namespace VelviBex.ViewModel.Tools
{
    /// <summary>
    /// Base of the drag tools: the 2-argument PointerDown/Move/Up keep the last pointer position
    /// and the step of each move, in real (drawing) units as the tools receive the points and in
    /// display (screen) units.
    /// </summary>
    public abstract class EditToolMoverBase : EditTool
    {
        /// <summary>
        /// Last pointer position in real (drawing) units.
        /// </summary>
        protected Point LastRealPoint { get; private set; }

        protected double LastDisplayDiffX { get; private set; }

        protected double LastDisplayDiffY { get; private set; }

        /// <summary>
        /// The last move step in drawing units; the display step is this times the real scale.
        /// </summary>
        protected double LastRealDiffX { get; private set; }

        protected double LastRealDiffY { get; private set; }

        protected void PointerDown(HomeDrawingViewModel vm, Point point)
        {
            LastRealPoint = point;
            LastDisplayDiffX = 0;
            LastDisplayDiffY = 0;
            LastRealDiffX = 0;
            LastRealDiffY = 0;
        }

        protected void PointerMove(HomeDrawingViewModel vm, Point point)
        {
            LastRealDiffX = point.X - LastRealPoint.X;
            LastRealDiffY = point.Y - LastRealPoint.Y;
            LastDisplayDiffX = LastRealDiffX * vm.DTP.AsRealScale;
            LastDisplayDiffY = LastRealDiffY * vm.DTP.AsRealScale;
            LastRealPoint = point;
        }

        protected void PointerUp(HomeDrawingViewModel vm, Point point)
        {
            LastRealPoint = point;
        }
    }
}
