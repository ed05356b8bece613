using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WPFFormDesigner.ViewModels;

namespace WPFFormDesigner.WPFControlUtils
{
    /// <summary>
    /// Adorns the selected control with a thumb at each corner; dragging a thumb changes the
    /// control's Width and Height, never below a small minimum.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        #region Fields
        private const double MinimumSize = 10d;
        private const double ThumbSize = 10d;
        private readonly VisualCollection _Visuals;
        private readonly Thumb _TopLeft;
        private readonly Thumb _TopRight;
        private readonly Thumb _BottomLeft;
        private readonly Thumb _BottomRight;
        #endregion

        #region Constructors
        public ResizingAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this._Visuals = new VisualCollection(this);
            this._TopLeft = this.BuildThumb(Cursors.SizeNWSE, -1, -1);
            this._TopRight = this.BuildThumb(Cursors.SizeNESW, 1, -1);
            this._BottomLeft = this.BuildThumb(Cursors.SizeNESW, -1, 1);
            this._BottomRight = this.BuildThumb(Cursors.SizeNWSE, 1, 1);
        }
        #endregion

        #region Overrides
        protected override int VisualChildrenCount
        {
            get { return this._Visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this._Visuals[index];
        }

        /// <summary>
        /// Places the thumbs centred on the corners of the adorned control.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = this.AdornedElement.RenderSize.Width;
            double height = this.AdornedElement.RenderSize.Height;
            double half = ThumbSize / 2;

            this._TopLeft.Arrange(new Rect(-half, -half, ThumbSize, ThumbSize));
            this._TopRight.Arrange(new Rect(width - half, -half, ThumbSize, ThumbSize));
            this._BottomLeft.Arrange(new Rect(-half, height - half, ThumbSize, ThumbSize));
            this._BottomRight.Arrange(new Rect(width - half, height - half, ThumbSize, ThumbSize));

            return finalSize;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A thumb whose drag grows the control by the pointer's travel towards its corner since
        /// the drag started: horizontal and vertical are -1 for the left or top edge and 1 for the
        /// right or bottom edge. Only the dimension that the drag changes is set, and the form is
        /// marked dirty.
        /// </summary>
        private Thumb BuildThumb(Cursor cursor, int horizontal, int vertical)
        {
            Thumb thumb = new Thumb
            {
                Cursor = cursor,
                Width = ThumbSize,
                Height = ThumbSize,
                Background = Brushes.SteelBlue
            };

            Point startPoint = new Point();
            Size startSize = new Size();
            thumb.DragStarted += (sender, e) =>
            {
                startPoint = Mouse.GetPosition(VisualTreeHelper.GetParent(this.AdornedElement) as IInputElement);
                startSize = this.AdornedElement.RenderSize;
            };

            thumb.DragDelta += (sender, e) =>
            {
                FrameworkElement element = this.AdornedElement as FrameworkElement;
                if (element == null)
                {
                    return;
                }

                Vector travel = Mouse.GetPosition(VisualTreeHelper.GetParent(element) as IInputElement) - startPoint;
                if (travel.X != 0)
                {
                    element.Width = Math.Max(MinimumSize, startSize.Width + horizontal * travel.X);
                }

                if (travel.Y != 0)
                {
                    element.Height = Math.Max(MinimumSize, startSize.Height + vertical * travel.Y);
                }

                MainWindowViewModel.Instance.FormDesignerSurfaceVM.IsDirty = true;
            };

            this._Visuals.Add(thumb);
            return thumb;
        }
        #endregion
    }
}
