using System.Windows;
using System.Windows.Input;

namespace VelviBex.ViewModel.Tools
{
    /// <summary>
    /// Base of every edit tool: HomeDrawingViewModel hands each pointer gesture and key press of
    /// the canvas to the selected tool.
    /// </summary>
    public abstract class EditTool
    {
        /// <summary>
        /// Set while any tool drags an element, so the pointer tool does not take the release
        /// as a click.
        /// </summary>
        internal static bool movingElement;

        /// <summary>
        /// True between a press the tool accepted and the release; the pointer tool hands the
        /// gesture to the sub-tool that is in use.
        /// </summary>
        public bool IsInUse { get; protected set; }

        public abstract void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point);

        public abstract void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point);

        public abstract void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point);

        /// <summary>
        /// Keys are ignored unless a tool overrides this.
        /// </summary>
        public virtual void KeyDown(HomeDrawingViewModel vm, Key key, Point pointerPosition)
        {
        }
    }
}
