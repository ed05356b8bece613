namespace WPFFormDesigner.WPFControlUtils
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using FluidKit.Helpers.DragDrop;
    using WPFFormDesigner.WPFControlUtils.DragDrop;

    /// <summary>
    /// Extensions to the WPF Forms Designer Grid.
    /// </summary>
    public static class FormDesignerGridExtensions
    {
        #region Public Methods
        /// <summary>
        /// Remove Children from Designated Cell by Row and Col
        /// </summary>
        /// <param name="grid">Grid to Remove Cell from.</param>
        /// <param name="row">Target Row.</param>
        /// <param name="col">Target Column.</param>
        /// <returns></returns>
        public static void RemoveGridCellChildren(this Grid grid, int row, int col)
        {
            // The lookup always returns a list, possibly empty, so the null test only guards
            // against a change to that helper.
            List<UIElement> CurrentGridCellChildren = GetGridCellChildren(grid, row, col);
            if (CurrentGridCellChildren != null && CurrentGridCellChildren.Count > 0)
            {
                // Removing from grid.Children inside this loop is allowed because the loop walks
                // the copied list, not the live collection.
                foreach (var item in CurrentGridCellChildren)
                {
                    // Remove Old Element
                    grid.Children.Remove(item);
                }
            }
        }

        /// <summary>
        /// Remove Specific Children from Designated Cell by Row and Col.
        /// </summary>
        /// <typeparam name="T"> Type to Remove from Cell.</typeparam>
        /// <param name="grid">Grid to Remove Cell from.</param>
        /// <param name="row">Target Row.</param>
        /// <param name="col">Target Column.</param>
        public static void RemoveGridCellChildren<T>(this Grid grid, int row, int col)
        {
            List<UIElement> CurrentGridCellChildren = GetGridCellChildren(grid, row, col);
            if (CurrentGridCellChildren != null && CurrentGridCellChildren.Count > 0)
            {
                // The type match is exact, so subclasses of T are left in the cell.
                foreach (var item in CurrentGridCellChildren)
                {
                    // Only remove Type of Specified.
                    if(item.GetType() == typeof(T))
                    {
                        // Remove Old Element
                        grid.Children.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Obtain A Specific Cell Child in a Grid.
        /// </summary>
        /// <typeparam name="T">Type to Find.</typeparam>
        /// <param name="grid">Grid to Target.</param>
        /// <param name="row">Target Row.</param>
        /// <param name="col">Target Column.</param>
        /// <returns></returns>
        public static UIElement GetGridCellChildren<T>(this Grid grid, int row, int col)
        {
            // Returns the first exact match of T in child order, or null when the cell has none.
            List<UIElement> CurrentGridCellChildren = GetGridCellChildren(grid, row, col);
            if (CurrentGridCellChildren != null && CurrentGridCellChildren.Count > 0)
            {
                foreach (UIElement c in CurrentGridCellChildren)
                {
                    if (c.GetType() == typeof(T))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Obtain All the Children in a Cell.
        /// </summary>
        /// <param name="row">Row.</param>
        /// <param name="col">Col.</param>
        /// <returns></returns>
        public static List<UIElement> GetGridCellChildren(this Grid grid, int row, int col)
        {
            // Matches on the attached Row and Column only, so an element spanning several cells is
            // found only at its top-left cell.
            return grid.Children
                .Cast<UIElement>()
                .Where(x => Grid.GetRow(x) == row && Grid.GetColumn(x) == col)
                .ToList();
        }

        /// <summary>
        /// Get Grid Children for Row Specified and the Rows Below It.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static List<UIElement> GetGridCellChildrenForRowAndBelow(this Grid grid, int row)
        {
            // Rows at or below the given index on screen, that is, with an index greater than or
            // equal to it.
            return grid.Children
                .Cast<UIElement>()
                .Where(x => Grid.GetRow(x) >= row)
                .ToList();
        }

        /// <summary>
        /// Readjust Rows on Delete.
        /// </summary>
        /// <param name="myGrid"></param>
        /// <param name="current_row"></param>
        public static void ReadjustRowsOnDelete(this Grid myGrid, int current_row)
        {
            // Call only after the row's own children are gone; any element still at current_row
            // would move to current_row - 1 and land in the row above.
            var rowsToShift = myGrid.GetGridCellChildrenForRowAndBelow(current_row);
            foreach (UIElement elem in rowsToShift)
            {
                // Move Rows by Taking Grid Row Elements and Shifting Up.
                int row = Grid.GetRow(elem);
                Grid.SetRow(elem, row - 1);
            }
        }

        /// <summary>
        /// Readjust Rows on Add.
        /// </summary>
        /// <param name="myGrid"></param>
        /// <param name="new_row_index"></param>
        public static void ReadjustRowsOnAdd(this Grid myGrid, int new_row_index)
        {
            // Shifts every element at or after the insert index down by one, e.g. inserting at row
            // 3 moves rows 3 and 4 to 4 and 5 and leaves row 3 empty.
            var rowsToShift = myGrid.GetGridCellChildrenForRowAndBelow(new_row_index);
            foreach (UIElement elem in rowsToShift)
            {
                // Move Rows Down by Pushing the Grid Row Elements Down.
                int row = Grid.GetRow(elem);
                Grid.SetRow(elem, row + 1);
            }
        }

        /// <summary>
        /// Add Draggable New Grid Row on Form Grid.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="current_row"></param>
        public static void AddNewGoldFormGridRow(this Grid grid, int current_row)
        {
            // 1. Get Current Row and Add new One Below It.
            // The new row always goes directly below the row that owns the clicked button, e.g.
            // clicking in row 2 fills row 3.
            int new_row_index = current_row + 1;

            // Readjust elements if needed. Only if we are inserting.
            grid.ReadjustRowsOnAdd(new_row_index);

            // 2. Create the Grid Row.
            RowDefinition gridRow = new RowDefinition();
            // The definition is appended at the end while the elements are shifted by index, so
            // the row count grows by one and every element keeps a matching definition.
            gridRow.Height = GridLength.Auto;
            grid.RowDefinitions.Add(gridRow);

            // 3. Create New Grid Row with Draggable Columns.
            for (int col = 0; col < 6; col++)
            {
                // Columns 0 to 5 hold drop cells; column 6 is kept for the add and remove buttons.
                grid.AddDraggableColumn(new_row_index, col);
            }

            // 4. Add the Last Column.
            // Add the Buttons
            var stack = new StackPanel();
            stack.Orientation = Orientation.Horizontal;
            Grid.SetRow(stack, new_row_index);
            // Removal reads this column as the highest column to clear, so the button panel must
            // stay in the last column.
            Grid.SetColumn(stack, 6);

            System.Windows.Shapes.Ellipse btn_Add = new System.Windows.Shapes.Ellipse();
            btn_Add.Height = 20d;
            btn_Add.Width = 20d;
            btn_Add.Tag = "btn_Add";
            btn_Add.ToolTip = "Add Grid Row below";
            btn_Add.Margin = new Thickness(10, 5, 5, 5);
            btn_Add.Fill = GetImageBrushFromPackURI("insert-below.png");

            // Add Stuff
            stack.Children.Add(btn_Add);

            // Add Remove Button
            System.Windows.Shapes.Ellipse btn_Remove = new System.Windows.Shapes.Ellipse();
            btn_Remove.Height = 20d;
            btn_Remove.Width = 20d;
            btn_Remove.Tag = "btn_Remove";
            btn_Remove.ToolTip = "Remove current Grid Row";
            btn_Remove.Margin = new Thickness(10, 5, 10, 5);
            btn_Remove.Fill = GetImageBrushFromPackURI("delete.png");

            // Add Stuff
            stack.Children.Add(btn_Remove);

            // Wire Events
            btn_Add.MouseUp += (sender, args) =>
            {
                // Add New Row Recursively, below the panel's current row
                AddNewGoldFormGridRow(grid, Grid.GetRow(stack));
            };

            // The handler reads the panel's current row when clicked, so it still removes the
            // right row after other rows have moved.
            btn_Remove.MouseUp += (sender, args) =>
            {
                // Remove Current Row
                var ellipse = args.Source as System.Windows.Shapes.Ellipse;
                var stackPanel = ellipse.Parent as StackPanel;
                if (stackPanel != null)
                    grid.RemoveGoldFormGridRow(stackPanel);
            };

            // The panel is added last, after its row and column are set, so it lands in the new
            // row.
            grid.Children.Add(stack);
        }

        /// <summary>
        /// Add Draggable Column.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="new_row_index"></param>
        /// <param name="col"></param>
        public static void AddDraggableColumn(this Grid grid, int new_row_index, int col)
        {
            // Add New Border Item to Grid.
            Border element_border = new Border();
            // The low opacity below also applies to the border line, so an empty cell shows as a
            // faint gray frame.
            element_border.Background = new SolidColorBrush(Colors.Gray);
            element_border.BorderBrush = Brushes.Black;
            element_border.BorderThickness = new Thickness(2d);
            element_border.HorizontalAlignment = HorizontalAlignment.Stretch;
            element_border.VerticalAlignment = VerticalAlignment.Stretch;
            element_border.Height = 60d;
            element_border.Width = 100d;
            element_border.Opacity = 0.25d;

            // Add Drop Text
            TextBlock drag_drop_text_block = new TextBlock() { Text = "Drag control here" };
            drag_drop_text_block.HorizontalAlignment = HorizontalAlignment.Stretch;
            drag_drop_text_block.VerticalAlignment = VerticalAlignment.Stretch;
            drag_drop_text_block.Foreground = Brushes.Black;

            // Setup Drop Acceptance
            DefaultDropTargetAdvisor dropTargetAdvisor = new DefaultDropTargetAdvisor();
            // Drops are accepted on the text block, not the border; it is added after the border
            // so it sits on top and receives the mouse.
            DragDropManager.SetDropTargetAdvisor(drag_drop_text_block, dropTargetAdvisor);

            // Add the Text Block.
            Grid.SetRow(drag_drop_text_block, new_row_index);
            Grid.SetColumn(drag_drop_text_block, col);

            // Add the Border.
            Grid.SetRow(element_border, new_row_index);
            Grid.SetColumn(element_border, col);

            // Add Stuf to Grid
            grid.Children.Add(element_border);
            grid.Children.Add(drag_drop_text_block);
        }

        /// <summary>
        /// Get Image BrushFrom URI
        /// </summary>
        /// <param name="IconName"></param>
        /// <returns></returns>
        public static ImageBrush GetImageBrushFromPackURI(string IconName)
        {
            ImageBrush brush = new ImageBrush();
            // Pack URI into this assembly's resources; the icon must be built as a Resource under
            // Resources/Icons or loading the image fails.
            string uri = string.Format("pack://application:,,,/WPFFormDesigner;component/Resources/Icons/{0}", IconName);
            System.Uri iconUrl = new System.Uri(uri, System.UriKind.RelativeOrAbsolute);

            // Add Icon.
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = iconUrl;
            bmp.EndInit();

            brush.ImageSource = bmp;

            return brush;
        }

        /// <summary>
        /// Remove a Gold Grid Row.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="fe"></param>
        public static void RemoveGoldFormGridRow(this Grid grid, FrameworkElement fe)
        {
            // fe must be the row's button panel: its row picks the row and its column sets the
            // last column cleared.
            if (fe != null)
            {
                // 1.Find Row.
                int current_row = Grid.GetRow(fe);
                int current_col_max = Grid.GetColumn(fe);

                // 2. Grab the Current RowDefinition.
                RowDefinition current_RowDefinition = grid.RowDefinitions[current_row];

                // 3. Loop through columns on row.
                for (int col = 0; col <= current_col_max; col++)
                {
                    if (current_RowDefinition != null)
                    {
                        grid.RemoveGridCellChildren(current_row, col);
                    }
                }

                // 4.Finally we remove the row.
                if (current_RowDefinition != null)
                {
                    // Indexing the definitions by row number assumes one definition per grid row,
                    // which add and remove keep in step.
                    grid.RowDefinitions.Remove(current_RowDefinition);
                }

                // 5. Now Shift all Grid Cells that are below it up.
                grid.ReadjustRowsOnDelete(current_row);
            }
        }
        #endregion
    }
}
