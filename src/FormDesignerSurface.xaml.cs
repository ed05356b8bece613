/*
 * Hosts the form grid that users build and edit, and wires it to a FormDesignerSurfaceViewModel.
 * When the DataContext changes, the control subscribes to the view model's save, merge and remove
 * notices, and swaps in either a fresh empty grid or one deserialized from the view model's stored
 * XAML. Once that grid has loaded, mouse handlers on the grid and the control drive selection, a
 * ResizingAdorner and drag moves. Every edit sets the view model's IsDirty flag. Saving and the
 * Serialize button both run the grid through the same XAMLSerializer instance.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Markup;
using SimpleMvvmToolkit;
using WPFFormDesigner.ViewModels;
using WPFFormDesigner.XamlSerializer;
using WPFFormDesigner.Converters;
using WPFFormDesigner.WPFControlUtils;

namespace WPFFormDesigner
{
    /// <summary>
    /// Interaction logic for FormDesignerSurface.xaml
    /// </summary>
    public partial class FormDesignerSurface : UserControl
    {
        /// <summary>
        /// The selection state is shared by the mouse handlers: aLayer is the adorner layer that
        /// holds the ResizingAdorner of selectedElement, and selected records that such an adorner
        /// was added.
        /// </summary>
        AdornerLayer aLayer;
        bool selected = false;
        UIElement selectedElement = null;
        /// <summary>
        /// _isDown is set when a press lands on an element in the grid, and _isDragging is set once
        /// the mouse has then moved past the system drag distance; both are cleared together by
        /// StopDragging.
        /// </summary>
        bool _isDown;
        bool _isDragging;
        private readonly XamlSerializer.XAMLSerializer _XamlSerializer = new XamlSerializer.XAMLSerializer();
        private int col = 0;
        private int row;
        /// <summary>
        /// The press position relative to myGrid, and the element's Canvas.Left and Canvas.Top at
        /// that moment, from which every later drag position is computed.
        /// </summary>
        private Point _startPoint;
        private double _originalLeft;
        private double _originalTop;
        private readonly WPFPropertyGridProxyConverter _ProxyConverter = new WPFPropertyGridProxyConverter();

        public FormDesignerSurface()
        {
            InitializeComponent();
            // Registers the converters for BindingExpression and MultiBindingExpression with
            // EditorHelper when the control is built, before any serialization in this control
            // runs.
            XamlSerializer.EditorHelper.Register<System.Windows.Data.BindingExpression, BindingConvertor>();
            XamlSerializer.EditorHelper.Register<System.Windows.Data.MultiBindingExpression, MultiBindingConvertor>();
        }

        public FormDesignerSurfaceViewModel ViewModel
        {
            // Null whenever the DataContext is missing or is some other type.
            get { return DataContext as FormDesignerSurfaceViewModel; }
        }

        /// <summary>
        /// Handlers are removed from the previous view model, and removed before being added, so a
        /// repeated DataContext change never subscribes twice.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FormDesignerSurfaceViewModel oldViewModel = e.OldValue as FormDesignerSurfaceViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.SaveFormNotice -= OnSaveFormNotice;
                oldViewModel.MergeCellsNotice -= MergeCells;
                oldViewModel.RemoveControlNotice -= RemoveControl;
            }

            // SaveFormNotice is subscribed in SubscribeToVMEvents, while the merge and remove
            // notices are wired here.
            SubscribeToVMEvents();

            if (ViewModel != null)
            {
                ViewModel.MergeCellsNotice -= MergeCells;
                ViewModel.MergeCellsNotice += MergeCells;

                ViewModel.RemoveControlNotice -= RemoveControl;
                ViewModel.RemoveControlNotice += RemoveControl;

                if (myGrid != null)
                {
                    // A new form first replaces the template grid with an empty copy, and
                    // HookUpGrid then runs on that replacement rather than on the template.
                    if (ViewModel.IsNew)
                    {
                        InitializeNewGrid();
                    }

                    HookUpGrid();
                }

                // Stored XAML takes priority: a non-empty XamlForm replaces whatever grid the
                // steps above produced with the deserialized one, and hooks that grid up again.
                if (!string.IsNullOrEmpty(ViewModel.XamlForm))
                {
                    GridContainer.Content = null;
                    myGrid = _XamlSerializer.DeserializeXaml(ViewModel.XamlForm) as Grid;
                    if (myGrid != null)
                    {
                        HookUpGrid();
                        GridContainer.Content = myGrid;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds an empty grid that keeps only the column widths and background of the template
        /// grid, so a new form starts with six star columns, the Auto column of the row icons, and
        /// no rows.
        /// </summary>
        private void InitializeNewGrid()
        {
            ColumnDefinitionCollection cols = myGrid.ColumnDefinitions;
            Brush background = myGrid.Background;

            GridContainer.Content = null;
            myGrid = new Grid();
            myGrid.Background = background;
            foreach (ColumnDefinition item in cols)
            {
                ColumnDefinition c = new ColumnDefinition();
                c.Width = item.Width;
                myGrid.ColumnDefinitions.Add(c);
            }
            GridContainer.Content = myGrid;
        }

        private void HookUpGrid()
        {
            // Removing before adding keeps a single Loaded handler even when HookUpGrid is called
            // more than once for the same grid.
            myGrid.Loaded -= myGrid_Loaded;
            myGrid.Loaded += myGrid_Loaded;
        }

        private void RemoveControl(object sender, NotificationEventArgs<object> e)
        {
            // The remove notice carries the element to delete. An element inside an
            // ObservableCollectionListView is handled through the list view, so the whole list is
            // removed from its cell.
            var element = e.Data as FrameworkElement;
            if(element != null)
            {
                var listView = element.FindLogicalParent<ObservableCollectionListView>();
                if (listView != null)
                {
                    element = listView;
                }

                int r = Grid.GetRow(element);
                int c = Grid.GetColumn(element);

                var g = element.Parent as Grid;
                if(g != null)
                {
                    // Clears the element's cell in its parent grid, then calls AddDraggableColumn
                    // for the same row and column.
                    g.RemoveGridCellChildren(r, c);
                    g.AddDraggableColumn(r, c);
                }
            }
        }

        private void MergeCells(object sender, NotificationEventArgs<object> e)
        {
            // Widens the element to all six columns of its row. For each column index 0 to 5, the
            // switch clears the other five cells of that row; for example, c = 2 clears columns 0,
            // 1, 3, 4 and 5. Any other column index clears nothing but still gets the span.
            var element = e.Data as FrameworkElement;
            if(element != null)
            {
                var listView = element.FindLogicalParent<ObservableCollectionListView>();
                if (listView != null)
                {
                    element = listView;
                }

                int r = Grid.GetRow(element);
                int c = Grid.GetColumn(element);

                var g = element.Parent as Grid;
                if(g != null)
                {
                    switch (c)
                    {
                        case 0:
                            g.RemoveGridCellChildren(r, c + 1);
                            g.RemoveGridCellChildren(r, c + 2);
                            g.RemoveGridCellChildren(r, c + 3);
                            g.RemoveGridCellChildren(r, c + 4);
                            g.RemoveGridCellChildren(r, c + 5);
                            break;
                        case 1:
                            g.RemoveGridCellChildren(r, c - 1);
                            g.RemoveGridCellChildren(r, c + 1);
                            g.RemoveGridCellChildren(r, c + 2);
                            g.RemoveGridCellChildren(r, c + 3);
                            g.RemoveGridCellChildren(r, c + 4);
                            break;
                        case 2:
                            g.RemoveGridCellChildren(r, c - 2);
                            g.RemoveGridCellChildren(r, c - 1);
                            g.RemoveGridCellChildren(r, c + 1);
                            g.RemoveGridCellChildren(r, c + 2);
                            g.RemoveGridCellChildren(r, c + 3);
                            break;
                        case 3:
                            g.RemoveGridCellChildren(r, c - 3);
                            g.RemoveGridCellChildren(r, c - 2);
                            g.RemoveGridCellChildren(r, c - 1);
                            g.RemoveGridCellChildren(r, c + 1);
                            g.RemoveGridCellChildren(r, c + 2);
                            break;
                        case 4:
                            g.RemoveGridCellChildren(r, c - 4);
                            g.RemoveGridCellChildren(r, c - 3);
                            g.RemoveGridCellChildren(r, c - 2);
                            g.RemoveGridCellChildren(r, c - 1);
                            g.RemoveGridCellChildren(r, c + 1);
                            break;
                        case 5:
                            g.RemoveGridCellChildren(r, c - 5);
                            g.RemoveGridCellChildren(r, c - 4);
                            g.RemoveGridCellChildren(r, c - 3);
                            g.RemoveGridCellChildren(r, c - 2);
                            g.RemoveGridCellChildren(r, c - 1);
                            break;
                    }
                }

                // Clearing the column value puts the element back in column 0, so that a span of 6
                // covers columns 0 to 5.
                element.SetValue(Grid.ColumnProperty, DependencyProperty.UnsetValue);
                Grid.SetColumnSpan(element, 6);
                ViewModel.IsDirty = true;
            }
        }

        private void SubscribeToVMEvents()
        {
            if (ViewModel != null)
            {
                ViewModel.SaveFormNotice -= OnSaveFormNotice;
                ViewModel.SaveFormNotice += OnSaveFormNotice;
            }
        }

        private void OnSaveFormNotice(object sender, NotificationEventArgs<bool, string> e)
        {
            // The serialized grid is passed back through e.Completed. When serialization yields an
            // empty string, Completed is never invoked.
            string xaml = _XamlSerializer.SerializeControlToXaml(myGrid);
            if (!string.IsNullOrEmpty(xaml))
            {
                e.Completed.Invoke(xaml);
            }
        }

        private void btn_AddRow_OnClick(object sender, RoutedEventArgs e)
        {
            // Passes -1 as the row argument, whereas the row's Add button passes its own row
            // index.
            myGrid.AddNewGoldFormGridRow(-1);
            ViewModel.IsDirty = true;
        }

        private void btn_Serialize_OnClick(object sender, RoutedEventArgs e)
        {
            // A failed serialization leaves xaml null, so no output window opens; its message is
            // shown instead.
            string xaml = null;
            try
            {
                xaml = _XamlSerializer.SerializeControlToXaml(myGrid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            if (!string.IsNullOrEmpty(xaml))
            {
                ViewModel.XamlForm = xaml;

                new XamlSerializedOutputWindow(xaml, ViewModel).ShowDialog();
            }
        }
        
        private void myGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for a grid, so every handler is detached before it is
            // attached again to avoid doubled events.
            UnloadGrid();
            MouseLeftButtonDown += UserControl_MouseLeftButtonDown;
            MouseLeftButtonUp += DragFinishedMouseHandler;
            MouseMove += UserControl_MouseMove;
            MouseLeave += UserControl_MouseLeave;

            // The grid's Preview handler tunnels before the control's own MouseLeftButtonDown
            // bubbles. When it marks a press on an element as handled, the control's handler does
            // not run, so that handler only clears the selection for clicks elsewhere.
            myGrid.PreviewMouseLeftButtonDown += myGrid_PreviewMouseLeftButtonDown;
            myGrid.PreviewMouseLeftButtonUp += DragFinishedMouseHandler;
        }

        private void UnloadGrid()
        {
            MouseLeftButtonDown -= UserControl_MouseLeftButtonDown;
            MouseLeftButtonUp -= DragFinishedMouseHandler;
            MouseMove -= UserControl_MouseMove;
            MouseLeave -= UserControl_MouseLeave;

            myGrid.PreviewMouseLeftButtonDown -= myGrid_PreviewMouseLeftButtonDown;
            myGrid.PreviewMouseLeftButtonUp -= DragFinishedMouseHandler;
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the control or releasing the button ends any drag. The selection and its
            // adorner are kept.
            StopDragging();
            e.Handled = true;
        }

        private void DragFinishedMouseHandler(object sender, MouseButtonEventArgs e)
        {
            StopDragging();
            e.Handled = true;
        }

        private void StopDragging()
        {
            // Only clears the flags when a press is active, so a release without a prior press on
            // an element changes nothing.
            if (_isDown)
            {
                _isDown = false;
                _isDragging = false;
            }
        }

        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isDown)
            {
                // Dragging starts only after the pointer moves more than the system's minimum drag
                // distance on either axis, so a plain click does not move the element.
                if ((_isDragging == false) &&
                    ((Math.Abs(e.GetPosition(myGrid).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(e.GetPosition(myGrid).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    _isDragging = true;

                if (_isDragging)
                {
                    Point position = System.Windows.Input.Mouse.GetPosition(myGrid);
                    // Keeps the pointer's offset inside the element. For example, with a start Y
                    // of 100, an original top of 20 and the pointer now at 130, the new top is 130
                    // - (100 - 20) = 50.
                    Canvas.SetTop(selectedElement, position.Y - (_startPoint.Y - this._originalTop));
                    Canvas.SetLeft(selectedElement, position.X - (_startPoint.X - this._originalLeft));
                    ViewModel.IsDirty = true;
                }
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the first adorner on the element is removed, which is the single
            // ResizingAdorner added at selection.
            if (selected)
            {
                selected = false;
                if (selectedElement != null)
                {
                    Adorner[] elements = aLayer.GetAdorners(selectedElement);
                    if (elements != null && elements.Length > 0)
                        aLayer.Remove(elements[0]);
                    selectedElement = null;
                }
            }

        }

        private void myGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any previous selection is cleared first, so at most one element carries a
            // ResizingAdorner at a time.
            if (selected)
            {
                selected = false;
                if (selectedElement != null)
                {
                    Adorner[] elements = aLayer.GetAdorners(selectedElement);
                    if(elements != null && elements.Length > 0)
                        aLayer.Remove(elements[0]);
                    selectedElement = null;
                }
            }

            Ellipse ellipse = e.Source as Ellipse;
            if(ellipse != null)
            {
                var gridLayer = ellipse.FindLogicalParent<Grid>();
                if(gridLayer != null)
                {
                    // Ellipses are the add and remove buttons of a row; their Tag chooses the
                    // action, and their parent StackPanel gives the row. This path does not set
                    // Handled.
                    if(ellipse.Tag as string == "btn_Remove")
                    {
                        gridLayer.RemoveGoldFormGridRow(ellipse.Parent as StackPanel);
                        ViewModel.IsDirty = true;
                    }
                    if (ellipse.Tag as string == "btn_Add")
                    {
                        int r = Grid.GetRow(ellipse.Parent as StackPanel);
                        gridLayer.AddNewGoldFormGridRow(r);
                        ViewModel.IsDirty = true;
                    }
                }
            }
            else if (e.Source != myGrid && e.Source is UIElement)
            {
                _isDown = true;
                _startPoint = e.GetPosition(myGrid);

                selectedElement = e.Source as UIElement;
                if (selectedElement != null)
                {
                    // The property proxy is created and sent to PropertiesCommand before the
                    // adorner is added, so the properties view follows each newly selected
                    // element.
                    object proxy = _ProxyConverter.Convert(selectedElement, null, null, null);

                    if (proxy != null)
                    {
                        ViewModel.PropertiesCommand.Execute(proxy);
                    }
                }
                // A click on an Expander also toggles whether it is expanded.
                if (selectedElement is Expander)
                    (selectedElement as Expander).IsExpanded = !(selectedElement as Expander).IsExpanded;

                _originalLeft = Canvas.GetLeft(selectedElement);
                _originalTop = Canvas.GetTop(selectedElement);

                // The adorner layer is read from the element each time, and it is kept in aLayer
                // so the next click can remove the adorner.
                aLayer = AdornerLayer.GetAdornerLayer(selectedElement);
                aLayer.Add(new ResizingAdorner(selectedElement));
                selected = true;
                e.Handled = true;
            }
        }
    }
}
