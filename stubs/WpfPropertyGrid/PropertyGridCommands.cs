// Stand-in for the WPF property grid library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System.Windows.Input;

namespace System.Windows.Controls.WpfPropertyGrid
{
    /// <summary>
    /// The commands that TabbedLayout handles: open a property's extended editor, and close the
    /// tab that the command came from.
    /// </summary>
    public static class PropertyGridCommands
    {
        public static readonly RoutedCommand ShowExtendedEditor = new RoutedCommand("ShowExtendedEditor", typeof(PropertyGridCommands));

        public static readonly RoutedCommand ClosePropertyTab = new RoutedCommand("ClosePropertyTab", typeof(PropertyGridCommands));
    }
}
