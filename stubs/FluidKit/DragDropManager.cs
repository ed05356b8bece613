// Stand-in for the drag-and-drop helpers of the FluidKit library, which NuGet does not serve
// here: written from the calls that WPFFormDesigner makes, with only those members.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FluidKit.Helpers.DragDrop
{
    /// <summary>
    /// Attached properties that make an element a drag source or a drop target, with an advisor
    /// that decides what is dragged and what is dropped.
    /// </summary>
    public static class DragDropManager
    {
        private static UIElement _DraggedElt;
        private static Point _DragStartPoint;

        #region Attached Properties
        public static readonly DependencyProperty DragSourceAdvisorProperty =
            DependencyProperty.RegisterAttached("DragSourceAdvisor", typeof(IDragSourceAdvisor), typeof(DragDropManager),
                new FrameworkPropertyMetadata(null, OnDragSourceAdvisorChanged));

        public static readonly DependencyProperty DropTargetAdvisorProperty =
            DependencyProperty.RegisterAttached("DropTargetAdvisor", typeof(IDropTargetAdvisor), typeof(DragDropManager),
                new FrameworkPropertyMetadata(null, OnDropTargetAdvisorChanged));

        public static IDragSourceAdvisor GetDragSourceAdvisor(DependencyObject depObj)
        {
            return depObj.GetValue(DragSourceAdvisorProperty) as IDragSourceAdvisor;
        }

        public static void SetDragSourceAdvisor(DependencyObject depObj, IDragSourceAdvisor advisor)
        {
            depObj.SetValue(DragSourceAdvisorProperty, advisor);
        }

        public static IDropTargetAdvisor GetDropTargetAdvisor(DependencyObject depObj)
        {
            return depObj.GetValue(DropTargetAdvisorProperty) as IDropTargetAdvisor;
        }

        public static void SetDropTargetAdvisor(DependencyObject depObj, IDropTargetAdvisor advisor)
        {
            depObj.SetValue(DropTargetAdvisorProperty, advisor);
        }
        #endregion

        #region Property Changed
        private static void OnDragSourceAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            UIElement sourceElt = depObj as UIElement;
            if (sourceElt == null)
            {
                return;
            }

            sourceElt.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            sourceElt.PreviewMouseMove -= DragSource_PreviewMouseMove;
            sourceElt.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;

            IDragSourceAdvisor advisor = e.NewValue as IDragSourceAdvisor;
            if (advisor != null)
            {
                advisor.SourceUI = sourceElt;
                sourceElt.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                sourceElt.PreviewMouseMove += DragSource_PreviewMouseMove;
                sourceElt.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
            }
        }

        private static void OnDropTargetAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            UIElement targetElt = depObj as UIElement;
            if (targetElt == null)
            {
                return;
            }

            targetElt.PreviewDragEnter -= DropTarget_PreviewDragOver;
            targetElt.PreviewDragOver -= DropTarget_PreviewDragOver;
            targetElt.PreviewDrop -= DropTarget_PreviewDrop;

            IDropTargetAdvisor advisor = e.NewValue as IDropTargetAdvisor;
            if (advisor != null)
            {
                advisor.TargetUI = targetElt;
                targetElt.AllowDrop = true;
                targetElt.PreviewDragEnter += DropTarget_PreviewDragOver;
                targetElt.PreviewDragOver += DropTarget_PreviewDragOver;
                targetElt.PreviewDrop += DropTarget_PreviewDrop;
            }
        }
        #endregion

        #region Drag Source Events
        /// <summary>
        /// Remembers the element under the press: the event's source, or its nearest ancestor
        /// below the drag source that the advisor takes. A press on such an element is handled,
        /// so the control under it does not act on it.
        /// </summary>
        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IDragSourceAdvisor advisor = GetDragSourceAdvisor(sender as DependencyObject);
            _DraggedElt = null;

            DependencyObject current = e.Source as DependencyObject;
            while (current != null && current != sender)
            {
                if (current is UIElement elt && advisor.IsDraggable(elt))
                {
                    _DraggedElt = elt;
                    _DragStartPoint = e.GetPosition(advisor.GetTopContainer());
                    e.Handled = true;
                    break;
                }

                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
        }

        /// <summary>
        /// Starts the drag once the pointer has moved past the system's minimum drag distance. The
        /// moves of the pressed element are handled here, so that no other drag starts from them.
        /// </summary>
        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_DraggedElt == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            e.Handled = true;
            IDragSourceAdvisor advisor = GetDragSourceAdvisor(sender as DependencyObject);
            Vector moved = e.GetPosition(advisor.GetTopContainer()) - _DragStartPoint;
            if (System.Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance
                || System.Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                UIElement draggedElt = _DraggedElt;
                _DraggedElt = null;

                DataObject data = advisor.GetDataObject(draggedElt);
                DragDropEffects effects = System.Windows.DragDrop.DoDragDrop(draggedElt, data, advisor.SupportedEffects);
                advisor.FinishDrag(draggedElt, effects);
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _DraggedElt = null;
        }
        #endregion

        #region Drop Target Events
        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            IDropTargetAdvisor advisor = GetDropTargetAdvisor(sender as DependencyObject);
            e.Effects = advisor.IsValidDataObject(e.Data) ? e.AllowedEffects : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Hands a valid drop to the advisor, with the target element and the drop point on it.
        /// </summary>
        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            UIElement targetElt = sender as UIElement;
            IDropTargetAdvisor advisor = GetDropTargetAdvisor(targetElt);
            if (advisor.IsValidDataObject(e.Data))
            {
                advisor.TargetUI = targetElt;
                advisor.OnDropCompleted(e.Data, e.GetPosition(targetElt));
            }

            e.Handled = true;
        }
        #endregion
    }
}
