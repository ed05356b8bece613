/*
 * Tells the FluidKit drag-and-drop helpers which elements may be dragged and what each drag
 * carries. A drag of an allowed element produces a DataObject holding that element's serialized
 * XAML under the "FluidKit" format name, and Copy and Move are the effects offered. A list view is
 * serialized through its enclosing StackPanel, and a button tagged "ObservableCollectionListView"
 * stands in for a new list view of that type.
 */
using FluidKit.Helpers.DragDrop;
using System.Windows;
using System.Windows.Controls;
using WPFFormDesigner.XamlSerializer;

namespace WPFFormDesigner.WPFControlUtils.DragDrop
{
    public class DefaultDragSourceAdvisor : IDragSourceAdvisor
    {
        private static DataFormat SupportedFormat = DataFormats.GetDataFormat("FluidKit");
        private UIElement _SourceUI;
        private XAMLSerializer _XamlSerializer = new XAMLSerializer();

        public DefaultDragSourceAdvisor()
        {
            // Only the BindingExpression converter is registered here.
            EditorHelper.Register<System.Windows.Data.BindingExpression, BindingConvertor>();
        }

        #region IDragSourceAdvisor Members

        public DragDropEffects SupportedEffects
        {
            get { return DragDropEffects.Copy | DragDropEffects.Move; }
        }

        public UIElement SourceUI
        {
            get { return _SourceUI; }
            set { _SourceUI = value; }
        }

        public DataObject GetDataObject(UIElement draggedElt)
        {
            if (draggedElt is ListView)
            {
                // A dragged ListView is replaced by its nearest StackPanel parent, so that
                // container is serialized instead.
                draggedElt = UIHelper.FindParent<StackPanel>(draggedElt, true);
            }

            if (draggedElt is Button)
            {
                string tagValue = (draggedElt as Button).Tag as string;
                // A palette button tagged this way is serialized as a fresh
                // ObservableCollectionListView instead of as the button itself.
                if (!string.IsNullOrEmpty(tagValue) && tagValue == "ObservableCollectionListView")
                {
                    draggedElt = new ObservableCollectionListView();
                }
            }
            var serialized = _XamlSerializer.SerializeControlToXaml(draggedElt as FrameworkElement);
            DataObject dataObject = new DataObject(SupportedFormat.Name, serialized);

            return dataObject;
        }

        public void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects)
        {
        }

        public bool IsDraggable(UIElement dragElt)
        {
            // Ten control types can be dragged: Button, TextBox, TextBlock, Label, ComboBox,
            // CheckBox, DatePicker, Expander, RadioButton and ObservableCollectionListView.
            return
                dragElt is Button
                || dragElt is TextBox
                || dragElt is TextBlock
                || dragElt is Label
                || dragElt is ComboBox
                || dragElt is CheckBox
                || dragElt is DatePicker
                || dragElt is Expander
                || dragElt is RadioButton
                || dragElt is ObservableCollectionListView
                ;
        }

        public UIElement GetTopContainer()
        {
            // Uses the content of the application's main window as the top container for the drag.
            return Application.Current.MainWindow.Content as UIElement;
        }

        #endregion IDragSourceAdvisor Members
    }
}
