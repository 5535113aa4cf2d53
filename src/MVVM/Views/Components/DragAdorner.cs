using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Shows a snapshot of the dragged element over it, shifted by the offset that UpdatePosition
    /// gives.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly VisualBrush _snapshot;
        private Point _offset;

        public DragAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _snapshot = new VisualBrush(adornedElement);
            IsHitTestVisible = false;
        }

        public void UpdatePosition(Point offset)
        {
            _offset = offset;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(_snapshot, null, new Rect(_offset, AdornedElement.RenderSize));
        }
    }

    public static class Utils
    {
        /// <summary>
        /// The nearest element of type T at or above current in the visual tree, or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null && current is not T)
            {
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return current as T;
        }
    }
}
