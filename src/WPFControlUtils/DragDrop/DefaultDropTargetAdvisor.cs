using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FluidKit.Helpers.DragDrop;
using WPFFormDesigner.ViewModels;
using WPFFormDesigner.XamlSerializer;

namespace WPFFormDesigner.WPFControlUtils.DragDrop
{
    /// <summary>
    /// Takes a control dragged from the toolbox onto a cell's drop text block and places it in
    /// that cell of the form grid. It is saved with the form and made again when the form opens.
    /// </summary>
    public class DefaultDropTargetAdvisor : IDropTargetAdvisor
    {
        /// <summary>
        /// The format that DefaultDragSourceAdvisor writes the control's XAML under.
        /// </summary>
        private static DataFormat SupportedFormat = DataFormats.GetDataFormat("FluidKit");
        private UIElement _TargetUI;
        private XAMLSerializer _XamlSerializer = new XAMLSerializer();

        #region IDropTargetAdvisor Members

        /// <summary>
        /// Kept out of the saved form; the drop manager sets it again on the opened form.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UIElement TargetUI
        {
            get { return _TargetUI; }
            set { _TargetUI = value; }
        }

        public bool IsValidDataObject(IDataObject obj)
        {
            return obj.GetDataPresent(SupportedFormat.Name);
        }

        /// <summary>
        /// Replaces whatever stands in the target's cell with the dropped control, and marks the
        /// form dirty.
        /// </summary>
        public void OnDropCompleted(IDataObject obj, Point dropPoint)
        {
            string xaml = obj.GetData(SupportedFormat.Name) as string;
            UIElement element = _XamlSerializer.DeserializeXaml(xaml) as UIElement;
            Grid grid = LogicalTreeHelper.GetParent(_TargetUI) as Grid;
            if (element == null || grid == null)
            {
                return;
            }

            int row = Grid.GetRow(_TargetUI);
            int col = Grid.GetColumn(_TargetUI);
            grid.RemoveGridCellChildren(row, col);

            Grid.SetRow(element, row);
            Grid.SetColumn(element, col);
            grid.Children.Add(element);

            MainWindowViewModel.Instance.FormDesignerSurfaceVM.IsDirty = true;
        }

        #endregion IDropTargetAdvisor Members
    }
}
