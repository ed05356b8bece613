// Stand-in for the WPF property grid library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System.Windows.Input;

namespace System.Windows.Controls.WpfPropertyGrid.Design
{
    /// <summary>
    /// The tab control inside PropertyGrid: its first tab holds the rows, and each extended editor
    /// that a row opens gets a tab of its own until it is closed.
    /// </summary>
    public class TabbedLayout : TabControl
    {
        public TabbedLayout()
        {
            this.CommandBindings.Add(new CommandBinding(PropertyGridCommands.ShowExtendedEditor, this.OnShowExtendedEditor));
            this.CommandBindings.Add(new CommandBinding(PropertyGridCommands.ClosePropertyTab, this.OnClosePropertyTab));
        }

        /// <summary>
        /// Opens the row's extended template in a new tab, with the row's PropertyItemValue as
        /// its DataContext.
        /// </summary>
        private void OnShowExtendedEditor(object sender, ExecutedRoutedEventArgs e)
        {
            PropertyItem item = e.Parameter as PropertyItem;
            if (item == null || item.ExtendedTemplate == null)
            {
                return;
            }

            TabItem tab = new TabItem { Header = item.DisplayName, Content = item.PropertyValue, ContentTemplate = item.ExtendedTemplate };
            this.Items.Add(tab);
            this.SelectedItem = tab;
        }

        /// <summary>
        /// Closes the editor tab that the command came from, which is the one shown, and shows the
        /// rows again.
        /// </summary>
        private void OnClosePropertyTab(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.SelectedIndex > 0)
            {
                this.Items.RemoveAt(this.SelectedIndex);
            }

            this.SelectedIndex = 0;
        }

        /// <summary>
        /// Closes every editor tab, when the grid shows another object.
        /// </summary>
        internal void CloseEditorTabs()
        {
            while (this.Items.Count > 1)
            {
                this.Items.RemoveAt(1);
            }

            this.SelectedIndex = 0;
        }
    }
}
