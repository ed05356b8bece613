/*
 * A toolbox entry that drags its content out: a mouse press records a start point, and a later
 * move with the left button still down starts a move drag of the content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPFFormDesigner.WPFControlUtils
{
    public class ToolboxItem : ContentControl
    {
        private Point? dragStartPoint;

        static ToolboxItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolboxItem), new FrameworkPropertyMetadata(typeof(ToolboxItem)));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Releasing the left button clears the point; any move after a press starts a drag,
            // since no minimum distance is checked.
            if (e.LeftButton != MouseButtonState.Pressed)
                dragStartPoint = null;

            if (this.dragStartPoint != null)
            {
                StartDrag(e);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            this.dragStartPoint = e.GetPosition(this);
        }

        private void StartDrag(MouseEventArgs e)
        {
            UIElement dragScope = e.Source as FrameworkElement;

            if (dragScope != null)
            {
                // The held control is carried under the "SourceControl" format, wherever the press was.
                DataObject data = new DataObject("SourceControl", this.Content);

                // DoDragDrop returns only when the drop ends; marking the event handled stops
                // parent controls from also acting on this move.
                System.Windows.DragDrop.DoDragDrop(dragScope, data, DragDropEffects.Move);
                e.Handled = true;
            }
        }
    }
}
